/*
 * Holds the connection values for one login, filled by KundenXml.Initialize.
 */
namespace Albenor.Common.Update.Source
{
    internal class LoginInfo
    {
        public string TcpChannel { get; set; }
        public string V6Manager { get; set; }
    }
}
