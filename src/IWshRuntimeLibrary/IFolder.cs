namespace IWshRuntimeLibrary
{
	/// <summary>
	/// Schnittstelle eines Verzeichnisses, mit den Methoden von FolderClass.
	/// </summary>
	public interface IFolder
	{
		void Delete(bool Force);

		void Copy(string Destination, bool OverWriteFiles);

		void Move(string Destination);

		TextStream CreateTextFile(string FileName, bool Overwrite, bool Unicode);
	}
}
