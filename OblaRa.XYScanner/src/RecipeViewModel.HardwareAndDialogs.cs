/*
 * Backs the recipe editor. Derived properties turn scanner and recipe values into step sizes,
 * ranges and panel heights, and step handlers nudge start, width and length, then raise change
 * notifications for the bound view. LoadSelectedRecipe reads the chosen file into recipe and
 * scannerRecipe and hands both to the scanner. ApplyRecipeToHardware and PushCalibrationParameters
 * turn head parameters into typed key/value lists for AppServices.Stage; grabbing is stopped
 * around the writes. The dialog methods build a context object that owns a view model and view,
 * wire its Completed event, then show the view independently.
 */
using OblaRa.Pilot.Recipe;
using JalteVia.View;
using static JalteVia.ViewModel.UserManagementViewModel;
using OblaRa.XYScanner.View.Converters;
using OblaRa.XYScanner.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using MaterialDesignThemes.Wpf;

internal partial class RecipeViewModel : ViewModelBase, INotifyPropertyChanged
{
	#region Properties
	
	/// <summary>
	/// True only when the current user's access covers the ProcessEngineer level.
	/// </summary>
	public bool IsRecipes => applicationEngine.UserManagementModel.CanUserAccessFeature(AccessLevel.ProcessEngineer);

	public double MinZRange => scanner.SensorMinRange;

	/// <summary>
	/// The span between the sensor's min and max Z, not an absolute upper limit.
	/// </summary>
	public double MaxZRange => scanner.SensorMaxZ - scanner.SensorMinZ;

	/// <summary>
	/// One tenth of the sensor's minimum range, so a range of 500 gives a step of 50.
	/// </summary>
	public double ZRangeInterval => scanner.SensorMinRange / 10;

	public double WidthInterval
	{
		// A custom sweep width wins if it is above 0.01. With no recipe2, the width is RecipeXRes
		// * 2000, so 0.5 gives 1000. Otherwise it is the batch's SweepInPixels times RecipeXRes.
		get => scannerRecipe.CustomSweepWidth > 0.01 ? scannerRecipe.CustomSweepWidth : recipe2 == null ? (RecipeXRes * 2000 * 1.0) : recipe2.BatchParameters.SweepInPixels * RecipeXRes;
	}

	/// <summary>
	/// The fixed step of 100 is used only when exactly one sweep is selected and stitching is off;
	/// every other case steps by one sweep width.
	/// </summary>
	public double StartXInterval => IsOnlyOneSweepSelected ? IsStitchingEnabled ? WidthInterval : 100 : WidthInterval;

	public int CameraSignalWindowHeight
	{
		// Preview off gives a fixed 80. Preview on with isPreviewHidden set gives the panel grid's
		// actual height, truncated to int. Preview on otherwise gives 480.
		get => IsCameraPreviewEnabled ? isPreviewHidden ? (int)RecipesPanel.GridRoot.ActualHeight : 480 : 80;
	}

	public int PreviewHeight
	{
		// Subtracts 97 only for heights above 100, so 480 becomes 383 while 80 stays 80.
		get => CameraSignalWindowHeight > 100 ? CameraSignalWindowHeight - 97 : CameraSignalWindowHeight;
	}

	public bool IsRecipeSettingsVisible => !isPreviewHidden;

	#endregion Properties

	#region Private methods

	/// <summary>
	/// Steps the length up by 1000 only while the value before the step is below LengthMaximum.
	/// </summary>
	private void ExtendRecipeLength()
	{
		var originalLength = RecipeLength;
		if (originalLength < LengthMaximum)
		{
			RecipeLength += 1000;
			// IsEnabledLength is raised too so bound controls re-check whether more steps are
			// allowed.
			OnPropertyChanged("IsEnabledLength");
			OnPropertyChanged("RecipeLength");
		}
	}

	private void ExtendStartYToMaximum()
	{
		var originalY = RecipeStartY;
		if (originalY < StartYMaximum)
		{
			RecipeStartY += 1000;
			OnPropertyChanged("IsEnabledStartY");
			OnPropertyChanged("RecipeStartY");
		}
	}

