/*
 * Binds to the application's COM automation object. Constructing this ComImport class activates
 * the object registered under its GUID. Every method, property and event is extern, so all
 * behavior lives in that object. ClassInterfaceType.None adds no class interface of its own, and
 * events attach through the IMountainsEvents source. The members cover the document lifecycle,
 * loading and substituting studiables by id, name or object, templates and command files, UI
 * elements, printing, automated tests and text reserves. TypeLibType 34 is FCanCreate plus
 * FControl.
 */
namespace mountainsLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComSourceInterfaces takes a null-separated list of names ended by a double null, which is
    /// why the interface name is followed by two \0 characters.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport, TypeLibType((short) 34), ComSourceInterfaces("mountainsLib.IMountainsEvents\0\0"), Guid("B55C9B36-8A0F-463A-B367-9926963F08F7")]
    public class MountainXClass : MountainX, IMountains, IMountainsEvents_Event
    {
        /// <summary>
        /// DispId -552 is the standard OLE about-box id, so a container that invokes that standard
        /// id reaches this method.
        /// </summary>
        [DispId(-552), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AboutBox();
        [DispId(43), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ActivateMenu([In] UIElement element);
        /// <summary>
        /// Runs one command given as text, while ApplyCommandFile takes a file name instead; both
        /// strings cross to the object as BSTRs.
        /// </summary>
        [DispId(30), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ApplyCommand([In, MarshalAs(UnmanagedType.BStr)] string command);
        [DispId(29), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ApplyCommandFile([In, MarshalAs(UnmanagedType.BStr)] string commandfilename);
        /// <summary>
        /// The studiableID picks which loaded studiable the minidoc is applied to; SaveStudiable
        /// and SubstituteStudiable take the same kind of id.
        /// </summary>
        [DispId(65), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ApplyMinidoc([In, MarshalAs(UnmanagedType.BStr)] string minidocFilename, [In] int studiableID);
        /// <summary>
        /// There are three template entry points. This one only toggles the operator dialog,
        /// ApplyTemplate2 takes a post-treatment object, and ApplyTemplateOnFolder takes folder
        /// settings plus that post-treatment object, both passed as interface pointers.
        /// </summary>
        [DispId(20), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ApplyTemplate([In, MarshalAs(UnmanagedType.BStr)] string templatefilename, [In] bool showOperatorDlg);
        [DispId(0x47), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ApplyTemplate2([In, MarshalAs(UnmanagedType.BStr)] string templatefilename, [MarshalAs(UnmanagedType.Interface), In] CoTemplatePostTreatment pTemplatePostTreatment);
        [DispId(0x48), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ApplyTemplateOnFolder([MarshalAs(UnmanagedType.Interface), In] CoTemplateOnFolder pTemplateOnfolderInfo, [MarshalAs(UnmanagedType.Interface), In] CoTemplatePostTreatment pTemplatePostTreatment);
        [DispId(46), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ChangeCommandFileToCheckName([In, MarshalAs(UnmanagedType.BStr)] string newCommandFileName);
        [DispId(60), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ChangePaneMode([In] int nPaneModeType);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(38)]
        public virtual extern bool ChangeSpyFilefolder([In, MarshalAs(UnmanagedType.BStr)] string newSpyDir);
        /// <summary>
        /// Takes a study id, as OpenStudy does, not a studiable id; the flag gives the wanted
        /// full-screen state.
        /// </summary>
        [DispId(63), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool DisplayStudyInFullScreen([In] int nStudyID, bool bDisplayInFullScreen);
        [DispId(27), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool DoIdle([In] int lCount);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(70)]
        public virtual extern void EnableErrorMessages([In] bool bEnable);
        /// <summary>
        /// Paired by argument with ShowUIElement and RefreshUIElement, which take the same
        /// UIElement value.
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool GetUIElementVisibility([In] UIElement element);
        [DispId(37), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void InvokeHelp();
        /// <summary>
        /// Loads a document from a file name; LoadDocumentAndEmptyStudiables takes the same single
        /// argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2)]
        public virtual extern bool LoadDocument([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(14)]
        public virtual extern bool LoadDocumentAndEmptyStudiables([In, MarshalAs(UnmanagedType.BStr)] string filename);
        /// <summary>
        /// The LoadStudiable family differs in its extra arguments. LoadStudiable2 adds a layer
        /// index. LoadStudiableWithoutCreatingDefaultStudy and the bCreateDefaultStudy flag of
        /// LoadStudiableWithStudiable control whether a default study is made.
        /// LoadStudiableWithStudiable takes an IStudiable object instead of a file.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool LoadStudiable([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] FileFormat FileFormat, [In] MultiLayerOpeningMode openingMode);
        [DispId(40), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool LoadStudiable2([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] FileFormat FileFormat, [In] MultiLayerOpeningMode openingMode, [In] int layerIndex);
        [DispId(61), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool LoadStudiableWithoutCreatingDefaultStudy([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] FileFormat FileFormat, [In] MultiLayerOpeningMode openingMode);
        [DispId(64), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool LoadStudiableWithStudiable([In, MarshalAs(UnmanagedType.Interface)] IStudiable pStudiable, [In] bool bCreateDefaultStudy);
        /// <summary>
        /// Changes the text of the reserve whose id is given; NewTextReserve hands back such an id.
        /// </summary>
        [DispId(69), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool ModifyTextReserve([In, MarshalAs(UnmanagedType.BStr)] string text, [In] int nReserveId);
        [DispId(1), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool NewDocument();
        [DispId(12), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool NewDocumentEx([In] bool ShowDlgIfModified);
        /// <summary>
        /// The width is a percentage passed as a double, and the new reserve's id comes back
        /// through nReserveId for later use with ModifyTextReserve.
        /// </summary>
        [DispId(68), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool NewTextReserve([In, MarshalAs(UnmanagedType.BStr)] string text, [In] double dPercentWidth, out int nReserveId);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(62)]
        public virtual extern bool OpenStudy([In] int nStudyID);
        [DispId(0x1f), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void Print();
        /// <summary>
        /// Calling PrintAsPDF(name) passes 600 dpi and true. Optional values bind at the call site
        /// from the static type, so a call made through IMountains uses that interface's defaults,
        /// not these.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x35)]
        public virtual extern bool PrintAsPDF([In, MarshalAs(UnmanagedType.BStr)] string pdfFileName, [In] int nResolutionDPI = 600, [In] bool OpenGeneratedFile = true);
        [DispId(36), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void RefreshUIElement([In] UIElement element);
        /// <summary>
        /// There are three test runners: RunAllAutomatedTests and RunAutomatedTests take no
        /// arguments, while RunAutomatedTest runs one XML test file named by path.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(73)]
        public virtual extern bool RunAllAutomatedTests();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(59)]
        public virtual extern bool RunAutomatedTest([In, MarshalAs(UnmanagedType.BStr)] string sXMLTestFilename);
        [DispId(0x2d), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool RunAutomatedTests();
        [DispId(13), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool SaveModifiedDocument();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(76)]
        public virtual extern bool SaveXMLEnumFeatureFile();
        /// <summary>
        /// Pairs with SaveUIState through the section name string that both take.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x33)]
        public virtual extern void RestoreUIState([In, MarshalAs(UnmanagedType.BStr)] string kSection);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(50)]
        public virtual extern void SaveUIState([In, MarshalAs(UnmanagedType.BStr)] string kSection);
        /// <summary>
        /// Returns nothing, unlike SaveStudiable and SaveModifiedDocument, so this call gives no
        /// success flag to check.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(3)]
        public virtual extern void SaveDocument([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [DispId(5), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool SaveStudiable([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] int studiableID, [In] FileFormat FileFormat);
        [DispId(10), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void ShowUIElement([In] UIElement element, [In] bool Show);
        /// <summary>
        /// The substitution variants pick the target studiable by id (SubstituteStudiable,
        /// SubstituteStudiable2 with a layer index, SubstituteStudiableWithStudiable) or by name
        /// (the two UsingName methods). They take the new data either from a file with a format and
        /// opening mode or from an IStudiable object.
        /// </summary>
        [DispId(34), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool SubstituteStudiable([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] int studiableID, [In] FileFormat FileFormat, [In] MultiLayerOpeningMode openingMode);
        [DispId(0x4b), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool SubstituteStudiableUsingName([In, MarshalAs(UnmanagedType.BStr)] string filename, [In, MarshalAs(UnmanagedType.BStr)] string studiableName, [In] FileFormat FileFormat, [In] MultiLayerOpeningMode openingMode, [In] int layerIndex);
        [DispId(41), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool SubstituteStudiable2([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] int studiableID, [In] FileFormat FileFormat, [In] MultiLayerOpeningMode openingMode, [In] int layerIndex);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x3a)]
        public virtual extern bool SubstituteStudiableWithStudiable([In, MarshalAs(UnmanagedType.Interface)] IStudiable pStudiable, [In] int studiableID);
        [DispId(0x4a), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern bool SubstituteStudiableWithStudiableUsingName([In, MarshalAs(UnmanagedType.Interface)] IStudiable pStudiable, [In, MarshalAs(UnmanagedType.BStr)] string studiableName);
        /// <summary>
        /// IMountains properties and the IMountainsEvents_Event events, supplied by the COM object.
        /// </summary>
        [DispId(19)]
        public virtual extern UserInterfaceMode UIMode { get; [param: In] set; }
        /// <summary>
        /// Each get or set of these read-write flags is a separate call into the COM object, and
        /// the setter value is passed in only.
        /// </summary>
        [DispId(28)]
        public virtual extern bool EnableOnIdleTimer { get; [param: In] set; }
        [DispId(35)]
        public virtual extern UserMode UserMode { get; [param: In] set; }
        [DispId(42)]
        public virtual extern bool EnableCommandFileTimer { get; [param: In] set; }
        [DispId(44)]
        public virtual extern bool RunningCommandFileHidden { get; [param: In] set; }
        [DispId(52)]
        public virtual extern bool EnableRibbonFrameTheme { get; [param: In] set; }
        [DispId(57)]
        public virtual extern bool EnableRestoreSettings { get; [param: In] set; }
        /// <summary>
        /// DispId -518 is the standard caption id; the value comes back as a BSTR, and no setter is
        /// exposed.
        /// </summary>
        [DispId(-518)]
        public virtual extern string Caption { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(67)]
        public virtual extern string SpyFileName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// These four getters return sub-objects as interface pointers wrapped by the runtime, and
        /// each read is its own call into the object.
        /// </summary>
        [DispId(32)]
        public virtual extern IPreferences Preferences { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(33)]
        public virtual extern IMntDocument Document { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(56)]
        public virtual extern IAcquisition Acquisition { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(66)]
        public virtual extern IMinidocs Minidocs { [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// The version comes as four separate ints, so reading the full version takes four calls.
        /// </summary>
        [DispId(6)]
        public virtual extern int MajorVersion { get; }
        [DispId(7)]
        public virtual extern int MinorVersion { get; }
        [DispId(8)]
        public virtual extern int RevisionNumber { get; }
        [DispId(9)]
        public virtual extern int BuildNumber { get; }
        /// <summary>
        /// The events are extern too: adding a handler subscribes through the IMountainsEvents
        /// source, and each delegate type fixes its handler's signature.
        /// </summary>
        public virtual extern event IMountainsEvents_OnDocumentTitleChangedEventHandler OnDocumentTitleChanged;
        public virtual extern event IMountainsEvents_OnDocumentModifiedEventHandler OnDocumentModified;
        public virtual extern event IMountainsEvents_OnStatusTextChangedEventHandler OnStatusTextChanged;
        public virtual extern event IMountainsEvents_OnSelectedStudiableChangedEventHandler OnSelectedStudiableChanged;
        public virtual extern event IMountainsEvents_OnGetFullScreenStateEventHandler OnGetFullScreenState;
        public virtual extern event IMountainsEvents_OnChangeFullScreenStateEventHandler OnChangeFullScreenState;
        public virtual extern event IMountainsEvents_OnGetRunCommandFileHiddenEventHandler OnGetRunCommandFileHidden;
        public virtual extern event IMountainsEvents_OnGetShowSplashScreenEventHandler OnGetShowSplashScreen;
        public virtual extern event IMountainsEvents_OnRunAcquisitionEventHandler OnRunAcquisition;
        public virtual extern event IMountainsEvents_OnHideLauncherSplashScreenEventHandler OnHideLauncherSplashScreen;
        public virtual extern event IMountainsEvents_OnRestartAfterSettingsRestoreEventHandler OnRestartAfterSettingsRestore;
        public virtual extern event IMountainsEvents_OnLanguageChangedEventHandler OnLanguageChanged;
        public virtual extern event IMountainsEvents_OnUnitChangedEventHandler OnUnitChanged;
        public virtual extern event IMountainsEvents_OnNewDocumentEventHandler OnNewDocument;
        public virtual extern event IMountainsEvents_OnSaveDocumentEventHandler OnSaveDocument;
        public virtual extern event IMountainsEvents_OnPrintDocumentEventHandler OnPrintDocument;
        public virtual extern event IMountainsEvents_OnTemplateAppliedEventHandler OnTemplateApplied;
        public virtual extern event IMountainsEvents_OnTemplateOnFolderAppliedEventHandler OnTemplateOnFolderApplied;
    }
}
