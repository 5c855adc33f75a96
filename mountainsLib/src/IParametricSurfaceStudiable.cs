/*
 * Declares a managed view of a COM dual interface for a triangulated surface, deriving from
 * IStudiable. It covers naming, comments, per-axis units, spacing and offsets, and point and
 * triangle counts. Points and triangles can be read or written one at a time or in bulk, and each
 * triangle also has a colour. Every member is implemented by the COM object behind the interface,
 * so the runtime marshals each call and no managed body exists.
 */
#pragma warning disable

namespace mountainsLib
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using System.Runtime.InteropServices.ComTypes;
  
  /// <summary>
  /// The Guid must match the native interface identifier, or casting a COM object to this type
  /// fails. FDual means callers may bind through the vtable or through IDispatch using the DispIds
  /// below.
  /// </summary>
  [ComImport]
  [Guid("A6AAD2C3-0D5E-44AE-A82A-086F1A3C8B29")]
  [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
  public interface IParametricSurfaceStudiable : IStudiable
  {
    
    #region Methods and properties
    
    /// <summary>
    /// For a ComImport interface, vtable slots follow the order of declaration here, including
    /// members that repeat those of the base interface. Reordering, removing or inserting a member
    /// shifts every later slot and makes early-bound calls reach the wrong native method.
    /// </summary>
    [DispId(1)]
    DSStudiableType type { [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1)]
    get; }
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(2)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IStudiable Clone();
    
    [DispId(3)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void save([In, MarshalAs(UnmanagedType.BStr)] string path, [In, Optional, DefaultParameterValue(FileFormat.IDFF_DS_SURF1)] FileFormat format);
    
    /// <summary>
    /// The indexer is exposed to COM under the name AxisName and keyed by AxisType. Its getter and
    /// setter share DispId 4, as a property get/put pair does.
    /// </summary>
    [DispId(4)]
    [IndexerName("AxisName")]
    string this[[In] AxisType axis] { [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(4)]
    [return: MarshalAs(UnmanagedType.BStr)]
    get; [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(4)]
    [param: In]
    [param: MarshalAs(UnmanagedType.BStr)]
    set; }
    
    /// <summary>
    /// C# cannot declare a named property with an argument, so indexed properties appear as paired
    /// get_/set_ methods. SpecialName and a shared DispId keep each pair a single COM property.
    /// </summary>
    [SpecialName()]
    [DispId(5)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    double get_AxisSpacing([In] AxisType axis);
    
    [SpecialName()]
    [DispId(5)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void set_AxisSpacing([In] AxisType axis, [In] double pVal);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [SpecialName()]
    [DispId(6)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string get_AxisSpacingUnit([In] AxisType axis);
    
    [SpecialName()]
    [DispId(6)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void set_AxisSpacingUnit([In] AxisType axis, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
    
    [DispId(7)]
    [SpecialName()]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string get_AxisLengthUnit([In] AxisType axis);
    
    [DispId(7)]
    [SpecialName()]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void set_AxisLengthUnit([In] AxisType axis, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
    
    /// <summary>
    /// This offset is expressed in the axis length unit. The base-unit variants are declared
    /// separately further down.
    /// </summary>
    [SpecialName()]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(8)]
    double get_AxisOffsetInLengthUnit([In] AxisType axis);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [SpecialName()]
    [DispId(8)]
    void set_AxisOffsetInLengthUnit([In] AxisType axis, [In] double pVal);
    
    [DispId(9)]
    string Name { [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(9)]
    [return: MarshalAs(UnmanagedType.BStr)]
    get; [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(9)]
    [param: In]
    [param: MarshalAs(UnmanagedType.BStr)]
    set; }
    
    [DispId(10)]
    string comment { [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(10)]
    [return: MarshalAs(UnmanagedType.BStr)]
    get; [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(10)]
    [param: In]
    [param: MarshalAs(UnmanagedType.BStr)]
    set; }
    
    /// <summary>
    /// Only a getter is declared for the base unit, so it cannot be assigned through this
    /// interface.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(11)]
    [return: MarshalAs(UnmanagedType.BStr)]
    [SpecialName()]
    string get_AxisBaseUnit([In] AxisType axis);
    
    [DispId(12)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [SpecialName()]
    double get_AxisSpacingInBaseUnit([In] AxisType axis);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(12)]
    [SpecialName()]
    void set_AxisSpacingInBaseUnit([In] AxisType axis, [In] double pVal);
    
    [SpecialName()]
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(13)]
    double get_AxisOffsetInBaseUnit([In] AxisType axis);
    
    [DispId(13)]
    [SpecialName()]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void set_AxisOffsetInBaseUnit([In] AxisType axis, [In] double pVal);
    
    /// <summary>
    /// Both counts have setters. Index arguments to the per-element methods below are therefore
    /// bounded by whatever count the native object currently holds.
    /// </summary>
    [DispId(101)]
    int PointCount { [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(101)]
    get; [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(101)]
    [param: In]
    set; }
    
    [DispId(102)]
    int TriangleCount { [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(102)]
    get; [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(102)]
    [param: In]
    set; }
    
    /// <summary>
    /// Lock and Unlock are declared as a separate pair with no arguments and no shown effect. Calls
    /// should stay paired.
    /// </summary>
    [DispId(103)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void Lock();
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(104)]
    void Unlock();
    
    /// <summary>
    /// Each per-element call is a separate cross-boundary round trip. The bulk methods further down
    /// move many elements per call.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(105)]
    void GetPoint3D([In] int index, out double pX, out double pY, out double pZ);
    
    [DispId(106)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetPoint3D([In] int index, [In] double x, [In] double y, [In] double z);
    
    /// <summary>
    /// The three out values are point indices, so they relate to the indexing used by GetPoint3D
    /// and SetPoint3D.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(107)]
    void GetTriangle([In] int index, out int pIndex1, out int pIndex2, out int pIndex3);
    
    [DispId(108)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetTriangle([In] int index, [In] int Index1, [In] int Index2, [In] int Index3);
    
    [DispId(109)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetTriangleColor([In] int index, out int pRed, out int pGreen, out int pBlue);
    
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(110)]
    void SetTriangleColor([In] int index, [In] int Red, [In] int Green, [In] int Blue);
    
    /// <summary>
    /// Only the address of one TVEC3D crosses the boundary together with NbPoints. Any buffer
    /// passed must therefore begin at that variable.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(111)]
    void GetPoints([In] int NbPoints, out TVEC3D pPoints);
    
    /// <summary>
    /// Passing by ref sends the address of the caller's struct rather than a copy, paired with the
    /// count NbPoints.
    /// </summary>
    [DispId(112)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetPoints([In] int NbPoints, [In] ref TVEC3D pPoints);
    
    [DispId(113)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void GetTriangles([In] int NbTriangles, out TTriangle pTriangles);
    
    [DispId(114)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetTriangles([In] int NbTriangles, [In] ref TTriangle pTriangles);
    #endregion
  }
}
