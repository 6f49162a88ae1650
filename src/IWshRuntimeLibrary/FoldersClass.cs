/*
 * COM import of a folder collection class. Add takes a name and returns a Folder as an interface
 * pointer. GetEnumerator, under the new-enum dispatch id, is converted by a custom marshaler into
 * an IEnumerator, so the folders can be walked with foreach.
 */
namespace IWshRuntimeLibrary
{
	using System;
	using System.Collections;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[ComImport, Guid ("C7C3F5B4-88A3-11D0-ABCB-00A0C90FFFC0"), ClassInterface ((short) 0), ComVisible (true)]
	public class FoldersClass : IFolderCollection, Folders, IEnumerable
	{
		[DispId (2)][return: MarshalAs (UnmanagedType.Interface)]
		[MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern Folder Add([MarshalAs (UnmanagedType.BStr), In] string Name);

		[DispId (-4)][return: MarshalAs (UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[MethodImpl (MethodImplOptions.InternalCall), TypeLibFunc ((short) 0x41)]
		public virtual extern IEnumerator GetEnumerator();
	}
}
