// Stand-in für den V6-Server: kein Nachbau, nur ein Host für AdminService.rem und ApplicationService.rem,
// deren Antworten aus einer Einstellungsdatei (Zeilen Key=Value) kommen.
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;

namespace Albenor.V6Server
{
    /// <summary>
    /// Startet den Ersatz-Server: V6Server.exe PORT EINSTELLUNGSDATEI
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Aufruf: V6Server.exe PORT EINSTELLUNGSDATEI");
                return 1;
            }

            IDictionary properties = new Hashtable();
            properties["port"] = int.Parse(args[0]);
            properties["bindTo"] = "127.0.0.1";
            ChannelServices.RegisterChannel(new TcpChannel(properties, null, null), false);

            string settingsFile = Path.GetFullPath(args[1]);
            RemotingServices.Marshal(new AdminService(settingsFile), "AdminService.rem");
            RemotingServices.Marshal(new ApplicationService(settingsFile), "ApplicationService.rem");
            Console.WriteLine("tcp://127.0.0.1:{0}/AdminService.rem und ApplicationService.rem aus {1}", args[0], settingsFile);

            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Liest die Zeilen Key=Value der Einstellungsdatei, in ihrer Reihenfolge.
        /// </summary>
        public static List<KeyValuePair<string, string>> ReadSettings(string settingsFile)
        {
            var settings = new List<KeyValuePair<string, string>>();
            foreach (string line in File.ReadAllLines(settingsFile))
            {
                int pos = line.IndexOf('=');
                if (pos > 0)
                {
                    settings.Add(new KeyValuePair<string, string>(line.Substring(0, pos).Trim(), line.Substring(pos + 1).Trim()));
                }
            }

            return settings;
        }
    }
}
