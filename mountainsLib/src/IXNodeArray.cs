/*
 * Declares the COM interface of a native node collection: count gives its size and GetNode returns
 * one element as an IXDocumentNode interface pointer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComImport, TypeLibType((short)0x1040), Guid("EF1107A7-EE9C-46EF-BA79-E97DFFD10AE8")]
    public interface IXNodeArray
    {
        [DispId(1)]
        int count { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
            get; }

        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IXDocumentNode GetNode([In] int index);
    }
}
