/*
 * Runs the V6 server stub once per test process and lets each test supply its own settings. The
 * first Start call picks a free port, starts Albenor.V6Server.Program.Main on a background thread
 * with that port and a temporary settings file, and polls the port for up to 100 × 100 ms; later
 * calls reuse the same channel.
 */
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Albenor.Common.Update.Tests
{
    /// <summary>
    /// Startet den V6-Server-Ersatz (stubs/V6Server) einmal im Testprozess; jeder Test schreibt seine Einstellungen.
    /// </summary>
    internal static class V6Services
    {
        private static string settingsFile;
        private static string tcpChannel;

        /// <summary>
        /// Schreibt die Zeilen Key=Value und liefert den TCP-Channel des Servers.
        /// </summary>
        public static string Start(params string[] settings)
        {
            if (tcpChannel == null)
            {
                settingsFile = Path.GetTempFileName();
                int port = TestHttpServer.FreePort();
                new Thread(() => Albenor.V6Server.Program.Main(new[] { port.ToString(), settingsFile })) { IsBackground = true }.Start();
                for (int i = 0; i < 100 && !IsListening(port); i++)
                {
                    Thread.Sleep(100);
                }

                tcpChannel = "tcp://127.0.0.1:" + port + "/";
            }

            // WriteAllLines replaces the whole file, so earlier tests' rows are gone, and Start()
            // with no arguments leaves it empty.
            File.WriteAllLines(settingsFile, settings);
            return tcpChannel;
        }

        private static bool IsListening(int port)
        {
            // A successful connect means the stub is listening; a refused one raises
            // SocketException.
            try
            {
                using (new TcpClient("127.0.0.1", port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
