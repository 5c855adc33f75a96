/*
 * Declares the COM interop surface of a type library: integer-coded enums, dual interfaces whose
 * members carry DispIds, and coclasses whose extern methods have no managed body, so every call is
 * forwarded to the COM object behind them. Strings cross the boundary as BSTRs, interface pointers
 * are marshalled as COM interfaces, and loosely typed values travel as VARIANTs. Typical use is to
 * create a coclass such as the studiable factory, get interface objects from it, and then read or
 * set their properties. Since the COM side only sees numbers, enum values, DispIds and GUIDs must
 * stay unchanged.
 */
namespace mountainsLib
{
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Only the numbers cross the COM boundary, not the names, so these values must match the COM
  /// side; -1 marks an unknown add-on.
  /// </summary>
  public enum AddonType
  {
    kAddonUnknown = -1,
    kAddonOperator = 0,
    kAddonReserve = 1,
    kAddonParameter = 2,
    kAddonFileFormat = 3,
  }

  /// <summary>
  /// Numbering starts at 1 with -1 for invalid, so 0 is not a named member; an uninitialised
  /// AxisType field holds 0 and matches neither a real axis nor INVALID_AXIS.
  /// </summary>
  public enum AxisType
  {
    INVALID_AXIS = -1,
    X_AXIS = 1,
    Y_AXIS = 2,
    Z_AXIS = 3,
    T_AXIS = 4,
    Z_APPROACH_AXIS = 5,
    Z_RETRACT_AXIS = 6,
    R_AXIS = 7,
    THETA_AXIS = 8,
    W_AXIS = 9,
    P_AXIS = 10,
  }

