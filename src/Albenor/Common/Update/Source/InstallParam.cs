/*
 * Settings passed as one object to Installer, which reads its fields and hands the whole object to
 * V6ConfigWriter; nothing here checks them.
 */
namespace Albenor.Common.Update.Source
{
    internal class InstallParam
    {
        public string Kunde { get; set; }
        public string Login { get; set; }
        public string TcpChannel { get; set; }
        public string V6Manager { get; set; }
        public string Verzeichnis { get; set; }
        public string Logo { get; set; }
        public bool TerminalServerModus { get; set; }
        public ProxyInfo ProxyInfo { get; set; }
    }
}
