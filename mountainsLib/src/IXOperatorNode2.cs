/*
 * Extends the operator-node interface with ResultArray. Every inherited member is declared again,
 * in the same order and with the same dispatch IDs, because the runtime lays out a ComImport
 * interface's vtable only from its own declarations. Reordering or dropping any of them would
 * shift every later slot.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComImport, TypeLibType((short)0x1040), Guid("F7391026-605B-4254-9B3D-8C2D7A8D3878")]
    public interface IXOperatorNode2 : IXOperatorNode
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

        [MethodImpl(MethodImplOptions.InternalCall),
         DispId(0x66)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IXNodeArray GetParentStudiableArray();

        /// <summary>
        /// ResultArray takes dispatch ID 0xc9 (201), after the base's own members at 0x65 and 0x66,
        /// and has only a getter.
        /// </summary>
        [DispId((int)0xc9)]
        IResultHolderArray ResultArray { [MethodImpl(MethodImplOptions.InternalCall), DispId((int)0xc9)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; }
    }
}
