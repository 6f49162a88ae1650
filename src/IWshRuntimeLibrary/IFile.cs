namespace IWshRuntimeLibrary
{
	/// <summary>
	/// Schnittstelle einer Datei, mit den Methoden von FileClass.
	/// </summary>
	public interface IFile
	{
		void Delete(bool Force);

		void Copy(string Destination, bool OverWriteFiles);

		void Move(string Destination);

		TextStream OpenAsTextStream(IOMode IOMode, Tristate Format);
	}
}
