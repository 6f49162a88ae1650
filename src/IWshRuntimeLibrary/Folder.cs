namespace IWshRuntimeLibrary
{
	/// <summary>
	/// Schnittstelle der Klasse FolderClass.
	/// </summary>
	public interface Folder : IFolder
	{
	}
}
