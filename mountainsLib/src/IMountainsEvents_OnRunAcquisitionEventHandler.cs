/*
 * Handler signature for acquisition runs; the handler reports its outcome through bSuccess.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnRunAcquisitionEventHandler([In, Out] ref bool bSuccess);
}
