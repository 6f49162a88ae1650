using System;
using System.Net;
using System.Net.Cache;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// WebClient mit Timeout und wahlweise ohne Cache.
    /// </summary>
    internal class MyWebClient : WebClient
    {
        private readonly bool noCache;

        /// <param name="noCache">Bei true umgeht jede Anfrage die Caches.</param>
        public MyWebClient(bool noCache)
        {
            this.noCache = noCache;
        }

        /// <summary>
        /// Timeout jeder Anfrage in Millisekunden; 0 lässt den Standard.
        /// </summary>
        public int TimeOut { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            if (this.TimeOut > 0)
            {
                request.Timeout = this.TimeOut;
            }

            if (this.noCache)
            {
                request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
            }

            return request;
        }

        /// <summary>
        /// Liefert den Proxy für <paramref name="uri"/>: ohne <paramref name="proxyInfo"/> den des Systems,
        /// sonst den angegebenen Proxy mit seinen Anmeldedaten.
        /// </summary>
        public static IWebProxy CreateProxy(ProxyInfo proxyInfo, Uri uri)
        {
            if (proxyInfo == null)
            {
                IWebProxy systemProxy = WebRequest.GetSystemWebProxy();
                if (systemProxy == null || systemProxy.IsBypassed(uri))
                {
                    return null;
                }

                var proxy = new WebProxy(systemProxy.GetProxy(uri));
                proxy.UseDefaultCredentials = true;
                return proxy;
            }

            var webProxy = new WebProxy(proxyInfo.Server + ":" + proxyInfo.Port);
            if (!string.IsNullOrEmpty(proxyInfo.User))
            {
                webProxy.Credentials = new NetworkCredential(proxyInfo.User, proxyInfo.Password, proxyInfo.Domain);
            }

            return webProxy;
        }
    }
}
