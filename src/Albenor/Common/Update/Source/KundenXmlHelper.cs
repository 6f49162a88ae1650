/*
 * Finds, for one customer, which server each login uses by downloading XML files in parallel from
 * several update servers. GetInfo builds the server list and fetches V6-Manager.xml from every
 * server to collect manager ids. It then requests id plus customer plus ".xml" from every server
 * for every id. Login entries from all returned documents are merged into one KundenXmlInfo,
 * keeping the latest start time per login, and sorted. MyDownloader runs one thread per server,
 * while FetchAll polls those threads, aborts stragglers after a deadline and groups the results by
 * requested file name.
 */
using System.IO;
using System.Net;
using System.Xml;
using Albenor.Common.Update.Source;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Result of GetInfo: the value of the "Firma" entry plus the login list, which holds at most
    /// one entry per login name compared without regard to case.
    /// </summary>
    internal class KundenXmlInfo
    {
        public KundenXmlInfo()
        {
            this.Logins = new List<KundenXmlLoginInfo>();
        }
        public string Firma { get; set; }
        public List<KundenXmlLoginInfo> Logins { get; private set; }
        /// <summary>
        /// Linear search that ignores case and returns the position in Logins, or -1; for example
        /// "Admin" finds a stored "admin".
        /// </summary>
        public int FindLoginIndex(string login)
        {
            for (int i = 0; i < this.Logins.Count; i++)
            {
                if (string.Compare(login, this.Logins[i].Login, true) == 0)
                    return i;
            }
            return -1;
        }
    }


    internal class KundenXmlLoginInfo
    {
        public string Login { get; set; }
        public string Manager { get; set; }
        public string Server { get; set; }
        /// <summary>
        /// Parsed as UTC from the startTime attribute; null when the entry has none.
        /// </summary>
        public DateTime? StartTime { get; set; }
    }

    internal static class KundenXmlHelper
    {
        /// <summary>
        /// Extension helpers that treat a null collection like an empty one; both the server list
        /// and the dictionaries returned by FetchAll implement ICollection.
        /// </summary>
        private static bool IsNullOrEmpty(this ICollection coll)
        {
            return coll == null || coll.Count == 0;
        }

        private static bool IsNonEmpty(this ICollection coll)
        {
            return ! IsNullOrEmpty(coll);
        }
        
        /// <summary>
        /// Throws ApplicationException at each stage that yields nothing: no servers, no manager
        /// ids, no customer file downloaded, or no login left after filtering. A null or empty
        /// login takes every login.
        /// </summary>
        public static KundenXmlInfo GetInfo(string kunde, string login, ProxyInfo proxyInfo)
        {
            var serverList = GetUpdateServerList();
            if (IsNullOrEmpty(serverList))
                throw new ApplicationException("Der Updateserver konnte nicht ermittelt werden.");
            var managerKennungen = GetManagerKennungen(serverList, proxyInfo);
            if (managerKennungen.Count == 0)
                throw new ApplicationException("In der V6-Manager.xml fehlen die Kennungen.");
            // Jede Kennung muss nacheinander durchprobiert werden ...
            Dictionary<string, string> manager_urlmap = new Dictionary<string, string>();
            List<string> defaultKundenXmlLocations = new List<string>();
            string suffix = kunde + ".xml";
            foreach (string id in managerKennungen)
            {
                // Plain concatenation: id "abc/" and customer "K1" give "abc/K1.xml", which each
                // downloader later resolves against its server's base URL.
                string url = id + suffix;
                defaultKundenXmlLocations.Add(url);
                // The ids come from a HashSet, so each url is distinct and Add meets no duplicate
                // key; the map lets each downloaded document be traced back to its manager id.
                manager_urlmap.Add(url, id);
            }
            // Hole und parse KundenXml ..
            var aggregator = FetchAll(serverList, defaultKundenXmlLocations, proxyInfo);
            if (IsNullOrEmpty(aggregator))
                throw new ApplicationException("Die KundenXml wurde nicht gefunden.");
            bool useFilter = ! string.IsNullOrEmpty(login);
            KundenXmlInfo retVal = new KundenXmlInfo();
            // Keys are the requested relative names; each maps to the documents from every server
            // that returned it, so the same login can arrive several times.
            foreach (string reqUrl in aggregator.Keys)
            {
                foreach (XmlDocument doc in aggregator[reqUrl])
                {
                    // A failure inside one document only stops that document's remaining entries;
                    // it is traced and the other documents still count.
                    try
                    {
                        foreach (XmlNode loginNode in doc.SelectNodes("/logins/add"))
                        {
                            string loginName = GetAttr(loginNode, "key");
                            if (string.IsNullOrEmpty(loginName))
                                continue;
                            string wert = GetAttr(loginNode, "value");
                            if (string.IsNullOrEmpty(wert))
                                continue;
                            // The "Firma" entry sets the company instead of adding a login and is
                            // checked before the login filter, so it is taken even when filtering;
                            // the last one read wins.
                            if (loginName == "Firma")
                            {
                                retVal.Firma = wert;
                                continue;
                            }
                            if (useFilter && string.Compare(login, loginName, true) != 0)
                                continue;
                            KundenXmlLoginInfo info = new KundenXmlLoginInfo
                            {
                                Login = loginName,
                                Manager = manager_urlmap[reqUrl],
                                Server = wert,
                            };
                            string startTime = GetAttr(loginNode, "startTime");
                            if (! string.IsNullOrEmpty(startTime))
                            {
                                // Ein Eintrag mit ungültiger Startzeit wird übergangen, die übrigen zählen weiter.
                                try
                                {
                                    info.StartTime = XmlConvert.ToDateTime(startTime, XmlDateTimeSerializationMode.Utc);
                                }
                                catch (FormatException exc)
                                {
                                    Trace.WriteLine(exc.Message);
                                    continue;
                                }
                            }
                            // wichtig: die gemachste Einträge NICHT blind hinzufügen ...
                            int index = retVal.FindLoginIndex(info.Login);
                            // A new login is added. A repeat replaces the stored entry only when
                            // it has a start time and the stored one has none or an earlier one.
                            // Stored 10:00 and new 12:00 gives a replacement; a repeat without a
                            // start time is dropped.
                            if (index < 0)
                                retVal.Logins.Add(info); // erstmalige Nutzung
                            else if (info.StartTime.HasValue)
                            {
                                // doppelte Nutzung - spätestes ist Gewinner ..
                                KundenXmlLoginInfo oldInfo = retVal.Logins[index];
                                if (oldInfo.StartTime.HasValue)
                                {
                                    if (oldInfo.StartTime.Value >= info.StartTime.Value)
                                        continue;
                                }
                                retVal.Logins[index] = info;
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        Trace.WriteLine(exc.Message);
                    }
                }
            }
            if (retVal.Logins.Count == 0)
            {
                if (useFilter)
                    throw new ApplicationException(string.Format("In der KundenXml fehlen das Login {0}.", login));
                throw new ApplicationException("In der KundenXml gibt es keine Logins.");
            }
            // Sorts by manager id, then by login, using the culture-sensitive, case-sensitive
            // string.Compare.
            retVal.Logins.Sort(delegate(KundenXmlLoginInfo x, KundenXmlLoginInfo y)
            {
                int result = string.Compare(x.Manager, y.Manager);
                if (result == 0)
                    result = string.Compare(x.Login, y.Login);
                return result;
            });
            return retVal;
        }

        /// <summary>
        /// Collects the distinct non-empty id attributes under /manager/add from every server's
        /// V6-Manager.xml. Download or parse failures only leave the set smaller, and GetInfo turns
        /// an empty set into an exception.
        /// </summary>
        private static HashSet<string> GetManagerKennungen(List<string> serverList, ProxyInfo proxyInfo)
        {
            // Welche zugelassenen Kennungen werden unterstützt?
            HashSet<string> hashSet = new HashSet<string>();
            List<string> requestList = new List<string>();
            requestList.Add("V6-Manager.xml");
            {
                var aggregator = FetchAll(serverList, requestList, proxyInfo);
                if (IsNonEmpty(aggregator))
                {
                    foreach (var list in aggregator.Values)
                    {
                        foreach (XmlDocument doc in list)
                        {
                            try
                            {
                                foreach (XmlNode node in doc.SelectNodes("/manager/add"))
                                {
                                    string id = GetAttr(node, "id");
                                    if (! string.IsNullOrEmpty(id))
                                        hashSet.Add(id);
                                }
                            }
                            catch (Exception exc)
                            {
                                Trace.WriteLine(exc.Message);
                            }
                        }
                    }
                }
            }
            return hashSet;
        }

        static string GetAttr(XmlNode node, string name)
        {
            if (node != null)
            {
                // Returns null when the node or the attribute is missing, which callers treat like
                // an empty value.
                XmlAttribute attr = node.Attributes[name];
                if (attr != null)
                    return attr.Value;
            }
            return null;
        }

        /// <summary>
        /// The configured server, when set, comes first, followed by the fixed defaults. Order only
        /// affects which server is named in trace messages, since FetchAll merges results in
        /// completion order.
        /// </summary>
        private static List<string> GetUpdateServerList()
        {
            List<string> retVal = new List<string>();
            // gibt es einen UpdateServer?
            string value = V6ConfigReader.Instance.GetValue("UpdateServer");
            if (! string.IsNullOrEmpty(value))
                retVal.Add(value);
            // Default-Server ..
            retVal.Add("http://www.updates-primary.example");
            retVal.Add("http://update.mirror-one.example");
            retVal.Add("http://www.client-mirror.example");
            retVal.Add("https://update.secure-host.example/");
            return retVal;
        }

        private static Dictionary<string, List<XmlDocument>> FetchAll(List<string> serverList, List<string> fileNames, ProxyInfo proxyInfo)
        {
            // Each response stream is loaded into an XmlDocument; a parse failure throws inside
            // DoWork and is recorded as an error, so that file is simply absent from the results.
            return MyDownloader<XmlDocument>.FetchAll(serverList, fileNames, proxyInfo, delegate(Stream stream)
                {
                    XmlDocument retVal = new XmlDocument();
                    retVal.Load(stream);
                    return retVal;
                });
        }

        /// <summary>
        /// One instance per server, downloading every file name in turn on its own thread. The
        /// volatile finished flag is the only signal the polling thread waits on, and Downloads and
        /// error are read only after it is set.
        /// </summary>
        class MyDownloader<T>
        {
            /// <summary>
            /// Per-request timeout in milliseconds, and also the base for the abort and end
            /// deadlines in FetchAll.
            /// </summary>
            const int timeout_ms = 3000;
            readonly string baseURL;
            readonly List<string> fileNames;
            readonly ProxyInfo proxyInfo;
            readonly Func<Stream, T> fn;
            volatile bool finished;
            Exception error;
            Thread thread;
            public Dictionary<string, T> Downloads { get; private set; }

            /// <summary>
            /// Starts all downloaders, waits 250 ms, then polls continuously. With 3000 ms the
            /// remaining threads are aborted once after 3200 ms. After 4500 ms the method returns
            /// whatever has been collected, even when some downloaders never finished.
            /// </summary>
            public static Dictionary<string, List<T>> FetchAll(List<string> serverList, List<string> fileNames, ProxyInfo proxyInfo, Func<Stream, T> fn)
            {
                // Ordinal keys group the results exactly by the requested file name string.
                Dictionary<string, List<T>> retVal = new Dictionary<string, List<T>>(StringComparer.Ordinal);

                if (serverList == null || serverList.Count == 0)
                    return retVal;
                MyDownloader<T>[] downloaders = new MyDownloader<T>[serverList.Count];
                for (int i = 0; i < downloaders.Length; i++)
                {
                    MyDownloader<T> downloader = new MyDownloader<T>(serverList[i], fileNames, proxyInfo, fn);
                    downloaders[i] = downloader;
                    downloader.Start();
                }
                Sleep(250);
                int finishedCount = 0;
                bool abortDone = false;
                DateTime starttime = DateTime.Now;
                DateTime abortTime = starttime.AddMilliseconds(timeout_ms + 200);
                DateTime endTime = starttime.AddMilliseconds(timeout_ms * 1.5);
                while (finishedCount < downloaders.Length)
                {
                    for (int i = 0; i < downloaders.Length; i++)
                    {
                        MyDownloader<T> downloader = downloaders[i];
                        if (downloader == null)
                            continue;
                        if (downloader.finished)
                        {
                            ++finishedCount;
                            // Clearing the slot ensures each downloader is merged and counted only
                            // once.
                            downloaders[i] = null; // auf keine Fall mehr zugreifen ..
                            if (downloader.Downloads != null)
                            {
                                foreach (var keyValuePair in downloader.Downloads)
                                {
                                    string fileReq = keyValuePair.Key;
                                    List<T> list;
                                    if (! retVal.TryGetValue(fileReq, out list))
                                    {
                                        list = new List<T>();
                                        retVal.Add(fileReq, list);
                                    }
                                    list.Add(keyValuePair.Value);
                                }
                            }
                            if (downloader.error != null)
                            {
                                Trace.WriteLine(string.Format("{0}: {1}", serverList[i], downloader.error.Message));
                            }
                            // Returning here as soon as the last downloader is merged avoids
                            // another pass over the deadline checks.
                            if (finishedCount == serverList.Count)
                                return retVal; // fertig ..
                        }
                    }

                    // Hier werden offene Verbindungzen erstmal geschlossen, aber nur dann, wenn 3 Sekunden abgelaufen sind ...
                    DateTime now = DateTime.Now;
                    // Because of the else-if, the pass that aborts does not also test endTime, so
                    // aborted threads get at least one more pass to set finished.
                    if (!abortDone && now > abortTime)
                    {
                        abortDone = true;
                        for (int i = 0; i < downloaders.Length; i++)
                        {
                            MyDownloader<T> downloader = downloaders[i];
                            if (downloader != null)
                            {
                                downloader.Abort();
                            }
                        }
                    }
                    else if (now > endTime)
                        return retVal;
                }
                return retVal;
            }

            /// <summary>
            /// On an STA thread a timed Join is used instead of Thread.Sleep, since Join keeps
            /// processing messages while it waits. Values of 1 or less, and Timeout.Infinite, go
            /// straight to Thread.Sleep.
            /// </summary>
            static void Sleep(int millisecondsTimeout)
            {
                if (millisecondsTimeout > 1 && millisecondsTimeout != Timeout.Infinite)
                {
                    Thread thread = Thread.CurrentThread;
                    if (thread.GetApartmentState() == ApartmentState.STA)
                    {
                        thread.Join(millisecondsTimeout);
                        return;
                    }
                }
                Thread.Sleep(millisecondsTimeout);
            }

            private MyDownloader(string baseURL, List<string> fileNames, ProxyInfo proxyInfo, Func<Stream, T> fn)
            {
                this.baseURL = baseURL;
                this.fileNames = fileNames;
                this.proxyInfo = proxyInfo;
                this.fn = fn;
            }

            /// <summary>
            /// If creating or starting the thread fails, the downloader is marked finished with
            /// that error, so FetchAll still counts it and Downloads stays null.
            /// </summary>
            public void Start()
            {
                try
                {
                    thread = new Thread(DoWork);
                    thread.Start();
                }
                catch (Exception exc)
                {
                    this.finished = true;
                    this.error = exc;
                }
            }

            /// <summary>
            /// Only a thread that is still alive is aborted; any exception is traced rather than
            /// passed to FetchAll.
            /// </summary>
            public void Abort()
            {
                try
                {
                    if (thread != null && thread.IsAlive)
                        thread.Abort();
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(exc.Message);
                }
            }

            private void DoWork()
            {
                try
                {
                    // Assigned first thing so that a downloader that fails every request still
                    // reports an empty dictionary instead of null.
                    Downloads = new Dictionary<string, T>(StringComparer.Ordinal);
                    ProxyInfo useProxyInfo = ProxyInfo.Normalize(proxyInfo);
                    using (MyWebClient client = new MyWebClient(true))
                    {
                        Uri baseUrl = new Uri(baseURL);
                        for (int i = 0; i < fileNames.Count; i++)
                        {
                            try
                            {
                                string fileReq = fileNames[i];
                                Uri fileUri = new Uri(baseUrl, fileReq);
                                if (i == 0)
                                {
                                    // The client is reused for every file, so the proxy and
                                    // timeout set on the first request also apply to the later
                                    // ones.
                                    client.Proxy = MyWebClient.CreateProxy(useProxyInfo, fileUri);
                                    client.TimeOut = timeout_ms;
                                }
                                using (Stream stream = client.OpenRead(fileUri.AbsoluteUri))
                                {
                                    T result = fn(stream);
                                    Downloads.Add(fileReq, result);
                                }
                            }
                            catch (Exception exc)
                            {
                                // A failed file is recorded and the loop moves on, so one missing
                                // file does not stop the other requests to the same server.
                                SetFirstError(exc);
                                Trace.WriteLine(exc.Message);
                            }
                        }
                        return;
                    }
                }
                catch (ThreadAbortException exc)
                {
                    SetFirstError(exc);
                    // ResetAbort keeps the abort from being re-raised after the catch block; the
                    // abort is kept as the error, and the finally block still sets finished.
                    Thread.ResetAbort();
                }
                catch (Exception exc) // z.B. WebException, ArgumentNullException
                {
                    SetFirstError(exc);
                }
                finally
                {
                    this.finished = true;
                }
            }

            void SetFirstError(Exception exc)
            {
                // Only the first error is kept, so the trace in FetchAll reports the earliest
                // failure for each server.
                if (this.error == null)
                    this.error = exc;
            }
        }
    }
}
