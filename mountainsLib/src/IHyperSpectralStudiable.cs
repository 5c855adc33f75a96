/*
 * Declares the .NET view of a COM interface for hyperspectral studiable objects that extends
 * IStudiable. The COM object implements every member through runtime interop, so there is no
 * managed code here. Inherited members are redeclared, mostly with new, keeping IStudiable's
 * DispIds in base order so that the vtable seen from .NET matches the native layout. The spectrum
 * members with DispIds 109 to 111 follow them. Axis metadata is read and written per AxisType,
 * sizes and the Z range are read-only, and spectra are addressed by x, y and t.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib {

	/// <summary>
	/// Casting a COM object to this interface queries it for the GUID given here, so the GUID must
	/// equal the native interface's IID.
	/// </summary>
	[ComImport, Guid("B9FBB368-BB54-4B19-AC45-BD7582FB3F71")]
	[TypeLibType(0x1040)]
	public interface IHyperSpectralStudiable : mountainsLib.IStudiable {
		// Methods and Properties
		[DispId(1)]
		DSStudiableType type { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] get; }
		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		new mountainsLib.IStudiable Clone();
		/// <summary>
		/// Callers that omit format get FileFormat.IDFF_DS_SURF1. The path crosses as a BSTR.
		/// </summary>
		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void save([In, MarshalAs(UnmanagedType.BStr)] string path, [In] FileFormat format = FileFormat.IDFF_DS_SURF1);
		/// <summary>
		/// IndexerName makes the compiler emit get_AxisName and set_AxisName, so COM sees a
		/// property named AxisName that takes an axis argument.
		/// </summary>
		[DispId(4)]
		[IndexerName("AxisName")]
		new string this[[In] AxisType axis]
		{
			[DispId(4)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(4)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		/// <summary>
		/// C# cannot declare named properties with arguments. AxisSpacing and the other per-axis
		/// values are therefore written as SpecialName get_/set_ method pairs that share one
		/// DispId.
		/// </summary>
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new double get_AxisSpacing([In] AxisType axis);
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new void set_AxisSpacing([In] AxisType axis, [In] double pVal);

		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[return: MarshalAs(UnmanagedType.BStr)]
		new string get_AxisSpacingUnit([In] AxisType axis);
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new void set_AxisSpacingUnit([In] AxisType axis, [In, MarshalAs(UnmanagedType.BStr)] string pVal);

		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[return: MarshalAs(UnmanagedType.BStr)]
		new string get_AxisLengthUnit([In] AxisType axis);
		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new void set_AxisLengthUnit([In] AxisType axis, [In, MarshalAs(UnmanagedType.BStr)] string pVal);

		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new double get_AxisOffsetInLengthUnit([In] AxisType axis);
		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new void set_AxisOffsetInLengthUnit([In] AxisType axis, [In] double pVal);


		[DispId(9)]
		new string Name
		{
			[DispId(9)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(9)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(10)]
		new string comment
		{
			[DispId(10)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(10)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[return: MarshalAs(UnmanagedType.BStr)]
		new string get_AxisBaseUnit([In] AxisType axis);

		[DispId(12)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new double get_AxisSpacingInBaseUnit([In] AxisType axis);
		[DispId(12)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new void set_AxisSpacingInBaseUnit([In] AxisType axis, [In] double pVal);

		[DispId(13)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new double get_AxisOffsetInBaseUnit([In] AxisType axis);
		[DispId(13)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		new void set_AxisOffsetInBaseUnit([In] AxisType axis, [In] double pVal);

		/// <summary>
		/// XSize, YSize, WSize and TSize have getters only, so dimensions cannot be changed through
		/// this interface.
		/// </summary>
		[DispId(101)]
		new int XSize
		{
			[DispId(101)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(102)]
		new int YSize
		{
			[DispId(102)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(103)]
		new int WSize
		{
			[DispId(103)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(104)]
		new int TSize
		{
			[DispId(104)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(105)]
		new int ZMin
		{
			[DispId(105)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(106)]
		new int ZMax
		{
			[DispId(106)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(107)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void Lock();
		
		[DispId(108)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void Unlock();

		/// <summary>
		/// The x, y, t and WSize arguments are passed by value, and the native call writes a single
		/// int back through pPoints.
		/// </summary>
		[DispId(109)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetSpectrumPoints([In] int x, [In] int y, [In] int t, [In] int WSize, [Out] out int pPoints);

		/// <summary>
		/// Because pPoints is passed by ref, the native side receives the address of the caller's
		/// int rather than a copy of its value.
		/// </summary>
		[DispId(110)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetSpectrumPoints([In] int x, [In] int y, [In] int t, [In] int WSize, [In] ref int pPoints);

		/// <summary>
		/// The result is marshaled as a COM interface pointer, so the caller receives a
		/// runtime-callable wrapper for IMatrixLine.
		/// </summary>
		[DispId(111)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		mountainsLib.IMatrixLine GetSpectrumBuffer([In] int x, [In] int y, [In] int t);
	}
}
