/// <summary>
/// Turns a requested UI framework into a concrete application view: WPF yields a WPF
/// ApplicationView built with the optional width and height, while any other value throws
/// NotImplementedException with a resource string.
/// </summary>
internal static class ApplicationViewFactory
{
    public static JalteVia.View.IApplicationView CreateView(JalteVia.View.UiFramework framework, double? width = null, double? height = null)
    {
        switch(framework)
        {
            case JalteVia.View.UiFramework.WPF:
                {
                    return new JalteVia.View.WPF.ApplicationView(width, height);
                }
            default:
                {
                    throw new System.NotImplementedException(ResourceLoader.GetString(9216));
                }
        }
    }
}
