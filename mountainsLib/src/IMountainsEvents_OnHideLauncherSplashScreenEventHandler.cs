/*
 * Handler signature for hiding the launcher splash screen; bSuccess reports the outcome.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnHideLauncherSplashScreenEventHandler([In, Out] ref bool bSuccess);
}
