/*
 * Bridges a COM connection point to .NET add/remove event accessors so that managed handlers can
 * receive callbacks from a COM event source. The constructor only stores the connection point
 * container. The first add call runs Init, which looks up the connection point and creates the
 * sink list. Each add creates its own sink helper, registers it with Advise, and stores the
 * returned cookie and the handler on it. Each remove finds the first sink whose matching delegate
 * slot equals the handler and unadvises it; when the last sink of any event type goes, the
 * connection point is released and the state resets, so the next add initialises again.
 */
namespace mountainsLib
{
    using System;
	using System.Runtime.InteropServices;
	using System.Collections;

	// Helper class to implement the IMountainsEvents_Event interface.
	// It provides the plumbing for managing event subscriptions.
	internal sealed partial class IMountainsEvents_EventProvider : IMountainsEvents_Event, IDisposable
	{
		// Private variables
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
		/// <summary>
		/// Holds one IMountainsEvents_SinkHelper per successful add, whatever the event type. Each
		/// entry has exactly one delegate slot set. The field is null before the first add and
		/// again after the last removal, and the remove methods treat null as having nothing to
		/// remove.
		/// </summary>
		private ArrayList m_aEventSinkHelpers;
		/// <summary>
		/// Null marks the unconnected state. Every add method tests this field to decide whether
		/// Init must run first, and the last removal sets it back to null.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Needs m_ConnectionPointContainer, which the constructor sets. Init caches the connection
		/// point found for the interface ID below and starts an empty sink list. If the lookup
		/// throws, neither field is assigned, so the next add simply tries Init again.
		/// </summary>
		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP;
			// This is the interface ID of the outgoing event interface requested from the
			// container. It must match what the COM object exposes; otherwise FindConnectionPoint
			// fails and no subscription can be made.
			Guid tmpGuid = new Guid(0x55c4f381, 0x60a8, 0x4539, 0xa4, 0x3c, 0x79, 0x35, 0x96, 0x22, 0x1a, 0xe2);
            m_ConnectionPointContainer.FindConnectionPoint(ref tmpGuid, out pCP);
            m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint) pCP;
			// A new list is created on every Init, so a provider torn down by its last removal
			// starts from an empty list when a handler is added again.
			m_aEventSinkHelpers = new ArrayList();
		}
		//////////////////////////////////////////////////////////////////////////
		// Delegate adders/removers

        public void add_OnDocumentTitleChanged(IMountainsEvents_OnDocumentTitleChangedEventHandler handler)
		{
			// Locking the instance keeps the lazy Init, the Advise call and the list update
			// together. Without it, two concurrent first subscriptions could each run Init, and
			// one would overwrite the other's list.
			lock(this)
			{
				// Connects lazily, either on the very first subscription or after the last
				// subscription was removed and the state was cleared.
				if (m_ConnectionPoint == null)
					Init();
				// Every handler gets its own sink object and its own Advise. For example, three
				// handlers added for this event mean three sinks and three cookies on the same
				// connection point.
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				// Advise runs before the sink is stored. If Advise throws, the sink never enters
				// the list, so no stale entry is left for remove to find. The cookie it returns is
				// the only handle Unadvise accepts later.
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				// Only the title-changed slot is set on this sink. The other slots keep their
				// defaults, which is why the remove methods check for null before calling Equals.
				tmpSinkHelper.m_OnDocumentTitleChangedDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Does a linear scan and removes at most one matching sink. A handler added twice
        /// therefore needs two remove calls, and removing a handler that was never added does
        /// nothing.
        /// </summary>
        public void remove_OnDocumentTitleChanged(IMountainsEvents_OnDocumentTitleChangedEventHandler handler)
		{
			lock(this)
			{
				// Returns early when nothing was ever added or everything was already removed, so
				// a remove before any add does not touch the null connection point.
				if (m_aEventSinkHelpers == null)
					return;
				// The count is read once before the loop. This stays correct because the loop
				// breaks right after RemoveAt and never reads past the shortened list.
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					// Delegate Equals compares the target and the method, so a new delegate
					// instance built from the same method on the same object still matches. A null
					// handler never matches.
					if (tmpSinkHelper.m_OnDocumentTitleChangedDelegate != null && tmpSinkHelper.m_OnDocumentTitleChangedDelegate.Equals(handler)) 
					{
						// The entry leaves the list before Unadvise runs. If Unadvise throws, the
						// sink is already gone from the list, but the connection point stays
						// cached.
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						// tmpCount is the list size before removal, so 1 means the list is now
						// empty. The count covers sinks for every event type, not just this one.
						// For example, with one title handler and one modified handler, removing
						// the title handler sees a count of 2 and keeps the connection.
						if (tmpCount == 1) 
						{
							// Releases the runtime callable wrapper reference held for the
							// connection point, then nulls both fields so the next add reconnects
							// through Init.
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						// Stops after the first match; any later duplicates of the same handler
						// stay subscribed.
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Follows the same subscribe sequence as the title-changed adder; the only difference is
        /// that the sink's document-modified slot is filled.
        /// </summary>
        public void add_OnDocumentModified(IMountainsEvents_OnDocumentModifiedEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				// A separate sink is created even if other events already have sinks; sinks are
				// never shared between handlers.
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnDocumentModifiedDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Finds the first sink whose document-modified slot equals the handler. Sinks registered
        /// for other events have null in this slot and are skipped.
        /// </summary>
        public void remove_OnDocumentModified(IMountainsEvents_OnDocumentModifiedEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnDocumentModifiedDelegate != null && tmpSinkHelper.m_OnDocumentModifiedDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						// This tears down the shared connection only when this sink was the last
						// one of any type in the list.
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Subscribes a status-text handler with its own Advise cookie, connecting first if no
        /// connection exists.
        /// </summary>
        public void add_OnStatusTextChanged(IMountainsEvents_OnStatusTextChangedEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnStatusTextChangedDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Unsubscribes one status-text handler. Nothing happens if the list is null or no sink
        /// holds an equal delegate.
        /// </summary>
        public void remove_OnStatusTextChanged(IMountainsEvents_OnStatusTextChangedEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnStatusTextChangedDelegate != null && tmpSinkHelper.m_OnStatusTextChangedDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a selected-studiable handler in the same way, storing it in its own slot on a
        /// fresh sink.
        /// </summary>
        public void add_OnSelectedStudiableChanged(IMountainsEvents_OnSelectedStudiableChangedEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnSelectedStudiableChangedDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Removes the first sink holding an equal selected-studiable delegate and unadvises its
        /// cookie.
        /// </summary>
        public void remove_OnSelectedStudiableChanged(IMountainsEvents_OnSelectedStudiableChangedEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnSelectedStudiableChangedDelegate != null && tmpSinkHelper.m_OnSelectedStudiableChangedDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a full-screen-state query handler. The provider stores the delegate without
        /// looking at its parameters or return value.
        /// </summary>
        public void add_OnGetFullScreenState(IMountainsEvents_OnGetFullScreenStateEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnGetFullScreenStateDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Unsubscribes the first matching full-screen-state query handler. When it is the last
        /// sink overall, the connection point is released.
        /// </summary>
        public void remove_OnGetFullScreenState(IMountainsEvents_OnGetFullScreenStateEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnGetFullScreenStateDelegate != null && tmpSinkHelper.m_OnGetFullScreenStateDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a full-screen change handler on a new sink with its own cookie.
        /// </summary>
        public void add_OnChangeFullScreenState(IMountainsEvents_OnChangeFullScreenStateEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnChangeFullScreenStateDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Removes one full-screen change handler. Handlers stored in other slots are never
        /// compared.
        /// </summary>
        public void remove_OnChangeFullScreenState(IMountainsEvents_OnChangeFullScreenStateEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnChangeFullScreenStateDelegate != null && tmpSinkHelper.m_OnChangeFullScreenStateDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a run-command-file-hidden handler, calling Init first if the connection was
        /// never made or was cleared.
        /// </summary>
        public void add_OnGetRunCommandFileHidden(IMountainsEvents_OnGetRunCommandFileHiddenEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnGetRunCommandFileHiddenDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Removes the first sink holding an equal run-command-file-hidden delegate. The loop index
        /// stays valid because of the break after removal.
        /// </summary>
        public void remove_OnGetRunCommandFileHidden(IMountainsEvents_OnGetRunCommandFileHiddenEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnGetRunCommandFileHiddenDelegate != null && tmpSinkHelper.m_OnGetRunCommandFileHiddenDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a show-splash-screen handler through a dedicated sink and Advise call.
        /// </summary>
        public void add_OnGetShowSplashScreen(IMountainsEvents_OnGetShowSplashScreenEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnGetShowSplashScreenDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Unsubscribes one show-splash-screen handler, or does nothing if the list is null.
        /// </summary>
        public void remove_OnGetShowSplashScreen(IMountainsEvents_OnGetShowSplashScreenEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnGetShowSplashScreenDelegate != null && tmpSinkHelper.m_OnGetShowSplashScreenDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a run-acquisition handler. If Advise fails, the exception escapes and nothing
        /// is added to the list.
        /// </summary>
        public void add_OnRunAcquisition(IMountainsEvents_OnRunAcquisitionEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnRunAcquisitionDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Removes the first run-acquisition sink with an equal delegate and unadvises it with the
        /// cookie it stored at add time.
        /// </summary>
        public void remove_OnRunAcquisition(IMountainsEvents_OnRunAcquisitionEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnRunAcquisitionDelegate != null && tmpSinkHelper.m_OnRunAcquisitionDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a handler for hiding the launcher splash screen on a fresh sink.
        /// </summary>
        public void add_OnHideLauncherSplashScreen(IMountainsEvents_OnHideLauncherSplashScreenEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnHideLauncherSplashScreenDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Removes one such handler. The shared connection is dropped only if this sink was the
        /// last one in the list.
        /// </summary>
        public void remove_OnHideLauncherSplashScreen(IMountainsEvents_OnHideLauncherSplashScreenEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnHideLauncherSplashScreenDelegate != null && tmpSinkHelper.m_OnHideLauncherSplashScreenDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a restart-after-settings-restore handler with its own connection cookie.
        /// </summary>
        public void add_OnRestartAfterSettingsRestore(IMountainsEvents_OnRestartAfterSettingsRestoreEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnRestartAfterSettingsRestoreDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Unsubscribes the first equal restart-after-settings-restore handler.
        /// </summary>
        public void remove_OnRestartAfterSettingsRestore(IMountainsEvents_OnRestartAfterSettingsRestoreEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnRestartAfterSettingsRestoreDelegate != null && tmpSinkHelper.m_OnRestartAfterSettingsRestoreDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a language-changed handler, connecting first if needed.
        /// </summary>
        public void add_OnLanguageChanged(IMountainsEvents_OnLanguageChangedEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnLanguageChangedDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Removes one language-changed handler. Removing the same handler twice after one add
        /// makes the second call a no-op.
        /// </summary>
        public void remove_OnLanguageChanged(IMountainsEvents_OnLanguageChangedEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnLanguageChangedDelegate != null && tmpSinkHelper.m_OnLanguageChangedDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a unit-changed handler on a new sink.
        /// </summary>
        public void add_OnUnitChanged(IMountainsEvents_OnUnitChangedEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnUnitChangedDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Removes the first sink with an equal unit-changed delegate and unadvises its cookie.
        /// </summary>
        public void remove_OnUnitChanged(IMountainsEvents_OnUnitChangedEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnUnitChangedDelegate != null && tmpSinkHelper.m_OnUnitChangedDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a new-document handler with a dedicated Advise.
        /// </summary>
        public void add_OnNewDocument(IMountainsEvents_OnNewDocumentEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnNewDocumentDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Unsubscribes one new-document handler. Sinks for other events are skipped because their
        /// slot for this event is null.
        /// </summary>
        public void remove_OnNewDocument(IMountainsEvents_OnNewDocumentEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnNewDocumentDelegate != null && tmpSinkHelper.m_OnNewDocumentDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a save-document handler on its own sink.
        /// </summary>
        public void add_OnSaveDocument(IMountainsEvents_OnSaveDocumentEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnSaveDocumentDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Removes the first save-document sink with an equal delegate. The whole provider resets
        /// when it is the final sink.
        /// </summary>
        public void remove_OnSaveDocument(IMountainsEvents_OnSaveDocumentEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnSaveDocumentDelegate != null && tmpSinkHelper.m_OnSaveDocumentDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a print-document handler with its own cookie.
        /// </summary>
        public void add_OnPrintDocument(IMountainsEvents_OnPrintDocumentEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnPrintDocumentDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Unsubscribes one print-document handler.
        /// </summary>
        public void remove_OnPrintDocument(IMountainsEvents_OnPrintDocumentEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnPrintDocumentDelegate != null && tmpSinkHelper.m_OnPrintDocumentDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a template-applied handler on a fresh sink, connecting first if needed.
        /// </summary>
        public void add_OnTemplateApplied(IMountainsEvents_OnTemplateAppliedEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnTemplateAppliedDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Removes the first sink with an equal template-applied delegate.
        /// </summary>
        public void remove_OnTemplateApplied(IMountainsEvents_OnTemplateAppliedEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnTemplateAppliedDelegate != null && tmpSinkHelper.m_OnTemplateAppliedDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}
        /// <summary>
        /// Registers a handler for templates applied on a folder. This slot is separate from the
        /// plain template-applied slot, so each needs its own add.
        /// </summary>
        public void add_OnTemplateOnFolderApplied(IMountainsEvents_OnTemplateOnFolderAppliedEventHandler handler)
		{
			lock(this)
			{
				if (m_ConnectionPoint == null)
					Init();
				IMountainsEvents_SinkHelper tmpSinkHelper = new IMountainsEvents_SinkHelper();
				int tmpCookie;
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_OnTemplateOnFolderAppliedDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
        /// <summary>
        /// Removes one folder-template handler. Its slot is compared independently of the
        /// template-applied slot.
        /// </summary>
        public void remove_OnTemplateOnFolderApplied(IMountainsEvents_OnTemplateOnFolderAppliedEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers == null)
					return;
				int tmpCount = m_aEventSinkHelpers.Count;
				for (int tmpIndex = 0; tmpIndex < tmpCount; ++tmpIndex) 
				{
					IMountainsEvents_SinkHelper tmpSinkHelper = (IMountainsEvents_SinkHelper) m_aEventSinkHelpers[tmpIndex];
					if (tmpSinkHelper.m_OnTemplateOnFolderAppliedDelegate != null && tmpSinkHelper.m_OnTemplateOnFolderAppliedDelegate.Equals(handler)) 
					{
						m_aEventSinkHelpers.RemoveAt(tmpIndex);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						if (tmpCount == 1) 
						{
							// This is the same last-sink teardown as in the other removers.
							// Afterwards the list and connection point are null until an add calls
							// Init.
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;                                
					}
				}
			}
		}

		/// <summary>
		/// The cast asks the COM object for the container interface, and an object that does not
		/// support it makes the constructor throw InvalidCastException. No connection point is
		/// looked up here; that waits for the first add.
		/// </summary>
		public IMountainsEvents_EventProvider(object pUnk)
		{
		    m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) pUnk;
		}
	    

		/// <summary>
		/// Suppresses finalization for this instance.
		/// </summary>
		public void Dispose()
		{
			// Only suppresses finalization; it does not unadvise sinks or release the connection
			// point. Those steps happen in the remove methods when the last handler is removed.
			GC.SuppressFinalize(this);
		}
	}
}
