/*
 * Recipe-editing properties for the view: the selected head's peak filter lengths and Z range,
 * travel limits for width, start X/Y and length, output layer counts per file format, stitching
 * state, and step commands that nudge Z range, resolution and length. Setters write into the
 * selected head parameters or recipe2's batch parameters, then set HasChanges or call
 * MarkRecipeEdited and raise change notifications. Head settings are also pushed through
 * ApplyRecipeToHardware. The travel limits are derived from WidthInterval, StartPosSweep,
 * StartPosY and the selected batch job. LimitJobLengths and LimitJobSweeps clamp each batch job
 * using the same formulas.
 */
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.Properties;
using OblaRa.XYScanner.View;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

internal partial class RecipeViewModel : OblaRa.XYScanner.ViewModel.ViewModelBase, System.ComponentModel.INotifyPropertyChanged
{
    /// <summary>
    /// A stored DetectionFilterLength of zero makes the getter fall back to AveragingFirLength. For
    /// example, detection 0 and averaging 8 reads as 8. With no selected head it reads 0.
    /// </summary>
    public int DetectionFilterLength
    {
        get
        {
            OblaRa.Pilot.Recipe.HeadParameters headParameters = this.GetSelectedHeadParameters();
            if (headParameters == null)
            {
                return 0;
            }
            if (headParameters.PeakCore.DetectionFilterLength == 0)
            {
                return headParameters.PeakCore.AveragingFirLength;
            }
            return headParameters.PeakCore.DetectionFilterLength;
        }
        set
        {
            OblaRa.Pilot.Recipe.HeadParameters headParameters = this.GetSelectedHeadParameters();
            if (headParameters != null)
            {
                // The comparison is against the raw stored value, not the displayed fallback. With
                // stored 0 and displayed 8, setting 8 still writes 8 explicitly and pushes it to
                // hardware. An equal raw value returns before any hardware push.
                if (value == headParameters.PeakCore.DetectionFilterLength)
                {
                    return;
                }
                this.HasChanges = true;
                headParameters.PeakCore.DetectionFilterLength = value;
                this.OnPropertyChanged("DetectionFilterLength");
            }
            // When no head is selected the field is not written, but ApplyRecipeToHardware still
            // receives the null and the notification is still raised.
            this.ApplyRecipeToHardware(headParameters);
            this.OnPropertyChanged("DetectionFilterLength");
        }
    }

    /// <summary>
    /// Exposes AveragingFirLength, or 0 with no head. The DetectionFilterLength getter reads this
    /// same field whenever its own stored value is zero.
    /// </summary>
    public int AveragingIntensityFilter
    {
        get
        {
            OblaRa.Pilot.Recipe.HeadParameters headParameters = this.GetSelectedHeadParameters();
            return ((headParameters != null) ? new int?(headParameters.PeakCore.AveragingFirLength) : null) ?? 0;
        }
        set
        {
            OblaRa.Pilot.Recipe.HeadParameters headParameters = this.GetSelectedHeadParameters();
            if (headParameters != null)
            {
                if (value == headParameters.PeakCore.AveragingFirLength)
                {
                    return;
                }
                this.HasChanges = true;
                headParameters.PeakCore.AveragingFirLength = value;
                this.OnPropertyChanged("AveragingIntensityFilter");
            }
            this.ApplyRecipeToHardware(headParameters);
            this.OnPropertyChanged("AveragingIntensityFilter");
        }
    }