	/// <summary>
	/// Steps down by 1000 only while StartY is positive.
	/// </summary>
	private void ReduceStartY()
	{
		var originalY = RecipeStartY;
		if (originalY > 0)
		{
			RecipeStartY -= 1000;
			OnPropertyChanged("RecipeStartY");
			OnPropertyChanged("IsEnabledStartY");
		}
	}

	/// <summary>
	/// Grows by 1.01 of a sweep width, so an interval of 1000 adds 1010. Notifications are raised
	/// even when the maximum blocked the step.
	/// </summary>
	private void ExtendRecipeWidth()
	{
		var originalByte = RecipeWidth;
		if (originalByte < WidthMaximum)
		{
			RecipeWidth += WidthInterval * 1.01;
		}
		OnPropertyChanged("RecipeWidth");
		OnPropertyChanged("IsEnabledScanWidth");
	}

	private void ReduceRecipeWidth()
	{
		// Without recipe2 there is no half-step setting to read, so the width is left untouched.
		if (this.recipe2 == null)
		{
			return;
		}

		// With half step on, the floor is two sweep widths. For example, an interval of 1000 stops
		// at a width of 2000 or less.
		double stepAdjustmentFactor = this.recipe2.BatchParameters.HalfStepEnabled ? 2.0 : 1.0;
		if (RecipeWidth <= this.WidthInterval * stepAdjustmentFactor)
		{
			return;
		}

		if (RecipeWidth > 0)
		{
			// Shrinks by 0.99 of a sweep width, so a width of 2500 with an interval of 1000
			// becomes 1510.
			RecipeWidth -= WidthInterval * 0.99;
		}
		OnPropertyChanged("RecipeWidth");
		OnPropertyChanged("IsEnabledScanWidth");
	}

	/// <summary>
	/// Steps StartX down by StartXInterval only while it is positive.
	/// </summary>
	private void ReduceStartX()
	{
		var originalX = RecipeStartX;
		if (originalX > 0)
		{
			RecipeStartX -= StartXInterval;
			OnPropertyChanged("RecipeStartX");
			OnPropertyChanged("IsEnabledStartX");
		}
	}

	private void ExtendStartX()
	{
		// Checks the right edge, start plus width, against StartXMaximum, so the whole sweep is
		// limited, not just its start.
		var originalX = RecipeStartX + RecipeWidth;
		if (originalX < StartXMaximum)
		{
			RecipeStartX += StartXInterval;
			OnPropertyChanged("RecipeStartX");
			OnPropertyChanged("IsEnabledStartX");
		}
	}

	private HeadParameters GetSelectedHeadParameters()
	{
		if (IsMasterJobSelected)
		{
			// master job has no batch parameters so look in scan recipe instead
			return this.recipe2?.HeadParameters;
		}

		// Returns null when recipe2 is null or no batch job matches selectedBatchJobName.
		var batchJob = this.recipe2?.BatchParameters.FindBatchJobRecipe(this.selectedBatchJobName);
		return batchJob?.HeadParameters;
	}

	/// <summary>
	/// Stores the chosen position and raises the two string-table property names. It then marks the
	/// recipe changed and closes the open DialogHost dialog.
	/// </summary>
	private void ApplyUnloadSamplePosition(string position)
	{
		scannerRecipe.UnloadSamplePosition = position;
		OnPropertyChanged(StringTableLoader.GetString(10428));
		OnPropertyChanged(StringTableLoader.GetString(10319));
		HasChanges = true;
		DialogHost.CloseDialogCommand.Execute(new object(), null);
	}

	/// <summary>
	/// Opens the select scan recipe dialog view
	/// </summary>
	private void ShowRecipeSelectDialog()
	{
		var context = new RecipeSelectContext();
		context.Owner = this;

		context.RecipeSelection = new RecipeSelectViewModel(AppServices.Settings.RecipeFolder)
		{
			ClearCheckBoxVisible = false
		};

		context.RecipeSelectView = new OblaRa.XYScanner.View.RecipeSelectView
		{
			DataContext = context.RecipeSelection
		};
		// The context handles the selection result, so Completed is wired before the view is
		// shown.
		context.RecipeSelection.Completed += context.SelectNextRecipe;

		applicationEngine.ApplicationView.ShowIndependently(context.RecipeSelectView, true, true, false, null);
	}

