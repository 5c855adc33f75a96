/*
 * Declares a COM interface that managed code uses to reach an existing COM object. The runtime
 * finds the interface on the object by the GUID below. Early-bound calls go through slots in the
 * order the members are declared here, so reordering members shifts every later slot. The DispId
 * values name the same members for late-bound callers, and a property's getter and setter share
 * one DispId. The interface extends IBankItem with a string-keyed property bag, a read-only name,
 * a settable file path, a source value, a studiable object and a numeric ID.
 */
namespace mountainsLib {
    using System.Runtime.InteropServices;
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("8A0A012D-04C8-4928-A0D4-E136582F1DC3")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IBankItem2 : IBankItem {
        
        /// <summary>
        /// IndexerName makes this indexer appear to COM and other languages as a property called
        /// Property taking sProperty. The key is sent as a BSTR. The value travels as a VARIANT
        /// both ways, so the getter's .NET type depends on what the COM object holds, and the
        /// setter accepts any object the marshaler can pack into a VARIANT.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.IndexerNameAttribute("Property")]
        object this[
                    [System.Runtime.InteropServices.InAttribute()]
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sProperty] {
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        string Name {
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        string FilePath {
            [System.Runtime.InteropServices.DispIdAttribute(3)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(3)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// No marshaling attribute is given, so the BankItemSource enum crosses as its underlying
        /// integer.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        BankItemSource Source {
            [System.Runtime.InteropServices.DispIdAttribute(4)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        IStudiable Studiable {
            [System.Runtime.InteropServices.DispIdAttribute(5)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        int ID {
            [System.Runtime.InteropServices.DispIdAttribute(6)]
            get;
        }
    }
}
