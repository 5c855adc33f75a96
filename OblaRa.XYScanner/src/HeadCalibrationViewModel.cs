/*
 * Runs a four-stage scanner head calibration (head rotation, flatness, height, then system
 * calibration) from a view model whose commands unlock each stage from the stage recorded in
 * lastCompletedStep. Head rotation and system calibration only start a measurement; a 100 ms timer
 * later finishes them by watching the scanner's line count and its WaitBatchReady flag. Flatness
 * and height run synchronously: they move the stage, call FsApi field calibration and read the
 * shared calResult. A successful stage starts the next one on a background task. A rotation within
 * limits starts Flatness, a flat result starts Height, and a groove correction within tolerance
 * starts system calibration. Results go to the bound text properties, the logger and an appended
 * calibration log file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using NLog;
using OblaRa.FsApiNet.Model;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.ViewModel;
using Newtonsoft.Json;
using JalteVia.Model;
using JalteVia.View;
using PilotSDK.Model;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;

/// <summary>
/// Progress lives in two fields: currentStep is the stage in flight (None when idle), and
/// lastCompletedStep decides which later stage commands are enabled.
/// </summary>
class HeadCalibrationViewModel : ViewModelBase, INotifyPropertyChanged
{
    public event CompletedHandler Completed;
    public event PropertyChangedEventHandler PropertyChanged;

    private readonly ScannerLink scannerLink;
    private readonly FsApi fsapi;
    private readonly string logDirectory;
    private readonly Scanner myScanner;
    /// <summary>
    /// Its Elapsed handler runs on a thread-pool thread every 100 ms from construction on, so
    /// everything OnTimerElapsed touches is also touched off the UI thread.
    /// </summary>
    private readonly System.Timers.Timer timer;
    private readonly string calibrationLogFile;
    private readonly string defaultInstruction = StringTableLoader.GetString(7241);
    /// <summary>
    /// Replaced by a fresh started stopwatch at each head rotation start; the timer compares its
    /// elapsed time against 30 seconds.
    /// </summary>
    private Stopwatch rotationStopwatch = new Stopwatch();
    /// <summary>
    /// Filled by reference on every FieldCalibrationStart call; Height and Flatness read whatever
    /// the last of those calls left here.
    /// </summary>
    private FsApi.FieldCalibrationResults calResult;
    private ICommand _okCommand;
    private ICommand _headRotationCommand;
    private ICommand _heightCommand;
    private ICommand _flatnessCommand;
    private ICommand _systemCommand;
    private string instruction;
    private string instructionColor;
    private string headRotationText;
    private string flatnessText;
    private string heightText;
    private int headRotationRuns;
    /// <summary>
    /// Line count seen on the previous tick; the timer stores it last, so a difference on the next
    /// tick means lines arrived within roughly 100 ms.
    /// </summary>
    private int lastLineCount;
    /// <summary>
    /// Recomputed on every tick rather than set by scanning code, so it goes false after one tick
    /// without new lines.
    /// </summary>
    private bool isScanning;
    /// <summary>
    /// Compared with &gt;= in the CanRun properties, which relies on the numeric order of
    /// CalibrationStep.
    /// </summary>
    private CalibrationStep lastCompletedStep;
    /// <summary>
    /// Set by StartHeadRotation and BeginSystemCalibration, and reset to None when the timer
    /// finishes or times out a step or the calibration data is discarded.
    /// </summary>
    private CalibrationStep currentStep;

    public HeadCalibrationViewModel(Scanner scanner, ApplicationEngine engine)
    {
        scannerLink = ScannerLink.GetInstance();
        // The file is created empty when absent, and the handle File.Create opens is disposed at
        // once so later AppendAllLines calls can open it.
        calibrationLogFile = Environment.CurrentDirectory + StringTableLoader.GetString(7283);
        if (!File.Exists(calibrationLogFile))
        {
            File.Create(calibrationLogFile).Dispose();
        }
        instruction = defaultInstruction;
        InstructionColor = StringTableLoader.GetString(7173);
        myScanner = scanner;
        scannerLink.VerifyFocusDevice("");

        // The timer is started here, so step monitoring is active for the view model's whole life.
        timer = new System.Timers.Timer(100d);
        timer.Elapsed += OnTimerElapsed;
        timer.Start();

        fsapi = new FsApi();
        // The builder is passed as an output buffer together with its capacity of 100; whatever
        // text it holds afterwards becomes logDirectory, which every FsApi field calibration call
        // receives.
        StringBuilder sb = new StringBuilder(100);
        PilotCoreApi.dqs(0, sb, sb.Capacity);
        logDirectory = sb.ToString();
    }

    private Logger Log => AppServices.Logger;

    /// <summary>
    /// Each command is built on first read and cached; its CanExecute lambda is re-evaluated when
    /// WPF requeries, which the step methods force with CommandManager.InvalidateRequerySuggested.
    /// </summary>
    public ICommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(parameter => { Ok(); }, param => CanStart));

    public ICommand HeadRotationCommand => _headRotationCommand ?? (_headRotationCommand = new RelayCommand(parameter => { StartHeadRotation(); }, param => CanStart));

    public ICommand HeightCommand => _heightCommand ?? (_heightCommand = new RelayCommand(parameter => { Height(false); }, param => CanRunHeight));

    public ICommand FlatnessCommand => _flatnessCommand ?? (_flatnessCommand = new RelayCommand(parameter => { Flatness(false); }, param => CanRunFlatness));

    public ICommand SystemCommand => _systemCommand ?? (_systemCommand = new RelayCommand(parameter => { StartSystemCalibration(); }, param => CanRunSystem));

    /// <summary>
    /// OK and head rotation need both an idle scanner (no new lines since the last tick) and no
    /// stage in flight.
    /// </summary>
    private bool CanStart => !isScanning && currentStep == CalibrationStep.None;

    /// <summary>
    /// Read by the footer and the recipes tab: no lines arriving and no step running.
    /// </summary>
    public bool NotMeasuring => CanStart;

    /// <summary>
    /// Because None &lt; HeadRotation &lt; Flatness &lt; Height &lt; System, &gt;= means this
    /// prerequisite or any later stage is done. For example, after System completes, Height,
    /// Flatness and System all stay enabled while no lines arrive; currentStep is not checked here.
    /// </summary>
    private bool CanRunHeight => !isScanning && lastCompletedStep >= CalibrationStep.Flatness;

    private bool CanRunFlatness => !isScanning && lastCompletedStep >= CalibrationStep.HeadRotation;

    private bool CanRunSystem => !isScanning && lastCompletedStep >= CalibrationStep.Height;

    /// <summary>
    /// Each setter raises PropertyChanged with an explicit name from the string table instead of
    /// relying on CallerMemberName, so bindings refresh only if that entry matches the bound
    /// property name.
    /// </summary>
    public string Instruction
    {
        get { return instruction; }
        set
        {
            instruction = value;
            OnPropertyChanged(StringTableLoader.GetString(7199));
        }
    }

    public string InstructionColor
    {
        get { return instructionColor; }
        set
        {
            instructionColor = value;
            OnPropertyChanged(StringTableLoader.GetString(7211));
        }
    }

    public string HeadRotationText
    {
        get { return headRotationText; }
        set
        {
            headRotationText = value;
            OnPropertyChanged(StringTableLoader.GetString(7226));
        }
    }

    public string FlatnessText
    {
        get { return flatnessText; }
        set
        {
            flatnessText = value;
            OnPropertyChanged(StringTableLoader.GetString(8137));
        }
    }

    public string HeightText
    {
        get { return heightText; }
        set
        {
            heightText = value;
            OnPropertyChanged(StringTableLoader.GetString(8132));
        }
    }

    /// <summary>
    /// Raises the event on the calling thread, which for timer-driven updates is a pool thread.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Begins head rotation: it clears the old result, starts the 30-second stopwatch, marks the
    /// step in flight and clears WaitBatchReady so the timer waits for the scanner to report a
    /// finished batch.
    /// </summary>
    private void StartHeadRotation()
    {
        HeadRotationText = "";
        Instruction = StringTableLoader.GetString(8145);
        InstructionColor = StringTableLoader.GetString(8181);
        rotationStopwatch = Stopwatch.StartNew();
        currentStep = CalibrationStep.HeadRotation;
        // Cleared before any early return below, so completion is signalled only by the scanner or
        // by the explicit sets in the failure paths.
        myScanner.WaitBatchReady = false;
        headRotationRuns = 0;

        // The high-speed check comes first, so it takes precedence over the numeric sensor types;
        // any type not listed falls to the final recipe.
        if (Scanner.SensorTypeHighSpeed)
        {
            AppServices.Settings.RecipePath = AppServices.Settings.RecipeFolder + StringTableLoader.GetString(8079);
        }
        else if (Scanner.SensorType == 401)
        {
            AppServices.Settings.RecipePath = AppServices.Settings.RecipeFolder + StringTableLoader.GetString(8097);
        }
        else if (Scanner.SensorType == 1200)
        {
            AppServices.Settings.RecipePath = AppServices.Settings.RecipeFolder + StringTableLoader.GetString(8026);
        }
        else if (Scanner.SensorType == 1201)
        {
            AppServices.Settings.RecipePath = AppServices.Settings.RecipeFolder + StringTableLoader.GetString(8050);
        }
        else if (Scanner.SensorType == 1600)
        {
            AppServices.Settings.RecipePath = AppServices.Settings.RecipeFolder + StringTableLoader.GetString(7978);
        }
        else
        {
            AppServices.Settings.RecipePath = AppServices.Settings.RecipeFolder + StringTableLoader.GetString(7874);
        }

        // Without the recipe file no measurement starts. Setting WaitBatchReady makes the next
        // tick close the step with the freshly initialized rotation result.
        if (!File.Exists(AppServices.Settings.RecipePath))
        {
            myScanner.InitializeHeadRotationResult();
            myScanner.WaitBatchReady = true;
            return;
        }

        // When InitializeMeasurement fails, WaitBatchReady is set, so the next tick ends the step
        // with whatever rotation result the scanner holds.
        if (AppServices.Image.InitializeMeasurement(true, true))
        {
            System.Windows.Forms.Application.UseWaitCursor = true;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            myScanner.InitializeHeadRotationResult();
            scannerLink.VerifyTriggerMode();
        }
        else
        {
            myScanner.WaitBatchReady = true;
        }
    }

    /// <summary>
    /// Height calibration moves to the flatness area shifted right by a sensor-specific amount and
    /// runs field calibration for up to three x positions: x, then x - 2000, then x + 2000. For
    /// sensor 1600 with zero offsets that is 67000 + 113000 = 180000, then 178000, then 182000.
    /// </summary>
    private void Height(bool silent = false)
    {
        HeightText = "";
        Log.Info(StringTableLoader.GetString(7911));
        Instruction = defaultInstruction;
        InstructionColor = StringTableLoader.GetString(7822);
        System.Windows.Forms.Application.UseWaitCursor = true;
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        scannerLink.VerifyFocusDevice("");

        // Sensor 1600 adds 113000 and 401 adds 105200; every other type, 1200 included, adds
        // 121000.
        GetFlatnessArea(out int x, out int y);
        if (Scanner.SensorType == 1600)
        {
            x += 113000;
        }
        else if (Scanner.SensorType == 401)
        {
            x += 105200;
        }
        else
        {
            x += 121000;
        }

        // The move is skipped entirely when AppServices.Scan is null, and that case is logged as a
        // failed move.
        if (AppServices.Scan == null || !scannerLink.MoveToPosition(x, y))
        {
            scannerLink.VerifyStageDevice("");
            Log.Error(StringTableLoader.GetString(7808));
            return;
        }
        // The wait result is ignored: after about 20 seconds calibration proceeds even if the
        // stage never reported the target position.
        WaitForPosition();
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

        // A false result includes a calibration block other than 2, so a position where the height
        // block is not found triggers the next position.
        if (!RunFieldCalibration(false, silent))
        {
            x -= 2000;
            if (!scannerLink.MoveToPosition(x, y))
            {
                scannerLink.VerifyStageDevice("");
                Log.Error(StringTableLoader.GetString(7808));
                return;
            }
            WaitForPosition();
            if (!RunFieldCalibration(false, silent))
            {
                x += 4000;
                if (!scannerLink.MoveToPosition(x, y))
                {
                    scannerLink.VerifyStageDevice("");
                    Log.Error(StringTableLoader.GetString(7808));
                    return;
                }
                WaitForPosition();
                if (!RunFieldCalibration(false, silent))
                {
                    if (!silent)
                    {
                        Instruction = StringTableLoader.GetString(7828);
                        InstructionColor = StringTableLoader.GetString(7860);
                    }
                    Log.Error(StringTableLoader.GetString(7828));
                    scannerLink.VerifyStageDevice("");
                    return;
                }
            }
        }

        // Tolerance is |(1 - calculatedGrooveCorrection) * 100| < 0.02. A correction of 0.9999
        // gives 0.01 and passes, while 0.9995 gives 0.05 and reruns field calibration, up to five
        // more times, stopping early when a run fails.
        bool withinTolerance = false;
        for (int attempt = 0; attempt < 5; attempt++)
        {
            if (Math.Abs((1d - calResult.calculatedGrooveCorrection) * 100d) < 0.02)
            {
                withinTolerance = true;
                break;
            }
            if (!RunFieldCalibration(false, silent))
            {
                break;
            }
            if (Math.Abs((1d - calResult.calculatedGrooveCorrection) * 100d) < 0.02)
            {
                withinTolerance = true;
                break;
            }
        }

        // Height counts as completed whether or not tolerance was met, which enables the System
        // command; only a result within tolerance starts system calibration automatically.
        lastCompletedStep = CalibrationStep.Height;
        scannerLink.VerifyStageDevice("");
        if (withinTolerance)
        {
            Task.Run(() => StartSystemCalibration());
        }
    }

    /// <summary>
    /// Polls up to 400 times at 50 ms intervals (about 20 seconds) and returns without reporting
    /// whether the position was reached.
    /// </summary>
    private static void WaitForPosition()
    {
        for (int i = 0; i < 400; i++)
        {
            if (ScannerLink.GetInstance().IsAtExpectedPosition())
            {
                break;
            }
            Thread.Sleep(50);
        }
    }

    /// <summary>
    /// Flatness calibration runs field calibration at the flatness area with the flatness flag; a
    /// flat result starts Height on a background task with the same silent flag.
    /// </summary>
    private void Flatness(bool silent = false)
    {
        Log.Info(StringTableLoader.GetString(7752));
        FlatnessText = "";
        Instruction = defaultInstruction;
        InstructionColor = StringTableLoader.GetString(7765);
        System.Windows.Forms.Application.UseWaitCursor = true;
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        scannerLink.VerifyFocusDevice("");

        GetFlatnessArea(out int x, out int y);
        // The cursor is reset before the result is checked, so a failed move also leaves the
        // default cursor.
        bool moved = MoveToFlatnessArea(x, y);
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        if (!moved)
        {
            return;
        }

        // With silent set, RunFieldCalibration returns true right after the measurement, so only
        // the flatness test below judges the result and no failure text is shown.
        if (!RunFieldCalibration(true, silent))
        {
            if (!silent)
            {
                Instruction = StringTableLoader.GetString(7791);
                InstructionColor = StringTableLoader.GetString(7737);
            }
            Log.Error(StringTableLoader.GetString(7741));
            scannerLink.VerifyStageDevice("");
            return;
        }

        // The threshold compares the magnitude of averageAbsoluteDeviation with 1.5 in the units
        // FsApi reports.
        bool isFlat = Math.Abs(calResult.averageAbsoluteDeviation) < 1.5;
        lastCompletedStep = CalibrationStep.Flatness;
        // Forces WPF to re-evaluate CanExecute so the Height command becomes enabled now that
        // Flatness is recorded.
        CommandManager.InvalidateRequerySuggested();
        scannerLink.VerifyStageDevice("");
        if (isFlat)
        {
            Task.Run(() => Height(silent));
            return;
        }
        Instruction = StringTableLoader.GetString(4573);
        InstructionColor = StringTableLoader.GetString(7737);
    }

    /// <summary>
    /// The 1200 base values and offsets are the default; 1600 and 401 overwrite both coordinates.
    /// With zero offsets, sensor 401 yields (60000, 20000), and any unlisted type yields (65000,
    /// 20000).
    /// </summary>
    private static void GetFlatnessArea(out int x, out int y)
    {
        x = 65000 + AppServices.Settings.FlatnessAreaOffset_1200X;
        y = 20000 + AppServices.Settings.FlatnessAreaOffset_1200Y;
        if (Scanner.SensorType == 1600)
        {
            x = 67000 + AppServices.Settings.FlatnessAreaOffset_1600X;
            y = 22000 + AppServices.Settings.FlatnessAreaOffset_1600Y;
        }
        if (Scanner.SensorType == 401)
        {
            x = 60000 + AppServices.Settings.FlatnessAreaOffset_401X;
            y = 20000 + AppServices.Settings.FlatnessAreaOffset_401Y;
        }
    }

    /// <summary>
    /// Returns false only when the move command itself fails; the position poll is capped at 200 ×
    /// 50 ms (about 10 seconds), and true is returned even if the position was never confirmed.
    /// </summary>
    private bool MoveToFlatnessArea(int x, int y)
    {
        if (!scannerLink.MoveToPosition(x, y))
        {
            scannerLink.VerifyStageDevice("");
            Log.Error(StringTableLoader.GetString(4515));
            return false;
        }
        // Shorter than WaitForPosition's 20-second cap, so Flatness can start calibrating sooner
        // after a slow move than Height does.
        for (int i = 0; i < 200; i++)
        {
            if (scannerLink.IsAtExpectedPosition())
            {
                break;
            }
            Thread.Sleep(50);
        }
        return true;
    }

    /// <summary>
    /// Runs one FsApi field calibration and accepts it only if the reported calibration block
    /// matches the request: block 1 for flatness, block 2 for height. Every branch inside the loop
    /// returns, so only the first entry of Recipe.Heads is used, and no heads means false.
    /// </summary>
    private bool RunFieldCalibration(bool flatness, bool silent)
    {
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        // The native call is followed by a 100 ms pause and callback removal before any
        // calibration call is made.
        PilotCoreApi.dqn(string.Empty);
        Thread.Sleep(100);
        myScanner.RemoveCallBacks();

        // The list always holds exactly one certified groove depth, chosen by whether the sensor
        // is type 401.
        List<double> grooveDepths = new List<double>();
        if (Scanner.SensorType == 401)
        {
            grooveDepths.Add(AppServices.Settings.CertificatedGrooveDepth_401);
        }
        else
        {
            grooveDepths.Add(AppServices.Settings.CertificatedGrooveDepth);
        }

        foreach (var head in myScanner.Recipe.Heads)
        {
            // A zero result from PilotCoreApi.dqt aborts with false before any calibration call,
            // after restoring the cursor.
            if (PilotCoreApi.dqt() == 0)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                Log.Error(StringTableLoader.GetString(4535));
                return false;
            }

            string calibFileX = head.Value.HeadParameters.CalibFileX;
            string calibFileZ = head.Value.HeadParameters.CalibFileZ;
            // calResult is overwritten here and again by every later FieldCalibrationStart in this
            // method, so callers see the last run's values.
            fsapi.FieldCalibrationStart(logDirectory, calibFileX, calibFileZ, grooveDepths, ref calResult);
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            // Silent callers get true without the block check, saving or logging.
            if (silent)
            {
                return true;
            }

            // Flatness branch: with rotation enabled, it captures calibrations at several Z
            // heights and averages them into the Z calibration file; otherwise it saves a single
            // calibration. Either way it re-measures with the saved file to report the deviation.
            if (calResult.calibrationBlock == 1ul & flatness)
            {
                bool saved = false;
                List<string> files = new List<string>();
                // The first capture is at the current Z; each capture whose save fails is deleted
                // and dropped from the list, so averaging uses only saved files.
                if (scannerLink.IsRotationEnabled())
                {
                    files.Add(calibFileZ + StringTableLoader.GetString(4422));
                    if (fsapi.FieldCalibrationSave(logDirectory, files[files.Count - 1]) != CameraStatusCode.Ok)
                    {
                        File.Delete(files[files.Count - 1]);
                        files.Remove(files[files.Count - 1]);
                    }

                    // Offsets are -300 and then +100 six times, so the captures sit at -300, -200,
                    // -100, 0, +100, +200 and +300 relative to the start. totalOffset ends at
                    // +300, and moving by -300 afterwards returns Z to the start.
                    int totalOffset = 0;
                    for (int step = 0; step < 7; step++)
                    {
                        // Progress counts the initial capture as 1 of 9, so these seven captures
                        // show 2 through 8.
                        FlatnessText = string.Format(StringTableLoader.GetString(4447), step + 2, 9);
                        int offset = 100;
                        if (step == 0)
                        {
                            offset = -300;
                        }
                        scannerLink.MoveZAndWait(offset, 80000);
                        totalOffset += offset;
                        fsapi.FieldCalibrationStart(logDirectory, calibFileX, calibFileZ, grooveDepths, ref calResult);
                        files.Add(calibFileZ + StringTableLoader.GetString(4476) + (step + 1).ToString());
                        if (fsapi.FieldCalibrationSave(logDirectory, files[files.Count - 1]) != CameraStatusCode.Ok)
                        {
                            File.Delete(files[files.Count - 1]);
                            files.Remove(files[files.Count - 1]);
                        }
                    }
                    // Z moves back before averaging and has settled before the next calibration,
                    // so the re-measurement uses the averaged file at the starting height.
                    scannerLink.MoveZAxis(-totalOffset, 80000);
                    // False here, from a missing capture file, falls through to saving the current
                    // calibration directly.
                    saved = AverageCalibrationFiles(files, calibFileZ);
                    scannerLink.WaitForZSettled();
                    fsapi.FieldCalibrationStart(logDirectory, calibFileX, calibFileZ, grooveDepths, ref calResult);
                }
                // Also reached when rotation is disabled, where this single save is the only write
                // of the Z file.
                if (!saved)
                {
                    saved = fsapi.FieldCalibrationSave(logDirectory, calibFileZ) == CameraStatusCode.Ok;
                }
                // Measures again with the file just written, so the reported deviation reflects
                // the saved calibration rather than the last capture.
                fsapi.FieldCalibrationStart(logDirectory, calibFileX, calibFileZ, grooveDepths, ref calResult);

                string deviation = FormatMicrons(calResult.averageAbsoluteDeviation);
                FlatnessText = StringTableLoader.GetString(4470) + deviation + StringTableLoader.GetString(4372);
                File.AppendAllLines(calibrationLogFile, new[] { DateTime.Now.ToString() + StringTableLoader.GetString(4394) + deviation + StringTableLoader.GetString(4372) });
                if (saved)
                {
                    Log.Info(StringTableLoader.GetString(4303) + calibFileZ + StringTableLoader.GetString(4317));
                    Log.Info(string.Format(StringTableLoader.GetString(4331), calResult.averageAbsoluteDeviation));
                    Log.Info(string.Format(StringTableLoader.GetString(4348), calResult.maximumAbsoluteDeviation));
                    File.AppendAllLines(calibrationLogFile, new[] { DateTime.Now.ToString() + StringTableLoader.GetString(4249) + calibFileZ + StringTableLoader.GetString(4317) });
                    File.AppendAllLines(calibrationLogFile, new[] { DateTime.Now.ToString() + string.Format(StringTableLoader.GetString(4270), calResult.averageAbsoluteDeviation) });
                    File.AppendAllLines(calibrationLogFile, new[] { DateTime.Now.ToString() + string.Format(StringTableLoader.GetString(4278), calResult.maximumAbsoluteDeviation) });
                }
                return true;
            }

            // Height branch: joins every groove measurement with the table separator, reports the
            // correction as a percentage deviation from 1, and logs everything only when the save
            // succeeds. It returns true even when the save fails.
            if (calResult.calibrationBlock == 2ul && !flatness)
            {
                string measurements = string.Empty;
                for (int i = 0; i < (int)calResult.numOfGrooveMeasurements; i++)
                {
                    if (i > 0)
                    {
                        measurements += StringTableLoader.GetString(4178);
                    }
                    measurements += FormatMicrons(calResult.grooveMeasurements[i]);
                }
                // The same formula Height uses for tolerance; for example, a correction of 1.0003
                // gives |(1 - 1.0003) × 100| = 0.03.
                double correction = Math.Abs((1d - calResult.calculatedGrooveCorrection) * 100d);
                string correctionText = correction.ToString(StringTableLoader.GetString(4183)) + StringTableLoader.GetString(4180);
                HeightText = StringTableLoader.GetString(4201) + correctionText + StringTableLoader.GetString(4372);
                File.AppendAllLines(calibrationLogFile, new[] { DateTime.Now.ToString() + StringTableLoader.GetString(4104) + HeightText });
                if (fsapi.FieldCalibrationSave(logDirectory, calibFileZ) == CameraStatusCode.Ok)
                {
                    Log.Info(StringTableLoader.GetString(4303) + calibFileZ + StringTableLoader.GetString(4317));
                    File.AppendAllLines(calibrationLogFile, new[] { DateTime.Now.ToString() + StringTableLoader.GetString(4249) + calibFileZ + StringTableLoader.GetString(4317) });
                    Log.Info(StringTableLoader.GetString(4110) + correctionText);
                    File.AppendAllLines(calibrationLogFile, new[] { DateTime.Now.ToString() + StringTableLoader.GetString(4115) + correctionText });
                    Log.Info(StringTableLoader.GetString(4135) + measurements);
                    File.AppendAllLines(calibrationLogFile, new[] { DateTime.Now.ToString() + StringTableLoader.GetString(5065) + measurements });
                }
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Averages the first value column of every data row across the capture files and writes the
    /// result to targetFile, using the first file as the template. Rows not containing the table's
    /// marker are copied unchanged, and the other value columns keep the first file's numbers.
    /// </summary>
    private bool AverageCalibrationFiles(List<string> files, string targetFile)
    {
        try
        {
            // Keyed by the leading integer of each data row; the list holds the row's remaining
            // values parsed with the invariant culture.
            Dictionary<int, List<double>> sums = new Dictionary<int, List<double>>();
            bool firstFile = true;
            foreach (string file in files)
            {
                string[] lines = File.ReadAllLines(file);
                foreach (string line in lines)
                {
                    if (line.Contains(StringTableLoader.GetString(5074)))
                    {
                        // Rows are split on ';' so that the first field is the key and the rest
                        // are values; a field that does not parse throws, and only
                        // FileNotFoundException is caught below.
                        int key = int.Parse(line.Split(';')[0]);
                        List<double> values = line.Split(';').Skip(1).Select(value => double.Parse(value, CultureInfo.InvariantCulture)).ToList();
                        if (firstFile)
                        {
                            sums.Add(key, values);
                        }
                        else
                        {
                            // Later files add only their first value into the seed row, so for key
                            // 5 with first values 1.0, 1.2 and 1.4 the sum is 3.6 and the average
                            // below is 1.2.
                            sums[key][0] += values[0];
                        }
                    }
                }
                firstFile = false;
            }

            foreach (KeyValuePair<int, List<double>> pair in sums)
            {
                // Divides by files.Count, the number of files actually read, since failed captures
                // were already removed from the list.
                pair.Value[0] /= files.Count;
            }

            // Rebuilds output in the first file's row order, replacing each data row with its key
            // and the stored values, formatted with the invariant culture.
            StringBuilder sb = new StringBuilder();
            foreach (string line in File.ReadAllLines(files[0]))
            {
                if (line.Contains(StringTableLoader.GetString(5074)))
                {
                    int key = int.Parse(line.Split(';')[0]);
                    sb.Append(string.Format(StringTableLoader.GetString(5072), key));
                    foreach (double value in sums[key])
                    {
                        sb.Append(string.Format(CultureInfo.InvariantCulture, StringTableLoader.GetString(5076), value));
                    }
                    sb.AppendLine();
                }
                else
                {
                    sb.AppendLine(line);
                }
            }
            // Overwrites the target Z calibration file; true tells the caller that no separate
            // save is needed.
            File.WriteAllText(targetFile, sb.ToString());
            return true;
        }
        catch (FileNotFoundException)
        {
            return false;
        }
    }

    /// <summary>
    /// Format and unit suffix both come from the string table and follow the current culture.
    /// </summary>
    private string FormatMicrons(double value)
    {
        return value.ToString(StringTableLoader.GetString(5112)) + StringTableLoader.GetString(5117);
    }

    /// <summary>
    /// Public counterpart used before system calibration. Here type 1200 is checked before the
    /// high-speed flag, the reverse of StartHeadRotation's order, and the other types build the
    /// recipe name from the sensor number, so 401 gives folder + prefix + "401" + suffix.
    /// </summary>
    public static void SetRecipePath()
    {
        if (Scanner.SensorType == 1200)
        {
            AppServices.Settings.RecipePath = AppServices.Settings.RecipeFolder + StringTableLoader.GetString(4943);
        }
        else if (Scanner.SensorTypeHighSpeed)
        {
            AppServices.Settings.RecipePath = AppServices.Settings.RecipeFolder + StringTableLoader.GetString(5009) + Scanner.SensorType.ToString() + StringTableLoader.GetString(5052);
        }
        else
        {
            AppServices.Settings.RecipePath = AppServices.Settings.RecipeFolder + StringTableLoader.GetString(5009) + Scanner.SensorType.ToString() + StringTableLoader.GetString(5044);
        }
    }

    /// <summary>
    /// Safe to call from a background task: BeginInvoke only queues BeginSystemCalibration for the
    /// dispatcher and returns at once, while the instruction text is cleared on the calling thread.
    /// </summary>
    private void StartSystemCalibration()
    {
        Instruction = "";
        InstructionColor = StringTableLoader.GetString(4975);
        SetRecipePath();
        // Asynchronous queueing means the caller never waits for measurement initialisation or the
        // 2-second pause.
        this.Dispatcher.BeginInvoke(new Action(BeginSystemCalibration), Array.Empty<object>());
    }

    /// <summary>
    /// Arms system calibration on the dispatcher thread. If measurement initialisation fails it
    /// returns with currentStep unchanged, so nothing waits on the timer.
    /// </summary>
    private void BeginSystemCalibration()
    {
        // When this fails, no instruction text or step state is set, so the cleared instruction
        // from StartSystemCalibration remains.
        if (!AppServices.Image.InitializeMeasurement(true, true))
        {
            return;
        }
        PilotCoreApi.dqr(string.Empty);
        Thread.Sleep(2000);
        Instruction = StringTableLoader.GetString(4814);
        InstructionColor = StringTableLoader.GetString(4751);
        System.Windows.Forms.Application.UseWaitCursor = true;
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        // From here the timer watches the batch flag; WaitBatchReady is cleared after currentStep
        // is set.
        currentStep = CalibrationStep.System;
        myScanner.WaitBatchReady = false;
        scannerLink.VerifyTriggerMode();
    }

    /// <summary>
    /// Validates the first head's system calibration Z file against the recipe. It is valid when
    /// the header matches the expected constant, the stored sweep count equals SweepCount × sweep
    /// factor, and the stored line count equals MaxLines.
    /// </summary>
    private bool HasValidSystemCalibration()
    {
        var heads = myScanner.Recipe.Heads;
        // Null heads or missing batch parameters count as invalid; First throws on an empty
        // non-null collection.
        var batchParameters = heads != null ? heads.First().Value.BatchParameters : null;
        if (batchParameters == null || !File.Exists(batchParameters.SystemCalibrationZ))
        {
            return false;
        }

        int sweepFactor;
        uint sweepCount;
        uint lineCount;
        try
        {
            using (BinaryReader reader = new BinaryReader(File.Open(batchParameters.SystemCalibrationZ, FileMode.Open)))
            {
                // The header is read in order: an 8-byte constant, an int sweep factor, a uint
                // sweep count and a uint line count. Only UnauthorizedAccessException is caught,
                // so a file too short for the header throws from the reader.
                if (reader.ReadInt64() != 36874855820068L)
                {
                    return false;
                }
                sweepFactor = reader.ReadInt32();
                sweepCount = reader.ReadUInt32();
                lineCount = reader.ReadUInt32();
            }
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }

        // With SweepCount 4 and a stored factor of 2, the file must record 8 sweeps and then
        // exactly MaxLines lines.
        if (sweepCount == batchParameters.SweepCount * sweepFactor)
        {
            return lineCount == batchParameters.MaxLines;
        }
        return false;
    }

    /// <summary>
    /// Closes the dialog flow. Completed is raised only when idle, but tab enabling and the warning
    /// update run on every press.
    /// </summary>
    private void Ok()
    {
        if (CanStart)
        {
            Completed?.Invoke();
        }
        AppServices.EnableTabWhenIdle();
        // The presence of the file named by the table entry chooses between clearing the scan
        // warning after a stage check and showing it after a focus check.
        if (File.Exists(StringTableLoader.GetString(4961)))
        {
            scannerLink.VerifyStageDevice("");
            AppServices.Scan.WarningText = "";
            return;
        }
        scannerLink.VerifyFocusDevice("");
        AppServices.Scan.WarningText = StringTableLoader.GetString(4884);
    }

    /// <summary>
    /// Runs every 100 ms on a pool thread. It derives isScanning, drives head rotation completion
    /// or timeout, drives system calibration completion, and finally records the line count for the
    /// next tick.
    /// </summary>
    private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        // Compares with the count stored at the end of the previous tick, so any growth within the
        // last interval counts as scanning.
        isScanning = lastLineCount != myScanner.LineCount;

        if (currentStep == CalibrationStep.HeadRotation)
        {
            AppServices.Scan.ShowRecipeInfo = false;
            // More than 10 lines with no finished batch switches the instruction to the
            // in-progress text.
            if (!myScanner.WaitBatchReady && myScanner.LineCount > 10)
            {
                Instruction = StringTableLoader.GetString(4737);
                InstructionColor = StringTableLoader.GetString(4776);
            }

            // Completion hands the step back to idle first, so the commands re-enable whether the
            // result is NaN, out of range or accepted.
            if (myScanner.WaitBatchReady)
            {
                myScanner.WaitBatchReady = false;
                headRotationRuns++;
                lastCompletedStep = currentStep;
                currentStep = CalibrationStep.None;
                Instruction = defaultInstruction;
                CommandManager.InvalidateRequerySuggested();

                if (double.IsNaN(myScanner.HeadRotationResult))
                {
                    Instruction = StringTableLoader.GetString(4770);
                    InstructionColor = StringTableLoader.GetString(4672);
                    File.AppendAllLines(calibrationLogFile, new[] { DateTime.Now.ToString() + StringTableLoader.GetString(4676) });
                }
                else
                {
                    foreach (var head in myScanner.Recipe.Heads)
                    {
                        // The pixel span is 2024 for standard sensors and 1700 for high-speed
                        // ones; multiplied by stepX it gives the horizontal baseline for the
                        // angle.
                        int pixelCount = 2024;
                        if (Scanner.SensorTypeHighSpeed)
                        {
                            pixelCount = 1700;
                        }
                        // angle = atan2(rotation result, pixels × stepX). With a result of 0.2,
                        // 2024 pixels and stepX 0.01, that is atan2(0.2, 20.24) ≈ 0.00988 rad.
                        double angle = Math.Atan2(myScanner.HeadRotationResult, pixelCount * myScanner.stepX);
                        string settingsPath = StringTableLoader.GetString(4729);
                        dynamic settings = JsonConvert.DeserializeObject(File.ReadAllText(settingsPath));
                        // The constant is 180/π, converting radians to degrees, so 0.00988 rad
                        // becomes about 0.566°.
                        angle *= 57.29577951308232;
                        Log.Info(string.Format(StringTableLoader.GetString(4643), angle));

                        // The limit is 3° for sensor 401 and 1.5° for the rest; an angle over the
                        // limit breaks out before the settings file is written or Flatness is
                        // started.
                        if (Scanner.SensorType == 401)
                        {
                            if (Math.Abs(angle) > 3d)
                            {
                                Instruction = StringTableLoader.GetString(5572);
                                InstructionColor = StringTableLoader.GetString(4672);
                                break;
                            }
                        }
                        else if (Math.Abs(angle) > 1.5)
                        {
                            Instruction = StringTableLoader.GetString(5572);
                            InstructionColor = StringTableLoader.GetString(4672);
                            break;
                        }

                        HeadRotationText = string.Format(StringTableLoader.GetString(4643), angle);
                        File.AppendAllLines(calibrationLogFile, new[] { DateTime.Now.ToString() + string.Format(StringTableLoader.GetString(5564), angle) });
                        // The settings JSON was loaded before the range check and is rewritten
                        // whole with indentation, replacing only the entry under the table key
                        // with the angle in degrees.
                        settings[StringTableLoader.GetString(5460)] = angle;
                        string output = JsonConvert.SerializeObject(settings, Formatting.Indented);
                        File.WriteAllText(settingsPath, output);
                        // This 2-second pause blocks the timer handler thread before Flatness is
                        // started on a separate task.
                        Thread.Sleep(2000);
                        Task.Run(() => Flatness(false));
                        break;
                    }
                }
            }

            // This check clears currentStep so the step buttons become usable again, and it is
            // evaluated even on the tick that just completed the step.
            if (rotationStopwatch.Elapsed.TotalSeconds > 30)
            {
                myScanner.WaitBatchReady = false;
                Instruction = StringTableLoader.GetString(5489);
                InstructionColor = StringTableLoader.GetString(4672);
                File.AppendAllLines(calibrationLogFile, new[] { DateTime.Now.ToString() + StringTableLoader.GetString(5376) });
                currentStep = CalibrationStep.None;
            }
        }

        // System calibration monitoring: progress text depends on whether lines are still
        // arriving, and the completion handling below depends on the recipe path and the
        // calibration file check.
        if (currentStep == CalibrationStep.System)
        {
            // With more than 10 lines, isScanning chooses between the scanning text and the
            // waiting text.
            if (!myScanner.WaitBatchReady && myScanner.LineCount > 10)
            {
                if (isScanning)
                {
                    Instruction = StringTableLoader.GetString(4737);
                    InstructionColor = StringTableLoader.GetString(4776);
                }
                else
                {
                    Instruction = StringTableLoader.GetString(5398);
                    InstructionColor = StringTableLoader.GetString(4776);
                }
            }

            if (myScanner.WaitBatchReady)
            {
                // System is recorded as completed before the outcome is judged, so the
                // System-gated commands stay enabled even after a discard.
                lastCompletedStep = currentStep;
                myScanner.WaitBatchReady = false;
                // A recipe path ending in the table's suffix starts another system calibration
                // pass instead of evaluation, and currentStep stays System.
                if (AppServices.Settings.RecipePath.EndsWith(StringTableLoader.GetString(5314)))
                {
                    Task.Run(() => StartSystemCalibration());
                }
                else if (HasValidSystemCalibration())
                {
                    currentStep = CalibrationStep.None;
                    Instruction = defaultInstruction;
                    CommandManager.InvalidateRequerySuggested();
                    string message = StringTableLoader.GetString(5347);
                    // The message must be shown on the UI thread; from the timer's pool thread
                    // Invoke marshals it and blocks this tick until the box closes.
                    if (System.Windows.Application.Current.Dispatcher.CheckAccess())
                    {
                        MessageService.Show(message, "", null);
                    }
                    else
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => MessageService.Show(message, "", null)));
                    }
                    File.AppendAllLines(calibrationLogFile, new[] { DateTime.Now.ToString() + StringTableLoader.GetString(5262) });
                }
                else
                {
                    // Invoke runs the discard on the UI thread and blocks the timer thread until
                    // its error box closes.
                    System.Windows.Application.Current.Dispatcher.Invoke(DiscardCalibrationData);
                }
            }
        }

        // Stored last so the next tick's isScanning compares against the count at the end of this
        // tick.
        lastLineCount = myScanner.LineCount;
    }

    /// <summary>
    /// Deletes the first head's system calibration Z file when it exists, ignoring access-denied
    /// errors, then shows an error box and returns the view model to idle.
    /// </summary>
    private void DiscardCalibrationData()
    {
        var heads = myScanner.Recipe.Heads;
        string calibrationFile = heads != null ? heads.First().Value.BatchParameters?.SystemCalibrationZ : null;
        try
        {
            // A null path, from missing heads or batch parameters, skips the delete but still
            // shows the error and resets the step.
            if (calibrationFile != null && File.Exists(calibrationFile))
            {
                File.Delete(calibrationFile);
            }
        }
        catch (UnauthorizedAccessException)
        {
        }
        // Runs on the UI thread because the timer dispatches it there, so showing the message box
        // here is allowed.
        MessageService.Show(StringTableLoader.GetString(5288), StringTableLoader.GetString(5227), new FSMessageBoxOptions { Severity = FSMessageSeverity.Error });
        currentStep = CalibrationStep.None;
    }

    /// <summary>
    /// Numeric order is part of the contract: the CanRun properties compare lastCompletedStep with
    /// &gt;=, so reordering these values changes which commands unlock.
    /// </summary>
    private enum CalibrationStep
    {
        None = 0,
        HeadRotation = 1,
        Flatness = 2,
        Height = 3,
        System = 4
    }
}
