/*
 * Extends the parameter collection with metadata about the measurement: object name, operator,
 * full file name, date, duration and gauge resolution. The first three members repeat the base
 * interface's count, indexer and Add in the same order and with the same DISPIDs. They are
 * repeated because a ComImport interface lays out its vtable only from its own declarations, so
 * moving them would shift every later slot. The new members start at DISPID 100.
 */
namespace mountainsLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [Guid("1EF4F84C-2B65-4563-998F-0B14CF8EDDB8"), ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual)]
    public interface IMeasurementParameterStudiable2 : IMeasurementParameterStudiable
    {
        /// <summary>
        /// Redeclared from IMeasurementParameterStudiable to hold vtable slot 1. Its DISPID must
        /// stay 1 so late-bound callers reach the same member.
        /// </summary>
        [DispId(1)]
        int count
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
            get;
        }
        [IndexerName("Parameter"), DispId(2)]
        IMeasurementParameter this[[In] int index] { [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)] get; }
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMeasurementParameter Add([In, MarshalAs(UnmanagedType.BStr)] string Name, [In, MarshalAs(UnmanagedType.BStr)] string Value, [In] bool isTitleGroup);
        /// <summary>
        /// DISPID 100 begins the members of this version. The next ones follow as 0x65 (101) to
        /// 0x6a (106).
        /// </summary>
        [DispId(100)]
        string ObjectName
        {
            [DispId(100), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [DispId(100), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        [DispId(0x65)]
        string MeasuredBy
        {
            [DispId(0x65), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [DispId(0x65), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        [DispId(0x66)]
        string FullFileName
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0x66), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x66)]
            set;
        }
        /// <summary>
        /// The date comes back as six separate 16-bit out values rather than as a DateTime, so the
        /// caller builds the date itself. For example, year 2020 fits within short's range of up to
        /// 32767.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x67)]
        void GetMeasurementDate(out short pYear, out short pMonth, out short pDay, out short pHour, out short pMinute, out short pSecond);
        /// <summary>
        /// This takes the same six fields as GetMeasurementDate, in the same order from year to
        /// second, but each is an [In] value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x68)]
        void SetMeasurementDate([In] short dYear, [In] short dMonth, [In] short dDay, [In] short dHour, [In] short dMinute, [In] short dSecond);
        /// <summary>
        /// This is a plain double read and written under DISPID 0x69, and the interface does not
        /// state its unit.
        /// </summary>
        [DispId(0x69)]
        double DurationOfMeasurement
        {
            [DispId(0x69), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [param: In]
            [DispId(0x69), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        /// <summary>
        /// Like DurationOfMeasurement, this is a read-write double whose unit the interface does
        /// not give.
        /// </summary>
        [DispId(0x6a)]
        double GaugeResolution
        {
            [DispId(0x6a), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x6a)]
            set;
        }
    }
}
