/*
 * Lists the .xys recipe files of a folder so the user can pick one, and preselects the recipe
 * named in the saved settings. The constructor checks the focus device through ScannerLink and
 * then builds the list once. OK stores the chosen file's full path in SelectedRecipePath and
 * raises Completed. Cancel raises Completed without setting it. Both paths refresh
 * AppServices.Measure and clear its IsInitializing flag.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;

class RecipeSelectViewModel : INotifyPropertyChanged
{

    /// <summary>
    /// Stays null until OK runs with a selection, so after Completed a null value means Cancel was
    /// chosen.
    /// </summary>
    public string SelectedRecipePath;
    private readonly string _recipeFolder;
    private ICommand _okCommand;
    private ICommand _cancelCommand;
    private RecipeFileItem _selectedListViewItem;
    private readonly RecipeSelectView _view;
    private bool _isCancelEnabled = true;
    private bool _clearOblaRaMap = true;
    private bool _clearCheckBoxVisible = true;

    public RecipeSelectViewModel(string recipeFolder)
    {
        ScannerLink.GetInstance().VerifyFocusDevice("");
        this._recipeFolder = recipeFolder;
        this.Initialize();
    }

    public event CompletedHandler Completed;
    public bool ClearOblaRaMap
    {
        get => this._clearOblaRaMap;
        set
        {
            this._clearOblaRaMap = value;
            this.OnPropertyChanged();
        }
    }

    public bool ClearCheckBoxVisible
    {
        // Reports visible only when the stored flag is set and AppServices.State.IsOblaRaMap is
        // true. The setter changes only the flag.
        get => this._clearCheckBoxVisible && AppServices.State.IsOblaRaMap;
        set
        {
            this._clearCheckBoxVisible = value;
            this.OnPropertyChanged();
        }
    }

    public RecipeSelectView RecipeView => this._view;

    public RecipeFileItem SelectedListViewItem
    {
        get => this._selectedListViewItem;
        set
        {
            this._selectedListViewItem = value;
            this.OnPropertyChanged();
        }
    }

    public bool IsCancelEnabled
    {
        get => this._isCancelEnabled;
        set
        {
            this._isCancelEnabled = value;
            this.OnPropertyChanged();
        }
    }

    public ObservableCollection<RecipeFileItem> FilesCollection { get; } = new ObservableCollection<RecipeFileItem>();

    public ICommand OkCommand
    {
        get
        {
            // Enabled only when an item with a FullPath is selected.
            return this._okCommand ?? (this._okCommand = new RelayCommand(t => this.OK(), t => this.CanOK()));
        }
    }

    public ICommand CancelCommand
    {
        get
        {
            return this._cancelCommand ?? (this._cancelCommand = new RelayCommand(t => this.Cancel(), t => this.CanCancel()));
        }
    }

    private void OK()
    {
        RecipeViewModel mainViewModel = AppServices.Measure;

        // The refresh and the flag change happen before the selection check, so they take effect
        // even when OK returns without raising Completed.
        mainViewModel.RefreshAll();
        AppServices.Measure.IsInitializing = false;

        if (this._selectedListViewItem == null)
            return;

        this.SelectedRecipePath = this._selectedListViewItem.FullPath;

        this.Completed?.Invoke();
    }

    private void Cancel()
    {
        RecipeViewModel mainViewModel = AppServices.Measure;

        bool loadingUnwantedRecipe = false;
        // Cancel clears IsInitializing before refreshing, the reverse of the order in OK.
        mainViewModel.IsInitializing = loadingUnwantedRecipe;
        AppServices.Measure.RefreshAll();

        this.Completed?.Invoke();
    }
    private void Initialize()
    {
        // At construction no item is selected yet, so the name normally comes from the saved
        // RecipePath.
        RecipeFileItem oldSelectedItem = this.SelectedListViewItem;

        string oldSelectedName;
        if (oldSelectedItem != null && oldSelectedItem.Name.Length > 0)
        {
            oldSelectedName = Path.GetFileNameWithoutExtension(this.SelectedListViewItem?.Name);
        }
        else
        {
            // A null RecipePath yields null, and then the preselection loop below is skipped.
            oldSelectedName = Path.GetFileNameWithoutExtension(AppServices.Settings.RecipePath);
        }


        this.FilesCollection.Clear();
        // DirectoryInfo.GetFiles throws if the folder is missing, and that exception leaves the
        // constructor.
        var allFile = new DirectoryInfo(this._recipeFolder).GetFiles("*.xys").OrderBy(e => e.Name).ToArray();
        for (int i = 0; i < allFile.Length; i++)
        {
            FileInfo file = allFile[i];
            this.FilesCollection.Add(new RecipeFileItem
            {
                Name = Path.GetFileNameWithoutExtension(file.Name),
                Time = file.LastWriteTime.ToString(StringTableLoader.GetString(14721)),
                FullPath = $"{file.DirectoryName}\\{file.Name}",
            });
        }

        if (oldSelectedName != null)
            foreach (RecipeFileItem item in this.FilesCollection)
            {
                // Names are compared exactly and case-sensitively. The first match is selected and
                // the method stops.
                if (oldSelectedName.Equals(Path.GetFileNameWithoutExtension(item.Name)))
                {
                    this.SelectedListViewItem = item;
                    return;
                }
            }
    }

    private bool CanOK()
    {
        return this.SelectedListViewItem?.FullPath != null;
    }

    /// <summary>
    /// Cancel is available whenever IsCancelEnabled is set, independent of the selection.
    /// </summary>
    private bool CanCancel()
    {
        return this.IsCancelEnabled;
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged([CallerMemberName] String propertyName = null)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    /// <summary>
    /// Item type shared with RecipeSaveViewModel and AppServices.Measure.SelectedListViewItem. Name
    /// has no extension and Time holds the already formatted last-write time.
    /// </summary>
    public class RecipeFileItem
    {
        public string FullPath { get; set; }

        public string Name { get; set; }

        public string Time { get; set; }
    }
}
