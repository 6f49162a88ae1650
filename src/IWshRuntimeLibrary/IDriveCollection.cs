/*
 * COM interface of the drive collection, implemented by DrivesClass. It redeclares
 * IEnumerable.GetEnumerator with new, so that the COM new-enum dispatch id and the custom
 * enumerator marshaling apply to it.
 */
namespace IWshRuntimeLibrary
{
	using System;
	using System.Collections;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[ComImport, Guid ("C7C3F5A1-88A3-11D0-ABCB-00A0C90FFFC0"), TypeLibType ((TypeLibTypeFlags) 0x10d0), ComVisible (true)]
	public interface IDriveCollection : IEnumerable
	{
		[DispId (-4)][return: MarshalAs (UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[MethodImpl (MethodImplOptions.InternalCall), TypeLibFunc ((short) 0x41)]
		new IEnumerator GetEnumerator();
	}
}
