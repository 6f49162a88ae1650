namespace Albenor.Common.Update
{
    /// <summary>
    /// Art des Updates, aus dem Parameter -mode.
    /// </summary>
    internal enum UpdateModus
    {
        /// <summary>
        /// Noch nicht aus der Befehlszeile gelesen.
        /// </summary>
        Undefined = 0,
        Client,
        Server,
        ListLabel,
        Elster,
        CwService,
        VsRedistributables,
        V5,

        /// <summary>
        /// Das Update des V6-Clients selbst, also dasselbe wie Client.
        /// </summary>
        V6 = Client,
    }
}
