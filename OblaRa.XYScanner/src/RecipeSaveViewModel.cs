/*
 * Lets the user save the current recipe under a new name as an .xys file, then optionally rebuild
 * and reselect a list of recipe files. OK turns the typed name into a path, has
 * AppServices.Measure write the recipe there, and only after that succeeds records the name and
 * path in the settings and reinitializes the measurement. The OK and Cancel commands are created
 * on first access and cached. Completed is raised after Cancel and after OK, except when saving
 * throws.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.ViewModel;
using JalteVia.View;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;

class RecipeSaveViewModel : INotifyPropertyChanged
{
    private ICommand _okCommand;
    private ICommand _cancelCommand;
    private Setup _setup;
    private string _recipeFolder;
    private ScannerRecipe _recipe;
    private string _recipeName = "";
    /// <summary>
    /// Configured and enabled only inside RefreshRecipeList.
    /// </summary>
    private readonly FileSystemWatcher _recipeWatcher = new FileSystemWatcher();
    /// <summary>
    /// Rebuilt by RefreshRecipeList, sorted by file name.
    /// </summary>
    private readonly ObservableCollection<RecipeSelectViewModel.RecipeFileItem> _recipeFiles = new ObservableCollection<RecipeSelectViewModel.RecipeFileItem>();

    public RecipeSaveViewModel(string recipeFolder, Setup settings, ScannerRecipe recipe)
    {
        this._setup = settings;
        this._recipe = recipe;
        this._recipeFolder = recipeFolder;
        // Defaults to true, so a successful save rebuilds the list and reselects the new entry
        // unless the caller turns this off.
        this.ReloadListOnSave = true;
    }

    public event CompletedHandler Completed;

    public string RecipeName
    {
        get { return this._recipeName; }
        set
        {
            this._recipeName = value;
            this.OnPropertyChanged();
        }
    }

    public ICommand OkCommand
    {
        get
        {
            // OK is enabled only while CanOK sees a name that is not blank.
            return this._okCommand ?? (this._okCommand = new RelayCommand(t => this.OK(), t => this.CanOK()));
        }
    }

    public ICommand CancelCommand
    {
        get
        {
            return this._cancelCommand ?? (this._cancelCommand = new RelayCommand(t => this.Cancel(), t => true));
        }
    }

    public bool ReloadListOnSave { get; set; }

    private void OK()
    {
        RecipeViewModel mainViewModel = AppServices.Measure;
        // IsDirty is set before the attempt. If the name is empty or the recipe already exists,
        // nothing is saved, IsDirty stays true and Completed still fires.
        mainViewModel.IsDirty = true;

        if (this.RecipeName.Length > 0 && !this._recipe.DoesRecipeExits(this.RecipeName))
        {
            string path = this._recipeFolder;
            // The folder string is used as it stands, so it must already end with a directory
            // separator. For example, folder "R\" and name "A.b" give "R\A.xys".
            path += Path.GetFileNameWithoutExtension(this.RecipeName) + ".xys";

            try
            {
                AppServices.Measure.SaveRecipeToPath(path);
                AppServices.Scan.ShowRecipeInfo = true;
                if (this.ReloadListOnSave)
                    this.RefreshRecipeList(this._recipeName);
            }
            catch (Exception)
            {
                // On failure IsDirty is cleared and the method returns early, so Completed is not
                // raised and the settings keep the previous path.
                MessageService.Show("Save error", "", new FSMessageBoxOptions { Severity = FSMessageSeverity.Error });
                AppServices.Measure.IsDirty = false;
                return;
            }

            // Reached only after a successful save, so the settings never point at a file that
            // failed to write.
            AppServices.Measure.RecipeName = this._recipeName;
            AppServices.Settings.RecipePath = path;
            AppServices.Settings.Save();
            AppServices.Measure.IsDirty = false;
            AppServices.Image.InitializeMeasurement(false, true);
        }

        this.RunCompetedEvent();
    }

    public void RefreshRecipeList(string recipeName)
    {
        // The list is cleared first. If setting the watcher path throws, the method returns and
        // leaves the list empty.
        this._recipeFiles.Clear();
        try
        {
            this._recipeWatcher.Path = AppServices.Settings.RecipeFolder;
        }
        catch (Exception)
        {
            return;
        }

        this._recipeWatcher.NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName;
        this._recipeWatcher.Filter = StringTableLoader.GetString(1580);
        this._recipeWatcher.EnableRaisingEvents = true;

        // Enumerates the watcher's folder with the same pattern as its filter.
        var allFile = new DirectoryInfo(this._recipeWatcher.Path).GetFiles(StringTableLoader.GetString(1580)).OrderBy(e => e.Name).ToArray();
        for (int i = 0; i < allFile.Length; i++)
        {
            FileInfo file = allFile[i];
            this._recipeFiles.Add(new RecipeSelectViewModel.RecipeFileItem
            {
                Name = Path.GetFileNameWithoutExtension(file.Name),
                Time = file.LastWriteTime.ToString(StringTableLoader.GetString(1574)),
                FullPath = file.DirectoryName + StringTableLoader.GetString(1597) + file.Name,
            });
        }

        // Every match is assigned in turn, so with duplicate names the last one wins. The
        // comparison is exact and case-sensitive.
        foreach (RecipeSelectViewModel.RecipeFileItem item in this._recipeFiles)
        {
            if (recipeName.Equals(item.Name))
            {
                AppServices.Measure.SelectedListViewItem = item;
            }
        }
    }

    private bool CanOK()
    {
        return this.RecipeName.Trim().Length > 0;
    }

    private void Cancel()
    {
        this.RunCompetedEvent();
    }

    private void RunCompetedEvent()
    {
        // Safe when nobody has subscribed.
        this.Completed?.Invoke();
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged([CallerMemberName] String propertyName = null)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
}
