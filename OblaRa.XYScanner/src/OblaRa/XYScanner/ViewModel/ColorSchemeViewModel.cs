/*
 * View model behind a five-stop color scale that maps a numeric value range onto percent offsets
 * from 0 to 100. ApplySettings must run first: it stores the range, unit and grayscale flag and
 * picks the active stop list that all read-only properties use, while the setters always edit the
 * evenly spaced list. Selecting a range by name drives Color, Limit and its neighbour bounds, and
 * each edit raises change notifications for the matching numbered ColorN and OffsetN properties.
 * The stops round-trip as semicolon-joined strings, and SaveStops takes a snapshot that HasChanges
 * compares against.
 */
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;

namespace OblaRa.XYScanner.ViewModel
{
    class ColorSchemeViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by Close when the close command runs.
        /// </summary>
        public event CompletedHandler Completed;
        public ColorSchemeView SchemeView { get; set; }

        /// <summary>
        /// Names of the stops offered for selection; filled from EvenStops, whose names match
        /// QuarterStops because both use the same string ids, so a name lookup works against either
        /// list.
        /// </summary>
        public ObservableCollection<string> Ranges { get; }

        public List<ColorStop> EvenStops { get; } = new List<ColorStop>();
        public List<ColorStop> QuarterStops { get; } = new List<ColorStop>();
        /// <summary>
        /// Data range that percent offsets are scaled into; both start at double.MinValue until
        /// ApplySettings sets them.
        /// </summary>
        double minValue = double.MinValue;
        double maxValue = double.MinValue;

        public ColorSchemeViewModel()
        {
            QuarterStops.Add(new ColorStop(0, StringTableLoader.GetString(29763), 0, Colors.Blue));
            QuarterStops.Add(new ColorStop(1, StringTableLoader.GetString(29767), 25, Colors.Cyan));
            QuarterStops.Add(new ColorStop(2, StringTableLoader.GetString(29788), 50, Colors.Lime));
            QuarterStops.Add(new ColorStop(3, StringTableLoader.GetString(29781), 75, Colors.Yellow));
            QuarterStops.Add(new ColorStop(4, StringTableLoader.GetString(29793), 100, Colors.Red));


            EvenStops.Add(new ColorStop(0, StringTableLoader.GetString(29763), 20, Colors.Blue));
            EvenStops.Add(new ColorStop(1, StringTableLoader.GetString(29767), 40, Colors.Green));
            EvenStops.Add(new ColorStop(2, StringTableLoader.GetString(29788), 60, Colors.Yellow));
            EvenStops.Add(new ColorStop(3, StringTableLoader.GetString(29781), 80, Colors.Orange));
            EvenStops.Add(new ColorStop(4, StringTableLoader.GetString(29793), 100, Colors.Red));


            Ranges = new ObservableCollection<string>();
            foreach (var item in EvenStops)
            {
                Ranges.Add(item.Name);
            }
        }

        /// <summary>
        /// Grayscale selects QuarterStops as the active list and otherwise EvenStops; the first
        /// stop is then selected, which raises the notifications in SelectedRange.
        /// </summary>
        public void ApplySettings(ColorSchemeView p, double min, double max, string unit, bool grayscale)
        {
            this.SchemeView = p;
            this.minValue = min;
            this.maxValue = max;
            this.unit = unit;
            this.grayScale = grayscale;
            currentSetting = grayscale ? this.QuarterStops : this.EvenStops;
            SelectedRange = this.currentSetting[0].Name;
        }

        /// <summary>
        /// Weights the channels by 0.299, 0.587 and 0.114, the standard luma weights, and truncates
        /// to a byte with full opacity.
        /// </summary>
        public Color ToGrayscale(Color c)
        {
            var gray = (byte)(0.299 * c.R + 0.587 * c.G + 0.114 * c.B);
            return Color.FromArgb(255, gray, gray, gray);
        }

        public string GetStopOffsets()
        {
            // Joins with semicolons, as ParseOffsets splits them.
            return string.Join(";", EvenStops.Select(x => x.Offset).ToArray());
        }

        public string GetStopColors()
        {
            // Each Color is joined in its string form, which ColorConverter in ParseColors can
            // read back.
            return string.Join(";", EvenStops.Select(x => x.Color).ToArray());
        }

        /// <summary>
        /// Needs exactly five parts or nothing changes; only the first four stops are updated, and
        /// a part that does not parse leaves that stop's offset as it was.
        /// </summary>
        public void ParseOffsets(string v)
        {
            var strValues = v.Split(';');
            if (strValues.Length != 5) return;

            for (int i = 0; i < 4; i++)
            {
                if (double.TryParse(strValues[i], out double value))
                {
                    this.EvenStops[i].Offset = value;
                }
            }
        }