    public double ZRange
    {
        get
        {
            OblaRa.Pilot.Recipe.HeadParameters headParameters = this.GetSelectedHeadParameters();
            if (headParameters == null)
            {
                return 0.0;
            }
            double minZ;
            double maxZ;
            double zStep;
            // The Z span comes from the calibration between sensor rows YOffset and YOffset +
            // Height. The difference is scaled by 1000: minZ 0.2 and maxZ 1.5 give 1300.
            this.scanner.GetCalibrationPropertiesZRange(headParameters.SensorRoi.YOffset, headParameters.SensorRoi.YOffset + headParameters.SensorRoi.Height, out minZ, out maxZ, out zStep);
            return (maxZ - minZ) * 1000.0;
        }
        set
        {
            OblaRa.Pilot.Recipe.HeadParameters headParameters = this.GetSelectedHeadParameters();
            if (headParameters != null)
            {
                // The region of interest is kept centred on the zero-crossing row while its height
                // is searched.
                int zeroCrossingLine = this.scanner.FindZeroCrossingLine();
                int originalHeight = headParameters.SensorRoi.Height;
                int yOffset = headParameters.SensorRoi.YOffset;
                // The loop shrinks the height from 1400 by 2 down to 22 and stops at the first
                // height whose calibrated span drops below the requested value. It then steps back
                // one height so the span stays at least the request. Example: a request of 1300
                // targets 1.3. If height 600 spans 1.32 and 598 spans 1.29, the result is height
                // 600 with YOffset at the zero-crossing row minus 300. If no height drops below
                // the target, the height ends at 22. If 1400 is already below it, the height
                // becomes 1402.
                for (int i = 1400; i > 20; i -= 2)
                {
                    headParameters.SensorRoi.YOffset = zeroCrossingLine - i / 2;
                    // Near the top of the sensor the offset is clamped to 0, and the window then
                    // no longer sits centred on the zero-crossing row.
                    if (headParameters.SensorRoi.YOffset < 0)
                    {
                        headParameters.SensorRoi.YOffset = 0;
                    }
                    headParameters.SensorRoi.Height = i;
                    double minZ;
                    double maxZ;
                    double zStep;
                    this.scanner.GetCalibrationPropertiesZRange(headParameters.SensorRoi.YOffset, headParameters.SensorRoi.YOffset + headParameters.SensorRoi.Height, out minZ, out maxZ, out zStep);
                    if (maxZ - minZ < value / 1000.0)
                    {
                        i += 2;
                        headParameters.SensorRoi.YOffset = zeroCrossingLine - i / 2;
                        if (headParameters.SensorRoi.YOffset < 0)
                        {
                            headParameters.SensorRoi.YOffset = 0;
                        }
                        headParameters.SensorRoi.Height = i;
                        break;
                    }
                    // These scanner values are only written for heights that still meet the
                    // target. After the step back they therefore match the final window.
                    this.scanner.minZ = minZ * 1000.0;
                    this.scanner.maxZ = maxZ * 1000.0;
                    this.scanner.SensorZStepInaccurate = zStep * 1000.0;
                }
                // The new window is applied to hardware and to the controller, and camera grabbing
                // is restarted with the new height and offset when preview is on.
                this.OnPropertyChanged("ZRange");
                this.ApplyRecipeToHardware(headParameters);
                this.PushZRangeToController();
                if (this.IsCameraPreviewEnabled)
                {
                    AppServices.Stage.RestartGrabbing(headParameters.SensorRoi.Height, headParameters.SensorRoi.YOffset);
                }
                // HasChanges is set only when the window geometry actually moved, so re-entering
                // the same range leaves the recipe unmodified.
                if (originalHeight != headParameters.SensorRoi.Height || yOffset != headParameters.SensorRoi.YOffset)
                {
                    this.HasChanges = true;
                }
            }
            // The estimated time is recomputed even when no head is selected.
            this.UpdateEstimatedTime();
        }
    }

    public double WidthMaximum
    {
        get
        {
            int startPosSweep = 0;
            if (this.recipe2 != null && this.recipe2.BatchParameters != null)
            {
                startPosSweep = this.recipe2.BatchParameters.StartPosSweep;
            }
            // The cast truncates to a whole number of intervals. With WidthInterval 1000 and
            // StartPosSweep 5, (220000 − 5000) / 1000 = 215, giving 215000.
            double result = (int)((220000.0 - this.WidthInterval * startPosSweep) / this.WidthInterval) * this.WidthInterval;
            if (this.IsMasterJobSelected)
            {
                return result;
            }
            // Without stitching, the width is limited to a single interval.
            if (!this.IsStitchingEnabled)
            {
                return this.WidthInterval;
            }
            OblaRa.Pilot.Recipe.BatchParameters batchParameters = this.recipe2?.BatchParameters;
            OblaRa.Pilot.Recipe.BatchJobsRecipe batchJobsRecipe = batchParameters?.FindBatchJobRecipe(this.selectedBatchJobName);
            if (batchJobsRecipe != null)
            {
                // A stitched job also loses its own sweep offset. Job StartPosSweep 10 turns
                // 215000 into 205000. With no matching job the limit is 0.
                return result - batchJobsRecipe.StartPosSweep * this.WidthInterval;
            }
            return 0.0;
        }
    }

