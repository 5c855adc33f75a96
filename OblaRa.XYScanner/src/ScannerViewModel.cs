/*
 * Presents a scanner measurement to a WPF view: it loads a recipe file, starts the batch on the
 * scanner link, and shows the recipe values, live point and line counters and a countdown of the
 * scan time left. LoadRecipe parses the recipe path from settings into a Setup and a ScannerRecipe
 * and hands both to the scanner. ApplyRecipeToView then copies the first head's values into the
 * bound properties. Three dispatcher timers run alongside: a 100 ms counter refresh, a 500 ms
 * end-of-scan check and a 1 s countdown. Deferred reloads, name changes and timer switches are
 * queued on the Dispatcher so they run on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Threading;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using JalteVia.View;
using PilotSDK.Model;

internal class ScannerViewModel : ViewModelBase, INotifyPropertyChanged
{
    /// <summary>
    /// Set only through MarkDebugBuild, so it stays false in builds where DEBUG is not defined.
    /// </summary>
    private static Boolean _isDebugBuild;
    private readonly ScannerLink _scannerLink;
    private readonly Scanner _scanner;
    /// <summary>
    /// Loaded from the same file as _scanningRecipe. It carries the stitching flag, the next
    /// recipe, the next measurement name and the rotation angle.
    /// </summary>
    private readonly ScannerRecipe _scannerRecipe = new ScannerRecipe();
    private readonly MeasurementView _measurementView;
    private readonly MeasureSequenceViewModel _measureSequenceViewModel;

    /// <summary>
    /// MeasNameExists points this watcher at today's data folder each time it checks a name.
    /// </summary>
    private readonly FileSystemWatcher _watcher = new FileSystemWatcher();
    /// <summary>
    /// Backs PreviewEnabled, and together with the 3D maximized setting it decides the info panel
    /// width.
    /// </summary>
    private Boolean _watchForSystemCalibration = true;
    /// <summary>
    /// Runs UpdateScanCounters every 100 ms. It is started in the constructor and started again by
    /// Measure.
    /// </summary>
    private readonly DispatcherTimer _timer;
    /// <summary>
    /// Counts ScanningTimeLeft down once a second. The constructor does not start it;
    /// ScheduleScanTimerSync and the deferred action in ScheduleRecipeSave do.
    /// </summary>
    private readonly DispatcherTimer _timerUI;

    private Boolean _mesurementNameVisibility;
    private ICommand _editMeasNameCommand;
    private String _measName;
    private String _measNameSelected;
    private ICommand _measNameButton;
    private ICommand _measureCommand;
    private Boolean _measureExists;
    private Boolean _measurementNameEditVisibility;
    private Double _recipeAverageLedPulse;
    private Double _recipeLength;
    private String _recipeName;
    private Int32 _recipeAveragingFir;
    private Int32 _recipeDetectionFilter;
    private Int32 _recipeFir;
    private Int32 _recipeThreshold;
    private Double _recipeResolution;
    private Double _recipeWidth;
    private Double _recipeZ;
    private TimeSpan _scanningTimeLeft;
    private ICommand _startStopCommand;
    private Boolean _startStopVisible;
    private Boolean _recipeInfoVisibility;
    private Boolean _measureVisible;
    private String _warningText;
    private Int32 _linesShown;
    private Int64 _pointsShown;
    /// <summary>
    /// Snapshot of the scanner point count, taken every 500 ms by FinishScanUpdate. The 100 ms
    /// counter refresh compares against it, so the counters change only when the count has moved
    /// since the last snapshot.
    /// </summary>
    private Int64 _pointsShownAtEnd;
    private String _linesShownHz;
    private String _pointsShownHz;
    /// <summary>
    /// Parsed recipe whose Heads drive the batch, the view and the time estimate. HasRecipe,
    /// ApplyRecipeToView and UpdateScanningTimeLeft all depend on it being loaded.
    /// </summary>
    private Setup _scanningRecipe;
    private Boolean _enableMeasNameTextBox;
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The view gets this instance as its DataContext before any property is set, so the visibility
    /// changes below already reach the bindings. The 500 ms end timer is kept only by its Tick
    /// subscription and is never stopped.
    /// </summary>
    public ScannerViewModel(Scanner scanner)
    {
        _scannerLink = ScannerLink.GetInstance();
        _linesShown = 0;
        _scanner = scanner;
        _pointsShown = 0;
        _measurementView = new MeasurementView { DataContext = this, scanner = _scanner };
        _measureSequenceViewModel = new MeasureSequenceViewModel(scanner);
        ShowRecipeInfo = true;
        MeasurementNameVisibility = true;
        MeasureVisible = AppServices.Settings.MeasStart;

        _timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 100) };
        _timer.Tick += UpdateScanCounters;
        _timer.Start();

        var endTimer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 500) };
        endTimer.Tick += FinishScanUpdate;
        endTimer.Start();

        _timerUI = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 1) };
        _timerUI.Tick += TickTimeLeft;

        ResetRecipeFields();
        PreviewView.SetRightPanelExpanded(AppServices.Settings.Is3DViewMaximized);
    }

    public MeasurementView PreviewView => _measurementView;

    public MeasureSequenceViewModel MeasureSequenceViewModel => _measureSequenceViewModel;

    /// <summary>
    /// This command only stops the scan; buttonClick calls Stop and nothing else. Like the other
    /// commands, it is created on first read and then cached.
    /// </summary>
    public ICommand StartStopCommand
    {
        get
        {
            if (_startStopCommand == null)
                _startStopCommand = new RelayCommand(x => buttonClick(x));
            return _startStopCommand;
        }
    }
   
    public ICommand MeasureCommand
    {
        get
        {
            if (_measureCommand == null)
                _measureCommand = new RelayCommand(x => measureClick(x));
            return _measureCommand;
        }
    }

    public ICommand MeasNameButton
    {
        get
        {
            if (_measNameButton == null)
                _measNameButton = new RelayCommand(x => measNameLostFocusClick(x));
            return _measNameButton;
        }
    }

    public ICommand EditMeasName
    {
        get
        {
            if (_editMeasNameCommand == null)
                _editMeasNameCommand = new RelayCommand(x => btEditMeasName(x));
            return _editMeasNameCommand;
        }
    }

    public bool MeasurementNameVisibility
    {
        get => _mesurementNameVisibility;
        set
        {
            _mesurementNameVisibility = value;
            OnPropertyChanged(nameof(MeasurementNameVisibility));
        }
    }

    public bool MeasurementNameEditVisibility
    {
        get => _measurementNameEditVisibility;
        set
        {
            _measurementNameEditVisibility = value;
            OnPropertyChanged(nameof(MeasurementNameEditVisibility));
        }
    }

    public bool EnableMeasNameTextBox
    {
        get => _enableMeasNameTextBox;
        set
        {
            _enableMeasNameTextBox = value;
            OnPropertyChanged(nameof(EnableMeasNameTextBox));
        }
    }
    
    /// <summary>
    /// The new value is saved to settings before the view is resized. The info panel is widened
    /// only when the 3D view is not maximized and the preview is enabled.
    /// </summary>
    public bool Is3DViewMaximized
    {
        get => AppServices.Settings.Is3DViewMaximized;
        set
        {
            if (value == AppServices.Settings.Is3DViewMaximized) return;
            AppServices.Settings.Is3DViewMaximized = value;
            AppServices.Settings.Save();
            
            PreviewView.SetRightPanelExpanded(AppServices.Settings.Is3DViewMaximized);
            PreviewView.SetInfoPanelWidth(!value && _watchForSystemCalibration);

            OnPropertyChanged(nameof(Is3DViewMaximized));
        }
    }

    public bool PreviewEnabled
    {
        get => _watchForSystemCalibration;
        set
        {
            if (value == _watchForSystemCalibration) return;
            _watchForSystemCalibration = value;
            
            PreviewView.SetInfoPanelWidth(!AppServices.Settings.Is3DViewMaximized && _watchForSystemCalibration);

            OnPropertyChanged(nameof(PreviewEnabled));
        }
    }

    /// <summary>
    /// This setter and the three count setters that follow raise a notification only when the value
    /// actually changes. The other setters notify on every assignment.
    /// </summary>
    public Boolean StartStopVisible
    {
        get => _startStopVisible;
        set
        {
            var oldValue = _startStopVisible;
            _startStopVisible = value;
            if (value == oldValue) return;
            OnPropertyChanged(nameof(StartStopVisible));
        }
    }

    public Boolean ShowRecipeInfo
    {
        get => _recipeInfoVisibility;
        set
        {
            var oldValue = _recipeInfoVisibility;
            _recipeInfoVisibility = value;
            if (value == oldValue) return;
            OnPropertyChanged(nameof(ShowRecipeInfo));
        }
    }

    public Boolean MeasureVisible
    {
        get => _measureVisible;
        set
        {
            var oldValue = _measureVisible;
            _measureVisible = value;
            if (value == oldValue) return;
            OnPropertyChanged(nameof(MeasureVisible));
        }
    }

    public String WarningText
    {
        get => _warningText;
        set
        {
            _warningText = value;
            OnPropertyChanged(nameof(WarningText));
        }
    }

    public Int32 LinesShown
    {
        get => _linesShown;
        set
        {
            var oldValue = _linesShown;
            _linesShown = value;
            if (value == oldValue) return;
            OnPropertyChanged(nameof(LinesShown));
        }
    }

    public Int64 PointsShown
    {
        get => _pointsShown;
        set
        {
            var oldValue = _pointsShown;
            _pointsShown = value;
            if (value == oldValue) return;
            OnPropertyChanged(nameof(PointsShown));
        }
    }

    public String LinesShownHz
    {
        get => _linesShownHz;
        set
        {
            _linesShownHz = value;
            OnPropertyChanged(nameof(LinesShownHz));
        }
    }

    public String RecipeName
    {
        get => _recipeName;
        set
        {
            _recipeName = value;
            OnPropertyChanged(nameof(RecipeName));
        }
    }

    /// <summary>
    /// HasRecipe stays true after a failed reload when Setup.FromXml threw, because the previous
    /// Setup is then kept.
    /// </summary>
    public Scanner ScannerModel => _scanner;

    public Boolean HasRecipe => _scanningRecipe != null;

    /// <summary>
    /// Set by the footer after each initialization: false when the motor runs above 10000.
    /// </summary>
    public bool IsStandardFeedRate { get; set; }

    public String JobName
    {
        get => _scanner.JobName;
        set
        {
            _scanner.JobName = value;
            OnPropertyChanged(nameof(JobName));
        }
    }

    public String PointsShownHz
    {
        get => _pointsShownHz;
        set
        {
            _pointsShownHz = value;
            OnPropertyChanged(nameof(PointsShownHz));
        }
    }

    public Double RecipeMeasurementXRes
    {
        get => _recipeResolution;
        set
        {
            _recipeResolution = value;
            OnPropertyChanged(nameof(RecipeMeasurementXRes));
        }
    }

    /// <summary>
    /// Backed by _recipeZ. ApplyRecipeToView fills it with the line height in micrometers.
    /// </summary>
    public Double RecipeYRes
    {
        get => _recipeZ;
        set
        {
            _recipeZ = value;
            OnPropertyChanged(nameof(RecipeYRes));
        }
    }

    public Double RecipeLength
    {
        get => _recipeLength;
        set
        {
            _recipeLength = value;
            OnPropertyChanged(nameof(RecipeLength));
        }
    }

    public Double RecipeWidth
    {
        get => _recipeWidth;
        set
        {
            _recipeWidth = value;
            OnPropertyChanged(nameof(RecipeWidth));
        }
    }

    public Double RecipeLedPulse
    {
        get => _recipeAverageLedPulse;
        set
        {
            _recipeAverageLedPulse = value;
            OnPropertyChanged(nameof(RecipeLedPulse));
        }
    }

    public Int32 RecipeFir
    {
        get => _recipeFir;
        set
        {
            _recipeFir = value;
            OnPropertyChanged(nameof(RecipeFir));
        }
    }

    public Int32 RecipeDetectionFilter
    {
        get => _recipeDetectionFilter;
        set
        {
            _recipeDetectionFilter = value;
            OnPropertyChanged(nameof(RecipeDetectionFilter));
        }
    }

    public Int32 RecipeAverageIntensityFilter
    {
        get => _recipeAveragingFir;
        set
        {
            _recipeAveragingFir = value;
            OnPropertyChanged(nameof(RecipeAverageIntensityFilter));
        }
    }

    public Int32 RecipeThreshold
    {
        get => _recipeThreshold;
        set
        {
            _recipeThreshold = value;
            OnPropertyChanged(nameof(RecipeThreshold));
        }
    }

    public Boolean MeasureExists
    {
        get => _measureExists;
        set
        {
            _measureExists = value;
            OnPropertyChanged(nameof(MeasureExists));
        }
    }

    /// <summary>
    /// Picks one of two string-table messages, depending on whether overwriting existing
    /// measurements is enabled in settings.
    /// </summary>
    public String MeasureExistText
    {
        get
        {
            if (!AppServices.Settings.OverWriteMeasurement)
            {
                return StringTableLoader.GetString(1280);
            }

            return StringTableLoader.GetString(1342);
        }
    }

    /// <summary>
    /// A value equal to the current one is ignored, and so is a negative one. A negative estimate
    /// therefore leaves the previous value on screen.
    /// </summary>
    public TimeSpan ScanningTimeLeft
    {
        get => _scanningTimeLeft;
        set
        {
            if (_scanningTimeLeft == value) return;
            if (value < TimeSpan.Zero) return;
            _scanningTimeLeft = value;
            OnPropertyChanged(nameof(ScanningTimeLeft));
        }
    }

    /// <summary>
    /// MeasureExists is refreshed from disk on every assignment, but its field is written directly,
    /// so no MeasureExists notification is raised here. MeasNameExists throws on a null value once
    /// today's folder exists, because it calls name.Equals.
    /// </summary>
    public String MeasName
    {
        get => _measName;

        set
        {
            _measureExists = MeasNameExists(value);
            _measName = value;
            OnPropertyChanged(nameof(MeasName));

            OnPropertyChanged(StringTableLoader.GetString(1276));
        }
    }

    public String MeasNameSelected
    {
        get => _measNameSelected;
        set
        {
            _measNameSelected = value;
            OnPropertyChanged(nameof(MeasNameSelected));
        }
    }

    public Int32 PixelSize
    {
        // Reads the size from the preview point cloud; the setter applies it through the view.
        get => PreviewView.PreviewPointCloud.PixelSize;
        set
        {
            PreviewView.SetPixelSize(value);
            OnPropertyChanged(nameof(PixelSize));
        }
    }

    /// <summary>
    /// The Conditional attribute drops every call to this method when DEBUG is not defined.
    /// </summary>
    [Conditional("DEBUG")]
    public static void MarkDebugBuild()
    {
        _isDebugBuild = true;
    }

    /// <summary>
    /// Pushes the current name to the core, with an empty first argument. When overwriting is off
    /// and a file with this name already exists, a random number from 10000 to 999998 is appended.
    /// For example, "Part1" can become "Part1482913".
    /// </summary>
    private void setMeasName()
    {
        var name = MeasName;
        try
        {
            if (!AppServices.Settings.OverWriteMeasurement && name != null && !name.Equals(string.Empty) &&
                MeasureExists)
            {
                var rnd = new Random();
                var ran = rnd.Next(10000, 999999);
                name += ran.ToString();
            }
        }
        catch (NullReferenceException)
        {
            name = string.Empty;
        }

        PilotCoreApi.SetMeasName(string.Empty, name);
    }

    /// <summary>
    /// Swaps the name label for the edit box. It also raises notifications whose names come from
    /// the string table and from the current name text.
    /// </summary>
    private void editMeasName()
    {
        var editVisibility = true;
        MeasurementNameEditVisibility = editVisibility;
        MeasurementNameVisibility = false;
        OnPropertyChanged(StringTableLoader.GetString(1194));
        OnPropertyChanged(_measName);
    }

    /// <summary>
    /// Leaves edit mode and records the name as the selected one. An empty name keeps the edit box
    /// open, and a null name is absorbed by the catch without any change.
    /// </summary>
    private void measNameLostFocusClick()
    {
        try
        {
            if (MeasName.Equals(string.Empty))
                return;

            var measName = MeasName;
            MeasNameSelected = measName;

            var editVisibility = false;
            MeasurementNameEditVisibility = editVisibility;
            MeasurementNameVisibility = true;
            OnPropertyChanged(MeasName);
            OnPropertyChanged(MeasNameSelected);
        }
        catch (NullReferenceException)
        {
        }
    }

    /// <summary>
    /// Checks the trigger mode through the link and restarts the counter timer. No scan is started
    /// from this method itself.
    /// </summary>
    private void Measure()
    {
        _scannerLink.VerifyTriggerMode();
        _timer.Start();
    }

    /// <summary>
    /// Returns false if the folder path cannot be built or assigned, for example when today's
    /// folder is missing. Otherwise each matching file's name without extension is cut at the first
    /// string-table marker, when that marker occurs after position 0. The remainder is then
    /// compared with name, ignoring case.
    /// </summary>
    public Boolean MeasNameExists(String name)
    {
        var found = false;

        try
        {
            _watcher.Path = string.Format(StringTableLoader.GetString(1214), _scanner.GetDataPath(), DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day);
        }
        catch (Exception)
        {
            return false;
        }

        _watcher.NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite |
                                   NotifyFilters.FileName | NotifyFilters.DirectoryName;
        _watcher.Filter = StringTableLoader.GetString(1102);
        _watcher.EnableRaisingEvents = true;

        var d = new DirectoryInfo(_watcher.Path);
        var filesInDir = d.GetFiles(StringTableLoader.GetString(1102));

        for (var i = 0; i < filesInDir.Length; i++)
        {
            var f = Path.GetFileNameWithoutExtension(filesInDir[i].Name);

            var removeAt = f.IndexOf(StringTableLoader.GetString(1090), StringComparison.Ordinal);
            if (removeAt > 0)
                f = f.Substring(0, removeAt);

            if (name.Equals(f, StringComparison.CurrentCultureIgnoreCase))
            {
                found = true;
                break;
            }
        }

        return found;
    }

    /// <summary>
    /// Clears the recipe panel. LoadRecipe calls it when loading fails, when there are no heads, or
    /// when the camera width is unusable.
    /// </summary>
    public void ResetRecipeFields()
    {
        RecipeName = string.Empty;
        RecipeMeasurementXRes = 0;
        RecipeLedPulse = 0;
        RecipeFir = 0;
        RecipeYRes = 0;
        RecipeLength = 0;
        RecipeWidth = 0;
        RecipeDetectionFilter = 0;
        RecipeAverageIntensityFilter = 0;
        RecipeThreshold = 0;
    }

    /// <summary>
    /// Raises change notifications for a fixed set of property names read from the string table.
    /// </summary>
    public void NotifyAllProperties()
    {
        OnPropertyChanged(StringTableLoader.GetString(1094));
        OnPropertyChanged(StringTableLoader.GetString(1107));
        OnPropertyChanged(StringTableLoader.GetString(1131));
        OnPropertyChanged(StringTableLoader.GetString(1127));
        OnPropertyChanged(StringTableLoader.GetString(1138));
        OnPropertyChanged(StringTableLoader.GetString(1028));
        OnPropertyChanged(StringTableLoader.GetString(1041));
        OnPropertyChanged(StringTableLoader.GetString(1058));
        OnPropertyChanged(StringTableLoader.GetString(1080));
        OnPropertyChanged(StringTableLoader.GetString(1986));
        OnPropertyChanged(StringTableLoader.GetString(2029));
    }

    /// <summary>
    /// Returns true only after the first head has been applied and its batch submitted; later heads
    /// are not visited. The panel is first filled from AppServices.Measure and then replaced by
    /// ApplyRecipeToView. With isSilentRecipeLoading, the recipe is not saved back to file and the
    /// stage device is verified without the calibration check.
    /// </summary>
    public Boolean LoadRecipe(bool isSilentRecipeLoading = false)
    {
        var file = AppServices.Settings.RecipePath;
        var fileName = Path.GetFileNameWithoutExtension(file);

        RecipeName = fileName;
        RecipeLedPulse = AppServices.Measure.LedPulseWidth;
        RecipeFir = AppServices.Measure.FirLength;
        RecipeDetectionFilter = AppServices.Measure.DetectionFilterLength;
        // A zero detection filter length falls back to the FIR length, and a zero averaging filter
        // falls back to the detection filter. For example, a FIR of 16 with both others 0 gives 16
        // for all three.
        if (RecipeDetectionFilter == 0)
        {
            RecipeDetectionFilter = RecipeFir;
        }

        RecipeAverageIntensityFilter = AppServices.Measure.AveragingIntensityFilter;
        if (RecipeAverageIntensityFilter == 0)
        {
            RecipeAverageIntensityFilter = RecipeDetectionFilter;
        }

        // Adding peak threshold to the scanner UI.
        RecipeThreshold = AppServices.Measure.PeakThreshold;

        var recipeLoadFailed = false;

        try
        {
            // If FromXml succeeds but the ScannerRecipe load or SetRecipe throws, _scanningRecipe
            // already holds the new Setup even though the load is reported as failed.
            _scanningRecipe = Setup.FromXml(file);
            _scannerRecipe.Load(file);
            _scanner.SetRecipe(_scanningRecipe, _scannerRecipe);
        }
        catch (Exception ex)
        {
            recipeLoadFailed = true;
            MessageService.Show(StringTableLoader.GetString(2045) + ex.Message, "",
                new FSMessageBoxOptions() { Severity = FSMessageSeverity.Error });
        }

        if (recipeLoadFailed == false && _scanningRecipe.Heads.Count > 0)
        {
            foreach (var item in _scanningRecipe.Heads)
            {
                // A resolution below 0.1 in magnitude is treated as unset and replaced with the
                // scanner's native X resolution. This must happen before the sweep width is
                // divided by it.
                if (Math.Abs(item.Value.HeadParameters.Filtering.XResolution) < 0.1)
                {
                    item.Value.HeadParameters.Filtering.XResolution = _scanner.NativeXResolution;
                    
                    RecipeMeasurementXRes = item.Value.HeadParameters.Filtering.XResolution;

                }

                RecipeMeasurementXRes = item.Value.HeadParameters.Filtering.XResolution;
                StartStopVisible = item.Value.HeadParameters.PulseFrequency != 0;

                PreviewView.SetYOffset(_scanner.minZ, _scanner.maxZ);

                // A zero start position is replaced by a fixed default before the batch is
                // submitted.
                if (item.Value.BatchParameters.StartPosY == 0)
                {
                    item.Value.BatchParameters.StartPosY = 350000;
                }

                var cameraWidth = _scanner.CameraWidth;

                // A camera width below 0.01 stops the load with cleared fields. This also keeps
                // the division below away from a zero or near-zero width.
                if (cameraWidth < 0.01)
                {
                    ResetRecipeFields();
                    return false;
                }

                // The sweep width in pixels is the camera width divided by the X resolution,
                // truncated to an integer. For example, 4000 at resolution 2 gives 2000.
                cameraWidth /= RecipeMeasurementXRes;
                item.Value.BatchParameters.SetNewSweepWidth((int)cameraWidth, item.Value.BatchParameters.HalfStepEnabled);

                ApplyRecipeToView();

                WarningText = String.Empty;

                // On a failed start the footer shows the recipe in its error colour. Errors there
                // are swallowed, and the user is told only if the link is down.
                if (!_scannerLink.StartBatch(item.Value, _scanner))
                {
                    try
                    {
                        AppServices.Image.SetColorRecipe(true);
                    }
                    catch (Exception)
                    {

                    }

                    if (!_scannerLink.IsConnected())
                    {
                        MessageService.Show(StringTableLoader.GetString(1947), "",
                            new FSMessageBoxOptions() { Severity = FSMessageSeverity.Error });
                    }
                }

                // These steps still run when StartBatch failed, so the preview resolution, name
                // and time estimate are set up either way.
                var pointsInMeasurement = item.Value.BatchParameters.EstimateNumberOfPoints();
                _scanner.PreviewPointCloud.CalculatePreviewResolution(pointsInMeasurement, (int)_scannerLink.FeedRate);
                setMeasName();
                
                UpdateScanningTimeLeft();

                if (!isSilentRecipeLoading)
                {
                    AppServices.Measure.SaveRecipeToFile();
                }

                // Both branches make the same call; they differ only in whether the calibration
                // check must pass first.
                if (isSilentRecipeLoading)
                {
                    _scannerLink.VerifyStageDevice("");
                }
                else if (AppServices.Scan.HasValidCalibration())
                {
                    _scannerLink.VerifyStageDevice("");
                }

                return true;
            }
        }
        else 
        {
            ResetRecipeFields();
        }

        return false;
    }

    /// <summary>
    /// A null calibration path or an existing file counts as valid. A path naming a missing file is
    /// valid only when the path is empty.
    /// </summary>
    public Boolean HasValidCalibration()
    {
        var heads = _scanningRecipe?.Heads;
        if (heads == null || heads.Count <= 0)
        {
            return false;
        }

        var calibrationZ = heads.First().Value.BatchParameters.SystemCalibrationZ;
        if (calibrationZ == null || File.Exists(calibrationZ))
        {
            return true;
        }

        return calibrationZ.Length < 1;
    }

    /// <summary>
    /// Only the first head is drawn and read. If the recipe has no heads, the camera width defaults
    /// to 2000. When s is given, its values and name replace the first head's batch values, but the
    /// resolution still comes from the head. This method throws if no recipe has been loaded.
    /// </summary>
    public void ApplyRecipeToView(BatchJobsRecipe s = null, string name = null)
    {
        var oldCameraWidth = 2000;
        var cameraWidth = oldCameraWidth;
        foreach (var head in _scanningRecipe.Heads)
        {
            PreviewView.DrawScan(_scanner, head.Value, _scannerRecipe,
                _scannerRecipe.IsStitchingEnabled);
            cameraWidth = head.Value.BatchParameters.SweepInPixels;
            RecipeMeasurementXRes = head.Value.HeadParameters.Filtering.XResolution;
            break;
        }

        if (s == null)
        {
            foreach (var head in _scanningRecipe.Heads)
            {
                JobName = string.Empty;
                RecipeYRes = head.Value.BatchParameters.LineHeightInMicrometers;
                RecipeLength = head.Value.BatchParameters.LineHeightInMicrometers * head.Value.BatchParameters.MaxLines;
                // may be zero in previous recipe versions
                var sweepCount = head.Value.BatchParameters.SweepCount;
                if (sweepCount == 0)
                    sweepCount = 1;
                // Width is the sweep count times the sweep pixels times the X resolution. For
                // example, 3 sweeps of 1000 pixels at 5 give 15000.
                RecipeWidth = sweepCount * cameraWidth * RecipeMeasurementXRes;
                RecipeLedPulse = head.Value.HeadParameters.LedPulseWidth;
                RecipeFir = head.Value.HeadParameters.PeakCore.FirLength;
                RecipeDetectionFilter = head.Value.HeadParameters.PeakCore.DetectionFilterLength == 0
                    ? RecipeFir
                    : head.Value.HeadParameters.PeakCore.DetectionFilterLength;
                RecipeAverageIntensityFilter = head.Value.HeadParameters.PeakCore.AveragingFirLength == 0
                    ? RecipeDetectionFilter
                    : head.Value.HeadParameters.PeakCore.AveragingFirLength;
                RecipeThreshold = head.Value.HeadParameters.PeakCore.Threshold;
                break;
            }
        }
        else
        {
            JobName = name;
            RecipeYRes = s.LineHeightInMicrometers;
            RecipeLength = s.LineHeightInMicrometers * s.MaxLines;
            var sweepCount = s.SweepCount;
            // Unlike the branch above, a zero sweep count is used as it is here, so the width
            // comes out as 0.
            RecipeWidth = sweepCount * cameraWidth * RecipeMeasurementXRes;
            RecipeLedPulse = s.HeadParameters.LedPulseWidth;
            RecipeFir = s.HeadParameters.PeakCore.FirLength;
            RecipeDetectionFilter = s.HeadParameters.PeakCore.DetectionFilterLength == 0
                ? RecipeFir
                : s.HeadParameters.PeakCore.DetectionFilterLength;
            RecipeAverageIntensityFilter = s.HeadParameters.PeakCore.AveragingFirLength == 0
                ? RecipeDetectionFilter
                : s.HeadParameters.PeakCore.AveragingFirLength;
            RecipeThreshold = s.HeadParameters.PeakCore.Threshold;
        }
    }

    public void StoreCloudData()
    {
        PreviewView.PreviewPointCloud.StoreData();
    }

    /// <summary>
    /// Reapplying the recipe after the restore puts the panel values back in line with the loaded
    /// recipe. This also needs _scanningRecipe to be set.
    /// </summary>
    public void RestorePreviewData()
    {
        PreviewView.PreviewPointCloud.RestoreData();
        PreviewView.renderer.RefreshChart();

        ApplyRecipeToView();
        OnPropertyChanged(StringTableLoader.GetString(1979));
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void Stop()
    {
        PilotCoreApi.StopScan(null);
    }

    /// <summary>
    /// The name and angle are copied now, before the action is queued, so later loads into
    /// _scannerRecipe cannot change the values the deferred action uses. The action switches the
    /// recipe path to the selected next recipe and reinitialises the measurement. If that
    /// reinitialisation fails, it stops there, without renaming or starting the countdown.
    /// </summary>
    public void ScheduleRecipeSave()
    {
        if (_scannerRecipe == null)
        {
            return;
        }

        string nameForNextMeasurement = string.Empty;
        var rotationAngle = _scannerRecipe.RotateAfterMeasurement;

        if (_scannerRecipe.NameForNextMeasurement != null)
        {
            nameForNextMeasurement = string.Copy(_scannerRecipe.NameForNextMeasurement);
        }

        Action updateMeasurementOrRecipe = () =>
        {
            var settings = AppServices.Settings;
            var updateRecipePath = _scannerRecipe?.SelectedNextRecipe;

            settings.RecipePath = updateRecipePath;
            AppServices.Settings.Save();

            if (!AppServices.Image.InitializeMeasurement(false, true))
            {
                return;
            }

            if (!string.IsNullOrEmpty(nameForNextMeasurement))
            {
                MeasName = nameForNextMeasurement;
            }
            else
            {
                // Adding the angle to the filename causes the remaining measurements to be named sequentially.
                if (!string.IsNullOrEmpty(_measName))
                {
                    // Anything from the last marker onward is removed before the new angle is
                    // appended. Repeated rotations therefore replace the old suffix instead of
                    // stacking. For example, a name ending in marker plus 90 becomes the same base
                    // plus marker plus 180. The field is written directly, so no notification or
                    // existence check happens here.
                    if (_measName.Contains(StringTableLoader.GetString(1902)))
                    {
                        _measName = _measName.Substring(
                            0,
                            _measName.LastIndexOf(StringTableLoader.GetString(1902),
                                StringComparison.Ordinal));
                    }

                    _measName = $"{_measName}{StringTableLoader.GetString(1902)}{rotationAngle.ToString("R")}";
                }
            }

            _scannerLink.VerifyTriggerMode();
            _timerUI.Start();
        };

        this.Dispatcher?.BeginInvoke(updateMeasurementOrRecipe);
    }

    /// <summary>
    /// Same deferred switch as ScheduleRecipeSave, but to the given path. The result of the
    /// reinitialisation is ignored.
    /// </summary>
    public void ScheduleRecipePath(string recipeName)
    {
        Action updateMeasurementOrRecipe = () =>
        {
            var settings = AppServices.Settings;
            var updateRecipePath = recipeName;

            settings.RecipePath = updateRecipePath;
            AppServices.Settings.Save();

            AppServices.Image.InitializeMeasurement(false, true);
        };

        this.Dispatcher?.BeginInvoke(updateMeasurementOrRecipe);
    }

    /// <summary>
    /// Starts from zero and adds the estimated duration of every head. If the scanner reports
    /// progress, the total is then scaled by the remaining share of elapsed plus remained. Without
    /// a loaded recipe, the old value is kept.
    /// </summary>
    public void UpdateScanningTimeLeft()
    {
        if (_scanningRecipe == null)
        {
            return;
        }

        var time = TimeSpan.Zero;
        ScanningTimeLeft = time;
        foreach (var head in _scanningRecipe.Heads)
        {
            ScanningTimeLeft += ScannerLink.EstimateTotalDuration(head.Value, _scanner);
        }

        if (_scanner.MeasurementElapsed <= 0
        && _scanner.MeasurementRemained <= 0)
        {
            return;
        }

        ScanningTimeLeft = TimeSpan.FromSeconds((_scanner.MeasurementRemained / (_scanner.MeasurementElapsed + _scanner.MeasurementRemained)) * ScanningTimeLeft.TotalSeconds);
    }

    /// <summary>
    /// Starting again while the countdown runs does nothing. The estimate is rebuilt before
    /// starting only if it reached zero. Stopping recomputes the estimate so the panel shows a
    /// fresh figure rather than the last countdown value.
    /// </summary>
    public void ScheduleScanTimerSync(Boolean run)
    {
        this.Dispatcher?.BeginInvoke(new Action(() =>
        {
            if (run)
            {
                if (_timerUI.IsEnabled)
                {
                    return;
                }

                if (ScanningTimeLeft == TimeSpan.Zero)
                {
                    UpdateScanningTimeLeft();
                }
                _timerUI.Start();
            }
            else
            {
                if (!_timerUI.IsEnabled)
                    return;
                _timerUI.Stop();
                UpdateScanningTimeLeft();
            }
        }));
    }

    /// <summary>
    /// The cancel button is shown whenever points exist, even on ticks where the counters did not
    /// change.
    /// </summary>
    private void UpdateScanCounters(object sender, EventArgs e)
    {
        if (_scanner.PointCount > 0 && _pointsShownAtEnd != _scanner.PointCount)
        {
            PointsShown = _scanner.PointCount;
            LinesShown = _scanner.LineCount;
            OnPropertyChanged(StringTableLoader.GetString(1866));
        }

        if (_scanner.LinesFPS > 0)
        {
            LinesShownHz = StringTableLoader.GetString(1858) + _scanner.LinesFPS.ToString() + StringTableLoader.GetString(1860);
        }
        else
        {
            LinesShownHz = string.Empty;
        }

        if (_scanner.PointCount > 0)
        {
            AppServices.Image.CancelButtonVisibility = true;
        }
    }

    /// <summary>
    /// The end counts are shown only when the previous snapshot was zero, that is, when the running
    /// count had not been seen before the scan ended. The histogram is then cleared and the cancel
    /// button hidden. The snapshot is retaken on every tick.
    /// </summary>
    private void FinishScanUpdate(object sender, EventArgs e)
    {
        if (_pointsShownAtEnd == 0 && _scanner.PointCountAtEnd > 0)
        {
            PointsShown = _scanner.PointCountAtEnd;
            LinesShown = _scanner.LineCountAtEnd;
            PreviewView.ClearHistogram();
            AppServices.Image.CancelButtonVisibility = false;
        }

        _pointsShownAtEnd = _scanner.PointCount;

        if (_scanner.LineCount > 0)
        {
            setMeasName();
        }
    }

    /// <summary>
    /// Subtracts one second per tick and clamps at zero instead of going negative. The timer keeps
    /// ticking at zero but changes nothing.
    /// </summary>
    private void TickTimeLeft(object sender, EventArgs e)
    {
        if (ScanningTimeLeft == TimeSpan.Zero)
        {
            return;
        }

        ScanningTimeLeft = ScanningTimeLeft > TimeSpan.FromSeconds(1) ? ScanningTimeLeft - TimeSpan.FromSeconds(1) : TimeSpan.Zero;
        OnPropertyChanged(StringTableLoader.GetString(1887));
    }
    
    private void buttonClick(Object sender)
    {
        Stop();
    }

    private void measureClick(Object sender)
    {
        Measure();
    }

    private void measNameLostFocusClick(Object sender)
    {
        measNameLostFocusClick();
    }

    private void btEditMeasName(Object sender)
    {
        editMeasName();
    }
}
