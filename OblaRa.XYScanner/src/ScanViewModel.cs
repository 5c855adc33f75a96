/*
 * Wraps one camera handle for the height-preview screen. It turns camera settings, frame counts
 * and scan data into bindable properties and events for a HeightAdjustmentView. StartScan calls
 * Initialize, which registers the profile and line callbacks and starts two DispatcherTimers: a
 * 500 ms one that polls the acquired-frame count to pick the saturation label and to step the LED
 * search through CurrentStage, and a 200 ms one that redraws the graph. _warmUpFrames is counted
 * down only by the line callbacks, and the profile callback waits on that same counter.
 * ApplySurface swaps between per-layer line callbacks and the profile-plus-line pair, pausing
 * grabbing around the swap when the camera reports it is running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using OblaRa.FsApiNet.Model;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.View.Converters;
using OblaRa.XYScanner.ViewModel;
using NLog;
using PilotSDK.Model;

internal class ScanViewModel : ViewModelBase, INotifyPropertyChanged
{
    /// <summary>
    /// Raised with the LED value when the saturation search ends, either on reaching Complete with
    /// no frames or when the value read exceeds 2000.
    /// </summary>
    public event LedDurationChangedEvent LedDurationChanged;
    public event LineDataHandler LineDataReceived;

    /// <summary>
    /// isShiftDown is not supplied by the camera; LineDataCallback samples it on the view's
    /// dispatcher just before raising LineDataReceived.
    /// </summary>
    public delegate void LineDataHandler(int lineIndex, float[] intensities, float[] positions, int pointCount, double timestamp, FsApi.Header header, bool isShiftDown);

    /// <summary>
    /// One FsApi instance per view model; every camera call in this class passes cameraId with it.
    /// </summary>
    internal readonly FsApi api;
    internal readonly string cameraId;

    private string _findSaturation;

    private bool _isNoSignalMessageVisible;
    private bool _isOutOfRangeMessageVisible;

    readonly MicrometerToUnitConverter _micToUnit = new MicrometerToUnitConverter();

    private Logger Logger => AppServices.Logger;

    private readonly Scanner _scanner;
    /// <summary>
    /// Reads the id of the camera at index 0 into a 100-character buffer, passing the buffer's
    /// capacity as the length limit; the id is fixed for the lifetime of this object.
    /// </summary>
    public ScanViewModel(Scanner scanner)
    {
        _scanner = scanner;
        api = new FsApi();
        StringBuilder cameraIdBuilder = new StringBuilder(100);
        PilotCoreApi.GetCameraId(0, cameraIdBuilder, cameraIdBuilder.Capacity);
        cameraId = cameraIdBuilder.ToString();
    }

    /// <summary>
    /// Passing the view that is already set returns early, so the chart is not recreated and
    /// OnRangeChanged is not subscribed a second time.
    /// </summary>
    public void SetHeightView(HeightAdjustmentView heightView)
    {
        if (HeightView == heightView) return;

        HeightView = heightView;
        HeightView.CreateChart();
        HeightView.RangeChangedEvent += OnRangeChanged;
    }

    /// <summary>
    /// Raises PropertyChanged with a name taken from the string table rather than this method's own
    /// name.
    /// </summary>
    public void OnRangeChanged()
    {
        OnPropertyChanged(StringTableLoader.GetString(2062));
    }

    /// <summary>
    /// Gives the stage back the preview's own height view after a dialog borrowed it; without one
    /// the borrowed view keeps receiving, since the callbacks do not check for null.
    /// </summary>
    public void DetachHeightAdjustmentView()
    {
        // Unsubscribes before swapping; if the report holds no view, HeightView stays the same
        // object but no longer forwards range changes here.
        HeightView.RangeChangedEvent -= OnRangeChanged;
        if (AppServices.Report.heightAdjustmentView != null)
            HeightView = AppServices.Report.heightAdjustmentView;
    }

    public HeightAdjustmentView HeightView { get; set; }
    /// <summary>
    /// The absolute difference keeps the height positive even if the visible Y limits are reversed,
    /// e.g. VisibleYMax -30 and VisibleYMin 20 give 50; with no view the height is 0.
    /// </summary>
    public string PreviewHeight => string.Format(StringTableLoader.GetString(2163), HeightView == null ? 0d : Math.Abs(HeightView.VisibleYMax - HeightView.VisibleYMin), _micToUnit.GetUnitLabel());

    private PilotCore _pilotCore = new PilotCore();

    private double _heightOffset;
    public double HeightOffset
    {
        get => _heightOffset;
        set
        {
            // Equal values return early so bindings are not notified for no change.
            if (value.Equals(_heightOffset)) return;
            _heightOffset = value;
            OnPropertyChanged(StringTableLoader.GetString(2072));
        }
    }

    private double _heightScale;
    public double HeightScale
    {
        get => _heightScale;
        set
        {
            if (value.Equals(_heightScale)) return;
            _heightScale = value;
            OnPropertyChanged(StringTableLoader.GetString(2069));
        }
    }

    private double _bandStart;
    public double LowerBandLimit
    {
        get => _bandStart;
        set
        {
            // No equality check: each set pushes both current limits to the view and raises two
            // notifications, even for the same value.
            _bandStart = value;
            HeightView?.SetBandLimits(_bandStart, _bandEnd);
            OnPropertyChanged(StringTableLoader.GetString(2082));
            OnPropertyChanged(StringTableLoader.GetString(2085));
        }
    }

    private double _bandEnd;
    public double UpperBandLimit
    {
        get => _bandEnd;
        set
        {
            // Mirrors LowerBandLimit, so the view always receives the stored lower limit together
            // with the new upper one.
            _bandEnd = value;
            HeightView?.SetBandLimits(_bandStart, _bandEnd);
            OnPropertyChanged(StringTableLoader.GetString(2103));
            OnPropertyChanged(StringTableLoader.GetString(3018));
        }
    }

    private double _range;
    public double ZRange
    {
        get => _range;
        set
        {
            // Three dependent names are notified before the view recomputes its zoom from the new
            // range.
            _range = value;
            OnPropertyChanged(StringTableLoader.GetString(3012));
            OnPropertyChanged(StringTableLoader.GetString(3037));
            OnPropertyChanged(StringTableLoader.GetString(3024));
            HeightView?.UpdateZoom();
        }
    }

    private double _framesReceivedFreq;

    public double FramesReceivedFreq
    {
        get => _framesReceivedFreq;
        set
        {
            _framesReceivedFreq = value;
            OnPropertyChanged(StringTableLoader.GetString(3051));
        }
    }

    private string _saturationLevel;
    public string SaturationLevel
    {
        get => _saturationLevel;
        set
        {
            if (value.Equals(_saturationLevel)) return;

            _saturationLevel = value;
            OnPropertyChanged(StringTableLoader.GetString(3064));
        }
    }

    public string FindSaturation
    {
        get => _findSaturation;
        set
        {
            if (value.Equals(_findSaturation)) return;
            _findSaturation = value;
            OnPropertyChanged(StringTableLoader.GetString(2952));
        }
    }

    public bool IsNoSignalMessageVisible
    {
        get => _isNoSignalMessageVisible;
        set
        {
            if (value == _isNoSignalMessageVisible) return;
            _isNoSignalMessageVisible = value;
            OnPropertyChanged(StringTableLoader.GetString(2969));
        }
    }

    public bool IsOutOfRangeMessageVisible
    {
        get => _isOutOfRangeMessageVisible;
        set
        {
            if (value == _isOutOfRangeMessageVisible) return;
            _isOutOfRangeMessageVisible = value;
            OnPropertyChanged(StringTableLoader.GetString(2976));
        }
    }

    /// <summary>
    /// Changes the led intensity by the given step and returns the new intensity.
    /// </summary>
    /// <param name="newDecrease">the change in the led intensity</param>
    private double FindSaturationMethod(double newDecrease)
    {
        // The LED value is read through AppServices.Stage but written back through this instance's
        // WriteDoubleParameters.
        List<KeyValuePair<string, double>> parametersToGet = new List<KeyValuePair<string, double>>();

        parametersToGet.Add(new KeyValuePair<string, double>(StringTableLoader.GetString(2893), 0));

        var value = AppServices.Stage.ReadDoubleParameters(parametersToGet)[0].Value;

        // Above 2000 the search stops: the stage returns to Idle, the read value is reported and
        // nothing is written.
        if (value > 2000)
        {
            CurrentStage = FindStage.Idle;
            LedDurationChanged?.Invoke(value);
            return value;
        }

        parametersToGet.Clear();

        // Example: a value of 500 with a step of 10 writes and returns 510; a step of -0.1 writes
        // 499.9; a step of 0 writes nothing and returns 500 unchanged.
        double newVal = value + newDecrease;
        if (Math.Abs(newDecrease) > 0.01)
        {
            parametersToGet.Add(new KeyValuePair<string, double>(StringTableLoader.GetString(2893), newVal));

            WriteDoubleParameters(parametersToGet);
        }
        return newVal;
    }

    private DispatcherTimer _frameTimer;
    private DispatcherTimer _graphTimer;

    /// <summary>
    /// Stops any timers from an earlier call before replacing them, so repeated scans do not leave
    /// extra timers ticking.
    /// </summary>
    void Initialize()
    {
        _frameTimer?.Stop();
        _graphTimer?.Stop();

        var apiReturnCode = api.SetProfileCallback(cameraId, Callback);
        api.SetLineCallback(cameraId, 0, LineDataCallback);
        // Resetting to All means a following ApplySurface(All, …) returns at once without touching
        // the callbacks.
        _surfaceType = SurfaceType.All;

        DispatcherTimer frameTimer = new DispatcherTimer();//checks if frames are getting acquired
        frameTimer.Tick += LookForNewFrames;
        frameTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
        frameTimer.Start();
        _frameTimer = frameTimer;

        // Redraw timer; each tick calls UpdateGraphData, which needs HeightView to be set.
        DispatcherTimer timr = new DispatcherTimer();
        timr.Tick += UpdateGraphData;
        timr.Interval = new TimeSpan(0, 0, 0, 0, 200);
        timr.Start();
        _graphTimer = timr;
    }

    /// <summary>
    /// LookForNewFrames moves the search Coarse → Fine → Complete → Idle; FindSaturationMethod can
    /// also drop it to Idle.
    /// </summary>
    internal enum FindStage
    {
        Idle,
        Coarse,
        Fine,
        Complete,
        Standard,
        High
    }

    /// <summary>
    /// Starts at 100 and is reset to 10 by StartScan; only the line callbacks decrement it, and the
    /// profile callback just waits for it to reach zero.
    /// </summary>
    int _warmUpFrames = 100;

    private double _pFps;
    Stopwatch _stopWatch;
    double _previousElapsedMilliseconds;
    /// <summary>
    /// Profile frames counted since the last rate measurement; reset every 100 frames.
    /// </summary>
    int numOfframesRecievedSinceTimeframed;

    SurfaceType _surfaceType;

    /// <summary>
    /// Last layer count applied for each surface type, used by ApplySurface to skip calls that
    /// change nothing.
    /// </summary>
    private int _numLayersTop = 1;
    private int _numLayersBottom = 1;
    private int _numLayersBrightest = 1;

    internal FindStage CurrentStage { get; set; }

    /// <summary>
    /// This callback is used to calculate camera FPS (and to understand the camera state)
    /// </summary>
    /// <param name="pointCloud"></param>
    /// <param name="header"></param>
    void Callback(IList<FsApi.Point> pointCloud, FsApi.Header header)
    {
        // Returns without decrementing, so profile frames are ignored until the line callbacks
        // have used up the warm-up count.
        if (_warmUpFrames > 0)
        {
            return;
        }

        // The stopwatch starts lazily on the first frame after warm-up;
        // _previousElapsedMilliseconds starts at 0 for the first window.
        if (_stopWatch == null)
        {
            _stopWatch = new Stopwatch();
            _stopWatch.Start();
            numOfframesRecievedSinceTimeframed = 0;
        }

        if (numOfframesRecievedSinceTimeframed >= 100)
        {
            // Example: 100 frames arriving 2000 ms after the previous measurement give 100 / 2.0 =
            // 50 frames per second.
            _pFps = numOfframesRecievedSinceTimeframed / ((_stopWatch.ElapsedMilliseconds - _previousElapsedMilliseconds) / 1000.0);

            _previousElapsedMilliseconds = _stopWatch.ElapsedMilliseconds;

            FramesReceivedFreq = Math.Round(_pFps);
            numOfframesRecievedSinceTimeframed = 0;

            if (_pFps < 1)
            {
                FramesReceivedFreq = 0;
            }

            // The empty-cloud check runs only on measurement frames, once every 100 frames.
            if (pointCloud.Count == 0)
            {
                //There is no valid signals
                SaturationLevel = StringTableLoader.GetString(2903);
            }
        }
        // Incremented after a reset as well, so the reset frame counts toward the next window of
        // 100.
        numOfframesRecievedSinceTimeframed++;

        // Runs on the camera's callback thread with no dispatch, and requires HeightView to be
        // set.
        HeightView.CopyPoints(pointCloud);
    }

    void LineDataCallback(int lineIndex, float[] intensities, float[] positions, int pointCount, double timestamp, FsApi.Header header)
    {
        // Shares the warm-up counter with LineCallback, so either line callback shortens the
        // warm-up.
        if (_warmUpFrames > 0)
        {
            _warmUpFrames--;
            return;
        }

        // Without subscribers nothing is queued on the dispatcher.
        if (LineDataReceived == null)
        {
            return;
        }

        // The shift state is read inside the queued action, so it reflects the keyboard when the
        // UI thread runs it, not when the line arrived.
        HeightView?.Dispatcher?.BeginInvoke(new Action(() =>
        {
            bool isShiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            // Checked again because StopGrabbing can clear the subscribers after this action was
            // queued.
            LineDataReceived?.Invoke(lineIndex, intensities, positions, pointCount, timestamp, header, isShiftDown);
        }));
    }

    /// <summary>
    /// Per-layer callback registered by ApplySurface; it copies straight into the view on the
    /// callback thread.
    /// </summary>
    void LineCallback(int index, float[] cloud, float[] res, int length, double timestamp, FsApi.Header header)
    {
        if (_warmUpFrames > 0)
        {
            _warmUpFrames--;
            return;
        }

        HeightView.CopyLinePoints(index, cloud, res, length, timestamp, header);
    }


    /// <summary>
    /// Only the keys are used. A key whose read returns a non-zero status is skipped, so the output
    /// can be shorter than the input and positions may not line up.
    /// </summary>
    public List<KeyValuePair<string, double>> ReadDoubleParameters(IEnumerable<KeyValuePair<string, double>> inputParameters)
    {
        List<KeyValuePair<string, double>> output = new List<KeyValuePair<string, double>>();
        foreach (var p in inputParameters)
        {
            try
            {
                double val;
                if (api.GetParameter(cameraId, p.Key, out val) != 0)
                    continue;
                output.Add(new KeyValuePair<string, double>(p.Key, val));
            }
            catch (Exception e)
            {
                // A failing key is logged to the console and the loop continues with the next key.
                Console.WriteLine(e);
            }
        }
        return output;
    }

    /// <summary>
    /// Integer counterpart of ReadDoubleParameters, with the same skip-on-failure behaviour.
    /// </summary>
    public List<KeyValuePair<string, int>> ReadIntParameters(IEnumerable<KeyValuePair<string, int>> inputParameters)
    {
        List<KeyValuePair<string, int>> output = new List<KeyValuePair<string, int>>();
        foreach (var p in inputParameters)
        {
            try
            {
                int val;
                if (api.GetParameter(cameraId, p.Key, out val) != 0)
                    continue;
                output.Add(new KeyValuePair<string, int>(p.Key, val));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        return output;
    }


    /// <summary>
    /// A null list does nothing; each key is written on its own and the status codes from
    /// SetParameter are ignored.
    /// </summary>
    public void WriteDoubleParameters(IEnumerable<KeyValuePair<string, double>> parameters)
    {
        if (parameters == null)
            return;

        foreach (var p in parameters)
        {
            try
            {
                api.SetParameter(cameraId, p.Key, p.Value);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }

    public void WriteIntParameters(IEnumerable<KeyValuePair<string, int>> parameters)
    {
        if (parameters == null)
            return;

        foreach (var p in parameters)
        {
            // A key matching this string-table name is also copied to the raw-image threshold
            // before the camera write, even if that write then fails.
            if (p.Key == StringTableLoader.GetString(2901))
                AppServices.RawImage.Threshold = p.Value;

            try {
                api.SetParameter(cameraId, p.Key, p.Value);
            }
            catch (Exception e) {
                Console.WriteLine(e);
            }
        }
    }

    public void WriteStringParameters(IEnumerable<KeyValuePair<string, string>> parameters)
    {
        if (parameters == null)
            return;

        foreach (var p in parameters)
        {
            try
            {
                api.SetParameter(cameraId, p.Key, p.Value);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

        }
    }


    /// <summary>
    /// The position in the list is the layer index, so entry i is written to layer i; a null list
    /// gives no iterations because the comparison with a null count is false.
    /// </summary>
    public void WriteLayerIntParameters(List<KeyValuePair<string, int>> parameters)
    {
        for (var i = 0; i < parameters?.Count; i++)
        {
            try
            {
                api.SetLayerParameter(cameraId, i, parameters[i].Key, parameters[i].Value);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }


    public void WriteLayerDoubleParameters(List<KeyValuePair<string, double>> parameters)
    {
        for (var i = 0; i < parameters?.Count; i++)
        {
            try
            {
                // The layer API takes floats here, so the values lose double precision.
                api.SetLayerParameter(cameraId, i, parameters[i].Key, (float)parameters[i].Value);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }

    /// <summary>
    /// Returns true only on an Ok status; result holds whatever the API wrote.
    /// </summary>
    public bool TryGetSupport(string param, out bool result)
    {
        return api.GetParameterSupport(cameraId, param, out result) == CameraStatusCode.Ok;
    }

    public bool TryGetDouble(string param, out double result)
    {
        return api.GetParameter(cameraId, param, out result) == CameraStatusCode.Ok;
    }

    public bool TryGetInt(string param, out int result)
    {
        return api.GetParameter(cameraId, param, out result) == CameraStatusCode.Ok;
    }


    /// <summary>
    /// The arguments are not used. The camera reports the width, the height is fixed at 1088, and
    /// the work is queued on the view's dispatcher.
    /// </summary>
    public void RefreshSensorPixels(string param, int old, int @new)
    {
        HeightView?.Dispatcher?.BeginInvoke(new Action(() =>
        {
            int width;
            api.GetParameter(cameraId, StringTableLoader.GetString(3463), out width);
            HeightView.SetSensorPixels(width, 1088);

            HeightView.ZoomToLimits();
        }));
    }

    public void RestartGrabbing(int newValue, int resumeValue)
    {
        // Stop, wait 200 ms, then set the first parameter to 0, write newValue, and set the first
        // parameter to resumeValue before grabbing again. This blocks the calling thread for the
        // wait.
        var apiReturnCode = api.StopGrabbing(cameraId);

        const int sleepTime = 200;

        Thread.Sleep(sleepTime);

        var ccRet = api.SetParameter(cameraId, StringTableLoader.GetString(2919), 0);
        api.SetParameter(cameraId, StringTableLoader.GetString(2929), newValue);
        api.SetParameter(cameraId, StringTableLoader.GetString(2919), resumeValue);

        api.StartGrabbing(cameraId);
        // Unlike RefreshSensorPixels, this zooms on the calling thread rather than through the
        // view's dispatcher.
        HeightView.ZoomToLimits();
    }

    public void StartScan(int expTime, int binning)
    {
        // Without a recipe the scan does not start and no state changes.
        if (_scanner.Recipe == null)
        {
            return;
        }
        var readResult = PilotCoreApi.ReadFscgFile(string.Empty);

        const int sleepTime = 100;

        Thread.Sleep(sleepTime);

        // The scanner's callbacks are removed before this class registers its own in Initialize.
        _scanner.RemoveCallBacks();

        HeightView?.Dispatcher?.BeginInvoke(new Action(() =>
        {
            int width;
            api.GetParameter(cameraId, StringTableLoader.GetString(3475), out width);
            HeightView.SetSensorPixels(width, 1088);

            HeightView.ZoomToLimits();
        }));

        // With no sensors the cursor is reset and the error logged before any timers or callbacks
        // are created.
        if (PilotCoreApi.GetSensorCount() == 0)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            Logger.Error(StringTableLoader.GetString(2828));
            return;
        }

        // Only 10 line frames are skipped after a scan start, against 100 for the first start.
        _warmUpFrames = 10;

        // Each call creates two new timers and registers the callbacks again. Earlier timers are
        // stopped first.
        Initialize();

        HeightView.MaxZoomX = _scanner.CameraWidth;

        // Three camera parameters are set before grabbing starts; their status codes are ignored.
        api.SetParameter(cameraId, StringTableLoader.GetString(2835), 1);
        api.SetParameter(cameraId, StringTableLoader.GetString(2863), 100);
        api.SetParameter(cameraId, StringTableLoader.GetString(2872), 1);

        var grabbing = api.StartGrabbing(cameraId);

        // A failed start is only logged; the timers and callbacks stay active.
        if (grabbing != CameraStatusCode.Ok)
        {
            Logger.Error(StringTableLoader.GetString(2868));
        }
    }

    /// <summary>
    /// Shared start path for UnlockCameraTriggering; failure is logged, not thrown.
    /// </summary>
    public void BeginGrabbing()
    {
        if (api.StartGrabbing(cameraId) != CameraStatusCode.Ok)
        {
            Logger.Error(StringTableLoader.GetString(2782));
        }
    }

    /// <summary>
    /// Pauses grabbing while a camera parameter changes, without dropping the line subscribers.
    /// </summary>
    public void LockAndTrigger()
    {
        api.StopGrabbing(cameraId);
    }

    /// <summary>
    /// Pairs with LockAndTrigger; it only restarts grabbing and does not register callbacks again.
    /// </summary>
    public void UnlockCameraTriggering()
    {
        BeginGrabbing();
    }

    /// <summary>
    /// All LineDataReceived subscribers are cleared even when stopping fails, so callers must
    /// subscribe again after the next start.
    /// </summary>
    public void StopGrabbing()
    {
        var apiReturnCode = api.StopGrabbing(cameraId);

        if (apiReturnCode != CameraStatusCode.Ok)
        {
            Logger.Error(StringTableLoader.GetString(2790));
        }

        LineDataReceived = null;
    }

    /// <summary>
    /// Does nothing without a view. Example: Top with 3 layers when Top with 3 is already active
    /// returns at once, while Top with 2 continues; All when All is active always returns.
    /// </summary>
    public void ApplySurface(SurfaceType surfaceType, int numLayers)
    {
        if (HeightView == null)
        {
            return;
        }

        if (surfaceType == _surfaceType)
        {
            switch (surfaceType)
            {
                case SurfaceType.Brightest:
                    if (numLayers == _numLayersBrightest) return;
                    break;
                case SurfaceType.Top:
                    if (numLayers == _numLayersTop) return;
                    break;
                case SurfaceType.Bottom:
                    if (numLayers == _numLayersBottom) return;
                    break;
                case SurfaceType.All:
                    return;
            }
        }

        // The started flag decides both whether to pause here and whether to restart after the
        // swap.
        var status = api.GetParameter(cameraId, StringTableLoader.GetString(2696), out int started);
        if (started != 0)
        {
            //We stop grabbing in order to make a change
            api.StopGrabbing(cameraId);
            Thread.Sleep(100);
        }

        HeightView.ResetSurfaces(numLayers, surfaceType.ToString());

        // Layer surfaces remove both callbacks, set the sort order and register LineCallback for
        // layers 0 to numLayers-1; zero or negative layers register none.
        switch (surfaceType)
        {
            case SurfaceType.Brightest:
                _numLayersBrightest = numLayers;
                api.RemoveLineCallback(cameraId);
                api.RemoveProfileCallback(cameraId);
                api.SetLineSortingOrder(cameraId, SortingOrder.bright_first);

                for (var i = 0; i < _numLayersBrightest; i++)
                {
                    api.SetLineCallback(cameraId, i, LineCallback);
                }

                break;
            case SurfaceType.Top:
                _numLayersTop = numLayers;
                api.RemoveLineCallback(cameraId);
                api.RemoveProfileCallback(cameraId);
                api.SetLineSortingOrder(cameraId, SortingOrder.top_first);

                for (int i = 0; i < _numLayersTop; i++)
                {
                    api.SetLineCallback(cameraId, i, LineCallback);
                }

                break;
            case SurfaceType.Bottom:
                _numLayersBottom = numLayers;
                api.RemoveLineCallback(cameraId);
                api.RemoveProfileCallback(cameraId);
                api.SetLineSortingOrder(cameraId, SortingOrder.bottom_first);

                for (int i = 0; i < _numLayersBottom; i++)
                {
                    api.SetLineCallback(cameraId, i, LineCallback);
                }

                break;
            default:
                // Other types remove only the line callbacks, then register the profile callback
                // and the layer-0 line-data callback again, as Initialize does.
                api.RemoveLineCallback(cameraId);

                api.SetProfileCallback(cameraId, Callback);
                api.SetLineCallback(cameraId, 0, LineDataCallback);
                break;
        }

        // Stored after the swap, so the next call compares against the surface type actually
        // applied.
        _surfaceType = surfaceType;

        if (started != 0)
            api.StartGrabbing(cameraId);

        // Any non-negative layer count, 0 included, marks the view as showing layers.
        HeightView.IsLayers = numLayers >= 0;

        _ = Task.Delay(500);

        HeightView.IsIntensity = HeightView.IsIntensity;
    }

    /// <summary>
    /// The integers are cast straight to the API enums, so callers must pass their underlying
    /// values.
    /// </summary>
    public void SetPeakDetection(int materialType, int detectionSensitivity, double SaturationLevelSP)
    {
        api.SetParameter(cameraId, StringTableLoader.GetString(2695), SaturationLevelSP);
        api.SetPeakDetectionParameters(cameraId, (MaterialType)materialType, (DetectionSensitivity)detectionSensitivity);
    }

    public void ReadLayerLimits(out int posX, out int posY, out int width, out int height)
    {
        // Defaults are 16 for posX, posY and width and 17 for height, used whenever a read does
        // not return Ok.
        posY = width = 16;

        if (api.GetParameter(cameraId, StringTableLoader.GetString(2731), out posX) != CameraStatusCode.Ok)
            posX = 16;

        bool isSupported;
        api.GetParameterSupport(cameraId, StringTableLoader.GetString(2747), out isSupported);
        // When the parameter is supported, posY and width come from two camera parameters;
        // otherwise width comes from a third one and posY keeps its default of 16.
        if (isSupported)
        {
            int supportedValue;
            if (api.GetParameter(cameraId, StringTableLoader.GetString(2747), out supportedValue) == CameraStatusCode.Ok)
                posY = supportedValue;

            int widthValue;
            if (api.GetParameter(cameraId, StringTableLoader.GetString(2628), out widthValue) == CameraStatusCode.Ok)
                width = widthValue;
        }
        else
        {
            if (api.GetParameter(cameraId, StringTableLoader.GetString(2687), out width) != CameraStatusCode.Ok)
                width = 16;
        }

        if (api.GetParameter(cameraId, StringTableLoader.GetString(2562), out height) != CameraStatusCode.Ok)
            height = 17;
    }

    #region Property Bindings

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Callers in this class pass names from the string table explicitly, so CallerMemberName is
    /// not used by them.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    /// <summary>
    /// Skipped entirely while the raw image is enabled. FindSaturation is cleared on every tick and
    /// set again only by a search step.
    /// </summary>
    void LookForNewFrames(object sender, EventArgs e)
    {
        if (AppServices.Measure.IsRawImageEnabled)
        {
            return;
        }
        int acqFrames;
        var status = api.GetParameter(cameraId, StringTableLoader.GetString(2588), out acqFrames);
        FindSaturation = "";
        // Zero frames: Coarse raises the LED by 10 and Fine by 1 and return while keeping their
        // stage; Complete reports the current value and goes Idle.
        if (acqFrames == 0)
        {
            SaturationLevel = StringTableLoader.GetString(2595);
            switch (CurrentStage)
            {
                case FindStage.Coarse:
                    {
                        FindSaturation = string.Format(StringTableLoader.GetString(2621), FindSaturationMethod(10));
                        Thread.Sleep(300);
                        return;
                    }
                case FindStage.Fine:
                    {
                        FindSaturation = string.Format(StringTableLoader.GetString(2621), FindSaturationMethod(1));
                        Thread.Sleep(100);
                        return;
                    }
                case FindStage.Complete:
                    CurrentStage = FindStage.Idle;
                    LedDurationChanged?.Invoke(FindSaturationMethod(0));
                    break;
            }
        }
        else
        {
            // The label is chosen by frame-count bands below 200, 1000, 10000 and 50000; at 50000
            // or more the previous label stays.
            if (acqFrames < 200)
            {
                SaturationLevel = StringTableLoader.GetString(3579);
            }
            else if (acqFrames < 1000)
            {
                SaturationLevel = StringTableLoader.GetString(3583);
            }
            else if (acqFrames < 10000)
            {
                SaturationLevel = StringTableLoader.GetString(3574);
            }else if (acqFrames < 50000)
            {
                SaturationLevel = StringTableLoader.GetString(3465);
            }
        }

        // Frames present: Coarse backs off by 9 into Fine, and Fine moves to Complete. Example:
        // 500 → 510 → 520, frames at 530 → 521, no frames → 522, frames at 523 → 522.9.
        switch (CurrentStage)
        {
            case FindStage.Coarse:
                {
                    CurrentStage = FindStage.Fine;
                    FindSaturation = string.Format(StringTableLoader.GetString(2621), FindSaturationMethod(-9));
                    Thread.Sleep(300);
                    return;
                }
            case FindStage.Fine:
                CurrentStage = FindStage.Complete;
                break;
        }

        // While frames keep arriving, Complete lowers the LED by 0.1 each tick until a tick sees
        // zero frames and ends the search.
        if (CurrentStage == FindStage.Complete)
        {
            FindSaturation = string.Format(StringTableLoader.GetString(2621), FindSaturationMethod(-0.1));
        }
    }

    /// <summary>
    /// Redraws on every 200 ms tick; requires HeightView to be set.
    /// </summary>
    void UpdateGraphData(object sender, EventArgs e)
    {
        HeightView.UpdateGraph();
    }
}
