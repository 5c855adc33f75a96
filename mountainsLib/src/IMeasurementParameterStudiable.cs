/*
 * Declares a COM dual interface for a collection of IMeasurementParameter entries. Callers read
 * count, fetch an entry by integer index through the Parameter indexer, and append entries with
 * Add.
 */
namespace mountainsLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [Guid("2194E7FC-71F6-43A6-8F65-27048B573FC6"), ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual)]
    public interface IMeasurementParameterStudiable
    {
        [DispId(1)]
        int count
        {
            [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// IndexerName exposes this indexer to COM as Parameter, while C# callers write obj[index].
        /// The interface declares no setter, so entries cannot be replaced through it.
        /// </summary>
        [DispId(2), IndexerName("Parameter")]
        IMeasurementParameter this[[In] int index] { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(2)] get; }
        /// <summary>
        /// The three arguments match the Name, Value and TitleGroup properties of
        /// IMeasurementParameter. The result comes back as an interface pointer.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMeasurementParameter Add([In, MarshalAs(UnmanagedType.BStr)] string Name, [In, MarshalAs(UnmanagedType.BStr)] string Value, [In] bool isTitleGroup);
    }
}
