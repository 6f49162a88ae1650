/*
 * Picks, among the update URIs, the one whose server answers a single request fastest, and reports
 * the length of the file there. GetFastestUri can try a .7z variant of every URI first and falls
 * back to the URIs as given. FindFastestUri handles each pass: it sends one request per URI, HEAD
 * for HTTP, through the proxy built by MyWebClient.CreateProxy, and keeps the quickest success. A
 * failed request is only traced, so one dead mirror does not stop the search. When no URI answers
 * at all, GetFastestUri throws ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Cache;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Ermittelt unter den Update-URIs diejenige, die am schnellsten antwortet.
    /// </summary>
    internal static class UriChecker
    {
        // Wartezeit je Anfrage in Millisekunden
        private const int TimeOut = 5000;

        /// <summary>
        /// Liefert die URI, die am schnellsten antwortet, und in <paramref name="totalLength"/> die Länge der Datei
        /// (0, falls der Server keine Länge übermittelt). Mit <see cref="UriCheckerParam.CheckFor7Zip"/> werden zuerst
        /// die 7z-Dateien gesucht.
        /// </summary>
        public static Uri GetFastestUri(UriCheckerParam param, out long totalLength)
        {
            Uri result = null;
            totalLength = 0;

            if (param.CheckFor7Zip)
            {
                var sevenZipUriList = new List<Uri>();
                foreach (Uri uri in param.UpdateUriList)
                {
                    sevenZipUriList.Add(new Uri(Path.ChangeExtension(uri.AbsoluteUri, ".7z")));
                }

                result = FindFastestUri(sevenZipUriList, param, out totalLength);
            }

            // Reached when CheckFor7Zip is off or no .7z file answered; totalLength is then
            // overwritten by this second pass.
            if (result == null)
            {
                result = FindFastestUri(param.UpdateUriList, param, out totalLength);
            }

            if (result == null)
            {
                throw new ApplicationException("Es wurde keine Update-Datei gefunden.");
            }

            return result;
        }

        private static Uri FindFastestUri(IList<Uri> uriList, UriCheckerParam param, out long totalLength)
        {
            Uri result = null;
            // Starting at long.MaxValue lets the first successful response always win. A later one
            // replaces it only if strictly faster, so on a tie the earlier URI in the list stays.
            long fastest = long.MaxValue;
            totalLength = 0;

            ProxyInfo proxyInfo = ProxyInfo.Normalize(param.ProxyInfo);
            foreach (Uri uri in uriList)
            {
                try
                {
                    WebRequest request = WebRequest.Create(uri);
                    // HEAD asks only for headers, so the file is not downloaded while timing.
                    // Non-HTTP requests, such as file URIs, keep their default method.
                    if (request is HttpWebRequest)
                    {
                        request.Method = "HEAD";
                    }

                    request.Timeout = TimeOut;
                    request.Proxy = MyWebClient.CreateProxy(proxyInfo, uri);
                    if (param.NoCache)
                    {
                        request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                    }

                    // Timing starts after the request is set up, so it covers only the wait for
                    // the response.
                    Stopwatch watch = Stopwatch.StartNew();
                    using (WebResponse response = request.GetResponse())
                    {
                        long elapsed = watch.ElapsedMilliseconds;
                        Trace.WriteLine(string.Format("{0}: {1} ms", uri, elapsed));
                        if (elapsed < fastest)
                        {
                            fastest = elapsed;
                            result = uri;
                            // ContentLength is -1 when the server sends no length; Math.Max turns
                            // that into the promised 0.
                            totalLength = Math.Max(response.ContentLength, 0);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including the 5000 ms timeout, only skips this URI; if every
                    // URI fails, the result stays null.
                    Trace.WriteLine(string.Format("{0}: {1}", uri, ex.Message));
                }
            }

            return result;
        }
    }
}
