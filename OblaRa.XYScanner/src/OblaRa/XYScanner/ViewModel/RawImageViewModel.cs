/*
 * Shows live raw sensor frames. InitializeView binds a sensor and camera id. StartAcquisition then
 * configures the sensor, registers RawImageCallback and starts grabbing, while a 20 ms
 * DispatcherTimer redraws the view's bitmap. Frames from the callback are copied into the view
 * using a row width rounded up to a multiple of 32. Display settings are passed through to the
 * view, and Threshold is buffered in a field so that a value set before the view exists is applied
 * when the view is created.
 */
using OblaRa.FsApiNet.Model;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using PilotSDK.Model;

namespace OblaRa.XYScanner.ViewModel
{
    public class RawImageViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private readonly Scanner scanner;
        private FsApi sensorApi;
        private string sensorId;
        private int imageWidth;
        /// <summary>
        /// Number of frames RawImageCallback still drops. StartAcquisition resets it to 5.
        /// </summary>
        private int framesToSkip = 100;
        private int pendingThreshold;
        private DispatcherTimer refreshTimer;
        private NLog.Logger Log => AppServices.Logger;

        public RawImageView View { get; set; }

        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Constructor, Destructor
        public RawImageViewModel(Scanner scanner)
        {
            this.scanner = scanner;
        }
        #endregion
        #region Method
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Must run before StartRefreshTimer, StartAcquisition and the property setters, which use
        /// sensorApi, sensorId or View without null checks. The view is created only once and then
        /// reused.
        /// </summary>
        public void InitializeView(FsApi sensor, string cameraId)
        {
            if (View == null)
            {
                View = new RawImageView { DataContext = this };
            }

            sensorApi = sensor;
            sensorId = cameraId;
            // Applies a threshold that was assigned while View was still null.
            Threshold = pendingThreshold;

            View.NotifyImageSizeChange += OnImageSizeChanged;
        }

        internal void RefreshView(bool reset)
        {
            // Without reset nothing happens, and no change notifications are raised.
            if (!reset)
                return;
            View.Reset();
            OnPropertyChanged(nameof(View));
            OnPropertyChanged(nameof(View.ZoomScrollWidth));
            OnPropertyChanged(nameof(View.ZoomScrollHeight));

        }

        internal void StartRefreshTimer()
        {
            sensorApi.GetParameter(sensorId, FsApi.Constants.ParameterStringRoiWidth, out int gain);
            sensorApi.GetParameter(sensorId, FsApi.Constants.ParameterStringRoiHeight, out imageWidth);

            sensorApi.GetParameter(sensorId, FsApi.Constants.ParameterStringBrightness, out int brightness);
            sensorApi.GetParameter(sensorId, StringTableLoader.GetString(1746), out int sensorWidth);
            Threshold = brightness;

            bool isSensorWide = false;
            // For this sensor width, the gain value passed to UpdateBitmap is forced to 0 and the
            // wide flag is set.
            if (sensorWidth == 1600)
            {
                gain = 0;
                isSensorWide = true;
            }

            // Rounds the width up to a multiple of 32. For example, 1000 gives 31 with remainder
            // 8, so the width becomes 32 × 32 = 1024, while 1024 stays 1024.
            int alignedWidth = imageWidth / 32;
            if ((imageWidth % 32) != 0)
                ++alignedWidth;
            imageWidth = alignedWidth * 32;

            // Redraws every 20 ms with the values captured at this call; any earlier timer is
            // stopped first.
            refreshTimer?.Stop();
            var delayTimer = new DispatcherTimer();
            refreshTimer = delayTimer;
            delayTimer.Tick += (sender, eventArgs) => View.UpdateBitmap(gain, isSensorWide);
            delayTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 20);
            delayTimer.Start();
        }

        internal void StartAcquisition()
        {
            // Acquisition does not start without a recipe.
            if (scanner.Recipe == null)
                return;

            PilotCoreApi.PrepareCapture(string.Empty);

            int threadSleep = 100;
            Thread.Sleep(threadSleep);
            scanner.RemoveCallBacks();

            // Zero laser power stops the method after logging, before any sensor parameter is
            // changed.
            if (PilotCoreApi.GetLaserPower() == 0)
            {
                Cursor.Current = Cursors.Default;
                Log.Error("Laser power is zero. Please check the laser condition.");
                return;
            }

            sensorApi.SetParameter(sensorId, FsApi.Constants.ParameterStringBinning, 1);
            // Set before the callback is registered so that the first five frames after the start
            // are dropped.
            framesToSkip = 5;
            StartRefreshTimer();
            sensorApi.SetParameter(sensorId, FsApi.Constants.ParameterStringFrameRate, 30);
            sensorApi.SetRawImageCallback(sensorId, RawImageCallback);

            sensorApi.SetParameter(sensorId, FsApi.Constants.ParameterStringPixelFormat, 0);
            // A nonzero result is only logged, and the refresh timer and callback stay in place.
            if (sensorApi.StartGrabbing(sensorId) != 0)
            {
                Log.Error("Failed to start camera.");
            }
        }

        public void RawImageCallback(byte[] image, int bytes, FsApi.Header header)
        {
            // Post-decrement: starting from 5, the checks see 5, 4, 3, 2 and 1 and drop those
            // frames. The sixth sees 0 and is shown, and after that the counter keeps going
            // negative.
            if (framesToSkip-- > 0)
                return;

            // The row count comes from the byte count by integer division. For example, 1048576
            // bytes at width 1024 gives 1024 rows.
            View.CopyImage(image, imageWidth, bytes / imageWidth);
        }

        public void OnImageSizeChanged()
        {
            OnPropertyChanged(nameof(View));
            View.InvalidateVisual();
            View.ZoomRequired();
        }
        #endregion
        #region Member Property
        public int Threshold
        {
            // Returns the view's value, or 0 before View exists, even when a pending value is
            // stored.
            get => View?.Threshold ?? 0;
            set
            {
                pendingThreshold = value;
                if (View != null)
                    View.Threshold = value;
            }
        }

        public bool IsPseudoColor
        {
            // Getters fall back to false without a view, but setters need View to exist.
            get => View?.IsPseudoColor ?? false;
            set => View.IsPseudoColor = value;
        }

        public bool IsIntensityMaximized
        {
            get => View?.IsIntensityMaximized ?? false;
            set => View.IsIntensityMaximized = value;
        }

        public bool IsMaximizeVisible
        {
            get => View?.IsMaximizeVisible ?? false;
            set
            {
                View.IsMaximizeVisible = value;
                View.ZoomRequired();
                // nameof yields just "ZoomScrollWidth", and the change is raised on this view
                // model.
                OnPropertyChanged(nameof(View.ZoomScrollWidth));
            }
        }

        public bool FreezeMode
        {
            get => View?.FreezeMode ?? false;
            set => View.FreezeMode = value;
        }

        public bool IsFreezeVisible
        {
            get => View?.IsFreezeVisible ?? false;
        }
        #endregion


    }
}
