namespace IWshRuntimeLibrary
{
	/// <summary>
	/// Textdatei, die FileClass und FolderClass öffnen oder anlegen.
	/// </summary>
	public interface TextStream
	{
	}
}
