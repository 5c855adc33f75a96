/*
 * Declares a COM interface with two calls: a presence test whose bool crosses as a VARIANT_BOOL,
 * and a call that fills a TDONGLEINFOS structure and an integer status through out parameters.
 */
namespace mountainsLib {
    using System.Runtime.InteropServices;
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("1E88898E-0D39-4698-A04F-CBEE097221D3")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface IDongleTools {
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        bool TestDonglePresence();
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        void RetrieveDongleInfos(
                    [System.Runtime.InteropServices.OutAttribute()]
                    out TDONGLEINFOS pInfos, 
                    [System.Runtime.InteropServices.OutAttribute()]
                    out int pHaspStatus);
    }
}