  /// <summary>
  /// A dual interface can be called through its vtable or through IDispatch by DispId, so the
  /// member order here and each DispId must match the registered interface layout.
  /// </summary>
  [ComImport]
  [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
  [Guid("24EE9F3A-8386-403A-921C-6B226AEFB765")]
  public interface IBank
  {
    [DispId(1)]
    int count { get; }
    /// <summary>
    /// IndexerName makes the indexer appear under the name element in metadata, and DispId 2
    /// identifies it for late-bound callers.
    /// </summary>
    [IndexerName("element")]
    [DispId(2)]
    IBankItem this[[In] int index] { [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  /// <summary>
  /// StudiableType and Studiable are independent settable properties, and nothing here keeps them
  /// in agreement; AcquisitionData is a free BSTR string.
  /// </summary>
  [ComImport]
  [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
  [Guid("5CC61116-1C59-46B7-9BB0-C61E8F49059F")]
  public interface IAcquisition
  {
    [DispId(1)]
    DSStudiableType StudiableType { get; [param: In] set; }
    [DispId(2)]
    IStudiable Studiable { [return: MarshalAs(UnmanagedType.Interface)] get; [param: In, MarshalAs(UnmanagedType.Interface)] set; }
    [DispId(3)]
    string AcquisitionData { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
  }

  /// <summary>
  /// FNonExtensible means late-bound callers cannot add members at run time through IDispatch, so
  /// UpdateManager, with DispId 3, is the only callable member.
  /// </summary>
  [ComImport]
  [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
  [Guid("A07C52BE-A91E-4C70-BB1A-71B324A614A9")]
  public interface IAddonParameterHandler
  {
    [DispId(3)]
    void UpdateManager();
  }

  /// <summary>
  /// Each property is a get/set pair exposed under DispIds 1 to 5; Value is a double and UserValue
  /// an int.
  /// </summary>
  [ComImport]
  [Guid("3853FFA0-28B1-4B6A-AAB2-E60173F4375D")]
  [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
  public interface IAddonDefinition
  {
    [DispId(1)]
    string Name { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    [DispId(2)]
    double Value { get; [param: In] set; }
    [DispId(3)]
    string Unit { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    [DispId(4)]
    int UserValue { get; [param: In] set; }
    [DispId(5)]
    string DecoratedName { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
  }

  [ComImport]
  [Guid("BC223BD0-9139-4139-8385-3989AF4A1EC7")]
  [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
  public interface IBankItem
  {
    /// <summary>
    /// The property bag is keyed by a BSTR name, and values are marshalled as VARIANTs
    /// (UnmanagedType.Struct on object), so a caller receives a boxed number, a string or another
    /// variant type and must cast it.
    /// </summary>
    [IndexerName("Property")]
    [DispId(1)]
    object this[[In, MarshalAs(UnmanagedType.BStr)] string sProperty] { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set; }
    [DispId(2)]
    string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }
    [DispId(3)]
    string FilePath { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    /// <summary>
    /// Source is read-only and reports whether the item came from a file, an operator or a study,
    /// as coded by BankItemSource.
    /// </summary>
    [DispId(4)]
    BankItemSource Source { get; }
    [DispId(5)]
    IStudiable Studiable { [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  /// <summary>
  /// Creating this ComImport class with new activates the COM object registered under this class
  /// GUID; because the method is extern, UpdateManager runs in the COM server.
  /// </summary>
  [ComImport]
  [Guid("6D19564C-90F4-41ED-AFE7-A050B25AAD02")]
  [ClassInterface(ClassInterfaceType.None)]
  [TypeLibType(TypeLibTypeFlags.FCanCreate)]
  public class AddonParameterHandlerClass : IAddonParameterHandler, AddonParameterHandler
  {
    [DispId(3)]
    public virtual extern void UpdateManager();
  }

  /// <summary>
  /// Numbering starts at 1, so a default-initialised value of 0 matches no named source.
  /// </summary>
  public enum BankItemSource
  {
    BANK_ITEM_FROM_FILE = 1,
    BANK_ITEM_FROM_OPERATOR = 2,
    BANK_ITEM_FROM_STUDY = 3,
  }

  /// <summary>
  /// Values 1 to 12 follow the standard DOM nodeType numbering, from element to notation, and 0 is
  /// added as an invalid marker.
  /// </summary>
  public enum DOMNodeType
  {
    NODE_INVALID = 0,
    NODE_ELEMENT = 1,
    NODE_ATTRIBUTE = 2,
    NODE_TEXT = 3,
    NODE_CDATA_SECTION = 4,
    NODE_ENTITY_REFERENCE = 5,
    NODE_ENTITY = 6,
    NODE_PROCESSING_INSTRUCTION = 7,
    NODE_COMMENT = 8,
    NODE_DOCUMENT = 9,
    NODE_DOCUMENT_TYPE = 10,
    NODE_DOCUMENT_FRAGMENT = 11,
    NODE_NOTATION = 12,
  }

  /// <summary>
  /// The type codes run from 1 to 34, with -1 for invalid.
  /// </summary>
  public enum DSStudiableType
  {
    kDSStudiableInvalid = -1,
    kDSStudiableProfile = 1,
    kDSStudiableSurface = 2,
    kDSStudiableBinaryImage = 3,
    kDSStudiableSeriesOfProfiles = 4,
    kDSStudiableSeriesOfSurfaces = 5,
    kDSStudiableMeridianDisc = 6,
    kDSStudiableMultilayerProfile = 7,
    kDSStudiableMultilayerSurface = 8,
    kDSStudiableParallelDisc = 9,
    kDSStudiableIntensityImage = 10,
    kDSStudiableIntensitySurface = 11,
    kDSStudiableRGBImage = 12,
    kDSStudiableRGBSurface = 13,
    kDSStudiableForceCurve = 14,
    kDSStudiableSeriesOfForceCurves = 15,
    kDSStudiableRGBIntensitySurface = 16,
    kDSStudiableParametricProfile = 17,
    kDSStudiableSeriesOfRGBImage = 18,
    kDSStudiableParametricSurface = 19,
    kDSStudiableSpectrum = 20,
    kDSStudiableHyperSpectral = 21,
    kDSStudiableRoundnessProfile = 22,
    kDSStudiableMultiRoundnessProfile = 23,
    kDSStudiableFlatnessProfile = 24,
    kDSStudiableMultiFlatnessProfile = 25,
    kDSStudiableForceVolume = 26,
    kDSStudiableForceVolumeSpringConst = 27,
    kDSStudiableForceVolumeSensitivityConst = 28,
    kDSStudiableCITSSpectrum = 29,
    kDSStudiableCITSCube = 30,
    kDSStudiableMultiHorizontalStraightnessProfile = 31,
    kDSStudiableMultiVerticalStraightnessProfile = 32,
    kDSStudiableHelicoidalRoundnessProfile = 33,
    kDSStudiableSpiralFlatnessProfile = 34,
    /// <summary>
    /// kDSStudiableFirst and kDSStudiableLast are aliases of 1 and 34 used as range bounds: for
    /// example, a check that a value lies between them accepts 17 and rejects -1. If a new type is
    /// appended as 35, Last must be moved, or range checks will exclude it. Because the aliases
    /// share values, Enum.ToString on 1 or 34 can return either name.
    /// </summary>
    kDSStudiableFirst = 1,
    kDSStudiableLast = 34,
  }

  /// <summary>
  /// As with the studiable types, the First and Last members are aliases of 0 and 1, so they bound
  /// the valid range and must follow any new format.
  /// </summary>
  public enum DocumentExportFormat
  {
    kExportAsPDF = 0,
    kExportAsRTF = 1,
    kFirstDocumentExportFormat = 0,
    kLastDocumentExportFormat = 1,
  }

  [ComImport]
  [Guid("DC6B13D9-955D-4FED-AD36-E5DBE459BAC4")]
  [ClassInterface(ClassInterfaceType.None)]
  [TypeLibType(TypeLibTypeFlags.FCanCreate)]
  public class CoStudiableFactoryClass : IStudiableFactory, CoStudiableFactory
  {
    /// <summary>
    /// The returned IStudiable has the given type and the four dimension sizes; the dedicated
    /// creators below fix the type and take fewer sizes.
    /// </summary>
    [DispId(1)]
    [return: MarshalAs(UnmanagedType.Interface)]
    public virtual extern IStudiable CreateMatrixStudiable([In] DSStudiableType type, [In] int XSize, [In] int YSize, [In] int TSize, [In] int PSize);
    [DispId(2)]
    [return: MarshalAs(UnmanagedType.Interface)]
    public virtual extern IMatrixStudiable CreateProfile([In] int XSize);
    [DispId(3)]
    [return: MarshalAs(UnmanagedType.Interface)]
    public virtual extern IMatrixStudiable CreateSurface([In] int XSize, [In] int YSize);
    [DispId(4)]
    [return: MarshalAs(UnmanagedType.Interface)]
    public virtual extern IParametricStudiable CreateParametricProfile([In] int GroupOfSections, [In] int Sections, [In] int Points);
    /// <summary>
    /// The C# default arguments are compiled into each calling assembly, so omitting them passes
    /// IDFF_ALL_FILES (0) and ML_LOAD_ALL_LAYERS at the call site.
    /// </summary>
    [DispId(10)]
    [return: MarshalAs(UnmanagedType.Interface)]
    public virtual extern IStudiable LoadStudiable([In, MarshalAs(UnmanagedType.BStr)] string filename, [In] FileFormat FileFormat = mountainsLib.FileFormat.IDFF_ALL_FILES, [In] MultiLayerOpeningMode openingMode = MultiLayerOpeningMode.ML_LOAD_ALL_LAYERS);
  }

  /// <summary>
  /// Template folder info is stored and fetched per integer studiable ID: Put sends an info object
  /// for an ID, and Get returns one through its out parameter.
  /// </summary>
  [ComImport]
  [Guid("F541ABBD-368D-4189-A887-2C0EF8205584")]
  [TypeLibType(TypeLibTypeFlags.FCanCreate)]
  [ClassInterface(ClassInterfaceType.None)]
  public class CoTemplateOnFolderClass : ITemplateOnFolder, CoTemplateOnFolder
  {
    [DispId(3)]
    public virtual extern void GetTemplateStudiableFolderInfo([In] int nStudiableID, [MarshalAs(UnmanagedType.Interface)] out CoTemplateStudiableFolderInfo pTemplateStudiableFolderInfo);
    [DispId(4)]
    public virtual extern void PutTemplateStudiableFolderInfo([In] int nStudiableID, [In, MarshalAs(UnmanagedType.Interface)] CoTemplateStudiableFolderInfo pTemplateStudiableFolderInfo);
  }

  /// <summary>
  /// Chooses whether a generated document is saved next to its template (0) or next to its
  /// studiable (1).
  /// </summary>
  public enum GeneratedDocumentAction
  {
    kSaveInSameDirectoryAsTemplate = 0,
    kSaveInSameDirectoryAsStudiable = 1,
  }

  /// <summary>
  /// TestDonglePresence gives a yes/no answer, while RetrieveDongleInfos returns the info structure
  /// and a separate integer status through out parameters, so the caller must check pHaspStatus
  /// before trusting pInfos.
  /// </summary>
  [ComImport]
  [ClassInterface(ClassInterfaceType.None)]
  [TypeLibType(TypeLibTypeFlags.FCanCreate)]
  [Guid("605240EF-A715-4A9B-8336-EA34C5AA1541")]
  public class DongleToolsClass : IDongleTools, DongleTools
  {
    [DispId(1)]
    public virtual extern bool TestDonglePresence();
    [DispId(2)]
    public virtual extern void RetrieveDongleInfos(out TDONGLEINFOS pInfos, out int pHaspStatus);
  }

  /// <summary>
  /// -1 asks the loader to try every format and 0 selects all files; the other codes are sparse,
  /// mostly grouped in tens, so new codes must avoid values already in use.
  /// </summary>
  public enum FileFormat
  {
    IDFF_TRYALL = -1,
    IDFF_ALL_FILES = 0,
    IDFF_DS_SURF = 1,
    IDFF_DS_SURF1 = 2,
    IDFF_DS_SURF_SURFACE = 4,
    IDFF_DS_SURF_PROFILE = 5,
    IDFF_DS_SURF_DISC = 9,
    IDFF_DS_SURF1_COMPRESSED = 10,
    IDFF_TAYLOR_MAP = 11,
    IDFF_TAYLOR_PRF = 12,
    IDFF_TAYLOR_ASCII_PRF = 14,
    IDFF_TAYLOR_BINARY_PRF = 15,
    IDFF_TAYLOR_PRF_ULTRA = 16,
    IDFF_TAYLOR_STR = 17,
    IDFF_TAYLOR_STH = 18,
    IDFF_TAYLOR_MOD = 19,
    IDFF_HOMMEL_TOP = 21,
    IDFF_HOMMEL_PIP = 22,
    IDFF_HOMMEL_HWP = 23,
    IDFF_HOMMEL_HWH = 24,
    IDFF_MAHR_PCD = 31,
    IDFF_MAHR_PRF = 32,
    IDFF_MAHR_PCD_CONTOUR = 33,
    IDFF_UBM_UA2 = 41,
    IDFF_UBM_UB2 = 42,
    IDFF_UBM_UA3 = 43,
    IDFF_UBM_UB3 = 44,
    IDFF_SOMI_MES = 51,
    IDFF_SOMI_PRO = 52,
    IDFF_BCR_SDF = 61,
    IDFF_BCR_STM = 62,
    IDFF_ISO_SMD = 63,
    IDFF_ASCII_TXT = 64,
    IDFF_ASCII_CSV = 65,
    IDFF_SDF16 = 66,
    IDFF_SDF32 = 67,
    IDFF_KLAT_3DD = 71,
    IDFF_KLAT_RWB = 72,
    IDFF_KLAT_RWT = 73,
    IDFF_KLAT_DAT = 74,
    IDFF_KLAT_MAP = 75,
    IDFF_KLAT_XQT = 76,
    IDFF_KLAT_XML_DISC = 77,
    IDFF_KLAT_AMB3D = 78,
    IDFF_KLAT_ASDXP_PRO = 79,
    IDFF_KLAT_WLI = 80,
    IDFF_RODEN_RD2 = 81,
    IDFF_RODEN_RD3 = 82,
    IDFF_GFM_FD2_FD3 = 91,
    IDFF_TOPO_TFR = 101,
    IDFF_ADE_MAP = 111,
    IDFF_MICROMAP_D2 = 121,
    IDFF_BURLEIGH_IMG = 131,
    IDFF_BURLEIGH_D40 = 132,
    IDFF_BURLEIGH_BII = 133,
    IDFF_DI_NANOSCOPE = 141,
    IDFF_SIS_SIS = 151,
    IDFF_AGILENT_STP = 161,
    /// <summary>
    /// Each of the codes 161, 162 and 163 appears under two names with the same value, so the names
    /// compare equal, and converting the number back to a name returns only one of them.
    /// </summary>
    IDFF_MOLEC_STP = 161,
    IDFF_AGILENT_IVS = 162,
    IDFF_MOLEC_IVS = 162,
    IDFF_AGILENT_MI = 163,
    IDFF_MOLEC_MI = 163,
    IDFF_ZYGO_DAT = 171,
    IDFF_ZYGO_DATX = 172,
    IDFF_NANOFOCUS_OMS = 181,
    IDFF_NANOFOCUS_NMS = 182,
    IDFF_OG_OGT = 191,
    IDFF_COHERIX_HVI = 201,
    IDFF_BREUK_BRE = 221,
    IDFF_IMAGES_BMP = 231,
    IDFF_IMAGES_TIF = 232,
    IDFF_IMAGES_JPG = 233,
    IDFF_IMAGES_GIF = 234,
    IDFF_IMAGES_PNG = 235,
    IDFF_IMAGES_WMF = 236,
    IDFF_IMAGES_EMF = 237,
    IDFF_SURFACES_TIF = 239,
    IDFF_CLIENT_GRS = 251,
    IDFF_CLIENT_GRS_BMP = 252,
    IDFF_CLIENT_KON = 253,
    IDFF_CLIENT_PHI = 254,
    IDFF_CLIENT_WAT = 255,
    IDFF_OPTIMET_JOB = 261,
    IDFF_FHG_ARG = 271,
    IDFF_MOTIFS_ES = 281,
    IDFF_MOTIFS_M96 = 282,
    IDFF_QUESANT_AFM = 291,
    IDFF_GOM_ASC = 301,
    IDFF_NANOSURF_EZD_NID = 311,
    IDFF_SCANTRON_PRN = 321,
    IDFF_TECHLAB_RES = 331,
    IDFF_WYKO_OPD = 341,
    IDFF_STIL_BOD = 351,
    IDFF_SURFER_GRD = 371,
    IDFF_NIKON_CSV = 381,
    IDFF_NIKON_ICSIDS = 382,
    IDFF_NIKON_RAW = 383,
    IDFF_NIKON_CSV_CARTESIAN = 384,
    IDFF_SOLUTIA_LOG = 391,
    IDFF_FRT_DAT = 401,
    IDFF_SENSOFAR_PLU = 411,
    IDFF_SENSOFAR_APX = 412,
    IDFF_SENSOFAR_PLUX = 413,
    IDFF_TSK_RS3 = 421,
    IDFF_ACCRETECH_S3D = 422,
    IDFF_SISCAN_SIP = 431,
    IDFF_OMICRON_FLAT = 441,
    IDFF_OMICRON_SCALA = 442,
    IDFF_KORAD_KI = 451,
    IDFF_HYPHENATED_INF = 461,
    IDFF_NANOTEC_ELECTRONICA = 471,
    IDFF_LASERTEC_LMS = 481,
    IDFF_ALICONA_AL3D = 491,
    IDFF_MITAKA_AM3 = 501,
    IDFF_NTMDT_MDT = 511,
    IDFF_AEPTECHNOLOGY_DAT = 521,
    IDFF_RHK_SM3 = 531,
    IDFF_OLYMPUS_OLS = 541,
    IDFF_ASCII_ASC = 542,
    IDFF_OLYMPUS_LEXT = 551,
    IDFF_LEICA_XML_TIF = 561,
    IDFF_LEICA_JPG_TIF = 562,
    IDFF_LEICA_LIF = 563,
    IDFF_HIROX = 571,
    IDFF_FRT = 581,
    IDFF_ASYLUM_DAT = 591,
    IDFF_STL = 601,
    IDFF_PARAMETRIC_STL = 602,
    IDFF_TORAY_SP = 611,
    IDFF_ZEISS_LSM = 621,
    IDFF_ZEISS_ZVI = 622,
    IDFF_ZEISS_SEM3D = 623,
    IDFF_ZEISS_CZI = 624,
    IDFF_ZEISS_SEM3D_WI = 625,
    IDFF_4DTECHNOLOGY_H5 = 631,
    IDFF_TAYLOR_PLN = 651,
    IDFF_TAYLOR_FLT = 652,
    IDFF_TAYLOR_PLN_PARAMETRIC = 661,
    IDFF_TAYLOR_PRF_PARAMETRIC = 1001,
    IDFF_TAYLOR_MOD_PARAMETRIC = 1002,
    IDFF_LYNCEETEC_BIN = 1011,
    IDFF_ZETA_ZMG = 1021,
    IDFF_JPK_JPK = 1031,
    IDFF_OPENGPS_X3P = 1041,
    IDFF_HORIBA_JOBIN_YVON_TIF = 1051,
    IDFF_NANONIS_SXM = 1061,
    IDFF_SPECS3DS = 1062,
    IDFF_CHEMNITZ_GECKO = 1071,
    IDFF_PHOTONIC_LATTICE_RET = 1081,
    IDFF_KEYENCE_VK = 1091,
    IDFF_KEYENCE_VHX = 1092,
    IDFF_KEYENCE_VR = 1093,
    IDFF_MITUTOYO_UDF = 2001,
    IDFF_OSCAR_AFM = 2011,
    IDFF_JPK_FORCE = 2021,
    IDFF_HELICON_H3D = 2031,
    IDFF_DME_GDF = 2041,
    IDFF_DELMIC_H5 = 2051,
    IDFF_MATLAB_V5 = 2061,
    IDFF_IGES = 2062,
    IDFF_X3D = 2071,
    IDFF_VRML = 2072,
    IDFF_ANASYS_AXD_AXZ = 2081,
    IDFF_EDAX = 2082,
    IDFF_BRUKER = 2091,
    IDFF_BRUKER_OPDX = 2092,
    IDFF_WSXM = 2101,
    IDFF_SHIMADZU = 2111,
    IDFF_NANONICS = 2121,
    IDFF_NANOSYSTEM = 2131,
    IDFF_DM3 = 2141,
    IDFF_NANOSCAN = 2151,
    IDFF_NANODRIVE = 2161,
    IDFF_ADVANTESTAVI = 2171,
    IDFF_THERMO_FISHER_MAPX = 2181,
    IDFF_THERMO_FISHER_AVANTAGE_DATA = 2182,
    IDFF_THERMO_FISHER_GALACTIC_SPC = 2183,
    IDFF_PARK_SCIENTIFIC_TIF = 2191,
    IDFF_DIGITAL_METROLOGY_SIG = 2201,
    IDFF_WAVEMETRICS_IBW = 2211,
    IDFF_APE_RESEARCH_DAT = 2221,
    IDFF_3MF = 2231,
    IDFF_ENVI = 2241,
    IDFF_GLTECH_SURF = 2251,
    IDFF_PHOTON_FITS = 2261,
    IDFF_NANOFOCUS_FITS = 2271,
    IDFF_CYTOSPEC_ASCII_XYZ = 2281,
    IDFF_NAO = 2291,
    IDFF_ANFATEC_INT = 2311,
    IDFF_ELIONIX = 2321,
    /// <summary>
    /// Codes from 1000000 to 1999999 are reserved for add-on file formats; for example, 1000005
    /// lies between these bounds and is handled as an add-on format, while the built-in codes such
    /// as 2321 stay below the range.
    /// </summary>
    IDFF_FIRST_ADDON = 1000000,
    IDFF_LAST_ADDON = 1999999,
  }
}
