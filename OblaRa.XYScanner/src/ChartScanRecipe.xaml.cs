/*
 * Builds and fills a LightningChart XY view that shows a scanned picture as a stretched bitmap
 * behind rectangle and line outlines of batch measurement regions. CreateChart makes the chart and
 * returns the background annotation, which LoadImageIntoAnnotation then fills and sizes from two
 * image files. ApplyRecipe copies the supported measurement entries from a recipe into
 * BatchMeasurements and keeps the correction table. RenderPolygonSeries must run afterwards,
 * because it redraws one polygon series per entry from that shared state. Image bounds, outlines
 * and axis ranges all pass through MicrometerToUnitConverter, so they share one chart unit.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Views.ViewXY;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.View.Converters;
using System.Windows;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Collections.Generic;
using Arction.Wpf.Charting.Titles;
using NLog;
using OblaRa.Pilot.Recipe.Utils;

internal class RecipeChartBuilder
{
    //Logger
    private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

    //Converter
    private readonly MicrometerToUnitConverter micrometerToUnitConverter = new MicrometerToUnitConverter();

    /// <summary>
    /// Measurement entries to draw, keyed by copied recipe objects. ApplyRecipe empties and refills
    /// it, and RenderPolygonSeries reads it.
    /// </summary>
    public readonly SerializableDictionary<BatchMeasurementRecipe, Out> BatchMeasurements = new SerializableDictionary<BatchMeasurementRecipe, Out>();

    /// <summary>
    /// Correction values by name. ApplyRecipe sets this to the caller's own dictionary. While it is
    /// null, RenderPolygonSeries uses zero offsets and plain titles.
    /// </summary>
    private Dictionary<string, double> _measureCorrections;

    /// <summary>
    /// Builds a chart with one X and one Y axis and returns the annotation that later carries the
    /// picture; pass that annotation to LoadImageIntoAnnotation to show an image.
    /// </summary>
    public LightningChartUltimate CreateChart(out AnnotationXY roundAnnotation)
    {
        var chart = new LightningChartUltimate
        {
            Title = new Arction.Wpf.Charting.Titles.ChartTitle() { Text = string.Empty, MouseInteraction = false },
            ColorTheme = Arction.Wpf.Charting.ColorTheme.LightGray,
            ChartBackground = new Fill()
            {
                Color = Colors.LightGray,
                GradientFill = GradientFill.Solid
            },
            Background = System.Windows.Media.Brushes.LightGray
        };

        // Grouping the property changes between BeginUpdate and EndUpdate lets the chart apply
        // them together instead of redrawing after each one.
        chart.BeginUpdate();
        var view = chart.ViewXY;
        view.AxisLayout.AutoAdjustMargins = false;
        view.Margins = new Thickness(0);
        view.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.AllLeft;
        view.AxisLayout.XAxisAutoPlacement = XAxisAutoPlacement.AllBottom;
        // Taking the aspect ratio from the axis ranges, at a width-to-height ratio of 1, keeps one
        // unit the same length on both axes so the picture and outlines are not distorted.
        view.ZoomPanOptions.AspectRatioOptions.AspectRatio = ViewAspectRatio.AxisRange;
        view.ZoomPanOptions.AspectRatioOptions.ManualAspectRatioWH = 1;

        var axisX = view.XAxes[0];
        axisX.ValueType = AxisValueType.Number;
        // The X axis sits at the top and the Y axis is reversed below, which puts the origin at
        // the top-left corner, as in image pixel order where rows grow downward.
        axisX.VerticalAlign = AlignmentVertical.Top;
        axisX.MajorDivTickStyle.Alignment = Alignment.Far;
        axisX.MinorDivTickStyle.Alignment = Alignment.Far;
        axisX.LabelsPosition = Alignment.Far;
        axisX.Title.Visible = false;
        axisX.MajorGrid.Visible = false;
        axisX.LabelsColor = Colors.Red;


        var axisY = view.YAxes[0];
        axisY.ValueType = AxisValueType.Number;
        // Reversed so that Y values increase downward; a rectangle's Top is drawn above its Bottom
        // when Top is the smaller value.
        axisY.Reversed = true;
        axisY.Alignment = AlignmentHorizontal.Left;
        axisY.MajorDivTickStyle.Alignment = Alignment.Near;
        axisY.MinorDivTickStyle.Alignment = Alignment.Near;
        axisY.Title.Visible = false;
        axisY.MajorGrid.Visible = false;
        axisY.LabelsColor = Colors.Red;

        view.LegendBoxes.Clear();
        chart.ViewXY.Annotations.Clear();
        // The annotation is sized by axis values, so the bitmap stretches to whatever
        // AxisValuesBoundaries is later set to. Behind keeps it under the polygon series, and with
        // MouseInteraction off it does not catch clicks.
        roundAnnotation = new AnnotationXY(view, axisX, axisY)
        {
            Sizing = AnnotationXYSizing.AxisValuesBoundaries,
            Fill =
            {
                Style = RectFillStyle.Bitmap,
                Color = Colors.Transparent,
                GradientFill = GradientFill.Solid
            },
            Style = AnnotationStyle.Rectangle,
            MouseInteraction = false,
            Behind = true,
            Shadow = { Visible = false },
            TextStyle = { Visible = false },
            BorderLineStyle = { Width = 1, Color = Colors.Red }
        };
        roundAnnotation.Fill.Bitmap.Layout = BitmapFillLayout.Stretch;
        view.Annotations.Add(roundAnnotation);
        
        // The starting range is square on both axes, from 0 to the converted value of 50_000,
        // matching the 1:1 aspect ratio.
        axisX.SetRange(0, micrometerToUnitConverter.ScaleToFine(50_000));
        axisY.SetRange(0, micrometerToUnitConverter.ScaleToFine(50_000));

        chart.EndUpdate();
        return chart;
    }

    /// <summary>
    /// Shows the pixels of picturePath but takes the physical size from waferPath, which is decoded
    /// only for its pixel size and DPI. Any exception, such as an unreadable file, is logged and
    /// reported as false.
    /// </summary>
    public bool LoadImageIntoAnnotation(string waferPath, string picturePath, AnnotationXY ann)
    {
        System.Drawing.Image image = null;
        try
        {
            image = System.Drawing.Image.FromFile(picturePath);
            BitmapImage bitmap = new BitmapImage();

            bitmap.BeginInit();
            bitmap.UriSource = new Uri(waferPath);

            // The decode height equals the picture's height, so the wafer file is decoded with the
            // same row count.
            int loadResolution = image.Height;

            bitmap.DecodePixelHeight = loadResolution;

            int step = 1;
            // Reduction factor: pictures wider than 2050 pixels are decoded at one eighth of their
            // width, narrower ones at full width. For example, 4000 pixels gives factor 8 and a
            // decode width of 500, while 2000 pixels gives factor 1 and a decode width of 2000.
            int width = (image.Width > 2050) ? 8 : step;
            bitmap.DecodePixelWidth = image.Width / width;

            bitmap.EndInit();

            // Multiplying by the factor restores the full width before pixels are turned into
            // millimetres at 25.4 mm per inch. Example: factor 8, PixelWidth 500 and DpiX 300 give
            // 8 * 500 * 25.4 / 300 = 338.67 mm. The height needs no factor because it is decoded
            // at full size.
            double waferWidth = width * bitmap.PixelWidth * 25.4 / bitmap.DpiX;
            double waferHeight = (bitmap.PixelHeight * 25.4 / bitmap.DpiY);

            MemoryStream memoryStream = new MemoryStream();
            // The picture is resampled to the decoded size without keeping its aspect ratio, so
            // wide pictures are squeezed to one eighth of their width; the annotation stretches
            // them back to the physical width.
            System.Drawing.Image resized = ResizeImage(image,
                new System.Windows.Size(bitmap.DecodePixelWidth, bitmap.DecodePixelHeight), false);
            // The original is disposed at once and the variable now holds the resized copy, so the
            // finally block disposes that copy instead.
            image.Dispose();
            image = resized;
            // Saving as PNG into memory and decoding it again turns the System.Drawing bitmap into
            // a WPF BitmapFrame that the fill accepts. Position is reset to 0 so decoding starts
            // at the beginning of the stream.
            image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
            memoryStream.Position = 0;
            ann.Fill.Bitmap.Image = BitmapFrame.Create(memoryStream);
            // Millimetres times 1000 give micrometres, which the converter turns into chart units.
            // The image then spans from the origin to its physical width and height.
            ann.AxisValuesBoundaries.SetValues(0, micrometerToUnitConverter.ScaleToFine(waferWidth * 1000), 0,
                micrometerToUnitConverter.ScaleToFine(waferHeight * 1000));
            return true;
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            return false;
        }
        finally
        {
            // Runs on success and on failure; image is still null if FromFile threw.
            image?.Dispose();
        }
    }

    /// <summary>
    /// Returns a new bitmap that the caller must dispose. With preserveAspectRatio, the image is
    /// fitted inside size by using the smaller of the two scale factors.
    /// </summary>
    public static System.Drawing.Image ResizeImage(System.Drawing.Image image, System.Windows.Size size,
        bool preserveAspectRatio = true)
    {
        int newWidth;
        int newHeight;
        if (preserveAspectRatio)
        {
            int originalWidth = image.Width;
            int originalHeight = image.Height;
            float percentWidth = (float)size.Width / (float)originalWidth;
            float percentHeight = (float)size.Height / (float)originalHeight;
            // Example: fitting 400x200 into 100x100 gives factors 0.25 and 0.5; 0.25 is chosen and
            // the result is 100x50. The int casts truncate, so a side can come out one pixel short
            // of the exact product.
            float percent = percentHeight < percentWidth ? percentHeight : percentWidth;
            newWidth = (int)(originalWidth * percent);
            newHeight = (int)(originalHeight * percent);
        }
        else
        {
            newWidth = (int)size.Width;
            newHeight = (int)size.Height;
        }

        System.Drawing.Image newImage = new Bitmap(newWidth, newHeight);
        using (var graphicsHandle = System.Drawing.Graphics.FromImage(newImage))
        {
            // Nearest-neighbour sampling copies whole source pixels without blending, so edges in
            // the scaled image stay hard.
            graphicsHandle.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            graphicsHandle.DrawImage(image, 0, 0, newWidth, newHeight);
        }

        return newImage;
    }

    /// <summary>
    /// Replaces every polygon series on the chart with one series per BatchMeasurements entry, so
    /// it has to run again after ApplyRecipe for a new recipe to show.
    /// </summary>
    public void RenderPolygonSeries(LightningChartUltimate chart)
    {
        chart.BeginUpdate();
        chart.ViewXY.PolygonSeries.Clear();
        foreach (var i in BatchMeasurements)
        {
            double offsetX = 0;
            double offsetY = 0;
            //The correction value use name "xxx_distance_X"
            if (_measureCorrections != null)
            {
                // Only edge recipes get position offsets. Their CorrectionX and CorrectionY hold
                // the names of correction values, and a name that is empty or missing from the
                // table leaves the offset at 0.
                if (i.Key is BatchEdgeRecipe)
                {
                    if (!String.IsNullOrEmpty(((BatchEdgeRecipe)i.Key).CorrectionX) && _measureCorrections.ContainsKey(((BatchEdgeRecipe)i.Key).CorrectionX))
                        offsetX = _measureCorrections[((BatchEdgeRecipe)i.Key).CorrectionX];
                    if (!String.IsNullOrEmpty(((BatchEdgeRecipe)i.Key).CorrectionY) && _measureCorrections.ContainsKey(((BatchEdgeRecipe)i.Key).CorrectionY))
                        offsetY = _measureCorrections[((BatchEdgeRecipe)i.Key).CorrectionY];
                }
            }

            PolygonSeries poseSeries = new PolygonSeries(chart.ViewXY, chart.ViewXY.XAxes[0],
                chart.ViewXY.YAxes[0]);
            poseSeries.Title.Visible = true;
            poseSeries.Title.Text = i.Key.Name;
            poseSeries.Title.Font.Size = 18;
            poseSeries.Fill.Style = RectFillStyle.None;
            poseSeries.Border.Color = Colors.Black;
            poseSeries.Title.Color = Colors.Red;
            if (_measureCorrections != null)
            {
                // Edge names give their title keys by substitution: for example, "A_Edge" looks up
                // "A_Distance_X" and "A_Distance_Y", and the values are appended only when both
                // keys exist. Other names are looked up as they stand.
                if (i.Key.Name.Contains("_Edge"))
                {
                    string xkey = i.Key.Name.Replace("_Edge", "_Distance_X");
                    string ykey = i.Key.Name.Replace("_Edge", "_Distance_Y");
                    if (_measureCorrections.ContainsKey(xkey) && _measureCorrections.ContainsKey(ykey))
                        poseSeries.Title.Text += "(X:" + _measureCorrections[xkey].ToString() + ", Y:" + _measureCorrections[ykey].ToString() + ")";
                }
                else
                {
                    if (_measureCorrections.ContainsKey(i.Key.Name))
                        poseSeries.Title.Text += "(" + _measureCorrections[i.Key.Name].ToString();
                }
            }

            poseSeries.Title.Shadow.Style = TextShadowStyle.Normal;
            // Area recipes use a shifted copy of their RectArea, so the unit conversion below does
            // not change the recipe's own rectangle. The corners go left-top, left-bottom,
            // right-bottom, right-top.
            if (i.Key is BatchAreaMeasurementRecipe ri1)
            {
                RectArea rectArea = new RectArea
                {
                    Left = ri1.RectArea.Left + offsetX,
                    Right = ri1.RectArea.Right + offsetX,
                    Top = ri1.RectArea.Top + offsetY,
                    Bottom = ri1.RectArea.Bottom + offsetY
                };
                micrometerToUnitConverter.ConvertRectToFine(rectArea);
                poseSeries.Points = new PointDouble2D[] {
                                            new PointDouble2D(rectArea.Left, rectArea.Top),
                                            new PointDouble2D(rectArea.Left, rectArea.Bottom),
                                            new PointDouble2D(rectArea.Right, rectArea.Bottom),
                                            new PointDouble2D(rectArea.Right, rectArea.Top)
                                          };
            }
            else if (i.Key is BatchProfileMeasurementRecipe ri2)
            {
                // Profile recipes are drawn as a thick green line: the points start, end, start
                // form a polygon with no area. Offsets are not applied to them.
                poseSeries.Border.Color = Colors.Green;
                poseSeries.Border.Width = 20;
                var sx = micrometerToUnitConverter.ScaleToFine(ri2.BatchProfile.StartX);
                var sy = micrometerToUnitConverter.ScaleToFine(ri2.BatchProfile.StartY);
                var ex = micrometerToUnitConverter.ScaleToFine(ri2.BatchProfile.EndX);
                var ey = micrometerToUnitConverter.ScaleToFine(ri2.BatchProfile.EndY);
                poseSeries.Points = new PointDouble2D[] {
                                                new PointDouble2D(sx, sy),
                                                new PointDouble2D(ex, ey),
                                                new PointDouble2D(sx, sy)
                                              };
            }

            // Recipe types other than area and profile reach this point with no points set, so an
            // empty series that has only a title is added for them.
            poseSeries.Behind = false;
            poseSeries.MouseInteraction = true;
            chart.ViewXY.PolygonSeries.Add(poseSeries);
        }
        chart.EndUpdate();
    }

    /// <summary>
    /// Stores the correction table and rebuilds BatchMeasurements from the recipe. With a null
    /// recipe the map stays empty, but the table is still stored.
    /// </summary>
    public void ApplyRecipe(Recipe recipe, Dictionary<string, double> dictMeasureOffsetList)
    {
        _measureCorrections = dictMeasureOffsetList;
        BatchMeasurements.Clear();
        if (recipe == null)
            return;

        ToGenerateDictList(recipe);
    }

    /// <summary>
    /// Copies each entry into new key and value objects, including new nested rectangles and
    /// profiles. An entry is kept only when its key is a BatchEdgeRecipe or a BatchKneepointRecipe
    /// and its value is a CSVOut; all other entries are skipped without notice.
    /// </summary>
    private void ToGenerateDictList(Recipe recipe)
    {
        foreach (var x in recipe.BatchParameters.BatchMeasurements)
        {
            BatchMeasurementRecipe ri_key = null;
            Out ri_outValue = null;
            if (x.Key is BatchEdgeRecipe)
            {
                var br = x.Key as BatchEdgeRecipe;
                ri_key = new BatchEdgeRecipe()
                {
                    Input = br.Input,
                    CorrectionX = br.CorrectionX,
                    CorrectionY = br.CorrectionY,
                    EdgeDirection = br.EdgeDirection,
                    Name = br.Name,
                    RectArea = new RectArea()
                    {
                        Left = br.RectArea.Left,
                        Right = br.RectArea.Right,
                        Top = br.RectArea.Top,
                        Bottom = br.RectArea.Bottom,
                        PixelUnit = br.RectArea.PixelUnit
                    }
                };
            }
            else if (x.Key is BatchKneepointRecipe)
            {
                var br = x.Key as BatchKneepointRecipe;
                ri_key = new BatchKneepointRecipe()
                {
                    Input = br.Input,
                    CorrectionX = br.CorrectionX,
                    CorrectionY = br.CorrectionY,
                    Name = br.Name,
                    BatchProfile = new BatchProfile()
                    {
                        StartX = br.BatchProfile.StartX,
                        StartY = br.BatchProfile.StartY,
                        EndX = br.BatchProfile.EndX,
                        EndY = br.BatchProfile.EndY,
                        Width = br.BatchProfile.Width
                    }
                };
            }

            // Only Level and Name are carried over from a CSVOut value.
            if (x.Value is CSVOut)
            {
                var ro = x.Value as CSVOut;
                ri_outValue = new CSVOut
                {
                    Level = ro.Level,
                    Name = ro.Name
                };
            }

            if (ri_key != null && ri_outValue != null)
                BatchMeasurements.Add(ri_key, ri_outValue);
        }
    }
}
