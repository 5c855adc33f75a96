/*
 * Declares the .NET view of a COM dual interface for a matrix-shaped studiable object. Every
 * member is InternalCall with MethodCodeType.Runtime, so no C# body exists and the runtime sends
 * each call to the COM object. The first block, DISPIDs 1 to 13, repeats the IStudiable members
 * ahead of the matrix members, 0x65 (101) to 0x71 (113). It repeats them because a ComImport
 * interface takes its slot order from its own declarations and not from its base. Axis metadata is
 * read and written per AxisType, the grid is reached through sizes, lines and masks, and nested
 * studiables are reached by integer index.
 */
namespace mountainsLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// The Guid is the interface ID used in QueryInterface when a COM object is cast to this type,
    /// so changing it makes that cast fail. FDual makes every member reachable both through the
    /// vtable and through IDispatch by its DISPID.
    /// </summary>
    [Guid("A850591A-DE45-4A74-A8CB-B167AA8CB159"), ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual)]
    public interface IMatrixStudiable : IStudiable
    {
        [DispId(1)]
        DSStudiableType type
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
            get;
        }
        /// <summary>
        /// The result is typed as the base IStudiable, so a caller must cast it back to
        /// IMatrixStudiable, which is another QueryInterface, before using the matrix members.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IStudiable Clone();
        /// <summary>
        /// The default FileFormat.IDFF_DS_SURF1 is compiled into each caller, so a call that omits
        /// format sends that value. A failed HRESULT from the COM object surfaces as a
        /// COMException, not as a return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void save([In, MarshalAs(UnmanagedType.BStr)] string path, [In] FileFormat format = FileFormat.IDFF_DS_SURF1);
        /// <summary>
        /// IndexerName names the accessors get_AxisName and set_AxisName, while C# callers write
        /// obj[axis]. Both accessors carry DISPID 4, acting as that property's get and put.
        /// </summary>
        [IndexerName("AxisName"), DispId(4)]
        string this[[In] AxisType axis]
        {
            [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        /// <summary>
        /// C# cannot declare a named property that takes an argument, so each per-axis property
        /// from here on is written as a get_ and set_ method pair sharing one DISPID, 5 here. The
        /// getter must stay before the setter to keep the vtable slots in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        double get_AxisSpacing([In] AxisType axis);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        void set_AxisSpacing([In] AxisType axis, [In] double pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AxisSpacingUnit([In] AxisType axis);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void set_AxisSpacingUnit([In] AxisType axis, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AxisLengthUnit([In] AxisType axis);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        void set_AxisLengthUnit([In] AxisType axis, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
        /// <summary>
        /// This offset is given in the axis length unit. get_AxisOffsetInBaseUnit at DISPID 13
        /// gives the same kind of value in the base unit.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        double get_AxisOffsetInLengthUnit([In] AxisType axis);
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void set_AxisOffsetInLengthUnit([In] AxisType axis, [In] double pVal);
        [DispId(9)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
            set;
        }
        [DispId(10)]
        string comment
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(10)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            set;
        }
        /// <summary>
        /// Only a getter is declared, so the base unit cannot be set through this interface, unlike
        /// the spacing and offset in base units that follow.
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AxisBaseUnit([In] AxisType axis);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        double get_AxisSpacingInBaseUnit([In] AxisType axis);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void set_AxisSpacingInBaseUnit([In] AxisType axis, [In] double pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        double get_AxisOffsetInBaseUnit([In] AxisType axis);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void set_AxisOffsetInBaseUnit([In] AxisType axis, [In] double pVal);
        /// <summary>
        /// DISPIDs jump here from 13 to 0x65 (101), which begins the matrix-specific members. Each
        /// size is read-only.
        /// </summary>
        [DispId(0x65)]
        int XSize { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x65)] get; }
        [DispId(0x66)]
        int YSize { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x66)] get; }
        [DispId(0x67)]
        int TSize { [DispId(0x67), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(0x68)]
        int PSize { [DispId(0x68), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(0x69)]
        int ZMin { [DispId(0x69), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(0x6a)]
        int ZMax { [DispId(0x6a), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [DispId(0x6b)]
        IMatrixMask Mask { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x6b)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Lock and Unlock take no arguments and return nothing. Any error they hit reaches the
        /// caller only as an exception.
        /// </summary>
        [DispId(0x6c), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Lock();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x6d)]
        void Unlock();
        /// <summary>
        /// The argument is a plain int row number. The IMatrixLine that comes back is an interface
        /// pointer and not a copy of the data marshaled into .NET.
        /// </summary>
        [DispId(0x6e), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMatrixLine GetLine([In] int y);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x6f)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMatrixMask CreateMask();
        /// <summary>
        /// get_Studiable and set_Studiable share DISPID 0x70 as the get and put of one indexed
        /// property. The setter hands the COM object an interface pointer for position t.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x70)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMatrixStudiable get_Studiable([In] int t);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x70)]
        void set_Studiable([In] int t, [In, MarshalAs(UnmanagedType.Interface)] IMatrixStudiable ppStudiable);
        /// <summary>
        /// This pair at DISPID 0x71 follows the same indexed get/put pattern as Studiable, indexed
        /// by p.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x71)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMatrixStudiable get_Layer([In] int p);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x71)]
        void set_Layer([In] int p, [In, MarshalAs(UnmanagedType.Interface)] IMatrixStudiable ppStudiable);
    }
}
