// Stand-in für Windows Script Host: die Verknüpfung, die WshShellClass.CreateShortcut liefert.
namespace IWshRuntimeLibrary
{
	/// <summary>
	/// Eine Verknüpfung mit den Eigenschaften, die der Installer setzt.
	/// </summary>
	public interface IWshShortcut
	{
		string TargetPath { get; set; }

		string Description { get; set; }

		string IconLocation { get; set; }

		string WorkingDirectory { get; set; }

		/// <summary>
		/// Schreibt die Verknüpfung in ihre Datei.
		/// </summary>
		void Save();
	}
}
