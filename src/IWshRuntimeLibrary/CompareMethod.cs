/*
 * COM-visible enum selecting binary, text or database comparison.
 */
namespace IWshRuntimeLibrary
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[ComVisible (true)]
	public enum CompareMethod
	{
		BinaryCompare = 0,
		TextCompare = 1,
		DatabaseCompare = 2,
	}
}
