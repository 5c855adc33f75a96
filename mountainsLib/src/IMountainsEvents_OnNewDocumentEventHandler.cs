/*
 * Handler signature for new-document events; the handler reports its outcome through bSuccess.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnNewDocumentEventHandler([In, Out] ref bool bSuccess);
}
