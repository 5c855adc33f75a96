/*
 * Declares a COM dual interface that managed code uses to reach a native hyperspectral data
 * object. It covers axis metadata, name, comment, sizes, and spectrum values addressed by x, y and
 * t, plus a second group of members that take an extra index p. Each member is InternalCall under
 * ComImport, so the runtime forwards the call through the COM object's interface pointer and no
 * managed body runs. The Guid has to match the native interface. Early-bound callers go through
 * the vtable, so the order of members here sets the slot order.
 */
namespace mountainsLib
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The Guid identifies the interface in QueryInterface. FDual marks it as callable both by
	/// DispId through IDispatch and directly through the vtable.
	/// </summary>
	[ComImport, Guid("B7CD118F-E915-414F-93EA-97FB88886E30"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
	public interface IHyperSpectralStudiable2 : IHyperSpectralStudiable
	{
		/// <summary>
		/// Read-only: only a get accessor is declared, so no put is exposed at DispId 1.
		/// </summary>
		[DispId(1)]
		DSStudiableType type { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }

		/// <summary>
		/// The returned pointer is wrapped as an IStudiable runtime callable wrapper rather than as
		/// this interface type.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IStudiable Clone();

		/// <summary>
		/// The default for format is compiled into each calling site, so callers that omit it pass
		/// IDFF_DS_SURF1. path crosses as a BSTR.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
		void save([In, MarshalAs(UnmanagedType.BStr)] string path, [In] FileFormat format = FileFormat.IDFF_DS_SURF1);

		/// <summary>
		/// C# declares this indexed COM property as an indexer. IndexerName gives it the metadata
		/// name AxisName, and the get and set both use DispId 4.
		/// </summary>
		[IndexerName("AxisName"), DispId(4)]
		string this[[In] AxisType axis] { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

		/// <summary>
		/// C# cannot declare a named property with a parameter, so each indexed COM property
		/// appears as a SpecialName get_/set_ pair that shares one DispId. Here that is
		/// AxisSpacing, keyed by AxisType.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(5)]
		double get_AxisSpacing([In] AxisType axis);
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(5)]
		void set_AxisSpacing([In] AxisType axis, [In] double pVal);


		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(6)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string get_AxisSpacingUnit([In] AxisType axis);
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(6)]
		void set_AxisSpacingUnit([In] AxisType axis, [In, MarshalAs(UnmanagedType.BStr)] string pVal);


		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(7)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string get_AxisLengthUnit([In] AxisType axis);
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(7)]
		void set_AxisLengthUnit([In] AxisType axis, [In, MarshalAs(UnmanagedType.BStr)] string pVal);


		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(8)]
		double get_AxisOffsetInLengthUnit([In] AxisType axis);
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(8)]
		void set_AxisOffsetInLengthUnit([In] AxisType axis, [In] double pVal);


		[DispId(9)]
		string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

		[DispId(10)]
		string comment { [MethodImpl(MethodImplOptions.InternalCall), DispId(10)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(10)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }


		/// <summary>
		/// Only a getter exists for DispId 11, so the base unit can be read but not assigned
		/// through this interface.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(11)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string get_AxisBaseUnit([In] AxisType axis);

		/// <summary>
		/// This is the AxisSpacing value in base units. It shares DispId 12 between get and set, in
		/// the same way as the other axis pairs.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(12)]
		double get_AxisSpacingInBaseUnit([In] AxisType axis);
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(12)]
		void set_AxisSpacingInBaseUnit([In] AxisType axis, [In] double pVal);


		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(13)]
		double get_AxisOffsetInBaseUnit([In] AxisType axis);
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(13)]
		void set_AxisOffsetInBaseUnit([In] AxisType axis, [In] double pVal);


		/// <summary>
		/// XSize, YSize, WSize and TSize are read-only counts at DispIds 101 to 104.
		/// </summary>
		[DispId(101)]
		int XSize { [MethodImpl(MethodImplOptions.InternalCall), DispId(101)] get; }

		[DispId(102)]
		int YSize { [MethodImpl(MethodImplOptions.InternalCall), DispId(102)] get; }

		[DispId(103)]
		int WSize { [MethodImpl(MethodImplOptions.InternalCall), DispId(103)] get; }

		[DispId(104)]
		int TSize { [MethodImpl(MethodImplOptions.InternalCall), DispId(104)] get; }


		/// <summary>
		/// This ZMin takes no argument. The get_ZMin(int p) at DispId 202 is a separate member with
		/// its own dispatch id.
		/// </summary>
		[DispId(105)]
		int ZMin { [MethodImpl(MethodImplOptions.InternalCall), DispId(105)] get; }

		[DispId(106)]
		int ZMax { [MethodImpl(MethodImplOptions.InternalCall), DispId(106)] get; }


		[MethodImpl(MethodImplOptions.InternalCall), DispId(107)]
		void Lock();

		[MethodImpl(MethodImplOptions.InternalCall), DispId(108)]
		void Unlock();


		/// <summary>
		/// pPoints is marshaled as a pointer to a single int, not as a managed array.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(109)]
		void GetSpectrumPoints([In] int x, [In] int y, [In] int t, [In] int WSize, out int pPoints);

		/// <summary>
		/// Passing pPoints by ref hands the native side the address of the caller's int.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(110)]
		void SetSpectrumPoints([In] int x, [In] int y, [In] int t, [In] int WSize, [In] ref int pPoints);

		/// <summary>
		/// Returns a COM IMatrixLine for the spectrum at (x, y, t), wrapped for managed use.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(111)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IMatrixLine GetSpectrumBuffer([In] int x, [In] int y, [In] int t);

		/// <summary>
		/// DispIds 201 and up repeat the earlier spectrum and axis members with an added int p
		/// argument. The no-p overloads keep their own ids, 109 to 111.
		/// </summary>
		[DispId(201)]
		int PSize { [MethodImpl(MethodImplOptions.InternalCall), DispId(201)] get; }

		/// <summary>
		/// The get_ and SpecialName markings make this an indexed ZMin keyed by p. It is read-only
		/// because no setter is declared.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(202), SpecialName]
		int get_ZMin([In] int p);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(203), SpecialName]
		int get_ZMax([In] int p);

		/// <summary>
		/// Overloads the DispId 109 form with p placed before WSize. Late-bound callers select it
		/// by DispId 204.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(204)]
		void GetSpectrumPoints([In] int x, [In] int y, [In] int t, [In] int p, [In] int WSize, out int pPoints);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(205)]
		void SetSpectrumPoints([In] int x, [In] int y, [In] int t, [In] int p, [In] int WSize, [In] ref int pPoints);

		[MethodImpl(MethodImplOptions.InternalCall), DispId(206)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IMatrixLine GetSpectrumBuffer([In] int x, [In] int y, [In] int t, [In] int p);


		/// <summary>
		/// The Z-axis metadata from DispId 207 to 214 mirrors the AxisType-keyed members from
		/// DispId 4 to 13, but is keyed by int p.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(207)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string get_ZAxisName([In] int p);
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(207)]
		void set_ZAxisName([In] int p, [In, MarshalAs(UnmanagedType.BStr)] string pVal);

		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(208)]
		double get_ZAxisSpacing([In] int p);
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(208)]
		void set_ZAxisSpacing([In] int p, [In] double pVal);

		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(209)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string get_ZAxisSpacingUnit([In] int p);
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(209)]
		void set_ZAxisSpacingUnit([In] int p, [In, MarshalAs(UnmanagedType.BStr)] string pVal);

		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(210)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string get_ZAxisLengthUnit([In] int p);
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(210)]
		void set_ZAxisLengthUnit([In] int p, [In, MarshalAs(UnmanagedType.BStr)] string pVal);


		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(211)]
		double get_ZAxisOffsetInLengthUnit([In] int p);
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(211)]
		void set_ZAxisOffsetInLengthUnit([In] int p, [In] double pVal);


		/// <summary>
		/// As with AxisBaseUnit, only a getter is declared.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(212)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string get_ZAxisBaseUnit([In] int p);

		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(213)]
		double get_ZAxisSpacingInBaseUnit([In] int p);
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(213)]
		void set_ZAxisSpacingInBaseUnit([In] int p, [In] double pVal);

		/// <summary>
		/// The last get/put pair, sharing DispId 214 like every other indexed pair here.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(214)]
		double get_ZAxisOffsetInBaseUnit([In] int p);
		[MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(214)]
		void set_ZAxisOffsetInBaseUnit([In] int p, [In] double pVal);
	}
}
