/*
 * Declares, for COM interop, the text-node interface of an XML DOM as a managed view onto a native
 * object. Every member is an InternalCall that the runtime forwards to that native object. The
 * members come in three groups: the general node members (dispatch IDs 2 to 0x23), then the
 * character-data members (0x6d to 0x73), then the one text-specific call. Their declaration order
 * is the slot order the runtime assumes for the native vtable. Strings cross as BSTRs, object
 * values as VARIANTs and node references as interface pointers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    /// <summary>
    /// With no InterfaceType attribute, a ComImport interface is treated as dual. Managed calls go
    /// through the vtable in the order below, while the DispId values serve late-bound IDispatch
    /// callers, so both must match the native type library. The Guid is what the runtime requests
    /// from the native object when a reference is cast to this type.
    /// </summary>
    [ComImport, TypeLibType((short)0x10c0), Guid("2933BF87-7B36-11D2-B20E-00C04F983E60")]
    public interface IXMLDOMText : IXMLDOMCharacterData
    {
        [DispId(2)]
        string nodeName { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; }

        /// <summary>
        /// nodeValue is typed object because it is marshalled as a VARIANT (UnmanagedType.Struct),
        /// so an assigned value must be convertible to a VARIANT.
        /// </summary>
        [DispId(3)]
        object nodeValue { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get; [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set; }

        /// <summary>
        /// ComAliasName only records the type library's name for this type; the enum still crosses
        /// as its integer value.
        /// </summary>
        [DispId(4)]
        [ComAliasName("mountainsLib.DOMNodeType")]
        DOMNodeType nodeType { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
            [return: ComAliasName("mountainsLib.DOMNodeType")]
            get; }

        [DispId(6)]
        IXMLDOMNode parentNode { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; }

        [DispId(7)]
        IXMLDOMNodeList childNodes { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; }

        [DispId(8)]
        IXMLDOMNode firstChild { [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; }

        [DispId(9)]
        IXMLDOMNode lastChild { [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; }

        [DispId(10)]
        IXMLDOMNode previousSibling { [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; }

        [DispId(11)]
        IXMLDOMNode nextSibling { [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; }

        [DispId(12)]
        IXMLDOMNamedNodeMap attributes { [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; }

        /// <summary>
        /// refChild is a VARIANT-marshalled object while newChild is a typed interface pointer, so
        /// what refChild accepts is decided by the native side.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        IXMLDOMNode insertBefore([MarshalAs(UnmanagedType.Interface), In] IXMLDOMNode newChild, [MarshalAs(UnmanagedType.Struct), In] object refChild);

        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall),
         DispId(14)]
        IXMLDOMNode replaceChild([MarshalAs(UnmanagedType.Interface), In] IXMLDOMNode newChild, [MarshalAs(UnmanagedType.Interface), In] IXMLDOMNode oldChild);

        [DispId(15)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        IXMLDOMNode removeChild([MarshalAs(UnmanagedType.Interface), In] IXMLDOMNode childNode);

        [DispId(16), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IXMLDOMNode appendChild([MarshalAs(UnmanagedType.Interface), In] IXMLDOMNode newChild);

        /// <summary>
        /// A bool with no MarshalAs in a COM signature uses the default COM interop marshalling, a
        /// VARIANT_BOOL.
        /// </summary>
        [DispId(0x11), MethodImpl(MethodImplOptions.InternalCall)]
        bool hasChildNodes();

        [DispId(0x12)]
        IXMLDOMDocument ownerDocument { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(19)]
        IXMLDOMNode cloneNode([In] bool deep);

        [DispId(21)]
        string nodeTypeString { [MethodImpl(MethodImplOptions.InternalCall), DispId(21)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; }

        /// <summary>
        /// The setter's DispId is written as 0x18, which is 24, the same as the getter, so both
        /// accessors address one dispatch property.
        /// </summary>
        [DispId(24)]
        string text { [MethodImpl(MethodImplOptions.InternalCall), DispId(24)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; [MethodImpl(MethodImplOptions.InternalCall), DispId((int)0x18)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set; }

        [DispId((int)0x16)]
        bool specified { [MethodImpl(MethodImplOptions.InternalCall), DispId((int)0x16)]
            get; }

        [DispId(0x17)]
        IXMLDOMNode definition { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get; }

        [DispId((int)0x19)]
        object nodeTypedValue { [MethodImpl(MethodImplOptions.InternalCall), DispId((int)0x19)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set; }

        /// <summary>
        /// dataType is split into two SpecialName methods instead of a C# property because its
        /// getter returns a VARIANT object while its setter takes a BSTR string, and a C# property
        /// has one type. Both share DispId 0x1a (26).
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [SpecialName, DispId((int)0x1a)]
        object get_dataType();

        [SpecialName, DispId((int)0x1a), MethodImpl(MethodImplOptions.InternalCall)]
        void set_dataType([In, MarshalAs(UnmanagedType.BStr)] string dataTypeName);

        [DispId((int)0x1b)]
        string xml { [MethodImpl(MethodImplOptions.InternalCall), DispId((int)0x1b)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; }

        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId((int)0x1c), MethodImpl(MethodImplOptions.InternalCall)]
        string transformNode([MarshalAs(UnmanagedType.Interface), In] IXMLDOMNode stylesheet);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId((int)0x1d)]
        IXMLDOMNodeList selectNodes([MarshalAs(UnmanagedType.BStr), In] string queryString);

        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId((int)0x1e), MethodImpl(MethodImplOptions.InternalCall)]
        IXMLDOMNode selectSingleNode([MarshalAs(UnmanagedType.BStr), In] string queryString);

        [DispId((int)0x1f)]
        bool parsed { [MethodImpl(MethodImplOptions.InternalCall), DispId((int)0x1f)]
            get; }

        [DispId(0x20)]
        string namespaceURI { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x20)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; }

        [DispId(0x21)]
        string prefix { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x21)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; }

        [DispId(0x22)]
        string baseName { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x22)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; }

        /// <summary>
        /// outputObject is a VARIANT, so any VARIANT-convertible destination can be passed, unlike
        /// the stylesheet, which must be an IXMLDOMNode.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x23)]
        void transformNodeToObject([MarshalAs(UnmanagedType.Interface), In] IXMLDOMNode stylesheet, [MarshalAs(UnmanagedType.Struct), In] object outputObject);

        /// <summary>
        /// The character-data members start here at 0x6d (109) and run upward by one: length 110,
        /// substringData 111, then appendData to replaceData at 0x70 to 0x73 (112 to 115).
        /// </summary>
        [DispId((int)0x6d)]
        string data { [MethodImpl(MethodImplOptions.InternalCall), DispId((int)0x6d)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get; [MethodImpl(MethodImplOptions.InternalCall), DispId((int)0x6d)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set; }

        [DispId(110)]
        int length { [MethodImpl(MethodImplOptions.InternalCall), DispId(110)]
            get; }

        /// <summary>
        /// offset and count cross as plain 32-bit ints with no managed-side checks. A range error
        /// comes back from the native side as a failing HRESULT, which the runtime raises as an
        /// exception.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(111)]
        string substringData([In] int offset, [In] int count);

        [DispId(0x70), MethodImpl(MethodImplOptions.InternalCall)]
        void appendData([MarshalAs(UnmanagedType.BStr), In] string data);

        [MethodImpl(MethodImplOptions.InternalCall), DispId((int)0x71)]
        void insertData([In] int offset, [MarshalAs(UnmanagedType.BStr), In] string data);

        [DispId((int)0x72), MethodImpl(MethodImplOptions.InternalCall)]
        void deleteData([In] int offset, [In] int count);

        [DispId((int)0x73), MethodImpl(MethodImplOptions.InternalCall)]
        void replaceData([In] int offset, [In] int count, [MarshalAs(UnmanagedType.BStr), In] string data);

        /// <summary>
        /// splitText is the one member not repeated from a base interface. Its DispId 0x7b is 123,
        /// and it returns a pointer typed as this same interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId((int)0x7b)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IXMLDOMText splitText([In] int offset);
    }
}
