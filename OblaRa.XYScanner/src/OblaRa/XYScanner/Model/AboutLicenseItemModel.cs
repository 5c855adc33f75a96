/*
 * Describes one third-party license entry for the about view. Create builds an item whose license
 * text is looked up by resource key in the assembly's LicenseText resources. IsSelected is the
 * only property that raises PropertyChanged, so a bound list can follow selection, while changes
 * to the other fields after binding are not reported.
 */
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using OblaRa.XYScanner.Annotations;

namespace OblaRa.XYScanner.Model;

internal class AboutLicenseItemModel : INotifyPropertyChanged
{
    private bool _isSelectedField;
    private string _name;
    private string _copyright;
    private string _version;
    private string _author;
    private string _resourceKey;
    private string _website;
    private string _licenseText;
    private string _notice;

    public string Name
    {
        get => _name;
        set => _name = value;
    }

    public string Copyright
    {
        get => _copyright;
        set => _copyright = value;
    }

    public string Version
    {
        get => _version;
        set => _version = value;
    }

    public string Author
    {
        get => _author;
        set => _author = value;
    }

    public string ResourceKey
    {
        get => _resourceKey;
        set => _resourceKey = value;
    }

    public string Website
    {
        get => _website;
        set => _website = value;
    }

    public string LicenseText
    {
        get => _licenseText;
        set => _licenseText = value;
    }

    public string Notice
    {
        get => _notice;
        set => _notice = value;
    }

    public bool IsSelected
    {
        get => _isSelectedField;
        set
        {
            // Returning on an unchanged value keeps a two-way selection binding from raising
            // PropertyChanged again for the same value.
            if (value == _isSelectedField) return;
            _isSelectedField = value;
            OnPropertyChanged();
        }
    }

    public static AboutLicenseItemModel Create( string license, string name = null,
        string version = "", string author = "")
    {
        var resourceManager = new ResourceManager( @"OblaRa.XYScanner.Resources.LicenseText", Assembly.GetExecutingAssembly() );
        // GetObject returns null for a key that is not in the resources, and the null-conditional
        // ToString then leaves LicenseText null instead of throwing.
        var text = resourceManager.GetObject( license );
        return new AboutLicenseItemModel
        {
            ResourceKey = license,
            Name = name,
            Version = version,
            Author = author,
            LicenseText = text?.ToString()
        };
    }

    #region Property Changed Event Handling

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null )
    {
        PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
    }

    #endregion
}