    public bool AutoFitY
    {
        get
        {
            return this.autoFitY;
        }
        set
        {
            // There is no equality check, so every assignment is forwarded to both the height view
            // and the raw image view.
            this.autoFitY = value;
            AppServices.Stage.HeightView.SetAutoFitY(this.autoFitY);
            AppServices.RawImage.View.SetAutoFitY(this.autoFitY);
            this.OnPropertyChanged("AutoFitY");
        }
    }

    public bool IsRawImageEnabled
    {
        get
        {
            // Backed by the isScanning field.
            return this.isScanning;
        }
        set
        {
            if (this.isScanning == value)
            {
                return;
            }
            // On a real change, the active device and the report layout are updated. The Z range
            // is pushed to the controller only while camera preview is on. Surface selection is
            // reapplied only when switching off with no refreshTimer.
            this.isScanning = value;
            this.UpdateActiveDevice(false);
            AppServices.Report.SetGraphsExpanded(this.isScanning);
            if (!this.isPreviewHidden)
            {
                AppServices.Report.AdjustPreviewHeight(false, this.PreviewHeight);
            }
            if (this.cameraPreviewEnabled)
            {
                this.PushZRangeToController();
            }
            this.OnPropertyChanged("IsRawImageEnabled");
            if (!this.isScanning && refreshTimer == null)
            {
                this.ApplySurfaceSelection();
            }
        }
    }

    public bool IsIntensity
    {
        get
        {
            ScanViewModel stage = AppServices.Stage;
            OblaRa.XYScanner.View.HeightAdjustmentView headHeightAdjustmentView = stage?.HeightView;
            // Reads false when the stage or its height view is not available.
            if (headHeightAdjustmentView != null)
            {
                return AppServices.Stage.HeightView.IsIntensity;
            }
            return false;
        }
        set
        {
            AppServices.Stage.HeightView.IsIntensity = value;
            this.OnPropertyChanged("IsIntensity");
        }
    }

    /// <summary>
    /// Chooses between the focus device and the stage device and sets the image note text
    /// accordingly.
    /// </summary>
    public void UpdateActiveDevice(bool force = false)
    {
        // The stage device is chosen only when the master job is selected, camera preview is off,
        // and either the calibration is valid or force is set. The single | evaluates
        // HasValidCalibration even when force is true. Example: force true, invalid calibration,
        // master selected, preview off takes the stage branch.
        if (!this.IsMasterJobSelected || this.IsCameraPreviewEnabled || !(AppServices.Scan.HasValidCalibration() | force))
        {
            this.configuration.VerifyFocusDevice("");
            if (AppServices.Image != null)
            {
                // The missing-calibration note takes precedence over the camera-preview note.
                if (!AppServices.Scan.HasValidCalibration())
                {
                    AppServices.Image.NoteText = StringTableLoader.GetString(13387);
                    return;
                }
                if (this.IsCameraPreviewEnabled)
                {
                    AppServices.Image.NoteText = StringTableLoader.GetString(13425);
                    return;
                }
                AppServices.Image.NoteText = StringTableLoader.GetString(13359);
                return;
            }
        }
        else
        {
            if (AppServices.Image != null)
            {
                // The stage branch clears any note left by the focus branch.
                AppServices.Image.NoteText = "";
            }
            this.configuration.VerifyStageDevice("");
        }
    }

