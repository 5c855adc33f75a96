/*
 * Builds the about-box view and supplies its bindings: the constructor creates the view, loads a
 * fixed list of license entries, reads the assembly version and version texts from ScannerLink,
 * and only then sets itself as the view's DataContext. Version, license and selection properties
 * raise PropertyChanged only when a new value differs from the stored one. MountainsCommand is
 * created on first read and calls ShowAboutBox on the application state's MapView. CloseCommand is
 * not created here, so it stays null until something assigns it.
 */
using OblaRa.XYScanner.Model;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using OblaRa.XYScanner.Annotations;

internal class AboutViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Created with the field, so LoadLicenseItems can fill it during the constructor without a
    /// null check.
    /// </summary>
    private System.Collections.ObjectModel.ObservableCollection<AboutLicenseItemModel> _licenseItems = new System.Collections.ObjectModel.ObservableCollection<AboutLicenseItemModel>();
 

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// View has a plain setter with no notification, so replacing the view does not tell bindings
    /// about it.
    /// </summary>
    private OblaRa.XYScanner.View.AboutBoxView _view;

    public OblaRa.XYScanner.View.AboutBoxView View
    {
        get { return _view; }
        set { _view = value; }
    }

    /// <summary>
    /// The view is created here and gets this instance as its DataContext once the version fields
    /// are filled.
    /// </summary>
    internal AboutViewModel()
    {
        View = new OblaRa.XYScanner.View.AboutBoxView();
        // Each version text and status below comes from this one ScannerLink instance, read once
        // when the view model is built; later changes in ScannerLink are not picked up.
        ScannerLink settings = ScannerLink.GetInstance();
        LoadLicenseItems();
        // This goes through the property setter and raises PropertyChanged, but no view is bound
        // yet, and the null-conditional invoke lets that pass with no subscribers.
        Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        // These assignments go to the backing fields, not the properties, so no PropertyChanged is
        // raised; they are already set before the view gets its DataContext.
        _mversion = settings.GetZVersionText();
        _libraryVersion = settings.GetRotationVersionText();
        _cameraVersion = settings.GetCameraVersionText();
        // Mversion holds the Z version text and ZVersion holds the rotation version status, so a
        // binding to either name shows the value read here, not what the name suggests.
        _ZVersion = settings.GetRotationVersionStatus();
        View.DataContext = this;
    }

    private string _version;

    public string Version
    {
        get
        {
            return _version;
        }
        set
        {
            // String == compares text, so assigning an equal string raises no notification.
            if (value == _version)
                return;
            _version = value;
            OnPropertyChanged();
        }
    }

    private string _mversion;

    public string Mversion
    {
        get
        {
            return _mversion;
        }
        set
        {
            if (value == _mversion)
                return;
            _mversion = value;
            OnPropertyChanged();
        }
    }



    private string _libraryVersion;

    public string LibraryVersion
    {
        get
        {
            return _libraryVersion;
        }
        set
        {
            if (value == _libraryVersion)
                return;
            _libraryVersion = value;
            OnPropertyChanged();
        }
    }

    private string _cameraVersion;

    /// <summary>
    /// The property name starts in lower case; bindings must use exactly cameraVersion.
    /// </summary>
    public string cameraVersion
    {
        get
        {
            return _cameraVersion;
        }
        set
        {
            if (value == _cameraVersion)
                return;
            _cameraVersion = value;
            OnPropertyChanged();
        }
    }

    private string _ZVersion;


    public string ZVersion
    {
        get
        {
            return _ZVersion;
        }
        set
        {
            if (value == _ZVersion)
                return;
            _ZVersion = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Read-only and computed on each read from the application state, so it never raises
    /// PropertyChanged; the view sees the value current when the binding reads it.
    /// </summary>
    public bool IsOblaRaMap
    {
        get
        {
            return AppServices.State.IsOblaRaMap;
        }
    }

    public System.Collections.ObjectModel.ObservableCollection<AboutLicenseItemModel> LicenseItems
    {
        get { return _licenseItems; }
        set
        {
            // Equals on two collections compares references here, so assigning the same instance
            // again does nothing.
            if (Equals(value, _licenseItems))
                return;
            _licenseItems = value;
            OnPropertyChanged();
        }
    }

    private AboutLicenseItemModel _currentlySelectedItem = null;

    public AboutLicenseItemModel CurrentlySelectedItem
    {
        get { return _currentlySelectedItem; }
        set
        {
            if (Equals(value, _currentlySelectedItem))
                return;
            _currentlySelectedItem = value;
            OnPropertyChanged();
        }
    }

    private System.Windows.Input.ICommand _closeCommand;

    public System.Windows.Input.ICommand CloseCommand
    {
        get { return _closeCommand; }
        set
        {
            if (Equals(value, _closeCommand))
                return;
            _closeCommand = value;
            OnPropertyChanged();
        }
    }

    private System.Windows.Input.ICommand _mountainsCmd;
    public System.Windows.Input.ICommand MountainsCommand
    {
        get
        {
            if (_mountainsCmd == null)
            {
                // Its can-execute check always returns true, so the command is never disabled.
                _mountainsCmd = new OblaRa.XYScanner.ViewModel.RelayCommand(OpenMountains, (e) => true);
            }
            return _mountainsCmd;
        }
    }

    /// <summary>
    /// Rebuilds the list from scratch, so calling it again gives the same eight entries in the same
    /// order, Apache entries first and MIT entries after.
    /// </summary>
    public void LoadLicenseItems()
    {
        // One Clear already empties the collection, so this loop body runs at most once; bound
        // lists get a reset notification before the adds.
        while (LicenseItems.Count > 0)
        {
            LicenseItems.Clear();
        }

        LicenseItems.Add(AboutLicenseItemModel.Create("Apache License", "OblaRa***", "2018", "Terms"));
        LicenseItems.Add(AboutLicenseItemModel.Create("Apache License", "Cinch.WPF", "2012", "Apache License"));
        LicenseItems.Add(AboutLicenseItemModel.Create("Apache License", "MaterialDesignInXamlToolkit", "2018", "Terms"));

        LicenseItems.Add(AboutLicenseItemModel.Create("MIT License", "LightningCharts", "2018-2018", "Terms"));
        LicenseItems.Add(AboutLicenseItemModel.Create("MIT License", "Newtonsoft.Json", "2017", "Terms"));
        LicenseItems.Add(AboutLicenseItemModel.Create("MIT License", "NLog", "2018", "Terms"));


        LicenseItems.Add(AboutLicenseItemModel.Create("MIT License", "WriteableBitmapEx", "2015", "Terms"));
        LicenseItems.Add(AboutLicenseItemModel.Create("MIT License", "WriteableBitmapEx", "2015", "Terms"));
    }

    private void ShowAboutBox()
    {
        // Does nothing if the application state is null, but throws if the state exists and
        // MapView is null.
        AppServices.State?.MapView.ShowAboutBox();
    }

    /// <summary>
    /// The command parameter is ignored.
    /// </summary>
    private void OpenMountains(object parameter)
    {
        ShowAboutBox();
    }

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so setters can call this with no
    /// argument.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }


}
