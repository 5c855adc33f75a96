/*
 * Declares the COM interop contracts through which managed code reaches a hyperspectral data
 * object and its line and mask accessors, all implemented outside .NET, plus an enum of
 * measuring-system codes. Each interface is ComImport and dual, so the runtime wraps the COM
 * object and forwards calls to it. Late-bound clients find members by DispId, and early-bound
 * calls use the vtable laid out by declaration order. Spectrum data leaves
 * IHyperSpectralStudiable3 in bulk as point calls or VARIANT arrays, or as an IMatrixLine fetched
 * per (x, y, t[, p]) cell. IMatrixMask hands out one IMatrixMaskLine per row y, and strings cross
 * the boundary as BSTR.
 */
using System;

namespace mountainsLib
{
    /// <summary>
    /// The GUID must equal the interface identifier the COM object answers to, because casting a
    /// wrapper to this type queries the object for it. FDual with FDispatchable means the interface
    /// can be called through IDispatch by DispId and directly through its vtable. DispIds 1–13
    /// cover the object and its axes, 101–111 a grid addressed by x, y and t, 201–214 the same
    /// operations with an extra index p, and 401–402 whole spectra as arrays.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("8873918F-7643-487B-ABDA-E14041610A3A")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface IHyperSpectralStudiable3 : IHyperSpectralStudiable2
    {

        /// <summary>
        /// Read-only, since only a getter is declared, and the getter repeats DispId 1 so dispatch
        /// clients see it as a property get.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        DSStudiableType type { [System.Runtime.InteropServices.DispIdAttribute(1)] get; }

        /// <summary>
        /// The copy comes back typed as IStudiable, so a caller needing the spectrum members must
        /// cast it to this interface. That cast performs a QueryInterface on the new object and
        /// throws InvalidCastException if the object does not support the interface.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IStudiable Clone();

        /// <summary>
        /// The default format is a C# optional parameter, so its value is compiled into each
        /// calling site that omits it; the path is sent as a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        void save([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string path, [System.Runtime.InteropServices.InAttribute()] mountainsLib.FileFormat format = mountainsLib.FileFormat.IDFF_DS_SURF1);

        /// <summary>
        /// IndexerName makes the compiler emit the accessors as get_AxisName and set_AxisName,
        /// while C# callers still write obj[axis]. Getter and setter share DispId 4 and differ only
        /// in invoke kind, which is how IDispatch pairs a property get and put.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("AxisName")]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        string this[[System.Runtime.InteropServices.InAttribute()] mountainsLib.AxisType axis] { [System.Runtime.InteropServices.DispIdAttribute(4)] [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] get; [System.Runtime.InteropServices.DispIdAttribute(4)] [param: System.Runtime.InteropServices.InAttribute()] [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] set; }

        /// <summary>
        /// C# cannot declare a named property with a parameter, so each axis-indexed COM property
        /// below appears as a get_/set_ method pair sharing one DispId. The p-indexed pairs in the
        /// 200 range follow the same pattern.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        double get_AxisSpacing([System.Runtime.InteropServices.InAttribute()] mountainsLib.AxisType axis);

        /// <summary>
        /// Must keep DispId 5 to stay paired with get_AxisSpacing; a different id would make
        /// dispatch clients see two unrelated members.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void set_AxisSpacing([System.Runtime.InteropServices.InAttribute()] mountainsLib.AxisType axis, [System.Runtime.InteropServices.InAttribute()] double pVal);

        /// <summary>
        /// Unit string for the spacing of the given axis, marshaled as a BSTR in each direction.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_AxisSpacingUnit([System.Runtime.InteropServices.InAttribute()] mountainsLib.AxisType axis);

        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void set_AxisSpacingUnit([System.Runtime.InteropServices.InAttribute()] mountainsLib.AxisType axis, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string pVal);

        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_AxisLengthUnit([System.Runtime.InteropServices.InAttribute()] mountainsLib.AxisType axis);

        [System.Runtime.InteropServices.DispIdAttribute(7)]
        void set_AxisLengthUnit([System.Runtime.InteropServices.InAttribute()] mountainsLib.AxisType axis, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string pVal);

        /// <summary>
        /// The offset is exposed here in the length unit, and again at DispId 13 in the base unit,
        /// so callers pick the unit by picking the member, not by an argument.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        double get_AxisOffsetInLengthUnit([System.Runtime.InteropServices.InAttribute()] mountainsLib.AxisType axis);

        [System.Runtime.InteropServices.DispIdAttribute(8)]
        void set_AxisOffsetInLengthUnit([System.Runtime.InteropServices.InAttribute()] mountainsLib.AxisType axis, [System.Runtime.InteropServices.InAttribute()] double pVal);

        /// <summary>
        /// An ordinary C# property, because it takes no index; each accessor repeats DispId 9 so
        /// dispatch treats them as one property, and the same holds for comment at DispId 10.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        string Name { [System.Runtime.InteropServices.DispIdAttribute(9)] [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] get; [System.Runtime.InteropServices.DispIdAttribute(9)] [param: System.Runtime.InteropServices.InAttribute()] [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] set; }

        [System.Runtime.InteropServices.DispIdAttribute(10)]
        string comment { [System.Runtime.InteropServices.DispIdAttribute(10)] [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] get; [System.Runtime.InteropServices.DispIdAttribute(10)] [param: System.Runtime.InteropServices.InAttribute()] [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] set; }

        /// <summary>
        /// Only a getter is declared, so the base unit can be read but not set through this
        /// interface, unlike the spacing and offset pairs that follow.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_AxisBaseUnit([System.Runtime.InteropServices.InAttribute()] mountainsLib.AxisType axis);

        /// <summary>
        /// Spacing in the base unit, read and written through one DispId like the other axis pairs.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        double get_AxisSpacingInBaseUnit([System.Runtime.InteropServices.InAttribute()] mountainsLib.AxisType axis);

        [System.Runtime.InteropServices.DispIdAttribute(12)]
        void set_AxisSpacingInBaseUnit([System.Runtime.InteropServices.InAttribute()] mountainsLib.AxisType axis, [System.Runtime.InteropServices.InAttribute()] double pVal);

        [System.Runtime.InteropServices.DispIdAttribute(13)]
        double get_AxisOffsetInBaseUnit([System.Runtime.InteropServices.InAttribute()] mountainsLib.AxisType axis);

        [System.Runtime.InteropServices.DispIdAttribute(13)]
        void set_AxisOffsetInBaseUnit([System.Runtime.InteropServices.InAttribute()] mountainsLib.AxisType axis, [System.Runtime.InteropServices.InAttribute()] double pVal);

        /// <summary>
        /// XSize, YSize, WSize and TSize are getters only, so the grid's extents cannot be changed
        /// through this interface.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(101)]
        int XSize { [System.Runtime.InteropServices.DispIdAttribute(101)] get; }

        [System.Runtime.InteropServices.DispIdAttribute(102)]
        int YSize { [System.Runtime.InteropServices.DispIdAttribute(102)] get; }

        [System.Runtime.InteropServices.DispIdAttribute(103)]
        int WSize { [System.Runtime.InteropServices.DispIdAttribute(103)] get; }

        [System.Runtime.InteropServices.DispIdAttribute(104)]
        int TSize { [System.Runtime.InteropServices.DispIdAttribute(104)] get; }

        /// <summary>
        /// ZMin and ZMax as parameterless properties compile to get_ZMin() and get_ZMax(). That is
        /// why the get_ZMin(int p) and get_ZMax(int p) methods at DispIds 202 and 203 can sit
        /// beside them: their signatures differ.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(105)]
        int ZMin { [System.Runtime.InteropServices.DispIdAttribute(105)] get; }

        [System.Runtime.InteropServices.DispIdAttribute(106)]
        int ZMax { [System.Runtime.InteropServices.DispIdAttribute(106)] get; }

        /// <summary>
        /// Lock and Unlock are separate calls with no return value. The interface enforces no
        /// pairing, so bracketing access between them is left to the caller.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(107)]
        void Lock();

        [System.Runtime.InteropServices.DispIdAttribute(108)]
        void Unlock();

        /// <summary>
        /// Overloaded by the DispId 204 version that inserts p before WSize; C# chooses by argument
        /// count, dispatch clients by DispId. The WSize parameter does not clash with the WSize
        /// property, since parameter names are local to the method.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(109)]
        void GetSpectrumPoints([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, [System.Runtime.InteropServices.InAttribute()] int t, [System.Runtime.InteropServices.InAttribute()] int WSize, out int pPoints);

        /// <summary>
        /// Uses the same x, y, t, WSize order as GetSpectrumPoints at DispId 109, so arguments used
        /// to read a position can be reused to write it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(110)]
        void SetSpectrumPoints([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, [System.Runtime.InteropServices.InAttribute()] int t, [System.Runtime.InteropServices.InAttribute()] int WSize, [System.Runtime.InteropServices.InAttribute()] ref int pPoints);

        /// <summary>
        /// Returns an IMatrixLine for the spectrum at (x, y, t), whose values are then reached one
        /// index at a time. Callers can check its ReadOnly property before calling Set.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(111)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        mountainsLib.IMatrixLine GetSpectrumBuffer([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, [System.Runtime.InteropServices.InAttribute()] int t);

        /// <summary>
        /// PSize is the count for the p index taken by the 200-range members and by
        /// GetSpectrumArray and SetSpectrumArray.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(201)]
        int PSize { [System.Runtime.InteropServices.DispIdAttribute(201)] get; }

        /// <summary>
        /// Per-p counterpart of the ZMin property; get_ZMax(int p) below plays the same role for
        /// ZMax.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(202)]
        int get_ZMin([System.Runtime.InteropServices.InAttribute()] int p);

        [System.Runtime.InteropServices.DispIdAttribute(203)]
        int get_ZMax([System.Runtime.InteropServices.InAttribute()] int p);

        /// <summary>
        /// Same call as DispId 109 with p inserted before WSize. A caller that moves from the
        /// three-index to the four-index form must shift its arguments.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(204)]
        void GetSpectrumPoints([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, [System.Runtime.InteropServices.InAttribute()] int t, [System.Runtime.InteropServices.InAttribute()] int p, [System.Runtime.InteropServices.InAttribute()] int WSize, out int pPoints);

        /// <summary>
        /// Write counterpart of DispId 204, keeping the x, y, t, p, WSize order.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(205)]
        void SetSpectrumPoints([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, [System.Runtime.InteropServices.InAttribute()] int t, [System.Runtime.InteropServices.InAttribute()] int p, [System.Runtime.InteropServices.InAttribute()] int WSize, [System.Runtime.InteropServices.InAttribute()] ref int pPoints);

        /// <summary>
        /// Same as DispId 111 with p added last, giving one IMatrixLine per (x, y, t, p).
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(206)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        mountainsLib.IMatrixLine GetSpectrumBuffer([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, [System.Runtime.InteropServices.InAttribute()] int t, [System.Runtime.InteropServices.InAttribute()] int p);

        /// <summary>
        /// Z-axis metadata from here to DispId 214 is keyed by an int p rather than an AxisType. It
        /// mirrors the axis members at DispIds 4–13 one for one, including the read-only base unit.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(207)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_ZAxisName([System.Runtime.InteropServices.InAttribute()] int p);

        [System.Runtime.InteropServices.DispIdAttribute(207)]
        void set_ZAxisName([System.Runtime.InteropServices.InAttribute()] int p, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string pVal);

        /// <summary>
        /// Spacing for index p, get and set sharing DispId 208.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(208)]
        double get_ZAxisSpacing([System.Runtime.InteropServices.InAttribute()] int p);

        [System.Runtime.InteropServices.DispIdAttribute(208)]
        void set_ZAxisSpacing([System.Runtime.InteropServices.InAttribute()] int p, [System.Runtime.InteropServices.InAttribute()] double pVal);

        [System.Runtime.InteropServices.DispIdAttribute(209)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_ZAxisSpacingUnit([System.Runtime.InteropServices.InAttribute()] int p);

        [System.Runtime.InteropServices.DispIdAttribute(209)]
        void set_ZAxisSpacingUnit([System.Runtime.InteropServices.InAttribute()] int p, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string pVal);

        [System.Runtime.InteropServices.DispIdAttribute(210)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_ZAxisLengthUnit([System.Runtime.InteropServices.InAttribute()] int p);

        [System.Runtime.InteropServices.DispIdAttribute(210)]
        void set_ZAxisLengthUnit([System.Runtime.InteropServices.InAttribute()] int p, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string pVal);

        [System.Runtime.InteropServices.DispIdAttribute(211)]
        double get_ZAxisOffsetInLengthUnit([System.Runtime.InteropServices.InAttribute()] int p);

        [System.Runtime.InteropServices.DispIdAttribute(211)]
        void set_ZAxisOffsetInLengthUnit([System.Runtime.InteropServices.InAttribute()] int p, [System.Runtime.InteropServices.InAttribute()] double pVal);

        [System.Runtime.InteropServices.DispIdAttribute(212)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_ZAxisBaseUnit([System.Runtime.InteropServices.InAttribute()] int p);

        [System.Runtime.InteropServices.DispIdAttribute(213)]
        double get_ZAxisSpacingInBaseUnit([System.Runtime.InteropServices.InAttribute()] int p);

        [System.Runtime.InteropServices.DispIdAttribute(213)]
        void set_ZAxisSpacingInBaseUnit([System.Runtime.InteropServices.InAttribute()] int p, [System.Runtime.InteropServices.InAttribute()] double pVal);

        [System.Runtime.InteropServices.DispIdAttribute(214)]
        double get_ZAxisOffsetInBaseUnit([System.Runtime.InteropServices.InAttribute()] int p);

        [System.Runtime.InteropServices.DispIdAttribute(214)]
        void set_ZAxisOffsetInBaseUnit([System.Runtime.InteropServices.InAttribute()] int p, [System.Runtime.InteropServices.InAttribute()] double pVal);

        /// <summary>
        /// MarshalAs Struct on an object return means a VARIANT. If the VARIANT holds a SAFEARRAY,
        /// the caller receives a managed array and must cast it to the element type it expects.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(401)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object GetSpectrumArray([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, [System.Runtime.InteropServices.InAttribute()] int t, [System.Runtime.InteropServices.InAttribute()] int p);

        /// <summary>
        /// The object is sent as a VARIANT, so a managed array passed here becomes a SAFEARRAY. The
        /// array's element type decides the VARIANT type the COM side receives.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(402)]
        void SetSpectrumArray([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, [System.Runtime.InteropServices.InAttribute()] int t, [System.Runtime.InteropServices.InAttribute()] int p, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Array);
    }


    /// <summary>
    /// kII values identifying the measuring system.
    /// </summary>
    public enum IISystem
    {
        /// <summary>
        /// System is unknown, profiles should not happen with this system code.
        /// </summary>
        kIINone = -1,

        /// <summary>
        /// SurtronicPlus3 by Rank Taylor Hobson
        /// </summary>
        kIISurtronic3Plus = 11,

        /// <summary>
        /// FormTalySurfPlus by Rank Taylor Hobson
        /// </summary>
        kIIFormTalySurfPlus = 13,

        /// <summary>
        /// Hommel T1000 by Hommel-Etamb
        /// </summary>
        kIIHommelT1000 = 19,

        /// <summary>
        /// Mahr S4P by MahrGmbH
        /// </summary>
        kIIMahrS4P = 20,

        /// <summary>
        /// Garnodor profiler DH6 by bralatec
        /// </summary>
        kIIGarnodorDH6 = 22,

        /// <summary>
        /// Garnodor 3d profiler DH7 by bralatec
        /// </summary>
        kIIGarnodorDH7 = 23,

        /// <summary>
        /// Surtronic25 tactile surface gauge
        /// </summary>
        kIISurtronic25 = 24,

        /// <summary>
        /// Garnodor Compact tactile surface gauge
        /// </summary>
        kIIGarnodorCompact = 25,

        /// <summary>
        /// Garnodor Optic 3D profiler DH7
        /// </summary>
        kIIGarnodorDH7Optic = 26,

        /// <summary>
        /// Garnodor Optic 3D profiler DH7 with Nobis interferometer
        /// </summary>
        kIIDSNobis = 27,

        /// <summary>
        /// MahrSurf S3p
        /// </summary>
        kIIMahrS3P = 28,

        /// <summary>
        /// MahrSurf PGK, Gauss profilometer
        /// </summary>
        kIIMahrPGK = 29,

        /// <summary>
        /// MahrSurf PRK, Rk and Gauss profilometer
        /// </summary>
        kIIMahrPRK = 30,

        /// <summary>
        /// Garnodor CompactII, 3D Gauss profilometer
        /// </summary>
        kIIGarnodorCompactII = 31,

        /// <summary>
        /// MahrSurf PRK, Rk and Gauss profilometer with limit switches
        /// </summary>
        kIIMahrPRKLimitSwitches = 32,

        /// <summary>
        /// StarrettSR200, Gauss profilometer
        /// </summary>
        kIIStarrettSR200 = 33,

        /// <summary>
        /// Garnodor Optic 3D profiler DH7 interferometer by TF3
        /// </summary>
        kIIGarnodorDH7Optic2 = 34,

        /// <summary>
        /// Garnodor Optic 3D profiler DH8 by bralatec
        /// </summary>
        kIIGarnodorDH8 = 35,

        /// <summary>
        /// Garnodor Optic 3D profiler DH8 rotatif by bralatec
        /// </summary>
        kIIGarnodorDH8Rotatif = 36,

        /// <summary>
        /// FuturSurfaceScan tactile surface gauge
        /// </summary>
        kIIFuturoSurface = 37,

        /// <summary>
        /// FuturSurfaceScan tactile surface gauge (Compact)
        /// </summary>
        kIIFuturoSurfaceCompact = 38,

        /// <summary>
        /// Surtronic25 tactile surface gauge 2013
        /// </summary>
        kIISurtronic25_2013 = 39,

        /// <summary>
        /// Garnodor Optic DH8 with Optic Confocal DT module 
        /// </summary>
        kIIGarnodorDH8OpticConfocalDT = 40,

        /// <summary>
        /// Taylor Hobson S-Series with RS232 (also Ametek)
        /// </summary>
        kIITH_OEM_SSeriesRS232 = 41,

        /// <summary>
        /// Taylor Hobson S-Series with USB (also Ametek)
        /// </summary>
        kIITH_OEM_SSeriesUSB = 42,

        /// <summary>
        /// Alicona Intra surface gauge
        /// </summary>
        kIIIntra = 43,
        /// <summary>
        /// Shares the value 43 with kIIIntra, so Enum.GetName or ToString on 43 may return either
        /// name, and a switch cannot carry case labels for both. Codes also jump from -1 to 11 and
        /// skip 12, 14–18 and 21. A loop up to this member therefore visits values with no named
        /// member, and Enum.IsDefined is needed to filter them. A range check against this sentinel
        /// excludes any code added above 43 unless the sentinel moves with it.
        /// </summary>
        kIILastProfiler = 43
    }

    #region MatrixLine
    /// <summary>
    /// One line of integer values addressed by index x; in the code shown, GetSpectrumBuffer is the
    /// only member that returns it.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0FFF8CC2-8B2E-4449-AD99-3D980E2DD41B")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface IMatrixLine
    {

        /// <summary>
        /// Get and Set each cross the COM boundary, so walking a spectrum this way costs one call
        /// per value. GetSpectrumArray and SetSpectrumArray move a whole spectrum per call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        int Get([System.Runtime.InteropServices.InAttribute()] int x);

        [System.Runtime.InteropServices.DispIdAttribute(2)]
        void Set([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int Value);

        /// <summary>
        /// Getter only; it reports whether the line accepts Set, which callers can test before
        /// writing.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        bool ReadOnly { [System.Runtime.InteropServices.DispIdAttribute(3)] get; }
    }
    #endregion
    #region MatrixMask
    /// <summary>
    /// A two-dimensional mask reached row by row: GetLine(y) yields a line, and that line is
    /// indexed by x.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("A8DBCDAB-EF3F-4909-B086-149F2C739114")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface IMatrixMask
    {

        /// <summary>
        /// XSize and YSize are getters only, giving the extent of x and y for GetLine and the line
        /// accessors.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        int XSize { [System.Runtime.InteropServices.DispIdAttribute(1)] get; }

        [System.Runtime.InteropServices.DispIdAttribute(2)]
        int YSize { [System.Runtime.InteropServices.DispIdAttribute(2)] get; }

        /// <summary>
        /// Like the Lock and Unlock of IHyperSpectralStudiable3, these are independent calls; the
        /// interface itself does not pair them.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        void Lock();

        [System.Runtime.InteropServices.DispIdAttribute(4)]
        void Unlock();

        /// <summary>
        /// Returns row y as an IMatrixMaskLine marshaled as an interface pointer, so each row is a
        /// separate COM object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IMatrixMaskLine GetLine([System.Runtime.InteropServices.InAttribute()] int y);
    }
    #endregion
    #region MatrixMaskLine
    /// <summary>
    /// A single mask row holding one byte per x, plus a yes-or-no IsMeasured query for the same
    /// index.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("B6DA8C32-4A43-41D8-8EBF-92DC511CA3FF")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface IMatrixMaskLine
    {

        /// <summary>
        /// Cells are bytes rather than booleans, so a cell can hold more than two values;
        /// IsMeasured at DispId 4 gives a bool per x.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        byte Get([System.Runtime.InteropServices.InAttribute()] int x);

        [System.Runtime.InteropServices.DispIdAttribute(2)]
        void Set([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] byte Value);

        /// <summary>
        /// Getter only, marking whether Set may be used on this row.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        bool ReadOnly { [System.Runtime.InteropServices.DispIdAttribute(3)] get; }

        /// <summary>
        /// Takes the same x index as Get and returns a bool, so callers can test a cell without
        /// reading its byte.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        bool IsMeasured([System.Runtime.InteropServices.InAttribute()] int x);
    }
    #endregion

}
