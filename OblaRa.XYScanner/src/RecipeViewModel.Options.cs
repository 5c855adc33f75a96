/*
 * Exposes a scanner recipe's options to data binding as a partial of RecipeViewModel, where each
 * property reads from and writes to the selected head parameters, recipe2's batch parameters or
 * scannerRecipe. Most setters follow the same order: return early when nothing changes, set
 * HasChanges, store the value, push hardware-relevant values through ApplyRecipeToHardware or
 * PushCalibrationParameters, then raise change notifications so bound views re-read. Gain changes
 * go straight to the stage while camera triggering is locked. A timer handles the camera preview's
 * raw-image phase in two steps. Changing the job or the selected recipe file reloads data through
 * OpenCsv or LoadSelectedRecipe, and a recipe switch can first prompt to save unsaved edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using JalteVia.View;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.ViewModel;

partial class RecipeViewModel : ViewModelBase, INotifyPropertyChanged
{
    /// <summary>
    /// Checkbox state kept apart from the numeric parameter: a value of 0 shows the stored
    /// isJobReady flag, so the box can be ticked while the parameter is still 0. Any nonzero value
    /// always reads as ticked.
    /// </summary>
    public bool IsMissingFirstLayer
    {
        get
        {
            // Scanners that lack the parameter always report false, whatever is stored.
            if (!Scanner.IsParameterSupported("DetectMissingFirstLayer")) return false;
            return MissingFirstLayer == 0 ? isJobReady : MissingFirstLayer != 0;
        }
        set
        {
            // Ticking only records the flag, while unticking also resets the parameter to 0, which
            // reaches the hardware through MissingFirstLayer's setter.
            isJobReady = value;
            if (!isJobReady) MissingFirstLayer = 0;
            OnPropertyChanged("IsMissingFirstLayer");
        }
    }

    public int MissingFirstLayer
    {
        // Reads 0 when no head parameters are selected.
        get { return GetSelectedHeadParameters()?.DetectMissingFirstLayer ?? 0; }
        set
        {
            // With no head parameters selected, the value is not stored, but ApplyRecipeToHardware
            // is still called, with null, and the notification still fires.
            HeadParameters headParameters = GetSelectedHeadParameters();
            if (headParameters != null)
            {
                // Writing the same value returns before HasChanges, the hardware push and the
                // notification.
                if (value == headParameters.DetectMissingFirstLayer) return;
                HasChanges = true;
                headParameters.DetectMissingFirstLayer = value;
            }
            ApplyRecipeToHardware(headParameters);
            OnPropertyChanged("MissingFirstLayer");
        }
    }

    /// <summary>
    /// Works the same way as IsMissingFirstLayer, but for the X parameter, with isPreviewReady
    /// holding the checkbox state while the value is 0.
    /// </summary>
    public bool IsMissingFirstLayerX
    {
        get
        {
            if (!Scanner.IsParameterSupported("DetectMissingFirstLayerX")) return false;
            return MissingFirstLayerX == 0 ? isPreviewReady : MissingFirstLayerX != 0;
        }
        set
        {
            isPreviewReady = value;
            if (!isPreviewReady) MissingFirstLayerX = 0;
            OnPropertyChanged("IsMissingFirstLayerX");
        }
    }

    public int MissingFirstLayerX
    {
        get { return GetSelectedHeadParameters()?.DetectMissingFirstLayerX ?? 0; }
        set
        {
            HeadParameters headParameters = GetSelectedHeadParameters();
            if (headParameters != null)
            {
                if (value == headParameters.DetectMissingFirstLayerX) return;
                HasChanges = true;
                headParameters.DetectMissingFirstLayerX = value;
            }
            ApplyRecipeToHardware(headParameters);
            OnPropertyChanged("MissingFirstLayerX");
        }
    }

    /// <summary>
    /// Works the same way as IsMissingFirstLayer, but for the minimum length parameter, with
    /// isSaveEnabled holding the checkbox state while the value is 0.
    /// </summary>
    public bool IsMissingFirstLayerMinLength
    {
        get
        {
            if (!Scanner.IsParameterSupported("DetectMissingFirstLayerMinLength")) return false;
            return MissingFirstLayerMinLength == 0 ? isSaveEnabled : MissingFirstLayerMinLength != 0;
        }
        set
        {
            isSaveEnabled = value;
            if (!isSaveEnabled) MissingFirstLayerMinLength = 0;
            OnPropertyChanged("IsMissingFirstLayerMinLength");
        }
    }

    public int MissingFirstLayerMinLength
    {
        get { return GetSelectedHeadParameters()?.DetectMissingFirstLayerMinLength ?? 0; }
        set
        {
            HeadParameters headParameters = GetSelectedHeadParameters();
            if (headParameters != null)
            {
                if (value == headParameters.DetectMissingFirstLayerMinLength) return;
                HasChanges = true;
                headParameters.DetectMissingFirstLayerMinLength = value;
            }
            ApplyRecipeToHardware(headParameters);
            OnPropertyChanged("MissingFirstLayerMinLength");
        }
    }

    /// <summary>
    /// Flag to indicate whether the intensity calibration file exists
    /// </summary>
    public bool CanUseIntensityCalibration => File.Exists(AppServices.Settings.RecipeFolder + "SystemCalibrationIntensity.txt");
    /// <summary>
    /// Flag to indicate whether the user has chosen to apply intensity calibration
    /// </summary>
    public bool IsIntensityCalibration
    {
        // Being enabled is encoded as a non-empty calibration file path on the head parameters,
        // not as a separate flag.
        get { return !string.IsNullOrEmpty(GetSelectedHeadParameters()?.CalibFileIntensity); }
        set
        {
            HeadParameters headParameters = GetSelectedHeadParameters();
            if (headParameters != null)
            {
                // The comparison uses the getter, so setting the state that is already in effect
                // changes nothing.
                if (value == IsIntensityCalibration) return;
                // Intensity calibration and Z compensation are mutually exclusive: turning this
                // one on first clears Z compensation through its own setter, which pushes and
                // notifies for that change.
                if (value && IsZCompensationCalibration) IsZCompensationCalibration = false;
                HasChanges = true;
                // The path is built by plain string concatenation, so RecipeFolder must end with a
                // separator for this to match the file that CanUseIntensityCalibration checks.
                headParameters.CalibFileIntensity = value ? AppServices.Settings.RecipeFolder + "SystemCalibrationIntensity.txt" : "";
            }
            ApplyRecipeToHardware(headParameters);
            OnPropertyChanged("IsIntensityCalibration");
        }
    }

    /// <summary>
    /// Flag to indicate whether the Z Compensation file exists
    /// </summary>
    public bool CanUseZCompensationCalibration => File.Exists(AppServices.Settings.RecipeFolder + "SystemCalibrationZCompensation.txt");
    /// <summary>
    /// Flag to indicate whether the user has chosen to apply Z Compensation
    /// </summary>
    public bool IsZCompensationCalibration
    {
        // Unlike intensity calibration, this state is stored on recipe2's batch parameters, and
        // reads false when recipe2 is null.
        get { return !string.IsNullOrEmpty(recipe2?.BatchParameters.SystemCalibrationZCompensation); }
        set
        {
            HeadParameters headParameters = GetSelectedHeadParameters();
            // The write is guarded by the selected head parameters, not by recipe2, and
            // PushCalibrationParameters runs even when nothing was stored.
            if (headParameters != null)
            {
                if (value == IsZCompensationCalibration) return;
                // Turning this on clears intensity calibration first, which keeps the two options
                // exclusive.
                if (value && IsIntensityCalibration) IsIntensityCalibration = false;
                HasChanges = true;
                recipe2.BatchParameters.SystemCalibrationZCompensation =
                    value ? AppServices.Settings.RecipeFolder + "SystemCalibrationZCompensation.txt" : "";
            }
            PushCalibrationParameters(headParameters);
            OnPropertyChanged("IsZCompensationCalibration");
            OnPropertyChanged("IsZCompensationCalibrationColors");
            // The third notification uses a property name taken from the string table.
            OnPropertyChanged(StringTableLoader.GetString(15949));
        }
    }

    public bool IsOblaRaMapSelected
    {
        get
        {
            // True only when the recipe opens with OblaRaMap and the application state also
            // reports OblaRaMap. A null scannerRecipe gives false.
            if (scannerRecipe?.OpenWithType == OpenWithType.OblaRaMap)
            {
                return AppServices.State.IsOblaRaMap;
            }
            
            return false;
        }
        set
        {
            // The assigned value is ignored: setting the property only makes bindings re-read the
            // computed getter.
            OnPropertyChanged("IsOblaRaMapSelected");
        }
    }

    public bool[] SurfaceSelection { 
        get { return enabledFlags; } 
        set { enabledFlags = value; } 
    }

    public int SelectedSurfaceIndex
    {
        // Index of the first selected surface, or -1 when none is selected. For example, {false,
        // true, true} gives 1. A null array makes Array.IndexOf throw ArgumentNullException.
        get { return Array.IndexOf(SurfaceSelection, true); }
    }

    public bool IsPreviousMeasurementAvailable => true;

    public RelayCommand RecipeZTextBoxChanged => null;

    public RelayCommand YResolutionChanged => null;

    public RelayCommand StepSizeChanged => null;

    public RelayCommand RecipeRTextBoxChanged => null;

    public RelayCommand NextMeasTextBoxChanged => null;

    public RelayCommand LedPulseWidthChanged
    {
        // Each command is created on first access and cached in its field, and it can always
        // execute.
        get { return ledPulseWidthCommand ?? (ledPulseWidthCommand = new RelayCommand(SetLedPulseWidth, param => true)); }
    }

    public RelayCommand PeakThresholdChanged
    {
        get { return peakThresholdCommand ?? (peakThresholdCommand = new RelayCommand(SetPeakThreshold, param => true)); }
    }

    public RelayCommand LedCurrentChanged
    {
        get { return ledCurrentCommand ?? (ledCurrentCommand = new RelayCommand(SetLedCurrent, param => true)); }
    }

    public bool IsRecipeExpanded
    {
        get { return isSaving; }
        set
        {
            isSaving = value;
            // Expanding switches the panel width between 350 (expanded) and 50 (collapsed). The
            // width setter raises its own notification.
            RecipeWindowWidth = isSaving ? 350 : 50;
            OnPropertyChanged("IsRecipeExpanded");
        }
    }

    public int RecipeWindowWidth
    {
        get { return pendingJobIndex; }
        set
        {
            pendingJobIndex = value;
            OnPropertyChanged("RecipeWindowWidth");
        }
    }

    /// <summary>
    /// Flag for whether the camera preview is enabled
    /// </summary>
    public bool IsCameraPreviewEnabled
    {
        get { return cameraPreviewEnabled; }
        set
        {
            if (cameraPreviewEnabled == value) return;

            if (value)
            {
                // Showing the preview is marshalled to the UI thread, and raw-image mode is turned
                // on before the refresh timer is created.
                Dispatcher?.Invoke(delegate () { ShowCameraPreview(); });
                IsRawImageEnabled = true; 
                // A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the
                // handler goes through Dispatcher for UI-bound state.
                refreshTimer = new System.Timers.Timer { Interval = 100 };
            }

            if (value)
            {   
                refreshTimer.Elapsed += OnPreviewTimerElapsed;
                refreshTimer.Start();
            }

            else
            {
                // Disabling does not touch the timer. It only switches the preview mode off on the
                // UI thread.
                Dispatcher?.Invoke(delegate () { ApplyPreviewMode(false); });
            }

            OnPropertyChanged("IsCameraPreviewEnabled");
        }
    }

    /// <summary>
    /// Two-phase handler driven by the cmd flag. On a tick where cmd is true, it slows the timer to
    /// 1000 ms, turns raw-image mode off and clears cmd, so the timer keeps running. On the next
    /// tick it stops and detaches the timer, raises "eRawImage" and sets cmd back to true. If cmd
    /// is false on the first tick, the timer is torn down after 100 ms.
    /// </summary>
    private void OnPreviewTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        if (cmd)
        {
            refreshTimer.Interval = 1000;
            Dispatcher?.Invoke(delegate () { IsRawImageEnabled = false; });
            cmd = false;
            return;
        }

        refreshTimer.Stop();
        // Detaching before dropping the reference stops this handler from being reached through a
        // timer that is no longer tracked in refreshTimer.
        refreshTimer.Elapsed -= OnPreviewTimerElapsed;
        refreshTimer = null;
        OnPropertyChanged("eRawImage");
        cmd = true;
    }

    public string EstimatedTime
    {
        get { return estimatedTimeText; }
        set
        {
            estimatedTimeText = value;
            OnPropertyChanged("EstimatedTime");
        }
    }

    public String RecipeName
    {
        // Backed by previewStatus, which SelectedListViewItem also writes directly without raising
        // this notification.
        get { return previewStatus; }
        set
        {
            previewStatus = value;
            OnPropertyChanged("RecipeName");
        }
    }

    public string EstimatedTimeHelp
    {
        get { return estimatedTimeHelpText; }
        set
        {
            estimatedTimeHelpText = value;
            OnPropertyChanged("EstimatedTimeHelp");
        }
    }

    public string SelectedOpenWith
    {
        get { return scannerRecipe.GetOpenWithType(); }
        set
        {

            // A null value, such as a cleared selection, is ignored.
            if (value == null) return;

            // SetOpenWithType reports whether the value was accepted and changed. Only then does
            // the recipe count as modified. The empty property name signals that all properties
            // changed, so every binding refreshes.
            if (scannerRecipe.SetOpenWithType(value))
            {
                HasChanges = true;
                OnPropertyChanged("eRawImage");
                OnPropertyChanged("SelectedOpenWith");
                OnPropertyChanged("");
            }
        }
    }

    public string SelectedNextRecipe
    {
        get
        {
            // No next recipe shows a string-table placeholder. Otherwise only the file name is
            // shown, so "folder\Next.rcp" displays as "Next".
            if (scannerRecipe.SelectedNextRecipe == null)
                return StringTableLoader.GetString(12689);
            return Path.GetFileNameWithoutExtension(scannerRecipe.SelectedNextRecipe);
        }
        set
        {
            if (scannerRecipe.SelectedNextRecipe == value) return;
            // The setter stores the value exactly as given, while the getter shortens it for
            // display.
            scannerRecipe.SelectedNextRecipe = value;
            HasChanges = true;
            OnPropertyChanged(StringTableLoader.GetString(12692));
        }
    }

    public string MasterExplanation
    {
        get { return masterExplanationText; }
        set
        {
            if (value == masterExplanationText) return;
            masterExplanationText = value;
            OnPropertyChanged("MasterExplanation");
        }
    }

    public bool IsShowPreviousMeasurementEnabled
    {
        get { return isPreviewVisible; }
        set
        {
            if (isPreviewVisible == value) return;

            isPreviewVisible = value;
            if (isPreviewVisible)
            {
                // Each enable creates a new point cloud that reuses the scan preview's existing
                // data on the recipe chart. Disabling removes it from that chart.
                previewPointCloud = new PreviewPointCloud(false);
                previewPointCloud.UseExistingData(RecipesPanel.Chart, AppServices.Scan.PreviewView.PreviewPointCloud);
            }
            else
                previewPointCloud?.Dispose(RecipesPanel.Chart);

            OnPropertyChanged("IsShowPreviousMeasurementEnabled");
        }
    }
    
    public bool IsHalfStepScanEnabled
    {
        // Reports true only when the flag is set and the recipe is wider than two width intervals.
        // With WidthInterval 4, a width of 10 gives true and a width of 8 gives false, even with
        // the flag set.
        get { return recipe2?.BatchParameters.HalfStepEnabled == true && RecipeWidth > 2 * WidthInterval; }
        set
        {
            // The guard compares against this computed getter, so when the recipe is too narrow,
            // setting false returns early, while setting true still runs the full update each
            // time.
            if (IsHalfStepScanEnabled == value) return;
            if (value)
            {
                if (recipe2 != null)
                {
                    //x-resolution should be large if it's not set
                    if (recipe2.HeadParameters.Filtering.XResolution < 0.1)
                    {
                        // An X resolution below 0.1 counts as unset and falls back to the
                        // scanner's native resolution before the sweep width is derived from it.
                        recipe2.HeadParameters.Filtering.XResolution = scanner.NativeXResolution;
                    }
                    ApplyHalfStepSweepWidth(recipe2, true);
                }
            }
            else
            {
                var recipe = recipe2;
                if (recipe != null)
                {
                    //x-resolution should be large if it's not set
                    if (recipe.HeadParameters.Filtering.XResolution < 0.1)
                    {
                        recipe.HeadParameters.Filtering.XResolution = scanner.NativeXResolution;
                    }
                    ApplyHalfStepSweepWidth(recipe, false);
                }
            }

            HasChanges = true;
            OnPropertyChanged("IsHalfStepScanEnabled");
            OnPropertyChanged("ViewHalfStepScanEnabled");
            OnPropertyChanged("eNubmeOfScansInSweepPerY");
            OnPropertyChanged("SelectedScenario");
            OnPropertyChanged(StringTableLoader.GetString(12585));
            // Half-step scanning changes the sweep layout, so several dependent properties and the
            // time estimate are refreshed.
            UpdateEstimatedTime();
        }
    }

    void ApplyHalfStepSweepWidth(Recipe recipe, bool halfStepScanEnabled)
    {
        // Sweep width is the camera width divided by the recipe X resolution, truncated to an int.
        // For example, 12.8 / 0.05 = 256. The result is passed on together with the half-step
        // flag.
        double sweepWidth = scanner.CameraWidth;
        sweepWidth /= RecipeXRes;
        recipe.BatchParameters.SetNewSweepWidth((int)sweepWidth, halfStepScanEnabled);
    }
           
    public bool RemoveUncertainPoints
    {
        get { return recipe2?.BatchParameters.RemoveUncertainPoints == true; }
        set
        {
            // With recipe2 null, null == value is false, so the setter still marks changes and
            // notifies without storing anything.
            if (recipe2?.BatchParameters.RemoveUncertainPoints == value) return;
            if (recipe2 != null) recipe2.BatchParameters.RemoveUncertainPoints = value;
            HasChanges = true;
            OnPropertyChanged("FormulasEdit");
        }
    }
    
    public string SelectedJob
    {
        get { return selectedBatchJobName; }
        set
        {
            // A null or empty job name is replaced by a default name from the string table, so the
            // selection is never blank.
            if (String.IsNullOrEmpty(value))
            {
                value = StringTableLoader.GetString(12492);
            }
            if (value == selectedBatchJobName)
                  return;
            
            selectedBatchJobName = value;
            OnPropertyChanged("SelectedJob");
            OnPropertyChanged("ebSelectedJob");
            OnPropertyChanged(StringTableLoader.GetString(12539));
            // After every property is refreshed, OpenCsv(false) reloads data for the newly
            // selected job.
            NotifyAllPropertiesChanged();

            OpenCsv(false);
        }
    }

    public JobItem SelectedJobName
    {
        get { return activeJob; }
        set
        {
            // The HasChanges state is captured first because selecting a job reloads data, and
            // that reload must not leave the recipe marked as modified when it was clean before.
            bool tempHasChanges = HasChanges;
            activeJob = value;
            try
            {
                // A null job makes JobDisplayText throw NullReferenceException, which is caught,
                // so SelectedJob keeps its previous name.
                SelectedJob = activeJob.JobDisplayText;
            }
            catch (NullReferenceException)
            {
            }
            OnPropertyChanged("SelectedJobName");
            OnPropertyChanged("eSelectedJobName");
            OnPropertyChanged("ebKeepTrackOfChanges");
            

            NotifyAllPropertiesChanged();
            // OpenCsv runs here even though the SelectedJob setter may already have run it for a
            // new name.
            OpenCsv(false);
            // Only a false flag is restored. Changes that were pending before the switch stay
            // pending.
            if (!tempHasChanges) HasChanges = false;
        }
    }

    public bool IsStartNextMeasurementSelected
    {
        get { return scannerRecipe.IsStartNextMeasurementSelected; }
        set
        {
            // This and the following scannerRecipe-backed options share one pattern: an equality
            // guard, then HasChanges, then the store and a notification under the name that the
            // view binds to.
            if (scannerRecipe.IsStartNextMeasurementSelected == value) return;
            scannerRecipe.IsStartNextMeasurementSelected = value;
            HasChanges = true;
            OnPropertyChanged("ShowDialog");
        }
    }

    public string NameForNextMeasurement
    {
        get { return scannerRecipe.NameForNextMeasurement; }
        set
        {
            if (scannerRecipe.NameForNextMeasurement == value) return;
            scannerRecipe.NameForNextMeasurement = value;
            HasChanges = true;
            OnPropertyChanged("eSelectedNextMeasurement");
        }
    }

    public string SelectedMiniDoc
    {
        get { return scannerRecipe.OblaRaMapMinidoc; }
        set
        {
            if (scannerRecipe.OblaRaMapMinidoc == value) return;
            HasChanges = true;
            scannerRecipe.OblaRaMapMinidoc = value;
            OnPropertyChanged("eSelectedMiniDoc");
        }
    }

    public bool IsSubstituteEnabled
    {
        get { return scannerRecipe.OblaRaMapSubstitute; }
        set
        {
            if (scannerRecipe.OblaRaMapSubstitute == value) return;
            HasChanges = true;
            scannerRecipe.OblaRaMapSubstitute = value;
            OnPropertyChanged("eSubstitute");
        }
    }

    public bool IsMinidocEnabled
    {
        get { return scannerRecipe.OblaRaMapMinidocEnabled; }
        set
        {
            if (scannerRecipe.OblaRaMapMinidocEnabled == value) return;
            HasChanges = true;
            scannerRecipe.OblaRaMapMinidocEnabled = value;
            OnPropertyChanged("eMiniDoc");
        }
    }

    public bool IsResultsCsvEnabled
    {
        get { return scannerRecipe.OblaRaMapResultsCSVEnabled; }
        set
        {
            if (scannerRecipe.OblaRaMapResultsCSVEnabled == value) return;
            HasChanges = true;
            scannerRecipe.OblaRaMapResultsCSVEnabled = value;
            OnPropertyChanged("eExtraInfoInCSV");
        }
    }

    public string ResultsCsvFolder
    {
        get { return scannerRecipe.OblaRaMapResultsCSVFolder; }
        set
        {
            if (scannerRecipe.OblaRaMapResultsCSVFolder == value) return;
            scannerRecipe.OblaRaMapResultsCSVFolder = value;
            HasChanges = true;
            OnPropertyChanged("eCSVFileLocation");
        }
    }

    public ObservableCollection<string> OpenWith
    {
        get { return openWithItems; }
        set
        {
            openWithItems = value;
            OnPropertyChanged("OpenWith");
        }
    }

    public ObservableCollection<string> XFilterList {
        get { return scanModes; }
        set
        {
            scanModes = value;
            OnPropertyChanged("eXFilterList");
        }
    }
    public ObservableCollection<int> FirLengthList { 
        get { return firLengthChoices;}
        set
        {
            firLengthChoices = value;
            OnPropertyChanged("eFirLength");
        }
    }

    public ObservableCollection<string> GainValues
    {
        get { return gainValueItems; }
        private set { gainValueItems = value; }
    }

    public string SelectedGain
    {
        get 
        {
            // Falls back to the first gain entry when no head parameters are selected, and to an
            // empty string when the gain list is null. First() throws on an empty list.
            string gainValue="";
            HeadParameters hParams = GetSelectedHeadParameters();
            if (hParams == null)
            {
                if (GainValues != null)
                    gainValue = GainValues.First();
                return gainValue;
            }
            double gain = hParams.Gain;

            if (GainValues != null)
            {
                foreach (var s in GainValues)
                {
                    double gainV = double.Parse(s, CultureInfo.InvariantCulture);
                    // Stored gains are matched loosely against the list entries, within 10% either
                    // side. A gain of 2.0 selects the first entry between 1.8 and 2.2, and entries
                    // are parsed with the invariant culture.
                    if (gainV > 0.9 * gain && gainV < 1.1 * gain)
                        return s;
                }
            }

            if (GainValues != null)
                return GainValues.First();
            return gainValue;
        }

        set
        {
            // Parsing happens before any guard, so a null or non-numeric value throws here.
            double d = double.Parse(value, CultureInfo.InvariantCulture);
            HeadParameters hParams = GetSelectedHeadParameters();
            if (hParams == null)
                return;

            // A difference below 0.01 counts as unchanged, and nothing is written to the hardware.
            if (Math.Abs(d - hParams.Gain) < 0.01)
                return;
            
            HasChanges = true;

            hParams.Gain = d;
            OnPropertyChanged("eGain");
            OnPropertyChanged("eSelectedGain");
            
            // The new gain is written while camera triggering is locked, after a 100 ms pause, and
            // triggering is unlocked afterwards. The sleep blocks the calling thread.
            AppServices.Stage.LockAndTrigger();
            Thread.Sleep(100);

            List<KeyValuePair<string, double>> newdata = new List<KeyValuePair<string, double>>()
            {
                new KeyValuePair<string, double>("Gain", d)
               
            };

            AppServices.Stage.WriteDoubleParameters(newdata);

            AppServices.Stage.UnlockCameraTriggering();
        }
    }

    public double Gain
    {
        // Parses the selected gain string, so with no gain list the empty string makes
        // double.Parse throw FormatException.
        get { return double.Parse(SelectedGain, CultureInfo.InvariantCulture); }
    }

    public ObservableCollection<int> NumberOfLayers
    {
        get { return intensityLevels; }
        set
        {
            intensityLevels = value;
            OnPropertyChanged("eNumberOfLayers");
        }
    }

    public ObservableCollection<JobItem> Jobs { 
        get { return jobItems;}
        set { jobItems = value; }
    }

    public RecipeSelectViewModel.RecipeFileItem SelectedListViewItem
    {
        get { return selectedFile; }
        set
        {
            // Unsaved edits to the current recipe are handled before switching: the user is asked,
            // unless confirmationAnswered already holds yes, and a save can block the switch.
            bool tempHasChanges = HasChanges;

            if (tempHasChanges && !IsDirty)
            {
                // When the current selection has no path, the new selection is refused and nothing
                // changes.
                if (selectedFile?.FullPath == null)
                    return;

                if (!isDirty && !IsInitializing)
                {
                    bool saveChanges = confirmationAnswered;
                    if (!saveChanges)
                    {
                        saveChanges = MessageService.Show(StringTableLoader.GetString(13228), "",
                            new FSMessageBoxOptions { Style = FSMessageBoxStyle.OkCancel }) == FSMessageBoxResult.Ok;
                    }

                    if (saveChanges)
                    {
                        // The "<last measurement>" entry cannot be saved to, so the switch is
                        // cancelled with an error message.
                        if (selectedFile.Name.Equals("<last measurement>", StringComparison.CurrentCultureIgnoreCase))
                        {
                            MessageService.Show("Please select a previous result from the list", "",
                                new FSMessageBoxOptions { Severity = FSMessageSeverity.Error });
                            return;
                        }
                        
                        try
                        {
                            // A failed save cancels the switch, and the previous selection is
                            // kept.
                            SaveRecipeToPath(selectedFile.FullPath);
                        } catch (Exception) { 
                            MessageService.Show("Please select a previous result from the list", "",
                                new FSMessageBoxOptions { Severity = FSMessageSeverity.Error });
                            return;
                        }
                    }
                }
            }

            selectedFile = value;
            try
            {
                // A null selection throws here, and the exception is caught, so previewStatus
                // keeps its old text.
                previewStatus = selectedFile.Name;
            }
            catch (NullReferenceException)
            {
            }
            OnPropertyChanged("SelectedMeasurementItem");
            // Since && binds tighter than ||, the recipe reloads when no item name is recorded yet
            // (even for a null selection) or when the new, non-null selection's path differs from
            // the recorded name.
            if (CurrentListItemName == null || selectedFile != null && CurrentListItemName != selectedFile.FullPath)
            {
                LoadSelectedRecipe();
            }
            
            if (selectedFile != null)
            {
                RecipesPanel.MeasurementItems.ScrollIntoView(selectedFile);
            }
        }
    }

    /// <summary>
    /// This is the same native resolution that IsHalfStepScanEnabled applies when the X resolution
    /// is below 0.1.
    /// </summary>
    public double MinimumXRes => scanner.NativeXResolution;
}
