/*
 * Drives one step of a sensor-to-mirror positioning dialog. Initialize binds the view, sets the
 * calibration settings and subscribes OnScanData to the stage's line data. Every 100th scan line
 * is checked in a way that depends on the mirror mode: groove mode looks for a height step that
 * marks the groove center, and the other modes test the average height against a band. The results
 * are stored in shared fields that gate the commands: checkGroove lets Next close the dialog, and
 * checkConvex lets MoveToCenter run. Next (when the check passed) and Cancel raise Completed and
 * unsubscribe from the line data.
 */
using OblaRa.FsApiNet.Model;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View;
using JalteVia.View;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using PilotSDK.Model;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;

namespace OblaRa.XYScanner.ViewModel
{
    /// <summary>
    /// MirrorPositionViewModel.
    /// </summary>
    internal class MirrorPositionViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region variables
        /// <summary>
        /// Backing delegate for Completed; it is changed only through the compare-exchange loops in
        /// the add and remove accessors.
        /// </summary>
        CompletedHandler _Completed;
        MirrorPositionView _SensorPositionView;
        /// <summary>
        /// Taken from ScannerLink.GetInstance in the constructor; every stage position read and
        /// move in this class goes through it.
        /// </summary>
        private readonly ScannerLink moco_UI;
        private readonly Scanner m_scanner;
        /// <summary>
        /// Selects both the evaluation OnScanData runs and the resource texts shown; any mode other
        /// than Groove or SmallMirror uses the third, fallback branch.
        /// </summary>
        private readonly MirrorMode m_mode;
        private ICommand _next;
        private ICommand _Cancel;
        private ICommand _MoveToSmallMirror;
        private ICommand _MoveToCenter;
        private string _Description;
        private bool _AutoFitY;
        /// <summary>
        /// Only one line in this many is evaluated; CurrentProfileCount counts the lines received
        /// since the last evaluation.
        /// </summary>
        private const int ProfileDataInterval = 100;
        private int CurrentProfileCount = 0;

        #endregion variables

        #region event-handler

        /// <summary>
        /// Occurs when [completed].
        /// </summary>
        public event CompletedHandler Completed
        {
            add
            {
                CompletedHandler _Old = _Completed;
                CompletedHandler _New;
                do
                {
                    // Delegate.Combine with a null current list returns the added handler itself,
                    // so the first subscriber becomes the whole list.
                    _New = (CompletedHandler)System.Delegate.Combine(_Old, value);
                    _Old = System.Threading.Interlocked.CompareExchange<CompletedHandler>(ref _Completed, _New, _Old);
                } while (_New != _Old);
            }

            remove
            {
                CompletedHandler _Old = _Completed;

                CompletedHandler _New;
                do
                {
                    // Delegate.Remove returns null once the last handler is gone, and the
                    // null-conditional invokes in Next and Cancel then do nothing.
                    _New = (CompletedHandler)System.Delegate.Remove(_Old, value);
                    _Old = System.Threading.Interlocked.CompareExchange<CompletedHandler>(ref _Completed, _New, _Old);
                } while (_New != _Old);
            }
        }

        #endregion event-handler

        #region properties

        /// <summary>
        /// Gets or sets the mirror position view.
        /// </summary>
        /// <value>
        /// The mirror position view.
        /// </value>
        public MirrorPositionView MirrorPosition
        {
            get { return _SensorPositionView; }
            set { _SensorPositionView = value; }
        }

        #endregion properties

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MirrorPositionViewModel"/> class.
        /// </summary>
        /// <param name="scanner">The scanner.</param>
        /// <param name="mode">The mirror mode.</param>
        public MirrorPositionViewModel(Scanner scanner, MirrorMode mode)
        {
            // Only stores dependencies; no view exists until Initialize is called, and Next and
            // SyncPanelHeight dereference MirrorPosition.
            m_scanner = scanner;
            moco_UI = ScannerLink.GetInstance();
            m_mode = mode;
        }

        #endregion constructor

        #region method