    public double StartXMaximum
    {
        get
        {
            // Unlike WidthMaximum, there is no truncation before the multiply, so this is 220000 −
            // WidthInterval up to rounding. WidthInterval 1000 gives 219000. The master and
            // non-stitching cases cast it to int on return.
            double result = (220000.0 - this.WidthInterval) / this.WidthInterval * this.WidthInterval;
            if (this.IsMasterJobSelected)
            {
                return (int)result;
            }
            if (!this.IsStitchingEnabled)
            {
                return (int)result;
            }
            OblaRa.Pilot.Recipe.BatchJobsRecipe batchJobsRecipe = this.recipe2?.BatchParameters.FindBatchJobRecipe(this.selectedBatchJobName);
            if (batchJobsRecipe == null)
            {
                return 0.0;
            }
            // The stitched case subtracts the batch-level StartPosSweep, not the job's, and is not
            // cast. With no matching job, or no recipe2, the result is 0.
            return result - this.recipe2.BatchParameters.StartPosSweep * this.WidthInterval;
        }
    }

    public double StartYMaximum
    {
        get
        {
            if (this.IsMasterJobSelected)
            {
                return 280000.0;
            }
            OblaRa.Pilot.Recipe.BatchJobsRecipe batchJobsRecipe = this.recipe2?.BatchParameters.FindBatchJobRecipe(this.selectedBatchJobName);
            if (batchJobsRecipe != null)
            {
                // The limit shrinks by how far the batch StartPosY is below 350000. StartPosY
                // 340000 gives 280000 − 10000 = 270000.
                return 280000 - (350000 - this.recipe2.BatchParameters.StartPosY);
            }
            return 0.0;
        }
    }

    public double LengthMaximum
    {
        get
        {
            if (this.IsMasterJobSelected)
            {
                OblaRa.Pilot.Recipe.BatchParameters batchParameters = this.recipe2?.BatchParameters;
                if (batchParameters != null)
                {
                    // For the master job, a nonzero batch StartPosY makes the limit relative to
                    // RecipeStartY. Otherwise the full 310000 applies.
                    if (this.recipe2.BatchParameters.StartPosY != 0)
                    {
                        return 310000.0 - this.RecipeStartY;
                    }
                    return 310000.0;
                }
                return 310000.0;
            }
            OblaRa.Pilot.Recipe.BatchJobsRecipe batchJobsRecipe = this.recipe2?.BatchParameters.FindBatchJobRecipe(this.selectedBatchJobName);
            if (batchJobsRecipe != null)
            {
                // This matches the maxPosY that LimitJobLengths enforces, minus the job's own
                // start. Batch StartPosY 345000 and job StartPosY 20000 give 310000 − 5000 − 20000
                // = 285000.
                return 310000 - (350000 - this.recipe2.BatchParameters.StartPosY) - batchJobsRecipe.StartPosY;
            }
            return 0.0;
        }
    }

    public bool IsSur1OutputEnabled
    {
        get
        {
            return this.surLayers > 0;
        }
        set
        {
            // The checkbox maps to a layer count of 0 or 1. The getter is true for any positive
            // count, but checking it while the count is 3 sets it to 1.
            this.SurLayersSelected = (value ? 1 : 0);
            this.OnPropertyChanged("IsSur1OutputEnabled");
        }
    }

    public int SurLayersSelected
    {
        get
        {
            return this.surLayers;
        }
        // A change stores the count, asks recipe2 to set that many SurOut outputs, and marks the
        // recipe edited. Both the count and the checkbox property are notified, since either can
        // change the other.
        set
        {
            if (this.surLayers == value)
            {
                return;
            }
            this.surLayers = value;
            this.recipe2?.SetOutputs<OblaRa.Pilot.Recipe.SurOut>(value, OblaRa.Pilot.Recipe.Value.Enabled);
            this.MarkRecipeEdited();
            this.OnPropertyChanged("SurLayersSelected");
            this.OnPropertyChanged("IsSur1OutputEnabled");
        }
    }

    public bool IsPcd1OutputEnabled
    {
        get
        {
            return this.pcdLayers > 0;
        }
        set
        {
            this.PcdLayersSelected = (value ? 1 : 0);
            this.OnPropertyChanged("IsPcd1OutputEnabled");
        }
    }

    public int PcdLayersSelected
    {
        get
        {
            return this.pcdLayers;
        }
        set
        {
            if (this.pcdLayers == value)
            {
                return;
            }
            this.pcdLayers = value;
            this.recipe2?.SetOutputs<OblaRa.Pilot.Recipe.PcdOut>(value, OblaRa.Pilot.Recipe.Value.Enabled);
            this.MarkRecipeEdited();
            this.OnPropertyChanged("PcdLayersSelected");
            this.OnPropertyChanged("IsPcd1OutputEnabled");
        }
    }

