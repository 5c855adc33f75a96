internal class LicenseResources
{
    public const string LicensesResourceName = "OblaRa.XYScanner.Properties.Licenses";

    public const string LicensesResxPath = ".\\Licenses.resx";
}