        /// <summary>
        /// Copies each of the five EvenStops into a fresh list, so HasChanges can tell later edits
        /// apart; it must run before HasChanges.
        /// </summary>
        public void SaveStops()
        {
            tempSetting = new List<ColorStop>();
            for (int i = 0; i < 5; i++)
            {
                tempSetting.Add(new ColorStop(i, EvenStops[i].Name, EvenStops[i].Offset, EvenStops[i].Color));
            }
        }

        public void ParseColors(string v)
        {
            // Splits on either ';' or '@', and needs exactly five parts; a part ColorConverter
            // rejects leaves that stop's color unchanged.
            var strValues = v.Split(';', '@');
            if (strValues.Length != 5) return;

            for (int i = 0; i < 5; i++)
            {
                try
                {
                    EvenStops[i].Color = (Color)ColorConverter.ConvertFromString(strValues[i]);
                }
                catch (Exception)
                {
                }
            }
        }

        public bool HasChanges()
        {
            // Grayscale mode never counts as changed; otherwise the first stop whose color or
            // offset differs from the SaveStops snapshot returns true.
            if (grayScale) return false;
            for (int i = 0; i < 5; i++)
            {

                if (tempSetting[i].Color != EvenStops[i].Color)
                {
                    return true;
                }

                // A gap above double.Epsilon means any nonzero difference counts as a change.
                if (Math.Abs(tempSetting[i].Offset - EvenStops[i].Offset) > double.Epsilon)
                {
                    return true;
                }
            }

            return false;
        }

        public List<ColorStop> BuildGrayStops()
        {
            List<ColorStop> ret = new List<ColorStop>();
            for (int i = 0; i < 5; i++)
            {
                // Integer math gives grays 0, 63, 127, 191 and 255 for i from 0 to 4, placed at
                // offsets 0, 20, 40, 60 and 80.
                var g = (byte)((i) * 255 / 4);
                var clr = Color.FromArgb(255, g, g, g);

                ret.Add(new ColorStop(i, QuarterStops[i].Name, 20 * i, ToGrayscale(clr)));
            }
            return ret;
        }

        public string SelectedRange
        {
            get => _selectedRange;
            // Every property that depends on the selected stop is notified, plus one further name
            // taken from the string table.
            set
            {
                _selectedRange = value;
                this.OnPropertyChanged(nameof(Color));
                this.OnPropertyChanged(nameof(Limit));
                this.OnPropertyChanged(nameof(LimitMax));
                this.OnPropertyChanged(nameof(LimitMin));
                this.OnPropertyChanged(nameof(LimitText));
                this.OnPropertyChanged(nameof(LimitEnabled));
                this.OnPropertyChanged(StringTableLoader.GetString(29731));
            }
        }

        private string _selectedRange;
        private List<ColorStop> currentSetting;
        private List<ColorStop> tempSetting;
        private bool grayScale;
        private string unit;

        public Color Color
        {
            // Reads from the active list, falling back to white when no stop has the selected
            // name.
            get => currentSetting.FirstOrDefault(x => x.Name == this.SelectedRange)?.Color ?? Colors.White;
            set
            {
                // Writes always go to EvenStops, whatever list is active.
                var item = EvenStops.FirstOrDefault(x => x.Name == this.SelectedRange);
                if (item == null) return;
                item.Color = value;
                NotifyProperty(item);
                this.OnPropertyChanged(nameof(Color1));
            }
        }

        public double Limit
        {
            get
            {
                // Converts the stop's percent offset to a data value; with min 10 and max 50,
                // offset 50 gives 10 + 40 * 50 / 100 = 30.
                var item = currentSetting.FirstOrDefault(x => x.Name == this.SelectedRange);
                if (item != null)
                {
                    return GetValueFromPercentage(item.Offset);
                }

                return minValue;
            }
            set
            {
                var item = EvenStops.FirstOrDefault(x => x.Name == this.SelectedRange);
                if (item == null) return;
                // Inverse of the getter: with min 10 and max 50, a value of 30 gives (30 - 10) /
                // 40 * 100 = 50 percent.
                item.Offset = (value - minValue) / (maxValue - minValue) * 100;
                NotifyProperty(item);
                this.OnPropertyChanged(StringTableLoader.GetString(29751));
                this.OnPropertyChanged(nameof(LimitText));
            }
        }