	private void ShowSaveRecipeDialog()
	{
		// The context is created before the recipe2 check, so a null recipe2 returns with nothing
		// shown.
		var context = new ExitConfirmHandler();
		context.Owner = this;

		if (recipe2 == null) return;
		if (HasChanges)
		{
			// With unsaved changes, only a Yes answer continues. Any other answer returns without
			// opening the editor.
			if (MessageService.Show("Algorithm Changed", "Algorithm is changed. Scan again with new parameters.\nDo you want to open a file in  the folder?", new FSMessageBoxOptions { Style = FSMessageBoxStyle.YesNo }) != FSMessageBoxResult.Yes)
			{
				return;
			}
			// After a Yes, LatestFile is cleared, so the editor below is built without the last
			// scanned file.
			scanner.LatestFile = null;
		}

		// The editor gets the engine, both recipe objects and the latest file; its Completed event
		// goes to the context's ConfirmExit.
		context.CloseRequest = new MeasurementEditViewModel(applicationEngine, recipe2, recipe, scanner.LatestFile);
		context.CloseRequest.Completed += context.ConfirmExit;
		context.CloseRequest.MeasurementEditor.Resizable = true;
		int taskbarHeight;
		// The taskbar height is the primary screen's bounds height minus its working-area height,
		// for example 1080 − 1040 = 40. It is measured only when the WPF work area has a positive
		// top or bottom.
		if (System.Windows.SystemParameters.WorkArea.Top > 0 || System.Windows.SystemParameters.WorkArea.Bottom > 0)
		{
			taskbarHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height
							- System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
		}
		else
		{
			taskbarHeight = 0;
		}

		int taskbarWidth;
		// The same subtraction for width; it is measured only when the work area has a positive
		// left or right.
		if (System.Windows.SystemParameters.WorkArea.Left > 0 || System.Windows.SystemParameters.WorkArea.Right > 0)
		{
			taskbarWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width
						   - System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
		}
		else
		{
			taskbarWidth = 0;
		}

		// Sizes the editor to fill the primary screen less the window caption and taskbar. A 1080
		// screen with a 23 caption and 40 taskbar gives 1017.
		context.CloseRequest.MeasurementEditor.Height = System.Windows.SystemParameters.PrimaryScreenHeight - System.Windows.SystemParameters.WindowCaptionHeight - taskbarHeight;
		context.CloseRequest.MeasurementEditor.Width = System.Windows.SystemParameters.PrimaryScreenWidth - taskbarWidth;
		applicationEngine.ApplicationView.ShowIndependently(context.CloseRequest.MeasurementEditor, true, true, false, null);
	}

	private void SetLedCurrent(object parameter)
	{
		// Non-string parameters are ignored, and the string is stored as given without parsing.
		if (parameter is not string currentString)
		{
			return;
		}

		LedCurrent = currentString;
	}

	private void SetPeakThreshold(object parameter)
	{
		if (parameter is not string thresholdString)
		{
			return;
		}

		// Text that is not an integer is ignored and the previous threshold kept.
		if (!int.TryParse(thresholdString, out var threshold))
		{
			return;
		}

		PeakThreshold = threshold;
	}

	private void SetLedPulseWidth(object parameter)
	{
		if (parameter is not string str)
		{
			return;
		}

		// The converter turns the entered text into microseconds. A NaN result is then replaced by
		// 0 so the hardware never receives NaN.
		var unitConverter = new MicrosecondsToUnitConverter();
		var width = unitConverter.ParseMicroseconds(str);

		LedPulseWidth = width;
		if (double.IsNaN(LedPulseWidth))
		{
			LedPulseWidth = 0;
		}
		// Raised explicitly so the view shows the NaN-to-0 substitution.
		OnPropertyChanged("LedPulseWidth");
	}

