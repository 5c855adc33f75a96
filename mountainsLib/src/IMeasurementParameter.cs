/*
 * Declares a COM dual interface for one measurement parameter: a name, a value and a TitleGroup
 * flag. Each is a read-write property whose getter and setter share one DISPID, and the strings
 * are marshaled as BSTR.
 */
namespace mountainsLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// The Guid is the interface ID, so the COM object must answer QueryInterface for it.
    /// </summary>
    [Guid("FE0637D7-BEDD-4DB4-B53F-30F41E50AF5F"), ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual)]
    public interface IMeasurementParameter
    {
        [DispId(1)]
        string Name
        {
            [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(2)]
        string Value
        {
            [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        /// <summary>
        /// By default COM interop marshals this bool as a VARIANT_BOOL, so true crosses as -1 and
        /// false as 0.
        /// </summary>
        [DispId(3)]
        bool TitleGroup
        {
            [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [param: In]
            [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
    }
}
