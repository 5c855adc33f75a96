namespace mountainsLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The MSXML DOM interfaces that IXMLDOMText and IDeprecated name, with the public MSXML
    /// interface ids. Both redeclare every member they call, so these are declared without
    /// members.
    /// </summary>
    [ComImport, TypeLibType((short)0x10c0), Guid("2933BF80-7B36-11D2-B20E-00C04F983E60")]
    public interface IXMLDOMNode
    {
    }

    [ComImport, TypeLibType((short)0x10c0), Guid("2933BF81-7B36-11D2-B20E-00C04F983E60")]
    public interface IXMLDOMDocument : IXMLDOMNode
    {
    }

    [ComImport, TypeLibType((short)0x10c0), Guid("2933BF82-7B36-11D2-B20E-00C04F983E60")]
    public interface IXMLDOMNodeList
    {
    }

    [ComImport, TypeLibType((short)0x10c0), Guid("2933BF83-7B36-11D2-B20E-00C04F983E60")]
    public interface IXMLDOMNamedNodeMap
    {
    }

    [ComImport, TypeLibType((short)0x10c0), Guid("2933BF84-7B36-11D2-B20E-00C04F983E60")]
    public interface IXMLDOMCharacterData : IXMLDOMNode
    {
    }
}
