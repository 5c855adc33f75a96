/*
 * Declares a COM interface for a datum node that derives from IXDocumentNode. It declares again
 * ParentArray, HasParent and NodeGUID with the same DispIds, which hides the base members in C#.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComImport]
    [Guid("5DE355FD-AC95-4885-8A66-5FC1EBB76512")]
    [TypeLibType((short)0x1040)]
    public interface IXDatumNode : IXDocumentNode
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
