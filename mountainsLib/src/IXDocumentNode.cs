/*
 * Declares the base COM interface for document nodes: a ParentArray of type IXNodeArray, a
 * HasParent method and a NodeGUID, all read-only and forwarded to the native object by COM
 * interop.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    /// <summary>
    /// IXAnalysisNode and IXDatumNode derive from this interface and reuse DispIds 1 to 3, so an id
    /// changed here must also be changed in both of them.
    /// </summary>
    [ComImport]
    [Guid("72E7ECDB-886F-492C-A0C6-9F494DD1C6C6")]
    [TypeLibType((short)0x1040)]
    public interface IXDocumentNode
    {
        [DispId(1)]
        IXNodeArray ParentArray
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(1)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        bool HasParent();
        [DispId(3)]
        System.Guid NodeGUID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            get;
        }
    }
}
