/*
 * Backs a footer that shows camera and motor status, runs scan and cancel controls, and opens
 * recipe selection, settings and calibration dialogs. A one-second System.Timers.Timer polls the
 * scanner, the pilot core and the scanner link, then pushes the results through property setters
 * that raise PropertyChanged. Commands are lazily built RelayCommands that forward to private
 * handlers. Dialogs are shown through ApplicationView.ShowIndependently, and their follow-up work
 * runs in each view model's Completed callback. InitializeMeasurement is the shared hardware start
 * path used after recipe selection, from the Start prompt and before the no-Z calibration.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using OblaRa.FsApiNet.Model;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.Properties;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using JalteVia.Model;
using JalteVia.View;
using JalteVia.ViewModel;
using NLog;
using PilotSDK.Model;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;
using RelayCommand = OblaRa.XYScanner.ViewModel.RelayCommand;
using Timer = System.Timers.Timer;

#region Class ScanFooterViewModel

/// <summary>
/// Its state is read and written both on the UI thread and on the timer's thread-pool thread, so
/// setters called from the timer raise PropertyChanged off the UI thread.
/// </summary>
class ScanFooterViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Resolved from AppServices on every access rather than cached.
    /// </summary>
    private Logger Logger => AppServices.Logger;

    /// <summary>
    /// Assigned by SetFooterView, which uses it to subscribe to the view's loaded event.
    /// </summary>
    private FooterView _footer;
    /// <summary>
    /// Taken from ScannerLink.GetInstance and used for the connection, Z version, rotation, feed
    /// rate and position checks.
    /// </summary>
    private readonly ScannerLink m_ScannerLink;
    private bool _isCameraOk;
    private bool _isMotorOk;
    private bool _isMeasuring;
    private readonly Scanner _mScanner;
    /// <summary>
    /// Scanner line count seen on the previous timer tick, used to tell whether lines are still
    /// arriving.
    /// </summary>
    private int _scanLineCount;
    private readonly ApplicationEngine _applicationEngine;
    private bool _isScanAllowed;
    private bool _isPreviewPending;
    private string _changeLoadingMargin;
    /// <summary>
    /// Recomputed on every read of MotorVersion.
    /// </summary>
    private bool m_ShowNoZVersionControls;
    /// <summary>
    /// Backing field for ScanningStoppedVisibility, whose setter keeps StopScanVisibility at the
    /// opposite value.
    /// </summary>
    private bool _isStopScanninglVisibility;
    private bool _isStopScanVisibility;
    private bool _isScanLocked;

    #region Construction

    internal ScanFooterViewModel(Scanner scanner, ApplicationEngine applicationEngine)
    {
        _applicationEngine = applicationEngine;
        _mScanner = scanner;
        m_ScannerLink = ScannerLink.GetInstance();
        _isCameraOk = true;
        // Going through the setter also sets StopScanVisibility to false and raises the related
        // notifications.
        ScanningStoppedVisibility = true;
        StopScanVisibility = false;
        // Interval is 1000 ms, so status properties lag the hardware by up to a second.
        var tmg = new Timer(1000);
        _isPreviewPending = true;
        tmg.Elapsed += (sender, args) =>
        {
            // The camera counts as ready only if the scanner reports its camera initialized and
            // the pilot core status call returns Ok.
            var cameraOk =
                _mScanner.IsCameraInitialized && PilotCoreApi.PilotCoreGetStatus(string.Empty) == PilotCoreApiReturnCode.Ok;
            IsCameraOk = cameraOk;
            IsScanAllowed = cameraOk;
            // Measuring is inferred from progress: if the count was 120 on the last tick and is
            // 180 now, IsMeasuring becomes true, and on the next tick, still at 180, it turns
            // false.
            IsMeasuring = _scanLineCount != _mScanner.LineCount;
            _scanLineCount = _mScanner.LineCount;

            var connected = m_ScannerLink.IsConnected();
            IsMotorOk = connected;
            // The setter only stores the value and notifies; the IsScanAllowed getter recomputes
            // its result from the camera and motor flags.
            IsScanAllowed = !connected;
        };
        tmg.Start();
        // Constructing the view model opens the recipe selection dialog right away.
        ChangeRecipeInternal();
    }

    public void SetFooterView(FooterView footer)
    {
        _footer = footer;
        // Each call adds another subscription, so calling it twice raises the notification twice
        // per load.
        _footer.OnViewLoadedEvent += OnFooterViewLoaded;
    }

    public void OnFooterViewLoaded()
    {
        // Raises a change for a property name read from the string table, so bindings re-read it
        // once the view exists.
        RaisePropertyChanged(StringTableLoader.GetString(5229));
    }
    #endregion Construction

    #region PropertyChanged

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion PropertyChanged

    #region Note Properties

    private string _note;
    public string NoteText
    {
        get { return _note; }
        set
        {
            // Notifies only on a real change.
            if (value != _note)
            {
                _note = value;
                RaisePropertyChanged(nameof(NoteText));
            }
        }
    }

    #endregion Note Properties

    /// <summary>
    /// Set by the measurement view while the core saves a measurement.
    /// </summary>
    public bool IsTimeSaving { get; set; }

    #region MachineInitialization status Properties

    public bool IsCameraOk
    {
        get { return _isCameraOk; }
        set
        {
            if (value != _isCameraOk)
            {
                // The field is updated before the dispatcher call so the lambda reads the new
                // value.
                _isCameraOk = value;

                var recipesPanel = AppServices.Measure.RecipesPanel;
                // This setter runs on the timer thread, so the recipes panel is touched through
                // its Dispatcher, synchronously. An ActualHeight above 0.1 is the check that the
                // panel has been laid out.
                recipesPanel.Dispatcher.Invoke(() =>
                {
                    if (_isCameraOk && recipesPanel.ActualHeight > 0.1)
                        AppServices.EnableTabWhenIdle();
                    if (!_isCameraOk && recipesPanel.ActualHeight > 0.1)
                        AppServices.DisableTabWhileSelected();
                });

                RaisePropertyChanged(StringTableLoader.GetString(5123));
            }
        }
    }

    public bool IsMotorOk
    {
        get { return _isMotorOk; }
        set
        {
            // Set from the timer with the link's connection state; notifies only on change.
            if (value != _isMotorOk)
            {
                _isMotorOk = value;
                RaisePropertyChanged(StringTableLoader.GetString(5144));
            }
        }
    }
    #endregion MachineInitialization status Properties

    #region Load/Change recipe Command

    private ICommand _changeRecipeCommand;

    /// <summary>
    /// Every command is created on first access and reused; most can-execute predicates return
    /// true.
    /// </summary>
    public ICommand ChangeRecipeCommand => _changeRecipeCommand ??
                                           (_changeRecipeCommand = new RelayCommand(ChangeRecipe, o => true));


    #endregion Load/Change recipe Command

    #region Calibration command

    private ICommand _noZMotorCalibrateCommand;

    public ICommand NoZMotorCalibrateCommand =>
        _noZMotorCalibrateCommand ?? (_noZMotorCalibrateCommand =
            new RelayCommand(NoZMotorCalibrate, o => true));

    private ICommand _intensityCalibrateCommand;

    public ICommand IntensityCalibrateCommand =>
        _intensityCalibrateCommand ?? (_intensityCalibrateCommand =
            new RelayCommand(o => IntensityCalibration(), o => true));

    private ICommand _zCompensationCalibrateCommand;

    public ICommand ZCompensationCalibrateCommand =>
        _zCompensationCalibrateCommand ?? (_zCompensationCalibrateCommand =
            new RelayCommand(o => ZCompensationCalibration(), o => true));

    private ICommand _mirrorPositionCalibrateCommand;

    public ICommand MirrorPositionCalibrateCommand =>
        _mirrorPositionCalibrateCommand ?? (_mirrorPositionCalibrateCommand =
            new RelayCommand(o => MirrorPositionCalibration(), o => true));


    #endregion Calibration command

    #region Start command

    private ICommand _startCommand;

    public ICommand StartCommand =>
        _startCommand ?? (_startCommand =
            new RelayCommand(Start, o => true));

    #endregion Start command

    #region Cancel command

    private ICommand _cancelCommand;

    public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand =
                                         new RelayCommand(Cancel, o => true));


    #endregion Cancel command

    #region Settings command

    ICommand _applicationSettingsCommand;
    #region Command
    public ICommand SettingsCommand => _applicationSettingsCommand ?? (_applicationSettingsCommand =
                                                      new RelayCommand(
                                                          OpenSettings, o => true));



    #endregion Command

    #endregion Settings command

    #region QuickLoad command

    private ICommand _quickLoadCommand;

    /// <summary>
    /// Moves to the eject/load position through the calibration view model.
    /// </summary>
    public ICommand QuickLoadCommand => _quickLoadCommand ?? (_quickLoadCommand =
                                            new RelayCommand(o => AppServices.Calibration.EjectLoadPosition(), null));


    #endregion QuickLoad command

    #region Scan lock

    public bool IsScanLocked
    {
        get { return _isScanLocked; }
        set
        {
            // Unlike most setters here, this stores and notifies even when the value is unchanged,
            // raising two names.
            _isScanLocked = value;
            RaisePropertyChanged(StringTableLoader.GetString(5142));
            RaisePropertyChanged(StringTableLoader.GetString(5152));
        }
    }

    #endregion Scan lock

    #region Colour recipe

    private bool _isColorRecipe;

    /// <summary>
    /// Set when the loaded recipe could not be started on the motor controller; the footer shows
    /// its recipe button in the error colour while it is set.
    /// </summary>
    public bool IsColorRecipe => _isColorRecipe;

    public void SetColorRecipe(bool isColorRecipe)
    {
        // Notifies on every call, changed or not.
        _isColorRecipe = isColorRecipe;
        RaisePropertyChanged(nameof(IsColorRecipe));
    }

    #endregion Colour recipe

    #region Motor version

    public bool MotorVersion
    {
        get
        {
            // Reset first so that an empty version text leaves it false.
            m_ShowNoZVersionControls = false;
            string version = m_ScannerLink.GetZVersionText();
            if (string.IsNullOrEmpty(version))
            {
                return false;
            }

            // Parses the last three characters as a number. For example, text ending in "018"
            // gives 18, which shows the no-Z controls, while "017" does not. Text shorter than
            // three characters is parsed whole, and non-digit characters make Int32.Parse throw.
            int v = Int32.Parse(version.Substring(Math.Max(0, version.Length - 3)));
            if (v >= 18)
                m_ShowNoZVersionControls = true;
            return m_ShowNoZVersionControls;
        }
    }

    #endregion Motor version

    #region Cancel

    private void CancelCurrentBatch()
    {
        // A cancel already in progress (flag false) makes later calls do nothing.
        if (!ScanningStoppedVisibility)
            return;
        // Clearing the flag also shows the stop indicator through the setter, before the work is
        // queued.
        ScanningStoppedVisibility = false;
        try
        {
            // The catch below sees only failures to queue the task; exceptions inside StopBatch
            // stay on the returned task.
            Task.Run(new Action(StopBatch));
        }
        catch (Exception e)
        {
            Logger.Error(e.Message);
        }
    }

    #endregion Cancel

    #region Property LoadUnload 

    public bool QuickLoadVisibility
    {
        // Read straight from the saved settings on each get.
        get { return Settings.Default.LoadingPosition; }
        // The assigned value is ignored; setting the property only prompts bindings to re-read the
        // setting.
        set { RaisePropertyChanged(StringTableLoader.GetString(5173)); }
    }

    public bool CanUserManage
    {
        get
        {
            // Requires the Power access level from the user management model.
            return _applicationEngine.UserManagementModel.CanUserAccessFeature(
                UserManagementViewModel.AccessLevel.Power);
        }
    }

    public string ChangeLoadingMargin
    {
        get
        {
            // Derived from the saved load position on every read: position 2 gives the move-out
            // text, and any other value gives the load/clean text. A value passed to the setter is
            // replaced on the next read.
            _changeLoadingMargin = "Click to load / clean";
            int loadPos = Settings.Default.SavedLoadPosition;
            switch (loadPos)
            {
                case 2:
                    _changeLoadingMargin = "Click to move out";
                    break;
            }

            return _changeLoadingMargin;
        }
        set
        {
            if (_changeLoadingMargin != value)
            {
                _changeLoadingMargin = value;
                RaisePropertyChanged(nameof(ChangeLoadingMargin));
            }
        }
    }

    public int LoadedPosition
    {
        get
        {
            // Maps the saved load position to an angle on every read: 2 gives -45, 3 gives 90, and
            // anything else gives 0. The result is written into LoadedPositionValue.
            LoadedPositionValue = 0;
            int loadPos = Settings.Default.SavedLoadPosition;
            switch (loadPos)
            {
                case 2:
                    LoadedPositionValue = -45;
                    break;
                case 3:
                    LoadedPositionValue = 90;
                    break;
            }

            return LoadedPositionValue;
        }
        set
        {
            // Compares against the value stored by the last read or write, not against the
            // settings.
            if (LoadedPositionValue != value)
            {
                LoadedPositionValue = value;
                RaisePropertyChanged(nameof(LoadedPosition));
            }
        }
    }

    public int LoadedPositionValue { get; set; }

    #endregion Property Load/Unload

    #region NoZMotorCalibration

    public bool NoZMotorCalibrateEnabled
    {
        get
        {
            // Disabled while lines are arriving. With a scan view model present it also needs a
            // recipe width of at least 1, so a width of 0.5 disables it.
            if (IsMeasuring) return false;
            if (AppServices.Scan != null) return !(AppServices.Scan.RecipeWidth < 1);
            return true;
        }
    }

    public bool NoZMotorCalibrateVisible
    {
        get
        {
            // Shown to Power users only when rotation is off; ZMotorCalibrateVisible is its
            // counterpart for when rotation is on.
            return _applicationEngine.UserManagementModel.CanUserAccessFeature(
                       UserManagementViewModel.AccessLevel.Power)
                   && !m_ScannerLink.IsRotationEnabled();
        }
    }

    /// <summary>
    /// The calibrations that move the Z motor, for machines that have one.
    /// </summary>
    public bool ZMotorCalibrateVisible
    {
        get
        {
            return _applicationEngine.UserManagementModel.CanUserAccessFeature(
                       UserManagementViewModel.AccessLevel.Power)
                   && m_ScannerLink.IsRotationEnabled();
        }
    }

    #endregion NoZMotorCalibration

    #region Status Properties

    #region Property

    public bool IsMeasuring
    {
        get { return _isMeasuring; }
        set
        {
            if (value != _isMeasuring)
            {
                // Raises a second name from the string table alongside its own, so a dependent
                // binding re-reads too.
                _isMeasuring = value;
                RaisePropertyChanged(nameof(IsMeasuring));
                RaisePropertyChanged(StringTableLoader.GetString(6022));
            }
        }
    }

    public bool StopScanVisibility
    {
        get { return _isStopScanVisibility; }
        set
        {
            _isStopScanVisibility = value;
            // Also raises CancelButtonVisibility so that its computed getter is evaluated again.
            RaisePropertyChanged(nameof(StopScanVisibility));
            RaisePropertyChanged(nameof(CancelButtonVisibility));
        }
    }

    public bool ScanningStoppedVisibility
    {
        get { return _isStopScanninglVisibility; }
        set
        {
            var val = value;
            // Keeps the two flags opposite: when scanning is shown as stopped, the stop-scan
            // control is hidden, and the other way round.
            if (val)
            {
                StopScanVisibility = false;
            }
            else
            {
                StopScanVisibility = true;
            }

            _isStopScanninglVisibility = value;
            RaisePropertyChanged(nameof(ScanningStoppedVisibility));
            RaisePropertyChanged(nameof(CancelButtonVisibility));
        }
    }

    private bool _cancelButtonVisibility;

    public bool CancelButtonVisibility
    {
        get
        {
            // Saving counts only strictly between 0.1 and 99.9 percent, so 50 is saving while 0
            // and 100 are not.
            var saving = _mScanner.MeasurementSavingPercentage > 0.1
                         && _mScanner.MeasurementSavingPercentage < 99.9;
            var atExpectedPosition = m_ScannerLink.IsAtExpectedPosition();
            // Each read re-enables the measurement name box; it is disabled again below only while
            // saving with lines active.
            AppServices.Scan.EnableMeasNameTextBox = true;
            // Outside these two cases the last stored value is returned unchanged, including
            // values written through the setter.
            if (!IsMeasuring && !atExpectedPosition)
            {
                _cancelButtonVisibility = false;
            }

            if (saving)
            {
                // While saving, the button shows if lines are arriving or a line rate text is
                // displayed; otherwise it is hidden.
                if (IsMeasuring || !String.IsNullOrEmpty(AppServices.Scan.LinesShownHz))
                {
                    _cancelButtonVisibility = true;
                    AppServices.Scan.EnableMeasNameTextBox = false;
                }
                else
                {
                    _cancelButtonVisibility = false;
                }
            }
            return _cancelButtonVisibility;
        }
        set
        {
            _cancelButtonVisibility = value;
            RaisePropertyChanged(nameof(CancelButtonVisibility));
        }
    }

    /// <summary>
    /// Combines this class's flags with the measurement view model's idle state; it raises no
    /// notification of its own.
    /// </summary>
    public bool EnableFooterButton => !IsMeasuring && !IsScanLocked && AppServices.Measurement.NotMeasuring;

    public bool IsScanAllowed
    {
        get
        {
            // Computed from the two backing flags on every read: false only when both camera and
            // motor are ok, and true in every other case.
            if (_isCameraOk)
            {
                if (!_isMotorOk)
                {
                    _isScanAllowed = true;
                }
                else
                {
                    _isScanAllowed = false;
                }
            }
            else
            {
                _isScanAllowed = true;
            }

            return _isScanAllowed;
        }
        set
        {
            // Stored, but the getter recomputes the result, so the stored value matters only until
            // the next read.
            _isScanAllowed = value;
            RaisePropertyChanged(nameof(IsScanAllowed));
        }
    }

    public bool IsPreviewPending
    {
        get { return _isPreviewPending; }
        set
        {
            // Notifies only on change.
            if (value != _isPreviewPending)
            {
                _isPreviewPending = value;
                RaisePropertyChanged(nameof(IsPreviewPending));
            }
        }
    }

    #endregion Property

    #endregion Status Properties

    #region Start measurement

    public bool StartMeasurement(bool checkUpdateService)
    {
        // With the flag set, this only probes the local update service with a blocking GET and
        // returns without touching the hardware. A failed connection shows a warning, and a
        // non-success status returns quietly.
        if (checkUpdateService)
        {
            var client = new HttpClient();
            string url = "http://localhost:10100/UpdateService";
            Logger.Info("Checking for updates");
            try
            {
                var response = client.GetAsync(url).Result;
                if (!response.IsSuccessStatusCode)
                {
                    return true;
                }
                Logger.Info("Update service online");

            }
            catch (Exception e)
            {
                MessageService.Show("Update service not found! Please start the update service manually, if it's not running!",
                    StringTableLoader.GetString(5815),
                    new FSMessageBoxOptions { Severity = FSMessageSeverity.Warning });
                Logger.Error("Error while connecting to update service " + e.Message);
            }
            return true;
        }
        // Hardware readiness is taken from the timer-updated flags, which can be up to a second
        // old.
        if (!IsMotorOk || !IsCameraOk)
        {
            // Preview is marked not pending while the prompt and any initialization run, and is
            // set back afterwards.
            IsPreviewPending = false;
            if (MessageService.Show("Motor Controller is not initialized or camera is not ready! Do you want to initialize the Hardware? ",
                    StringTableLoader.GetString(5744),
                    new FSMessageBoxOptions { Style = FSMessageBoxStyle.OkCancel, Severity = FSMessageSeverity.Information }) == FSMessageBoxResult.Ok)
            {
                // Nothing is initialized if the calibration view model's X increment command
                // cannot run.
                if (!AppServices.Calibration.XIncCommand.CanExecute(null))
                    return true;

                InitializeMeasurement(false, true);
                var client = new HttpClient();
                string url = "http://localhost:10100/UpdateService";
                // Blocks the calling thread for five seconds so the one-second timer can refresh
                // IsMotorOk and IsCameraOk before they are checked again.
                Thread.Sleep(5000);
                if (!IsMotorOk)
                {
                    Logger.Info("Checking for updates");
                    try
                    {
                        var response = client.GetAsync(url).Result;
                        if (response.IsSuccessStatusCode)
                        {
                            Logger.Info("Update service online");
                        }

                        // Reached only when the probe did not throw; it reopens recipe selection,
                        // which runs its own initialization when a recipe is picked.
                        ChangeRecipeInternal();
                    }
                    catch (Exception e)
                    {
                        MessageService.Show("Update service not found! Please start the update service manually, if it's not running!",
                            StringTableLoader.GetString(5815),
                            new FSMessageBoxOptions { Severity = FSMessageSeverity.Warning });
                        Logger.Error("Error while connecting to update service " + e.Message);
                    }
                }
                // A second attempt follows if either device still reports not ready.
                if (!IsMotorOk || !IsCameraOk)
                {
                    InitializeMeasurement(false, true);
                }
            }
            IsPreviewPending = true;
            return true;
        }

        // Every path in this method returns true, so callers cannot tell from the result whether
        // hardware started.
        return true;
    }

    public bool InitializeMeasurement(bool calibrationMode = false, bool selectRecipeFile = true)
    {
        // The live camera preview is turned off before the core is restarted.
        if (AppServices.Measure.IsCameraPreviewEnabled)
        {
            AppServices.Measure.IsCameraPreviewEnabled = false;
        }

        m_ScannerLink.VerifyFocusDevice("");

        // The core is closed and the scanner callbacks removed before reinitializing; the
        // callbacks are set again only after a successful init.
        PilotCoreApi.PilotCoreClose(string.Empty);
        Thread.Sleep(100);
        _mScanner.RemoveCallBacks();
        Cursor.Current = Cursors.WaitCursor;
        // The core is initialized with the current recipe path, so RecipePath must be set before
        // calling.
        var returnCode = PilotCoreApi.PilotCoreInit(string.Empty, AppServices.Settings.RecipePath);
        Cursor.Current = Cursors.Default;

        string error = string.Empty;
        // Only a missing license, a setup-file parse error and unlisted codes stop the start; Ok,
        // NotInitialized and FsapiError continue.
        switch (returnCode)
        {
            case PilotCoreApiReturnCode.NoLicense:
                error = StringTableLoader.GetString(5646);
                break;
            case PilotCoreApiReturnCode.SetupFileParsingError:
                error = StringTableLoader.GetString(2527) + Path.GetFileName(AppServices.Settings.RecipePath) +
                        StringTableLoader.GetString(2518);
                break;
            case PilotCoreApiReturnCode.Ok:
                break;
            case PilotCoreApiReturnCode.NotInitialized:
                break;
            case PilotCoreApiReturnCode.FsapiError:
                break;
            default:
                error = string.Format(StringTableLoader.GetString(2532), returnCode);
                break;
        }

        // On error, the message is shown and false is returned with the callbacks still removed.
        if (error != string.Empty)
        {
            MessageService.Show(error, "", new FSMessageBoxOptions { Severity = FSMessageSeverity.Error });
            return false;
        }

        _mScanner.SetCallBacks();
        var fsApi = new FsApi();
        var cameraIdBuilder = new StringBuilder(100);
        // Reads the id of camera index 0 into a buffer of 100 characters.
        PilotCoreApi.PilotCoreGetCameraId(0, cameraIdBuilder, cameraIdBuilder.Capacity);
        string cameraId = cameraIdBuilder.ToString();
        // A new non-empty camera id replaces the saved one. If the previous saved id was longer
        // than one character, calibration files tied to the old camera are deleted first. With no
        // id saved before, nothing is deleted.
        if (cameraId != AppServices.Settings.CameraId && cameraId.Length > 0)
        {
            if (AppServices.Settings.CameraId?.Length > 1)
            {
                if (File.Exists(ZCompensationCalibrationViewModel.CalibrationSavePath))
                {
                    File.Delete(ZCompensationCalibrationViewModel.CalibrationSavePath);
                }

                string calibrationFile = AppServices.Settings.RecipeFolder + StringTableLoader.GetString(2440);
                if (File.Exists(calibrationFile))
                {
                    File.Delete(calibrationFile);
                }
            }

            AppServices.Settings.CameraId = cameraId;
            AppServices.Settings.Save();
        }

        // Both camera parameters are applied on every initialization; the first comes from the MTU
        // setting.
        fsApi.SetParameter(cameraId, StringTableLoader.GetString(2454), AppServices.Settings.MTU);
        fsApi.SetParameter(cameraId, StringTableLoader.GetString(2474), 0);

        // With plain bool operands, & gives the same result as &&: the current recipe file is
        // selected only outside calibration mode when selectRecipeFile is true.
        if (!calibrationMode & selectRecipeFile)
        {
            AppServices.Measure.SelectCurrentRecipeFile();
        }

        // A failed load is retried once, and the second result is not checked.
        if (!AppServices.Scan.LoadRecipe(calibrationMode))
        {
            AppServices.Scan.LoadRecipe(calibrationMode);
        }

        // A feed rate above 10000 marks a non-standard rate, so 12000 gives false and 10000 gives
        // true.
        AppServices.Scan.IsStandardFeedRate = !(m_ScannerLink.FeedRate > 10000);
        AppServices.Measure.SyncNativeResolution();
        AppServices.Scan.RecipeMeasurementXRes = AppServices.Measure.RecipeXRes;

        // Grabbing starts last. A failure reports both the camera status and the init return code,
        // requests a restart and returns false.
        var status = fsApi.StartGrabbing(cameraId);
        if (status != CameraStatusCode.Ok)
        {
            MessageService.Show(string.Format(StringTableLoader.GetString(2492), status, (int)returnCode), "",
                new FSMessageBoxOptions
                {
                    Severity = FSMessageSeverity.Warning,
                    SpecialOption = FSMessageBoxSpecialOption.RestartRequired
                });
            return false;
        }

        // Reached only after a successful start; it refreshes the motor panel, the active device
        // and the preview chart.
        AppServices.Measure.ShowMotorControl();
        AppServices.Measure.UpdateActiveDevice(calibrationMode);
        AppServices.Scan.PreviewView.UpdateChart();
        return true;
    }

    #endregion Start measurement

    #region Private Implementation

    #region Command handlers

    // In MVVM it's not recommended to access the view from the viewmodel, but in this case the requirements can't be properly implemented without
    private void ChangeRecipe(object o = null)
    {
        ChangeRecipeInternal();
    }

    private void NoZMotorCalibrate(object o = null)
    {
        NoZMotorCalibration();
    }

    private void Start(object o)
    {
        // Passes false, so the update-service probe is skipped and only the hardware readiness
        // check runs.
        StartMeasurement(false);
    }

    private void Cancel(object o)
    {
        // Runs through the guard in CancelCurrentBatch, so repeated clicks during a cancel are
        // ignored.
        CancelCurrentBatch();
    }

    private void OpenSettings(object o)
    {
        ApplicationSettings();
    }

    private void StopBatch()
    {
        // Runs on a thread-pool thread. It hides the cancel button, flags the scanner to wait for
        // the batch to be cancelled, then has the link check its state.
        CancelButtonVisibility = false;
        _mScanner.WaitForBatchCancelled = true;
        m_ScannerLink.ValidateLinkState();
    }

    #endregion Command handlers

    #region Measurement Recipe Functions

    private void ChangeRecipeInternal()
    {
        try
        {
            // Changes made on the measurement settings panel are dropped before the save prompt; a
            // NullReferenceException from that lookup is swallowed.
            if (AppServices.Measure.SelectedListViewItem != null &&
                AppServices.Measure.SelectedListViewItem.Name.Equals("measurementSettingsPanel"))
            {
                AppServices.Measure.HasChanges = false;
            }
        }
        catch (NullReferenceException)
        {
        }

        if (AppServices.Measure.HasChanges)
        {
            // OK saves through the measure view model's save command. Cancel drops the changes and
            // points the current list item back at the recipe path.
            if (MessageService.Show("Do you want to save parameter settings for new recipe?",
                "", new FSMessageBoxOptions { Style = FSMessageBoxStyle.OkCancel, Severity = FSMessageSeverity.Information }) == FSMessageBoxResult.Ok)
            {
                AppServices.Measure.SaveCommand.Execute(null);
            }
            else
            {
                AppServices.Measure.HasChanges = false;
                AppServices.Measure.CurrentListItemName = AppServices.Measure.recipePath;
            }
        }

        var recipeSelectViewModel = new RecipeSelectViewModel(AppServices.Settings.RecipeFolder);
        var recipeSelectView = new RecipeSelectView { DataContext = recipeSelectViewModel };
        recipeSelectViewModel.Completed += () =>
        {
            var appWindow = _applicationEngine.ApplicationView;
            // The dialog is closed before any hardware work starts.
            appWindow.Close(recipeSelectView);

            AppServices.Measure.SelectedJob = "";
            // An empty selection, such as a cancelled dialog, ends here with the saved recipe path
            // unchanged.
            if (string.IsNullOrEmpty(recipeSelectViewModel.SelectedRecipePath))
                return;

            // Saved before initializing because InitializeMeasurement passes this path to the
            // pilot core.
            AppServices.Settings.RecipePath = recipeSelectViewModel.SelectedRecipePath;
            AppServices.Settings.Save();

            AppServices.Scan.ShowRecipeInfo = true;

            try
            {
                // IsInitializing is reset even if InitializeMeasurement throws. Only SEHException is
                // caught.
                AppServices.Measure.IsInitializing = true;
                try
                {
                    InitializeMeasurement(false, true);
                }
                finally
                {
                    AppServices.Measure.IsInitializing = false;
                }
                // The map document is reopened only when the dialog asked to clear it and the map
                // is currently active.
                if (recipeSelectViewModel.ClearOblaRaMap && AppServices.State.IsOblaRaMap)
                {
                    AppServices.State.MapView.OpenMountainsDocument();
                }
            }
            catch (SEHException e)
            {
                MessageService.Show(
                    "Could not initalize hardware, check if motor controller is ready before hardware connection!", "",
                    new FSMessageBoxOptions { Severity = FSMessageSeverity.Error });
                Logger.Error(e.Message);
            }
        };

        _applicationEngine.ApplicationView.ShowIndependently(recipeSelectView, true, true, false, null);
    }

    #endregion Measurement Recipe Functions

    #region Settings Commands
    private void ApplicationSettings()
    {
        var settings = new UnitsSettingsViewModel(_applicationEngine);
        var settingsView = new SettingsView { DataContext = settings };

        settings.Completed += () =>
        {
            var appWindow = _applicationEngine.ApplicationView;

            // The dialog is closed first; the scanner is then released and the dependent view
            // models are notified, before the preview is restored.
            appWindow.Close(settingsView);
            AppServices.Measure.ReleaseScanner();
            AppServices.Scan.NotifyAllProperties();
            AppServices.Recipe.ResetScale();
            AppServices.Measure.NotifyAllPropertiesChanged();
            // With no recipe loaded there is no preview to draw again.
            if (AppServices.Scan.HasRecipe)
            {
                AppServices.Scan.RestorePreviewData();
            }
        };
        _applicationEngine.ApplicationView.ShowIndependently(settingsView, true, true, false, null);
    }


    #endregion Settings Commands

    #region NoZMotorCalibration

    private void NoZMotorCalibration()
    {
        // The wait cursor covers the setup of the mirror step and is reset before the dialog
        // opens.
        Cursor.Current = Cursors.WaitCursor;
        if (AppServices.Measure.IsCameraPreviewEnabled)
        {
            AppServices.Measure.IsCameraPreviewEnabled = false;
        }

        // Calibration is refused while lines are still arriving.
        if (_isMeasuring)
        {
            MessageService.Show(StringTableLoader.GetString(2248), "",
                new FSMessageBoxOptions { Severity = FSMessageSeverity.Warning });
            return;
        }

        // The recipe path is set for calibration before the core starts. Calibration mode skips
        // recipe file selection, and the core is closed again once setup has run.
        HeadCalibrationViewModel.SetRecipePath();
        InitializeMeasurement(true, true);
        PilotCoreApi.PilotCoreClose(string.Empty);

        var mirrorViewModel = new FlatnessCalibrationViewModel(_mScanner, _applicationEngine);
        // The height view is bound to the stage with validation limits centred on 0 and no
        // palette; the motor panel is bound to the calibration view model.
        var mirrorView = new MirrorPositionNoZView
        {
            DataContext = mirrorViewModel,
            HeightAdjustmentView =
            {
                DataContext = AppServices.Stage,
                UseValidationLimits = true,
                UsePalette = false,
                LimitCenter = 0
            },
            MotorControlView = { DataContext = AppServices.Calibration }
        };
        mirrorViewModel.AttachMirrorView(mirrorView);
        AppServices.Stage.SetHeightView(mirrorView.HeightAdjustmentView);
        mirrorViewModel.ApplyScanZLimits();
        mirrorViewModel.UpdateHeightAdjustment();
        // WidthInterval is truncated to int, so 12.7 starts the stage scan with 12.
        AppServices.Stage.StartScan(0, (int)AppServices.Measure.WidthInterval);

        mirrorViewModel.Completed += () =>
        {
            AppServices.Stage.DetachHeightAdjustmentView();
            _applicationEngine.ApplicationView.Close(mirrorView);
        };
        Cursor.Current = Cursors.Default;

        // The mirror step's result decides whether the head calibration step follows; the motor
        // panel is restored either way.
        bool mirrorConfirmed = _applicationEngine.ApplicationView.ShowIndependently(mirrorView, true, true, false, null);
        AppServices.Measure.ShowMotorControl();
        if (!mirrorConfirmed)
            return;

        // Second step of the no-Z wizard, shown only after the mirror step was confirmed.
        var calibrationViewModel = new HeadCalibrationViewModel(_mScanner, _applicationEngine);
        var calibrationView = new CalibrationNoZView { DataContext = calibrationViewModel };

        calibrationViewModel.Completed += () =>
        {
            var appWindow = _applicationEngine.ApplicationView;
            appWindow.Close(calibrationView);
        };

        _applicationEngine.ApplicationView.ShowIndependently(calibrationView, true, true, false, null);
    }

    #endregion NoZMotorCalibration

    #region ZMotorCalibration

    private void IntensityCalibration()
    {
        var calibrationViewModel = new IntensityCalibrationViewModel();
        var calibrationView = new IntensityCalibrationView { DataContext = calibrationViewModel };
        // The view is attached before Completed is hooked and the dialog is shown.
        calibrationViewModel.AttachView(calibrationView);
        calibrationViewModel.Completed += () => _applicationEngine.ApplicationView.Close(calibrationView);
        _applicationEngine.ApplicationView.ShowIndependently(calibrationView, true, true, false, null);
    }

    private void ZCompensationCalibration()
    {
        var calibrationViewModel = new ZCompensationCalibrationViewModel();
        var calibrationView = new ZCompensationCalibrationView { DataContext = calibrationViewModel };
        // Same dialog pattern as IntensityCalibration: attach the view, close it on Completed,
        // then show it.
        calibrationViewModel.Attach(calibrationView);
        calibrationViewModel.Completed += () => _applicationEngine.ApplicationView.Close(calibrationView);
        _applicationEngine.ApplicationView.ShowIndependently(calibrationView, true, true, false, null);
    }

    private void MirrorPositionCalibration()
    {
        // Uses the default mirror mode; unlike the no-Z wizard, the hardware is not reinitialized
        // first.
        var mirrorViewModel = new MirrorPositionViewModel(_mScanner, MirrorMode.Default);
        var mirrorView = new MirrorPositionView
        {
            DataContext = mirrorViewModel,
            HeightAdjustmentView = { DataContext = AppServices.Stage },
            MotorControlView = { DataContext = AppServices.Calibration }
        };
        mirrorViewModel.Initialize(mirrorView);
        // The view model reads the sensor's lines through the stage, shown in the view's height view.
        AppServices.Stage.SetHeightView(mirrorView.HeightAdjustmentView);
        // The Z range is updated before the stage scan starts over the truncated width interval.
        mirrorViewModel.UpdateZRange();
        AppServices.Stage.StartScan(0, (int)AppServices.Measure.WidthInterval);

        mirrorViewModel.Completed += () =>
        {
            // The stage's height view is detached before the dialog closes, matching the
            // SetHeightView call above.
            AppServices.Stage.DetachHeightAdjustmentView();
            _applicationEngine.ApplicationView.Close(mirrorView);
        };
        _applicationEngine.ApplicationView.ShowIndependently(mirrorView, true, true, false, null);
        // The shared motor panel goes back to the Recipes tab, as after the no-Z wizard's mirror step.
        AppServices.Measure.ShowMotorControl();
    }

    #endregion ZMotorCalibration

    #endregion Private Implementation

    #region Notify PropertyChanged

    protected virtual void RaisePropertyChanged(
        [System.Runtime.CompilerServices.CallerMemberName] string nameOfProperty = null)
    {
        // Callers pass explicit names, some read from the string table; CallerMemberName fills in
        // the caller's name only when none is given. With no subscribers nothing is raised, and
        // handlers run on the raising thread.
        PropertyChanged?.Invoke(this,
            new PropertyChangedEventArgs(nameOfProperty));
    }


    #endregion Notify PropertyChanged
}

#endregion Class ScanFooterViewModel
