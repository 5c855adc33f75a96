/*
 * Declares a dispatch-only COM interface for driving a native application object: creating,
 * loading and saving documents; loading or substituting studiables from files or from other
 * studiable objects; applying templates, minidocs, command files and commands; controlling UI
 * elements and printing; and reading version numbers and sub-objects. The runtime supplies the
 * implementation. Each member call becomes an IDispatch::Invoke on the wrapped object, addressed
 * only by the member's DispId, with arguments converted to VARIANTs. Most methods return a bool,
 * and nine return nothing.
 */
namespace mountainsLib {
    using global::System.Runtime.CompilerServices;
    using global::System.Runtime.InteropServices;
    /// <summary>
    /// InterfaceIsIDispatch means no vtable is used, so member order here does not matter. Each
    /// DispId must match the native object, since a wrong one invokes another member or fails with
    /// a COMException. Within this interface every DispId is distinct, and they follow no order and
    /// leave gaps, such as 15 to 18.
    /// </summary>
    [ComImport, Guid("8b5adabb-0011-4180-a7d8-f6a484279078"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface IMountains {
        /// <summary>
        /// A negative DispId falls in the range OLE reserves for standard members, as does
        /// Caption's; all other members here use positive ids.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(-552)]
        void AboutBox();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        bool NewDocument();
        /// <summary>
        /// NewDocumentEx adds the bool that NewDocument lacks. Through IDispatch a C# bool travels
        /// as a VT_BOOL VARIANT, so true reaches the server as -1 and false as 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        bool NewDocumentEx([In] bool ShowDlgIfModified);
        /// <summary>
        /// Every string parameter marked BStr is converted to a BSTR for the call and released by
        /// the marshaler afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        bool LoadDocument([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(14)]
        bool LoadDocumentAndEmptyStudiables([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void SaveDocument([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        bool SaveModifiedDocument();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(50)]
        void SaveUIState([In, MarshalAs(UnmanagedType.BStr)] string kSection);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(51)]
        void RestoreUIState([In, MarshalAs(UnmanagedType.BStr)] string kSection);
        /// <summary>
        /// LoadStudiable, its variants and the three file-based Substitute methods share the
        /// FileFormat and MultiLayerOpeningMode enum arguments, which cross as integer VARIANTs.
        /// LoadStudiable2, SubstituteStudiable2 and SubstituteStudiableUsingName add an int
        /// layerIndex to the same list.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        bool LoadStudiable([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] FileFormat FileFormat, [In] MultiLayerOpeningMode openingMode);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(61)]
        bool LoadStudiableWithoutCreatingDefaultStudy([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] FileFormat FileFormat, [In] MultiLayerOpeningMode openingMode);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(40)]
        bool LoadStudiable2([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] FileFormat FileFormat, [In] MultiLayerOpeningMode openingMode, [In] int layerIndex);
        /// <summary>
        /// Takes a studiable object rather than a file name. MarshalAs Interface sends it as a COM
        /// interface pointer, so any managed object passed here must be exposable to COM as
        /// IStudiable.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(64)]
        bool LoadStudiableWithStudiable([In, MarshalAs(UnmanagedType.Interface)] IStudiable pStudiable, [In] bool bCreateDefaultStudy);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        bool SaveStudiable([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] int studiableID, [In] FileFormat FileFormat);
        /// <summary>
        /// SaveStudiable and the Substitute methods locate their target by an int studiableID. The
        /// UsingName variants take a studiable name string in that place instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(34)]
        bool SubstituteStudiable([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] int studiableID, [In] FileFormat FileFormat, [In] MultiLayerOpeningMode openingMode);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(41)]
        bool SubstituteStudiable2([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] int studiableID, [In] FileFormat FileFormat, [In] MultiLayerOpeningMode openingMode, [In] int layerIndex);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(75)]
        bool SubstituteStudiableUsingName([In, MarshalAs(UnmanagedType.BStr)] string filename, [In, MarshalAs(UnmanagedType.BStr)] string studiableName, [In] FileFormat FileFormat, [In] MultiLayerOpeningMode openingMode, [In] int layerIndex);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(58)]
        bool SubstituteStudiableWithStudiable([In, MarshalAs(UnmanagedType.Interface)] IStudiable pStudiable, [In] int studiableID);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(74)]
        bool SubstituteStudiableWithStudiableUsingName([In, MarshalAs(UnmanagedType.Interface)] IStudiable pStudiable, [In, MarshalAs(UnmanagedType.BStr)] string studiableName);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(20)]
        bool ApplyTemplate([In, MarshalAs(UnmanagedType.BStr)] string templatefilename, [In] bool showOperatorDlg);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(65)]
        bool ApplyMinidoc([In, MarshalAs(UnmanagedType.BStr)] string minidocFilename, [In] int studiableID);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(29)]
        bool ApplyCommandFile([In, MarshalAs(UnmanagedType.BStr)] string commandfilename);
        /// <summary>
        /// ApplyCommand takes the command text itself, whereas ApplyCommandFile takes a file name.
        /// Neither string is examined on the managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(30)]
        bool ApplyCommand([In, MarshalAs(UnmanagedType.BStr)] string command);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(31)]
        void Print();
        /// <summary>
        /// ShowUIElement, GetUIElementVisibility, RefreshUIElement and ActivateMenu all pick their
        /// target with the same UIElement enum, passed by value.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        void ShowUIElement([In] UIElement element, [In] bool Show);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
        bool GetUIElementVisibility([In] UIElement element);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(36)]
        void RefreshUIElement([In] UIElement element);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(27)]
        bool DoIdle([In] int lCount);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(37)]
        void InvokeHelp();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(38)]
        bool ChangeSpyFilefolder([In, MarshalAs(UnmanagedType.BStr)] string newSpyDir);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(43)]
        bool ActivateMenu([In] UIElement element);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(45)]
        bool RunAutomatedTests();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(73)]
        bool RunAllAutomatedTests();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(46)]
        bool ChangeCommandFileToCheckName([In, MarshalAs(UnmanagedType.BStr)] string newCommandFileName);
        /// <summary>
        /// The defaults are C# optional parameters filled in by the caller's compiler, not by the
        /// server. PrintAsPDF("out.pdf") sends 600 and true, and changing these values here only
        /// affects callers compiled afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(53)]
        bool PrintAsPDF([In, MarshalAs(UnmanagedType.BStr)] string pdfFileName, [In] int nResolutionDPI = 600, [In] bool OpenGeneratedFile = true);
        [DispId(59), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool RunAutomatedTest([In, MarshalAs(UnmanagedType.BStr)] string sXMLTestFilename);
        [DispId(60), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool ChangePaneMode([In] int nPaneModeType);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(62)]
        bool OpenStudy([In] int nStudyID);
        [DispId(63), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool DisplayStudyInFullScreen([In] int nStudyID, bool bDisplayInFullScreen);
        /// <summary>
        /// The out int is passed by reference, so nReserveId receives whatever the server writes.
        /// ModifyTextReserve takes an int of the same name as its second argument.
        /// </summary>
        [DispId(68), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool NewTextReserve([In, MarshalAs(UnmanagedType.BStr)] string text, [In] double dPercentWidth, out int nReserveId);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(69)]
        bool ModifyTextReserve([In, MarshalAs(UnmanagedType.BStr)] string text, [In] int nReserveId);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(70)]
        void EnableErrorMessages([In] bool bEnable);
        /// <summary>
        /// ApplyTemplate2 and ApplyTemplateOnFolder take CoTemplatePostTreatment and
        /// CoTemplateOnFolder objects marshaled as interface pointers. Callers must create and fill
        /// those objects before the call rather than pass plain values.
        /// </summary>
        [DispId(71), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool ApplyTemplate2([In, MarshalAs(UnmanagedType.BStr)] string templatefilename, [In, MarshalAs(UnmanagedType.Interface)] CoTemplatePostTreatment pTemplatePostTreatment);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(72)]
        bool ApplyTemplateOnFolder([In, MarshalAs(UnmanagedType.Interface)] CoTemplateOnFolder pTemplateOnfolderInfo, [In, MarshalAs(UnmanagedType.Interface)] CoTemplatePostTreatment pTemplatePostTreatment);
        [DispId(76), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool SaveXMLEnumFeatureFile();
        /// <summary>
        /// Properties AxMountainX reads and writes, with the DispIds it gives them.
        /// </summary>
        [DispId(19)]
        UserInterfaceMode UIMode { get; [param: In] set; }
        /// <summary>
        /// A property's get and set share one DispId and are invoked as DISPATCH_PROPERTYGET and
        /// DISPATCH_PROPERTYPUT under it. [param: In] marks the setter's value as input only.
        /// </summary>
        [DispId(28)]
        bool EnableOnIdleTimer { get; [param: In] set; }
        [DispId(35)]
        UserMode UserMode { get; [param: In] set; }
        [DispId(42)]
        bool EnableCommandFileTimer { get; [param: In] set; }
        [DispId(44)]
        bool RunningCommandFileHidden { get; [param: In] set; }
        [DispId(52)]
        bool EnableRibbonFrameTheme { get; [param: In] set; }
        [DispId(57)]
        bool EnableRestoreSettings { get; [param: In] set; }
        /// <summary>
        /// This property and every one after it are get-only, so an assignment to any of them does
        /// not compile.
        /// </summary>
        [DispId(-518)]
        string Caption { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(67)]
        string SpyFileName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(32)]
        IPreferences Preferences { [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Typed as the base IMntDocument. To reach members such as Locked or FilePath, a caller
        /// casts the result to IMntDocument2. On a COM object that cast performs a QueryInterface
        /// and throws InvalidCastException if the document does not expose that interface.
        /// </summary>
        [DispId(33)]
        IMntDocument Document { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(56)]
        IAcquisition Acquisition { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(66)]
        IMinidocs Minidocs { [return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// Each version part is its own int property, so reading a full version takes four separate
        /// Invoke calls. Comparisons must order the parts: major 8 with minor 2 sorts after major 7
        /// with minor 9, even though 2 is less than 9.
        /// </summary>
        [DispId(6)]
        int MajorVersion { get; }
        [DispId(7)]
        int MinorVersion { get; }
        [DispId(8)]
        int RevisionNumber { get; }
        [DispId(9)]
        int BuildNumber { get; }
    }
}