    public bool IsBmp1OutputEnabled
    {
        get
        {
            return this.bmpLayers > 0;
        }
        set
        {
            this.BmpLayersSelected = (value ? 1 : 0);
            this.OnPropertyChanged("IsBmp1OutputEnabled");
        }
    }

    public int BmpLayersSelected
    {
        get
        {
            return this.bmpLayers;
        }
        set
        {
            if (this.bmpLayers == value)
            {
                return;
            }
            this.bmpLayers = value;
            // The second argument to SetOutputs differs per format: Enabled for Sur and Pcd,
            // Disabled for Bmp, External1 for Csv.
            this.recipe2?.SetOutputs<OblaRa.Pilot.Recipe.BmpOut>(value, OblaRa.Pilot.Recipe.Value.Disabled);
            this.MarkRecipeEdited();
            this.OnPropertyChanged("BmpLayersSelected");
            this.OnPropertyChanged("IsBmp1OutputEnabled");
        }
    }

    public bool IsCsv1OutputEnabled
    {
        get
        {
            return this.csvLayers > 0;
        }
        set
        {
            this.CsvLayersSelected = (value ? 1 : 0);
            this.OnPropertyChanged("IsCsv1OutputEnabled");
        }
    }

    public int CsvLayersSelected
    {
        get
        {
            return this.csvLayers;
        }
        set
        {
            if (this.csvLayers == value)
            {
                return;
            }
            this.csvLayers = value;
            this.recipe2?.SetOutputs<OblaRa.Pilot.Recipe.CSVOut>(value, OblaRa.Pilot.Recipe.Value.External1);
            this.MarkRecipeEdited();
            this.OnPropertyChanged("CsvLayersSelected");
            this.OnPropertyChanged("IsCsv1OutputEnabled");
        }
    }

    public string FileSizeCsv
    {
        get
        {
            return this.fileSizeCsv;
        }
        set
        {
            this.fileSizeCsv = value;
            this.OnPropertyChanged("FileSizeCsv");
        }
    }

    public string FileSizePcd
    {
        get
        {
            return this.fileSizePcd;
        }
        set
        {
            this.fileSizePcd = value;
            this.OnPropertyChanged("FileSizePcd");
        }
    }

    public string FileSizeBmp
    {
        get
        {
            return this.fileSizeBmp;
        }
        set
        {
            this.fileSizeBmp = value;
            this.OnPropertyChanged("FileSizeBmp");
        }
    }

    public string FileSizeSur
    {
        get
        {
            return this.csvFilePath;
        }
        set
        {
            this.csvFilePath = value;
            this.OnPropertyChanged("FileSizeSur");
        }
    }

    public string FileSizeSurColor
    {
        get
        {
            return this.fileSizeSurColor;
        }
        // The colour setters raise no change notification, unlike the size setters above.
        set
        {
            this.fileSizeSurColor = value;
        }
    }

    public string FileSizeBmpColor
    {
        get
        {
            return this.fileSizeBmpColor;
        }
        set
        {
            this.fileSizeBmpColor = value;
        }
    }

    public string FileSizePcdColor
    {
        get
        {
            return this.fileSizePcdColor;
        }
        set
        {
            this.fileSizePcdColor = value;
        }
    }

    public string FileSizeCsvColor
    {
        get
        {
            return this.fileSizeCsvColor;
        }
        set
        {
            this.fileSizeCsvColor = value;
        }
    }

    public bool IsOnlyOneSweepSelected
    {
        get
        {
            OblaRa.Pilot.Recipe.BatchParameters batchParameters = this.recipe2?.BatchParameters;
            // False when there is no recipe or no batch parameters.
            return batchParameters != null && batchParameters.SweepCount == 1;
        }
    }

