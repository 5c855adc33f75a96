/*
 * Handler signature for applied templates: it receives the template name and a post-treatment COM
 * object, and reports its outcome through bSuccess.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [ComVisible(false)]
    public delegate void IMountainsEvents_OnTemplateAppliedEventHandler([In, MarshalAs(UnmanagedType.BStr)] string sTemplateName, [In, MarshalAs(UnmanagedType.Interface)] CoTemplatePostTreatment pTemplatePostTreatment, [In, Out] ref bool bSuccess);
}
