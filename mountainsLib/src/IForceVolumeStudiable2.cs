/*
 * Declares the managed view of a COM interface for a force-volume data set: a grid addressed by x,
 * y and t, where each cell holds spectra of WSize points, optionally per channel p, along with
 * axis names, units, spacings and offsets. Every member repeats one of the base interface with
 * `new`, so this type adds no member beyond those of IForceVolumeStudiable. Calls are forwarded by
 * the runtime to the underlying COM object, with strings marshalled as BSTRs and whole spectra as
 * VARIANTs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
	/// <summary>
	/// Casting a COM object to this interface makes the runtime call QueryInterface with this IID;
	/// if the object does not support it, the cast throws InvalidCastException.
	/// </summary>
	[Guid("2B7925FA-86EA-4673-98D9-7527A59BB424")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface IForceVolumeStudiable2 : IForceVolumeStudiable
	{
		/// <summary>
		/// Read-only: only a getter is declared, so the type cannot be changed through this
		/// interface.
		/// </summary>
		[DispId(1)]
		new DSStudiableType type
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			get;
		}

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		new IStudiable Clone();

		/// <summary>
		/// When a C# caller omits format, the compiler inserts IDFF_DS_SURF1; other COM clients get
		/// the default only if the type library records it.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		new void save(
			[In]
			[MarshalAs(UnmanagedType.BStr)]
			string path,
			[In]
			FileFormat format = FileFormat.IDFF_DS_SURF1);

		/// <summary>
		/// IndexerName makes this C# indexer appear to COM as a property named AxisName that takes
		/// an AxisType argument, so it is written as obj[axis] in C#.
		/// </summary>
		[IndexerName("AxisName")]
		[DispId(4)]
		new string this[[In] AxisType axis]
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(4)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(4)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		/// <summary>
		/// C# cannot declare named properties with arguments, so indexed COM properties such as
		/// AxisSpacing appear as get_/set_ method pairs that share one DispId and are marked
		/// SpecialName.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(5)]
		new double get_AxisSpacing([In] AxisType axis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		[SpecialName]
		new void set_AxisSpacing([In] AxisType axis, [In] double pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		[SpecialName]
		[return: MarshalAs(UnmanagedType.BStr)]
		new string get_AxisSpacingUnit([In] AxisType axis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(6)]
		new void set_AxisSpacingUnit([In] AxisType axis, [In][MarshalAs(UnmanagedType.BStr)] string pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		[SpecialName]
		[return: MarshalAs(UnmanagedType.BStr)]
		new string get_AxisLengthUnit([In] AxisType axis);

		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new void set_AxisLengthUnit([In] AxisType axis, [In][MarshalAs(UnmanagedType.BStr)] string pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(8)]
		[SpecialName]
		new double get_AxisOffsetInLengthUnit([In] AxisType axis);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(8)]
		[SpecialName]
		new void set_AxisOffsetInLengthUnit([In] AxisType axis, [In] double pVal);

		[DispId(9)]
		new string Name
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(9)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(9)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(10)]
		new string comment
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(10)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(10)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(11)]
		[SpecialName]
		[return: MarshalAs(UnmanagedType.BStr)]
		new string get_AxisBaseUnit([In] AxisType axis);

		/// <summary>
		/// The base-unit variants share no DispId with the length-unit ones (8 versus 12 and 13),
		/// so they are separate COM properties, even though both describe spacing or offset.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(12)]
		new double get_AxisSpacingInBaseUnit([In] AxisType axis);

		[SpecialName]
		[DispId(12)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void set_AxisSpacingInBaseUnit([In] AxisType axis, [In] double pVal);

		[DispId(13)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new double get_AxisOffsetInBaseUnit([In] AxisType axis);

		[DispId(13)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void set_AxisOffsetInBaseUnit([In] AxisType axis, [In] double pVal);

		[DispId(101)]
		new int XSize
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(101)]
			get;
		}

		[DispId(102)]
		new int YSize
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(102)]
			get;
		}

		[DispId(103)]
		new int WSize
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(103)]
			get;
		}

		[DispId(104)]
		new int TSize
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(104)]
			get;
		}

		/// <summary>
		/// ZMin and ZMax take no argument here; the per-channel forms get_ZMin(p) and get_ZMax(p)
		/// use DispIds 202 and 203 instead.
		/// </summary>
		[DispId(105)]
		new int ZMin
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(105)]
			get;
		}

		[DispId(106)]
		new int ZMax
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(106)]
			get;
		}

		/// <summary>
		/// Lock and Unlock take no arguments and return nothing; nothing in this interface checks
		/// that calls to them are balanced.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(107)]
		new void Lock();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(108)]
		new void Unlock();

		/// <summary>
		/// pPoints is marshalled as a pointer to a single int. The WSize argument is the only
		/// length information the native side receives, so the caller's storage must hold at least
		/// that many values.
		/// </summary>
		[DispId(109)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void GetSpectrumPoints([In] int x, [In] int y, [In] int t, [In] int WSize, out int pPoints);

		/// <summary>
		/// Passed by ref for the same pointer reason as the getter; [In] marks the data as flowing
		/// only to the COM object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(110)]
		new void SetSpectrumPoints([In] int x, [In] int y, [In] int t, [In] int WSize, [In] ref int pPoints);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(111)]
		[return: MarshalAs(UnmanagedType.Interface)]
		new IMatrixLine GetSpectrumBuffer([In] int x, [In] int y, [In] int t);

		/// <summary>
		/// PSize gives the count of channels that the overloads taking p index into.
		/// </summary>
		[DispId(201)]
		new int PSize
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(201)]
			get;
		}

		[DispId(202)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new int get_ZMin([In] int p);

		[SpecialName]
		[DispId(203)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new int get_ZMax([In] int p);

		/// <summary>
		/// These overloads add p and use their own DispIds (204 to 206), separate from the
		/// channel-less versions (109 to 111), so each keeps its own dispatch entry.
		/// </summary>
		[DispId(204)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void GetSpectrumPoints([In] int x, [In] int y, [In] int t, [In] int p, [In] int WSize, out int pPoints);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(205)]
		new void SetSpectrumPoints([In] int x, [In] int y, [In] int t, [In] int p, [In] int WSize, [In] ref int pPoints);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(206)]
		[return: MarshalAs(UnmanagedType.Interface)]
		new IMatrixLine GetSpectrumBuffer([In] int x, [In] int y, [In] int t, [In] int p);

		/// <summary>
		/// The ZAxis accessors are the per-channel counterparts of the AxisType-indexed accessors
		/// above, keyed by p instead of an axis value.
		/// </summary>
		[DispId(207)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		new string get_ZAxisName([In] int p);

		[SpecialName]
		[DispId(207)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void set_ZAxisName([In] int p, [In] [MarshalAs(UnmanagedType.BStr)] string pVal);

		[DispId(208)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new double get_ZAxisSpacing([In] int p);

		[DispId(208)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void set_ZAxisSpacing([In] int p, [In] double pVal);

		[SpecialName]
		[DispId(209)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		new string get_ZAxisSpacingUnit([In] int p);

		[DispId(209)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new void set_ZAxisSpacingUnit([In] int p, [In] [MarshalAs(UnmanagedType.BStr)] string pVal);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(210)]
		[return: MarshalAs(UnmanagedType.BStr)]
		new string get_ZAxisLengthUnit([In] int p);

		[DispId(210)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new void set_ZAxisLengthUnit([In] int p, [In] [MarshalAs(UnmanagedType.BStr)] string pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(211)]
		[SpecialName]
		new double get_ZAxisOffsetInLengthUnit([In] int p);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(211)]
		new void set_ZAxisOffsetInLengthUnit([In] int p, [In] double pVal);

		[DispId(212)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[return: MarshalAs(UnmanagedType.BStr)]
		new string get_ZAxisBaseUnit([In] int p);

		[DispId(213)]
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new double get_ZAxisSpacingInBaseUnit([In] int p);

		[SpecialName]
		[DispId(213)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void set_ZAxisSpacingInBaseUnit([In] int p, [In] double pVal);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(214)]
		new double get_ZAxisOffsetInBaseUnit([In] int p);

		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(214)]
		new void set_ZAxisOffsetInBaseUnit([In] int p, [In] double pVal);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(300)]
		new void LockEvents();

		[DispId(301)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void UnlockEvents();

		/// <summary>
		/// Event data is exchanged as bytes rather than ints; as with spectra, only WSize tells the
		/// native side how many values pPoints points to.
		/// </summary>
		[DispId(302)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void GetEventPoints([In] int x, [In] int y, [In] int t, [In] int p, [In] int WSize, out byte pPoints);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(303)]
		new void SetEventPoints([In] int x, [In] int y, [In] int t, [In] int p, [In] int WSize, [In] ref byte pPoints);

		/// <summary>
		/// TForceVolumeProperties is passed by value as a struct, once per x, y, t cell; get and
		/// set share DispId 304.
		/// </summary>
		[SpecialName]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(304)]
		new TForceVolumeProperties get_Properties([In] int x, [In] int y, [In] int t);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(304)]
		new void set_Properties([In] int x, [In] int y, [In] int t, [In] TForceVolumeProperties pVal);

		/// <summary>
		/// UnmanagedType.Struct on an object parameter marshals it as a VARIANT, so the spectrum
		/// comes back as whatever boxed value, typically an array, the COM side puts in it.
		/// </summary>
		[DispId(400)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void GetSpectrumArray([In] int x, [In] int y, [In] int t, [In] int p, [MarshalAs(UnmanagedType.Struct)] out object pArray);

		/// <summary>
		/// SetSpectrumArray packs Array into a VARIANT for the call; what element type and length
		/// the COM side accepts is not visible from this declaration.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(401)]
		new void SetSpectrumArray([In] int x, [In] int y, [In] int t, [In] int p, [In][MarshalAs(UnmanagedType.Struct)] object Array);
	}
}