    public bool IsStitchingEnabled
    {
        get
        {
            OblaRa.Pilot.Recipe.BatchParameters batchParameters = this.recipe2?.BatchParameters;
            // Reading this property has a side effect: a batch SweepCount above 1 forces
            // scannerRecipe.IsStitchingEnabled to true. That flag stays true until the setter
            // clears it.
            if (batchParameters != null && batchParameters.SweepCount > 1)
            {
                this.scannerRecipe.IsStitchingEnabled = true;
                return true;
            }
            return this.scannerRecipe.IsStitchingEnabled;
        }
        set
        {
            // The early return compares against the stored flag, not the getter's forced value.
            if (this.scannerRecipe.IsStitchingEnabled == value)
            {
                return;
            }
            this.scannerRecipe.IsStitchingEnabled = value;
            this.HasChanges = true;
            // The branch is chosen by re-reading the getter, which also reports true when the
            // batch SweepCount exceeds 1.
            if (this.IsStitchingEnabled)
            {
                // The start X is snapped to a whole interval after adding 1. With
                // xOffsetForSingleSweep 4999 and WidthInterval 1000, 5000 / 1000 = 5, giving 5000.
                // Without the +1, this would truncate to 4000.
                this.RecipeStartX = (int)((this.scannerRecipe.xOffsetForSingleSweep + 1.0) / this.WidthInterval) * this.WidthInterval;
            }
            else
            {
                // Turning stitching off resets every job to one sweep, then remembers the batch
                // sweep offset as the single-sweep X offset.
                foreach (KeyValuePair<string, OblaRa.Pilot.Recipe.BatchJobsRecipe> job in this.recipe2.BatchParameters.BatchJobs)
                {
                    job.Value.SweepCount = 1;
                }
                this.UpdateEstimatedTime();
                this.scannerRecipe.xOffsetForSingleSweep = this.recipe2.BatchParameters.StartPosSweep * this.WidthInterval;
            }
            // The calibration paths and dependent limits are refreshed, and the scanner chart is
            // redrawn with the new stitching state.
            this.UpdateSystemCalibration(this.recipe2.BatchParameters);
            this.OnPropertyChanged("WidthMaximum");
            this.OnPropertyChanged("StartXMaximum");
            this.OnPropertyChanged("IsStitchingEnabled");
            this.HasChanges = true;
            this.RecipesPanel.ShowScannerChart(this.scanner, this.recipe2, this.scannerRecipe, this.IsStitchingEnabled);
        }
    }

    public int SelectedSurfaceLayer
    {
        get
        {
            return this.selectedLayer;
        }
        set
        {
            this.selectedLayer = value;
            this.OnPropertyChanged("SelectedSurfaceLayer");
        }
    }

    private void UpdateSystemCalibration(OblaRa.Pilot.Recipe.BatchParameters batchParameters)
    {
        string systemCalibrationZ;
        // The Z calibration path is filled only while stitching.
        if (!this.IsStitchingEnabled)
        {
            systemCalibrationZ = string.Empty;
        }
        else
        {
            systemCalibrationZ = StringTableLoader.GetString(13990);
        }
        batchParameters.SystemCalibrationZ = systemCalibrationZ;
        // The flatness path is kept only when a Z path is set and File.Exists finds the file.
        // Otherwise it is left empty.
        if (batchParameters.SystemCalibrationZ.Length <= 0)
        {
            batchParameters.SystemCalibrationFlatness = string.Empty;
            return;
        }
        batchParameters.SystemCalibrationFlatness = StringTableLoader.GetString(13929);
        if (!System.IO.File.Exists(batchParameters.SystemCalibrationFlatness))
        {
            batchParameters.SystemCalibrationFlatness = string.Empty;
        }
    }

    public void ShowMotorControl()
    {
        // The panel's DataContext is bound to the calibration service before that service is
        // handed the panel. The service is then set to a previewed, non-fixed step with StepY 5000
        // and a Surface auto-Z target.
        this.RecipesPanel.MotorControlView.DataContext = AppServices.Calibration;
        AppServices.Calibration.MotorPanel = this.RecipesPanel.MotorControlView;
        AppServices.Calibration.IsPreviewRequested = true;
        AppServices.Calibration.IsFixedStep = false;
        AppServices.Calibration.StepY = 5000;
        AppServices.Calibration.AutoZTarget = ScanMode.Surface;
    }

