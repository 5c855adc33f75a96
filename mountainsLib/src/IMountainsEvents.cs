/*
 * Declares a dispatch-only COM event source: a host calls these methods on a subscribed sink to
 * report document, status, selection, language and unit changes, and to ask the sink to act or
 * answer. Because the interface is InterfaceIsIDispatch, each call arrives through IDispatch and
 * is matched by its DispId, so the DispId values, not the declaration order, must agree with the
 * host's type library. Most methods carry a ref bool bSuccess that the sink writes to tell the
 * host whether it handled the request.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace mountainsLib
{

    // Source interface to handle events.
    [ComImport]
    [Guid("55C4F381-60A8-4539-A43C-793596221AE2")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface IMountainsEvents
    {
        [DispId(1)]
        void OnDocumentTitleChanged([In, MarshalAs(UnmanagedType.BStr)] string title);
        [DispId(2)]
        void OnDocumentModified([In] bool modified);
        [DispId(3)]
        void OnStatusTextChanged([In, MarshalAs(UnmanagedType.BStr)] String status);
        [DispId(4)]
        void OnSelectedStudiableChanged([In] int BankIndex);
        /// <summary>
        /// Query events pass two in/out values: the sink writes the requested state into the first
        /// and reports in bSuccess whether that state was supplied.
        /// </summary>
        [DispId(5)]
        void OnGetFullScreenState([In, Out] ref bool bFullScreen, [In, Out] ref bool bSuccess);
        [DispId(6)]
        void OnChangeFullScreenState([In] bool bFullScreen, [In, Out] ref bool bSuccess);
        [DispId(7)]
        void OnGetRunCommandFileHidden([In, Out] ref bool bRunCommandFileHidden, [In, Out] ref bool bSuccess);
        [DispId(8)]
        void OnGetShowSplashScreen([In, Out] ref bool bShowSplashScreen, [In, Out] ref bool bSuccess);
        [DispId(9)]
        void OnRunAcquisition([In, Out] ref bool bSuccess);
        [DispId(10)]
        void OnHideLauncherSplashScreen([In, Out] ref bool bSuccess);
        [DispId(11)]
        void OnRestartAfterSettingsRestore([In, Out] ref bool bSuccess);
        [DispId(12)]
        void OnLanguageChanged([In] Language nLanguage);
        [DispId(13)]
        void OnUnitChanged([In, Out] ref bool bSuccess);
        [DispId(14)]
        void OnNewDocument([In, Out] ref bool bSuccess);
        [DispId(15)]
        void OnSaveDocument([In, MarshalAs(UnmanagedType.BStr)] String sSavedDocumentName, [In, Out] ref bool bSuccess);
        [DispId(16)]
        void OnPrintDocument([In, Out] ref bool bSuccess);
        [DispId(17)]
        void OnTemplateApplied([In, MarshalAs(UnmanagedType.BStr)] string sTemplateName, [In, MarshalAs(UnmanagedType.Interface)] CoTemplatePostTreatment pTemplatePostTreatment, [In, Out] ref bool bSuccess);
        [DispId(18)]
        void OnTemplateOnFolderApplied([In, MarshalAs(UnmanagedType.Interface)] CoTemplateOnFolder pTemplateOnfolderInfo, [In, MarshalAs(UnmanagedType.Interface)] CoTemplatePostTreatment postTreatment, [In, Out] ref bool bSuccess);
    }
}
