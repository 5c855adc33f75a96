namespace mountainsLib
{
    using System.Runtime.InteropServices;

    public enum StudiableSelection
    {
        STUDIABLE_SELECTION_CURRENT = 0,
        /// <summary>
        /// Negative values pick a studiable other than the current one; 0 is the current one. Keep
        /// these values fixed because they cross the COM boundary as plain integers.
        /// </summary>
        STUDIABLE_SELECTION_IGNORE = -1,
        STUDIABLE_SELECTION_LAST_FROM_DISK = -2,
        STUDIABLE_SELECTION_LAST = -3,
    }

    /// <summary>
    /// Pack=8 with two doubles gives a 16-byte layout with no padding; field order must match the
    /// native side because the marshaller copies fields in declaration order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct T2DParametricValue
    {
        // Champs
        public double x;
        public double y;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct TDONGLEINFOS
    {
        // Champs
        public uint serial;
        public int product;
        public int partner;
        public int version;
        public int demonstration;
    }

    /// <summary>
    /// The int flags between the doubles get padding under Pack=8: SensitivitySet is followed by 4
    /// bytes so SpringConstant starts on an 8-byte boundary. Reordering or adding fields changes
    /// every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8), Guid("756B28B2-7569-4210-AD06-44A52F9665D0")]
    public struct TForceVolumeProperties
    {
        // Champs
        public double Sensitivity;
        /// <summary>
        /// Read as a flag for whether Sensitivity holds a value; the int type keeps the native
        /// 4-byte size instead of a 1-byte bool.
        /// </summary>
        public int SensitivitySet;
        public double SpringConstant;
        public int SpringConstantSet;
        public int bNormalized;
        public int bOutOfLimits;
        public int bRetouched;
        public TVEC2D vAppoachCurveOrigin;
        public TVEC2D vRetractCurveOrigin;
    }

    /// <summary>
    /// nStartIndex and nCount mark a run of sections in a shared array; the run covers nStartIndex
    /// to nStartIndex + nCount - 1, so nCount of 0 is an empty group.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct TGroupOfSections
    {
        // Champs
        public int nStartIndex;
        public int nCount;
        public int bIsClosed;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct TSectionOfParametric
    {
        // Champs
        public int nStartIndex;
        public int nCount;
    }

    /// <summary>
    /// Each field is an index into a point array rather than a coordinate.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct TTriangle
    {
        // Champs
        public int point1;
        public int point2;
        public int point3;
    }

    [StructLayout(LayoutKind.Sequential, Pack=8), Guid("4C2572CE-131B-4BB7-8631-5320DD474525")]
    public struct TVEC2D
    {
        // Champs
        public double x;
        public double y;
    }

    [StructLayout(LayoutKind.Sequential, Pack=8), Guid("70E847A1-3BAE-4DF4-9813-C742A493704C")]
    public struct TVEC3D
    {
        // Champs
        public double x;
        public double y;
        public double z;
    }

    public enum TemplateDirectoryFileSelectionType
    {
        //
        // Summary:
        //     Selection all *.third files.
        kFileSelectionAll,
        //
        // Summary:
        //     Selection only *.third files compatible with the opened template.
        kFileSelectionCompatible,
        //
        // Summary:
        //     Selection *.third files which class matches the type Mask (see tmTemplateFileMask).
        kFileSelectionMask,
        //
        // Summary:
        //     Selection *.third files which class matches the type Extrension (see tmTemplateFileExtension).
        kFileSelectionExtension,
    }

    public enum ToleranceType
    {
        //
        // Summary:
        //     Two values are defined for the tolerance: -tole et +tole, the value depends
        //     on the particular element.
        kTwoValuesTolerance,
        //
        // Summary:
        //     only the variation of a given value is taken account.
        kValueVariationTolerance,
        //
        // Summary:
        //     No tolerance defined.
        kNoTolerance,
        //
        // Summary:
        //     First value of the ENUM.
        kFirstToleranceType = 0,
        //
        // Summary:
        //     Last value of the ENUM.
        kLastToleranceType = 2,
    }

    /// <summary>
    /// Values are not contiguous (5, 8, 9 and 201 are unused); do not iterate over this enum by
    /// range or treat the value as an index.
    /// </summary>
    public enum UIElement
    {
        //
        // Summary:
        //     The File Explorer.
        UI_EXPLORER = 1,
        //
        // Summary:
        //     The studiable viewer.
        UI_PAGE_VIEWER = 2,
        //
        // Summary:
        //     The Workflow Analysis panel.
        UI_WORKFLOW_ANALYSIS = 3,
        //
        // Summary:
        //     The History View panel.
        UI_TREE_STAT = 4,
        //
        // Summary:
        //     The Toolbar of Shortcuts.
        UI_SHORTCUT_PANEL = 6,
        //
        // Summary:
        //     The Results Manager panel.
        UI_RESULTS_MANAGER = 7,
        //
        // Summary:
        //     The status bar.
        UI_STATUS_BAR = 10,
        //
        // Summary:
        //     The ribbon.
        UI_RIBBON_BAR = 200,
        //
        // Summary:
        //     The \'Edit\' ribbon tab.
        UI_RIBBON_EDIT = 202,
        //
        // Summary:
        //     The \'Studiables\' ribbon tab.
        UI_RIBBON_STUDIABLES = 203,
        //
        // Summary:
        //     The \'Operators\' ribbon tab.
        UI_RIBBON_OPERATORS = 204,
        //
        // Summary:
        //     The \'Studies\' ribbon tab.
        UI_RIBBON_STUDIES = 205,
        //
        // Summary:
        //     The \'Minidocs\' ribbon tab.
        UI_RIBBON_MINIDOCS = 206,
        //
        // Summary:
        //     The \'Statistics\' ribbon tab.
        UI_RIBBON_STATISTICS = 207,
        //
        // Summary:
        //     The \'View\' ribbon tab.
        UI_RIBBON_VIEW = 208,
        //
        // Summary:
        //     The \'Help\' ribbon tab.
        UI_RIBBON_HELP = 209,
        //
        // Summary:
        //     The \'Master Page\' ribbon tab.
        UI_RIBBON_MASTER_PAGE = 210,
        //
        // Summary:
        //     The \'Acquisition\' ribbon tab.
        UI_RIBBON_ACQUISITION = 211,
        //
        // Summary:
        //     The \'Production\' ribbon tab.
        UI_RIBBON_PRODUCTION = 212,
    }

    public enum UserInterfaceMode
    {
        //
        // Summary:
        //     Document mode.
        UI_DOCUMENT = 0,
        //
        // Summary:
        //     Screen.
        UI_SCREEN = 1,
        //
        // Summary:
        //     Page.
        UI_PAGE = 2,
    }

    public enum UserMode
    {
        //
        // Summary:
        //     Select all features.
        UM_EXPERT = 1,
        //
        // Summary:
        //     Select features for Production use only.
        UM_PRODUCTION = 2,
        //
        // Summary:
        //     Select features for automated use only.
        UM_AUTOMATED = 3,
        //
        // Summary:
        //     Select features for restricted use only.
        UM_RESTRICTED = 4,
        //
        // Summary:
        //     People who create documents but do not create new studies views.
        UM_SCREEN_USER = 5,
        //
        // Summary:
        //     People who create new study views.
        UM_SCREEN_AUTHOR = 6,
        //
        // Summary:
        //     Minidoc user mode.
        UM_MINIDOC = 7,
    }

    /// <summary>
    /// abData is a pointer-sized field, so the struct is 8 bytes in a 32-bit process and 12 in a
    /// 64-bit one with Pack=4; clSize gives the byte count the pointer refers to.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4), ComConversionLoss]
    public struct _BYTE_BLOB
    {
        // Champs
        public uint clSize;
        /// <summary>
        /// Conversion loss means the pointer target is not marshalled; the caller reads or frees
        /// the clSize bytes at abData itself.
        /// </summary>
        [ComConversionLoss]
        public nint abData;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _RemotableHandle
    {
        // Champs
        public int fContext;
        public __MIDL_IWinTypes_0009 u;
    }

    /// <summary>
    /// Both fields sit at offset 0, so hInproc and hRemote are two views of the same four bytes;
    /// writing one overwrites the other.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack=4)]
    public struct __MIDL_IWinTypes_0009
    {
        // Champs
        [FieldOffset(0)]
        public int hInproc;
        [FieldOffset(0)]
        public int hRemote;
    }

    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct _userHBITMAP
    {
        // Champs
        public int fContext;
        public __MIDL_IWinTypes_0007 u;
    }

    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct _userHENHMETAFILE
    {
        // Champs
        public int fContext;
        public __MIDL_IWinTypes_0006 u;
    }

    /// <summary>
    /// Members have no explicit values and so run from 0 (kFileError) to 5; inserting a member in
    /// the middle shifts the codes the native side returns.
    /// </summary>
    public enum eFS
    {
        //
        // Summary:
        //     An error occurs while opening the file. The error value is stored internally.
        //     Use CFastStudy_CFastStudy_GetLastFileOpenErrorStr To get the error message.
        kFileError,
        //
        // Summary:
        //     Open and recompose the study.
        kFileOK,
        //
        // Summary:
        //     The \'Open File\' dialog box was cancelled by the user.
        kFileCancel,
        //
        // Summary:
        //     The study is unknown or not supported. It is not been possible to reconstitute
        //     it.
        kFileUnsupportedType,
        //
        // Summary:
        //     Computer memory overflow. Close some opened study views or free up the memory.
        kFileMemoryException,
        //
        // Summary:
        //     The preview is not available because only a part of the study is opened.
        kFilePreviewUnavailable,
    }
}