    public bool ResetLoadingPosition()
    {
        // The persisted setting is cleared and saved before SoftShootingIndicator is notified. The
        // method always returns true.
        Settings.Default.LoadingPosition = false;
        Settings.Default.Save();
        this.OnPropertyChanged("SoftShootingIndicator");
        return true;
    }

    public void InitializeSensorOptions()
    {
        ObservableCollection<string> gainValues;
        // High-speed sensors get seven gain entries. Other sensors get eight.
        if (!Scanner.SensorTypeHighSpeed)
        {
            gainValues = new ObservableCollection<string>();
            gainValues.Add(StringTableLoader.GetString(13882));
            gainValues.Add(StringTableLoader.GetString(13886));
            gainValues.Add(StringTableLoader.GetString(13874));
            gainValues.Add(StringTableLoader.GetString(13878));
            gainValues.Add(StringTableLoader.GetString(10698));
            gainValues.Add(StringTableLoader.GetString(10702));
            gainValues.Add(StringTableLoader.GetString(10690));
            gainValues.Add(StringTableLoader.GetString(10694));
        }
        else
        {
            gainValues = new ObservableCollection<string>();
            gainValues.Add(StringTableLoader.GetString(10714));
            gainValues.Add(StringTableLoader.GetString(10712));
            gainValues.Add(StringTableLoader.GetString(10718));
            gainValues.Add(StringTableLoader.GetString(10716));
            gainValues.Add(StringTableLoader.GetString(10706));
            gainValues.Add(StringTableLoader.GetString(10704));
            gainValues.Add(StringTableLoader.GetString(10710));
        }
        this.GainValues = gainValues;
        this.OnPropertyChanged("GainControlVisibility");
        // The property name raised here comes from the string table.
        this.OnPropertyChanged(StringTableLoader.GetString(10721));
        // These four sensor types list the same four surface modes, but with the second and third
        // entries swapped.
        bool isAlternateSensor = Scanner.SensorType == 401 || Scanner.SensorType == 1200 || Scanner.SensorType == 1220 || Scanner.SensorType == 1620;
        ObservableCollection<string> surfaceModes;
        if (!isAlternateSensor)
        {
            surfaceModes = new ObservableCollection<string>();
            surfaceModes.Add(StringTableLoader.GetString(10748));
            surfaceModes.Add(StringTableLoader.GetString(10635));
            surfaceModes.Add(StringTableLoader.GetString(10639));
            surfaceModes.Add(StringTableLoader.GetString(10624));
        }
        else
        {
            surfaceModes = new ObservableCollection<string>();
            surfaceModes.Add(StringTableLoader.GetString(10748));
            surfaceModes.Add(StringTableLoader.GetString(10639));
            surfaceModes.Add(StringTableLoader.GetString(10635));
            surfaceModes.Add(StringTableLoader.GetString(10624));
        }
        this.SurfaceModes = surfaceModes;
        this.OnPropertyChanged("SurfaceModes");
        this.OnPropertyChanged(StringTableLoader.GetString(10665));
    }

    public void NotifyStartingCondition()
    {
        this.OnPropertyChanged("StartingCondition");
    }

    public OblaRa.XYScanner.View.RecipesView RecipesPanel
    {
        get
        {
            return this.recipesView;
        }
    }

    public ObservableCollection<RecipeSelectViewModel.RecipeFileItem> FilesCollection
    {
        get
        {
            return this.files;
        }
    }

    private void LimitJobLengths()
    {
        if (this.recipe2 == null)
        {
            return;
        }
        // Each job is clamped with the same limit as LengthMaximum. If a job's end (StartPosY +
        // MaxLines × line height) exceeds the limit, MaxLines is truncated to the lines that fit.
        // Example: limit 300000, StartPosY 100000, line height 50, MaxLines 5000 gives an end of
        // 350000, so MaxLines becomes 200000 / 50 = 4000.
        foreach (KeyValuePair<string, OblaRa.Pilot.Recipe.BatchJobsRecipe> job in this.recipe2.BatchParameters.BatchJobs)
        {
            int maxPosY = 310000 - (350000 - this.recipe2.BatchParameters.StartPosY);
            if (job.Value.StartPosY + job.Value.MaxLines * job.Value.LineHeightInMicrometers > maxPosY)
            {
                job.Value.MaxLines = (long)((maxPosY - job.Value.StartPosY) / job.Value.LineHeightInMicrometers);
                // When not even one line fits, the job is reset to 10 lines starting at 0.
                if (job.Value.MaxLines < 1L)
                {
                    job.Value.MaxLines = 10L;
                    job.Value.StartPosY = 0;
                }
            }
        }
    }

