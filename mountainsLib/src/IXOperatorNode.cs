/*
 * Declares the COM interface of an operator node in the native document tree, a specialisation of
 * IXDocumentNode whose members are InternalCalls forwarded to the native object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComImport, Guid("E3192675-88EE-4E4F-B034-4AF6CBD4EE94"), TypeLibType((short)0x1040)]
    public interface IXOperatorNode : IXDocumentNode
    {
        /// <summary>
        /// These four members repeat the node members with the same dispatch IDs, ahead of this
        /// interface's own GetParentStudiableArray at 0x66 (102), so their order fixes the native
        /// vtable slots.
        /// </summary>
        [DispId(1)]
        IXNodeArray ParentArray { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; }
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        bool HasParent();

        /// <summary>
        /// Guid needs no MarshalAs because it is a blittable struct matching the native GUID
        /// layout.
        /// </summary>
        [DispId(3)]
        Guid NodeGUID { [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
            get; }

        [DispId(0x65)]
        string Name { [DispId(0x65), MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; }

        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x66), MethodImpl(MethodImplOptions.InternalCall)]
        IXNodeArray GetParentStudiableArray();
    }
}
