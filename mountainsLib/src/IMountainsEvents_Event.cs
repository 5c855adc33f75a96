/*
 * Declares eighteen .NET events, one for each delegate type, that a client of the COM server
 * subscribes to. Nothing calls this interface's accessors directly: the ComEventInterface
 * attribute makes the runtime send each add and remove to the provider class it names. The
 * MountainX coclass interface inherits these events, so subscriptions are made through a MountainX
 * reference. ComVisible(false) keeps the interface out of COM, and TypeLibType 16 is the hidden
 * flag.
 */
namespace mountainsLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// .NET events of the IMountainsEvents source interface; IMountainsEvents_EventProvider turns
    /// each subscription into a connection-point sink.
    /// </summary>
    [ComEventInterface(typeof(IMountainsEvents), typeof(IMountainsEvents_EventProvider)), ComVisible(false), TypeLibType((short)16)]
    public interface IMountainsEvents_Event
    {
        /// <summary>
        /// Reordering these events does not change any dispatch id; those ids belong to
        /// IMountainsEvents, which the attribute names as the source interface.
        /// </summary>
        event IMountainsEvents_OnDocumentTitleChangedEventHandler OnDocumentTitleChanged;
        event IMountainsEvents_OnDocumentModifiedEventHandler OnDocumentModified;
        event IMountainsEvents_OnStatusTextChangedEventHandler OnStatusTextChanged;
        event IMountainsEvents_OnSelectedStudiableChangedEventHandler OnSelectedStudiableChanged;
        event IMountainsEvents_OnGetFullScreenStateEventHandler OnGetFullScreenState;
        event IMountainsEvents_OnChangeFullScreenStateEventHandler OnChangeFullScreenState;
        event IMountainsEvents_OnGetRunCommandFileHiddenEventHandler OnGetRunCommandFileHidden;
        event IMountainsEvents_OnGetShowSplashScreenEventHandler OnGetShowSplashScreen;
        event IMountainsEvents_OnRunAcquisitionEventHandler OnRunAcquisition;
        event IMountainsEvents_OnHideLauncherSplashScreenEventHandler OnHideLauncherSplashScreen;
        event IMountainsEvents_OnRestartAfterSettingsRestoreEventHandler OnRestartAfterSettingsRestore;
        event IMountainsEvents_OnLanguageChangedEventHandler OnLanguageChanged;
        event IMountainsEvents_OnUnitChangedEventHandler OnUnitChanged;
        event IMountainsEvents_OnNewDocumentEventHandler OnNewDocument;
        event IMountainsEvents_OnSaveDocumentEventHandler OnSaveDocument;
        event IMountainsEvents_OnPrintDocumentEventHandler OnPrintDocument;
        event IMountainsEvents_OnTemplateAppliedEventHandler OnTemplateApplied;
        event IMountainsEvents_OnTemplateOnFolderAppliedEventHandler OnTemplateOnFolderApplied;
    }
}