    private void LimitJobSweeps()
    {
        // Sweep limits apply only while stitching.
        if (this.recipe2 == null || !this.IsStitchingEnabled)
        {
            return;
        }
        foreach (KeyValuePair<string, OblaRa.Pilot.Recipe.BatchJobsRecipe> job in this.recipe2.BatchParameters.BatchJobs)
        {
            int startPosSweep = job.Value.StartPosSweep;
            int sweepCount = job.Value.SweepCount;
            // With WidthInterval 1000 and batch StartPosSweep 5, (231000 − 5000) / 1000 = 226
            // sweeps are allowed. A job at sweep 200 with 30 sweeps ends at 230, so its count
            // becomes 26.
            int maxSweeps = (int)((231000.0 - this.WidthInterval * this.recipe2.BatchParameters.StartPosSweep) / this.WidthInterval);
            if (startPosSweep + sweepCount > maxSweeps)
            {
                job.Value.SweepCount = maxSweeps - job.Value.StartPosSweep;
                // If the job's start alone is past the limit, it is reset to one sweep from
                // position 0.
                if (job.Value.SweepCount < 1)
                {
                    job.Value.SweepCount = 1;
                    job.Value.StartPosSweep = 0;
                }
            }
        }
    }

    private void IncreaseZRange()
    {
        // Each step goes through the ZRange setter and reruns the window search. The value read
        // back comes from the calibration, so it may not move by exactly 100. The bound is checked
        // before stepping.
        if (this.ZRange < this.MaxZRange)
        {
            this.ZRange += 100.0;
        }
    }

    private void DecreaseZRange()
    {
        if (this.ZRange > this.MinZRange)
        {
            this.ZRange -= 100.0;
        }
    }

    private void DecreaseYResolution()
    {
        // Steps by 4 between YResolutionMin and 1000. The bound is checked before stepping, so a
        // minimum of 10 and a current value of 12 ends at 8.
        if (this.RecipeYRes > AppServices.Settings.YResolutionMin)
        {
            this.RecipeYRes -= 4.0;
            this.OnPropertyChanged("RecipeYRes");
            this.OnPropertyChanged("RecipeYRes");
        }
    }

    private void IncreaseYResolution()
    {
        if (this.RecipeYRes < 1000.0)
        {
            this.RecipeYRes += 4.0;
            this.OnPropertyChanged("RecipeYRes");
            this.OnPropertyChanged("RecipeYRes");
        }
    }

    private void DecreaseXResolution()
    {
        if (this.RecipeXRes > this.MinimumXRes)
        {
            // The value is truncated before the step, so 5.7 becomes 4. At or below the minimum,
            // it snaps to MinimumXRes.
            this.RecipeXRes = (int)this.RecipeXRes - 1;
        }
        else
        {
            this.RecipeXRes = this.MinimumXRes;
        }
        this.OnPropertyChanged("RecipeXRes");
        this.OnPropertyChanged("RecipeXRes");
    }

    private void IncreaseXResolution()
    {
        if (this.RecipeXRes < 100.0)
        {
            // Truncates then adds 1, so 5.7 becomes 6. Values of 100 or more are left unchanged.
            this.RecipeXRes = (int)this.RecipeXRes + 1;
            this.OnPropertyChanged("RecipeXRes");
            this.OnPropertyChanged("RecipeXRes");
        }
    }

    private void DecreaseLength()
    {
        // Steps by 1000 while above 2000, so a length of 2500 can still reach 1500.
        if (this.RecipeLength > 2000.0)
        {
            this.RecipeLength -= 1000.0;
            this.OnPropertyChanged("RecipeLength");
            this.OnPropertyChanged("RecipeLength");
        }
    }
}
