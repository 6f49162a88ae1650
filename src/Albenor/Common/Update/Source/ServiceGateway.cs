using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using System.Collections;

using Albenor.Common.Interfaces;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Klasse, welche die Verbindung zu dem V6-Server ermöglicht
    /// </summary>
    internal class ServiceGateway
    {
        /// <summary>
        /// Die Methode liefert alle für das Client Update notwendigen Daten
        /// </summary>
        public static DataSet GetClientUpdateInfo(params object[] args)
        {
            try
            {
                // The Execute call is wrapped with the original exception as inner. A result that
                // is not a DataSet becomes null, not an error.
                return GetService<IAdminService>("AdminService.rem").Execute("GetClientUpdateInfo", args) as DataSet;
            }
            catch (Exception e)
            {
                throw new ApplicationException("Verbindung zum V6-Server konnte nicht hergestellt werden.", e);
            }
        }

        /// <summary>
        /// Liefert die aktuelle URI vom Update-Pfad
        /// </summary>
        public static IList<Uri> GetClientUpdateUriList()
        {
            IApplicationService applicationService = GetService<IApplicationService>("ApplicationService.rem");

            List<Uri> uriList = new List<Uri>();

            // The primary URI is fetched outside the try, so its failure propagates. Failures
            // while reading the alternatives are only traced.
            string uriAsString = applicationService.GetClientUpdateUriAsString();
            AddUri(uriList, uriAsString);

            try
            {
                List<string> alternativeUpdateUriList = applicationService.GetAlternativeUpdateUriList();
                if (alternativeUpdateUriList != null)
                {
                    foreach (string uriAlternativeText in alternativeUpdateUriList)
                    {
                        AddUri(uriList, uriAlternativeText);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }

            return uriList;
        }

        private static void AddUri(IList<Uri> uriList, string text)
        {
            try
            {
                // Hack, der als temporäre Patch gedacht, eigentlich nicht in die proudktive Welt gehört.
                // Das Problem, wenn der Update-Assistent in dem Update-Pfad auf TcpChannel trift, macht er Blödsinn. 
                // Die TcpChannel-Datei in eine URI Informationen umwandeln. Der Prozess von der V6Setup-Anwendung ist bereits gestartet 
                // und will weitermachen mit dem Update. Techniche als Lösung, zu aufwendig und zudem steht dan auch zweifellos fest, das wir 
                // die Programem nicht Updaten können. Wir können auch keine Pop-up starten mit der Meldung TcpChannel. 
                if (!string.IsNullOrEmpty(text) && !text.StartsWith("TCP-CHANNEL:"))
                {
                    Uri uri = new Uri(text);
                    uriList.Add(uri);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
        }

        /// <summary>
        /// Liefert einen Service
        /// </summary>
        private static T GetService<T>(string serviceName)
        {
            string uriString;
            try
            {
                Uri uri = new Uri(new Uri(CommandLine.Instance.TcpChannel), serviceName);
                uriString = uri.AbsoluteUri;
            }
            catch
            {
                throw new ApplicationException("Ungültiger TCP-Channel.");
            }
            
            // GetObject only builds a remoting proxy; connection errors appear on the first method
            // call.
            return (T)Activator.GetObject(typeof(T), uriString);
        }
    }


}
