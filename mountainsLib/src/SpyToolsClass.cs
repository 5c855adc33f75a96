/*
 * A COM-imported creatable coclass (TypeLibType 2 is FCanCreate) whose single member sends a
 * string to the object as a BSTR. Constructing it activates the object registered under its GUID.
 */
namespace mountainsLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ClassInterface(ClassInterfaceType.None), TypeLibType((short) 2), Guid("554E37C6-BF80-4C17-8859-8F92DDE02094"), ComImport]
    public class SpyToolsClass : SpyTools, ISpyTools
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void WriteText([In, MarshalAs(UnmanagedType.BStr)] string sText);
    }
}
