/*
 * Handler signature for print events; the handler reports its outcome through bSuccess.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnPrintDocumentEventHandler([In, Out] ref bool bSuccess);
}
