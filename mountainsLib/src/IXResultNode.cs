/*
 * Declares the COM-imported dual interface of a result node, which offers only its parent array,
 * whether it has a parent, and its GUID.
 */
namespace mountainsLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("3152F210-5AAE-4418-B52F-B26A26C5BEA0"), TypeLibType((short) 0x1040)]
    [ComImport]
    public interface IXResultNode : IXDocumentNode
    {
        /// <summary>
        /// These members are repeated rather than inherited, because a COM-imported interface's
        /// vtable follows its own declaration order.
        /// </summary>
        [DispId(1)]
        IXNodeArray ParentArray { [return: MarshalAs(UnmanagedType.Interface)] [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        bool HasParent();
        [DispId(3)]
        Guid NodeGUID { [DispId(3), MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}
