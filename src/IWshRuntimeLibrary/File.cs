namespace IWshRuntimeLibrary
{
	/// <summary>
	/// Schnittstelle der Klasse FileClass.
	/// </summary>
	public interface File : IFile
	{
	}
}
