/*
 * Hosts a COM ActiveX control inside Windows Forms through AxHost, forwarding calls to it and
 * collecting event subscribers for notifications coming back. After AxHost creates the control
 * from the class id, AttachInterfaces stores its IMountains interface in ocx. Every property and
 * method then checks ocx, and either throws InvalidActiveXStateException or passes its arguments
 * and result straight through. CreateSink connects an AxMountainXEventMulticaster, built around
 * this control, to the control's IMountainsEvents connection point, and DetachSink disconnects it.
 * Each public event keeps its subscribers in a private delegate field that a matching internal
 * raise method invokes. No member works until ocx has been set.
 */
namespace AxmountainsLib {
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.Win32;
using System.ComponentModel;



/// <summary>
/// AxHost reads this class id to know which COM class to instantiate. The constructor passes the
/// same GUID to the base class as a bare string without braces, so if either copy is changed the
/// two must be kept identical.
/// </summary>
[System.Windows.Forms.AxHost.ClsidAttribute("{b55c9b36-8a0f-463a-b367-9926963f08f7}")]
[DesignTimeVisibleAttribute(true)]
[DefaultEvent("OnDocumentTitleChanged")]
public class AxMountainX : System.Windows.Forms.AxHost {

  /// <summary>
  /// The control's main COM interface, assigned only by AttachInterfaces. It stays null until then,
  /// and also stays null if that cast fails. In either case every property and method of this class
  /// throws InvalidActiveXStateException.
  /// </summary>
  mountainsLib.IMountains ocx;
  /// <summary>
  /// Sink object handed to the COM connection point in CreateSink, constructed with a reference to
  /// this control. Holding it in a field keeps it reachable from managed code for as long as this
  /// control is.
  /// </summary>
  AxMountainXEventMulticaster eventMulticaster;
  /// <summary>
  /// Handle to the event connection made in CreateSink, which DetachSink uses to disconnect. It is
  /// null if CreateSink has not run or threw before assigning it.
  /// </summary>
  System.Windows.Forms.AxHost.ConnectionPointCookie cookie;

/// <summary>
/// Passes the class id to AxHost, which uses it to create the ActiveX control. ocx is not available
/// yet at this point, so the constructor touches no property or method of the control.
/// </summary>
public AxMountainX() : base("b55c9b36-8a0f-463a-b367-9926963f08f7") {
  // Registers AboutBox as the handler for AxHost's About box request. Because AboutBox checks ocx,
  // a request made before the control is attached throws instead of showing anything.
  SetAboutBoxDelegate(new AboutBoxDelegate(AboutBox));
}

/// <summary>
/// Hidden from designer serialization, so the designer never writes a UIMode assignment into form
/// initialization code. Such code could run before ocx is set, and the accessor would then throw.
/// The same attribute has the same effect on every other property below.
/// </summary>
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(19)]
  public virtual mountainsLib.UserInterfaceMode UIMode
  {
    // Every getter follows this shape: fail with the property name and PropertyGet if ocx is null,
    // otherwise return whatever the COM property returns. This class does no caching or
    // conversion.
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("UIMode", ActiveXInvokeKind.PropertyGet);
      return ocx.UIMode;
    }
    // Setters report PropertySet instead, so the exception names both the property and the kind of
    // access. The value is forwarded unchecked, which leaves any range or enum validation to the
    // control.
    set {
      if (ocx == null)
        throw new InvalidActiveXStateException("UIMode", ActiveXInvokeKind.PropertySet);
      ocx.UIMode = value;
    }
  }

[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(28)]
  public virtual bool EnableOnIdleTimer
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("EnableOnIdleTimer", ActiveXInvokeKind.PropertyGet);
      // This class keeps no copy of the flag. Reading it right after a write returns whatever the
      // control now reports, not the value that was written.
      return ocx.EnableOnIdleTimer;
    }
    set {
      if (ocx == null)
        throw new InvalidActiveXStateException("EnableOnIdleTimer", ActiveXInvokeKind.PropertySet);
      ocx.EnableOnIdleTimer = value;
    }
  }

[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(35)]
  public virtual mountainsLib.UserMode UserMode
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("UserMode", ActiveXInvokeKind.PropertyGet);
      // Like UIMode, this is an enum from the COM type library. A value outside its defined
      // members is not rejected here.
      return ocx.UserMode;
    }
    set {
      if (ocx == null)
        throw new InvalidActiveXStateException("UserMode", ActiveXInvokeKind.PropertySet);
      ocx.UserMode = value;
    }
  }

[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(42)]
  public virtual bool EnableCommandFileTimer
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("EnableCommandFileTimer", ActiveXInvokeKind.PropertyGet);
      return ocx.EnableCommandFileTimer;
    }
    set {
      if (ocx == null)
        throw new InvalidActiveXStateException("EnableCommandFileTimer", ActiveXInvokeKind.PropertySet);
      // Setting this flag only forwards the value. Nothing in this class starts or stops a timer
      // itself.
      ocx.EnableCommandFileTimer = value;
    }
  }

[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(44)]
  public virtual bool RunningCommandFileHidden
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("RunningCommandFileHidden", ActiveXInvokeKind.PropertyGet);
      return ocx.RunningCommandFileHidden;
    }
    set {
      if (ocx == null)
        throw new InvalidActiveXStateException("RunningCommandFileHidden", ActiveXInvokeKind.PropertySet);
      ocx.RunningCommandFileHidden = value;
    }
  }

