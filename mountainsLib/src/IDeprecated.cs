/*
 * Declares a COM interface on an external object that carries the members of an XML DOM node:
 * name, value and type, parent, child and sibling navigation, child editing, cloning, text, typed
 * values and XML, XPath-style selection and XSLT transforms. With ComImport and no InterfaceType
 * attribute, the runtime calls each member through the slot given by its position here, counted
 * after the IDispatch slots. DispId values serve late-bound callers. Strings cross as BSTRs,
 * loosely typed values as VARIANTs and nodes as interface pointers. A failing HRESULT from any
 * call is thrown as an exception.
 */
namespace mountainsLib {
    using System.Runtime.InteropServices;
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("27107483-5445-492A-9B57-416DDE79CBFC")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4352)))]
    public interface IDeprecated : IXMLDOMNode {
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        string nodeName {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// The value is a VARIANT. What comes back as object depends on what the node stores, and
        /// the setter packs whatever object is passed into a VARIANT.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        object nodeValue {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }
        
        /// <summary>
        /// ComAliasName only records that the type library calls this type DOMNodeType. It does not
        /// change marshaling: the enum still crosses as its underlying integer.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasNameAttribute("mountainsLib.DOMNodeType")]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        DOMNodeType nodeType {
            [return: System.Runtime.InteropServices.ComAliasNameAttribute("mountainsLib.DOMNodeType")]
            get;
        }
        
        /// <summary>
        /// Each navigation getter from here through attributes returns a COM interface pointer. The
        /// runtime wraps it in a runtime callable wrapper, or reuses the wrapper it already holds
        /// for that object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        IXMLDOMNode parentNode {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        IXMLDOMNodeList childNodes {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        IXMLDOMNode firstChild {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        IXMLDOMNode lastChild {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        IXMLDOMNode previousSibling {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        IXMLDOMNode nextSibling {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        IXMLDOMNamedNodeMap attributes {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// refChild is typed object and marshaled as a VARIANT rather than as a node interface, so
        /// whatever is passed is packed into a VARIANT. replaceChild, removeChild and appendChild
        /// instead take node interfaces directly.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IXMLDOMNode insertBefore(
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IXMLDOMNode newChild, 
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object refChild);
        
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IXMLDOMNode replaceChild(
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IXMLDOMNode newChild, 
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IXMLDOMNode oldChild);
        
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IXMLDOMNode removeChild(
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IXMLDOMNode childNode);
        
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IXMLDOMNode appendChild(
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IXMLDOMNode newChild);
        
        /// <summary>
        /// With no MarshalAs, a bool in a COM interface method crosses as a VARIANT_BOOL. The
        /// hidden HRESULT turns into an exception on failure.
        /// </summary>
        bool hasChildNodes();
        
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        IXMLDOMDocument ownerDocument {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Following the DOM, deep chooses whether the copy takes the node's descendants along with
        /// it.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IXMLDOMNode cloneNode(
                    [System.Runtime.InteropServices.InAttribute()]
                    bool deep);
        
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        string nodeTypeString {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Declared before specified and definition although its DispId is higher. Slots follow
        /// declaration order, not DispId order, so moving any member here would misroute every
        /// early-bound call after it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        string text {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        bool specified {
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        IXMLDOMNode definition {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Unlike text, which is always a BSTR, this value is a VARIANT and can carry a non-string
        /// type.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        object nodeTypedValue {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }
        
        /// <summary>
        /// dataType is split into two methods because a C# property has a single type, while here
        /// the getter returns a VARIANT and the setter takes a BSTR type name. Each method still
        /// occupies its own slot in declaration order.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object get_dataType();
        
        void set_dataType(
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string dataTypeName);
        
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        string xml {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// Applies stylesheet to this node and returns the result as one BSTR.
        /// transformNodeToObject instead writes its output into a caller-supplied object.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string transformNode(
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IXMLDOMNode stylesheet);
        
        /// <summary>
        /// queryString is sent as a BSTR. selectNodes returns a node list, while selectSingleNode
        /// returns one node.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IXMLDOMNodeList selectNodes(
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string queryString);
        
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IXMLDOMNode selectSingleNode(
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string queryString);
        
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        bool parsed {
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        string namespaceURI {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        string prefix {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(34)]
        string baseName {
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// outputObject is marshaled as a VARIANT, so the caller can pass any object that the
        /// runtime can pack into one as the transform's destination.
        /// </summary>
        void transformNodeToObject(
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IXMLDOMNode stylesheet, 
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object outputObject);
    }
}
