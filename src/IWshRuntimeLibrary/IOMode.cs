namespace IWshRuntimeLibrary
{
	/// <summary>
	/// Art, in der FileClass eine Textdatei öffnet.
	/// </summary>
	public enum IOMode
	{
		ForReading,
	}
}
