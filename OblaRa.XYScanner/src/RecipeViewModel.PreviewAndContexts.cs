using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;

/// <summary>
/// The members the other pieces of RecipeViewModel and its callers use and no piece writes, and
/// the handlers of the dialogs the tab opens.
/// </summary>
internal partial class RecipeViewModel : ViewModelBase, INotifyPropertyChanged
{
    /// <summary>
    /// Starts true: the first preview timer tick takes the reset branch.
    /// </summary>
    private bool cmd = true;

    public event PropertyChangedEventHandler PropertyChanged
    {
        add { propertyChangedHandler += value; }
        remove { propertyChangedHandler -= value; }
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        propertyChangedHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public bool IsBatchJobsSetupInitialized { get; set; }

    public bool IsBatchMeasurementVisibleByStitching => IsStitchingEnabled;

    public bool IsUsingMeasurementRecipesByStitching => IsStitchingEnabled && IsEditMeasurementVisible;

    public bool IsSinglePageMeasurementVisibleByStitching => !IsStitchingEnabled;

    public int RecipeSweepCount => IsMasterJobSelected
        ? recipe2?.BatchParameters.SweepCount ?? 0
        : recipe2?.BatchParameters.FindBatchJobRecipe(selectedBatchJobName)?.SweepCount ?? 0;

    /// <summary>
    /// Shown once the motor link reports a rotation unit; setting it only re-reads the link.
    /// </summary>
    public bool RotationGroupBoxVisibility
    {
        get => configuration.IsRotationAvailable();
        set => OnPropertyChanged(nameof(RotationGroupBoxVisibility));
    }

    /// <summary>
    /// Removing a job needs a batch job, not the main job, to be selected.
    /// </summary>
    private bool CanExecuteCrl(object parameter) => !IsMasterJobSelected;

    private bool CanExecuteListItemCommand(object parameter) => selectedFile?.FullPath != null;

    private bool CanExecuteSelectedItem(object parameter) => selectedFile != null && recipe != null;

    private bool CanExecuteSelectedItemAlt(object parameter) => selectedFile?.FullPath != null;

    /// <summary>
    /// The preview follows the grid's height only while it is shown maximized.
    /// </summary>
    public void RefreshPreview()
    {
        if (cameraPreviewEnabled && isPreviewHidden)
        {
            AppServices.Report.AdjustPreviewHeight(true, PreviewHeight);
        }
        OnPropertyChanged(nameof(CameraSignalWindowHeight));
        OnPropertyChanged(nameof(PreviewHeight));
    }

    /// <summary>
    /// Called once the preview views exist; the heights that depend on them are read again.
    /// </summary>
    public void InitializePreview()
    {
        OnPropertyChanged(nameof(CameraSignalWindowHeight));
        OnPropertyChanged(nameof(PreviewHeight));
    }

    /// <summary>
    /// Switches the tab between camera preview and recipe view: the sensor's line stream, the
    /// device, the note and the preview height follow the flag.
    /// </summary>
    private void ApplyPreviewMode(bool enabled)
    {
        cameraPreviewEnabled = enabled;
        if (enabled)
            AppServices.Stage.StartScan(0, (int)WidthInterval);
        else
            AppServices.Stage.StopGrabbing();
        UpdateActiveDevice();
        AppServices.Report.AdjustPreviewHeight(isPreviewHidden, PreviewHeight);
        OnPropertyChanged(nameof(CameraSignalWindowHeight));
        OnPropertyChanged(nameof(PreviewHeight));
    }

    /// <summary>
    /// A recipe or job change sets the camera preview as asked, as the footer does before it loads
    /// a recipe.
    /// </summary>
    private void ResetUI(bool cameraPreview)
    {
        IsCameraPreviewEnabled = cameraPreview;
    }

    /// <summary>
    /// The intensity legend entry of the height view was switched; the tab's flag follows it.
    /// </summary>
    private void OnIntensityChanged(bool visible)
    {
        IsIntensity = visible;
    }

    /// <summary>
    /// The native resolution comes with the sensor; RecipeXRes is raised to it when read.
    /// </summary>
    public void SyncNativeResolution()
    {
        OnPropertyChanged(nameof(MinimumXRes));
        OnPropertyChanged(nameof(RecipeXRes));
    }

    /// <summary>
    /// Surfaces are All, Brightest, Top and Bottom; the first ticked one is detected with the
    /// chosen layer count.
    /// </summary>
    private void ApplySurfaceSelection()
    {
        if (SelectedSurfaceIndex < 0)
        {
            return;
        }
        AppServices.Stage?.ApplySurface((OblaRa.XYScanner.ViewModel.SurfaceType)SelectedSurfaceIndex, SelectedSurfaceLayer);
    }

    /// <summary>
    /// Material and sensitivity go to the sensor's peak detection by their list positions.
    /// </summary>
    private void LoadFilterSettings()
    {
        AppServices.Stage?.SetPeakDetection(MaterialTypes.IndexOf(SelectedMaterialType), Sensitivities.IndexOf(SelectedSensitivity), MinThickness);
    }

    /// <summary>
    /// The names follow the order of SortingOrderEnum; no head, or an order the list does not
    /// name, shows the first name.
    /// </summary>
    private string GetSortingOrderName(HeadParameters.SortingOrderEnum? sortingOrder)
    {
        int index = (int)(sortingOrder ?? default);
        return index < SortingOrders.Count ? SortingOrders[index] : SortingOrders[0];
    }

    private HeadParameters.SortingOrderEnum ParseSortingOrder(string name)
    {
        return (HeadParameters.SortingOrderEnum)Math.Max(0, SortingOrders.IndexOf(name));
    }

    /// <summary>
    /// Head layer lists shorter than layerSettings are filled up from it, so every layer can be
    /// read and sent; entries the head already has stay.
    /// </summary>
    private void FillLayerParameters(HeadParameters headParameters)
    {
        var refractiveIndexes = headParameters.Layers.RefractiveIndexes;
        var maxThicknesses = headParameters.Layers.MaxThicknesses;
        var intensityTypes = headParameters.Layers.IntensityTypes;
        for (int i = 1; i <= layerSettings.Count; i++)
        {
            if (refractiveIndexes.Count < i) refractiveIndexes.Add(layerSettings[i].RefractiveIndex);
            if (maxThicknesses.Count < i) maxThicknesses.Add(layerSettings[i].MaxThickness);
            if (intensityTypes.Count < i) intensityTypes.Add(layerSettings[i].IntensityType);
        }
        headParameters.Layers.RefractiveIndexes = refractiveIndexes;
        headParameters.Layers.MaxThicknesses = maxThicknesses;
        headParameters.Layers.IntensityTypes = intensityTypes;
    }

    /// <summary>
    /// The CSV output of the chosen job is read from the recipe again (the flag is not used); a
    /// changed count marks the recipe edited.
    /// </summary>
    private void OpenCsv(bool reload)
    {
        if (recipe2 != null)
        {
            CsvLayersSelected = recipe2.CountNumberOfSelectedLayers<CSVOut>();
        }
    }

    /// <summary>
    /// Writes the tab's recipe back to the file it was loaded from, when that is the recipe file
    /// named in the settings; a tab holding another file writes nothing.
    /// </summary>
    public void SaveRecipeToFile()
    {
        if (recipe2 == null || CurrentListItemName != AppServices.Settings.RecipePath)
        {
            return;
        }
        SaveRecipeToPath(CurrentListItemName);
    }

    /// <summary>
    /// The motor position is marked on the recipe chart when it is next drawn.
    /// </summary>
    public void UpdatePosition(double x, double y)
    {
        RecipesPanel.MarkPosition(x, y);
    }

    public bool IsMotorReady()
    {
        return configuration.IsConnected();
    }

    /// <summary>
    /// The motor panel shows X and Y in the tab's coordinates, so they become the start as they are.
    /// </summary>
    public void SetStartPosition()
    {
        RecipeStartX = AppServices.Calibration.CurrentPosX;
        RecipeStartY = AppServices.Calibration.CurrentPosY;
    }

    /// <summary>
    /// The reverse of the motor panel's display: X past the scan area offset, Y mirrored from
    /// 350000.
    /// </summary>
    public void MoveToStartPosition()
    {
        configuration.MoveToOffsetPosition((int)RecipeStartX, 350000 - (int)RecipeStartY);
    }

    /// <summary>
    /// Handler of the next-recipe selection dialog.
    /// </summary>
    private class RecipeSelectContext
    {
        public RecipeViewModel Owner;
        public RecipeSelectViewModel RecipeSelection;
        public RecipeSelectView RecipeSelectView;

        public void SelectNextRecipe()
        {
            Owner.applicationEngine.ApplicationView.Close(RecipeSelectView);
            if (!string.IsNullOrEmpty(RecipeSelection.SelectedRecipePath))
            {
                Owner.SelectedNextRecipe = RecipeSelection.SelectedRecipePath;
            }
        }
    }

    /// <summary>
    /// Handler of the measurement editor window.
    /// </summary>
    private class ExitConfirmHandler
    {
        public RecipeViewModel Owner;
        public MeasurementEditViewModel CloseRequest;

        public void ConfirmExit()
        {
            Owner.applicationEngine.ApplicationView.Close(CloseRequest.MeasurementEditor);
            // The editor closed with its edits copied into the recipe: the tab's save covers them.
            if (CloseRequest.IsDirty)
                Owner.HasChanges = true;
        }
    }

    /// <summary>
    /// Handler of the save-as dialog; the dialog saves by itself.
    /// </summary>
    private class RecipeSaveAsContext
    {
        public RecipeViewModel Owner;
        public RecipeSaveAs RecipeSaveAsView;

        public void ApplyRecipeSaveAs()
        {
            Owner.applicationEngine.ApplicationView.Close(RecipeSaveAsView);
        }
    }

    /// <summary>
    /// Handler of the minidoc selection dialog.
    /// </summary>
    private class MiniDocSelectHandler
    {
        public RecipeViewModel Owner;
        public MiniDocSelectViewModel MiniDocViewModel;
        public SelectMinidocView SelectMiniDocView;

        public void ConfirmMiniDoc()
        {
            Owner.SelectedMiniDoc = MiniDocViewModel.SelectedMiniDoc;
            Owner.applicationEngine.ApplicationView.Close(SelectMiniDocView);
        }

        public void CancelMiniDoc()
        {
            Owner.applicationEngine.ApplicationView.Close(SelectMiniDocView);
        }
    }

    /// <summary>
    /// Handler of the add-job dialog; the dialog adds the job to the recipe, the list is rebuilt
    /// from it.
    /// </summary>
    private class AddJobContext
    {
        public RecipeViewModel Owner;
        public AddNewJob AddNewJobView;

        public void AddJob()
        {
            Owner.applicationEngine.ApplicationView.Close(AddNewJobView);
            Owner.RebuildJobs();
        }
    }
}
