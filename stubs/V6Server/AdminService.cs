// Stand-in für den V6-Server: der AdminService mit der einen Methode, die das Update aufruft.
using System;
using System.Collections.Generic;
using System.Data;

using Albenor.Common.Interfaces;

namespace Albenor.V6Server
{
    /// <summary>
    /// Liefert die Update-Informationen aus der Einstellungsdatei.
    /// </summary>
    public class AdminService : MarshalByRefObject, IAdminService
    {
        private readonly string settingsFile;

        public AdminService(string settingsFile)
        {
            this.settingsFile = settingsFile;
        }

        public object Execute(string method, params object[] args)
        {
            Console.WriteLine("AdminService.{0}({1})", method, string.Join(", ", args));
            if (method != "GetClientUpdateInfo")
            {
                throw new NotSupportedException(string.Format("Unbekannte Methode {0}.", method));
            }

            var table = new DataTable("ClientUpdateInfo");
            table.Columns.Add("Key", typeof(string));
            table.Columns.Add("Value", typeof(string));
            foreach (KeyValuePair<string, string> setting in Program.ReadSettings(this.settingsFile))
            {
                table.Rows.Add(setting.Key, setting.Value);
            }

            var dataSet = new DataSet();
            dataSet.Tables.Add(table);
            return dataSet;
        }

        public override object InitializeLifetimeService()
        {
            // Lebt, solange der Server läuft
            return null;
        }
    }
}
