/*
 * Holds proxy settings as plain strings. Normalize turns a null or blank instance into null, so
 * callers need only one check for "no proxy".
 */
namespace Albenor.Common.Update.Source
{
    internal class ProxyInfo
    {
        public string Server { get; set; }

        public string Port { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public string Domain { get; set; }

        /// <summary>
        /// Port is not checked here. An instance with only a port set counts as empty, and
        /// Normalize drops it.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(this.Server)
                    && string.IsNullOrEmpty(this.User)
                    && string.IsNullOrEmpty(this.Password)
                    && string.IsNullOrEmpty(this.Domain);
            }
        }

        public static ProxyInfo Normalize(ProxyInfo proxyInfo)
        {
            if (proxyInfo == null || proxyInfo.IsEmpty)
            {
                return null;
            }

            return proxyInfo;
        }
    }
}
