/*
 * Declares COM interop interfaces and enums for an external document model: nodes reached through
 * node arrays, studiable, operator and reserve nodes with names, GUIDs and result arrays, and
 * tolerance holders with a result and a state. Members are InternalCall on ComImport interfaces,
 * so each property read or method call crosses into the COM object through the runtime's interop
 * layer. TypeIdentifier lets these local declarations count as equivalent to same-GUID types in
 * other assemblies.
 */
namespace mountainsLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [ComImport, Guid("E0B1F1CA-8716-4D1C-A1A4-2271F08E3B74"), TypeIdentifier]
    public interface IStudiable
    {
        /// <summary>
        /// Both accessors share DispId 9, the usual COM pattern for a read-write property, and the
        /// string crosses the boundary as a BSTR.
        /// </summary>
        [DispId(9)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }

    [ComImport, Guid("51072E2E-5FA7-4515-8077-886F3B8495CE"), TypeIdentifier]
    public interface IToleranceHolder
    {
        [DispId(1)]
        IResultHolder Result { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(2)]
        bool State { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
    }

    [ComImport, Guid("E5AC0FE0-FE9A-42AC-8CCA-5E40BF3632ED"), TypeIdentifier]
    public interface IToleranceHolderArray
    {
        /// <summary>
        /// Unlike IXNodeArray.count, this count also has a setter, and both accessors use DispId 1.
        /// </summary>
        [DispId(1)]
        int count { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [param: In] set; }

        /// <summary>
        /// IndexerName exposes the indexer to interop as "element" instead of the default "Item".
        /// </summary>
        [IndexerName("element"), DispId(2)]
        IToleranceHolder this[[In] int index] { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, Guid("72E7ECDB-886F-492C-A0C6-9F494DD1C6C6"), TypeIdentifier]
    public interface IXDocumentNode
    {
        [DispId(1)]
        IXNodeArray ParentArray { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(3)]
        Guid NodeGUID { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
    }

    [ComImport, Guid("EF1107A7-EE9C-46EF-BA79-E97DFFD10AE8"), TypeIdentifier]
    public interface IXNodeArray
    {
        [DispId(1)]
        int count { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }

        // Methods
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IXDocumentNode GetNode([In] int index);
    }

    [ComImport, TypeIdentifier, Guid("F7391026-605B-4254-9B3D-8C2D7A8D3878")]
    public interface IXOperatorNode2 : IXOperatorNode
    {
        /// <summary>
        /// NodeGUID keeps DispId 3, the ID it has on IXDocumentNode, so a late-bound call by that
        /// ID reaches the same property.
        /// </summary>
        [DispId(3)]
        Guid NodeGUID { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
        [DispId(0x65)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x65)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// ResultArray is DispId 0xc9 (201) here but 0x12d (301) on IXReserveNode3, so late-bound
        /// callers must use the ID of the interface they hold.
        /// </summary>
        [DispId(0xc9)]
        IResultHolderArray ResultArray { [MethodImpl(MethodImplOptions.InternalCall), DispId(0xc9)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, Guid("F24F97E5-FF7C-4A9C-818D-91A5F8527567"), TypeIdentifier]
    public interface IXReserveNode : IXDocumentNode
    {
        [DispId(3)]
        Guid NodeGUID { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
    }

    [ComImport, TypeIdentifier, Guid("33852DAC-94DE-47E9-92CF-F6F7B70AD01E")]
    public interface IXReserveNode3 : IXReserveNode2
    {
        [DispId(1)]
        IXNodeArray ParentArray { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        // Methods
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        bool HasParent();

        // Properties
        [DispId(3)]
        Guid NodeGUID { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
        [DispId(0x65)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x65)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x12d)]
        IResultHolderArray ResultArray { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12d)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [ComImport, Guid("75C899A9-973A-4F75-9E7F-57267BAE5DB1"), TypeIdentifier]
    public interface IXStudiableNode : IXDocumentNode
    {
        /// <summary>
        /// DispId 0x65 (101) is BankID here but Name on IXOperatorNode2 and IXReserveNode3, because
        /// dispatch IDs are only unique within one interface.
        /// </summary>
        [DispId(0x65)]
        int BankID { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x65)] get; }
        [DispId(0x66)]
        IStudiable Studiable { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x66)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }


    [TypeIdentifier("65bc4ade-251b-4b4c-8ea5-cfb75162d5ee", "mountainsLib.MultiLayerOpeningMode")]
    public enum MultiLayerOpeningMode
    {
        ML_LOAD_ALL_LAYERS = 1,
        ML_LOAD_ALL_LAYERS_AS_INDIVIDUAL = 4,
        ML_LOAD_ALL_LAYERS_AS_MULTILAYER = 3,
        ML_LOAD_ALL_TOPOGRAPHY_LAYERS = 7,
        ML_LOAD_FIRST_TOPO_LAYER = 0,
        ML_LOAD_LAYER_N = 6,
        ML_LOAD_LAYER_WITH_SELECTIONBOX = 5,
        ML_LOAD_LAYERS_WITH_FUSIONBOX = 8,
        /// <summary>
        /// The V1 and V2 bounds are aliases of real modes: V1 spans 0 to 2 and V2 spans 3 to 8. For
        /// example, 3 is both ML_LOADING_METHODS_V2_FIRST and ML_LOAD_ALL_LAYERS_AS_MULTILAYER, so
        /// Enum.ToString on such a value may return either name.
        /// </summary>
        ML_LOADING_METHODS_V1_FIRST = 0,
        ML_LOADING_METHODS_V1_LAST = 2,
        ML_LOADING_METHODS_V2_FIRST = 3,
        ML_LOADING_METHODS_V2_LAST = 8,
        ML_SELECT_LAYERS = 2,
        /// <summary>
        /// ML_USE_DEFAULT is -1, not 0, so default(MultiLayerOpeningMode) is
        /// ML_LOAD_FIRST_TOPO_LAYER rather than this value.
        /// </summary>
        ML_USE_DEFAULT = -1
    }

    [TypeIdentifier("65bc4ade-251b-4b4c-8ea5-cfb75162d5ee", "mountainsLib.ResultSource")]
    public enum ResultSource
    {
        RESULT_FROM_OPERATOR = 2,
        RESULT_FROM_RESERVE = 1,
        /// <summary>
        /// As the zero member, RESULT_SOURCE_UNKNOWN is what default(ResultSource) and an
        /// unassigned field of this type hold.
        /// </summary>
        RESULT_SOURCE_UNKNOWN = 0,
        TOLERANCE_ON_RESULT = 3
    }

    [TypeIdentifier("65bc4ade-251b-4b4c-8ea5-cfb75162d5ee", "mountainsLib.UIElement")]
    public enum UIElement
    {
        UI_EXPLORER = 1,
        UI_PAGE_VIEWER = 2,
        UI_RESULTS_MANAGER = 7,
        /// <summary>
        /// Ribbon entries fall between 200 and 212, some written in hex: 0xca is 202 and 0xd4 is
        /// 212. No shown member has the value 201.
        /// </summary>
        UI_RIBBON_ACQUISITION = 0xd3,
        UI_RIBBON_BAR = 200,
        UI_RIBBON_EDIT = 0xca,
        UI_RIBBON_HELP = 0xd1,
        UI_RIBBON_MASTER_PAGE = 210,
        UI_RIBBON_MINIDOCS = 0xce,
        UI_RIBBON_OPERATORS = 0xcc,
        UI_RIBBON_PRODUCTION = 0xd4,
        UI_RIBBON_STATISTICS = 0xcf,
        UI_RIBBON_STUDIABLES = 0xcb,
        UI_RIBBON_STUDIES = 0xcd,
        UI_RIBBON_VIEW = 0xd0,
        UI_SHORTCUT_PANEL = 6,
        UI_STATUS_BAR = 10,
        UI_TREE_STAT = 4,
        UI_WORKFLOW_ANALYSIS = 3
    }
}
