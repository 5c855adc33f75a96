/*
 * Handler signature for unit changes; the handler reports its outcome through bSuccess.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnUnitChangedEventHandler([In, Out] ref bool bSuccess);
}
