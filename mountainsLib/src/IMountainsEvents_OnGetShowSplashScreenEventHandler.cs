/*
 * Handler signature for the splash-screen query; the handler writes both ref values back.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnGetShowSplashScreenEventHandler([In, Out] ref bool bShowSplashScreen, [In, Out] ref bool bSuccess);
}
