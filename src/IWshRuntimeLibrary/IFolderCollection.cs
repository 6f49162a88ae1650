namespace IWshRuntimeLibrary
{
	using System.Collections;

	/// <summary>
	/// Schnittstelle einer Verzeichnisliste, mit den Methoden von FoldersClass.
	/// </summary>
	public interface IFolderCollection : IEnumerable
	{
		Folder Add(string Name);

		new IEnumerator GetEnumerator();
	}
}
