// Stand-in für Windows Script Host: schreibt die Verknüpfung als Textdatei statt als .lnk.
namespace IWshRuntimeLibrary
{
	/// <summary>
	/// Verknüpfung, die ihre Eigenschaften als Textzeilen in ihre Datei schreibt.
	/// </summary>
	public class WshShortcut : IWshShortcut
	{
		private readonly string fullName;

		public WshShortcut(string fullName)
		{
			this.fullName = fullName;
		}

		public string TargetPath { get; set; }

		public string Description { get; set; }

		public string IconLocation { get; set; }

		public string WorkingDirectory { get; set; }

		public void Save()
		{
			// Der Desktop-Ordner fehlt auf Rechnern ohne Windows-Desktop
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(this.fullName));
			System.IO.File.WriteAllLines(this.fullName, new[]
			{
				"TargetPath=" + this.TargetPath,
				"Description=" + this.Description,
				"IconLocation=" + this.IconLocation,
				"WorkingDirectory=" + this.WorkingDirectory,
			});
		}
	}
}
