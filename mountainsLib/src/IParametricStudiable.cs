/*
 * Declares a dual COM interface for a parametric studiable. It covers per-axis naming, spacing,
 * unit and offset settings, then a three-level structure of groups of sections, sections and 2D
 * points. Each level has a settable count and index-based accessors. A failing HRESULT from any
 * call surfaces in .NET as an exception rather than as a return code.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace mountainsLib
{

    /// <summary>
    /// FDual makes members callable through IDispatch by DispId or directly through the vtable,
    /// whose slots follow this interface's declaration order, so reordering members here breaks
    /// direct calls.
    /// </summary>
    [ComImport]
    [Guid("0689E2FA-6E3F-44CB-BB9D-08610D32ECE0")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IParametricStudiable : IStudiable
    {
        [DispId(1)]
        DSStudiableType type { [DispId(1)] get; }
        
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IStudiable Clone();
        
        /// <summary>
        /// If format is omitted, the C# compiler inserts IDFF_DS_SURF1 at the call site, so the COM
        /// side always receives an explicit value.
        /// </summary>
        [DispId(3)]
        void save([In, MarshalAs(UnmanagedType.BStr)] String path, [In] FileFormat format = FileFormat.IDFF_DS_SURF1);
        
        [DispId(4), IndexerName("AxisName")]
        String this [[In] AxisType axis] { [DispId(4)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(4)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        
        /// <summary>
        /// Per-axis values take an argument, so each one is split into get_ and set_ methods that
        /// share one DispId, which is the IDispatch form of a property get/put pair.
        /// </summary>
        [DispId(5)]
        double get_AxisSpacing([In] AxisType axis);
        
        [DispId(5)]
        void set_AxisSpacing([In] AxisType axis, [In] double pVal);
        
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String get_AxisSpacingUnit([In] AxisType axis);
        
        [DispId(6)]
        void set_AxisSpacingUnit([In] AxisType axis, [In, MarshalAs(UnmanagedType.BStr)] String pVal);
        
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String get_AxisLengthUnit([In] AxisType axis);
        
        [DispId(7)]
        void set_AxisLengthUnit([In] AxisType axis, [In, MarshalAs(UnmanagedType.BStr)] String pVal);
        
        [DispId(8)]
        double get_AxisOffsetInLengthUnit([In] AxisType axis);
        
        [DispId(8)]
        void set_AxisOffsetInLengthUnit([In] AxisType axis, [In] double pVal);
        
        [DispId(9)]
        String Name { [DispId(9)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(9)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        
        [DispId(10)]
        String comment { [DispId(10)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(10)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String get_AxisBaseUnit([In] AxisType axis);
        
        /// <summary>
        /// The base unit has only a getter, but spacing and offset can be read and written in that
        /// unit through the InBaseUnit pairs.
        /// </summary>
        [DispId(12)]
        double get_AxisSpacingInBaseUnit([In] AxisType axis);
        
        [DispId(12)]
        void set_AxisSpacingInBaseUnit([In] AxisType axis, [In] double pVal);
        
        [DispId(13)]
        double get_AxisOffsetInBaseUnit([In] AxisType axis);
        
        [DispId(13)]
        void set_AxisOffsetInBaseUnit([In] AxisType axis, [In] double pVal);

        // Group of sections and Section Group
        [DispId(101)]
        int GroupOfSectionsCount { [DispId(101)] get; [DispId(101)] [param: In] set; }
        
        /// <summary>
        /// Each count property has a setter as well as a getter, and each element is addressed by
        /// an int index through get_/set_ pairs that share a DispId.
        /// </summary>
        [DispId(102)]
        TGroupOfSections get_GroupOfSections([In] int index);
        
        [DispId(102)]
        void set_GroupOfSections([In] int index, [In] TGroupOfSections pVal);
        
        [DispId(103)]
        int SectionCount { [DispId(103)] get; [DispId(103)] [param: In] set; }
        
        [DispId(104)]
        TSectionOfParametric get_Section([In] int index);
        
        [DispId(104)]
        void set_Section([In] int index, [In] TSectionOfParametric pVal);
        
        [DispId(105)]
        int PointCount { [DispId(105)] get; [DispId(105)] [param: In] set; }
        
        [DispId(106)]
        T2DParametricValue get_Point2D([In] int index);
        
        [DispId(106)]
        void set_Point2D([In] int index, [In] T2DParametricValue pVal);
        
        [DispId(108)]
        void Lock();
        [DispId(109)]
        void Unlock();
        /// <summary>
        /// The Ex accessors exchange element data as separate scalars instead of a struct: a start
        /// index and a count, plus a closed flag for groups of sections.
        /// </summary>
        [DispId(110)]
        void GetGroupOfSectionsEx([In] int index, out int pStartIndex, out int pCount, out bool pClosed);
        [DispId(111)]
        void SetGroupOfSectionsEx([In] int index, [In] int nStartIndex, [In] int nCount, [In] bool bClosed);
        [DispId(112)]
        void GetSectionEx([In] int index, out int pStartIndex, out int pCount);

        [DispId(113)]
        void SetSectionEx([In] int index, [In] int nStartIndex, [In] int nCount);
        /// <summary>
        /// Points are read and written by index as plain x and y doubles, without the
        /// T2DParametricValue struct.
        /// </summary>
        [DispId(114)]
        void GetPoint2DEx([In] int index, out double pX, out double pY);
        [DispId(115)]
        void SetPoint2DEx([In] int index, [In] double x, [In] double y);
    }
}
