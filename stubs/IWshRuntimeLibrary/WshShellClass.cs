// Stand-in für Windows Script Host (WshShellClass), den es nur unter Windows gibt.
// Nur die Member, die Installer.CreateShortcut aufruft.
namespace IWshRuntimeLibrary
{
	/// <summary>
	/// Ersatz für die Shell-Klasse von Windows Script Host: legt Verknüpfungen an.
	/// </summary>
	public class WshShellClass
	{
		/// <summary>
		/// Liefert eine Verknüpfung mit dem Pfad <paramref name="PathLink"/>, die Save schreibt.
		/// </summary>
		public object CreateShortcut(string PathLink)
		{
			return new WshShortcut(PathLink);
		}
	}
}
