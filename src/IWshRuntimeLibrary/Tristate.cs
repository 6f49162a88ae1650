namespace IWshRuntimeLibrary
{
	/// <summary>
	/// Format, in dem FileClass eine Textdatei öffnet.
	/// </summary>
	public enum Tristate
	{
		TristateFalse,
	}
}
