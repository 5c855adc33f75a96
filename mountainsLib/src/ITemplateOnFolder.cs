/*
 * Declares a COM interface that reads and writes a CoTemplateStudiableFolderInfo for a studiable
 * chosen by integer id. The getter fills an out parameter and the setter passes the object in,
 * both as COM interface pointers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComImport]
    [Guid("B0611589-1A4B-462C-B893-7572C9C527F9")]
    [TypeLibType((short)0x1040)]
    public interface ITemplateOnFolder
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void GetTemplateStudiableFolderInfo([In] int nStudiableID, [MarshalAs(UnmanagedType.Interface)] out CoTemplateStudiableFolderInfo pTemplateStudiableFolderInfo);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void PutTemplateStudiableFolderInfo([In] int nStudiableID, [MarshalAs(UnmanagedType.Interface), In] CoTemplateStudiableFolderInfo pTemplateStudiableFolderInfo);
    }
}
