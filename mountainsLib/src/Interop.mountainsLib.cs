/*
 * Declares the COM interfaces through which managed code reads result holders (name, value, text,
 * unit and an indexed run of real values), declares, validates and resets result groups, attaches
 * tolerances, exports results to files and writes text to a spy tool. Every member is a
 * runtime-supplied stub that forwards to a native object, so no logic runs in managed code. A
 * typical path goes from a manager's Results to IResultHolderArray, then through its element
 * indexer to an IResultHolder, which a cast (a QueryInterface) turns into IResultHolder3 or
 * ISeriesResultHolder. Each derived manager interface repeats its base's members, in the same
 * order and with the same dispatch ids, before adding its own. Warning CS1591 about missing XML
 * comments is switched off until the restore at the end.
 */
#pragma warning disable 1591

namespace mountainsLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// IResultHolder3 interface
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("F3D821F0-9A1A-48B6-A8D8-924A56DB1EC9")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IResultHolder3 : IResultHolder2
    {
        /// <summary>
        /// Dispatch ids 1 to 6, 100 and 101 are the ones ISeriesResultHolder uses for the same
        /// names. Late-bound callers go by these ids and early-bound calls go by declaration order,
        /// so changing either sends calls to a different native member.
        /// </summary>
        [DispId(1)]
        string Name
        {
            // InternalCall means the runtime's COM interop layer supplies the body. The BSTR the
            // native object returns is turned into a managed string.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1)]
            get;
        }
        
        [DispId(2)]
        string DecoratedName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(2)]
            get;
        }
        
        /// <summary>
        /// A double is returned as is, so it needs no MarshalAs attribute, unlike the string
        /// members.
        /// </summary>
        [DispId(3)]
        double RealValue
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            get;
        }
        
        [DispId(4)]
        string TextValue
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(4)]
            get;
        }
        
        [DispId(5)]
        string Unit
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(5)]
            get;
        }
        
        [DispId(6)]
        int ReserveID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(6)]
            get;
        }
        
        /// <summary>
        /// IndexerName makes the CLR property RealValueArray, so C# code writes holder[i] while the
        /// name under id 100 stays RealValueArray. The native object decides which indexes it
        /// accepts, and a failing HRESULT it returns is raised as a COMException.
        /// </summary>
        [IndexerName("RealValueArray")]
        [DispId(100)]
        double this[[In()] int nResultIndex]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(100)]
            get;
        }
        
        [DispId(101)]
        int RealValueCount
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(101)]
            get;
        }
        
        /// <summary>
        /// ResultSource crosses the boundary as its underlying integer value.
        /// </summary>
        [DispId(201)]
        ResultSource SourceType
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(201)]
            get;
        }
        
        /// <summary>
        /// The returned interface pointer is wrapped in a runtime callable wrapper, and a null
        /// pointer comes back as null.
        /// </summary>
        [DispId(202)]
        IXReserveNode ReserveNode
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(202)]
            get;
        }
        
        [DispId(203)]
        IXOperatorNode OperatorNode
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(203)]
            get;
        }
        
        /// <summary>
        /// The parent is typed as the base IResultHolder, so a caller must cast it to reach
        /// IResultHolder3 members.
        /// </summary>
        [DispId(204)]
        IResultHolder ParentResult
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(204)]
            get;
        }
        
        /// <summary>
        /// SpecialName and the get_ prefix make this the getter of a parameterized property, which
        /// C# cannot declare by name, so callers call it as a method with the unit string. The unit
        /// conversion itself is done natively.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(301)]
        double get_RealValueWithUnit([In()] [MarshalAs(UnmanagedType.BStr)] string sUnit);
    }
    
    /// <summary>
    /// IResultHolderArray interface
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("874BC5CB-BFE5-413C-B910-08A970C4A3FF")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IResultHolderArray
    {
        /// <summary>
        /// The getter and setter share dispatch id 1, as a COM property get and put do. What
        /// assigning a count does to the held elements is left to the native implementation.
        /// </summary>
        [DispId(1)]
        int count
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [param: In()]
            set;
        }
        
        /// <summary>
        /// The indexer is exposed as element and returns the base IResultHolder type, so casting is
        /// needed to reach the members of IResultHolder3 or ISeriesResultHolder.
        /// </summary>
        [IndexerName("element")]
        [DispId(2)]
        IResultHolder this[[In()] int index]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2)]
            get;
        }
    }
    
    /// <summary>
    /// IResultManager interface
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("968DA024-A8E4-46DA-BAFB-319F836FAB7D")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IResultManager
    {
        [DispId(1)]
        IResultHolderArray Results
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(1)]
            get;
        }
    }
    
    /// <summary>
    /// IResultManager2 interface
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("E9640B5A-4BEE-4305-A93F-90BAF3B0D4BB")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IResultManager2 : IResultManager
    {
        /// <summary>
        /// A ComImport interface gets vtable slots only for the members it declares itself, so the
        /// inherited Results is declared again first. Dropping or moving it would shift the slots
        /// of DeclareResult and the later members.
        /// </summary>
        [DispId(1)]
        IResultHolderArray Results
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(1)]
            get;
        }
        
        /// <summary>
        /// Each call passes a group id and name, a parameter id and name, a value and its unit, and
        /// receives the holder the native side creates for that result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IResultHolder DeclareResult([In()] int nGroupId, [In()] [MarshalAs(UnmanagedType.BStr)] string sGroupName, [In()] int nParamId, [In()] [MarshalAs(UnmanagedType.BStr)] string sParameterName, [In()] double dValue, [In()] [MarshalAs(UnmanagedType.BStr)] string sUnit);
        
        /// <summary>
        /// Because PreserveSig is off, the bool is the method's retval, marshaled as a
        /// VARIANT_BOOL, and a failing HRESULT raises an exception instead of returning false.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        bool ValidateResultsOf([In()] int nGroupId);
        
        /// <summary>
        /// Takes the same group id that DeclareResult was given, so calls can be grouped by that
        /// id.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        bool ResetResultsOf([In()] int nGroupId);
    }
    
    /// <summary>
    /// IResultManager3 interface
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("E149293A-5C2F-44A7-B1C5-7C3D9A8433F2")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IResultManager3 : IResultManager2
    {
        /// <summary>
        /// The complete IResultManager2 list is repeated in its original order, with ids 1, 10, 11
        /// and 12, before the tolerance members at ids 20 to 24.
        /// </summary>
        [DispId(1)]
        IResultHolderArray Results
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(1)]
            get;
        }
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IResultHolder DeclareResult([In()] int nGroupId, [In()] [MarshalAs(UnmanagedType.BStr)] string sGroupName, [In()] int nParamId, [In()] [MarshalAs(UnmanagedType.BStr)] string sParameterName, [In()] double dValue, [In()] [MarshalAs(UnmanagedType.BStr)] string sUnit);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        bool ValidateResultsOf([In()] int nGroupId);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        bool ResetResultsOf([In()] int nGroupId);
        
        [DispId(20)]
        IToleranceHolderArray Tolerances
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(20)]
            get;
        }
        
        /// <summary>
        /// Each limit is paired with a flag that says whether it is given. For example, a lower
        /// bound of 9.5 alone is passed as true, 9.5, false and any upper value; how an ignored
        /// value is treated is decided natively.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IToleranceHolder SetToleranceOfResultUsingTwoValues([In()] [MarshalAs(UnmanagedType.Interface)] IResultHolder pRH, [In()] bool bIsLowerLimitDefined, [In()] double dLowerLimit, [In()] bool bIsUpperLimitDefined, [In()] double dUpperLimit);
        
        /// <summary>
        /// Describes the tolerance with a value and a variation instead of two limits, for example
        /// 10 and 0.5, and returns a tolerance holder just as the two-limit form does.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IToleranceHolder SetToleranceOfResultUsingValueVariation([In()] [MarshalAs(UnmanagedType.Interface)] IResultHolder pRH, [In()] double dValue, [In()] double dVariation);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        bool ResetToleranceOfResult([In()] [MarshalAs(UnmanagedType.Interface)] IResultHolder pRH);
        
        /// <summary>
        /// Validates an explicit array of holders, whereas ValidateResultsOf selects results by
        /// group id.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        bool ValidateResults([In()] [MarshalAs(UnmanagedType.Interface)] IResultHolderArray pRHA);
    }
    
    /// <summary>
    /// IResultManager4 interface
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("437572A7-B5D0-465B-A987-8B267BC743DC")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IResultManager4 : IResultManager3
    {
        /// <summary>
        /// Repeats all IResultManager3 members in the same order and with the same ids, so that the
        /// export methods at ids 25 to 27 land after them in the vtable.
        /// </summary>
        [DispId(1)]
        IResultHolderArray Results
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(1)]
            get;
        }
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IResultHolder DeclareResult([In()] int nGroupId, [In()] [MarshalAs(UnmanagedType.BStr)] string sGroupName, [In()] int nParamId, [In()] [MarshalAs(UnmanagedType.BStr)] string sParameterName, [In()] double dValue, [In()] [MarshalAs(UnmanagedType.BStr)] string sUnit);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        bool ValidateResultsOf([In()] int nGroupId);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        bool ResetResultsOf([In()] int nGroupId);
        
        [DispId(20)]
        IToleranceHolderArray Tolerances
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(20)]
            get;
        }
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IToleranceHolder SetToleranceOfResultUsingTwoValues([In()] [MarshalAs(UnmanagedType.Interface)] IResultHolder pRH, [In()] bool bIsLowerLimitDefined, [In()] double dLowerLimit, [In()] bool bIsUpperLimitDefined, [In()] double dUpperLimit);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IToleranceHolder SetToleranceOfResultUsingValueVariation([In()] [MarshalAs(UnmanagedType.Interface)] IResultHolder pRH, [In()] double dValue, [In()] double dVariation);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        bool ResetToleranceOfResult([In()] [MarshalAs(UnmanagedType.Interface)] IResultHolder pRH);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        bool ValidateResults([In()] [MarshalAs(UnmanagedType.Interface)] IResultHolderArray pRHA);
        
        /// <summary>
        /// The out parameter is marshaled as a pointer to the caller's int, and the native side
        /// writes the exported count through it. The bool retval reports the outcome.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(25)]
        bool ExportResultsByColumn([In()] [MarshalAs(UnmanagedType.BStr)] string sFileName, out int nNbExportedResults);
        
        /// <summary>
        /// Takes the same file name and out count as ExportResultsByColumn, and differs from it
        /// only in the native layout it writes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(26)]
        bool ExportResultsByLine([In()] [MarshalAs(UnmanagedType.BStr)] string sFileName, out int nNbExportedResults);
        
        /// <summary>
        /// Reports its count through the same out parameter, named nNbExportedResults, as the two
        /// result exports.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(27)]
        bool ExportParameters([In()] [MarshalAs(UnmanagedType.BStr)] string sFileName, out int nNbExportedResults);
    }
    
    /// <summary>
    /// ISeriesResultHolder interface
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("860B35A0-210B-4AC4-AB80-608BEA4EE52D")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface ISeriesResultHolder : IResultHolder
    {
        /// <summary>
        /// Repeats the holder members with ids 1 to 6, 100 and 101, in the same order
        /// IResultHolder3 uses, so both can be read the same way by id.
        /// </summary>
        [DispId(1)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1)]
            get;
        }
        
        [DispId(2)]
        string DecoratedName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(2)]
            get;
        }
        
        [DispId(3)]
        double RealValue
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            get;
        }
        
        [DispId(4)]
        string TextValue
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(4)]
            get;
        }
        
        [DispId(5)]
        string Unit
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(5)]
            get;
        }
        
        [DispId(6)]
        int ReserveID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(6)]
            get;
        }
        
        /// <summary>
        /// Uses the same RealValueArray name and id 100 as IResultHolder3, so callers index either
        /// interface as holder[i].
        /// </summary>
        [IndexerName("RealValueArray")]
        [DispId(100)]
        double this[[In()] int nResultIndex]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(100)]
            get;
        }
        
        [DispId(101)]
        int RealValueCount
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(101)]
            get;
        }
    }
    
    /// <summary>
    /// ISpyTools interface
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("172C716D-07E6-4A71-BE9A-61F536011A47")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface ISpyTools
    {
        /// <summary>
        /// The managed string is copied into a BSTR for the duration of the call, and no value
        /// comes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void WriteText([In()] [MarshalAs(UnmanagedType.BStr)] string sText);
    }
}
#pragma warning restore 1591
