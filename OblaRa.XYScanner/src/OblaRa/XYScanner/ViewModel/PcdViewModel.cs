/*
 * Drives a 3D chart view (PcdView) that it creates in its constructor with itself as the
 * DataContext. Camera values flow both ways: property setters push pitch, yaw, roll, distance and
 * viewpoint to the view, and the view's RotationUpdatedEvent writes them back here. The coloring
 * mode and the height color scheme are snapshotted when the dialog host opens and compared when it
 * closes, so palette stops are rebuilt and View.ColorMode reassigned only after a relevant change.
 * Color stops are stored as strings in AppServices.Settings, parsed by the shared
 * ColorSchemeViewModel, and edited in a separate ColorSchemeView window whose Completed handler
 * writes them back.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

using JalteVia.Model;
using OblaRa.XYScanner.View;

namespace OblaRa.XYScanner.ViewModel
{
    public class PcdViewModel : ViewModelBase, INotifyPropertyChanged
    {

        /// <summary>
        /// Assigned in the constructor; every other member reaches the view through View.
        /// </summary>
        private PcdView _pcdView;

        public PcdView View {
            get { return _pcdView; }
            set { _pcdView = value; }
        }

        /// <summary>
        /// Default selects the QuarterStops palette and Custom the EvenStops palette in Settings().
        /// CanEditHeightColors is true only for Custom in Height mode.
        /// </summary>
        public enum ColorSchemeType
        {
            Default,
            Custom
        }

        /// <summary>
        /// Both lists hold the enum names as strings; SelectedHeightColorScheme parses the chosen
        /// string back into the enum.
        /// </summary>
        public ObservableCollection<string> HeightColorSchemes { get; }
        public ObservableCollection<string> WeightedColorSchemes { get; }

        readonly ApplicationEngine _engine;
        readonly ColorSchemeViewModel _settings;

        /// <summary>
        /// Guards LoadImage so the chart is created once and reused for later images.
        /// </summary>
        bool _loaded;
        bool _measureDistance;
        /// <summary>
        /// _colorMark and _heightSchemeMark hold the values seen when the dialog host opened;
        /// OnDialogHostClosed compares them with the current ones.
        /// </summary>
        PcdView.ColoringMode _coloringMode;
        PcdView.ColoringMode _colorMark;
        bool _height;
        bool _intensity;
        bool _weighted;
        ColorSchemeType _heightColorScheme;
        ColorSchemeType _heightSchemeMark;
        /// <summary>
        /// Mirror of the view's camera, written silently by RotationUpdated and pushed to the view
        /// by the property setters.
        /// </summary>
        double _pitch;
        double _yaw;
        double _roll;
        double _viewPointX;
        double _viewPointY;
        double _viewPointZ;
        /// <summary>
        /// Starts at 10, so the first RotationUpdated call with any other distance raises a
        /// notification.
        /// </summary>
        double _distance = 10d;

        /// <summary>
        /// Starts in Weighted mode with the Default scheme; _weighted is set to match, so the
        /// Weighted check reads true before any user input.
        /// </summary>
        public PcdViewModel(ApplicationEngine engine)
        {
            _engine = engine;
            HeightColorSchemes = new ObservableCollection<string>(Enum.GetNames(typeof(ColorSchemeType)).ToList());
            WeightedColorSchemes = new ObservableCollection<string>(Enum.GetNames(typeof(ColorSchemeType)).ToList());
            _settings = new ColorSchemeViewModel();

            View = new PcdView
            {
                DataContext = this
            };

            _coloringMode = PcdView.ColoringMode.Weighted;
            _heightColorScheme = ColorSchemeType.Default;
            _weighted = true;

            // These subscriptions are how dialog open and close and camera movement in the view
            // reach this class.
            View.CloseDialogHost += OnDialogHostClosed;
            View.OpenDialogHost += OnDialogHostOpened;
            View.RotationUpdatedEvent += RotationUpdated;
        }

        public void LoadImage(string imageName)
        {
            // Runs first so the palette steps are in place before the image is drawn.
            Settings();

            if (!_loaded)
            {
                View.CreateChart();
            }

            // Copied from the stored settings before View.LoadImage, so the limit is already set
            // when the image loads.
            PointLimit = AppServices.Settings.PointLimit;
            OnPropertyChanged(StringTableLoader.GetString(30233));
            View.LoadImage(imageName);

            _loaded = true;
        }

        public void OnDialogHostClosed()
        {
            // The point limit is persisted only here, when the dialog host closes.
            AppServices.Settings.PointLimit = PointLimit;

            AppServices.Settings.Save();
            OnPropertyChanged(StringTableLoader.GetString(30230));

            // If the mode is unchanged, Weighted and Intensity never redraw, and Height redraws
            // only when the scheme changed. Example: opened in Height/Default, closed in
            // Height/Custom, so Settings() and ColorMode run. Opened in Weighted, closed in
            // Intensity, so the block is skipped and a redraw follows.
            if (_colorMark == _coloringMode)
            {
                if (_coloringMode == PcdView.ColoringMode.Height && _heightSchemeMark == _heightColorScheme)
                {
                    // No change in the coloring mode
                    return;
                }
                if (_coloringMode == PcdView.ColoringMode.Weighted)
                {
                    // No need to redraw
                    return;
                }
                if (_coloringMode == PcdView.ColoringMode.Intensity)
                {
                    // No change in the coloring mode
                    return;
                }
            }

            Settings();

            View.ColorMode = _coloringMode;
        }

        /// <summary>
        /// Snapshots the current choices before the user edits them, for the comparison in
        /// OnDialogHostClosed.
        /// </summary>
        public void OnDialogHostOpened()
        {
            _colorMark = _coloringMode;
            _heightSchemeMark = _heightColorScheme;

            OnPropertyChanged(StringTableLoader.GetString(30243));
            OnPropertyChanged(StringTableLoader.GetString(27081));
        }

        /// <summary>
        /// Writes the fields directly instead of through the properties, so no View.UpdateRotation
        /// call is sent back to the view. With double.Epsilon as the threshold, any difference at
        /// all counts as a change and raises that value's notification.
        /// </summary>
        public void RotationUpdated(double pitch, double yaw, double roll, double distance, double viewPointX, double viewPointY, double viewPointZ)
        {
            if (Math.Abs(_pitch - pitch) > double.Epsilon)
            {
                _pitch = pitch;
                OnPropertyChanged(StringTableLoader.GetString(27101));
            }
            if (Math.Abs(_yaw - yaw) > double.Epsilon)
            {
                _yaw = yaw;
                OnPropertyChanged(StringTableLoader.GetString(27095));
            }
            if (Math.Abs(_roll - roll) > double.Epsilon)
            {
                _roll = roll;
                OnPropertyChanged(StringTableLoader.GetString(27115));
            }
            if (Math.Abs(_distance - distance) > double.Epsilon)
            {
                _distance = distance;
                OnPropertyChanged(StringTableLoader.GetString(27118));
            }
            if (Math.Abs(_viewPointX - viewPointX) > double.Epsilon)
            {
                _viewPointX = viewPointX;
                OnPropertyChanged(StringTableLoader.GetString(27109));
            }
            if (Math.Abs(_viewPointY - viewPointY) > double.Epsilon)
            {
                _viewPointY = viewPointY;
                OnPropertyChanged(StringTableLoader.GetString(27122));
            }
            if (Math.Abs(_viewPointZ - viewPointZ) > double.Epsilon)
            {
                _viewPointZ = viewPointZ;
                OnPropertyChanged(StringTableLoader.GetString(27023));
            }
        }

        public void ResetScale()
        {
            // The axes are reset and the camera moved to the 89/90/90 preset only when ReloadImage
            // returns true.
            if (View.ReloadImage())
            {
                View.ResetAxes();
                Reset(89, 90, 90);
            }
        }

        public int PixelSize
        {
            get => View.PixelSize;
            set
            {
                View.PixelSize = value;
                OnPropertyChanged(StringTableLoader.GetString(27012));
            }
        }

        public int MaxPointCount => View.MaxPointCount;
        /// <summary>
        /// Stored in the view; it is written to AppServices.Settings only in OnDialogHostClosed.
        /// </summary>
        public int PointLimit
        {
            get => View.PointLimit;
            set => View.PointLimit = value;
        }
        public int Distances
        {
            get => View.Distances;
            set => View.Distances = value;
        }

        public bool MeasureDistance
        {
            get => _measureDistance;
            set
            {
                _measureDistance = value;
                View.MeasureDistance(_measureDistance);
                OnPropertyChanged(StringTableLoader.GetString(27026));
            }
        }

        /// <summary>
        /// Always reads false; assigning it only raises a notification, so a bound control reads
        /// false again.
        /// </summary>
        public bool NotChecked
        {
            get => false;
            set => OnPropertyChanged(StringTableLoader.GetString(27042));
        }
        /// <summary>
        /// It has no change notification of its own and is re-read only when one of the
        /// notifications raised by the check and scheme setters names it.
        /// </summary>
        public bool CanEditHeightColors =>
            _coloringMode == PcdView.ColoringMode.Height &&
            _heightColorScheme == ColorSchemeType.Custom;

        public string SelectedHeightColorScheme
        {
            get => _heightColorScheme.ToString();
            set
            {
                // A string that does not parse is ignored, leaving the scheme unchanged and
                // raising no notification.
                if (Enum.TryParse(value, out ColorSchemeType cs))
                {
                    _heightColorScheme = cs;
                    OnPropertyChanged(StringTableLoader.GetString(27071));
                    OnPropertyChanged(StringTableLoader.GetString(26949));
                }
            }
        }

        int _selectedColorMode;
        public int SelectedColorMode
        {
            get => _selectedColorMode;
            set => _selectedColorMode = value;
        }

        public bool HeightChecked
        {
            get => _height;
            set
            {
                _height = value;

                // Setting false leaves _coloringMode as it was, so the mode changes only when
                // another check is set to true. The same holds for the next two properties.
                if (_height)
                {
                    _coloringMode = PcdView.ColoringMode.Height;
                }

                OnPropertyChanged(StringTableLoader.GetString(26985));
                OnPropertyChanged(StringTableLoader.GetString(27003));
                OnPropertyChanged(StringTableLoader.GetString(26890));
                OnPropertyChanged(StringTableLoader.GetString(26906));
            }
        }
        public bool IntensityChecked
        {
            get => _intensity;
            set
            {
                _intensity = value;

                if (_intensity)
                {
                    _coloringMode = PcdView.ColoringMode.Intensity;
                }

                OnPropertyChanged(StringTableLoader.GetString(26926));
                OnPropertyChanged(StringTableLoader.GetString(26941));
                OnPropertyChanged(StringTableLoader.GetString(26831));
                OnPropertyChanged(StringTableLoader.GetString(26847));
            }
        }
        public bool WeightedChecked
        {
            get => _weighted;
            set
            {
                _weighted = value;

                if (_weighted)
                {
                    _coloringMode = PcdView.ColoringMode.Weighted;
                }

                OnPropertyChanged(StringTableLoader.GetString(26851));
                OnPropertyChanged(StringTableLoader.GetString(26867));
                OnPropertyChanged(StringTableLoader.GetString(26765));
                OnPropertyChanged(StringTableLoader.GetString(26780));
            }
        }

        public double Pitch
        {
            get => _pitch;
            set
            {
                _pitch = value;
                // Sends all four rotation values each time. The view may then raise
                // RotationUpdated, which notifies only for values that differ.
                View.UpdateRotation(_pitch, _yaw, _roll, _distance, true);
            }
        }
        public double Yaw
        {
            get => _yaw;
            set
            {
                _yaw = value;
                View.UpdateRotation(_pitch, _yaw, _roll, _distance, true);
            }
        }
        public double Roll
        {
            get => _roll;
            set
            {
                _roll = value;
                View.UpdateRotation(_pitch, _yaw, _roll, _distance, true);
            }
        }
        public double Distance
        {
            get => _distance;
            set
            {
                _distance = value;
                View.UpdateRotation(_pitch, _yaw, _roll, _distance, true);
            }
        }
        public double ViewPointX
        {
            get => _viewPointX;
            set
            {
                _viewPointX = value;
                // Sends all three viewpoint coordinates together, each setter supplying the latest
                // stored values.
                View.UpdateViewPoint(_viewPointX, _viewPointY, _viewPointZ);
            }
        }
        public double ViewPointY
        {
            get => _viewPointY;
            set
            {
                _viewPointY = value;
                View.UpdateViewPoint(_viewPointX, _viewPointY, _viewPointZ);
            }
        }
        public double ViewPointZ
        {
            get => _viewPointZ;
            set
            {
                _viewPointZ = value;
                View.UpdateViewPoint(_viewPointX, _viewPointY, _viewPointZ);
            }
        }

        /// <summary>
        /// Each command is created on its first read and cached. Both edit commands open the same
        /// editor through DialogOnClick.
        /// </summary>
        ICommand _editHeightColorsCommand;
        public ICommand EditHeightColorsCommand => _editHeightColorsCommand ??
            (_editHeightColorsCommand = new RelayCommand(_ => DialogOnClick(), _ => true));

        ICommand _editWeightedColorsCommand;
        public ICommand EditWeightedColorsCommand => _editWeightedColorsCommand ??
            (_editWeightedColorsCommand = new RelayCommand(_ => DialogOnClick(), _ => true));

        ICommand _reset90Command;
        public ICommand Reset90Command => _reset90Command ??
            (_reset90Command = new RelayCommand(_ => Reset(89, 90, 90), _ => true));

        ICommand _reset45Command;
        public ICommand Reset45Command => _reset45Command ??
            (_reset45Command = new RelayCommand(_ => Reset(30, 45, 0), _ => true));

        /// <summary>
        /// Holds the most recently opened editor, which the Completed handler closes.
        /// </summary>
        ColorSchemeView _colorSchemeView;

        /// <summary>
        /// Builds a new editor window on each click, all sharing the single _settings instance as
        /// DataContext.
        /// </summary>
        void DialogOnClick()
        {
            var colorSchemeView = new ColorSchemeView
            {
                DataContext = _settings
            };

            colorSchemeView.Header = _heightColorScheme == ColorSchemeType.Default
                ? StringTableLoader.GetString(26703)
                : StringTableLoader.GetString(26784);

            if (_coloringMode == PcdView.ColoringMode.Height)
            {
                // Only Height mode loads the view's Y range and unit into the editor. The last
                // argument is true when the Default scheme is selected.
                _settings.ApplySettings(colorSchemeView, View.MinMax3D.YMin, View.MinMax3D.YMax, View.Unit, _heightColorScheme == ColorSchemeType.Default);
            }

            // Reloads the stored stops into _settings before the editor is shown.
            Settings();

            // The Completed handler is added on the first open only; it closes the latest editor.
            var firstOpen = _colorSchemeView == null;
            _colorSchemeView = colorSchemeView;
            if (firstOpen)
                _settings.Completed += () =>
                {
                    _engine.ApplicationView.Close(_colorSchemeView);

                    if (_coloringMode == PcdView.ColoringMode.Height)
                    {
                        // Stops are written back to the stored settings only in Height mode. In
                        // other modes the save below still runs if HasChanges reports changes.
                        AppServices.Settings.ColorScheme = _settings.GetStopColors();
                        AppServices.Settings.ColorRanges = _settings.GetStopOffsets();
                    }

                    if (_settings.HasChanges())
                    {
                        AppServices.Settings.Save();
                    }

                    OnPropertyChanged(StringTableLoader.GetString(26706));
                };

            _engine.ApplicationView.ShowIndependently(colorSchemeView, true, true, false, null);
        }

        /// <summary>
        /// Camera presets used here are (89, 90, 90) for the 90 command and ResetScale, and (30,
        /// 45, 0) for the 45 command.
        /// </summary>
        void Reset(double pitch, double yaw, double roll)
        {
            View.Reset(pitch, yaw, roll);
        }

        void Settings()
        {
            switch (_coloringMode)
            {
                case PcdView.ColoringMode.Height:
                case PcdView.ColoringMode.Weighted:
                    // If either stored string is empty, the method returns before SaveStops,
                    // leaving PaletteSteps as they were.
                    if (string.IsNullOrEmpty(AppServices.Settings.ColorScheme) ||
                        string.IsNullOrEmpty(AppServices.Settings.ColorRanges))
                    {
                        return;
                    }

                    _settings.ParseColors(AppServices.Settings.ColorScheme);
                    _settings.ParseOffsets(AppServices.Settings.ColorRanges);

                    View.PaletteSteps = _heightColorScheme == ColorSchemeType.Default
                        ? _settings.QuarterStops
                        : _settings.EvenStops;

                    break;
                case PcdView.ColoringMode.Intensity:
                    // Intensity ignores the stored strings and always uses gray stops.
                    View.PaletteSteps = _settings.BuildGrayStops();
                    break;
            }

            _settings.SaveStops();
        }

        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every call in this class passes an explicit name from the string table, so the
        /// caller-name default is not used here.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
