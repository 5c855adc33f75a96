/*
 * Handler signature for full-screen queries; both ref arguments are written back to the caller.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnGetFullScreenStateEventHandler([In, Out] ref bool bFullScreen, [In, Out] ref bool bSuccess);
}
