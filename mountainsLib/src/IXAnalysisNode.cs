/*
 * Declares a COM interface for an analysis node that extends IXDocumentNode and adds a Name
 * string.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComImport]
    [TypeLibType((short)0x1040)]
    [Guid("530FF6CD-B63F-4997-9E2D-4E53D5C1E0D3")]
    public interface IXAnalysisNode : IXDocumentNode
    {
        /// <summary>
        /// ParentArray, HasParent and NodeGUID are declared again with the same DispIds 1 to 3 as
        /// in IXDocumentNode, which hides the base members in C#. Their order here sets their
        /// vtable slots for early-bound calls.
        /// </summary>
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
        /// <summary>
        /// Name uses DispId 101, apart from the base ids 1 to 3, and comes back as a BSTR.
        /// </summary>
        [DispId(101)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(101)]
            get;
        }
    }
}
