/*
 * Drives a mirror flatness calibration step: on construction it moves the scanner stage to a
 * per-sensor base position plus a saved offset, then lets the user adjust the mirror through an
 * attached view. When the user moves on, the current stage position minus the same base is saved
 * back as the offset, so the next run starts where this one ended. AttachMirrorView must be called
 * before Next or UpdateHeightAdjustment, since both reach through MirrorPosition. Both Next and
 * Cancel raise Completed, but only Next sets the dialog result.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using JalteVia.Model;
using JalteVia.View;
using System.Windows.Forms;
using NLog;
using System.Drawing;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;

class FlatnessCalibrationViewModel : ViewModelBase, INotifyPropertyChanged
{
    public event CompletedHandler Completed;

    private MirrorPositionNoZView mirrorPositionNoZView;
    public MirrorPositionNoZView MirrorPosition { get => mirrorPositionNoZView; set => mirrorPositionNoZView = value; }

    #region Build-in Members
    private Logger Logger => AppServices.Logger;

    private readonly ScannerLink _scannerLink;
    private readonly Scanner _scanner;

    private ICommand nextCommand;
    private ICommand cancelCommand;
    private ICommand resetCommand;

    private bool autoFitY;

    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    /// <summary>
    /// Construction moves the stage synchronously through Initialize, so it blocks the calling
    /// thread until the move finishes or the polling limit runs out.
    /// </summary>
    public FlatnessCalibrationViewModel(Scanner scanner, ApplicationEngine engine)
    {
        _scanner = scanner;
        _scannerLink = ScannerLink.GetInstance();

        Initialize();
    }

    public void AttachMirrorView(MirrorPositionNoZView view)
    {
        MirrorPosition = view;

        // These settings go to the shared calibration service, so they stay in effect for anything
        // else that reads it after this view is attached.
        AppServices.Calibration.MotorPanel = MirrorPosition.MotorControlView;
        AppServices.Calibration.IsPreviewRequested = false;
        AppServices.Calibration.IsFixedStep = true;
        AppServices.Calibration.StepY = 1000;
        AppServices.Calibration.AutoZTarget = ScanMode.MediumSpeed;

        MirrorPosition.MotorControlView.SetControlVisibility(false);
    }

    public ICommand NextCommand
    {
        get
        {
            // Each command is created once on first read and can always execute.
            return nextCommand ?? (nextCommand = new RelayCommand(x => Next(),x => true));
        }
    }

    public ICommand CancelCommand
    {
        get
        {
            return cancelCommand ?? (cancelCommand = new RelayCommand(x => Cancel(), x => true));
        }
    }

    public ICommand ResetCommand
    {
        get
        {
            return resetCommand ?? (resetCommand = new RelayCommand(x => ClearData(), x => true));
        }
    }

    public string Instruction => MultiLanguage.GetString("AUTOFLAT_MirrorPositionNoZViewAutoFlatTiltInstruction");

    /// <summary>
    /// setup chart
    /// </summary>
    public void ApplyScanZLimits()
    {
        AppServices.Stage.HeightOffset = _scanner.SensorMinZ;
        AppServices.Stage.HeightScale = _scanner.SensorMaxZ;
        AppServices.Stage.LowerBandLimit = _scanner.minZ;
        AppServices.Stage.UpperBandLimit = _scanner.maxZ;
    }

    public void UpdateHeightAdjustment()
    {
        // Needs MirrorPosition to be attached first.
        AppServices.Stage.HeightView.Height = MirrorPosition.HeightAdjustmentPanel.Height;
    }

    public bool AutoFitY
    {
        set
        {
            autoFitY = value;
            // The value is pushed to the height view on every set, even when it is unchanged.
            AppServices.Stage.HeightView.SetAutoFitY(autoFitY);

            OnPropertyChanged(MultiLanguage.GetString("ProgressMessage_ProgressMessageAutoFitY"));
        }
        get
        {
            return autoFitY;
        }
    }

    # region Method

    private void ClearData()
    {
        // Only Cancel in the confirmation box leaves the files and the measurement untouched; any
        // other result continues.
        if (MessageService.Show(MultiLanguage.GetString("AUTOFLAT_MirrorPositionNoZViewAutoFlatRetryInstruction"), MultiLanguage.GetString("AUTOFLAT_MirrorPositionNoZViewAutoFlatRetryTitle"), new FSMessageBoxOptions { Style = FSMessageBoxStyle.OkCancel, Severity = FSMessageSeverity.Question }) == FSMessageBoxResult.Cancel)
            return;

        // clear point cloud data file generated when mirror auto flattening
        if (System.IO.File.Exists(AppConst.MirrorFlatnessPointCloudFile))
            System.IO.File.Delete(AppConst.MirrorFlatnessPointCloudFile);

        if (System.IO.File.Exists(AppConst.MirrorFlatnessSmoothPointCloudFile))
            System.IO.File.Delete(AppConst.MirrorFlatnessSmoothPointCloudFile);

        // Resets the measurement only after both point cloud files are gone.
        AppServices.Image.InitializeMeasurement(false, true);
    }

    private void Next()
    {
        // Because of &&, Y is read only if reading X succeeded. If either read fails, no offset is
        // saved, but the dialog still closes.
        if (_scannerLink.TryReadPositionX(out int oldOffsetX) && _scannerLink.TryReadPositionY(out int oldOffsetY))
        {
            // Example: on sensor 1600, reading 68500 and 21000 stores offsets 1500 and -1000, and
            // Initialize later moves to 67000+1500=68500 and 22000-1000=21000. Sensor types other
            // than 1600 and 401 use the _1200 settings.
            if(Scanner.SensorType == 1600)
            {
                AppServices.Settings.FlatnessAreaOffset_1600X = oldOffsetX - 67000;
                AppServices.Settings.FlatnessAreaOffset_1600Y = oldOffsetY - 22000;
            }
            else if (Scanner.SensorType == 401)
            {
                AppServices.Settings.FlatnessAreaOffset_401X = oldOffsetX - 60000;
                AppServices.Settings.FlatnessAreaOffset_401Y = oldOffsetY - 20000;
            }
            else
            {
                AppServices.Settings.FlatnessAreaOffset_1200X = oldOffsetX - 65000;
                AppServices.Settings.FlatnessAreaOffset_1200Y = oldOffsetY - 20000;
            }
           
            AppServices.Settings.Save();
        }

        ((Window)this.MirrorPosition.Parent).DialogResult = true;
        // Raised after the dialog result is set. The cast above requires the view's Parent to be a
        // Window.
        Completed?.Invoke();
    }

    private void Cancel()
    {
        // Saves no offsets and leaves the dialog result unset.
        Completed?.Invoke();
    }

    /// <summary>
    /// To bring base position xy to center of field area
    /// </summary>
    private void Initialize()
    {
        // The wait cursor covers the whole blocking move and is reset once RunOriginOffset
        // returns.
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

        _scannerLink.VerifyFocusDevice("");

        var availableX = 0;
        var availableY = 0;

        // These base values must match the ones subtracted in Next, or the saved offsets would
        // drift on each run.
        switch (Scanner.SensorType)
        {
            case 1600:
                availableX = 67000 + AppServices.Settings.FlatnessAreaOffset_1600X;
                availableY = 22000 + AppServices.Settings.FlatnessAreaOffset_1600Y;
                break;
            case 401:
                availableX = 60000 + AppServices.Settings.FlatnessAreaOffset_401X;
                availableY = 20000 + AppServices.Settings.FlatnessAreaOffset_401Y;
                break;
            default:
                availableX = 65000 + AppServices.Settings.FlatnessAreaOffset_1200X;
                availableY = 20000 + AppServices.Settings.FlatnessAreaOffset_1200Y;
                break;
        }

        RunOriginOffset(availableX, availableY);

        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
    }

    private void RunOriginOffset(int x, int y)
    {
        // If the move fails, the method logs the error, checks the stage device and returns
        // without waiting or refreshing the position.
        bool result = _scannerLink.MoveToPosition(x, y);

        if (!result)
        {
            _scannerLink.VerifyStageDevice("");
            Logger.Error("RunOriginOffset: Set Origin Offset Failed");
            return;
        }

        // Polls up to 200 times, 50 ms apart, for about 10 s at most. The position is refreshed
        // even if the stage never reports arrival.
        for (int i = 0; i < 200; ++i)
        {
            if (_scannerLink.IsAtExpectedPosition())
                break;

            System.Threading.Thread.Sleep(50);
        }

        AppServices.Calibration.RefreshPosition();
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        // When no name is passed, the caller's member name is used.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
}