[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(52)]
  public virtual bool EnableRibbonFrameTheme
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("EnableRibbonFrameTheme", ActiveXInvokeKind.PropertyGet);
      return ocx.EnableRibbonFrameTheme;
    }
    set {
      if (ocx == null)
        throw new InvalidActiveXStateException("EnableRibbonFrameTheme", ActiveXInvokeKind.PropertySet);
      ocx.EnableRibbonFrameTheme = value;
    }
  }

[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(57)]
  public virtual bool EnableRestoreSettings
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("EnableRestoreSettings", ActiveXInvokeKind.PropertyGet);
      return ocx.EnableRestoreSettings;
    }
    set {
      if (ocx == null)
        throw new InvalidActiveXStateException("EnableRestoreSettings", ActiveXInvokeKind.PropertySet);
      ocx.EnableRestoreSettings = value;
    }
  }

/// <summary>
/// -518 is the standard OLE dispatch id for a caption, unlike the positive ids of the other
/// members. There is no setter, so Caption is read-only through this wrapper.
/// </summary>
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(-518)]
  public virtual string Caption
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("Caption", ActiveXInvokeKind.PropertyGet);
      return ocx.Caption;
    }
  }

[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(67)]
  public virtual string SpyFileName
  {
    // Read-only like Caption. The string comes back exactly as the control returns it and may be
    // null or empty if the control reports it so.
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("SpyFileName", ActiveXInvokeKind.PropertyGet);
      return ocx.SpyFileName;
    }
  }

/// <summary>
/// Browsable(false) also keeps this property out of the property grid. It and the three properties
/// after it return COM interface objects as the control hands them back, not wrapped by this class.
/// </summary>
[Browsable(false)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(32)]
  public virtual mountainsLib.IPreferences Preferences
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("Preferences", ActiveXInvokeKind.PropertyGet);
      // The returned interface is used directly by callers. Calls made through it bypass the ocx
      // check in this class.
      return ocx.Preferences;
    }
  }

[Browsable(false)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(33)]
  public virtual mountainsLib.IMntDocument Document
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("Document", ActiveXInvokeKind.PropertyGet);
      return ocx.Document;
    }
  }

[Browsable(false)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(56)]
  public virtual mountainsLib.IAcquisition Acquisition
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("Acquisition", ActiveXInvokeKind.PropertyGet);
      return ocx.Acquisition;
    }
  }

[Browsable(false)]
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(66)]
  public virtual mountainsLib.IMinidocs Minidocs
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("Minidocs", ActiveXInvokeKind.PropertyGet);
      return ocx.Minidocs;
    }
  }

/// <summary>
/// The four version properties are separate read-only integers, each with its own ocx check. A
/// caller that needs the full version must read all four.
/// </summary>
[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(6)]
  public virtual int MajorVersion
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("MajorVersion", ActiveXInvokeKind.PropertyGet);
      return ocx.MajorVersion;
    }
  }

[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(7)]
  public virtual int MinorVersion
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("MinorVersion", ActiveXInvokeKind.PropertyGet);
      return ocx.MinorVersion;
    }
  }

[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(8)]
  public virtual int RevisionNumber
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("RevisionNumber", ActiveXInvokeKind.PropertyGet);
      return ocx.RevisionNumber;
    }
  }

