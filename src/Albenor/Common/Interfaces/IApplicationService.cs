using System.Collections.Generic;

namespace Albenor.Common.Interfaces
{
    /// <summary>
    /// Remoting-Schnittstelle des ApplicationService im V6-Server.
    /// </summary>
    public interface IApplicationService
    {
        /// <summary>
        /// Liefert die URI des Client-Updates.
        /// </summary>
        string GetClientUpdateUriAsString();

        /// <summary>
        /// Liefert die alternativen URIs des Client-Updates.
        /// </summary>
        List<string> GetAlternativeUpdateUriList();
    }
}