	public void LoadSelectedRecipe()
	{
		// Does nothing without a selected file.
		if (selectedFile == null)
			return;
		bool dirty = false;
		try
		{
			// If parsing throws, recipe keeps its previous value and dirty records the failure.
			recipe = Setup.FromXml(selectedFile.FullPath);
		}
		catch (Exception)
		{
			dirty = true;
		}
		// The name and HasChanges are updated even when loading fails.
		CurrentListItemName = selectedFile.FullPath;
		HasChanges = false;
		// The dirty check comes first, so Heads is not read after a failed parse. A failed or
		// headless recipe zeroes the shown values and returns before scannerRecipe is loaded.
		if (dirty || recipe.Heads.Count < 1)
		{
			this.RecipeYRes = 0;
			this.RecipeLength = 0;
			this.RecipeWidth = 0;
			this.LedPulseWidth = 0;
			this.ZRange = 0;

			return;
		}

		// scannerRecipe is read from the same path, and the scanner receives both objects
		// together.
		scannerRecipe.Load(selectedFile.FullPath);
		try
		{
			scanner.SetRecipe(recipe, scannerRecipe);
		}
		catch (Exception)
		{
			this.RecipeYRes = 0;
			this.RecipeLength = 0;
			this.RecipeWidth = 0;
			this.LedPulseWidth = 0;
			this.ZRange = 0;
			
			return;
		}
		RebuildJobs();

		// Cleared again after RebuildJobs, so the freshly loaded state ends unmodified.
		HasChanges = false;
	}

	public void SelectCurrentRecipeFile()
	{
		// File names are compared without extensions. The first matching item is selected, and no
		// match leaves the selection as it was.
		string fileNameNoExtension = System.IO.Path.GetFileNameWithoutExtension(AppServices.Settings.RecipePath);
		foreach (RecipeSelectViewModel.RecipeFileItem file in FilesCollection)
		{
			if (fileNameNoExtension != null && fileNameNoExtension.Equals(Path.GetFileNameWithoutExtension(file.Name)))
			{
				SelectedListViewItem = file;
				break;
			}
		}
	}

	/// <summary>
	/// Raises notifications for the six recipe geometry and pulse properties in one call.
	/// </summary>
	private void NotifyRecipeChanged()
	{
		OnPropertyChanged("RecipeStartX");
		OnPropertyChanged("RecipeStartY");
		OnPropertyChanged("RecipeWidth");
		OnPropertyChanged("RecipeLength");
		OnPropertyChanged("RecipeResX");
		OnPropertyChanged("RecipePulseWidth");
	}

