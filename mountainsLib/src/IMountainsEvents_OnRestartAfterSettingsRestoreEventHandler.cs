/*
 * Handler signature for restart after settings restore; the outcome goes back through bSuccess.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnRestartAfterSettingsRestoreEventHandler([In, Out] ref bool bSuccess);
}
