namespace IWshRuntimeLibrary
{
	/// <summary>
	/// Schnittstelle der Klasse FilesClass.
	/// </summary>
	public interface Files : IFileCollection
	{
	}
}
