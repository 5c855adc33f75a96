/*
 * Declares a read-only COM interface describing a tolerance: the IResultHolder it refers to, a
 * boolean state, its type, optional lower and upper limits, a value, a variation and a unit
 * string. Every property has only a getter, so nothing here lets managed code change a tolerance.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComImport]
    [Guid("51072E2E-5FA7-4515-8077-886F3B8495CE")]
    [TypeLibType((short)0x1040)]
    public interface IToleranceHolder
    {
        [DispId(1)]
        IResultHolder Result
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(1)]
            get;
        }
        [DispId(2)]
        bool State
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            get;
        }
        [DispId(3)]
        ToleranceType type
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            get;
        }
        /// <summary>
        /// This flag is reported next to LowerLimit, and this declaration fixes no value for
        /// LowerLimit when it is false, so read the flag before trusting the limit;
        /// IsUpperLimitDefined pairs with UpperLimit the same way.
        /// </summary>
        [DispId(4)]
        bool IsLowerLimitDefined
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            get;
        }
        [DispId(5)]
        bool IsUpperLimitDefined
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            get;
        }
        [DispId(6)]
        double LowerLimit
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(6)]
            get;
        }
        [DispId(7)]
        double UpperLimit
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(7)]
            get;
        }
        [DispId(8)]
        double Value
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(8)]
            get;
        }
        [DispId(9)]
        double Variation
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(9)]
            get;
        }
        /// <summary>
        /// Unit comes back as a BSTR that is marshaled to a managed string.
        /// </summary>
        [DispId(10)]
        string Unit
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(10)]
            get;
        }
    }
}
