/*
 * Handler signature for the hidden run-command-file query; both ref values return to the caller.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnGetRunCommandFileHiddenEventHandler([In, Out] ref bool bRunCommandFileHidden, [In, Out] ref bool bSuccess);
}
