namespace mountainsLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// IResultHolder interface. Its members are the ones ISeriesResultHolder and IResultHolder3
    /// redeclare first, in the same order. The interface id is not in these sources, so this is no
    /// ComImport type: the runtime cannot ask a COM object for it, and calls through it need the
    /// id from the registered type library.
    /// </summary>
    [TypeLibType((short)4160)]
    public interface IResultHolder
    {
        [DispId(1)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(2)]
        string DecoratedName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(3)]
        double RealValue { get; }
        [DispId(4)]
        string TextValue { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(5)]
        string Unit { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(6)]
        int ReserveID { get; }
        [IndexerName("RealValueArray")]
        [DispId(100)]
        double this[[In] int nResultIndex] { get; }
        [DispId(101)]
        int RealValueCount { get; }
    }

    /// <summary>
    /// IResultHolder2 interface: the IResultHolder members again, then the members IResultHolder3
    /// lists between RealValueCount and get_RealValueWithUnit. Its id is not in these sources
    /// either.
    /// </summary>
    [TypeLibType((short)4160)]
    public interface IResultHolder2 : IResultHolder
    {
        [DispId(1)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(2)]
        string DecoratedName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(3)]
        double RealValue { get; }
        [DispId(4)]
        string TextValue { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(5)]
        string Unit { [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(6)]
        int ReserveID { get; }
        [IndexerName("RealValueArray")]
        [DispId(100)]
        double this[[In] int nResultIndex] { get; }
        [DispId(101)]
        int RealValueCount { get; }
        [DispId(201)]
        ResultSource SourceType { get; }
        [DispId(202)]
        IXReserveNode ReserveNode { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(203)]
        IXOperatorNode OperatorNode { [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(204)]
        IResultHolder ParentResult { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
