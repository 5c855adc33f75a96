/*
 * Declares a COM dual interface for a document, giving access to its result manager, bank, current
 * studiable and node array. It also covers lock and modified state, bank item renaming,
 * calibration and measurement dialogs, and zoom. Object members return interface pointers, so
 * callers act on the live COM objects.
 */
namespace mountainsLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual), Guid("6D14F5E7-E192-462A-B88A-E4FDDD49F7F7"), ComImport]
    public interface IMntDocument
    {
        [DispId(1)]
        IResultManager ResultManager
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// Locked is read-only, so the lock state changes only through SetLock, which also takes a
        /// password string.
        /// </summary>
        [DispId(2)]
        bool Locked { [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetLock([In] bool Lock, [In, MarshalAs(UnmanagedType.BStr)] string strPassword);
        /// <summary>
        /// Unlike Locked, this flag can be both read and written under DISPID 4.
        /// </summary>
        [DispId(4)]
        bool ModifiedFlag
        {
            [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [param: In]
            [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        [DispId(5)]
        IBank Bank { [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)] get; }
        /// <summary>
        /// The index is a plain int, and the interface shows no range check, so the COM object
        /// decides how an out-of-range value is handled.
        /// </summary>
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RenameBankItem([In] int index, [In, MarshalAs(UnmanagedType.BStr)] string sNewName);
        [DispId(7)]
        IStudiable CurrentStudiable { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(8)]
        IXNodeArray NodeArray { [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Both dialog methods return a bool that is marshaled as a VARIANT_BOOL. Only the
        /// calibration dialog takes a password.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
        bool StartCalibrationDialog([In, MarshalAs(UnmanagedType.BStr)] string strPassword);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        bool StartMeasurementDialog();
        /// <summary>
        /// Only a getter is declared, so zoom cannot be changed through this interface.
        /// </summary>
        [DispId(11)]
        double Zoom { [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
    }
}
