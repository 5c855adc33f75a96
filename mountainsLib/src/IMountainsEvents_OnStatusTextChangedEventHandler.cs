/*
 * Handler signature receiving the new status text as a BSTR-marshalled string.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnStatusTextChangedEventHandler([In, MarshalAs(UnmanagedType.BStr)] string status);
}
