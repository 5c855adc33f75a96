/*
 * Declares the COM interface of a reserve node. Beyond the shared node members, it returns native
 * drawing handles: a bitmap or an enhanced metafile, each obtained against a device context the
 * caller supplies.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    /// <summary>
    /// ComConversionLoss marks that the type library held information that could not be carried
    /// fully into this managed declaration.
    /// </summary>
    [ComImport, Guid("F24F97E5-FF7C-4A9C-818D-91A5F8527567"), TypeLibType((short)0x1040), ComConversionLoss]
    public interface IXReserveNode : IXDocumentNode
    {
        [DispId(1)]
        IXNodeArray ParentArray { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; }
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        bool HasParent();

        [DispId(3)]
        Guid NodeGUID { [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
            get; }

        [DispId(0x65)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x65)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; }

        /// <summary>
        /// The device context goes in by reference as a _RemotableHandle, the type library's wire
        /// form of an HDC. The handle comes back as a raw IntPtr that the caller treats as an
        /// untyped native handle.
        /// </summary>
        [return: ComAliasName("mountainsLib.wireHBITMAP")]
        [MethodImpl(MethodImplOptions.InternalCall),
         DispId((int)0x66)]
        IntPtr GetReserveBitmap([In, ComAliasName("mountainsLib.wireHDC")] ref _RemotableHandle pDC);

        [DispId(0x67), MethodImpl(MethodImplOptions.InternalCall)]
        [return: ComAliasName("mountainsLib.wireHENHMETAFILE")]
        IntPtr GetReserveMetaFile([ComAliasName("mountainsLib.wireHDC"), In] ref _RemotableHandle pDC);
    }
}
