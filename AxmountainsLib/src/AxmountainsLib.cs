using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace AxmountainsLib
{
	public class IMountainsEvents_OnDocumentTitleChangedEvent
	{
		 public  string title;
		 public IMountainsEvents_OnDocumentTitleChangedEvent(string title)
		 {
			this.title = title;
		 }
	}


	public class IMountainsEvents_OnDocumentModifiedEvent
	{
		 public  bool modified;
		 public IMountainsEvents_OnDocumentModifiedEvent(bool modified)
		 {
			this.modified = modified;
		 }
	}


	public class IMountainsEvents_OnStatusTextChangedEvent
	{
		 public  string status;
		 public IMountainsEvents_OnStatusTextChangedEvent(string status)
		 {
			this.status = status;
		 }
	}


	public class IMountainsEvents_OnSelectedStudiableChangedEvent
	{
		 public  int bankIndex;
		 public IMountainsEvents_OnSelectedStudiableChangedEvent(int bankIndex)
		 {
			this.bankIndex = bankIndex;
		 }
	}


	/// <summary>
	/// These event types are classes with public fields, not structs. Every handler in the chain
	/// therefore shares one instance and sees writes made by earlier handlers, and the sink reads
	/// the final values back from that same object. A struct would be copied and the writes would
	/// be lost.
	/// </summary>
	public class IMountainsEvents_OnGetFullScreenStateEvent
	{
		 public  bool bFullScreen;
		 /// <summary>
		 /// Carries the value the caller passed in and is sent back to the caller after the raise.
		 /// A handler sets it to report whether it answered the request.
		 /// </summary>
		 public  bool bSuccess;
		 public IMountainsEvents_OnGetFullScreenStateEvent(bool bFullScreen, bool bSuccess)
		 {
			this.bFullScreen = bFullScreen;
			 this.bSuccess = bSuccess;
		 }
	}


	/// <summary>
	/// Unlike the Get events, bFullScreen here is input only. The sink passes it by value and never
	/// copies it back.
	/// </summary>
	public class IMountainsEvents_OnChangeFullScreenStateEvent
	{
		 public  bool bFullScreen;
		 public  bool bSuccess;
		 public IMountainsEvents_OnChangeFullScreenStateEvent(bool bFullScreen, bool bSuccess)
		 {
			this.bFullScreen = bFullScreen;
			 this.bSuccess = bSuccess;
		 }
	}


	/// <summary>
	/// Same read-back pattern as the full screen query: both fields start with the caller's values
	/// and go back after the handlers run.
	/// </summary>
	public class IMountainsEvents_OnGetRunCommandFileHiddenEvent
	{
		 public  bool bRunCommandFileHidden;
		 public  bool bSuccess;
		 public IMountainsEvents_OnGetRunCommandFileHiddenEvent(bool bRunCommandFileHidden, bool bSuccess)
		 {
			this.bRunCommandFileHidden = bRunCommandFileHidden;
			 this.bSuccess = bSuccess;
		 }
	}


	public class IMountainsEvents_OnGetShowSplashScreenEvent
	{
		 public  bool bShowSplashScreen;
		 public  bool bSuccess;
		 public IMountainsEvents_OnGetShowSplashScreenEvent(bool bShowSplashScreen, bool bSuccess)
		 {
			this.bShowSplashScreen = bShowSplashScreen;
			 this.bSuccess = bSuccess;
		 }
	}


	/// <summary>
	/// Only bSuccess travels back to the caller. The same holds for the other single-flag event
	/// types below.
	/// </summary>
	public class IMountainsEvents_OnRunAcquisitionEvent
	{
		 public  bool bSuccess;
		 public IMountainsEvents_OnRunAcquisitionEvent(bool bSuccess)
		 {
			this.bSuccess = bSuccess;
		 }
	}


	public class IMountainsEvents_OnHideLauncherSplashScreenEvent
	{
		 public  bool bSuccess;
		 public IMountainsEvents_OnHideLauncherSplashScreenEvent(bool bSuccess)
		 {
			this.bSuccess = bSuccess;
		 }
	}


	public class IMountainsEvents_OnRestartAfterSettingsRestoreEvent
	{
		 public  bool bSuccess;
		 public IMountainsEvents_OnRestartAfterSettingsRestoreEvent(bool bSuccess)
		 {
			this.bSuccess = bSuccess;
		 }
	}


	public class IMountainsEvents_OnLanguageChangedEvent
	{
		 public  mountainsLib.Language nLanguage;
		 public IMountainsEvents_OnLanguageChangedEvent(mountainsLib.Language nLanguage)
		 {
			this.nLanguage = nLanguage;
		 }
	}


	public class IMountainsEvents_OnUnitChangedEvent
	{
		 public  bool bSuccess;
		 public IMountainsEvents_OnUnitChangedEvent(bool bSuccess)
		 {
			this.bSuccess = bSuccess;
		 }
	}


	public class IMountainsEvents_OnNewDocumentEvent
	{
		 public  bool bSuccess;
		 public IMountainsEvents_OnNewDocumentEvent(bool bSuccess)
		 {
			this.bSuccess = bSuccess;
		 }
	}


	/// <summary>
	/// sSavedDocumentName is input only. Only bSuccess is returned to the caller.
	/// </summary>
	public class IMountainsEvents_OnSaveDocumentEvent
	{
		 public  string sSavedDocumentName;
		 public  bool bSuccess;
		 public IMountainsEvents_OnSaveDocumentEvent(string sSavedDocumentName, bool bSuccess)
		 {
			this.sSavedDocumentName = sSavedDocumentName;
			 this.bSuccess = bSuccess;
		 }
	}


	public class IMountainsEvents_OnPrintDocumentEvent
	{
		 public  bool bSuccess;
		 public IMountainsEvents_OnPrintDocumentEvent(bool bSuccess)
		 {
			this.bSuccess = bSuccess;
		 }
	}


	/// <summary>
	/// pTemplatePostTreatment is passed by reference as the object it is, not copied. Handlers act
	/// on the caller's object, but only bSuccess is written back through the ref parameter.
	/// </summary>
	public class IMountainsEvents_OnTemplateAppliedEvent
	{
		 public  string sTemplateName;
		 public  mountainsLib.CoTemplatePostTreatment pTemplatePostTreatment;
		 public  bool bSuccess;
		 public IMountainsEvents_OnTemplateAppliedEvent(string sTemplateName, mountainsLib.CoTemplatePostTreatment pTemplatePostTreatment, bool bSuccess)
		 {
			this.sTemplateName = sTemplateName;
			 this.pTemplatePostTreatment = pTemplatePostTreatment;
			 this.bSuccess = bSuccess;
		 }
	}


	/// <summary>
	/// Both COM objects are stored as given, with no null check. Only bSuccess is written back
	/// after the raise.
	/// </summary>
	public class IMountainsEvents_OnTemplateOnFolderAppliedEvent
	{
		 public  mountainsLib.CoTemplateOnFolder pTemplateOnfolderInfo;
		 public  mountainsLib.CoTemplatePostTreatment postTreatment;
		 public  bool bSuccess;
		 public IMountainsEvents_OnTemplateOnFolderAppliedEvent(mountainsLib.CoTemplateOnFolder pTemplateOnfolderInfo, mountainsLib.CoTemplatePostTreatment postTreatment, bool bSuccess)
		 {
			this.pTemplateOnfolderInfo = pTemplateOnfolderInfo;
			 this.postTreatment = postTreatment;
			 this.bSuccess = bSuccess;
		 }
	}


/// <summary>
/// Each delegate takes the parent control as sender and the matching event object as e. Handlers
/// reply by assigning fields on e.
/// </summary>
public delegate void IMountainsEvents_OnDocumentTitleChangedEventHandler(object sender, IMountainsEvents_OnDocumentTitleChangedEvent e);
public delegate void IMountainsEvents_OnDocumentModifiedEventHandler(object sender, IMountainsEvents_OnDocumentModifiedEvent e);
public delegate void IMountainsEvents_OnStatusTextChangedEventHandler(object sender, IMountainsEvents_OnStatusTextChangedEvent e);
public delegate void IMountainsEvents_OnSelectedStudiableChangedEventHandler(object sender, IMountainsEvents_OnSelectedStudiableChangedEvent e);
public delegate void IMountainsEvents_OnGetFullScreenStateEventHandler(object sender, IMountainsEvents_OnGetFullScreenStateEvent e);
public delegate void IMountainsEvents_OnChangeFullScreenStateEventHandler(object sender, IMountainsEvents_OnChangeFullScreenStateEvent e);
public delegate void IMountainsEvents_OnGetRunCommandFileHiddenEventHandler(object sender, IMountainsEvents_OnGetRunCommandFileHiddenEvent e);
public delegate void IMountainsEvents_OnGetShowSplashScreenEventHandler(object sender, IMountainsEvents_OnGetShowSplashScreenEvent e);
public delegate void IMountainsEvents_OnRunAcquisitionEventHandler(object sender, IMountainsEvents_OnRunAcquisitionEvent e);
public delegate void IMountainsEvents_OnHideLauncherSplashScreenEventHandler(object sender, IMountainsEvents_OnHideLauncherSplashScreenEvent e);
public delegate void IMountainsEvents_OnRestartAfterSettingsRestoreEventHandler(object sender, IMountainsEvents_OnRestartAfterSettingsRestoreEvent e);
public delegate void IMountainsEvents_OnLanguageChangedEventHandler(object sender, IMountainsEvents_OnLanguageChangedEvent e);
public delegate void IMountainsEvents_OnUnitChangedEventHandler(object sender, IMountainsEvents_OnUnitChangedEvent e);
public delegate void IMountainsEvents_OnNewDocumentEventHandler(object sender, IMountainsEvents_OnNewDocumentEvent e);
public delegate void IMountainsEvents_OnSaveDocumentEventHandler(object sender, IMountainsEvents_OnSaveDocumentEvent e);
public delegate void IMountainsEvents_OnPrintDocumentEventHandler(object sender, IMountainsEvents_OnPrintDocumentEvent e);
public delegate void IMountainsEvents_OnTemplateAppliedEventHandler(object sender, IMountainsEvents_OnTemplateAppliedEvent e);
public delegate void IMountainsEvents_OnTemplateOnFolderAppliedEventHandler(object sender, IMountainsEvents_OnTemplateOnFolderAppliedEvent e);

	/// <summary>
	/// ClassInterfaceType.None keeps COM from generating a class interface, so COM clients see this
	/// type only through the IMountainsEvents interface it implements. Each method below is one
	/// sink callback that wraps its arguments in an event object and hands it to the parent
	/// control.
	/// </summary>
	[
		ClassInterface(ClassInterfaceType.None)
	]
	public class AxMountainXEventMulticaster : mountainsLib.IMountainsEvents
	{
		 /// <summary>
		 /// Set once in the constructor and never null-checked. A null parent makes the first
		 /// callback throw NullReferenceException instead of being ignored.
		 /// </summary>
		 AxMountainX parent;

		 public AxMountainXEventMulticaster(AxMountainX parent)
		 {
			this.parent = parent;
		 }

		/// <summary>This method fires the On-document title changed
		/// event handler, and instantiates an instance of the OnDocumentTitleChanged
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnDocumentTitleChanged(string title)
		{
			IMountainsEvents_OnDocumentTitleChangedEvent e = new IMountainsEvents_OnDocumentTitleChangedEvent(title);
			// The parent control, not this multicaster, is passed as sender, so host handlers see
			// the control they subscribed to.
			parent.RaiseOnOnDocumentTitleChanged(parent, e);

		}

		/// <summary>This method fires the On-document modified
		/// event handler, and instantiates an instance of the OnDocumentModified
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnDocumentModified(bool modified)
		{
			IMountainsEvents_OnDocumentModifiedEvent e = new IMountainsEvents_OnDocumentModifiedEvent(modified);
			parent.RaiseOnOnDocumentModified(parent, e);

		}

		/// <summary>This method fires the On-status text changed
		/// event handler, and instantiates an instance of the OnStatusTextChanged
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnStatusTextChanged(string status)
		{
			IMountainsEvents_OnStatusTextChangedEvent e = new IMountainsEvents_OnStatusTextChangedEvent(status);
			parent.RaiseOnOnStatusTextChanged(parent, e);

		}

		/// <summary>This method fires the On-selected studiable changed
		/// event handler, and instantiates an instance of the OnSelectedStudiableChanged
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnSelectedStudiableChanged(int bankIndex)
		{
			IMountainsEvents_OnSelectedStudiableChangedEvent e = new IMountainsEvents_OnSelectedStudiableChangedEvent(bankIndex);
			parent.RaiseOnOnSelectedStudiableChanged(parent, e);

		}

		/// <summary>This method fires the On-get full screen state
		/// event handler, and instantiates an instance of the OnGetFullScreenState
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnGetFullScreenState(ref bool bFullScreen, ref bool bSuccess)
		{
			IMountainsEvents_OnGetFullScreenStateEvent e = new IMountainsEvents_OnGetFullScreenStateEvent(bFullScreen, bSuccess);
			// The handlers write their answer into e, so both values are copied back only after
			// the raise returns. A value no handler changes goes back to the caller exactly as it
			// came in, so the caller's starting values act as the default reply.
			parent.RaiseOnOnGetFullScreenState(parent, e);
			bFullScreen = e.bFullScreen;
			bSuccess = e.bSuccess;
		}

		/// <summary>This method fires the On-change full screen state
		/// event handler, and instantiates an instance of the OnChangeFullScreenState
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnChangeFullScreenState(bool bFullScreen, ref bool bSuccess)
		{
			IMountainsEvents_OnChangeFullScreenStateEvent e = new IMountainsEvents_OnChangeFullScreenStateEvent(bFullScreen, bSuccess);
			// Only bSuccess is copied back. bFullScreen is passed by value, so a handler that
			// changes e.bFullScreen has no effect on the caller.
			parent.RaiseOnOnChangeFullScreenState(parent, e);
			bSuccess = e.bSuccess;
		}

		/// <summary>This method fires the On-get run command file hidden
		/// event handler, and instantiates an instance of the OnGetRunCommandFileHidden
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnGetRunCommandFileHidden(ref bool bRunCommandFileHidden, ref bool bSuccess)
		{
			// Same copy-in, raise, copy-back order as OnGetFullScreenState. Reading the fields
			// before the raise would return the caller's own values unchanged.
			IMountainsEvents_OnGetRunCommandFileHiddenEvent e = new IMountainsEvents_OnGetRunCommandFileHiddenEvent(bRunCommandFileHidden, bSuccess);
			parent.RaiseOnOnGetRunCommandFileHidden(parent, e);
			bRunCommandFileHidden = e.bRunCommandFileHidden;
			bSuccess = e.bSuccess;
		}

		/// <summary>This method fires the On-get show splash screen
		/// event handler, and instantiates an instance of the OnGetShowSplashScreen
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnGetShowSplashScreen(ref bool bShowSplashScreen, ref bool bSuccess)
		{
			IMountainsEvents_OnGetShowSplashScreenEvent e = new IMountainsEvents_OnGetShowSplashScreenEvent(bShowSplashScreen, bSuccess);
			parent.RaiseOnOnGetShowSplashScreen(parent, e);
			bShowSplashScreen = e.bShowSplashScreen;
			bSuccess = e.bSuccess;
		}

		/// <summary>This method fires the On-run acquisition
		/// event handler, and instantiates an instance of the OnRunAcquisition
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnRunAcquisition(ref bool bSuccess)
		{
			// The outcome the caller sees is whatever bSuccess holds after all handlers have run.
			// The last handler to write it decides the result.
			IMountainsEvents_OnRunAcquisitionEvent e = new IMountainsEvents_OnRunAcquisitionEvent(bSuccess);
			parent.RaiseOnOnRunAcquisition(parent, e);
			bSuccess = e.bSuccess;
		}

		/// <summary>This method fires the On-hide launcher splash screen
		/// event handler, and instantiates an instance of the OnHideLauncherSplashScreen
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnHideLauncherSplashScreen(ref bool bSuccess)
		{
			IMountainsEvents_OnHideLauncherSplashScreenEvent e = new IMountainsEvents_OnHideLauncherSplashScreenEvent(bSuccess);
			parent.RaiseOnOnHideLauncherSplashScreen(parent, e);
			bSuccess = e.bSuccess;
		}

		/// <summary>This method fires the On-restart after settings restore
		/// event handler, and instantiates an instance of the OnRestartAfterSettingsRestore
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnRestartAfterSettingsRestore(ref bool bSuccess)
		{
			IMountainsEvents_OnRestartAfterSettingsRestoreEvent e = new IMountainsEvents_OnRestartAfterSettingsRestoreEvent(bSuccess);
			parent.RaiseOnOnRestartAfterSettingsRestore(parent, e);
			bSuccess = e.bSuccess;
		}

		/// <summary>This method fires the On-language changed
		/// event handler, and instantiates an instance of the OnLanguageChanged
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnLanguageChanged(mountainsLib.Language nLanguage)
		{
			IMountainsEvents_OnLanguageChangedEvent e = new IMountainsEvents_OnLanguageChangedEvent(nLanguage);
			parent.RaiseOnOnLanguageChanged(parent, e);

		}

		/// <summary>This method fires the On-unit changed
		/// event handler, and instantiates an instance of the OnUnitChanged
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnUnitChanged(ref bool bSuccess)
		{
			// Same single-flag round trip as OnRunAcquisition: bSuccess starts with the caller's
			// value and is copied back after the raise.
			IMountainsEvents_OnUnitChangedEvent e = new IMountainsEvents_OnUnitChangedEvent(bSuccess);
			parent.RaiseOnOnUnitChanged(parent, e);
			bSuccess = e.bSuccess;
		}

		/// <summary>This method fires the On-new document
		/// event handler, and instantiates an instance of the OnNewDocument
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnNewDocument(ref bool bSuccess)
		{
			IMountainsEvents_OnNewDocumentEvent e = new IMountainsEvents_OnNewDocumentEvent(bSuccess);
			parent.RaiseOnOnNewDocument(parent, e);
			bSuccess = e.bSuccess;
		}

		/// <summary>This method fires the On-save document
		/// event handler, and instantiates an instance of the OnSaveDocument
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnSaveDocument(string sSavedDocumentName, ref bool bSuccess)
		{
			IMountainsEvents_OnSaveDocumentEvent e = new IMountainsEvents_OnSaveDocumentEvent(sSavedDocumentName, bSuccess);
			// The document name goes one way only. Changes a handler makes to e.sSavedDocumentName
			// are not returned, and only bSuccess is written back.
			parent.RaiseOnOnSaveDocument(parent, e);
			bSuccess = e.bSuccess;
		}

		/// <summary>This method fires the On-print document
		/// event handler, and instantiates an instance of the OnPrintDocument
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnPrintDocument(ref bool bSuccess)
		{
			IMountainsEvents_OnPrintDocumentEvent e = new IMountainsEvents_OnPrintDocumentEvent(bSuccess);
			parent.RaiseOnOnPrintDocument(parent, e);
			bSuccess = e.bSuccess;
		}

		/// <summary>This method fires the On-template applied
		/// event handler, and instantiates an instance of the OnTemplateApplied
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnTemplateApplied(string sTemplateName, mountainsLib.CoTemplatePostTreatment pTemplatePostTreatment, ref bool bSuccess)
		{
			// Only bSuccess is copied back. The template name and post-treatment object go to
			// handlers and are not returned.
			IMountainsEvents_OnTemplateAppliedEvent e = new IMountainsEvents_OnTemplateAppliedEvent(sTemplateName, pTemplatePostTreatment, bSuccess);
			parent.RaiseOnOnTemplateApplied(parent, e);
			bSuccess = e.bSuccess;
		}

		/// <summary>This method fires the On-template on folder applied
		/// event handler, and instantiates an instance of the OnTemplateOnFolderApplied
		/// event class,
		/// and passes this class as a parameter.</summary>
		public virtual void OnTemplateOnFolderApplied(mountainsLib.CoTemplateOnFolder pTemplateOnfolderInfo, mountainsLib.CoTemplatePostTreatment postTreatment, ref bool bSuccess)
		{
			// Same as OnTemplateApplied: the two COM objects go to handlers as references, and
			// only the success flag comes back.
			IMountainsEvents_OnTemplateOnFolderAppliedEvent e = new IMountainsEvents_OnTemplateOnFolderAppliedEvent(pTemplateOnfolderInfo, postTreatment, bSuccess);
			parent.RaiseOnOnTemplateOnFolderApplied(parent, e);
			bSuccess = e.bSuccess;
		}
	}
}
