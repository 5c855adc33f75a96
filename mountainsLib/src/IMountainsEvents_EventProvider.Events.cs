/*
 * Implements the eighteen events of IMountainsEvents_Event on the provider explicitly. Each
 * accessor hands its delegate, unchanged, to the add_ or remove_ method whose name ends in the
 * event's name. Here the accessors hold no state, take no lock and run no checks, so the way
 * handlers are stored and connected to the COM server rests entirely on those methods. Adding an
 * event to IMountainsEvents_Event needs a line here and a matching add_ and remove_ pair, or the
 * partial class will not compile.
 */
namespace mountainsLib
{
	/// <summary>
	/// The events of IMountainsEvents_Event, each routed to its add_/remove_ method in
	/// IMountainsEvents_EventProvider.cs. They are explicit because C# reserves the names add_X and
	/// remove_X for an event X of the class itself.
	/// </summary>
	internal sealed partial class IMountainsEvents_EventProvider
	{
		/// <summary>
		/// An explicit event has no backing field, so subscribing stores nothing on this object.
		/// These members are reached only through an IMountainsEvents_Event reference, such as a
		/// MountainX, after the runtime routes the call here.
		/// </summary>
		event IMountainsEvents_OnDocumentTitleChangedEventHandler IMountainsEvents_Event.OnDocumentTitleChanged { add { add_OnDocumentTitleChanged(value); } remove { remove_OnDocumentTitleChanged(value); } }
		event IMountainsEvents_OnDocumentModifiedEventHandler IMountainsEvents_Event.OnDocumentModified { add { add_OnDocumentModified(value); } remove { remove_OnDocumentModified(value); } }
		event IMountainsEvents_OnStatusTextChangedEventHandler IMountainsEvents_Event.OnStatusTextChanged { add { add_OnStatusTextChanged(value); } remove { remove_OnStatusTextChanged(value); } }
		event IMountainsEvents_OnSelectedStudiableChangedEventHandler IMountainsEvents_Event.OnSelectedStudiableChanged { add { add_OnSelectedStudiableChanged(value); } remove { remove_OnSelectedStudiableChanged(value); } }
		event IMountainsEvents_OnGetFullScreenStateEventHandler IMountainsEvents_Event.OnGetFullScreenState { add { add_OnGetFullScreenState(value); } remove { remove_OnGetFullScreenState(value); } }
		event IMountainsEvents_OnChangeFullScreenStateEventHandler IMountainsEvents_Event.OnChangeFullScreenState { add { add_OnChangeFullScreenState(value); } remove { remove_OnChangeFullScreenState(value); } }
		event IMountainsEvents_OnGetRunCommandFileHiddenEventHandler IMountainsEvents_Event.OnGetRunCommandFileHidden { add { add_OnGetRunCommandFileHidden(value); } remove { remove_OnGetRunCommandFileHidden(value); } }
		event IMountainsEvents_OnGetShowSplashScreenEventHandler IMountainsEvents_Event.OnGetShowSplashScreen { add { add_OnGetShowSplashScreen(value); } remove { remove_OnGetShowSplashScreen(value); } }
		event IMountainsEvents_OnRunAcquisitionEventHandler IMountainsEvents_Event.OnRunAcquisition { add { add_OnRunAcquisition(value); } remove { remove_OnRunAcquisition(value); } }
		event IMountainsEvents_OnHideLauncherSplashScreenEventHandler IMountainsEvents_Event.OnHideLauncherSplashScreen { add { add_OnHideLauncherSplashScreen(value); } remove { remove_OnHideLauncherSplashScreen(value); } }
		event IMountainsEvents_OnRestartAfterSettingsRestoreEventHandler IMountainsEvents_Event.OnRestartAfterSettingsRestore { add { add_OnRestartAfterSettingsRestore(value); } remove { remove_OnRestartAfterSettingsRestore(value); } }
		event IMountainsEvents_OnLanguageChangedEventHandler IMountainsEvents_Event.OnLanguageChanged { add { add_OnLanguageChanged(value); } remove { remove_OnLanguageChanged(value); } }
		event IMountainsEvents_OnUnitChangedEventHandler IMountainsEvents_Event.OnUnitChanged { add { add_OnUnitChanged(value); } remove { remove_OnUnitChanged(value); } }
		/// <summary>
		/// As on every line here, a null handler is passed on to add_OnNewDocument or
		/// remove_OnNewDocument just as a real one would be.
		/// </summary>
		event IMountainsEvents_OnNewDocumentEventHandler IMountainsEvents_Event.OnNewDocument { add { add_OnNewDocument(value); } remove { remove_OnNewDocument(value); } }
		event IMountainsEvents_OnSaveDocumentEventHandler IMountainsEvents_Event.OnSaveDocument { add { add_OnSaveDocument(value); } remove { remove_OnSaveDocument(value); } }
		event IMountainsEvents_OnPrintDocumentEventHandler IMountainsEvents_Event.OnPrintDocument { add { add_OnPrintDocument(value); } remove { remove_OnPrintDocument(value); } }
		event IMountainsEvents_OnTemplateAppliedEventHandler IMountainsEvents_Event.OnTemplateApplied { add { add_OnTemplateApplied(value); } remove { remove_OnTemplateApplied(value); } }
		event IMountainsEvents_OnTemplateOnFolderAppliedEventHandler IMountainsEvents_Event.OnTemplateOnFolderApplied { add { add_OnTemplateOnFolderApplied(value); } remove { remove_OnTemplateOnFolderApplied(value); } }
	}
}
