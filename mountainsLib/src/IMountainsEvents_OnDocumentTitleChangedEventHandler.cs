/*
 * Handler signature receiving the new document title as a BSTR-marshalled string.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnDocumentTitleChangedEventHandler([In, MarshalAs(UnmanagedType.BStr)] string title);
}
