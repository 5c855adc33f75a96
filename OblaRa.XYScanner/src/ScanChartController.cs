/*
 * Builds and maintains 3D LightningChart views of a scanner recipe's scan area: a main chart or a
 * secondary chart is created, then DrawScanArea fills it with one translucent box for the batch
 * area and one for each batch job. Both create methods store the chart in _chart and set
 * _isForClose, so whichever was created last decides which chart later camera resets and refreshes
 * act on, and how far away the camera sits. ConfigureAxes sets _xScale, which DrawScanArea divides
 * by, so a create method must run before drawing. Clicking a job box raises JobSelected with that
 * job's name, and double-clicking a chart resets its camera.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views;
using Arction.Wpf.Charting.Views.View3D;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.View.Converters;
using NLog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

internal class ScanChartController
{
  /// <summary>
  /// Height of the tallest drawn box in coarse units, stored by DrawScanArea before the 10000 µm
  /// minimum is applied.
  /// </summary>
  public double PlotHeight = 3000;
  public double ScrollOffset;

  private readonly MicrometerToUnitConverter m2p = new MicrometerToUnitConverter();
  private LightningChartUltimate _chart;
  /// <summary>
  /// Stage Y travel in micrometers; recipe StartPosY values are mirrored against it to get chart X
  /// coordinates.
  /// </summary>
  private const int STAGE_REAL_POINTS_IN_Y_DIR = 350000;
  private int _xScale;
  private bool _isForClose;

  /// <summary>
  /// Maps each clickable box to the name passed to JobSelected; rebuilt on every DrawScanArea call
  /// that has a recipe.
  /// </summary>
  private Dictionary<Polygon3D, string> _polygonsArl;
  private Polygon3D _jobArea;
  private NLog.Logger _log => AppServices.Logger;

  /// <summary>
  /// A negative value means no job is selected, so no marker is drawn; SetFocusRange sets it.
  /// </summary>
  private double currentSelectedJobLineX = -1;
  private double currentSelectedJobSweep;

  public event JobSelectedHandler JobSelected;

  public LightningChartUltimate CreateMainChart()
  {
    // The main chart uses the closer camera distance in set3dViewResetFlag.
    _isForClose = true;
    LightningChartUltimate chart = new LightningChartUltimate();
    chart.ChartMessage += messageHandler;

    chart.BeginUpdate();
    chart.FontFamily = new FontFamily(StringTableLoader.GetString(3503));
    // Only the main chart forwards chart engine messages to the trace output and the log.
    chart.ChartRenderOptions.AntiAliasLevel = 0;
    chart.ChartRenderOptions.DeviceType = RendererDeviceType.AutoPreferD9;

    chart.View3D.LegendBox.Visible = false;
    chart.MouseDoubleClick += chart_MouseDoubleClick;

    //set color of background 
    chart.ColorTheme = ColorTheme.LightGray;
    chart.ChartBackground = new Fill { Color = Colors.White, GradientFill = GradientFill.Solid };
    chart.Background = Brushes.White;

    //set chart title
    chart.ChartName = StringTableLoader.GetString(3488);
    chart.Title = new ChartTitle() { Text = "" };
    //Set chart active view.
    View3D view3D = chart.View3D;
    chart.ActiveView = ActiveView.View3D;

    ////define grid color
    Color gridColor = Color.FromArgb(20, 240, 240, 240);

    AxisX3D xAxis = view3D.XAxisPrimary3D;
    xAxis.ValueType = AxisValueType.Number;
    xAxis.MouseInteraction = false;
    xAxis.AxisThickness = 0.01;

    xAxis.ScaleNibs.Color = gridColor;

    AxisZ3D zAxis = view3D.ZAxisPrimary3D;
    zAxis.ValueType = AxisValueType.Number;
    zAxis.MouseInteraction = false;
    zAxis.AxisThickness = 0.01;

    zAxis.ScaleNibs.Color = gridColor;

    AxisY3D yAxis = view3D.YAxisPrimary3D;
    yAxis.ValueType = AxisValueType.Number;
    yAxis.AutoFormatLabels = false;
    // The handler returns an empty string, so the height axis shows no value labels.
    yAxis.FormatValueLabel += yAxis_FormatValueLabel;
    yAxis.MouseInteraction = false;
    yAxis.AxisThickness = 0.01;

    yAxis.ScaleNibs.Color = gridColor;

    zAxis.Location = AxisZLocation3D.BottomLeft;

    ConfigureAxes(chart.View3D);

    // Every wall is hidden so only the scan-area boxes and axes are drawn.
    foreach (WallBase bWall in chart.View3D.GetWalls())
    {
      bWall.Visible = false;
    }

    setup3DViewProperties(view3D, true);
    chart.EndUpdate();

    _chart = chart;

    return chart;
  }

  public LightningChartUltimate CreateSecondaryChart()
  {
    // The secondary chart uses the farther camera distance on reset.
    _isForClose = false;
    LightningChartUltimate orthogonalChart = new LightningChartUltimate
    {
      Title = new ChartTitle() { Text = "", MouseInteraction = false },
      Margin = new Thickness(5, 5, 5, 0),

      ColorTheme = ColorTheme.LightGray,
      ChartBackground = new Fill { Color = Colors.White, GradientFill = GradientFill.Solid },
      Background = Brushes.White
    };

    orthogonalChart.BeginUpdate();
    orthogonalChart.FontFamily = new FontFamily(StringTableLoader.GetString(3510));
    View3D orthogonalView3D = orthogonalChart.View3D;
    {

      orthogonalView3D.WallOnBottom.GridStripColorX = Colors.Gray;
      orthogonalView3D.WallOnBottom.GridStripColorZ = Colors.Gray;
      // The bottom wall stays visible but draws no grid strips; the other four walls are hidden
      // below.
      orthogonalView3D.WallOnBottom.GridStrips = WallGridStripXZ.None;

      orthogonalView3D.WallOnLeft.Visible = false;
      orthogonalView3D.WallOnRight.Visible = false;
      orthogonalView3D.WallOnBack.Visible = false;
      orthogonalView3D.WallOnFront.Visible = false;

      setup3DViewProperties(orthogonalView3D, false);

      orthogonalChart.ActiveView = ActiveView.View3D;
      AxisX3D xAxis = orthogonalView3D.XAxisPrimary3D;
      {
        xAxis.ValueType = AxisValueType.Number;
        xAxis.LabelsColor = Colors.Red;
        xAxis.MouseInteraction = false;
      }

      AxisZ3D zAxis = orthogonalView3D.ZAxisPrimary3D;
      {
        zAxis.ValueType = AxisValueType.Number;
        zAxis.LabelsColor = Colors.Red;
        zAxis.MouseInteraction = false;
      }

      AxisY3D yAxis = orthogonalView3D.YAxisPrimary3D;
      {
        yAxis.ValueType = AxisValueType.Number;
        yAxis.AutoFormatLabels = false;
        yAxis.FormatValueLabel += yAxis_FormatValueLabel;
        yAxis.LabelsColor = Colors.Red;
        yAxis.MouseInteraction = false;
      }


      zAxis.Location = AxisZLocation3D.BottomLeft;

      ConfigureAxes(orthogonalView3D);


    };

    orthogonalChart.MouseDoubleClick += chart_MouseDoubleClick;

    orthogonalChart.EndUpdate();
    // Replaces any chart stored earlier, so later resets and refreshes act on this chart.
    _chart = orthogonalChart;

    return orthogonalChart;
  }

  /// <summary>
  /// Puts back the default axis ranges and camera of _chart, overwriting any ranges or zoom that
  /// DrawScanArea set.
  /// </summary>
  public void RefreshChart()
  {
    View3D view3D = _chart.View3D;
    _chart.BeginUpdate();

    {
      ConfigureAxes(view3D);
      set3dViewResetFlag(view3D);
    }
    _chart.EndUpdate();
  }

  internal void SetFocusRange(double x, double y)
  {
    currentSelectedJobLineX = x;
    currentSelectedJobSweep = y;
  }


  /// <summary>
  /// Chart X comes from stage Y (lines), chart Z from sweep position, and chart Y is height.
  /// Example for the batch area, before unit conversion: StartPosY 300000, MaxLines 100 and
  /// LineHeightInMicrometers 50 give Left 50000 and Right 55000. StartPosSweep 2, SweepCount 3,
  /// SweepInPixels 1000 and XResolution 5 give Bottom 10000 and Top 25000.
  /// </summary>
  internal void DrawScanArea(LightningChartUltimate chart, Scanner scanner, Recipe aRecipe, ScannerRecipe scannerRecipe,
    bool useEngineeringBatch, bool isPreview, byte aOpacity = 0xaf)
  {
    View3D view3D = chart.View3D;
    // Removes every polygon, including the marker from an earlier call, and every annotation
    // except the first.
    void Clear()
    {
      while (view3D.Polygons.Count > 0)
      {
        view3D.Polygons.Remove(view3D.Polygons[view3D.Polygons.Count - 1]);
      }
      for (int i = chart.ViewXY.Annotations.Count; i > 1; --i)
      {
        chart.ViewXY.Annotations.RemoveRange(1, chart.ViewXY.Annotations.Count - 1);
      }
    };
    Clear();
    // With no recipe the chart is left empty and _polygonsArl keeps its old entries.
    if (aRecipe == null)
    {
      return;
    }
    chart.BeginUpdate();

    _polygonsArl = new Dictionary<Polygon3D, string>();

    double height = aRecipe.HeadParameters.SensorRoi.Height * scanner.SensorZStepInaccurate;
    double currentZ = 0;

    // A StartPosY of 0 is written back into the recipe as the full stage travel, so it stays
    // changed for later callers and the area starts at chart X 0.
    if (aRecipe.BatchParameters.StartPosY == 0) aRecipe.BatchParameters.StartPosY = STAGE_REAL_POINTS_IN_Y_DIR;

    //new area
    int maxPixelCount = scanner.MaxPixelCountInSweep();
    RectArea rectArea = new RectArea()
    {
      Left = (double)(STAGE_REAL_POINTS_IN_Y_DIR - aRecipe.BatchParameters.StartPosY),
      Right = (double)(STAGE_REAL_POINTS_IN_Y_DIR - aRecipe.BatchParameters.StartPosY + aRecipe.BatchParameters.MaxLines * aRecipe.BatchParameters.LineHeightInMicrometers),

      Top = (aRecipe.BatchParameters.StartPosSweep + aRecipe.BatchParameters.SweepCount) * aRecipe.BatchParameters.SweepInPixels * aRecipe.HeadParameters.Filtering.XResolution,
      Bottom = aRecipe.BatchParameters.StartPosSweep * aRecipe.BatchParameters.SweepInPixels * aRecipe.HeadParameters.Filtering.XResolution,
    };

    // Without an engineering batch the sweep extent is one sweep wide: xOffsetForSingleSweep plus
    // the scanner's maximum pixel count times XResolution.
    if (!useEngineeringBatch)
    {
      rectArea.Top = scannerRecipe.xOffsetForSingleSweep + maxPixelCount * aRecipe.HeadParameters.Filtering.XResolution;
      rectArea.Bottom = scannerRecipe.xOffsetForSingleSweep;
    }

    m2p.ConvertRectToCoarse(rectArea);
    double maxHeight = m2p.ScaleToCoarseUnits(height);

    // An opacity of 0 draws no boxes, but the extents and axis ranges below are still computed.
    if (aOpacity > 0)
    {
      Polygon3DPoint[] areaPoints =

      {
        new Polygon3DPoint( rectArea.Left ,rectArea.Top ),
        new Polygon3DPoint( rectArea.Left , rectArea.Bottom ),
        new Polygon3DPoint( rectArea.Right ,rectArea.Bottom),
        new Polygon3DPoint( rectArea.Right ,rectArea.Top ),
      };

      Polygon3D polygon = createPolygon(chart, Colors.Green, areaPoints, currentZ, maxHeight, aOpacity);
      // The green batch box is drawn here with the batch extent only; the job union computed below
      // does not change it.
      _polygonsArl.Add(polygon, StringTableLoader.GetString(3407));
    }

    foreach (KeyValuePair<string, BatchJobsRecipe> member in aRecipe.BatchParameters.BatchJobs)
    {
      string keystring = member.Key;
      BatchJobsRecipe jobRecipe = member.Value;

      // Job positions are relative to the batch. With batch StartPosY 300000 and job StartPosY
      // 10000, aStartPosY is 290000, so the job's Left is 60000 µm, 10000 to the right of the
      // batch's Left.
      int aStartPosY = aRecipe.BatchParameters.StartPosY - jobRecipe.StartPosY;
      int startPosSweep = aRecipe.BatchParameters.StartPosSweep + jobRecipe.StartPosSweep;

      RectArea jobRect = new RectArea()
      {
        Left = (double)(STAGE_REAL_POINTS_IN_Y_DIR - aStartPosY),
        Right = (double)(STAGE_REAL_POINTS_IN_Y_DIR - aStartPosY + jobRecipe.MaxLines * jobRecipe.LineHeightInMicrometers),

        Top = (startPosSweep + jobRecipe.SweepCount) * aRecipe.BatchParameters.SweepInPixels * aRecipe.HeadParameters.Filtering.XResolution,
        Bottom = (startPosSweep) * aRecipe.BatchParameters.SweepInPixels * aRecipe.HeadParameters.Filtering.XResolution,
      };

      if (!useEngineeringBatch)
      {
        jobRect.Top = scannerRecipe.xOffsetForSingleSweep + maxPixelCount * aRecipe.HeadParameters.Filtering.XResolution;
        jobRect.Bottom = scannerRecipe.xOffsetForSingleSweep;
      }

      m2p.ConvertRectToCoarse(jobRect);

      // These four checks widen rectArea to the union of the batch and all jobs, both already in
      // coarse units; the union is used only for the preview ranges.
      if (jobRect.Left < rectArea.Left)
      {
        rectArea.Left = jobRect.Left;
      }

      if (jobRect.Right > rectArea.Right)
      {
        rectArea.Right = jobRect.Right;
      }

      if (jobRect.Bottom < rectArea.Bottom)
      {
        rectArea.Bottom = jobRect.Bottom;
      }

      if (jobRect.Top > rectArea.Top)
      {
        rectArea.Top = jobRect.Top;
      }

      height = jobRecipe.HeadParameters.SensorRoi.Height * scanner.SensorZStepInaccurate;

      // A job's box runs from its HeightToBase up to HeightToBase plus its sensor ROI height, and
      // maxHeight tracks the highest top seen.
      double renderedHeight = currentZ + m2p.ScaleToCoarseUnits(jobRecipe.HeightToBase + height);
      if (renderedHeight > maxHeight)
      {
        maxHeight = renderedHeight;
      }

      if (aOpacity > 0)
      {
        Polygon3DPoint[] jobPoints =

        {
          new Polygon3DPoint(jobRect.Left, jobRect.Top),
          new Polygon3DPoint(jobRect.Left, jobRect.Bottom),
          new Polygon3DPoint(jobRect.Right, jobRect.Bottom),
          new Polygon3DPoint(jobRect.Right, jobRect.Top),
        };
        Polygon3D jobPolygon = createPolygon(chart, Colors.DodgerBlue, jobPoints, currentZ + m2p.ScaleToCoarseUnits(jobRecipe.HeightToBase), renderedHeight, aOpacity);
        // Dictionary.Add throws if the same polygon is added twice; each polygon here is new, so
        // keys stay unique.
        _polygonsArl.Add(jobPolygon, keystring);
      }
    }

    ScrollOffset = 0;
    PlotHeight = maxHeight;

    // The height axis spans at least the coarse equivalent of 10000 µm even when all boxes are
    // lower.
    maxHeight = Math.Max(maxHeight, m2p.ScaleToCoarseUnits(10000));

    view3D.YAxisPrimary3D.SetRange(0, maxHeight);
    //Initialize zoom
    view3D.Dimensions.Y = (float)maxHeight / _xScale;

    // Only a preview fits the horizontal axes and camera to the combined area; otherwise the
    // defaults from ConfigureAxes stay.
    if (isPreview)
    {
      view3D.ZAxisPrimary3D.SetRange(rectArea.Bottom, rectArea.Top);
      view3D.XAxisPrimary3D.SetRange(rectArea.Left, rectArea.Right);

      view3D.Dimensions.X = (float)(rectArea.Right - rectArea.Left) / _xScale;
      view3D.Dimensions.Z = (float)(rectArea.Top - rectArea.Bottom) / _xScale;

      double maxDem = Math.Max(Math.Abs(rectArea.Top - rectArea.Bottom), Math.Abs(rectArea.Right - rectArea.Left)) / _xScale;
      view3D.Camera.ViewDistance = Math.Max(maxDem, m2p.ScaleToCoarse(10000));
      // Shifting the target by a quarter of the Z depth moves the area's view toward one edge.
      view3D.Camera.Target.SetValues(0, 0, -view3D.Dimensions.Z / 4);
    }

    // The marker is drawn last so it is added after all boxes, and Clear removes it on the next
    // call.
    if (currentSelectedJobLineX >= 0)
    {
      drawArrow(chart, scanner, aRecipe);
    }

    chart.EndUpdate();
  }

  private void messageHandler(ChartMessageInfo messageInfo)
  {
    // Any severity above Warning is also written to the log as an error; lower ones go only to the
    // trace output.
    string msg = StringTableLoader.GetString(3392) + messageInfo.MessageSeverity.ToString() + StringTableLoader.GetString(3437) + messageInfo.Description + StringTableLoader.GetString(3437) + messageInfo.Details;
    System.Diagnostics.Trace.WriteLine(msg);
    if (messageInfo.MessageSeverity > MessageSeverity.Warning)
    {
      _log.Error(msg);
    }
  }

  /// <summary>
  /// Resets the camera of _chart, the chart created last, whichever chart raised the event.
  /// </summary>
  private void chart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
  {
    _chart.BeginUpdate();
    set3dViewResetFlag(_chart.View3D);
    _chart.EndUpdate();
  }

  /// <summary>
  /// Boxes that are not in _polygonsArl throw KeyNotFoundException, which is swallowed so no event
  /// is raised.
  /// </summary>
  private void polygon_mouseClick(object sender, MouseEventArgs e)
  {
    Polygon3D p = (Polygon3D)sender;
    try
    {
      string selectedJobName = _polygonsArl[p];
      JobSelected?.Invoke(selectedJobName);
    }
    catch (Exception)
    {
      return;
    }
  }

  private void setup3DViewProperties(View3D aView3D, bool is2DView)
  {
    aView3D.Camera.MinimumViewDistance = 1;

    set3dViewResetFlag(aView3D);
  }

  /// <summary>
  /// Puts the camera back at the origin with fixed angles. The distance is 1000 µm in coarse units
  /// times 70 for the main chart or 200 for the secondary; with a CoarseUnitScale of 100 that is
  /// 700 or 2000.
  /// </summary>
  private void set3dViewResetFlag(View3D aView3D)
  {
    PointFloatXYZ Target = aView3D.Camera.Target;

    float x = 0;
    float y = 0;
    float z = 0;

    Target.SetValues(x, y, z);
    aView3D.Camera.SetEulerAngles(40, 0, 5);
    double maxHeight = 1000.0 / m2p.CoarseUnitScale;

    aView3D.Camera.ViewDistance = _isForClose ? 70 * maxHeight : 200 * maxHeight;
  }

  /// <summary>
  /// Sets the default ranges for a 310000 by 230000 µm stage with a 10000 µm height axis; each axis
  /// length is that range divided by _xScale.
  /// </summary>
  public void ConfigureAxes(View3D aView3D)
  {
    _xScale = 2;

    AxisTitle3D xAxisTitle = aView3D.XAxisPrimary3D.Title;
    {
      xAxisTitle.Text = StringTableLoader.GetString(3426) + m2p.GetUnitSymbol() + StringTableLoader.GetString(3430);
    }

    AxisTitle3D yAxisTitle = aView3D.YAxisPrimary3D.Title;
    {
      yAxisTitle.Text = StringTableLoader.GetString(3428) + m2p.GetUnitSymbol() + StringTableLoader.GetString(3430);
    }

    aView3D.ZAxisPrimary3D.Title.Text = StringTableLoader.GetString(3448) + m2p.GetUnitSymbol() + StringTableLoader.GetString(3430);

    //xAxis
    aView3D.XAxisPrimary3D.SetRange(0, m2p.ScaleToCoarse(310000));
    //yAxis
    aView3D.YAxisPrimary3D.SetRange(0, m2p.ScaleToCoarse(10000));
    //zAxis
    aView3D.ZAxisPrimary3D.SetRange(0, m2p.ScaleToCoarseUnits(230000));

    aView3D.Dimensions.X = (float)m2p.ScaleToCoarse(310000) / _xScale;
    aView3D.Dimensions.Y = (float)m2p.ScaleToCoarseUnits(10000) / _xScale;
    aView3D.Dimensions.Z = (float)m2p.ScaleToCoarse(230000) / _xScale;
  }

  private string yAxis_FormatValueLabel(object sender, FormatValueLabelEventArgs e)
  {
    return "";
  }

  /// <summary>
  /// Draws a red box 600 µm wide centred on the selected sweep value, running 2000 steps of stepX
  /// from the selected line position, and 40000 µm high. It gets no click handler and is not added
  /// to _polygonsArl, so it never raises JobSelected.
  /// </summary>
  private void drawArrow(LightningChartUltimate chart, Scanner scanner, Recipe aRecipe)
  {
    if (aRecipe == null)
    {
      return;
    }
    RectArea arrowRect = new RectArea();
    //y
    arrowRect.Left = currentSelectedJobSweep - 300;
    arrowRect.Right = currentSelectedJobSweep + 300;

    //x
    arrowRect.Top = currentSelectedJobLineX;
    arrowRect.Bottom = currentSelectedJobLineX + 2000 * scanner.stepX;
    m2p.ConvertRectToCoarse(arrowRect);
    {
      double height = 40000;

      Color _2dJobColor = Colors.Red;
      _jobArea = new Polygon3D(chart.View3D)
      {
        Material = { DiffuseColor = Color.FromArgb(0xbc, _2dJobColor.R, _2dJobColor.G, _2dJobColor.B) },
        Points = new Polygon3DPoint[]
        {
          new Polygon3DPoint(arrowRect.Left ,arrowRect.Top),
          new Polygon3DPoint(arrowRect.Left , arrowRect.Bottom ),
          new Polygon3DPoint( arrowRect.Right , arrowRect.Bottom ),
          new Polygon3DPoint(arrowRect.Right , arrowRect.Top),
        },
        YMin = 0,
        YMax = m2p.ScaleToCoarseUnits(height)
      };
    }
    chart.View3D.Polygons.Add(_jobArea);
  }

  /// <summary>
  /// Adds the box to the view and subscribes it to clicks; the caller must register the returned
  /// polygon in _polygonsArl for the click to name a job.
  /// </summary>
  private Polygon3D createPolygon(LightningChartUltimate chart, System.Windows.Media.Color aColor, Polygon3DPoint[] points, double aYMin, double aYMax, byte alpha)
  {
    Polygon3D result = new Polygon3D(chart.View3D)
    {
      Material = { DiffuseColor = System.Windows.Media.Color.FromArgb(alpha, aColor.R, aColor.G, aColor.B) },
      Points = points,
      YMin = aYMin,
      YMax = aYMax
    };

    {
      result.MouseClick += new MouseEventHandler(polygon_mouseClick);
      chart.View3D.Polygons.Add(result);
    }

    return result;
  }
}