        public double LimitMin
        {
            get
            {
                var item = currentSetting.FirstOrDefault(x => x.Name == this.SelectedRange);
                if (item == null) return 0;
                // The lower bound is the previous stop's value, so a stop cannot be moved below
                // its neighbour; the first stop is bounded by minValue.
                if (item.Index != 0)
                {
                    return GetValueFromPercentage(currentSetting[item.Index - 1].Offset);
                }

                return minValue;
            }

        }

        /// <summary>
        /// Maps a 0 to 100 percent offset linearly into the data range, using the absolute width of
        /// the range.
        /// </summary>
        private double GetValueFromPercentage(double value)
        {
            return minValue + Math.Abs(maxValue - minValue) * value / 100;
        }

        public double LimitMax
        {
            get
            {
                var item = currentSetting.FirstOrDefault(x => x.Name == this.SelectedRange);
                if (item == null) return 100;

                // The upper bound is the next stop's value; the last stop (index 4) is bounded by
                // maxValue.
                if (item.Index != 4)
                {
                    return GetValueFromPercentage(currentSetting[item.Index + 1].Offset);
                }

                return maxValue;
            }
        }

        /// <summary>
        /// Shows the limit with the unit and its percent position; with min 10, max 50 and a limit
        /// of 30 the bracket reads 50%.
        /// </summary>
        public string LimitText { get => $"{Limit}{unit} ({Math.Abs((Limit - minValue) / (maxValue - minValue) * 100)}%)"; }

        public bool LimitEnabled
        {
            // False in grayscale mode and for the last stop; if no stop matches, the index is
            // null, which is not 4, so it follows CanModify.
            get => this.CanModify && currentSetting.FirstOrDefault(x => x.Name == this.SelectedRange)?.Index != 4;
        }

        public bool CanModify
        {
            get => !grayScale;
        }

        public Color Color1 { get => currentSetting[0].Color; }
        public Color Color2 { get => currentSetting[1].Color; }
        public Color Color3 { get => currentSetting[2].Color; }
        public Color Color4 { get => currentSetting[3].Color; }
        public Color Color5 { get => currentSetting[4].Color; }

        /// <summary>
        /// Offsets are returned as fractions from 0 to 1 rather than percents.
        /// </summary>
        public double Offset1 { get => currentSetting[0].Offset / 100; }
        public double Offset2 { get => currentSetting[1].Offset / 100; }
        public double Offset3 { get => currentSetting[2].Offset / 100; }
        public double Offset4 { get => currentSetting[3].Offset / 100; }

        public ICommand CloseCommand
        {
            get
            {
                // Created once on first access and reused afterwards.
                if (_closeCommmand == null)
                {
                    _closeCommmand = new RelayCommand(this.CloseCommand_Executed, this.CanExecute);
                }

                return _closeCommmand;
            }
        }

        private void Close()
        {
            Completed?.Invoke();
        }

        /// <summary>
        /// Maps a stop's position to the numbered properties that show it; index 4 raises only
        /// Color5, as there is no Offset5.
        /// </summary>
        void NotifyProperty(ColorStop item)
        {
            switch (item.Index)
            {
                case 0:
                    this.OnPropertyChanged(nameof(Color1));
                    this.OnPropertyChanged(nameof(Offset1));
                    break;
                case 1:
                    this.OnPropertyChanged(nameof(Color2));
                    this.OnPropertyChanged(nameof(Offset2));
                    break;
                case 2:
                    this.OnPropertyChanged(nameof(Color3));
                    this.OnPropertyChanged(nameof(Offset3));
                    break;
                case 3:
                    this.OnPropertyChanged(nameof(Color4));
                    this.OnPropertyChanged(nameof(Offset4));
                    break;
                case 4:
                    this.OnPropertyChanged(nameof(Color5));
                    break;
                default:
                    break;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Button commands

        private ICommand _closeCommmand;

        private void CloseCommand_Executed(object parameter)
        {
            this.Close();
        }
        /// <summary>
        /// The close command is always enabled.
        /// </summary>
        bool CanExecute(object parameter)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Mutable stop record; Index must equal its position in its list, since LimitMin and
        /// LimitMax use it to find neighbours.
        /// </summary>
        internal class ColorStop
        {
            public int Index;
            public string Name;
            public double Offset;
            public Color Color;

            public ColorStop(int index, string name, double offset, Color color)
            {
                this.Index = index;
                this.Name = name;
                this.Offset = offset;
                this.Color = color;
            }
        }
    }
}
