namespace IWshRuntimeLibrary
{
	/// <summary>
	/// Schnittstelle der Klasse FoldersClass.
	/// </summary>
	public interface Folders : IFolderCollection
	{
	}
}
