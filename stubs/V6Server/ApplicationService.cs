// Stand-in für den V6-Server: der ApplicationService mit den Update-URIs.
using System;
using System.Collections.Generic;

using Albenor.Common.Interfaces;

namespace Albenor.V6Server
{
    /// <summary>
    /// Liefert ClientUpdateUri und die AlternativeUpdateUri-Zeilen der Einstellungsdatei.
    /// </summary>
    public class ApplicationService : MarshalByRefObject, IApplicationService
    {
        private readonly string settingsFile;

        public ApplicationService(string settingsFile)
        {
            this.settingsFile = settingsFile;
        }

        public string GetClientUpdateUriAsString()
        {
            Console.WriteLine("ApplicationService.GetClientUpdateUriAsString()");
            List<string> values = this.GetValues("ClientUpdateUri");
            return values.Count == 0 ? null : values[0];
        }

        public List<string> GetAlternativeUpdateUriList()
        {
            Console.WriteLine("ApplicationService.GetAlternativeUpdateUriList()");
            return this.GetValues("AlternativeUpdateUri");
        }

        public override object InitializeLifetimeService()
        {
            // Lebt, solange der Server läuft
            return null;
        }

        private List<string> GetValues(string key)
        {
            var values = new List<string>();
            foreach (KeyValuePair<string, string> setting in Program.ReadSettings(this.settingsFile))
            {
                if (setting.Key == key)
                {
                    values.Add(setting.Value);
                }
            }

            return values;
        }
    }
}
