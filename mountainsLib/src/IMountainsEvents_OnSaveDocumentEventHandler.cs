/*
 * Handler signature for save events: it takes the saved document name and reports its outcome via
 * bSuccess.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnSaveDocumentEventHandler([In, MarshalAs(UnmanagedType.BStr)] string sSavedDocumentName, [In, Out] ref bool bSuccess);
}
