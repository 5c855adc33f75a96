/*
 * Declares the COM-imported dual interface of a studiable node. The shared parent and GUID members
 * come first, in the same slots as the other node interfaces, followed by the bank id and the
 * studiable object.
 */
namespace mountainsLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("75C899A9-973A-4F75-9E7F-57267BAE5DB1"), TypeLibType((short) 0x1040)]
    [ComImport]
    public interface IXStudiableNode : IXDocumentNode
    {
        [DispId(1)]
        IXNodeArray ParentArray { [return: MarshalAs(UnmanagedType.Interface)] [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        bool HasParent();
        [DispId(3)]
        Guid NodeGUID { [DispId(3), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0x65)]
        int BankID { [DispId(0x65), MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// Yields an IStudiable, the same type that LoadStudiableWithStudiable and the
        /// SubstituteStudiableWithStudiable methods accept.
        /// </summary>
        [DispId(0x66)]
        IStudiable Studiable { [DispId(0x66), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