        /// <summary>
        /// Binds the UI.
        /// </summary>
        /// <param name="v">The view.</param>
        public void Initialize(MirrorPositionView v)
        {
            MirrorPosition = v;
            AppServices.Calibration.MotorPanel = MirrorPosition.MotorControlView;
            AppServices.Calibration.IsPreviewRequested = false;
            AppServices.Calibration.IsFixedStep = true;
            // A fixed Y step of 1000 goes with IsFixedStep set just above.
            AppServices.Calibration.StepY = 1000;
            // Groove mode drives the Z motor for auto-Z; both other modes use the range motor.
            AppServices.Calibration.AutoZTarget = IsGrooveMode ? ScanMode.ZMotor : ScanMode.RangeMotor;
            MirrorPosition.MotorControlView.SetControlVisibility(false);

            // This subscription is removed only in Next on success and in Cancel, so a failed Next
            // keeps the analysis running.
            AppServices.Stage.LineDataReceived += new ScanViewModel.LineDataHandler(OnScanData);
        }

        public ICommand NextCommand
        {
            get
            {
                if (_next == null)
                {
                    // Created lazily on first get and cached; CanExecute always returns true, so
                    // the button is never disabled and Next checks validity itself.
                    _next = new RelayCommand(param => this.Next(), param => { return true; });
                }
                return _next;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (_Cancel == null)
                {
                    _Cancel = new RelayCommand(param => this.Cancel(), param => { return true; });
                }
                return _Cancel;
            }
        }

        public ICommand MoveToSmallMirrorCommand
        {
            get
            {
                if (_MoveToSmallMirror == null)
                {
                    _MoveToSmallMirror = new RelayCommand(param => this.MoveToSmallMirror(), param => { return true; });
                }
                return _MoveToSmallMirror;
            }
        }

       
        public ICommand MoveToCenterCommand
        {
            get
            {
                if (_MoveToCenter == null)
                {
                    _MoveToCenter = new RelayCommand(param => this.MoveToCenter(), param => { return true; });
                }
                return _MoveToCenter;
            }
        }      

        #endregion method

        #region property
        public bool IsGrooveMode => m_mode == MirrorMode.Groove;

        public bool IsSmallMirrorMode => m_mode == MirrorMode.SmallMirror;


        public string MoveToSmallMirrorText
        {
            get
            {
                // Chooses the start or end text from isAtSmallMirror, which MoveToSmallMirror
                // flips after each move.
                return !isAtSmallMirror ? (string)FindResource("MoveToCricmyorrorForStart") : (string)FindResource("MoveToCricmyorrorForEnd");
            }
        }

        public string Instruction
        {
            get
            {
                // Picks the instruction by mode: groove first, then small mirror, otherwise the
                // fallback text.
                if (IsGrooveMode)
                {
                    return (string)FindResource("FocusAdjustmentSetDirectionInstruction");
                }
                if (IsSmallMirrorMode)
                {
                    return (string)FindResource("StepLevelingSetDirectionInstruction");
                }
                return (string)FindResource("ImtoLevelingSetDirectionInstruction");
            }
        }