	private void PushCalibrationParameters(HeadParameters recipeHeadParameters)
	{
		List<KeyValuePair<string, double>> doubleConfigList = new List<KeyValuePair<string, double>>();
		List<KeyValuePair<string, int>> intConfigList = new List<KeyValuePair<string, int>>();
		List<KeyValuePair<string, string>> textConfigList = new List<KeyValuePair<string, string>>();

		// The Z correction file is enabled only when Z compensation is on and the configured file
		// exists. Otherwise both flags are sent as 0 and the text and double lists stay empty.
		if (IsZCompensationCalibration)
		{
			if (!string.IsNullOrEmpty(recipe2.BatchParameters.SystemCalibrationZCompensation)
				&& File.Exists(recipe2.BatchParameters.SystemCalibrationZCompensation))
			{
				textConfigList.Add(new KeyValuePair<string, string>("SystemCalibrationZCompensation", recipe2.BatchParameters.SystemCalibrationZCompensation));
				intConfigList.Add(new KeyValuePair<string, int>("UseDefaultZCorrectionFile", 1));
				intConfigList.Add(new KeyValuePair<string, int>("ZCorrectionFileEnable", 1));
				// The interpolation flag is sent as 1 or 0, and the threshold and multipliers go
				// with it.
				intConfigList.Add(new KeyValuePair<string, int>("ZCorrectionInterpolate", (recipeHeadParameters.ZCompensation.Interpolate) ? 1 : 0));
				doubleConfigList.Add(new KeyValuePair<string, double>("ZCorrectionInterpolateCompensationThreshold", recipeHeadParameters.ZCompensation.Threshold));
				doubleConfigList.Add(new KeyValuePair<string, double>("ZCorrectionInterpolateCompensationXBrightToDarkMultiplier", recipeHeadParameters.ZCompensation.XBrightToDarkMul));
				doubleConfigList.Add(new KeyValuePair<string, double>("ZCorrectionInterpolateCompensationXDarkToBrightMultiplier", recipeHeadParameters.ZCompensation.XDarkToBrightMul));
				doubleConfigList.Add(new KeyValuePair<string, double>("ZCorrectionInterpolateCompensationYBrightToDarkMultiplier", recipeHeadParameters.ZCompensation.YBrightToDarkMul));
				doubleConfigList.Add(new KeyValuePair<string, double>("ZCorrectionInterpolateCompensationYDarkToBrightMultiplier", recipeHeadParameters.ZCompensation.YDarkToBrightMul));
			}
			else
			{
				intConfigList.Add(new KeyValuePair<string, int>("UseDefaultZCorrectionFile", 0));
				intConfigList.Add(new KeyValuePair<string, int>("ZCorrectionFileEnable", 0));
			}
		}
		else
		{
			intConfigList.Add(new KeyValuePair<string, int>("UseDefaultZCorrectionFile", 0));
			intConfigList.Add(new KeyValuePair<string, int>("ZCorrectionFileEnable", 0));
		}
		// Writes strings, then ints, then doubles.
		AppServices.Stage.WriteStringParameters(textConfigList);
		AppServices.Stage.WriteIntParameters(intConfigList);

		AppServices.Stage.WriteDoubleParameters(doubleConfigList);
	}

