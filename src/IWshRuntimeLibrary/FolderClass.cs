/*
 * COM import of a folder object whose default member is Path, with extern methods implemented by
 * the COM object. Delete, Copy and Move match the file object but use their own dispatch ids, with
 * Force defaulting to false and OverWriteFiles to true. CreateTextFile defaults Overwrite to true
 * and Unicode to false and returns a TextStream interface.
 */
namespace IWshRuntimeLibrary
{
	using System;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[ComImport, ClassInterface ((short) 0), DefaultMember ("Path"), Guid ("C7C3F5B3-88A3-11D0-ABCB-00A0C90FFFC0"), ComVisible (true)]
	public class FolderClass : IFolder, Folder
	{
		[DispId (0x4b1)]
		[MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void Delete([In, Optional, DefaultParameterValue (false)] bool Force);

		[DispId (0x4b3)]
		[MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void Copy([In, MarshalAs (UnmanagedType.BStr)] string Destination, [Optional, DefaultParameterValue (true), In] bool OverWriteFiles);

		[DispId (0x4b5)]
		[MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void Move([In, MarshalAs (UnmanagedType.BStr)] string Destination);

		[DispId (0x44d)][return: MarshalAs (UnmanagedType.Interface)]
		[MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern TextStream CreateTextFile([MarshalAs (UnmanagedType.BStr), In] string FileName, [Optional, DefaultParameterValue (true), In] bool Overwrite, [Optional, DefaultParameterValue (false), In] bool Unicode);
	}
}
