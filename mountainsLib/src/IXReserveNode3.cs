/*
 * Declares a COM-imported dual interface (TypeLibType 0x1040 is FDual plus FDispatchable) for
 * querying a reserve node. It gives the node's parent array, GUID, name, id, open and full-screen
 * state and result holders, and renders the node as a bitmap or metafile for a device context the
 * caller supplies. The COM object implements every member; the CLR only marshals the calls.
 */
namespace mountainsLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("33852DAC-94DE-47E9-92CF-F6F7B70AD01E"), TypeLibType((short) 0x1040)]
    [ComImport]
    public interface IXReserveNode3 : IXReserveNode2
    {
        /// <summary>
        /// Every member is declared here in full, starting with the parent and GUID members shared
        /// with the other node interfaces. A COM-imported interface takes its vtable layout only
        /// from its own declaration order, so reordering or removing an entry shifts every later
        /// slot.
        /// </summary>
        [DispId(1)]
        IXNodeArray ParentArray { [return: MarshalAs(UnmanagedType.Interface)] [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        bool HasParent();
        [DispId(3)]
        Guid NodeGUID { [DispId(3), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0x65)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] [DispId(0x65), MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// Returns a raw bitmap handle as an IntPtr, which the marshaler neither wraps nor
        /// releases; GetReserveMetaFile below does the same for an enhanced metafile handle.
        /// </summary>
        [DispId(0x66), MethodImpl(MethodImplOptions.InternalCall)]
        [return: ComAliasName("mountainsLib.wireHBITMAP")]
        IntPtr GetReserveBitmap([In, ComAliasName("mountainsLib.wireHDC")] ref _RemotableHandle pDC);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x67)]
        [return: ComAliasName("mountainsLib.wireHENHMETAFILE")]
        IntPtr GetReserveMetaFile([In, ComAliasName("mountainsLib.wireHDC")] ref _RemotableHandle pDC);
        [DispId(0xc9)]
        int ReserveID { [DispId(0xc9), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0xca)]
        bool Opened { [DispId(0xca), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0xcb)]
        bool DisplayedInFullScreen { [DispId(0xcb), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0x12d)]
        IResultHolderArray ResultArray { [return: MarshalAs(UnmanagedType.Interface)] [DispId(0x12d), MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}
