/*
 * Backs a units-settings dialog. The constructor loads the unit choice and the overwrite flag from
 * AppServices.Settings, the view binds to the paired metric and imperial flags, and OK writes them
 * back and saves before raising Completed. Cancel raises Completed without touching settings. Two
 * more commands open user management and recipe export as separate windows through the application
 * engine, and each window is closed when its own model reports completion.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using JalteVia.Model;
using OblaRa.XYScanner.ViewModel;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;

// ReSharper disable once CheckNamespace
internal class UnitsSettingsViewModel : INotifyPropertyChanged
{
    #region Field Declarations

    private System.Windows.Input.ICommand _okCommand;
    private System.Windows.Input.ICommand _cancelCommand;
    private System.Windows.Input.ICommand _manageUsersCommand;
    private System.Windows.Input.ICommand _exportRecipesCommand;

    private readonly ApplicationEngine _applicationEngine;
    private bool _IsMetricUnit = false;
    private bool _overwriteMeasurement = true;
    private bool _IsImperialunit = false;

    #endregion

    #region Methods

    public UnitsSettingsViewModel(ApplicationEngine applicationEngine)
    {
        _applicationEngine = applicationEngine;
        // Settings store imperial and this model stores metric, hence the negation. The setter
        // also sets the imperial flag.
        IsMetricUnit = !AppServices.Settings.ImperialUnits;
        OverwriteMeasurement = AppServices.Settings.OverWriteMeasurement;
    }

    private void OnOk()
    {
        // True only when the choice differs from the stored one. With stored imperial true and the
        // user picking metric, true == true gives true, so the save branch runs. An unchanged
        // choice skips it.
        var shouldSave = IsMetricUnit == AppServices.Settings.ImperialUnits;

        if (shouldSave)
        {
            // Scan cloud data is stored before the stored unit setting is flipped.
            AppServices.Scan.StoreCloudData();
            AppServices.Settings.ImperialUnits = !IsMetricUnit;
        }
        AppServices.Settings.OverWriteMeasurement = OverwriteMeasurement;

        // The overwrite flag is written on every OK, changed or not, and Save persists both
        // values.
        AppServices.Settings.Save();

        Completed?.Invoke();
    }

    private void OnCanncel()
    {
        Completed?.Invoke();
    }

    private void OnManageUsers()
    {
        _applicationEngine.UserManagementModel.InitializeView();
        // Subscribing before showing ensures the view is closed when the user management model
        // raises Completed.
        _applicationEngine.UserManagementModel.Completed += UserManagementViewDisplayCompleted;

        _applicationEngine.ApplicationView.ShowIndependently(_applicationEngine.UserManagementModel.View, true, true, false, null);
    }


    private void OnExportRecipes()
    {
        var exportViewModel = new RecipeFolderViewModel(AppServices.Scan.ScannerModel);
        var exportView = new OblaRa.XYScanner.View.RecipeFolderView { DataContext = exportViewModel };
        // The lambda captures this particular view, so completion closes the window it was shown
        // in. A fresh model and view are built on every call.
        exportViewModel.Completed += () => _applicationEngine.ApplicationView.Close(exportView);

        _applicationEngine.ApplicationView.ShowIndependently(exportView, true, true, false, null);
    }

    private void UserManagementViewDisplayCompleted()
    {
        _applicationEngine.ApplicationView.Close(_applicationEngine.UserManagementModel.View);

    }

    protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }


    #endregion

    #region Data

    #region Command

    public System.Windows.Input.ICommand OkCommand
    {
        get
        {
            return _okCommand ?? (_okCommand = new RelayCommand(OkCommandExecute, null));
        }
    }
    public System.Windows.Input.ICommand CancelCommand
    {
        get
        {
            return _cancelCommand ?? (_cancelCommand = new RelayCommand(CancelCommandExecute, null));
        }
    }
    public System.Windows.Input.ICommand ManageUsersCommand
    {
        get
        {
            return _manageUsersCommand ?? (_manageUsersCommand = new RelayCommand(this.ManageUsersCommandExecute, null));
        }
    }
    public System.Windows.Input.ICommand ExportRecipesCommand
    {
        get
        {
            return _exportRecipesCommand ?? (_exportRecipesCommand = new RelayCommand(this.ExportRecipesCommandExecute, null));
        }
    }
    private void OkCommandExecute(Object obj)
    {
        OnOk();
    }
    private void CancelCommandExecute(Object obj)
    {
        OnCanncel();
    }
    private void ManageUsersCommandExecute(Object obj)
    {
        OnManageUsers();
    }
    private void ExportRecipesCommandExecute(Object obj)
    {
        OnExportRecipes();
    }

    #endregion

    #region Definitions

    public bool CanManageUsers
    {
        get
        {
            // Asks the user management model whether the MaintananceUser access level is granted.
            return _applicationEngine.UserManagementModel.CanUserAccessFeature(JalteVia.ViewModel.UserManagementViewModel.AccessLevel.MaintananceUser);
        }
    }

    public bool IsMetricUnit
    {
        get => _IsMetricUnit;
        set
        {
            _IsMetricUnit = value;
            _IsImperialunit = !value;
            // Each setter updates both backing fields and notifies both properties, so bindings to
            // either flag stay opposite. Setting IsMetricUnit false makes IsImperialUnit true.
            RaisePropertyChanged(nameof(IsImperialUnit));
            RaisePropertyChanged();
        }
    }
    public bool IsImperialUnit
    {
        get => _IsImperialunit;
        set
        {
            _IsImperialunit = value;
            _IsMetricUnit = !value;
            RaisePropertyChanged(nameof(IsMetricUnit));
            RaisePropertyChanged();
        }
    }
    public bool OverwriteMeasurement { get => _overwriteMeasurement; set { _overwriteMeasurement = value; RaisePropertyChanged(); } }
    #endregion

    #endregion

    #region Events

    #region Complete Event

    /// <summary>
    /// Raised by both OK and Cancel with no arguments, so listeners cannot tell which one closed
    /// the dialog.
    /// </summary>
    public event CompletedHandler Completed;

    #endregion

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

}
