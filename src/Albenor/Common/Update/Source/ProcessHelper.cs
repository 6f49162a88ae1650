using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace Albenor.Common.Update.Source
{
    internal static class ProcessHelper
    {
        /// <summary>
        /// Startet das gerade laufende Programm in einem anderen Prozess, der als Administrator läuft. (seit Vista nötig um Rechte zu setzen).
        /// </summary>
        public static void RunAsAdmin()
        {
            // Restarts the running program elevated, without a working directory.
            RunAsAdmin(Assembly.GetEntryAssembly().Location, null);
        }

        /// <summary>
        /// Startet ein neues Programm unter Admin-Rechten.
        /// </summary>
        /// <param name="fileName">Neues Programm das gestartet werden soll</param>
        /// <param name="workingDir">Working-Directory für das zu startende Programm</param>
        /// <param name="useShell">Bei true wird das Programm über die Shell gestartet (UseShellExecute).</param>
        public static void RunAsAdmin(string fileName, string workingDir, bool useShell = true)
        {
            var pi = new ProcessStartInfo();
            pi.FileName = fileName;
            if (!string.IsNullOrEmpty(workingDir))
            {
                pi.WorkingDirectory = workingDir;
                // Damit das neue Programm (setup-V6) das CurrentDirectory vom Vorgänger-Programm (Update) erbt,
                // muss man explizit noch ein pi.WorkingDirektory setzen.
            }
            // Verb runas wird nur im Shell erkannt, sonst gibt's eine Exception:
            //System.ComponentModel.Win32Exception (0x80004005): Das Verb '<runas>' ist in der Liste der bekannten Verben nicht vorhanden.
            pi.UseShellExecute = useShell;
            // The runas verb asks for elevation. The started process is not waited for; the using
            // only releases its handle.
            pi.Verb = @"runas";
            using (Process.Start(pi))
            {
            }
        }

        /// <summary>
        /// Startet ein Programm, wartet auf sein Ende und liefert den Exit-Code.
        /// </summary>
        public static int StartAndWait(string fileName, string arguments)
        {
            Encoding oem = Encoding.GetEncoding(850); // OEM-Codepage der Konsolenausgabe.
            var pi = new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = arguments,
                UseShellExecute = false,
                ErrorDialog = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = oem,
                StandardErrorEncoding = oem,
                CreateNoWindow = true
            };
            using (Process process = Process.Start(pi))
            using (StreamReader soReader = process.StandardOutput)
            using (StreamReader seReader = process.StandardError)
            {
                // Die Fehlerausgabe nebenher lesen, sonst blockiert das Programm bei voller Pipe.
                Task<string> errorsTask = seReader.ReadToEndAsync();
                // Standard output is read on this thread while standard error is read on the task.
                // Both are read to the end before WaitForExit, so the child cannot block on a full
                // pipe.
                Trace.WriteLine(soReader.ReadToEnd());
                string errors = errorsTask.Result;
                if (!string.IsNullOrEmpty(errors))
                {
                    Trace.WriteLine("Error:");
                    Trace.WriteLine(errors);
                }
                // ExitCode may only be read after the process has exited.
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
