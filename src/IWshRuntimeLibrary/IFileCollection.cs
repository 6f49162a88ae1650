namespace IWshRuntimeLibrary
{
	using System.Collections;

	/// <summary>
	/// Schnittstelle einer Dateiliste, mit den Methoden von FilesClass.
	/// </summary>
	public interface IFileCollection : IEnumerable
	{
		new IEnumerator GetEnumerator();
	}
}
