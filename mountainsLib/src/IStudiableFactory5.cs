/*
 * Declares a COM interface through which managed code asks a factory object to create or load
 * studiable objects. It extends IStudiableFactory4. Each member is forwarded by COM interop to the
 * native object, and each DispId is the id late-bound IDispatch callers use. Creation members take
 * integer sizes and return COM interface pointers, while LoadStudiable opens one from a file name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    /// <summary>
    /// ComImport with this Guid binds the interface to an existing COM interface, so the Guid must
    /// match the native interface id. The declaration order of the members sets the vtable slots
    /// used by early-bound calls, so the members must not be reordered.
    /// </summary>
    [ComImport]
    [Guid("642A521F-530A-4235-91AD-73A8FF8274AA")]
    [TypeLibType((short)0x1040)]
    public interface IStudiableFactory5 : IStudiableFactory4
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1)]
        IStudiable CreateMatrixStudiable([In] DSStudiableType type, [In] int XSize, [In] int YSize, [In] int TSize, [In] int PSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(2)]
        IMatrixStudiable CreateProfile([In] int XSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(3)]
        IMatrixStudiable CreateSurface([In] int XSize, [In] int YSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(4)]
        IParametricStudiable CreateParametricProfile([In] int GroupOfSections, [In] int Sections, [In] int Points);
        /// <summary>
        /// The file name goes out as a BSTR. C# callers may omit the last two arguments, which then
        /// default to IDFF_ALL_FILES and ML_LOAD_ALL_LAYERS.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(10)]
        IStudiable LoadStudiable([MarshalAs(UnmanagedType.BStr), In] string filename, [Optional, DefaultParameterValue(FileFormat.IDFF_ALL_FILES), In] FileFormat FileFormat, [Optional, DefaultParameterValue(MultiLayerOpeningMode.ML_LOAD_ALL_LAYERS), In] MultiLayerOpeningMode openingMode);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(101)]
        IHyperSpectralStudiable CreateHyperSpectralStudiable([In] int XSize, [In] int YSize, [In] int WSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(102)]
        IHyperSpectralStudiable CreateSpectrum([In] int WSize, [In] int TSize);
        /// <summary>
        /// This overloads the three-size form at DispId 101. C# picks the form by argument count,
        /// while late-bound callers reach this four-size form, which returns
        /// IHyperSpectralStudiable2, only through DispId 201.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(201)]
        IHyperSpectralStudiable2 CreateHyperSpectralStudiable([In] int XSize, [In] int YSize, [In] int WSize, [In] int PSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(202)]
        IHyperSpectralStudiable2 CreateSpectrum([In] int WSize, [In] int TSize, [In] int PSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(301)]
        IForceVolumeStudiable CreateForceVolumeStudiable([In] int XSize, [In] int YSize, [In] int WSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(302)]
        IForceVolumeStudiable CreateForceCurve([In] int WSize, [In] int TSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(501)]
        IParametricSurfaceStudiable CreateParametricSurfaceStudiable([In] int Points, [In] int Triangles);
    }
}
