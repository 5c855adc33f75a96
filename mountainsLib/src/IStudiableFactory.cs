/*
 * Declares a chain of four COM dual interfaces that create studiable objects or load them from a
 * file, each version extending the one before. IStudiableFactory creates matrix, profile, surface
 * and parametric objects and loads files. IStudiableFactory2 adds hyperspectral and spectrum
 * creation, and IStudiableFactory3 adds overloads of those two that take a PSize.
 * IStudiableFactory4 adds force-volume and force-curve creation. Each derived interface first
 * redeclares every inherited member with new, in the same order and with the same DispIds, and
 * only then declares its own additions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    /// <summary>
    /// DispIds 1 to 4 and 10 form the base set. Later versions keep these numbers and add blocks at
    /// 101, 201 and 301, so late-bound callers reach any member by the same id whichever version
    /// they hold.
    /// </summary>
    [Guid("997965B9-F96C-4544-AE25-72BA0EB9A3EA"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), ComImport()]
    public interface IStudiableFactory
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IStudiable CreateMatrixStudiable([In()] DSStudiableType type, [In()] Int32 XSize, [In()] Int32 YSize, [In()] Int32 TSize, [In()] Int32 PSize);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMatrixStudiable CreateProfile([In()] Int32 XSize);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMatrixStudiable CreateSurface([In()] Int32 XSize, [In()] Int32 YSize);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IParametricStudiable CreateParametricProfile([In()] Int32 GroupOfSections, [In()] Int32 Sections, [In()] Int32 Points);
        /// <summary>
        /// Both defaults are compiled into each calling site, so a caller that omits them passes
        /// IDFF_ALL_FILES and ML_LOAD_ALL_LAYERS. Changing the defaults here affects only code
        /// recompiled against this interface.
        /// </summary>
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IStudiable LoadStudiable([MarshalAs(UnmanagedType.BStr), In()] string filename, [In()] FileFormat FileFormat = FileFormat.IDFF_ALL_FILES, [In()] MultiLayerOpeningMode openingMode = MultiLayerOpeningMode.ML_LOAD_ALL_LAYERS);
    }

    /// <summary>
    /// For ComImport interfaces, C# does not place a base interface's members into the derived
    /// vtable. IStudiableFactory2 therefore repeats every IStudiableFactory member with new, in the
    /// same order, so the inherited slots stay ahead of its own. Dropping or reordering one would
    /// shift DispIds 101 and 102 into the wrong slots.
    /// </summary>
    [Guid("17BF3B21-379D-4D70-A80C-062A9D5A8862"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), ComImport()]
    public interface IStudiableFactory2 : IStudiableFactory
    {
        /// <summary>
        /// Int32 in the base and int here are the same type, so the signatures match exactly and
        /// new only hides the base member.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IStudiable CreateMatrixStudiable([In()] DSStudiableType type, [In()] int XSize, [In()] int YSize, [In()] int TSize, [In()] int PSize);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IMatrixStudiable CreateProfile([In()] int XSize);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IMatrixStudiable CreateSurface([In()] int XSize, [In()] int YSize);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IParametricStudiable CreateParametricProfile([In()] int GroupOfSections, [In()] int Sections, [In()] int Points);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IStudiable LoadStudiable([MarshalAs(UnmanagedType.BStr), In()] string filename, [In()] FileFormat FileFormat = FileFormat.IDFF_ALL_FILES, [In()] MultiLayerOpeningMode openingMode = MultiLayerOpeningMode.ML_LOAD_ALL_LAYERS);
        /// <summary>
        /// These two members follow the five redeclared ones, so they occupy the slots directly
        /// after the IStudiableFactory layout.
        /// </summary>
        [DispId(101), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IHyperSpectralStudiable CreateHyperSpectralStudiable([In()] int XSize, [In()] int YSize, [In()] int WSize);
        [DispId(102), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IHyperSpectralStudiable CreateSpectrum([In()] int WSize, [In()] int TSize);
    }

    /// <summary>
    /// IStudiableFactory3 repeats all seven members of IStudiableFactory2, again in order, before
    /// adding its own two.
    /// </summary>
    [Guid("8E5D933A-4611-4551-8D1C-175BDC7F0F35"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), ComImport()]
    public interface IStudiableFactory3 : IStudiableFactory2
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IStudiable CreateMatrixStudiable([In()] DSStudiableType type, [In()] int XSize, [In()] int YSize, [In()] int TSize, [In()] int PSize);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IMatrixStudiable CreateProfile([In()] int XSize);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IMatrixStudiable CreateSurface([In()] int XSize, [In()] int YSize);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IParametricStudiable CreateParametricProfile([In()] int GroupOfSections, [In()] int Sections, [In()] int Points);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IStudiable LoadStudiable([MarshalAs(UnmanagedType.BStr), In()] string filename, [In()] FileFormat FileFormat = FileFormat.IDFF_ALL_FILES, [In()] MultiLayerOpeningMode openingMode = MultiLayerOpeningMode.ML_LOAD_ALL_LAYERS);
        [DispId(101), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IHyperSpectralStudiable CreateHyperSpectralStudiable([In()] int XSize, [In()] int YSize, [In()] int WSize);
        [DispId(102), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IHyperSpectralStudiable CreateSpectrum([In()] int WSize, [In()] int TSize);
        /// <summary>
        /// These overloads share names with DispIds 101 and 102 but add a PSize argument and return
        /// IHyperSpectralStudiable2. C# picks the overload by argument count, while late-bound
        /// callers must use DispId 201 or 202 to reach this version.
        /// </summary>
        [DispId(201), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IHyperSpectralStudiable2 CreateHyperSpectralStudiable([In()] int XSize, [In()] int YSize, [In()] int WSize, [In()] int PSize);
        [DispId(202), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IHyperSpectralStudiable2 CreateSpectrum([In()] int WSize, [In()] int TSize, [In()] int PSize);
    }

    /// <summary>
    /// IStudiableFactory4 repeats all nine members of IStudiableFactory3 in order, then adds
    /// DispIds 301 and 302. Any interface deriving from it would in turn have to repeat these
    /// eleven first.
    /// </summary>
    [Guid("5ADE42E8-675C-4589-9C84-ED4E38B41177"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), ComImport()]
    public interface IStudiableFactory4 : IStudiableFactory3
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IStudiable CreateMatrixStudiable([In()] DSStudiableType type, [In()] int XSize, [In()] int YSize, [In()] int TSize, [In()] int PSize);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IMatrixStudiable CreateProfile([In()] int XSize);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IMatrixStudiable CreateSurface([In()] int XSize, [In()] int YSize);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IParametricStudiable CreateParametricProfile([In()] int GroupOfSections, [In()] int Sections, [In()] int Points);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IStudiable LoadStudiable([MarshalAs(UnmanagedType.BStr), In()] string filename, [In()] FileFormat FileFormat = FileFormat.IDFF_ALL_FILES, [In()] MultiLayerOpeningMode openingMode = MultiLayerOpeningMode.ML_LOAD_ALL_LAYERS);
        [DispId(101), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IHyperSpectralStudiable CreateHyperSpectralStudiable([In()] int XSize, [In()] int YSize, [In()] int WSize);
        [DispId(102), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IHyperSpectralStudiable CreateSpectrum([In()] int WSize, [In()] int TSize);
        [DispId(201), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IHyperSpectralStudiable2 CreateHyperSpectralStudiable([In()] int XSize, [In()] int YSize, [In()] int WSize, [In()] int PSize);
        [DispId(202), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IHyperSpectralStudiable2 CreateSpectrum([In()] int WSize, [In()] int TSize, [In()] int PSize);
        /// <summary>
        /// CreateForceVolumeStudiable mirrors the three-extent CreateHyperSpectralStudiable
        /// signature, and CreateForceCurve mirrors the two-extent CreateSpectrum. Both return
        /// IForceVolumeStudiable.
        /// </summary>
        [DispId(301), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IForceVolumeStudiable CreateForceVolumeStudiable([In()] int XSize, [In()] int YSize, [In()] int WSize);
        [DispId(302), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IForceVolumeStudiable CreateForceCurve([In()] int WSize, [In()] int TSize);
    }
}