[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [DispId(9)]
  public virtual int BuildNumber
  {
    get {
      if (ocx == null)
        throw new InvalidActiveXStateException("BuildNumber", ActiveXInvokeKind.PropertyGet);
      return ocx.BuildNumber;
    }
  }

#region Event OnDocumentTitleChanged - IMountainsEvents_OnDocumentTitleChangedEventHandler
/// <summary>
/// Holds the combined subscriber list for OnDocumentTitleChanged, and null means no subscribers.
/// Every event below pairs such a field with explicit add and remove accessors and an internal
/// raise method.
/// </summary>
IMountainsEvents_OnDocumentTitleChangedEventHandler OnOnDocumentTitleChangedEvent;

  public event IMountainsEvents_OnDocumentTitleChangedEventHandler OnDocumentTitleChanged
{
    add {
        // Delegate.Combine appends the handler to the invocation list. With the field null, adding
        // handler A makes it A. Adding A again yields A, A, so A runs twice on each raise.
        // Combining a null value leaves the list unchanged.
        OnOnDocumentTitleChangedEvent = (IMountainsEvents_OnDocumentTitleChangedEventHandler)System.Delegate.Combine(OnOnDocumentTitleChangedEvent, value);}
    remove {
        // Delegate.Remove drops the last occurrence of the handler: from A, A it leaves A, and
        // from A alone it leaves null. Removing a handler that was never added leaves the list as
        // it was.
        OnOnDocumentTitleChangedEvent = (IMountainsEvents_OnDocumentTitleChangedEventHandler)System.Delegate.Remove(OnOnDocumentTitleChangedEvent, value);}
}

/// <summary>
/// Internal, so only code in this assembly can fire the event. Outside subscribers can add and
/// remove handlers but cannot raise it.
/// </summary>
internal void RaiseOnOnDocumentTitleChanged(object sender, IMountainsEvents_OnDocumentTitleChangedEvent e)
{
// With no subscribers the notification is dropped, and this check avoids invoking a null delegate.
if (OnOnDocumentTitleChangedEvent != null) {
// Handlers run synchronously, in subscription order, on the calling thread. An exception from one
// handler stops the rest and propagates to whoever called this method.
OnOnDocumentTitleChangedEvent(sender, e);
}
}


#endregion

#region Event OnDocumentModified - IMountainsEvents_OnDocumentModifiedEventHandler
IMountainsEvents_OnDocumentModifiedEventHandler OnOnDocumentModifiedEvent;

  public event IMountainsEvents_OnDocumentModifiedEventHandler OnDocumentModified
{
    add {
        OnOnDocumentModifiedEvent = (IMountainsEvents_OnDocumentModifiedEventHandler)System.Delegate.Combine(OnOnDocumentModifiedEvent, value);}
    remove {
        OnOnDocumentModifiedEvent = (IMountainsEvents_OnDocumentModifiedEventHandler)System.Delegate.Remove(OnOnDocumentModifiedEvent, value);}
}

internal void RaiseOnOnDocumentModified(object sender, IMountainsEvents_OnDocumentModifiedEvent e)
{
if (OnOnDocumentModifiedEvent != null) {
OnOnDocumentModifiedEvent(sender, e);
}
}


#endregion

#region Event OnStatusTextChanged - IMountainsEvents_OnStatusTextChangedEventHandler
IMountainsEvents_OnStatusTextChangedEventHandler OnOnStatusTextChangedEvent;

  public event IMountainsEvents_OnStatusTextChangedEventHandler OnStatusTextChanged
{
    add {
        OnOnStatusTextChangedEvent = (IMountainsEvents_OnStatusTextChangedEventHandler)System.Delegate.Combine(OnOnStatusTextChangedEvent, value);}
    remove {
        OnOnStatusTextChangedEvent = (IMountainsEvents_OnStatusTextChangedEventHandler)System.Delegate.Remove(OnOnStatusTextChangedEvent, value);}
}

internal void RaiseOnOnStatusTextChanged(object sender, IMountainsEvents_OnStatusTextChangedEvent e)
{
if (OnOnStatusTextChangedEvent != null) {
OnOnStatusTextChangedEvent(sender, e);
}
}


#endregion

#region Event OnSelectedStudiableChanged - IMountainsEvents_OnSelectedStudiableChangedEventHandler
IMountainsEvents_OnSelectedStudiableChangedEventHandler OnOnSelectedStudiableChangedEvent;

  public event IMountainsEvents_OnSelectedStudiableChangedEventHandler OnSelectedStudiableChanged
{
    add {
        OnOnSelectedStudiableChangedEvent = (IMountainsEvents_OnSelectedStudiableChangedEventHandler)System.Delegate.Combine(OnOnSelectedStudiableChangedEvent, value);}
    remove {
        OnOnSelectedStudiableChangedEvent = (IMountainsEvents_OnSelectedStudiableChangedEventHandler)System.Delegate.Remove(OnOnSelectedStudiableChangedEvent, value);}
}

internal void RaiseOnOnSelectedStudiableChanged(object sender, IMountainsEvents_OnSelectedStudiableChangedEvent e)
{
if (OnOnSelectedStudiableChangedEvent != null) {
OnOnSelectedStudiableChangedEvent(sender, e);
}
}


#endregion

#region Event OnGetFullScreenState - IMountainsEvents_OnGetFullScreenStateEventHandler
IMountainsEvents_OnGetFullScreenStateEventHandler OnOnGetFullScreenStateEvent;

  public event IMountainsEvents_OnGetFullScreenStateEventHandler OnGetFullScreenState
{
    add {
        OnOnGetFullScreenStateEvent = (IMountainsEvents_OnGetFullScreenStateEventHandler)System.Delegate.Combine(OnOnGetFullScreenStateEvent, value);}
    remove {
        OnOnGetFullScreenStateEvent = (IMountainsEvents_OnGetFullScreenStateEventHandler)System.Delegate.Remove(OnOnGetFullScreenStateEvent, value);}
}

/// <summary>
/// Same raise pattern: sender and e reach every subscriber unchanged, and this method returns only
/// after all of them have run.
/// </summary>
internal void RaiseOnOnGetFullScreenState(object sender, IMountainsEvents_OnGetFullScreenStateEvent e)
{
if (OnOnGetFullScreenStateEvent != null) {
OnOnGetFullScreenStateEvent(sender, e);
}
}


#endregion

#region Event OnChangeFullScreenState - IMountainsEvents_OnChangeFullScreenStateEventHandler
IMountainsEvents_OnChangeFullScreenStateEventHandler OnOnChangeFullScreenStateEvent;

  public event IMountainsEvents_OnChangeFullScreenStateEventHandler OnChangeFullScreenState
{
    add {
        OnOnChangeFullScreenStateEvent = (IMountainsEvents_OnChangeFullScreenStateEventHandler)System.Delegate.Combine(OnOnChangeFullScreenStateEvent, value);}
    remove {
        OnOnChangeFullScreenStateEvent = (IMountainsEvents_OnChangeFullScreenStateEventHandler)System.Delegate.Remove(OnOnChangeFullScreenStateEvent, value);}
}

internal void RaiseOnOnChangeFullScreenState(object sender, IMountainsEvents_OnChangeFullScreenStateEvent e)
{
if (OnOnChangeFullScreenStateEvent != null) {
OnOnChangeFullScreenStateEvent(sender, e);
}
}


#endregion

#region Event OnGetRunCommandFileHidden - IMountainsEvents_OnGetRunCommandFileHiddenEventHandler
IMountainsEvents_OnGetRunCommandFileHiddenEventHandler OnOnGetRunCommandFileHiddenEvent;

  public event IMountainsEvents_OnGetRunCommandFileHiddenEventHandler OnGetRunCommandFileHidden
{
    add {
        OnOnGetRunCommandFileHiddenEvent = (IMountainsEvents_OnGetRunCommandFileHiddenEventHandler)System.Delegate.Combine(OnOnGetRunCommandFileHiddenEvent, value);}
    remove {
        OnOnGetRunCommandFileHiddenEvent = (IMountainsEvents_OnGetRunCommandFileHiddenEventHandler)System.Delegate.Remove(OnOnGetRunCommandFileHiddenEvent, value);}
}

internal void RaiseOnOnGetRunCommandFileHidden(object sender, IMountainsEvents_OnGetRunCommandFileHiddenEvent e)
{
if (OnOnGetRunCommandFileHiddenEvent != null) {
OnOnGetRunCommandFileHiddenEvent(sender, e);
}
}


#endregion

#region Event OnGetShowSplashScreen - IMountainsEvents_OnGetShowSplashScreenEventHandler
IMountainsEvents_OnGetShowSplashScreenEventHandler OnOnGetShowSplashScreenEvent;

  public event IMountainsEvents_OnGetShowSplashScreenEventHandler OnGetShowSplashScreen
{
    add {
        OnOnGetShowSplashScreenEvent = (IMountainsEvents_OnGetShowSplashScreenEventHandler)System.Delegate.Combine(OnOnGetShowSplashScreenEvent, value);}
    remove {
        OnOnGetShowSplashScreenEvent = (IMountainsEvents_OnGetShowSplashScreenEventHandler)System.Delegate.Remove(OnOnGetShowSplashScreenEvent, value);}
}

internal void RaiseOnOnGetShowSplashScreen(object sender, IMountainsEvents_OnGetShowSplashScreenEvent e)
{
if (OnOnGetShowSplashScreenEvent != null) {
OnOnGetShowSplashScreenEvent(sender, e);
}
}


#endregion

#region Event OnRunAcquisition - IMountainsEvents_OnRunAcquisitionEventHandler
/// <summary>
/// Same field, accessor and raise pattern as the document title event, with the delegate and
/// argument types matching this event's name.
/// </summary>
IMountainsEvents_OnRunAcquisitionEventHandler OnOnRunAcquisitionEvent;

  public event IMountainsEvents_OnRunAcquisitionEventHandler OnRunAcquisition
{
    add {
        OnOnRunAcquisitionEvent = (IMountainsEvents_OnRunAcquisitionEventHandler)System.Delegate.Combine(OnOnRunAcquisitionEvent, value);}
    remove {
        OnOnRunAcquisitionEvent = (IMountainsEvents_OnRunAcquisitionEventHandler)System.Delegate.Remove(OnOnRunAcquisitionEvent, value);}
}

internal void RaiseOnOnRunAcquisition(object sender, IMountainsEvents_OnRunAcquisitionEvent e)
{
if (OnOnRunAcquisitionEvent != null) {
OnOnRunAcquisitionEvent(sender, e);
}
}


#endregion

#region Event OnHideLauncherSplashScreen - IMountainsEvents_OnHideLauncherSplashScreenEventHandler
IMountainsEvents_OnHideLauncherSplashScreenEventHandler OnOnHideLauncherSplashScreenEvent;

  public event IMountainsEvents_OnHideLauncherSplashScreenEventHandler OnHideLauncherSplashScreen
{
    add {
        OnOnHideLauncherSplashScreenEvent = (IMountainsEvents_OnHideLauncherSplashScreenEventHandler)System.Delegate.Combine(OnOnHideLauncherSplashScreenEvent, value);}
    remove {
        OnOnHideLauncherSplashScreenEvent = (IMountainsEvents_OnHideLauncherSplashScreenEventHandler)System.Delegate.Remove(OnOnHideLauncherSplashScreenEvent, value);}
}

internal void RaiseOnOnHideLauncherSplashScreen(object sender, IMountainsEvents_OnHideLauncherSplashScreenEvent e)
{
if (OnOnHideLauncherSplashScreenEvent != null) {
OnOnHideLauncherSplashScreenEvent(sender, e);
}
}


#endregion

#region Event OnRestartAfterSettingsRestore - IMountainsEvents_OnRestartAfterSettingsRestoreEventHandler
IMountainsEvents_OnRestartAfterSettingsRestoreEventHandler OnOnRestartAfterSettingsRestoreEvent;

  public event IMountainsEvents_OnRestartAfterSettingsRestoreEventHandler OnRestartAfterSettingsRestore
{
    add {
        OnOnRestartAfterSettingsRestoreEvent = (IMountainsEvents_OnRestartAfterSettingsRestoreEventHandler)System.Delegate.Combine(OnOnRestartAfterSettingsRestoreEvent, value);}
    remove {
        OnOnRestartAfterSettingsRestoreEvent = (IMountainsEvents_OnRestartAfterSettingsRestoreEventHandler)System.Delegate.Remove(OnOnRestartAfterSettingsRestoreEvent, value);}
}

internal void RaiseOnOnRestartAfterSettingsRestore(object sender, IMountainsEvents_OnRestartAfterSettingsRestoreEvent e)
{
if (OnOnRestartAfterSettingsRestoreEvent != null) {
OnOnRestartAfterSettingsRestoreEvent(sender, e);
}
}


#endregion

#region Event OnLanguageChanged - IMountainsEvents_OnLanguageChangedEventHandler
IMountainsEvents_OnLanguageChangedEventHandler OnOnLanguageChangedEvent;

  public event IMountainsEvents_OnLanguageChangedEventHandler OnLanguageChanged
{
    add {
        OnOnLanguageChangedEvent = (IMountainsEvents_OnLanguageChangedEventHandler)System.Delegate.Combine(OnOnLanguageChangedEvent, value);}
    remove {
        OnOnLanguageChangedEvent = (IMountainsEvents_OnLanguageChangedEventHandler)System.Delegate.Remove(OnOnLanguageChangedEvent, value);}
}

internal void RaiseOnOnLanguageChanged(object sender, IMountainsEvents_OnLanguageChangedEvent e)
{
if (OnOnLanguageChangedEvent != null) {
OnOnLanguageChangedEvent(sender, e);
}
}


#endregion

#region Event OnUnitChanged - IMountainsEvents_OnUnitChangedEventHandler
IMountainsEvents_OnUnitChangedEventHandler OnOnUnitChangedEvent;

  public event IMountainsEvents_OnUnitChangedEventHandler OnUnitChanged
{
    add {
        OnOnUnitChangedEvent = (IMountainsEvents_OnUnitChangedEventHandler)System.Delegate.Combine(OnOnUnitChangedEvent, value);}
    remove {
        OnOnUnitChangedEvent = (IMountainsEvents_OnUnitChangedEventHandler)System.Delegate.Remove(OnOnUnitChangedEvent, value);}
}

internal void RaiseOnOnUnitChanged(object sender, IMountainsEvents_OnUnitChangedEvent e)
{
if (OnOnUnitChangedEvent != null) {
OnOnUnitChangedEvent(sender, e);
}
}


#endregion

#region Event OnNewDocument - IMountainsEvents_OnNewDocumentEventHandler
/// <summary>
/// Subscribing to this event does not call into the control. It only changes the local delegate
/// list, so handlers can be added before ocx is set.
/// </summary>
IMountainsEvents_OnNewDocumentEventHandler OnOnNewDocumentEvent;

  public event IMountainsEvents_OnNewDocumentEventHandler OnNewDocument
{
    add {
        OnOnNewDocumentEvent = (IMountainsEvents_OnNewDocumentEventHandler)System.Delegate.Combine(OnOnNewDocumentEvent, value);}
    remove {
        OnOnNewDocumentEvent = (IMountainsEvents_OnNewDocumentEventHandler)System.Delegate.Remove(OnOnNewDocumentEvent, value);}
}

internal void RaiseOnOnNewDocument(object sender, IMountainsEvents_OnNewDocumentEvent e)
{
if (OnOnNewDocumentEvent != null) {
OnOnNewDocumentEvent(sender, e);
}
}


#endregion

#region Event OnSaveDocument - IMountainsEvents_OnSaveDocumentEventHandler
IMountainsEvents_OnSaveDocumentEventHandler OnOnSaveDocumentEvent;

  public event IMountainsEvents_OnSaveDocumentEventHandler OnSaveDocument
{
    add {
        OnOnSaveDocumentEvent = (IMountainsEvents_OnSaveDocumentEventHandler)System.Delegate.Combine(OnOnSaveDocumentEvent, value);}
    remove {
        OnOnSaveDocumentEvent = (IMountainsEvents_OnSaveDocumentEventHandler)System.Delegate.Remove(OnOnSaveDocumentEvent, value);}
}

internal void RaiseOnOnSaveDocument(object sender, IMountainsEvents_OnSaveDocumentEvent e)
{
if (OnOnSaveDocumentEvent != null) {
OnOnSaveDocumentEvent(sender, e);
}
}


#endregion

#region Event OnPrintDocument - IMountainsEvents_OnPrintDocumentEventHandler
IMountainsEvents_OnPrintDocumentEventHandler OnOnPrintDocumentEvent;

  public event IMountainsEvents_OnPrintDocumentEventHandler OnPrintDocument
{
    add {
        OnOnPrintDocumentEvent = (IMountainsEvents_OnPrintDocumentEventHandler)System.Delegate.Combine(OnOnPrintDocumentEvent, value);}
    remove {
        OnOnPrintDocumentEvent = (IMountainsEvents_OnPrintDocumentEventHandler)System.Delegate.Remove(OnOnPrintDocumentEvent, value);}
}

internal void RaiseOnOnPrintDocument(object sender, IMountainsEvents_OnPrintDocumentEvent e)
{
if (OnOnPrintDocumentEvent != null) {
OnOnPrintDocumentEvent(sender, e);
}
}


#endregion

#region Event OnTemplateApplied - IMountainsEvents_OnTemplateAppliedEventHandler
IMountainsEvents_OnTemplateAppliedEventHandler OnOnTemplateAppliedEvent;

  public event IMountainsEvents_OnTemplateAppliedEventHandler OnTemplateApplied
{
    add {
        OnOnTemplateAppliedEvent = (IMountainsEvents_OnTemplateAppliedEventHandler)System.Delegate.Combine(OnOnTemplateAppliedEvent, value);}
    remove {
        OnOnTemplateAppliedEvent = (IMountainsEvents_OnTemplateAppliedEventHandler)System.Delegate.Remove(OnOnTemplateAppliedEvent, value);}
}

internal void RaiseOnOnTemplateApplied(object sender, IMountainsEvents_OnTemplateAppliedEvent e)
{
if (OnOnTemplateAppliedEvent != null) {
OnOnTemplateAppliedEvent(sender, e);
}
}


#endregion

#region Event OnTemplateOnFolderApplied - IMountainsEvents_OnTemplateOnFolderAppliedEventHandler
/// <summary>
/// Last of the event blocks. Adding another event means repeating all three pieces (field,
/// accessors and raise method) with the matching delegate and argument types.
/// </summary>
IMountainsEvents_OnTemplateOnFolderAppliedEventHandler OnOnTemplateOnFolderAppliedEvent;

  public event IMountainsEvents_OnTemplateOnFolderAppliedEventHandler OnTemplateOnFolderApplied
{
    add {
        OnOnTemplateOnFolderAppliedEvent = (IMountainsEvents_OnTemplateOnFolderAppliedEventHandler)System.Delegate.Combine(OnOnTemplateOnFolderAppliedEvent, value);}
    remove {
        OnOnTemplateOnFolderAppliedEvent = (IMountainsEvents_OnTemplateOnFolderAppliedEventHandler)System.Delegate.Remove(OnOnTemplateOnFolderAppliedEvent, value);}
}

internal void RaiseOnOnTemplateOnFolderApplied(object sender, IMountainsEvents_OnTemplateOnFolderAppliedEvent e)
{
if (OnOnTemplateOnFolderAppliedEvent != null) {
OnOnTemplateOnFolderAppliedEvent(sender, e);
}
}


#endregion

  /// <summary>
  /// Method wrappers start here. Each checks ocx first and reports the method name with
  /// MethodInvoke, so an unattached control fails before any argument is examined.
  /// </summary>
  public virtual void AboutBox()
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("AboutBox", ActiveXInvokeKind.MethodInvoke);
    ocx.AboutBox();
  }
  public virtual bool NewDocument()
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("NewDocument", ActiveXInvokeKind.MethodInvoke);
    // The bool from the control is returned unchanged. This class attaches no meaning to true or
    // false beyond passing it on.
    bool ret = ocx.NewDocument();
    return ret;
  }
  public virtual bool NewDocumentEx(bool showDlgIfModified)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("NewDocumentEx", ActiveXInvokeKind.MethodInvoke);
    // Same shape as NewDocument, but forwards showDlgIfModified to the control, which decides how
    // to use it.
    bool ret = ocx.NewDocumentEx(showDlgIfModified);
    return ret;
  }
  public virtual bool LoadDocument(string filename)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("LoadDocument", ActiveXInvokeKind.MethodInvoke);
    // The filename is not checked here. Null or empty strings go straight to the control, and any
    // failure comes back as its return value or as an exception from the COM call.
    bool ret = ocx.LoadDocument(filename);
    return ret;
  }
  public virtual bool LoadDocumentAndEmptyStudiables(string filename)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("LoadDocumentAndEmptyStudiables", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.LoadDocumentAndEmptyStudiables(filename);
    return ret;
  }
  /// <summary>
  /// Returns nothing, so a failure can reach the caller only as an exception raised by the COM
  /// call.
  /// </summary>
  public virtual void SaveDocument(string filename)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("SaveDocument", ActiveXInvokeKind.MethodInvoke);
    ocx.SaveDocument(filename);
  }
  public virtual bool SaveModifiedDocument()
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("SaveModifiedDocument", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.SaveModifiedDocument();
    return ret;
  }
  /// <summary>
  /// kSection is passed through untouched. This class does no pairing or validation of section
  /// names between SaveUIState and RestoreUIState.
  /// </summary>
  public virtual void SaveUIState(string kSection)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("SaveUIState", ActiveXInvokeKind.MethodInvoke);
    ocx.SaveUIState(kSection);
  }
  public virtual void RestoreUIState(string kSection)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("RestoreUIState", ActiveXInvokeKind.MethodInvoke);
    ocx.RestoreUIState(kSection);
  }
  /// <summary>
  /// The LoadStudiable variants differ only in name and in the extra layerIndex that LoadStudiable2
  /// forwards. The enum arguments reach the control exactly as received.
  /// </summary>
  public virtual bool LoadStudiable(string filename, mountainsLib.FileFormat fileFormat, mountainsLib.MultiLayerOpeningMode openingMode)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("LoadStudiable", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.LoadStudiable(filename, fileFormat, openingMode);
    return ret;
  }
  public virtual bool LoadStudiableWithoutCreatingDefaultStudy(string filename, mountainsLib.FileFormat fileFormat, mountainsLib.MultiLayerOpeningMode openingMode)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("LoadStudiableWithoutCreatingDefaultStudy", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.LoadStudiableWithoutCreatingDefaultStudy(filename, fileFormat, openingMode);
    return ret;
  }
  public virtual bool LoadStudiable2(string filename, mountainsLib.FileFormat fileFormat, mountainsLib.MultiLayerOpeningMode openingMode, int layerIndex)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("LoadStudiable2", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.LoadStudiable2(filename, fileFormat, openingMode, layerIndex);
    return ret;
  }
  /// <summary>
  /// pStudiable is a COM interface reference passed straight through, and a null reference is not
  /// rejected here.
  /// </summary>
  public virtual bool LoadStudiableWithStudiable(mountainsLib.IStudiable pStudiable, bool bCreateDefaultStudy)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("LoadStudiableWithStudiable", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.LoadStudiableWithStudiable(pStudiable, bCreateDefaultStudy);
    return ret;
  }
  public virtual bool SaveStudiable(string filename, int studiableID, mountainsLib.FileFormat fileFormat)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("SaveStudiable", ActiveXInvokeKind.MethodInvoke);
    // studiableID is forwarded unchanged. This class never checks it against any list of
    // studiables.
    bool ret = ocx.SaveStudiable(filename, studiableID, fileFormat);
    return ret;
  }
  public virtual bool SubstituteStudiable(string filename, int studiableID, mountainsLib.FileFormat fileFormat, mountainsLib.MultiLayerOpeningMode openingMode)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("SubstituteStudiable", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.SubstituteStudiable(filename, studiableID, fileFormat, openingMode);
    return ret;
  }
  public virtual bool SubstituteStudiable2(string filename, int studiableID, mountainsLib.FileFormat fileFormat, mountainsLib.MultiLayerOpeningMode openingMode, int layerIndex)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("SubstituteStudiable2", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.SubstituteStudiable2(filename, studiableID, fileFormat, openingMode, layerIndex);
    return ret;
  }
  /// <summary>
  /// The UsingName variants identify the target by studiableName instead of studiableID. Otherwise
  /// they forward their arguments the same way.
  /// </summary>
  public virtual bool SubstituteStudiableUsingName(string filename, string studiableName, mountainsLib.FileFormat fileFormat, mountainsLib.MultiLayerOpeningMode openingMode, int layerIndex)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("SubstituteStudiableUsingName", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.SubstituteStudiableUsingName(filename, studiableName, fileFormat, openingMode, layerIndex);
    return ret;
  }
  public virtual bool SubstituteStudiableWithStudiable(mountainsLib.IStudiable pStudiable, int studiableID)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("SubstituteStudiableWithStudiable", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.SubstituteStudiableWithStudiable(pStudiable, studiableID);
    return ret;
  }
  public virtual bool SubstituteStudiableWithStudiableUsingName(mountainsLib.IStudiable pStudiable, string studiableName)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("SubstituteStudiableWithStudiableUsingName", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.SubstituteStudiableWithStudiableUsingName(pStudiable, studiableName);
    return ret;
  }
  public virtual bool ApplyTemplate(string templatefilename, bool showOperatorDlg)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("ApplyTemplate", ActiveXInvokeKind.MethodInvoke);
    // showOperatorDlg is passed to the control as given. Whether a dialog appears is decided
    // there, not here.
    bool ret = ocx.ApplyTemplate(templatefilename, showOperatorDlg);
    return ret;
  }
  public virtual bool ApplyMinidoc(string minidocFilename, int studiableID)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("ApplyMinidoc", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.ApplyMinidoc(minidocFilename, studiableID);
    return ret;
  }
  public virtual bool ApplyCommandFile(string commandfilename)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("ApplyCommandFile", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.ApplyCommandFile(commandfilename);
    return ret;
  }
  public virtual bool ApplyCommand(string command)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("ApplyCommand", ActiveXInvokeKind.MethodInvoke);
    // command is sent to the control as given. This wrapper neither parses nor escapes it.
    bool ret = ocx.ApplyCommand(command);
    return ret;
  }
  public virtual void Print()
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("Print", ActiveXInvokeKind.MethodInvoke);
    ocx.Print();
  }
  public virtual void ShowUIElement(mountainsLib.UIElement element, bool show)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("ShowUIElement", ActiveXInvokeKind.MethodInvoke);
    ocx.ShowUIElement(element, show);
  }
  public virtual bool GetUIElementVisibility(mountainsLib.UIElement element)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("GetUIElementVisibility", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.GetUIElementVisibility(element);
    return ret;
  }
  public virtual void RefreshUIElement(mountainsLib.UIElement element)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("RefreshUIElement", ActiveXInvokeKind.MethodInvoke);
    ocx.RefreshUIElement(element);
  }
  public virtual bool DoIdle(int lCount)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("DoIdle", ActiveXInvokeKind.MethodInvoke);
    // lCount is forwarded unchanged, and the control's bool result is returned as is.
    bool ret = ocx.DoIdle(lCount);
    return ret;
  }
  public virtual void InvokeHelp()
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("InvokeHelp", ActiveXInvokeKind.MethodInvoke);
    ocx.InvokeHelp();
  }
  public virtual bool ChangeSpyFilefolder(string newSpyDir)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("ChangeSpyFilefolder", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.ChangeSpyFilefolder(newSpyDir);
    return ret;
  }
  public virtual bool ActivateMenu(mountainsLib.UIElement element)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("ActivateMenu", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.ActivateMenu(element);
    return ret;
  }
  public virtual bool RunAutomatedTests()
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("RunAutomatedTests", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.RunAutomatedTests();
    return ret;
  }
  public virtual bool RunAllAutomatedTests()
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("RunAllAutomatedTests", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.RunAllAutomatedTests();
    return ret;
  }
  public virtual bool ChangeCommandFileToCheckName(string newCommandFileName)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("ChangeCommandFileToCheckName", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.ChangeCommandFileToCheckName(newCommandFileName);
    return ret;
  }
  public virtual bool PrintAsPDF(string pdfFileName)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("PrintAsPDF", ActiveXInvokeKind.MethodInvoke);
    // Convenience overload that calls the control with a fixed 600 for the resolution and true for
    // opening the generated file. PrintAsPDF("a.pdf") therefore does the same as
    // PrintAsPDF("a.pdf", 600, true).
    bool ret = ocx.PrintAsPDF(pdfFileName, 600, true);
    return ret;
  }
  /// <summary>
  /// Both overloads report the same method name in their exception, so the message alone does not
  /// tell which one was called.
  /// </summary>
  public virtual bool PrintAsPDF(string pdfFileName, int nResolutionDPI, bool openGeneratedFile)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("PrintAsPDF", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.PrintAsPDF(pdfFileName, nResolutionDPI, openGeneratedFile);
    return ret;
  }
  public virtual bool RunAutomatedTest(string sXMLTestFilename)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("RunAutomatedTest", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.RunAutomatedTest(sXMLTestFilename);
    return ret;
  }
  public virtual bool ChangePaneMode(int nPaneModeType)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("ChangePaneMode", ActiveXInvokeKind.MethodInvoke);
    // nPaneModeType is a plain int, not an enum, so any integer reaches the control unchanged.
    bool ret = ocx.ChangePaneMode(nPaneModeType);
    return ret;
  }
  public virtual bool OpenStudy(int nStudyID)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("OpenStudy", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.OpenStudy(nStudyID);
    return ret;
  }
  public virtual bool DisplayStudyInFullScreen(int nStudyID, bool bDisplayInFullScreen)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("DisplayStudyInFullScreen", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.DisplayStudyInFullScreen(nStudyID, bDisplayInFullScreen);
    return ret;
  }
  public virtual bool NewTextReserve(string text, double dPercentWidth, out int nReserveId)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("NewTextReserve", ActiveXInvokeKind.MethodInvoke);
    // nReserveId is an out parameter filled by the control. If ocx is null, the exception is
    // thrown first and the caller's variable is never assigned.
    bool ret = ocx.NewTextReserve(text, dPercentWidth, out nReserveId);
    return ret;
  }
  /// <summary>
  /// Takes a reserve id, such as one returned by NewTextReserve, and forwards it without checking
  /// that it exists.
  /// </summary>
  public virtual bool ModifyTextReserve(string text, int nReserveId)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("ModifyTextReserve", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.ModifyTextReserve(text, nReserveId);
    return ret;
  }
  public virtual void EnableErrorMessages(bool bEnable)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("EnableErrorMessages", ActiveXInvokeKind.MethodInvoke);
    // The flag goes only to the control. It does not change how this class reports its own
    // InvalidActiveXStateException.
    ocx.EnableErrorMessages(bEnable);
  }
  public virtual bool ApplyTemplate2(string templatefilename, mountainsLib.CoTemplatePostTreatment pTemplatePostTreatment)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("ApplyTemplate2", ActiveXInvokeKind.MethodInvoke);
    // pTemplatePostTreatment is a COM object passed by reference. A null value is not rejected by
    // this wrapper.
    bool ret = ocx.ApplyTemplate2(templatefilename, pTemplatePostTreatment);
    return ret;
  }
  public virtual bool ApplyTemplateOnFolder(mountainsLib.CoTemplateOnFolder pTemplateOnfolderInfo, mountainsLib.CoTemplatePostTreatment pTemplatePostTreatment)
  {
    if (ocx == null)
        throw new InvalidActiveXStateException("ApplyTemplateOnFolder", ActiveXInvokeKind.MethodInvoke);
    bool ret = ocx.ApplyTemplateOnFolder(pTemplateOnfolderInfo, pTemplatePostTreatment);
    return ret;
  }
  /// <summary>
  /// AxHost calls this override when it wants events from the control. It builds the sink around
  /// this control and registers it with the control's IMountainsEvents connection point.
  /// </summary>
  protected override void CreateSink()
  {
    // Any failure here is swallowed. The control still answers properties and methods, but no
    // event arrives and cookie stays null.
    try {
      eventMulticaster = new AxMountainXEventMulticaster(this);
      // The connection point is looked up on ocx, so this needs AttachInterfaces to have set ocx
      // first. Otherwise the connection cannot be made and the catch below takes over.
      cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(mountainsLib.IMountainsEvents));
    } catch (Exception) {
    }
  }
  /// <summary>
  /// AxHost calls this override to tear down the event connection made by CreateSink.
  /// </summary>
  protected override void DetachSink()
  {
    try {
      // If CreateSink failed, cookie is null and this call throws. That exception, like any
      // failure to disconnect, is caught and ignored.
      cookie.Disconnect();
    } catch (Exception) {
    }
  }
  /// <summary>
  /// AxHost calls this once the underlying control exists. It is the only place in this class where
  /// ocx is assigned.
  /// </summary>
  protected override void AttachInterfaces()
  {
    try {
      // GetOcx returns the control's object, and the cast obtains its IMountains interface. If
      // either step throws, the exception is swallowed and ocx keeps its previous value, null on
      // the first call. Later calls then raise InvalidActiveXStateException instead.
      ocx = (mountainsLib.IMountains)GetOcx();
    } catch (Exception) {
    }
  }
}

}
