/*
 * Takes calls made through the IMountainsEvents interface and passes each one to a matching
 * delegate kept in a public field of the same object. Each interface method reads its own delegate
 * field. When that field is null the call does nothing, and any ref arguments keep the values the
 * caller passed in. Code that creates the helper fills only the delegate fields it needs, and
 * events whose fields stay null are dropped. The m_dwCookie field is stored alongside the
 * delegates, but no method here reads it.
 */
using System.Runtime.InteropServices;

namespace mountainsLib
{
	/// <summary>
	/// ClassInterfaceType.None stops COM interop from generating a class interface, so COM clients
	/// reach the object only through the interfaces it implements. FHidden marks the type as hidden
	/// in the type library.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class IMountainsEvents_SinkHelper : IMountainsEvents
	{
		/// <summary>
		/// Integer cookie kept with the sink. It starts at zero, and nothing in this class reads or
		/// changes it afterwards.
		/// </summary>
		public int m_dwCookie;

		/// <summary>
		/// There is one delegate field per interface method. Each field may be null, and because
		/// the fields are public, any code that can reach the sink may assign or replace them at
		/// any time.
		/// </summary>
		public IMountainsEvents_OnDocumentTitleChangedEventHandler m_OnDocumentTitleChangedDelegate;

		public IMountainsEvents_OnDocumentModifiedEventHandler m_OnDocumentModifiedDelegate;

		public IMountainsEvents_OnStatusTextChangedEventHandler m_OnStatusTextChangedDelegate;

		public IMountainsEvents_OnSelectedStudiableChangedEventHandler m_OnSelectedStudiableChangedDelegate;

		public IMountainsEvents_OnGetFullScreenStateEventHandler m_OnGetFullScreenStateDelegate;

		public IMountainsEvents_OnChangeFullScreenStateEventHandler m_OnChangeFullScreenStateDelegate;

		public IMountainsEvents_OnGetRunCommandFileHiddenEventHandler m_OnGetRunCommandFileHiddenDelegate;

		public IMountainsEvents_OnGetShowSplashScreenEventHandler m_OnGetShowSplashScreenDelegate;

		public IMountainsEvents_OnRunAcquisitionEventHandler m_OnRunAcquisitionDelegate;

		public IMountainsEvents_OnHideLauncherSplashScreenEventHandler m_OnHideLauncherSplashScreenDelegate;

		public IMountainsEvents_OnRestartAfterSettingsRestoreEventHandler m_OnRestartAfterSettingsRestoreDelegate;

		public IMountainsEvents_OnLanguageChangedEventHandler m_OnLanguageChangedDelegate;

		public IMountainsEvents_OnUnitChangedEventHandler m_OnUnitChangedDelegate;

		public IMountainsEvents_OnNewDocumentEventHandler m_OnNewDocumentDelegate;

		public IMountainsEvents_OnSaveDocumentEventHandler m_OnSaveDocumentDelegate;

		public IMountainsEvents_OnPrintDocumentEventHandler m_OnPrintDocumentDelegate;

		public IMountainsEvents_OnTemplateAppliedEventHandler m_OnTemplateAppliedDelegate;

		public IMountainsEvents_OnTemplateOnFolderAppliedEventHandler m_OnTemplateOnFolderAppliedDelegate;

		/// <summary>
		/// The constructor is internal, so only code in the same assembly can create a sink. Every
		/// delegate starts null, so a new sink ignores all events until a field is set.
		/// </summary>
		internal IMountainsEvents_SinkHelper()
		{
			this.m_dwCookie = 0;
			this.m_OnDocumentTitleChangedDelegate = null;
			this.m_OnDocumentModifiedDelegate = null;
			this.m_OnStatusTextChangedDelegate = null;
			this.m_OnSelectedStudiableChangedDelegate = null;
			this.m_OnGetFullScreenStateDelegate = null;
			this.m_OnChangeFullScreenStateDelegate = null;
			this.m_OnGetRunCommandFileHiddenDelegate = null;
			this.m_OnGetShowSplashScreenDelegate = null;
			this.m_OnRunAcquisitionDelegate = null;
			this.m_OnHideLauncherSplashScreenDelegate = null;
			this.m_OnRestartAfterSettingsRestoreDelegate = null;
			this.m_OnLanguageChangedDelegate = null;
			this.m_OnUnitChangedDelegate = null;
			this.m_OnNewDocumentDelegate = null;
			this.m_OnSaveDocumentDelegate = null;
			this.m_OnPrintDocumentDelegate = null;
			this.m_OnTemplateAppliedDelegate = null;
			this.m_OnTemplateOnFolderAppliedDelegate = null;
		}

		public void OnDocumentTitleChanged(string a)
		{
			// The field is copied to a local before the null check. If another thread sets the
			// field to null between the check and the call, the local still holds the old
			// delegate, so no NullReferenceException is thrown. Every method below uses the same
			// pattern.
			IMountainsEvents_OnDocumentTitleChangedEventHandler handler = this.m_OnDocumentTitleChangedDelegate;
			if (handler != null)
			{
				handler(a);
			}
		}

		public void OnDocumentModified(bool a)
		{
			IMountainsEvents_OnDocumentModifiedEventHandler handler = this.m_OnDocumentModifiedDelegate;
			if (handler != null)
			{
				handler(a);
			}
		}

		public void OnStatusTextChanged(string a)
		{
			IMountainsEvents_OnStatusTextChangedEventHandler handler = this.m_OnStatusTextChangedDelegate;
			if (handler != null)
			{
				handler(a);
			}
		}

		public void OnSelectedStudiableChanged(int a)
		{
			IMountainsEvents_OnSelectedStudiableChangedEventHandler handler = this.m_OnSelectedStudiableChangedDelegate;
			if (handler != null)
			{
				handler(a);
			}
		}

		/// <summary>
		/// Both values are passed by reference, so whatever the handler writes ends up in the
		/// caller's variables. With no handler, they come back unchanged.
		/// </summary>
		public void OnGetFullScreenState(ref bool a, ref bool b)
		{
			IMountainsEvents_OnGetFullScreenStateEventHandler handler = this.m_OnGetFullScreenStateDelegate;
			if (handler != null)
			{
				handler(ref a, ref b);
			}
		}

		/// <summary>
		/// The first argument is passed by value, so the handler can only read it. Only b can be
		/// changed and handed back.
		/// </summary>
		public void OnChangeFullScreenState(bool a, ref bool b)
		{
			IMountainsEvents_OnChangeFullScreenStateEventHandler handler = this.m_OnChangeFullScreenStateDelegate;
			if (handler != null)
			{
				handler(a, ref b);
			}
		}

		public void OnGetRunCommandFileHidden(ref bool a, ref bool b)
		{
			IMountainsEvents_OnGetRunCommandFileHiddenEventHandler handler = this.m_OnGetRunCommandFileHiddenDelegate;
			if (handler != null)
			{
				handler(ref a, ref b);
			}
		}

		public void OnGetShowSplashScreen(ref bool a, ref bool b)
		{
			IMountainsEvents_OnGetShowSplashScreenEventHandler handler = this.m_OnGetShowSplashScreenDelegate;
			if (handler != null)
			{
				handler(ref a, ref b);
			}
		}

		/// <summary>
		/// A single ref flag, which a handler may set or clear so that the caller sees the new
		/// value. OnHideLauncherSplashScreen, OnRestartAfterSettingsRestore, OnUnitChanged,
		/// OnNewDocument and OnPrintDocument pass their flag the same way.
		/// </summary>
		public void OnRunAcquisition(ref bool a)
		{
			IMountainsEvents_OnRunAcquisitionEventHandler handler = this.m_OnRunAcquisitionDelegate;
			if (handler != null)
			{
				handler(ref a);
			}
		}

		public void OnHideLauncherSplashScreen(ref bool a)
		{
			IMountainsEvents_OnHideLauncherSplashScreenEventHandler handler = this.m_OnHideLauncherSplashScreenDelegate;
			if (handler != null)
			{
				handler(ref a);
			}
		}

		public void OnRestartAfterSettingsRestore(ref bool a)
		{
			IMountainsEvents_OnRestartAfterSettingsRestoreEventHandler handler = this.m_OnRestartAfterSettingsRestoreDelegate;
			if (handler != null)
			{
				handler(ref a);
			}
		}

		/// <summary>
		/// Language is passed by value, so the handler has no way to send a result back for this
		/// event.
		/// </summary>
		public void OnLanguageChanged(Language a)
		{
			IMountainsEvents_OnLanguageChangedEventHandler handler = this.m_OnLanguageChangedDelegate;
			if (handler != null)
			{
				handler(a);
			}
		}

		public void OnUnitChanged(ref bool a)
		{
			IMountainsEvents_OnUnitChangedEventHandler handler = this.m_OnUnitChangedDelegate;
			if (handler != null)
			{
				handler(ref a);
			}
		}

		public void OnNewDocument(ref bool a)
		{
			IMountainsEvents_OnNewDocumentEventHandler handler = this.m_OnNewDocumentDelegate;
			if (handler != null)
			{
				handler(ref a);
			}
		}

		/// <summary>
		/// The string a is only read by the handler. b is the one value the handler can change for
		/// the caller.
		/// </summary>
		public void OnSaveDocument(string a, ref bool b)
		{
			IMountainsEvents_OnSaveDocumentEventHandler handler = this.m_OnSaveDocumentDelegate;
			if (handler != null)
			{
				handler(a, ref b);
			}
		}

		public void OnPrintDocument(ref bool a)
		{
			IMountainsEvents_OnPrintDocumentEventHandler handler = this.m_OnPrintDocumentDelegate;
			if (handler != null)
			{
				handler(ref a);
			}
		}

		/// <summary>
		/// Only c is passed by reference. The handler can read a and b, but a change to c is the
		/// only result it returns.
		/// </summary>
		public void OnTemplateApplied(string a, CoTemplatePostTreatment b, ref bool c)
		{
			IMountainsEvents_OnTemplateAppliedEventHandler handler = this.m_OnTemplateAppliedDelegate;
			if (handler != null)
			{
				handler(a, b, ref c);
			}
		}

		/// <summary>
		/// Same shape as OnTemplateApplied, except that the first argument is a CoTemplateOnFolder
		/// object instead of a string. Only c flows back to the caller.
		/// </summary>
		public void OnTemplateOnFolderApplied(CoTemplateOnFolder a, CoTemplatePostTreatment b, ref bool c)
		{
			IMountainsEvents_OnTemplateOnFolderAppliedEventHandler handler = this.m_OnTemplateOnFolderAppliedDelegate;
			if (handler != null)
			{
				handler(a, b, ref c);
			}
		}
	}
}
