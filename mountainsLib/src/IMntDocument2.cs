/*
 * Declares a dual COM interface through which the runtime calls an existing native document
 * object. It can be reached by casting an IMntDocument reference, such as IMountains.Document, to
 * this type. It adds getters for sub-objects and settings, lock and rename operations, and two
 * dialog launchers. No managed code implements it: the interop marshaler forwards each call to the
 * native object.
 */
namespace mountainsLib {
    using global::System.Runtime.CompilerServices;
    using global::System.Runtime.InteropServices;

    /// <summary>
    /// With no InterfaceType attribute the interface is treated as dual and called through its
    /// vtable. The declaration order of members, not their DispIds, therefore fixes which native
    /// slot each call reaches, and inserting or reordering members shifts every later call.
    /// </summary>
    [ComImport, Guid("63461f97-ecb4-4931-b3a6-e634ebc76f24"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IMntDocument2 : IMntDocument {
        [DispId(1)]
        IResultManager ResultManager { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] [DispId(1)] get; }

        [DispId(2)]
        bool Locked { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [DispId(2)] get; }

        /// <summary>
        /// Without PreserveSig the native HRESULT is hidden: a failure code is thrown as an
        /// exception, so callers see void. strPassword is passed as a BSTR that the marshaler
        /// allocates and frees around the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void SetLock([In] bool Lock, [In, MarshalAs(UnmanagedType.BStr)] string strPassword);

        [DispId(4)]
        bool ModifiedFlag { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [DispId(4)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [DispId(4)] [param: In] set; }

        [DispId(5)]
        IBank Bank { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] [DispId(5)] get; }

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        void RenameBankItem([In] int index, [In, MarshalAs(UnmanagedType.BStr)] string sNewName);

        [DispId(7)]
        IStudiable CurrentStudiable { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] [DispId(7)] get; }

        [DispId(8)]
        IXNodeArray NodeArray { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] [DispId(8)] get; }

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
        bool StartCalibrationDialog([In, MarshalAs(UnmanagedType.BStr)] string strPassword);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        bool StartMeasurementDialog();

        [DispId(11)]
        double Zoom { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [DispId(11)] get; }

        [DispId(101)]
        string FilePath { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] [DispId(101)] get; }
    }
}
