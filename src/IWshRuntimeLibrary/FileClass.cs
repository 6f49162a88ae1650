/*
 * COM import of a file object whose default member is Path. Its extern methods are implemented by
 * the COM object and reached by dispatch id. Delete defaults Force to false, and Copy defaults
 * OverWriteFiles to true. OpenAsTextStream defaults to IOMode.ForReading with
 * Tristate.TristateFalse as format and returns the TextStream interface.
 */
namespace IWshRuntimeLibrary
{
	using System;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[ComImport, Guid ("C7C3F5B5-88A3-11D0-ABCB-00A0C90FFFC0"), ClassInterface ((short) 0), DefaultMember ("Path"), ComVisible (true)]
	public class FileClass : IFile, File
	{
		[DispId (0x4b0)]
		[MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void Delete([In, Optional, DefaultParameterValue (false)] bool Force);

		[DispId (0x4b2)]
		[MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void Copy([In, MarshalAs (UnmanagedType.BStr)] string Destination, [Optional, DefaultParameterValue (true), In] bool OverWriteFiles);

		[DispId (0x4b4)]
		[MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void Move([In, MarshalAs (UnmanagedType.BStr)] string Destination);

		[DispId (0x44c)][return: MarshalAs (UnmanagedType.Interface)]
		[MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern TextStream OpenAsTextStream([In] IOMode IOMode = IWshRuntimeLibrary.IOMode.ForReading, [In] Tristate Format = Tristate.TristateFalse);
	}
}
