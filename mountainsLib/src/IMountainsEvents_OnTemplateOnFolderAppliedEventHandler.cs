/*
 * Handler signature for folder templates: it receives the folder info and post-treatment COM
 * objects, and reports its outcome through bSuccess.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnTemplateOnFolderAppliedEventHandler([In, MarshalAs(UnmanagedType.Interface)] CoTemplateOnFolder pTemplateOnfolderInfo, [In, MarshalAs(UnmanagedType.Interface)] CoTemplatePostTreatment postTreatment, [In, Out] ref bool bSuccess);
}
