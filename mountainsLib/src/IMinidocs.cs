/*
 * Declares a COM dual interface with one method that lists minidoc names for a given
 * DSStudiableType.
 */
namespace mountainsLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [ComImport, TypeLibType(TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDual), Guid("E23D7207-0F8B-4961-9F88-154C948CAB86")]
    public interface IMinidocs
    {
        /// <summary>
        /// By default COM interop marshals an array parameter as a SAFEARRAY, here of BSTR
        /// elements. The runtime allocates the string[] that the out parameter receives.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetMinidocs([In] DSStudiableType nStudiableType, out string[] pMinidocNamesArray);
    }
}
