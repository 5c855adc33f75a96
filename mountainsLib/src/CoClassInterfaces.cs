namespace mountainsLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interfaces: each carries the IID of its class's default interface and names the
    /// class in CoClass, so "new MountainX()" creates the registered COM object.
    /// </summary>
    [ComImport, Guid("8B5ADABB-0011-4180-A7D8-F6A484279078"), CoClass(typeof(MountainXClass))]
    public interface MountainX : IMountains, IMountainsEvents_Event
    {
    }

    [ComImport, Guid("172C716D-07E6-4A71-BE9A-61F536011A47"), CoClass(typeof(SpyToolsClass))]
    public interface SpyTools : ISpyTools
    {
    }

    [ComImport, Guid("1E88898E-0D39-4698-A04F-CBEE097221D3"), CoClass(typeof(DongleToolsClass))]
    public interface DongleTools : IDongleTools
    {
    }

    [ComImport, Guid("997965B9-F96C-4544-AE25-72BA0EB9A3EA"), CoClass(typeof(CoStudiableFactoryClass))]
    public interface CoStudiableFactory : IStudiableFactory
    {
    }

    [ComImport, Guid("B0611589-1A4B-462C-B893-7572C9C527F9"), CoClass(typeof(CoTemplateOnFolderClass))]
    public interface CoTemplateOnFolder : ITemplateOnFolder
    {
    }

    [ComImport, Guid("A07C52BE-A91E-4C70-BB1A-71B324A614A9"), CoClass(typeof(AddonParameterHandlerClass))]
    public interface AddonParameterHandler : IAddonParameterHandler
    {
    }

    /// <summary>
    /// Passed through to the server only (ApplyTemplate2, ApplyTemplateOnFolder, the template
    /// events). Its IID and class are not in these sources, so it is no ComImport type and has no
    /// members.
    /// </summary>
    public interface CoTemplatePostTreatment
    {
    }

    /// <summary>
    /// Exchanged through ITemplateOnFolder only. Its IID and class are not in these sources.
    /// </summary>
    public interface CoTemplateStudiableFolderInfo
    {
    }
}
