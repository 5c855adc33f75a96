/*
 * Declares the managed view of a COM dual interface for a studiable object. Because the members
 * are InternalCall on a ComImport type, each call is routed by the runtime's COM interop to the
 * native implementation rather than to managed code. Strings cross the boundary as BSTRs. Per-axis
 * values are reached through an indexer and get_/set_ method pairs keyed by an AxisType.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    /// <summary>
    /// Because the type is ComImport, the order of the members below fixes the vtable slots used
    /// for early-bound calls. Inserting, removing or reordering a member shifts every later slot.
    /// DispIds govern only late-bound IDispatch calls.
    /// </summary>
    [Guid("E0B1F1CA-8716-4D1C-A1A4-2271F08E3B74"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), ComImport()]
    public interface IStudiable
    {
        [DispId(1)]
        DSStudiableType type { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IStudiable Clone();
        /// <summary>
        /// The format argument defaults to IDFF_DS_SURF1. C# bakes that default into each calling
        /// site at compile time, so changing it here reaches only recompiled callers.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        void save([MarshalAs(UnmanagedType.BStr), In()] string path, [In()] FileFormat format = FileFormat.IDFF_DS_SURF1);
        /// <summary>
        /// IndexerName gives the indexer the COM-visible name AxisName, so it reads and writes one
        /// BSTR per AxisType under DispId 4.
        /// </summary>
        [IndexerName("AxisName"), DispId(4)]
        string this[[In()] AxisType axis] { [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr), In()]
            set; }
        /// <summary>
        /// Each get_/set_ pair shares a DispId and carries SpecialName, so together they form one
        /// parameterized COM property taking an AxisType. C# cannot declare such a named indexed
        /// property, so it surfaces as two plain methods.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall), SpecialName()]
        double get_AxisSpacing([In()] AxisType axis);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall), SpecialName()]
        void set_AxisSpacing([In()] AxisType axis, [In()] double pVal);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall), SpecialName()]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AxisSpacingUnit([In()] AxisType axis);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall), SpecialName()]
        void set_AxisSpacingUnit([In()] AxisType axis, [MarshalAs(UnmanagedType.BStr), In()] string pVal);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall), SpecialName()]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AxisLengthUnit([In()] AxisType axis);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall), SpecialName()]
        void set_AxisLengthUnit([In()] AxisType axis, [MarshalAs(UnmanagedType.BStr), In()] string pVal);
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall), SpecialName()]
        double get_AxisOffsetInLengthUnit([In()] AxisType axis);
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall), SpecialName()]
        void set_AxisOffsetInLengthUnit([In()] AxisType axis, [In()] double pVal);
        [DispId(9)]
        string Name
        { [DispId(9), MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; [DispId(9), MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr), In()]
            set; }
        [DispId(10)]
        string comment
        { [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr), In()]
            set; }
        /// <summary>
        /// Only a getter is declared for DispId 11, so the base unit is read-only through this
        /// interface. DispIds 12 and 13 have both accessors.
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall), SpecialName()]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AxisBaseUnit([In()] AxisType axis);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall), SpecialName()]
        double get_AxisSpacingInBaseUnit([In()] AxisType axis);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall), SpecialName()]
        void set_AxisSpacingInBaseUnit([In()] AxisType axis, [In()] double pVal);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall), SpecialName()]
        double get_AxisOffsetInBaseUnit([In()] AxisType axis);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall), SpecialName()]
        void set_AxisOffsetInBaseUnit([In()] AxisType axis, [In()] double pVal);
    }
}
