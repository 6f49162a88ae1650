/*
 * COM import of a drive collection class. Its only declared member is GetEnumerator, under the
 * standard new-enum dispatch id. A custom marshaler wraps the COM enumerator as an IEnumerator so
 * the drives can be walked with foreach.
 */
namespace IWshRuntimeLibrary
{
	using System;
	using System.Collections;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[ComImport, ClassInterface ((short) 0), Guid ("C7C3F5B2-88A3-11D0-ABCB-00A0C90FFFC0"), ComVisible (true)]
	public class DrivesClass : IDriveCollection, Drives, IEnumerable
	{
		[DispId (-4)][return: MarshalAs (UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[MethodImpl (MethodImplOptions.InternalCall), TypeLibFunc ((short) 0x41)]
		public virtual extern IEnumerator GetEnumerator();
	}
}
