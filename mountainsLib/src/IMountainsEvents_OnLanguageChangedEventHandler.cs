/*
 * Handler signature receiving the newly selected Language value; it returns nothing to the caller.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnLanguageChangedEventHandler([In] Language nLanguage);
}