	private bool ApplyRecipeToHardware(HeadParameters recipeHeadParameters)
	{
		// Returns false without touching the hardware when there is no recipe2 or no stage.
		if (this.recipe2 == null)
		{
			return false;
		}

		var spectrometerManager = AppServices.Stage;

		if (spectrometerManager == null)
		{
			return false;
		}

		// Acquisition is stopped and given 100 ms before the parameter writes. It is resumed only
		// at the end of the success path.
		spectrometerManager.StopGrabbing();
		System.Threading.Thread.Sleep(100);

		List<KeyValuePair<string, double>> doubleConfigList = new List<KeyValuePair<string, double>>();
		List<KeyValuePair<string, int>> intConfigList = new List<KeyValuePair<string, int>>();
		List<KeyValuePair<string, string>> textConfigList = new List<KeyValuePair<string, string>>();

		doubleConfigList.Add(new KeyValuePair<string, double>("PulseWidthMicroSeconds", this.LedPulseWidth));
		doubleConfigList.Add(new KeyValuePair<string, double>("PulseCurrentMiddle", recipeHeadParameters.PulseCurrentMiddle));
		doubleConfigList.Add(new KeyValuePair<string, double>("PulseCurrentEdges", recipeHeadParameters.PulseCurrentEdges));

		// Gain is written only when the current value can be read and differs by more than 0.01. A
		// failed read leaves gain unchanged.
		if (spectrometerManager.TryGetDouble("CameraGain", out double doubleRetValues) && (Math.Abs(doubleRetValues - Gain) > 0.01))
		{
			doubleConfigList.Add(new KeyValuePair<string, double>("CameraGain", Gain));
		}

		intConfigList.Add(new KeyValuePair<string, int>("PeakThreshold", PeakThreshold));
		intConfigList.Add(new KeyValuePair<string, int>("SpectrometerFIRlength", FirLength));
		intConfigList.Add(new KeyValuePair<string, int>("SpectrometerXFilter", recipeHeadParameters.PeakCore.XFilter));
		// The averaging and detection filter lengths are sent only when positive.
		if (AveragingIntensityFilter > 0)
		{
			intConfigList.Add(new KeyValuePair<string, int>("AveragingI", AveragingIntensityFilter));
		}

		if (DetectionFilterLength > 0)
		{
			intConfigList.Add(new KeyValuePair<string, int>("SpectrometerDetectionFilterLength", DetectionFilterLength));
		}

		// HDR keys are sent only when the stage has HDR available. When HDR is available but
		// disabled, only the off flag is sent.
		if (IsHdrAvailable)
		{
			if (recipeHeadParameters.HDR.Enabled)
			{
				intConfigList.Add(new KeyValuePair<string, int>("SpectrometerHDR", 1));
				doubleConfigList.Add(new KeyValuePair<string, double>("HDRvlow2", recipeHeadParameters.HDR.VLow2));
				doubleConfigList.Add(new KeyValuePair<string, double>("HDRvlow3", recipeHeadParameters.HDR.VLow3));
				doubleConfigList.Add(new KeyValuePair<string, double>("HDRKp1", recipeHeadParameters.HDR.Kp1));
				doubleConfigList.Add(new KeyValuePair<string, double>("HDRKp2", recipeHeadParameters.HDR.Kp2));
			}
			else
			{
				intConfigList.Add(new KeyValuePair<string, int>("SpectrometerHDR", 0));
			}
		}

		doubleConfigList.Add(new KeyValuePair<string, double>("AveragingZ", recipeHeadParameters.Filtering.AveragingZ));
		doubleConfigList.Add(new KeyValuePair<string, double>("AveragingI", recipeHeadParameters.Filtering.AveragingIntensity));
		doubleConfigList.Add(new KeyValuePair<string, double>("AveragingIw", recipeHeadParameters.Filtering.FillGapXMax));
		doubleConfigList.Add(new KeyValuePair<string, double>("AveragingAC", recipeHeadParameters.Filtering.ClusteringDistanceX));
		doubleConfigList.Add(new KeyValuePair<string, double>("AveragingAH", recipeHeadParameters.Filtering.ClusteringDistanceZ));
		doubleConfigList.Add(new KeyValuePair<string, double>("AveragingL", recipeHeadParameters.Filtering.ClusterMinLength));
		intConfigList.Add(new KeyValuePair<string, int>("MainFiltering", recipeHeadParameters.Filtering.NoiseRemoval));
		intConfigList.Add(new KeyValuePair<string, int>("MedianFiltering", recipeHeadParameters.Filtering.MedianZ));
		intConfigList.Add(new KeyValuePair<string, int>("MedianIFiltering", recipeHeadParameters.Filtering.MedianIntensity));
		intConfigList.Add(new KeyValuePair<string, int>("TrimSpikePointsFiltering", recipeHeadParameters.Filtering.TrimEdges));
		intConfigList.Add(new KeyValuePair<string, int>("SurfaceMode", recipeHeadParameters.Filtering.SurfaceMode));
		intConfigList.Add(new KeyValuePair<string, int>("SurfaceChangeEnable", recipeHeadParameters.DetectMissingFirstLayer));
		intConfigList.Add(new KeyValuePair<string, int>("MainFiltering2", recipeHeadParameters.DetectMissingFirstLayerX));
		intConfigList.Add(new KeyValuePair<string, int>("MainFiltering1", recipeHeadParameters.DetectMissingFirstLayerMinLength));

		// The calibration status is always sent. The intensity file path is added only when
		// calibration is on and the file exists.
		intConfigList.Add(new KeyValuePair<string, int>("IntensityCalibrationStatus", IsIntensityCalibration ? 1 : 0));
		if (IsIntensityCalibration && !string.IsNullOrEmpty(recipeHeadParameters.CalibFileIntensity) && File.Exists(recipeHeadParameters.CalibFileIntensity))
		{
			textConfigList.Add(new KeyValuePair<string, string>("IntensityCalibration", recipeHeadParameters.CalibFileIntensity));
		}

		// The Z compensation settings go out here, ahead of this method's own string, int and
		// double writes.
		PushCalibrationParameters(recipeHeadParameters);

		// ROI is optional parameter so we always reset it for scans
		bool roiChanged = true;
		// The ROI counts as unchanged only when both reads succeed and both match the recipe. A
		// failed read leaves roiChanged true.
		if (spectrometerManager.TryGetInt("SpectrometerROIheight", out int spectHeight1) && spectrometerManager.TryGetInt("SpectrometerOffsetY", out int spectOffset1) && (recipeHeadParameters.SensorRoi.Height == spectHeight1) && (recipeHeadParameters.SensorRoi.YOffset == spectOffset1))
		{
			roiChanged = false;
		}
		if (roiChanged)
		{
			// On a change, the offset is first zeroed together with the new height. The real
			// offset follows in a later write.
			intConfigList.Add(new KeyValuePair<string, int>("SpectrometerOffsetY", 0));
			intConfigList.Add(new KeyValuePair<string, int>("SpectrometerROIheight", recipeHeadParameters.SensorRoi.Height));
		}
		// The first int write carries every int parameter gathered so far. The list is then
		// cleared so the second int write carries only the ROI offset.
		spectrometerManager.WriteIntParameters(intConfigList);
		intConfigList.Clear();
		if (roiChanged)
		{
			intConfigList.Add(new KeyValuePair<string, int>("SpectrometerOffsetY", recipeHeadParameters.SensorRoi.YOffset));
		}
		// Sensor pixels are refreshed from the Z calibration file and ROI whether or not the ROI
		// changed.
		spectrometerManager.RefreshSensorPixels(recipeHeadParameters.CalibFileZ, recipeHeadParameters.SensorRoi.YOffset, recipeHeadParameters.SensorRoi.Height);

		spectrometerManager.WriteStringParameters(textConfigList);
		spectrometerManager.WriteIntParameters(intConfigList);
		spectrometerManager.WriteDoubleParameters(doubleConfigList);

		List<KeyValuePair<string, double>> layerDoubleList = new List<KeyValuePair<string, double>>();
		List<KeyValuePair<string, int>> layerIntList = new List<KeyValuePair<string, int>>();

		bool layeringEnabled = recipeHeadParameters.Layers.Enabled;
		// Each layerSettings entry gets one layer value. With layering on, each recipe layer array
		// is indexed by i, so it needs at least layerSettings.Count entries. With layering off,
		// thickness and intensity type are 0.
		for (int i = 0; i < layerSettings.Count; i++)
		{
			// If layering is not enabled, set all layer thicknesses to 0
			layerDoubleList.Add(new("LayerThicknessRealMax", layeringEnabled ? recipeHeadParameters.Layers.MaxThicknesses[i] : 0));
			layerIntList.Add(new("LayerIntensityType", layeringEnabled ? (int)recipeHeadParameters.Layers.IntensityTypes[i] : 0));
		}
		spectrometerManager.WriteLayerIntParameters(layerIntList);
		spectrometerManager.WriteLayerDoubleParameters(layerDoubleList);
		// The double list is reused for refractive indexes in a separate write. Disabled layering
		// sends 1 for each layer.
		layerDoubleList.Clear();

		for (int i = 0; i < layerSettings.Count; i++)
		{
			layerDoubleList.Add(new("RefractiveIndex", layeringEnabled ? recipeHeadParameters.Layers.RefractiveIndexes[i] : 1));
		}
		spectrometerManager.WriteLayerDoubleParameters(layerDoubleList);

		spectrometerManager.BeginGrabbing();

		return true;
	}

	public void PushZRangeToController()
	{
		// Skipped entirely when there is no stage.
		if (AppServices.Stage == null)
			return;

		// The sensor's min and max Z go to offset and scale, and the scanner's minZ and maxZ go to
		// the band limits.
		AppServices.Stage.HeightOffset = scanner.SensorMinZ;
		AppServices.Stage.HeightScale = scanner.SensorMaxZ;
		AppServices.Stage.LowerBandLimit = scanner.minZ;
		AppServices.Stage.UpperBandLimit = scanner.maxZ;
		AppServices.Stage.ZRange = ZRange;
	}

	#endregion Private methods
}
