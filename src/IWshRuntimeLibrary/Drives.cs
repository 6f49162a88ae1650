namespace IWshRuntimeLibrary
{
	/// <summary>
	/// Schnittstelle der Klasse DrivesClass.
	/// </summary>
	public interface Drives : IDriveCollection
	{
	}
}
