namespace mountainsLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The handle union of _userHENHMETAFILE (wtypes.idl): all three fields start at offset 0.
    /// hRemote points to a _BYTE_BLOB the marshaller does not follow.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack=8)]
    public struct __MIDL_IWinTypes_0006
    {
        // Champs
        [FieldOffset(0)]
        public int hInproc;
        [FieldOffset(0), ComConversionLoss]
        public nint hRemote;
        [FieldOffset(0)]
        public long hInproc64;
    }

    /// <summary>
    /// The handle union of _userHBITMAP (wtypes.idl); hRemote points to a userBITMAP.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack=8)]
    public struct __MIDL_IWinTypes_0007
    {
        // Champs
        [FieldOffset(0)]
        public int hInproc;
        [FieldOffset(0), ComConversionLoss]
        public nint hRemote;
        [FieldOffset(0)]
        public long hInproc64;
    }
}
