/*
 * Declares a COM collection of IToleranceHolder objects with a count that can be read and set, and
 * an integer indexer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComImport]
    [Guid("E5AC0FE0-FE9A-42AC-8CCA-5E40BF3632ED")]
    [TypeLibType((short)0x1040)]
    public interface IToleranceHolderArray
    {
        [DispId(1)]
        int count
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [DispId(1)]
            set;
        }
        /// <summary>
        /// IndexerName makes this indexer appear to COM and to other languages as a property named
        /// element. Which indexes are valid is decided by the native object, not by this
        /// declaration.
        /// </summary>
        [DispId(2)]
        [IndexerName("element")]
        IToleranceHolder this [[In] int index]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2)]
            get;
        }
    }
}