        public string GroupBoxMotorName
        {
            get
            {
                if (IsGrooveMode)
                {
                    return (string)FindResource("Groove_MotorsForConvexity");
                }
                return (string)FindResource("XYStageMotorsForZshift");
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description
        {
            get { return _Description; }
            // CallerMemberName makes the notified name "Description"; it is set from the scan
            // callback, the raw-profile callback and the command handlers.
            set { _Description = value; OnPropertyChanged(); }
        }

        public bool AutoFitY
        {
            get { return _AutoFitY; }
            set
            {
                _AutoFitY = value;
                // Forwards the flag to the height view at once, before change notification.
                AppServices.Stage.HeightView.SetAutoFitY(_AutoFitY);

                OnPropertyChanged("AutoFixY");
            }
        }

        #endregion property

        #region methods

        /// <summary>
        /// Sets the height range of the profile view.
        /// </summary>
        public void UpdateZRange()
        {
            // Groove and small-mirror modes take the scale and band from the scanner's sensor and
            // Z limits, while the third mode centers on the measuring range.
            bool isMirrorMoveMode = IsGrooveMode || IsSmallMirrorMode;
            AppServices.Stage.HeightOffset = isMirrorMoveMode ? m_scanner.SensorMinZ : 0;
            // Example for the third mode: if GetRangeMax returns 400, the scale and the upper band
            // limit are 400 / 2 × 1.5 = 300, with the offset and lower limit at 0.
            AppServices.Stage.HeightScale = isMirrorMoveMode ? m_scanner.SensorMaxZ : (Scanner.GetRangeMax() / 2d * 1.5);
            AppServices.Stage.LowerBandLimit = isMirrorMoveMode ? m_scanner.minZ : 0;
            AppServices.Stage.UpperBandLimit = isMirrorMoveMode ? m_scanner.maxZ : (Scanner.GetRangeMax() / 2d * 1.5);
        }

        /// <summary>
        /// Profileviewer의 Height와 sensorPositionadjustmentPanel의 Height 일치.
        /// Match Height of Profileviewe to Height of sensorPositionadjustmentPanel
        /// </summary>
        public void SyncPanelHeight()
        {
            // Copies the panel's Height property, so it has effect only once that panel has a
            // height set.
            AppServices.Stage.HeightView.Height = MirrorPosition.HeightAdjustmentPanel.Height;
        }

        /// <summary>
        /// Stage position saved before moving to the small mirror so the next toggle can return to
        /// it; MoveToCenter also overwrites it.
        /// </summary>
        int posX = 0;
        int posY = 0;
        /// <summary>
        /// Set by the profile checks; gates Next.
        /// </summary>
        bool checkGroove = false;
        /// <summary>
        /// Set by the profile checks; gates MoveToCenter.
        /// </summary>
        bool checkConvex = false;
        /// <summary>
        /// Groove-center results in stage units, written only by SetDescription_GrooveMode and used
        /// as offsets by MoveToCenter.
        /// </summary>
        int gapFromGrooveCenter = 0;
        int devOfGrv = 0;
        bool isAtSmallMirror = false;

        /// <summary>
        /// Called for each received scan line; evaluates every 100th profile.
        /// </summary>
        public void OnScanData(int Count, float[] profile, float[] x, int DataPoint, double dWidthPerPixcel, FsApi.Header header, bool bValidProfile)
        {
            CurrentProfileCount++;
            if (CurrentProfileCount >= ProfileDataInterval)
            {
                CurrentProfileCount = 0;
                if (IsGrooveMode)
                {
                    SetDescription_GrooveMode(profile, DataPoint, dWidthPerPixcel);
                }
                else if (IsSmallMirrorMode)
                {
                    // Small mirror: the average must lie strictly between -100 and 100.
                    SetDescription_120To80(profile, 0d, 100d);
                }
                else
                {
                    // Third mode: the average must lie within 200 of half the range maximum.
                    SetDescription_120To80(profile, Scanner.GetRangeMax() / 2d, 200d);
                }
            }      

        }

        /// <summary>
        /// Starts receiving raw profiles from the pilot core.
        /// </summary>
        public unsafe void StartRawProfile()
        { 
            // A new PilotCore is created per call and registers RecipeEventHandler for raw
            // profiles under an empty name.
            PilotCore PilotCore = new PilotCore();
            PilotCore.RegisterProfile(string.Empty, CallBackType.RawProfile, new PilotCoreApi.ProfileHandle(RecipeEventHandler));
        }

        /// <summary>
        /// Resource에 있는 String을 가져오는 메서드.
        /// </summary>
        /// <param name="key">key name</param>
        /// <returns>value of key in Resource</returns>
        private object FindResource(string key)
        {
            // The resource indexer yields null for an unknown key, and the string casts in the
            // callers then give null text.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Recipe의 Profile을 이벤트로서 받아오는 메서드.
        /// </summary>
        private unsafe void RecipeEventHandler(string funcName, CallBackType type, FsApi.Point* pData, int lSize, FsApi.Header* pHeader, string strJson, int nResult)
        {
            // Only a non-empty JSON string replaces the description; the point and header data are
            // not read.
            if (strJson.Length > 0)
                Description = strJson;
        }

        /// <summary>
        /// Moves the stage to the small mirror, or back to the stored position if already there.
        /// </summary>
        private void MoveToSmallMirror()
        {
            if (isAtSmallMirror)
            {
                // Already at the mirror: return to the position saved when the stage left.
                moco_UI.MoveToPosition(posX, posY);
            }
            else
            {
                // If either axis cannot be read the method returns early, so isAtSmallMirror does
                // not flip and no move happens.
                if (!moco_UI.TryReadPositionX(out posX))
                    return;
                if (!moco_UI.TryReadPositionY(out posY))
                    return;

                // Shifts X down by the sensor limit while keeping Y.
                bool r1 = moco_UI.MoveToPosition(posX - ScannerLink.GetSensorLimit(), posY);

                int ctry = 0;
                // Polls at most 100 times with 50 ms sleeps, about 5 seconds, blocking the calling
                // thread; running out of tries ends the loop silently.
                while (ctry++ < 100)
                {
                    bool pp = moco_UI.IsAtExpectedPosition();
                    if (pp)
                        break;
                    Thread.Sleep(50);

                }
            }

            // Flips even when the polling timed out, so the flag follows the command, not a
            // confirmed position.
            isAtSmallMirror = !isAtSmallMirror;
            // The property name comes from the string table so bound text depending on
            // isAtSmallMirror refreshes.
            OnPropertyChanged(StringTableLoader.GetString(25081));
        }

        /// <summary>
        /// Moves the stage and the Z axis to the found groove center.
        /// </summary>
        private void MoveToCenter()
        {
            // checkConvex is true only after a groove was found or the average height passed the
            // band check.
            if (!checkConvex)
            {
                MessageService.Show(StringTableLoader.GetString(24963),
                                    StringTableLoader.GetString(24903),
                                    new FSMessageBoxOptions { Severity = FSMessageSeverity.Warning, SpecialOption = FSMessageBoxSpecialOption.OkOnly });
                return;
            }

            if (!moco_UI.TryReadPositionX(out posX))
                return;
            if (!moco_UI.TryReadPositionY(out posY))
                return;

            // Moves X by the groove-center gap and Z to the groove height, then waits with the
            // same 100 × 50 ms polling.
            bool r1 = moco_UI.MoveToPosition(posX + gapFromGrooveCenter, posY);
            bool r2 = moco_UI.MoveZAxis(devOfGrv, 10000);

            int ctry = 0;
            while (ctry++ < 100)
            {
                if (moco_UI.IsAtExpectedPosition())
                    break;
                Thread.Sleep(50);

            }
        }

        /// <summary>
        /// Groove 미러 UI 업체에서 Groove의 중앙 찾기.
        /// Find center of Groove at GrooveMirrorUI Company.
        /// </summary>
        /// <param name="profile">The profile heights.</param>
        /// <param name="n32DataPoint">The number of data points.</param>
        /// <param name="dDistancePerPixel">The distance per pixel.</param>
        private void SetDescription_GrooveMode(float[] profile, int n32DataPoint, double dDistancePerPixel)
        {
            int offset = 250;
            // The step width in points depends on the sensor type: 40 for type 401, otherwise 20.
            int peakRange = (Scanner.SensorType == 401) ? 40 : 20;

            // Checks i from 100 up to n32DataPoint - 201 and reads up to i + peakRange + 10; there
            // is no iteration unless n32DataPoint exceeds 300.
            for (int i = 100; i < n32DataPoint - 200; i++)
            {
                // Heights above 99999 mark invalid points; a point is skipped if it or its partner
                // peakRange ahead is invalid.
                if (profile[i] > 99999f
                    || profile[i + peakRange] > 99999f)
                    continue;

                // check peak
                float fStep = 30f;
                // Both differences must be within 5 of 30, e.g. profile[i]=100, profile[i+20]=70,
                // profile[i+30]=72 gives differences 30 and 28, so this is a match.
                if (System.Math.Abs(System.Math.Abs(profile[i] - profile[i + peakRange]) - fStep) < 5.0f
                    && System.Math.Abs(System.Math.Abs(profile[i] - profile[i + peakRange + 10]) - fStep) < 5.0f)
                {
                    // Example: i=500, 2 units per pixel, camera width 1600 gives 1000 - 800 + 250
                    // = 450.
                    gapFromGrooveCenter = (int)(i * dDistancePerPixel - m_scanner.CameraWidth / 2d + offset);
                    devOfGrv = (int)profile[i];
                    Description = string.Format((string)FindResource("GrooveCenterFound"), offset + i * dDistancePerPixel, devOfGrv, gapFromGrooveCenter);
                    OnPropertyChanged(StringTableLoader.GetString(24888));
                    // The first matching step wins; checkGroove needs the gap under 100 and the
                    // height under 500 in magnitude, so the 450 example fails it while checkConvex
                    // still enables MoveToCenter.
                    checkGroove = System.Math.Abs(gapFromGrooveCenter) < 100 && System.Math.Abs(devOfGrv) < 500;
                    checkConvex = true;
                    return;
                }
            }
            // No step found: both flags and both offsets reset, so MoveToCenter shows its warning.
            checkConvex = false;
            checkGroove = false;
            gapFromGrooveCenter = 0;
            devOfGrv = 0;
            Description = (string)FindResource("GrooveCenterNotFound");
            OnPropertyChanged(StringTableLoader.GetString(24888));
        }

        /// <summary>
        /// Checks whether the average profile height lies within the tolerance around the standard.
        /// </summary>
        /// <param name="profile">The profile heights.</param>
        /// <param name="standard">The expected height.</param>
        /// <param name="tolerance">The allowed deviation.</param>
        private void SetDescription_120To80(float[] profile, double standard, double tolerance)
        {
            double sum = 0.0f;
            double average = 0.0f;
            int numberOfCount = 0;
            // Invalid points above 99999 are left out of both the sum and the count.
            for (int i = 0; i < profile.Length; i++)
            {
                float temp = profile[i];
                if (temp > 99999f)
                {
                    continue;
                }
                sum += temp;
                ++numberOfCount;
            }

            // With no valid point the previous flags and description stay unchanged.
            if (numberOfCount == 0)
                return;

            average = sum / numberOfCount;

            // Average is between proper tolerance
            if (average > standard - tolerance && average < standard + tolerance)
            {
                // Here both flags always move together, so Next and MoveToCenter are both enabled
                // or both blocked.
                checkGroove = true;
                checkConvex = true;
                Description = (string)FindResource("SensorDistanceIsProper");
            }
            else
            {
                checkGroove = false;
                checkConvex = false;
                Description = StringTableLoader.GetString(24762);
            }

            OnPropertyChanged(StringTableLoader.GetString(24576));
        }

        /// <summary>
        /// Next 버튼을 누를 시 실행.
        /// </summary>
        private void Next()
        {
            // checkGroove reflects only the most recently evaluated line.
            bool r = checkGroove;
            if (r == true)
            {
                ((Window)MirrorPosition.Parent).DialogResult = true;

                // The parent is cast to Window, and setting DialogResult closes a dialog shown
                // with ShowDialog; Completed then runs and the scan subscription ends.
                _Completed?.Invoke();

                AppServices.Stage.LineDataReceived -= OnScanData;

                return;
            }
            // A failed check warns only in groove mode; in the other modes Next does nothing.
            if (IsGrooveMode)
            {
                MessageService.Show((string)FindResource("SenrsorTooCloseToTheMirrorSurface"),
                                    (string)FindResource("SenrsorTooCloseToTheMirrorSurfaceMessage"),
                                    new FSMessageBoxOptions { Severity = FSMessageSeverity.Warning, SpecialOption = FSMessageBoxSpecialOption.OkOnly });
            }

        }

        /// <summary>
        /// Cancel 버튼인 경우 실행.
        /// </summary>
        private void Cancel()
        {
            // Cancel leaves DialogResult untouched and only notifies and unsubscribes.
            _Completed?.Invoke();

            AppServices.Stage.LineDataReceived -= OnScanData;
        }

        /// <summary>
        /// PropertyChanged 이벤트 핸들러.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raised on the thread that set the property, including the scan and raw-profile
            // callback threads.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion methods
    }
}
