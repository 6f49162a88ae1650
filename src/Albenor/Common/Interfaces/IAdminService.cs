namespace Albenor.Common.Interfaces
{
    /// <summary>
    /// Remoting-Schnittstelle des AdminService im V6-Server.
    /// </summary>
    public interface IAdminService
    {
        /// <summary>
        /// Führt die Server-Methode <paramref name="method"/> mit den Argumenten aus.
        /// </summary>
        object Execute(string method, params object[] args);
    }
}
