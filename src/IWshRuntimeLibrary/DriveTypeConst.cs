/*
 * COM-visible drive kinds, with 0 for a drive of unknown type.
 */
namespace IWshRuntimeLibrary
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[ComVisible (true)]
	public enum DriveTypeConst
	{
		UnknownType = 0,
		Removable = 1,
		Fixed = 2,
		Remote = 3,
		CDRom = 4,
		RamDisk = 5,
	}
}
