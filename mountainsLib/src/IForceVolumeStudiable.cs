/*
 * Gives .NET code a typed view of a native COM object that holds gridded spectrum data, axis
 * metadata, and per-point event bytes and properties. There is no managed implementation: every
 * member is an InternalCall stub, and the runtime forwards each call to the COM object's vtable.
 * Strings cross as BSTRs and object results come back as COM interface pointers. The members fall
 * into axis description, read-only sizes, point transfer by x/y/t, a second block that adds an
 * index p, and an event and properties block.
 */
namespace mountainsLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport with this Guid lets the runtime cast a native object to this type by asking for
    /// that interface ID, so changing the Guid makes such casts fail. The runtime lays out vtable
    /// slots from the members declared here, in declaration order. Reordering, inserting or
    /// removing a member therefore shifts every later call onto the wrong native function.
    /// </summary>
    [ComImport]
    [Guid("48588E6C-8860-43AF-A131-C427D49705DF")]
    [TypeLibType((short)4160)]
    public interface IForceVolumeStudiable : IHyperSpectralStudiable2
    {
        /// <summary>
        /// Both the property and its getter carry DispId 1, which is how late-bound callers see
        /// them as one property.
        /// </summary>
        [DispId(1)]
        DSStudiableType type { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1)]get; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IStudiable Clone();


        /// <summary>
        /// The default format value is compiled into each caller that omits the argument. Changing
        /// it here has no effect on such callers until they are rebuilt.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void save([In][MarshalAs(UnmanagedType.BStr)] string path, [In] FileFormat format = FileFormat.IDFF_DS_SURF1);

        /// <summary>
        /// IndexerName publishes this indexer in metadata as the property AxisName instead of the
        /// default Item. C# callers still use the interface[axis] syntax, with a getter and a
        /// setter.
        /// </summary>
        [IndexerName("AxisName")]
        [DispId(4)]
        string this[[In] AxisType axis] { [MethodImpl(MethodImplOptions.InternalCall)][DispId(4)][return: MarshalAs(UnmanagedType.BStr)]get; [MethodImpl(MethodImplOptions.InternalCall)][param: MarshalAs(UnmanagedType.BStr)][DispId(4)][param: In]set; }

        /// <summary>
        /// C# cannot declare a named property that takes a parameter. So each parameterized COM
        /// property appears as a get_/set_ method pair sharing one DispId, here 5 for axis spacing.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        double get_AxisSpacing([In] AxisType axis);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void set_AxisSpacing([In] AxisType axis, [In] double pVal);


        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AxisSpacingUnit([In] AxisType axis);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void set_AxisSpacingUnit([In] AxisType axis, [In][MarshalAs(UnmanagedType.BStr)] string pVal);

        /// <summary>
        /// Length unit and offset in length unit (DispIds 7 and 8) are separate properties from the
        /// spacing unit (DispId 6). Setting one unit string does not, through this interface,
        /// update the others.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AxisLengthUnit([In] AxisType axis);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void set_AxisLengthUnit([In] AxisType axis, [In][MarshalAs(UnmanagedType.BStr)] string pVal);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        double get_AxisOffsetInLengthUnit([In] AxisType axis);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void set_AxisOffsetInLengthUnit([In] AxisType axis, [In] double pVal);

        [DispId(9)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall)][DispId(9)][return: MarshalAs(UnmanagedType.BStr)]get; [MethodImpl(MethodImplOptions.InternalCall)][param: MarshalAs(UnmanagedType.BStr)][DispId(9)][param: In]set; }
    
        [DispId(10)]
        string comment { [MethodImpl(MethodImplOptions.InternalCall)][DispId(10)][return: MarshalAs(UnmanagedType.BStr)]get; [MethodImpl(MethodImplOptions.InternalCall)][param: MarshalAs(UnmanagedType.BStr)][DispId(10)][param: In]set; }
    
        /// <summary>
        /// The base unit has only a getter. The spacing and offset expressed in that base unit
        /// (DispIds 12 and 13) are readable and writable per axis.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_AxisBaseUnit([In] AxisType axis);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        double get_AxisSpacingInBaseUnit([In] AxisType axis);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        void set_AxisSpacingInBaseUnit([In] AxisType axis, [In] double pVal);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        double get_AxisOffsetInBaseUnit([In] AxisType axis);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        void set_AxisOffsetInBaseUnit([In] AxisType axis, [In] double pVal);

        /// <summary>
        /// These dimension and range properties have getters only, so callers can read the sizes
        /// but not resize through them.
        /// </summary>
        [DispId(0x65)]
        int XSize { [MethodImpl(MethodImplOptions.InternalCall)][DispId(0x65)]get; }
    
        [DispId(0x66)]
        int YSize { [MethodImpl(MethodImplOptions.InternalCall)][DispId(0x66)]get; }
    
        [DispId(0x67)]
        int WSize { [MethodImpl(MethodImplOptions.InternalCall)][DispId(0x67)]get; }
    
        [DispId(0x68)]
        int TSize { [MethodImpl(MethodImplOptions.InternalCall)][DispId(0x68)]get; }
    
        [DispId(0x69)]
        int ZMin { [MethodImpl(MethodImplOptions.InternalCall)][DispId(0x69)]get; }
    
        [DispId(0x6a)]
        int ZMax { [MethodImpl(MethodImplOptions.InternalCall)][DispId(0x6a)]get; }

        /// <summary>
        /// Lock and Unlock are declared next to each other, take no arguments and return nothing.
        /// Any pairing rule between them lives in the native object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6b)]
        void Lock();


        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6c)]
        void Unlock();

        /// <summary>
        /// x, y and t select one point of the grid, and the WSize argument is passed through as
        /// given. pPoints is an out parameter, so the marshaler hands the native side the address
        /// of the caller's int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6d)]
        void GetSpectrumPoints([In] int x, [In] int y, [In] int t, [In] int WSize, [Out] out int pPoints);

        /// <summary>
        /// DispId 110 is 0x6E, so it continues the hex sequence of its neighbours. pPoints is
        /// passed by reference as an input.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(110)]
        void SetSpectrumPoints([In] int x, [In] int y, [In] int t, [In] int WSize, [In] ref int pPoints);

        [DispId(0x6f)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMatrixLine GetSpectrumBuffer([In] int x, [In] int y, [In] int t);

        /// <summary>
        /// PSize is the count exposed for the p dimension used by the overloads below.
        /// </summary>
        [DispId(0xc9)]
        int PSize { [MethodImpl(MethodImplOptions.InternalCall)][DispId(0xc9)]get; }
    
        /// <summary>
        /// ZMin and ZMax per p use their own DispIds (0xCA and 0xCB), distinct from the
        /// parameterless ZMin and ZMax properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0xca)]
        int get_ZMin([In] int p);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0xcb)]
        int get_ZMax([In] int p);

        /// <summary>
        /// This overload differs from the x/y/t version only by the extra p argument. In C# the
        /// overloads are told apart by parameter list, while each one still occupies its own vtable
        /// slot in declaration order.
        /// </summary>
        [DispId(0xcc)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetSpectrumPoints([In] int x, [In] int y, [In] int t, [In] int p, [In] int WSize, [Out] out int pPoints);

        [DispId(0xcd)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetSpectrumPoints([In] int x, [In] int y, [In] int t, [In] int p, [In] int WSize, [In] ref int pPoints);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0xce)]
        IMatrixLine GetSpectrumBuffer([In] int x, [In] int y, [In] int t, [In] int p);


        /// <summary>
        /// The Z-axis name, spacing, units and offsets for each p mirror the AxisType-keyed members
        /// above. Each get_/set_ pair shares one DispId, and the base unit again has no setter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0xcf)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_ZAxisName([In] int p);

        [DispId(0xcf)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void set_ZAxisName([In] int p, [In][MarshalAs(UnmanagedType.BStr)] string pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0xd0)]
        double get_ZAxisSpacing([In] int p);

        [DispId(0xd0)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void set_ZAxisSpacing([In] int p, [In] double pVal);

        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0xd1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string get_ZAxisSpacingUnit([In] int p);

        [DispId(0xd1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void set_ZAxisSpacingUnit([In] int p, [In][MarshalAs(UnmanagedType.BStr)] string pVal);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0xd2)]
        string get_ZAxisLengthUnit([In] int p);

        [DispId(0xd2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void set_ZAxisLengthUnit([In] int p, [In][MarshalAs(UnmanagedType.BStr)] string pVal);


        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0xd3)]
        double get_ZAxisOffsetInLengthUnit([In] int p);

        [DispId(0xd3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void set_ZAxisOffsetInLengthUnit([In] int p, [In] double pVal);

        [DispId(0xd4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_ZAxisBaseUnit([In] int p);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0xd5)]
        double get_ZAxisSpacingInBaseUnit([In] int p);


        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0xd5)]
        void set_ZAxisSpacingInBaseUnit([In] int p, [In] double pVal);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0xd6)]
        double get_ZAxisOffsetInBaseUnit([In] int p);

        [DispId(0xd6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void set_ZAxisOffsetInBaseUnit([In] int p, [In] double pVal);

        /// <summary>
        /// DispId 300 is 0x12C, so the event block's IDs run on consecutively with the hex IDs that
        /// follow.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(300)]
        void LockEvents();


        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x12d)]
        void UnlockEvents();

        /// <summary>
        /// Event points travel as bytes rather than the ints used by the spectrum methods, selected
        /// by the same x, y, t and p plus WSize.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x12e)]
        void GetEventPoints([In] int x, [In] int y, [In] int t, [In] int p, [In] int WSize, [Out] out byte pPoints);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x12f)]
        void SetEventPoints([In] int x, [In] int y, [In] int t, [In] int p, [In] int WSize, [In] ref byte pPoints);

        /// <summary>
        /// Properties is a parameterized property keyed by x, y and t. Reading or writing it
        /// exchanges a whole TForceVolumeProperties value for that one grid point.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x130)]
        TForceVolumeProperties get_Properties([In] int x, [In] int y, [In] int t);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x130)]
        void set_Properties([In] int x, [In] int y, [In] int t, [In] TForceVolumeProperties pVal);
    }
}
