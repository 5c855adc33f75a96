/*
 * Drives a motorised scanner stage from the UI: lazily created commands start X/Y grid steps, Z
 * jogs, auto-Z, start-position actions and moves to one of three load positions. X/Y steps and
 * load moves run on a background task, guarded by IsBusy. Each reads the raw stage position from
 * the shared ScannerLink, moves, then polls WaitUntilSettled. Polling goes through RefreshPosition
 * into the CurrentPosX/CurrentPosY setters, which push display coordinates to AppServices.Measure
 * and raise change notifications through MotorPanel's dispatcher. Z and auto-Z actions run only
 * while a Shift key is held.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using OblaRa.XYScanner.Annotations;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.Properties;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using JalteVia.Model;
using JalteVia.View;
using static JalteVia.ViewModel.UserManagementViewModel;

internal class MotorControlViewModel : ViewModelBase, INotifyPropertyChanged
{
    #region Constructor
    private readonly ScannerLink _scannerLink;
    private readonly Scanner _scannerModel;
    private readonly ApplicationEngine _applicationEngine;
    /// <summary>
    /// Holds the raw stage position captured before moving to a load position, so that a second
    /// request for the same load position returns there; it stays at 0,0 until the first capture.
    /// </summary>
    private readonly SavedPosition _savedPosition = new SavedPosition();

    public MotorControlViewModel(Scanner scannerModel, ApplicationEngine applicationEngine)
    {
        _applicationEngine = applicationEngine;
        _scannerModel = scannerModel;
        // The link comes from ScannerLink.GetInstance rather than from the constructor arguments,
        // so every call below goes through that shared instance.
        _scannerLink = ScannerLink.GetInstance();
        // Storing -1 makes the getter report 0 and enable both X directions until a real reading
        // arrives; MotorPanel is still null here, so no notification is dispatched.
        CurrentPosX = -1;
    }
    #endregion

    #region Properties

    private NLog.Logger Log => AppServices.Logger;
    private ICommand _moveToStartCommand;
    private ICommand _setToStartCommand;
    private ICommand _autoZCommand;
    private ICommand _yDecCommand;
    private ICommand _yIncCommand;
    private ICommand _xDecCommand;
    private ICommand _xIncCommand;
    private ICommand _zIncCommand;
    private ICommand _z2IncCommand;
    private ICommand _z3IncCommand;
    private ICommand _zDecCommand;
    private ICommand _z2DecCommand;
    private ICommand _z3DecCommand;
    private ICommand _forgetLoadPositionCommand;
    private double _currentPosX;
    private double _currentPosY;
    private bool _saveLoadPosition;
    private bool _enableXPlus;
    private bool _enableXMinus;
    private bool _enableYMinus;
    private bool _enableYPlus;

    public MotorControlView MotorPanel { get; set; }

    public bool IsPreviewRequested { get; set; }

    /// <summary>
    /// Public backing store for EjectR; assigning it replaces the command that EjectR returns, and
    /// the same holds for the two caches below.
    /// </summary>
    public ICommand EjectRCommandCache { get; set; }

    public ICommand EjectLCommandCache { get; set; }

    public ICommand EjectCenterCommandCache { get; set; }

    public ICommand MoveToStartCommand
    {
        get
        {
            // Each command is created on first read and cached, so bindings always get the same
            // instance; its CanExecute always returns true.
            return _moveToStartCommand ?? (_moveToStartCommand = new RelayCommand(
                x => MoveStageToStart(), x => true));
        }
    }

    public ICommand SetToStartCommand
    {
        get
        {
            return _setToStartCommand ?? (_setToStartCommand = new RelayCommand(
                x => SetCurrentAsStart(), x => true));
        }
    }

    public ICommand EjectL
    {
        get
        {
            return EjectLCommandCache ?? (EjectLCommandCache = new RelayCommand(
                x => MoveToLoadPosition(0), x => true));
        }
    }

    public ICommand EjectCenter
    {
        get
        {
            return EjectCenterCommandCache ?? (EjectCenterCommandCache = new RelayCommand(
                x => MoveToLoadPosition(1), x => true));
        }
    }

    public ICommand EjectR
    {
        get
        {
            return EjectRCommandCache ?? (EjectRCommandCache = new RelayCommand(
                x => MoveToLoadPosition(2), x => true));
        }
    }

    public ICommand ForgetLoadPositionCommand
    {
        get
        {
            return _forgetLoadPositionCommand ?? (_forgetLoadPositionCommand = new RelayCommand(
                x => ClearLoadPosition(), x => true));
        }
    }

    public ICommand YDecCommand
    {
        get
        {
            return _yDecCommand ?? (_yDecCommand = new RelayCommand(
                x => StartYDec(), x => true));
        }
    }

    public ICommand YIncCommand
    {
        get
        {
            return _yIncCommand ?? (_yIncCommand = new RelayCommand(
                x => StartYInc(), x => true));
        }
    }

    public ICommand XDecCommand
    {
        get
        {
            return _xDecCommand ?? (_xDecCommand = new RelayCommand(
                x => StartXDec(), x => true));
        }
    }

    public ICommand XIncCommand
    {
        get
        {
            return _xIncCommand ?? (_xIncCommand = new RelayCommand(
                x => StartXInc(), x => true));
        }
    }

    public ICommand ZIncCommand
    {
        get
        {
            // The six Z commands pass steps of ±50, ±1000 and ±10000 to MoveZ, differing only in
            // size and sign.
            return _zIncCommand ?? (_zIncCommand = new RelayCommand(
                x => MoveZ(50), x => true));
        }
    }

    public ICommand Z2IncCommand
    {
        get
        {
            return _z2IncCommand ?? (_z2IncCommand = new RelayCommand(
                x => MoveZ(1000), x => true));
        }
    }

    public ICommand Z3IncCommand
    {
        get
        {
            return _z3IncCommand ?? (_z3IncCommand = new RelayCommand(
                x => MoveZ(10000), x => true));
        }
    }

    public ICommand ZDecCommand
    {
        get
        {
            return _zDecCommand ?? (_zDecCommand = new RelayCommand(
                x => MoveZ(-50), x => true));
        }
    }

    public ICommand Z2DecCommand
    {
        get
        {
            return _z2DecCommand ?? (_z2DecCommand = new RelayCommand(
                x => MoveZ(-1000), x => true));
        }
    }

    public ICommand Z3DecCommand
    {
        get
        {
            return _z3DecCommand ?? (_z3DecCommand = new RelayCommand(
                x => MoveZ(-10000), x => true));
        }
    }

    public ICommand AutoZCommand
    {
        get
        {
            // AutoZTarget is read when the command executes, not when it is created, so it must be
            // set before execution.
            return _autoZCommand ?? (_autoZCommand = new RelayCommand(
                x => RunAutoZ(AutoZTarget), x => true));
        }
    }

    public bool SaveLoadPosition
    {
        // The getter reads the persisted setting rather than _saveLoadPosition, so it also
        // reflects ClearLoadPosition setting it to false.
        get => Settings.Default.LoadingPosition;
        set
        {
            _saveLoadPosition = value;
            Settings.Default.LoadingPosition = _saveLoadPosition;
            // The setting is saved immediately on every assignment, and quick-load visibility
            // follows the same value.
            Settings.Default.Save();
            AppServices.Image.QuickLoadVisibility = value;
            OnPropertyChanged(StringTableLoader.GetString(25377));
        }
    }

    public bool EnableXPlus
    {
        get => _enableXPlus;
        set
        {
            // The notification is raised on every assignment, changed or not; because the
            // CurrentPosX getter assigns both X flags, every read of CurrentPosX raises these
            // notifications.
            if (!_enableXPlus.Equals(value))
            {
                _enableXPlus = value;
            }
            OnPropertyChanged(StringTableLoader.GetString(25392));
        }
    }

    public bool EnableXMinus
    {
        get => _enableXMinus;
        set
        {
            if (!_enableXMinus.Equals(value))
            {
                _enableXMinus = value;
            }
            OnPropertyChanged(StringTableLoader.GetString(25292));
        }
    }

    public bool EnableYPlus
    {
        get => _enableYPlus;
        set
        {
            if (!_enableYPlus.Equals(value))
            {
                _enableYPlus = value;
            }
            OnPropertyChanged(StringTableLoader.GetString(25311));
        }
    }

    public bool EnableYMinus
    {
        get => _enableYMinus;
        set
        {
            if (!_enableYMinus.Equals(value))
            {
                _enableYMinus = value;
            }
            OnPropertyChanged(StringTableLoader.GetString(25323));
        }
    }

    public bool ZMovementGroupBoxVisibility
    {
        // True when rotation is enabled or the Z-controller setting is on; the setter ignores
        // false, and true only raises a notification so bindings re-read this getter.
        get => _scannerLink.IsRotationEnabled() || AppServices.Settings.ZcontrollerVisibility;
        set
        {
            if (!value)
            {
                return;
            }
            OnPropertyChanged(StringTableLoader.GetString(25318));
            OnPropertyChanged(StringTableLoader.GetString(25318));
        }
    }

    public double CurrentPosX
    {
        get
        {
            // A negative raw value, such as the initial -1, displays as 0 and enables both X
            // directions.
            if (_currentPosX < 0)
            {
                EnableXPlus = true;
                EnableXMinus = true;
                return 0;
            }
            // With a raw X of 9500, StartXInterval 1000 and StartXMaximum 10000, 10500 exceeds the
            // maximum so X+ is disabled, while 8500 is not below 0 so X- stays enabled; the
            // returned value is 9500 minus ScanAreaOffsetX.
            EnableXPlus = !(_currentPosX + AppServices.Measure.StartXInterval > AppServices.Measure.StartXMaximum);
            EnableXMinus = !(_currentPosX - AppServices.Measure.StartXInterval < 0);
            return _currentPosX - _scannerLink.ScanAreaOffsetX;
        }
        set
        {
            _currentPosX = value;
            // UpdatePosition receives the offset-adjusted display values from the getters, not the
            // raw fields.
            AppServices.Measure.UpdatePosition(CurrentPosX, CurrentPosY);
            // The setter usually runs on a background task via RefreshPosition, so the
            // notification is queued onto the panel's dispatcher; with no MotorPanel, nothing is
            // raised.
            MotorPanel?.Dispatcher?.BeginInvoke(new Action(() => OnPropertyChanged(StringTableLoader.GetString(25218))));
        }
    }

    public double CurrentPosY
    {
        get
        {
            EnableYPlus = true;
            EnableYMinus = true;
            if (_currentPosY < 0)
            {
                return 0;
            }
            // Displayed Y runs opposite to raw Y: with a zero offset, a raw 70000 shows as 280000
            // and a raw 350000 shows as 0; both Y flags are set true on every read.
            return 350000 - _currentPosY + _scannerLink.ScanAreaOffsetY;
        }
        set
        {
            _currentPosY = value;
            AppServices.Measure.UpdatePosition(CurrentPosX, CurrentPosY);
            MotorPanel?.Dispatcher?.BeginInvoke(new Action(() => OnPropertyChanged(StringTableLoader.GetString(25246))));
        }
    }

    /// <summary>
    /// Set on the calling thread before a background move starts and cleared by that move after it
    /// settles; while it is true, further X/Y step and load-position requests are ignored.
    /// </summary>
    public bool IsBusy { get; set; }

    public bool IsFixedStep { get; set; }

    /// <summary>
    /// Grid sizes in raw stage units: StepX for fixed-step or non-stitching X moves, StepY for
    /// every Y move.
    /// </summary>
    public int StepX { get; set; } = 1000;

    public int StepY { get; set; } = 5000;

    public ScanMode AutoZTarget { get; set; }

    public bool CanMovePosition
    {
        get
        {
            // Movement is offered only to users who may access the Manufacturing feature level.
            return _applicationEngine.UserManagementModel.CanUserAccessFeature(AccessLevel.Manufacturing);
        }
    }

    #endregion

    #region Motion

    /// <summary>
    /// Requires Shift, switches the camera preview on if a preview was requested and is off, then
    /// starts the link's initialization for the given scan mode.
    /// </summary>
    private void RunAutoZ(ScanMode mode)
    {
        if (!IsShiftPressed())
        {
            return;
        }
        if (IsPreviewRequested && !AppServices.Measure.IsCameraPreviewEnabled)
        {
            AppServices.Measure.IsCameraPreviewEnabled = true;
        }
        _scannerLink.Initialize(mode);
    }

    /// <summary>
    /// Checks both Shift keys at the moment of the call; otherwise it shows a warning message and
    /// reports false, so the caller does nothing.
    /// </summary>
    private static bool IsShiftPressed()
    {
        if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
        {
            return true;
        }
        MessageService.Show(StringTableLoader.GetString(25490), "", new FSMessageBoxOptions { Severity = FSMessageSeverity.Warning });
        return false;
    }

    private void MoveZ(int step)
    {
        if (!IsShiftPressed())
        {
            return;
        }
        // MotorPanel is dereferenced without a null check, so it must be assigned before any Z
        // command runs; the jogging flag is set before the move is issued.
        MotorPanel.ZJoggingStarted = true;
        _scannerLink.MoveZAxis(step, 80000);
    }

    private void StartXInc()
    {
        if (IsBusy)
        {
            return;
        }
        // Marking busy before queuing the task makes a second click during the move return early;
        // StepXInc clears the flag.
        IsBusy = true;
        Task.Run(new Action(StepXInc));
    }

    private void StartYDec()
    {
        if (IsBusy)
        {
            return;
        }
        IsBusy = true;
        Task.Run(new Action(StepYDec));
    }

    private void StartXDec()
    {
        if (IsBusy)
        {
            return;
        }
        IsBusy = true;
        Task.Run(new Action(StepXDec));
    }

    private void StartYInc()
    {
        if (IsBusy)
        {
            return;
        }
        IsBusy = true;
        Task.Run(new Action(StepYInc));
    }

    public void WaitUntilSettled()
    {
        // Polls up to 200 times at 50 ms, about 10 seconds at most, and refreshes the displayed
        // position on every fifth pass (i = 0, 5, 10…), so the readout updates while the stage
        // travels.
        for (int i = 0; i < 200; i++)
        {
            bool arrived = _scannerLink.IsAtExpectedPosition();
            if (i % 5 == 0)
            {
                RefreshPosition();
            }
            if (arrived)
            {
                break;
            }
            Thread.Sleep(50);
        }
        // A final refresh makes the display show the settled position, including after a timeout.
        RefreshPosition();
    }

    public void MoveToLoadPosition(int position)
    {
        // Positions 0, 1 and 2 map to raw Y 70000, 210000 and 350000 and store 1, 2 and 3 for
        // EjectLoadPosition. Any other value leaves targetY at 0 and the stored setting unchanged.
        int targetY = 0;
        switch (position)
        {
            case 0:
                targetY = 70000;
                Settings.Default.SavedLoadPosition = 1;
                break;
            case 1:
                targetY = 210000;
                Settings.Default.SavedLoadPosition = 2;
                break;
            case 2:
                targetY = 350000;
                Settings.Default.SavedLoadPosition = 3;
                break;
        }
        // The setting and LoadedPosition are updated even when IsBusy causes the move itself to be
        // skipped.
        Settings.Default.Save();
        AppServices.Image.LoadedPosition = position + 1;
        if (IsBusy)
        {
            return;
        }
        IsBusy = true;
        Task.Run(() => MoveToTarget(targetY));
    }

    private void MoveToTarget(int targetY)
    {
        // The move happens only if the motor is ready and both axes read back; otherwise the
        // method still waits and clears IsBusy.
        if (RefreshPosition()
            && _scannerLink.TryReadPositionX(out int x)
            && _scannerLink.TryReadPositionY(out int y))
        {
            // If the stage already sits at X 202000 and the target Y, it returns to the captured
            // position; otherwise it captures the current position and goes to the load spot, so
            // repeated requests alternate.
            if (x == 202000 && y == targetY)
            {
                if (_savedPosition != null)
                {
                    _scannerLink.MoveToPosition(_savedPosition.X, _savedPosition.Y);
                }
            }
            else
            {
                _savedPosition.X = x;
                _savedPosition.Y = y;
                _scannerLink.MoveToPosition(202000, targetY);
            }
        }
        // IsBusy is cleared only after settling, so no other step starts mid-move.
        WaitUntilSettled();
        IsBusy = false;
        // A non-empty warning text leads to the focus-device check and returns; otherwise the
        // stage-device check runs.
        if (!AppServices.Scan.WarningText.Equals(""))
        {
            _scannerLink.VerifyFocusDevice("");
            return;
        }
        AppServices.Scan.WarningText = "";
        _scannerLink.VerifyStageDevice("");
    }

    private static void SetCurrentAsStart()
    {
        AppServices.Measure.SetStartPosition();
    }

    /// <summary>
    /// Returns false without touching state when the motor isn't ready. Y is read only after X
    /// succeeds, and true means both were read. X is assigned first, so its setter reports the
    /// previous Y to Measure.
    /// </summary>
    public bool RefreshPosition()
    {
        if (!AppServices.Measure.IsMotorReady())
        {
            return false;
        }
        bool success = _scannerLink.TryReadPositionX(out int position);
        if (success)
        {
            CurrentPosX = position;
            success = _scannerLink.TryReadPositionY(out position);
            if (success)
            {
                CurrentPosY = position;
            }
        }
        return success;
    }

    private static void MoveStageToStart()
    {
        AppServices.Measure.MoveToStartPosition();
    }

    /// <summary>
    /// Replays the last chosen load position stored by MoveToLoadPosition (1, 2 or 3) through its
    /// command; any other stored value is only logged.
    /// </summary>
    public void EjectLoadPosition()
    {
        switch (Settings.Default.SavedLoadPosition)
        {
            case 1:
                EjectL.Execute(null);
                return;
            case 2:
                EjectCenter.Execute(null);
                return;
            case 3:
                EjectR.Execute(null);
                return;
            default:
                Log.Info(StringTableLoader.GetString(25433));
                return;
        }
    }

    /// <summary>
    /// Turns off the loading-position setting, saves it and notifies; unlike the SaveLoadPosition
    /// setter it leaves quick-load visibility untouched, and it always returns true.
    /// </summary>
    public bool ClearLoadPosition()
    {
        Settings.Default.LoadingPosition = false;
        Settings.Default.Save();
        OnPropertyChanged(StringTableLoader.GetString(25440));
        return true;
    }

    /// <summary>
    /// Raises two notifications so bindings re-read their values without a new position reading.
    /// </summary>
    public void NotifyPositionChanged()
    {
        OnPropertyChanged(StringTableLoader.GetString(25461));
        OnPropertyChanged(StringTableLoader.GetString(25361));
    }

    /// <summary>
    /// Returns the raw stage values, without the X offset or Y inversion that the CurrentPos
    /// properties apply.
    /// </summary>
    public void GetCurrentPosition(out double x, out double y)
    {
        x = _currentPosX;
        y = _currentPosY;
    }

    /// <summary>
    /// Background body of XIncCommand: IsBusy is cleared whether or not the position could be read.
    /// </summary>
    private void StepXInc()
    {
        if (RefreshPosition())
        {
            int interval = AppServices.Measure.IsStitchingEnabled ? (int)AppServices.Measure.WidthInterval : StepX;
            // In fixed-step mode X snaps to the next multiple of StepX: a raw 2500 with StepX 1000
            // goes to 3000. Otherwise the displayed X (offset removed) goes to its next grid step,
            // counted from ScanAreaOffsetX, using the stitching width when stitching is on.
            int target = IsFixedStep
                ? ((int)_currentPosX / StepX + 1) * StepX
                : _scannerLink.ScanAreaOffsetX + ((int)CurrentPosX / interval + 1) * interval;
            // Y is sent back at its raw value, so only X changes.
            _scannerLink.MoveToPosition(target, (int)_currentPosY);
            WaitUntilSettled();
        }
        IsBusy = false;
    }

    /// <summary>
    /// Raises raw Y to the next multiple of StepY, e.g. 12000 with StepY 5000 goes to 15000;
    /// because displayed Y is inverted, the shown Y falls.
    /// </summary>
    private void StepYDec()
    {
        if (RefreshPosition())
        {
            _scannerLink.MoveToPosition((int)_currentPosX, ((int)_currentPosY / StepY + 1) * StepY);
            WaitUntilSettled();
        }
        IsBusy = false;
    }

    private void StepXDec()
    {
        if (RefreshPosition())
        {
            int interval = AppServices.Measure.IsStitchingEnabled ? (int)AppServices.Measure.WidthInterval : StepX;
            // Integer division makes the step go to the previous grid line: a raw 2500 with StepX
            // 1000 goes to 1000, and an exact 3000 goes to 2000.
            int target = IsFixedStep
                ? ((int)_currentPosX / StepX - 1) * StepX
                : _scannerLink.ScanAreaOffsetX + ((int)CurrentPosX / interval - 1) * interval;
            _scannerLink.MoveToPosition(target, (int)_currentPosY);
            WaitUntilSettled();
        }
        IsBusy = false;
    }

    /// <summary>
    /// Lowers raw Y to the previous multiple of StepY, e.g. 12000 goes to 5000, which raises the
    /// displayed Y.
    /// </summary>
    private void StepYInc()
    {
        if (RefreshPosition())
        {
            _scannerLink.MoveToPosition((int)_currentPosX, ((int)_currentPosY / StepY - 1) * StepY);
            WaitUntilSettled();
        }
        IsBusy = false;
    }

    #endregion

    #region NotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

    /// <summary>
    /// Mutable holder for a raw X/Y pair, reused for each capture rather than replaced.
    /// </summary>
    private class SavedPosition
    {
        public int X { get; set; }

        public int Y { get; set; }
    }
}
