/*
 * Extends the reserve-node interface with three read-only state values: ReserveID, Opened and
 * DisplayedInFullScreen. Before them, it repeats every base member in the same order and with the
 * same dispatch IDs, since the runtime builds a ComImport interface's vtable only from its own
 * declared members.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComImport, Guid("40B97E46-F988-48D7-8F22-6AC93EE5B2A9"), TypeLibType((short)0x1040)]
    public interface IXReserveNode2 : IXReserveNode
    {
        [DispId(1)]
        IXNodeArray ParentArray { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; }
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        bool HasParent();

        [DispId(3)]
        Guid NodeGUID { [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
            get; }

        [DispId(0x65)]
        string Name { [DispId(0x65), MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; }

        [DispId(0x66), MethodImpl(MethodImplOptions.InternalCall)]
        [return: ComAliasName("mountainsLib.wireHBITMAP")]
        IntPtr GetReserveBitmap([In, ComAliasName("mountainsLib.wireHDC")] ref _RemotableHandle pDC);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x67)]
        [return: ComAliasName("mountainsLib.wireHENHMETAFILE")]
        IntPtr GetReserveMetaFile([ComAliasName("mountainsLib.wireHDC"), In] ref _RemotableHandle pDC);

        /// <summary>
        /// The new members take dispatch IDs 0xc9, 0xca and 0xcb (201 to 203), past the base's 0x65
        /// to 0x67. Placing them after the repeated members keeps those members in the slots they
        /// hold in the base interface.
        /// </summary>
        [DispId(0xc9)]
        int ReserveID { [MethodImpl(MethodImplOptions.InternalCall), DispId(0xc9)]
            get; }

        [DispId((int)0xca)]
        bool Opened { [DispId((int)0xca), MethodImpl(MethodImplOptions.InternalCall)]
            get; }

        [DispId((int)0xcb)]
        bool DisplayedInFullScreen { [MethodImpl(MethodImplOptions.InternalCall), DispId((int)0xcb)]
            get; }
    }
}
