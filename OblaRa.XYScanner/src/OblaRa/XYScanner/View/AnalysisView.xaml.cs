/*
 * Lays out the XY analysis area as a single-column grid that holds a bitmap viewer, a PCD viewer
 * and, when the app state sets the map flag, its map view, each in its own row. Only one row is
 * visible at a time: each Show method gives its row star height and collapses the others to zero.
 * Before switching, the viewer being hidden is reset, which the Reset methods detect from a
 * nonzero row height. A left expander carries a rotated header while collapsed and sizes the
 * results box once on load.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JalteVia.View;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// Interaction logic for AnalysisView.xaml
    /// </summary>
    public partial class AnalysisView : UserControl, IView
    {
        private readonly BitmapView _bitmapView;
        private readonly PcdView _pcdView;

        /// <summary>
        /// Constructor
        /// </summary>
        public AnalysisView(BitmapView bitmapView, PcdView pcdView)
        {
            InitializeComponent();

            // Expanded from the start, so no rotated header is built until the user first
            // collapses it.
            LeftExpander.IsExpanded = true;

            _bitmapView = bitmapView;
            _pcdView = pcdView;

            Grid.SetRow(_bitmapView, 0);
            Grid.SetColumn(_bitmapView, 0);
            GridAnalysis.Children.Add(_bitmapView);

            Grid.SetRow(_pcdView, 1);
            Grid.SetColumn(_pcdView, 0);
            GridAnalysis.Children.Add(_pcdView);

            // Without the map flag, row 2 stays empty and the bitmap viewer is shown first.
            if (AppServices.State.IsOblaRaMap)
            {
                OblaRaMapView fsMapView = AppServices.State.MapView;
                Grid.SetRow(fsMapView, 2);
                Grid.SetColumn(fsMapView, 0);
                GridAnalysis.Children.Add(fsMapView);

                ShowOblaRaMap();
            }
            else
            {
                ShowBitmapViewer();
            }
        }

        public string Header => global::OblaRa.XYScanner.Properties.Resources.XyAnalysis;

        private bool _resizable;
        public bool Resizable
        {
            get => _resizable;
            set => _resizable = value;
        }
        public event VisibilityChangedHandler VisibilityChanged;

        /// <summary>
        /// ShowBitmapViewer
        /// </summary>
        public void ShowBitmapViewer()
        {
            // Exactly one of the three rows gets star height and the others get zero. The Reset
            // methods use a nonzero height as the sign that a viewer is currently shown, so the
            // viewer being left is reset before the heights change.
            ResetPcdViewer();

            GridAnalysis.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
            GridAnalysis.RowDefinitions[1].Height = new GridLength(0);
            GridAnalysis.RowDefinitions[2].Height = new GridLength(0);
        }

        /// <summary>
        /// ResetBitmapViewer
        /// </summary>
        public void ResetBitmapViewer()
        {
            // A star row has Value 1 and a collapsed row has 0, so the reset only runs when the
            // bitmap viewer is the one on screen.
            if (GridAnalysis.RowDefinitions[0].Height.Value > 0)
            {
                _bitmapView.Reset();
            }
        }

        /// <summary>
        /// ShowPcdViewer
        /// </summary>
        public void ShowPcdViewer()
        {
            ResetBitmapViewer();

            GridAnalysis.RowDefinitions[0].Height = new GridLength(0);
            GridAnalysis.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
            GridAnalysis.RowDefinitions[2].Height = new GridLength(0);
        }

        /// <summary>
        /// ShowOblaRaMap
        /// </summary>
        public void ShowOblaRaMap()
        {
            // The map row has no reset of its own, so both other viewers are reset, whichever of
            // them was showing.
            ResetBitmapViewer();
            ResetPcdViewer();

            GridAnalysis.RowDefinitions[0].Height = new GridLength(0);
            GridAnalysis.RowDefinitions[1].Height = new GridLength(0);
            GridAnalysis.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
        }

        /// <summary>
        /// ResetPcdViewer
        /// </summary>
        private void ResetPcdViewer()
        {
            if (GridAnalysis.RowDefinitions[1].Height.Value > 0)
            {
                _pcdView.Reset();
            }
        }

        private void LeftExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            // Reuses the TextBlock left from an earlier collapse, or builds a new one because
            // Expanded clears the header to null.
            TextBlock header = (TextBlock)LeftExpander.Header ?? new TextBlock();
            header.Text = global::OblaRa.XYScanner.Properties.Resources.XyAnalysis;
            header.Margin = new Thickness(0, 2, 0, 0);
            // A 90 degree layout rotation runs the title down the narrow collapsed strip.
            header.LayoutTransform = new RotateTransform { Angle = 90 };
            header.Style = FindResource("DescriptionTextBlock") as Style;
            LeftExpander.Header = header;
        }

        private void LeftExpander_Expanded(object sender, RoutedEventArgs e)
        {
            LeftExpander.Header = null;
        }

        private void LeftExpander_Loaded(object sender, RoutedEventArgs e)
        {
            // The guard keeps the height nonnegative: an expander 400 high gives a box 390 high,
            // while one 10 or less leaves the box as it is. The size is set once on load and not
            // tracked afterwards.
            if (LeftExpander.ActualHeight > 10)
            {
                ResultsGroupBox.Height = LeftExpander.ActualHeight - 10;
            }
        }
    }
}
