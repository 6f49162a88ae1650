/*
 * Loads the company name and the login entries for one customer key through KundenXmlHelper, and
 * keeps each login's server channel and manager value for lookup by login name. Initialize must
 * run before anything else, and every call starts from a fresh, empty state. An empty customer
 * key, or a failed fetch, leaves the lists empty or partly filled, and the failure is only traced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Albenor.Common.Update.Source
{
    internal class KundenXml
    {
        public void Initialize(BackgroundContext bw, string kunde, ProxyInfo proxyInfo)
        {
            Kunde = kunde;

            // Reset runs before the empty-key check. That way an empty key gives an empty Firma,
            // list and dictionary, not leftovers from an earlier call.
            Reset();

            if (string.IsNullOrEmpty(kunde))
            {
                return;
            }

            try
            {
                // UpdateForm's progress handler moves the bar only for values above zero, so -1
                // just shows this text.
                bw.ReportProgress(-1, "Die Verbindungsdaten werden ermittelt...");

                KundenXmlInfo kundenXmlInfo = KundenXmlHelper.GetInfo(kunde, null, proxyInfo);
                if (kundenXmlInfo != null)
                {
                    Firma = kundenXmlInfo.Firma;

                    foreach (KundenXmlLoginInfo loginInfo in kundenXmlInfo.Logins)
                    {
                        string login = loginInfo.Login;

                        LoginInfo info = new LoginInfo();
                        info.TcpChannel = loginInfo.Server;
                        info.V6Manager = loginInfo.Manager;

                        LoginList.Add(login);
                        // A duplicate login makes Add throw after LoginList has already taken the
                        // name. The catch below then ends the loop, so the logins that follow are
                        // not stored.
                        dictLogin.Add(login, info);
                    }
                }
            }
            catch (Exception e)
            {
                // The error is only traced and no message is shown, so the caller carries on with
                // whatever was collected.
                Trace.WriteLine(e);
                // Eine Meldung soll nicht kommen, mann will trotzdem als D-Kunde installieren
            }
        }

        private void Reset()
        {
            Firma = string.Empty;
            LoginList = new List<string>();
            dictLogin = new Dictionary<string, LoginInfo>();
        }

        public string Kunde { get; private set; }

        public string Firma { get; private set; }

        public List<string> LoginList { get; private set; }

        private Dictionary<string, LoginInfo> dictLogin;

        /// <summary>
        /// Returns null for an unknown login. Before Initialize has run, the dictionary is null and
        /// this throws.
        /// </summary>
        internal LoginInfo GetLoginInfo(string login)
        {
            LoginInfo loginInfo;
            this.dictLogin.TryGetValue(login, out loginInfo);
            return loginInfo;
        }

    }
}
