/*
 * Shows a scanned image inside a LightningChart XY view as rectangle annotations filled with
 * bitmaps, on a 50 mm square area with equal X and Y scale and a Y axis that grows downward.
 * CreateChart has to run before LoadBitmap or Reset, because both use Chart and the annotation
 * slots it creates. LoadBitmap clears every annotation and then loads either one file into slot 0
 * or, for names ending in one of nine time patterns, nine numbered files into slots 0 to 8.
 * LoadBitmapFragment cuts each file into tiles that fit the render device's texture limits and
 * places them after what earlier slots already cover. The state they share is _annotationMatrix.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.ViewXY;
using JalteVia.View;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Arction.Wpf.Charting.Axes;
using NLog;
using OblaRa.XYScanner.View.Converters;

namespace OblaRa.XYScanner.View
{
    public partial class BitmapView : IView
    {
        #region Properties

        public string Header
        {
            get { return Strings.Name; }
        }

        /// <summary>
        /// Getter/setter for a flag indicating whether the view is resizable.
        /// This flag signals the logic to render the correct control set
        /// (resize or not) around the view control.
        /// </summary>
        public bool Resizable { get; set; }

        public event VisibilityChangedHandler VisibilityChanged;

        #endregion Properties

        #region Member variables

        /// <summary>
        /// Converter used to convert micrometer to user unit and vice versa
        /// </summary>
        private readonly MicrometerToUnitConverter _xmicrometerToUnitConverter = new MicrometerToUnitConverter();

        /// <summary>
        /// Holds nine slots, one per fragment file. Each slot maps a tile index (iRow *
        /// numberOfCols + jCol) to its annotation. Key 0 of every slot is created by CreateChart
        /// and is kept across loads, while LoadBitmap removes the other keys.
        /// </summary>
        private readonly Dictionary<int, AnnotationXY>[] _annotationMatrix = new Dictionary<int, AnnotationXY>[9];

        #endregion Member variables

        #region Constructor

        public BitmapView()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Methods

        #region LightningChart Ultimate

        /// <summary>
        /// Returns logger of this application module
        /// </summary>
        private static Logger Logger
        {
            get { return AppServices.Logger; }
        }

        /// <summary>
        /// Stays null until CreateChart runs, so LoadBitmap and Reset need CreateChart to have been
        /// called first.
        /// </summary>
        public LightningChartUltimate Chart { get; private set; }

        /// <summary>
        /// Builds the chart, configures it between BeginUpdate and EndUpdate so all the settings
        /// apply as one batch, then adds it to GridBitmap.
        /// </summary>
        public void CreateChart()
        {
            #region Chart DataBind

            Chart = new LightningChartUltimate();

            { //Configure Chart
                Chart.ChartMessage += OnChartMessage;
                Chart.BeginUpdate();
                { //Chart title
                    Chart.Title = new ChartTitle
                    {
                        Text = "",
                        MouseInteraction = false,
                    };
                }

                Chart.Margin = new Thickness(5);
                Chart.ColorTheme = ColorTheme.LightGray;
                Chart.ChartBackground = new Arction.Wpf.Charting.Fill()
                    { Color = (System.Windows.Media.Color)FindResource("PrimaryHueMidBrush-Color"), GradientFill = GradientFill.Solid };
                Chart.Background = (System.Windows.Media.Brush)FindResource("PrimaryHueMidBrush");

                var view = Chart.ViewXY;

                { //Configure ViewXY
                    // With automatic margins and axis placement switched off, the axes stay where
                    // the settings below put them.
                    view.AxisLayout.AutoAdjustMargins = false; 
                    view.Margins = new Thickness(0);
                    view.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.None;
                    view.AxisLayout.XAxisAutoPlacement = XAxisAutoPlacement.None;

                    // EqualScale makes one axis unit the same length on X and Y, so tiles placed
                    // in axis units keep their physical proportions.
                    view.ZoomPanOptions.AspectRatioOptions.AspectRatio = ViewAspectRatio.EqualScale;
                    view.ZoomPanOptions.AspectRatioOptions.ManualAspectRatioWH = 1;

                    view.ZoomPanOptions.RightToLeftZoomAction = RightToLeftZoomActionXY.Zoom;

                    view.LegendBoxes[0].Visible = false;

                    { //Configure Axes

                        var xAxis = view.XAxes[0];
                        xAxis.ValueType = AxisValueType.Number;
                        xAxis.VerticalAlign = AlignmentVertical.Bottom;
                        xAxis.MajorDivTickStyle.Alignment = Alignment.Near;
                        xAxis.MinorDivTickStyle.Alignment = Alignment.Near;
                        xAxis.LabelsPosition = Alignment.Near;
                        xAxis.Title.Visible = false;
                        xAxis.MajorGrid.Visible = false;
                        xAxis.LabelsColor = Colors.Red;

                        {
                            var yAxis = view.YAxes[0];
                            yAxis.ValueType = AxisValueType.Number;
                            // With Y reversed, larger Y values sit lower on screen, so a tile
                            // whose bottom bound is the previous tile's YMax is drawn beneath that
                            // tile, the same way image rows run.
                            yAxis.Reversed = true;
                            yAxis.Alignment = AlignmentHorizontal.Left;
                            yAxis.MajorDivTickStyle.Alignment = Alignment.Far;
                            yAxis.MinorDivTickStyle.Alignment = Alignment.Far;
                            yAxis.Title.Visible = false;
                            yAxis.MajorGrid.Visible = false;
                            yAxis.LabelsColor = Colors.Red;
                            // ScaleToFine takes micrometres, so 50 * 1000 gives the axis range in
                            // whatever unit the converter produces.
                            xAxis.SetRange(0, _xmicrometerToUnitConverter.ScaleToFine(50.0 * 1000)); // 50 mm x 50 mm
                            yAxis.SetRange(0, _xmicrometerToUnitConverter.ScaleToFine(50.0 * 1000)); // 50 mm x 50 mm
                        }
                    }


                    // Creates the key 0 annotation of every slot up front. LoadBitmapFragment can
                    // then always fetch key 0, and its scan of earlier slots always finds a
                    // dictionary.
                    for (int i = 0; i < _annotationMatrix.Length; i++)
                    {
                        CreateAnnotation(i, 0, view);
                    }
                }


                Chart.EndUpdate();
            }
            #endregion Chart DataBind

            GridBitmap.Children.Add(Chart);
        }

        private void OnChartMessage(ChartMessageInfo e)
        {
            string message = "Chart {chartControl.Title.Text}" + " : " + e.MessageSeverity.ToString() + ": " + e.Description + ": " + e.Details;

            // Write message to Output window of VS
            System.Diagnostics.Trace.WriteLine(message);

            // Write message to log if the message severity warrants
            if ((int)e.MessageSeverity > 30)
            {
                Logger.Error(message);
            }
        }

        /// <summary>
        /// Returns null for slot indexes past the nine slots, and creates a slot's dictionary on
        /// first use. An existing key returns the annotation already stored, so nothing is added
        /// twice. A new annotation is sized by axis values, drawn behind series, tagged like "2-3",
        /// and added to both the matrix and the view.
        /// </summary>
        private Arction.Wpf.Charting.Annotations.AnnotationXY CreateAnnotation(int i, int j, ViewXY view)
        {
            if (i >= _annotationMatrix.Length)
                return null;

            // Ensure dimension 1 of the matrix exists
            if (_annotationMatrix[i] == null)
            {
                _annotationMatrix[i] = new Dictionary<int, AnnotationXY>();
            }

            // Return existing item
            if (_annotationMatrix[i].ContainsKey(j))
            {
                return _annotationMatrix[i][j];
            }

            //Add Ann
            var ann = new AnnotationXY(view, view.XAxes[0], view.YAxes[0])
            {
                Sizing = AnnotationXYSizing.AxisValuesBoundaries,
            };

            // The bitmap is stretched to whatever axis rectangle the annotation is given, so the
            // tile's pixel size has no effect on where it is drawn.
            ann.Fill.Style = RectFillStyle.Bitmap;
            ann.Fill.Bitmap.Layout = BitmapFillLayout.Stretch;
            ann.Fill.Color = Colors.Transparent;
            ann.Fill.GradientFill = GradientFill.Solid;
            ann.Fill.BitmapSmoothing = BitmapSmoothing.Bilinear;
            ann.Style = AnnotationStyle.Rectangle;

            {
                //annotation
                ann.MouseInteraction = false;
                ann.Behind = true;

                ann.Shadow.Visible = false;

                ann.TextStyle.Visible = false;

                ann.BorderLineStyle.Width = 1f;
                ann.BorderLineStyle.Color = Colors.Red;
                ann.Tag = i + "-" + j;
            }

            // The annotation starts with zero size and stays invisible until LoadBitmapFragment
            // sets its bounds.
            ann.AxisValuesBoundaries.SetValues(0, 0, 0, 0);

            _annotationMatrix[i].Add(j, ann);

            view.Annotations.Add(ann);

            return ann;
        }

        /// <summary>
        /// The texture maximums are read from the render device, and 16384 is used when a maximum
        /// is reported as 0. x caps the image height and y caps the width.
        /// </summary>
        private void LoadBitmapFragment(string fileName, int xIndex)
        {
            var maxTextureHeight = Chart.GetRenderDeviceInfo().TextureMaxHeight;
            var maxTextureWidth = Chart.GetRenderDeviceInfo().TextureMaxWidth;

            var x = maxTextureHeight == 0 ? 16384 : maxTextureHeight;
            var y = maxTextureWidth == 0 ? 16384 : maxTextureWidth;
            double left = 0;
            double bottom = 0;

            // Compute left
            int ii = xIndex - 1;
            // left starts at the largest XMax of any tile in an earlier slot, so this slot begins
            // to the right of them. If slot 0 ends at 30, slot 1 starts at 30. Keys are read as 0
            // to Count-1.
            while (ii >= 0)
            {
                for (var j = _annotationMatrix[ii].Values.Count - 1; j >= 0; j--)
                {
                    double right = _annotationMatrix[ii][j].AxisValuesBoundaries.XMax;
                    if (right > left)
                        left = right;
                }
                ii--;
            }

            try
            {
                using (var image = System.Drawing.Image.FromFile(fileName))
                {

                // Ceiling division: a 20000 px wide image with y = 16384 gives (19999 / 16384) + 1
                // = 2 vertical strips, and a 16384 px wide image gives 1. "Rows" split the width
                // and "cols" split the height.
                var numberOfRows = (image.Width - 1) / y + 1;
                var numberOfCols = (image.Height - 1) / x + 1;
                var b = new System.Drawing.Bitmap[numberOfRows * numberOfCols];

                // Before each strip, left moves to the largest XMax among this slot's tiles, so
                // strip iRow sits to the right of strip iRow - 1. For iRow 0 only key 0 exists,
                // and its bounds are still zero.
                for (var iRow = 0; iRow < numberOfRows; iRow++)
                {
                    // Update left for iRow
                    foreach (var tile in _annotationMatrix[xIndex].Values)
                    {
                        double right = tile.AxisValuesBoundaries.XMax;
                        if (right > left)
                            left = right;
                    }

                    // Each strip starts again from the top of the axis.
                    bottom = 0;


                    for (var jCol = 0; jCol < numberOfCols; jCol++)
                    {
                        // update bottom for jCol
                        for (var kk = jCol - 1; kk >= 0; kk--)
                        {
                            double top = _annotationMatrix[xIndex][iRow * numberOfCols + kk].AxisValuesBoundaries.YMax;
                            if (top > bottom)
                                bottom = top;
                        }


                        // In a 2 x 2 split, strip 1, piece 0 gets index 2.
                        var index = iRow * numberOfCols + jCol;

                        b[index] = new Bitmap(fileName);


                        // The physical size in mm is pixels * 25.4 / dpi, divided by the split
                        // count. For example, 1000 px at 254 dpi is 100 mm, and split in two that
                        // gives 50 mm per tile.
                        double width = b[index].Width * 25.4 / b[index].HorizontalResolution / numberOfRows; // in mm
                        double height = b[index].Height * 25.4 / b[index].VerticalResolution / numberOfCols; // in mm

                        // Cut a piece of bitmap
                        var cutSize = new System.Drawing.Size(image.Width / numberOfRows, image.Height / numberOfCols);
                        var startPoint = new System.Drawing.Point((iRow) * image.Width / numberOfRows, (jCol) * image.Height / numberOfCols);
                        var targetSize = new System.Drawing.Size(b[index].Width / numberOfRows, b[index].Height / numberOfCols);
                        var targetPoint = new System.Drawing.Point(0, 0);
                        b[index].Dispose();

                        var newImage = new Bitmap(targetSize.Width, targetSize.Height);
                        using (var graphics = Graphics.FromImage(newImage))
                        {
                            // Source and target rectangles have the same pixel size here, so
                            // nearest-neighbour sampling copies pixels one to one.
                            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                            var sourceRectangle = new Rectangle(startPoint.X, startPoint.Y, cutSize.Width, cutSize.Height);
                            var targetRectangle = new Rectangle(targetPoint.X, targetPoint.Y, targetSize.Width, targetSize.Height);
                            graphics.DrawImage(image, targetRectangle, sourceRectangle, GraphicsUnit.Pixel);

                        }

                        // The tile is encoded as PNG in memory and rewound, so BitmapFrame.Create
                        // reads it from the start.
                        var memoryStream = new MemoryStream();
                        newImage.Save(memoryStream, ImageFormat.Png);
                        memoryStream.Position = 0;
                        newImage.Dispose();

                        // Tile 0 reuses the slot's persistent annotation. Other tiles get a new
                        // annotation from CreateAnnotation, or the existing one if the key is
                        // already there.
                        var ann = index == 0 ? _annotationMatrix[xIndex][0] : CreateAnnotation(xIndex, index, Chart.ViewXY);
                        if (ann != null)
                        {
                            // When the image is split, borders are hidden so no red lines show
                            // between tiles.
                            if (numberOfRows > 1 || numberOfCols > 1)
                                ann.BorderVisible = false;

                            ann.Fill.Bitmap.Image = BitmapFrame.Create(memoryStream);

                            // mm * 1000 gives micrometres, which the converter turns into axis
                            // units. The tile spans left to left + width on X and bottom to bottom
                            // + height on Y.
                            ann.AxisValuesBoundaries.SetValues(left, left + _xmicrometerToUnitConverter.ScaleToFine(width * 1000), bottom,
                                bottom + _xmicrometerToUnitConverter.ScaleToFine(height * 1000));
                        }
                    }
                }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs inside one BeginUpdate/EndUpdate batch. Every annotation loses its image and bounds
        /// first, and keys Count-1 down to 1 are removed, so only key 0 of each slot survives the
        /// new load.
        /// </summary>
        public void LoadBitmap(string imageName)
        {
            Chart.BeginUpdate();

            foreach (var line in _annotationMatrix)
            {
                if (line != null)
                {
                    foreach (var ann in line.Values)
                    {
                        ann.Fill.Bitmap.Image = null;
                        ann.AxisValuesBoundaries.SetValues(0, 0, 0, 0);
                    }

                    for (var i = line.Count - 1; i > 0; i--)
                    {
                        line.Remove(i);
                    }
                }
            }

            // Support new selected time pattern
            if (imageName.EndsWith(Strings.TimePattern11) ||
                imageName.EndsWith(Strings.TimePattern12) ||
                imageName.EndsWith(Strings.TimePattern13) ||
                imageName.EndsWith(Strings.TimePattern21) ||
                imageName.EndsWith(Strings.TimePattern22) ||
                imageName.EndsWith(Strings.TimePattern23) ||
                imageName.EndsWith(Strings.TimePattern31) ||
                imageName.EndsWith(Strings.TimePattern32) ||
                imageName.EndsWith(Strings.TimePattern33))
            {
                // Builds nine file names by putting '1' to '9' at position Length - 5, the
                // character just before a four-character extension. For "scan_5.png", slot 0 loads
                // "scan_1.png" and slot 8 loads "scan_9.png". Slots load in order, so each slot's
                // left offset comes from the slots already loaded.
                for (var xIndex = 0; xIndex < _annotationMatrix.Length; xIndex++)
                {
                    var imageCharArray = imageName.ToCharArray();
                    switch (xIndex)
                    {
                        case 0: imageCharArray[imageName.Length - 5] = '1'; break;
                        case 1: imageCharArray[imageName.Length - 5] = '2'; break;
                        case 2: imageCharArray[imageName.Length - 5] = '3'; break;
                        case 3: imageCharArray[imageName.Length - 5] = '4'; break;
                        case 4: imageCharArray[imageName.Length - 5] = '5'; break;
                        case 5: imageCharArray[imageName.Length - 5] = '6'; break;
                        case 6: imageCharArray[imageName.Length - 5] = '7'; break;
                        case 7: imageCharArray[imageName.Length - 5] = '8'; break;
                        case 8: imageCharArray[imageName.Length - 5] = '9'; break;
                    }

                    imageName = new string(imageCharArray);

                    LoadBitmapFragment(imageName, xIndex);
                }
            }
            else
            {
                // Any other name is loaded as a single fragment into slot 0.
                LoadBitmapFragment(imageName, 0);
            }

            Chart.EndUpdate();
        }

        /// <summary>
        /// Unlike LoadBitmap, only the images are cleared. Bounds and extra tile annotations stay
        /// in place, so the next LoadBitmap still removes them.
        /// </summary>
        public void Reset()
        {
            foreach (var line in _annotationMatrix)
            {
                if (line != null)
                {
                    foreach (var ann in line.Values)
                    {
                        ann.Fill.Bitmap.Image = null;
                    }
                }
            }
        }

        #endregion LightningChart

        #endregion Methods
    }
}
