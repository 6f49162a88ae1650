/*
 * COM-visible file attribute bits. Each value is a single flag, so several combine with bitwise
 * OR, and Normal (0) means none is set.
 */
namespace IWshRuntimeLibrary
{
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[ComVisible (true)]
	public enum FileAttribute
	{
		Normal = 0,
		ReadOnly = 1,
		Hidden = 2,
		System = 4,
		Volume = 8,
		Directory = 0x10,
		Archive = 0x20,
		Alias = 0x400,
		Compressed = 0x800,
	}
}
