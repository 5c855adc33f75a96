/*
 * Shows a point cloud from a file as a 3D scatter chart, colours it by height, by intensity or by
 * height dimmed by intensity, and lets the user measure distances by clicking points. CreateChart
 * must run first, since every other member goes through Chart; LoadImage then reads the file
 * twice, once to find the coordinate and intensity ranges and once to build coloured point series
 * from the palette made from those ranges. Camera angles, distance and target are kept in fields,
 * pushed in from outside through UpdateRotation and UpdateViewPoint, and reported back through
 * RotationUpdatedEvent. Distance picks cycle through pairs of annotations, whose number is set by
 * Distances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Series3D;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.View3D;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View.Converters;
using OblaRa.XYScanner.ViewModel;
using JalteVia.View;
using MaterialDesignThemes.Wpf;
using NLog;

namespace OblaRa.XYScanner.View
{
	public partial class PcdView : UserControl, IView
	{
		/// <summary>
		/// Bounding box of the loaded points in chart axes, where Y holds height.
		/// </summary>
		public struct Point3DMinMax
		{
			public double XMin;

			public double XMax;

			public double YMin;

			public double YMax;

			public double ZMin;

			public double ZMax;

			/// <summary>
			/// Starts each minimum at int.MaxValue and each maximum at int.MinValue, so the first
			/// UpdateMinMax3D call overwrites both. IsValidMax also treats a maximum still at
			/// int.MinValue as unset.
			/// </summary>
			public void Reset()
			{
				XMin = int.MaxValue;
				XMax = int.MinValue;
				YMin = int.MaxValue;
				YMax = int.MinValue;
				ZMin = int.MaxValue;
				ZMax = int.MinValue;
			}
		}

		public struct ValueMinMax
		{
			public double Min;

			public double Max;

			/// <summary>
			/// Same start values as Point3DMinMax.Reset, so the first intensity seen becomes both
			/// Min and Max.
			/// </summary>
			public void Reset()
			{
				Min = int.MaxValue;
				Max = int.MinValue;
			}
		}

		public enum Mode
		{
			Normal,
			Distance
		}

		public enum ColoringMode
		{
			Height,
			Intensity,
			Weighted
		}

		public delegate void OnCloseDialogHost();

		public delegate void OnOpenDialogHost();

		public delegate void RotationUpdated(double pitch, double yaw, double roll, double distance, double viewPointX, double viewPointY, double viewPointZ);

		private bool resizable;

		/// <summary>
		/// Colour stops for CreatePalette, which only uses them when there are exactly five.
		/// </summary>
		private List<ColorSchemeViewModel.ColorStop> paletteSteps = new List<ColorSchemeViewModel.ColorStop>();

		private readonly MicrometerToUnitConverter unitConverter = new MicrometerToUnitConverter();

		public Point3DMinMax MinMax3D;

		public ValueMinMax MinMaxIntensity;

		public string Unit;

		/// <summary>
		/// 2^20; the constructor divides by it and LoadImage multiplies by it.
		/// </summary>
		private const int Mebi = 1048576;

		/// <summary>
		/// Set in the constructor to the installed memory in kilobytes divided by 2^20; for example
		/// 16777216 KB gives 16.
		/// </summary>
		public int MaxPointCount;

		/// <summary>
		/// Series holding the cloud's points, in load order. Reset clears it, and distance picking
		/// scans all of them.
		/// </summary>
		private readonly List<PointLineSeries3D> pointSeries = new List<PointLineSeries3D>();

		private int pixelSize = 2;

		private int pointLimit;

		/// <summary>
		/// Number of distance measurements shown together; the chart holds two annotations per
		/// measurement.
		/// </summary>
		private int distanceCount = 1;

		/// <summary>
		/// Next annotation slot for a pick. Even slots take a first point and odd slots a second
		/// point.
		/// </summary>
		private int annotationIndex;

		/// <summary>
		/// Clicks that hit a point but could not be placed; the fifth clears the measurement.
		/// </summary>
		private int missedClickCount;

		private double cameraPitch = 89.0;

		private double cameraYaw = 90.0;

		private double cameraRoll = 90.0;

		/// <summary>
		/// Camera target as percentages of the largest absolute extent on each axis (see
		/// ValueToPercent), not as axis values.
		/// </summary>
		private double targetX;

		private double targetY;

		private double targetZ;

		private double cameraDistance = 10.0;

		private ColoringMode coloringMode;

		/// <summary>
		/// True from a distance-mode mouse down until mouse up; it blocks rotation and view point
		/// updates from outside.
		/// </summary>
		private bool isPicking;

		private bool initialZoomDone;

		private Mode mode;

		private PointLineSeries3D distanceLine;

		/// <summary>
		/// Coordinates are float.MinValue on every axis when no first point is held.
		/// </summary>
		private SeriesPointCompactColored3D firstPoint;

		private SeriesPointCompactColored3D secondPoint;

		/// <summary>
		/// Last palette made by CreatePalette; LoadImage looks up each point's colour in it.
		/// </summary>
		private ValueRangePalette palette;

		private string loadedFileName;

		public string Header => StringTableLoader.GetString(21448);

		public bool Resizable
		{
			get
			{
				return resizable;
			}
			set
			{
				resizable = value;
			}
		}

		internal List<ColorSchemeViewModel.ColorStop> PaletteSteps
		{
			get
			{
				return paletteSteps;
			}
			set
			{
				paletteSteps = value;
			}
		}

		public event VisibilityChangedHandler VisibilityChanged;

		public event OnCloseDialogHost CloseDialogHost;

		public event OnOpenDialogHost OpenDialogHost;

		public event RotationUpdated RotationUpdatedEvent;

		private static Logger Log => AppServices.Logger;

		public LightningChartUltimate Chart { get; private set; }

		/// <summary>
		/// Sets the point limit default from installed memory and starts in Weighted colouring.
		/// Chart is still null until CreateChart is called.
		/// </summary>
		public PcdView()
		{
			InitializeComponent();
			Utils.GetPhysicallyInstalledSystemMemory(out var TotalMemoryInKilobytes);
			MaxPointCount = (int)TotalMemoryInKilobytes / Mebi;
			pointLimit = MaxPointCount;
			coloringMode = ColoringMode.Weighted;
		}

		/// <summary>
		/// Builds the chart, axes, camera, event handlers, one empty point series, the distance
		/// line, the first annotation pair and one surface grid series. All of this runs between
		/// BeginUpdate and EndUpdate, and the chart is added to GridPcd at the end.
		/// </summary>
		public void CreateChart()
		{
			Unit = unitConverter.GetUnitSymbol();
			Chart = new LightningChartUltimate();
			Chart.ChartMessage += OnChartMessage;
			Chart.BeginUpdate();
			Chart.Title = new ChartTitle
			{
				Text = string.Empty
			};
			Chart.ColorTheme = ColorTheme.Light;
			Chart.ChartBackground = new Fill
			{
				Color = Colors.White,
				GradientFill = GradientFill.Solid
			};
			Chart.Background = Brushes.White;
			Chart.ViewXY.GraphBackground.Color = Colors.White;
			Chart.ViewXY.GraphBackground.GradientFill = GradientFill.Solid;
			Chart.ActiveView = ActiveView.View3D;
			View3D view3D = Chart.View3D;
			// Nearly transparent light grey, used for the scale nibs on all three axes.
			Color white = Color.FromArgb(20, 240, 240, 240);
			AxisX3D xAxisPrimary3D = view3D.XAxisPrimary3D;
			xAxisPrimary3D.ValueType = AxisValueType.Number;
			xAxisPrimary3D.Title.Text = StringTableLoader.GetString(21445) + Unit + StringTableLoader.GetString(21465);
			xAxisPrimary3D.AxisThickness = 0.01;
			xAxisPrimary3D.LabelsColor = Colors.Red;
			xAxisPrimary3D.ScaleNibs.Color = white;
			xAxisPrimary3D.AutoDivSpacing = true;
			xAxisPrimary3D.MouseInteraction = false;
			AxisY3D yAxisPrimary3D = view3D.YAxisPrimary3D;
			yAxisPrimary3D.ValueType = AxisValueType.Number;
			yAxisPrimary3D.Title.Text = StringTableLoader.GetString(21471) + Unit + StringTableLoader.GetString(21465);
			yAxisPrimary3D.Reversed = true;
			yAxisPrimary3D.Units.Text = Unit;
			yAxisPrimary3D.AxisThickness = 0.01;
			yAxisPrimary3D.LabelsColor = Colors.Red;
			yAxisPrimary3D.ScaleNibs.Color = white;
			yAxisPrimary3D.AutoDivSpacing = true;
			yAxisPrimary3D.MouseInteraction = false;
			AxisZ3D zAxisPrimary3D = view3D.ZAxisPrimary3D;
			zAxisPrimary3D.ValueType = AxisValueType.Number;
			zAxisPrimary3D.Title.Text = StringTableLoader.GetString(21459) + Unit + StringTableLoader.GetString(21465);
			zAxisPrimary3D.Reversed = true;
			zAxisPrimary3D.AutoDivSpacing = true;
			zAxisPrimary3D.AxisThickness = 0.01;
			zAxisPrimary3D.LabelsColor = Colors.Red;
			zAxisPrimary3D.ScaleNibs.Color = white;
			zAxisPrimary3D.MouseInteraction = false;
			zAxisPrimary3D.Location = AxisZLocation3D.AtOrigin;
			// Default ranges used until ZoomToFit sets them from loaded data.
			xAxisPrimary3D.SetRange(0.0, unitConverter.ScaleToCoarse(50000.0));
			yAxisPrimary3D.SetRange(0.0, unitConverter.ScaleToCoarse(50000.0));
			zAxisPrimary3D.SetRange(0.0, unitConverter.ScaleToCoarse(10000.0));
			WallBase[] walls = view3D.GetWalls();
			foreach (WallBase wallBase in walls)
			{
				wallBase.Visible = false;
			}
			view3D.ZoomPanOptions.PanSensitivity = 0.1;
			view3D.Camera.MinimumViewDistance = 0.0;
			view3D.Camera.FieldOfViewAngle = 45.0;
			view3D.CameraViewChanged += OnCameraViewChanged;
			Chart.AfterRendering += OnChartAfterRendering;
			Chart.SizeChanged += OnChartSizeChanged;
			Chart.PreviewMouseLeftButtonDown += OnChartPreviewMouseLeftButtonDown;
			Chart.PreviewMouseLeftButtonUp += Chart_MouseUp;
			// Made before the distance line and annotations; PixelSize reads Chart through this
			// series.
			AddPointSeries();
			distanceLine = new PointLineSeries3D(Chart.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
			{
				MouseInteraction = false,
				LineVisible = true,
				PointsVisible = true
			};
			distanceLine.LineStyle.Color = Colors.Black;
			distanceLine.LineStyle.Width = 0.003f;
			distanceLine.PointStyle.ShapeType = ShapeType.Shape3D;
			distanceLine.PointStyle.Shape3D = PointShape3D.Sphere;
			distanceLine.PointStyle.Size3D = new SizeFloatXYZ(0.01f, 0.01f, 0.01f);
			distanceLine.IndividualPointColors = false;
			distanceLine.ShowInLegendBox = false;
			AddAnnotationPair();
			view3D.LegendBox.Visible = true;
			view3D.LegendBox.Layout = LegendBoxLayout.Vertical;
			view3D.LegendBox.Offset = new PointIntXY(-15, -70);
			view3D.LegendBox.ShowCheckboxes = false;
			// The surface grid series is never given data here. LoadImage uses it to carry the
			// palette and the legend title.
			SurfaceGridSeries3D surfaceGridSeries3D = new SurfaceGridSeries3D(Chart.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
			{
				WireframeType = SurfaceWireframeType3D.None,
				ContourLineType = ContourLineType3D.None
			};
			Chart.View3D.SurfaceGridSeries3D.Add(surfaceGridSeries3D);
			// Sentinel values mark both measurement points as empty.
			firstPoint.X = (firstPoint.Y = (firstPoint.Z = float.MinValue));
			secondPoint.X = (secondPoint.Y = (secondPoint.Z = float.MinValue));
			Chart.EndUpdate();
			GridPcd.Children.Add(Chart);
		}

		/// <summary>
		/// Reads the cloud in blocks and puts each block in its own point series. Chart X is the
		/// source X, chart Y is minus the source Z (height) and chart Z is minus the source Y. The
		/// first pass only updates ranges, so the palette covers the whole cloud before any colour
		/// is assigned. The distance line is added last, after all point series.
		/// </summary>
		public void LoadImage(string fileName)
		{
			Cursor = Cursors.Wait;
			loadedFileName = fileName;
			Chart.BeginUpdate();
			Reset();
			// The second argument is PointLimit multiplied by 2^20.
			PointCloud pointCloud = new PointCloud(fileName, PointLimit * Mebi);
			// One more than the number of full blocks. For example, with 250 points and a block
			// size of 100 there are 3 blocks and the last holds 250 % 100 = 50 points. A count
			// that is an exact multiple gives a last block of 0 points.
			int blockCount = pointCloud.Count / PointCloud.MaxBlockSize + 1;
			for (int i = 0; i < blockCount; i++)
			{
				int blockSize = ((i == blockCount - 1) ? (pointCloud.Count % PointCloud.MaxBlockSize) : PointCloud.MaxBlockSize);
				for (int j = 0; j < blockSize; j++)
				{
					PointCloud.Point2 point = pointCloud.GetPoint(i * PointCloud.MaxBlockSize + j);
					UpdateMinMaxIntensity(point.Intensity);
					UpdateMinMax3D(unitConverter.ScaleToCoarse(point.X), unitConverter.ScaleToCoarse(0f - point.Z), unitConverter.ScaleToCoarse(0f - point.Y));
				}
			}
			// Height and Weighted map the palette over the height range; Intensity maps it over
			// the intensity range. The legend is hidden for Weighted.
			switch (ColorMode)
			{
			case ColoringMode.Height:
				Chart.View3D.YAxisPrimary3D.Units.Text = Unit;
				Chart.View3D.SurfaceGridSeries3D[0].Title.Text = StringTableLoader.GetString(21463);
				Chart.View3D.SurfaceGridSeries3D[0].ContourPalette = CreatePalette(Chart.View3D.SurfaceGridSeries3D[0], MinMax3D.YMin, MinMax3D.YMax);
				Chart.View3D.LegendBox.Visible = true;
				break;
			case ColoringMode.Intensity:
				Chart.View3D.YAxisPrimary3D.Units.Text = "";
				Chart.View3D.SurfaceGridSeries3D[0].Title.Text = StringTableLoader.GetString(21480);
				Chart.View3D.SurfaceGridSeries3D[0].ContourPalette = CreatePalette(Chart.View3D.SurfaceGridSeries3D[0], MinMaxIntensity.Min, MinMaxIntensity.Max);
				Chart.View3D.LegendBox.Visible = true;
				break;
			case ColoringMode.Weighted:
				Chart.View3D.YAxisPrimary3D.Units.Text = Unit;
				Chart.View3D.SurfaceGridSeries3D[0].Title.Text = StringTableLoader.GetString(21478);
				Chart.View3D.SurfaceGridSeries3D[0].ContourPalette = CreatePalette(Chart.View3D.SurfaceGridSeries3D[0], MinMax3D.YMin, MinMax3D.YMax);
				Chart.View3D.LegendBox.Visible = false;
				break;
			}
			// Reused for each point; GetColorByValue writes into it by ref.
			Color color = default(Color);
			for (int k = 0; k < blockCount; k++)
			{
				int blockSize = ((k == blockCount - 1) ? (pointCloud.Count % PointCloud.MaxBlockSize) : PointCloud.MaxBlockSize);
				SeriesPointCompactColored3D[] blockPoints = new SeriesPointCompactColored3D[blockSize];
				for (int l = 0; l < blockSize; l++)
				{
					PointCloud.Point2 point = pointCloud.GetPoint(k * PointCloud.MaxBlockSize + l);
					blockPoints[l].X = (float)unitConverter.ScaleToCoarse(point.X);
					blockPoints[l].Z = (float)unitConverter.ScaleToCoarse(0f - point.Y);
					blockPoints[l].Y = (float)unitConverter.ScaleToCoarse(0f - point.Z);
					// Intensity mode colours by raw intensity; the other modes colour by chart Y,
					// the height.
					double colorValue = ((ColorMode == ColoringMode.Intensity) ? point.Intensity : ((double)blockPoints[l].Y));
					palette.GetColorByValue(colorValue, ref color);
					// Scales each channel by intensity / 255. For example, intensity 51 turns a
					// red of 200 into 51 / 255 * 200 = 40.
					if (ColorMode == ColoringMode.Weighted)
					{
						color.R = (byte)(point.Intensity / 255.0 * (double)(int)color.R);
						color.G = (byte)(point.Intensity / 255.0 * (double)(int)color.G);
						color.B = (byte)(point.Intensity / 255.0 * (double)(int)color.B);
					}
					blockPoints[l].Color = color.ToWinFormsColor().ToArgb();
				}
				// Each block gets a new series, added to both the chart and pointSeries.
				AddPointSeries();
				pointSeries[pointSeries.Count - 1].PointsCompactColored = blockPoints;
			}
			Chart.View3D.PointLineSeries3D.Add(distanceLine);
			Chart.EndUpdate();
			// Fits the view to the ranges found in the first pass.
			ZoomToFit(setInitialPosition: true);
			Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// Does nothing before CreateChart. It empties the ranges, the point series (the distance
		/// line included) and any measurement, and keeps the annotations.
		/// </summary>
		public void Reset()
		{
			if (Chart != null)
			{
				MinMax3D.Reset();
				MinMaxIntensity.Reset();
				Chart.View3D.PointLineSeries3D.Clear();
				pointSeries.Clear();
				ClearMeasurement();
			}
		}

		/// <summary>
		/// Sets each axis from 0 to 1.1 times its maximum, but only where IsValidMax accepts it. It
		/// aims the camera at the centre of the box, about 1.1 times the wider of the X and Z spans
		/// away. For example, X from 0 to 100 and Z from 0 to 40 gives a view distance of 110.
		/// </summary>
		public void ZoomToFit(bool setInitialPosition)
		{
			Chart.BeginUpdate();
			if (IsValidMax(MinMax3D.XMax))
			{
				float xExtent = (float)(1.1 * MinMax3D.XMax);
				Chart.View3D.XAxisPrimary3D.SetRange(0.0, xExtent);
				Chart.View3D.Dimensions.X = xExtent;
			}
			if (IsValidMax(MinMax3D.ZMax))
			{
				float zExtent = (float)(1.1 * MinMax3D.ZMax);
				Chart.View3D.ZAxisPrimary3D.SetRange(0.0, zExtent);
				Chart.View3D.Dimensions.Z = zExtent;
			}
			if (IsValidMax(MinMax3D.YMax))
			{
				float yExtent = (float)(1.1 * MinMax3D.YMax);
				Chart.View3D.YAxisPrimary3D.SetRange(0.0, yExtent);
				Chart.View3D.Dimensions.Y = yExtent;
			}
			Chart.View3D.Camera.SetEulerAngles(cameraPitch, cameraYaw, cameraRoll);
			Chart.View3D.Camera.Target.SetValues((float)(MinMax3D.XMin + MinMax3D.XMax) / 2f, (float)(MinMax3D.YMin + MinMax3D.YMax) / 2f, (float)(MinMax3D.ZMin + MinMax3D.ZMax) / 2f);
			Chart.View3D.Camera.ViewDistance = 1.1 * Math.Max(MinMax3D.XMax - MinMax3D.XMin, MinMax3D.ZMax - MinMax3D.ZMin);
			// Reports the stored camera fields, not the camera just set, with the X target
			// negated.
			this.RotationUpdatedEvent?.Invoke(cameraPitch, cameraYaw, cameraRoll, cameraDistance, 0.0 - targetX, targetY, targetZ);
			// With setInitialPosition the update batch ends before the chart's own ZoomToFit runs;
			// otherwise ZoomToFit runs inside the batch.
			if (setInitialPosition)
			{
				Chart.EndUpdate();
				Chart.View3D.ZoomToFit();
			}
			else
			{
				Chart.View3D.ZoomToFit();
				Chart.EndUpdate();
			}
		}

		/// <summary>
		/// In Distance mode, left mouse downs pick points instead of only being passed on.
		/// </summary>
		public void MeasureDistance(bool on)
		{
			mode = (on ? Mode.Distance : Mode.Normal);
		}

		/// <summary>
		/// Returns false when no file has been loaded yet. Otherwise it reloads the last file with
		/// the current limit and colour mode.
		/// </summary>
		public bool ReloadImage()
		{
			if (loadedFileName == null)
			{
				return false;
			}
			LoadImage(loadedFileName);
			return true;
		}

		public void ResetAxes()
		{
			Chart.BeginUpdate();
			Chart.View3D.XAxisPrimary3D.Title.Text = StringTableLoader.GetString(21383) + unitConverter.GetUnitSymbol() + StringTableLoader.GetString(21403);
			Chart.View3D.YAxisPrimary3D.Title.Text = StringTableLoader.GetString(21401) + unitConverter.GetUnitSymbol() + StringTableLoader.GetString(21403);
			Chart.View3D.ZAxisPrimary3D.Title.Text = StringTableLoader.GetString(21405) + unitConverter.GetUnitSymbol() + StringTableLoader.GetString(21403);
			Chart.EndUpdate();
		}

		/// <summary>
		/// Sets new angles, centres the target at 0 %, sets the stored distance back to 10 and
		/// refits the view.
		/// </summary>
		public void Reset(double pitch, double yaw, double roll)
		{
			cameraPitch = pitch;
			cameraYaw = yaw;
			cameraRoll = roll;
			targetX = (targetY = (targetZ = 0.0));
			cameraDistance = 10.0;
			ZoomToFit(setInitialPosition: false);
		}

		/// <summary>
		/// Ignored while a pick is in progress. With update false the caller must handle
		/// BeginUpdate and EndUpdate itself.
		/// </summary>
		public void UpdateRotation(double pitch, double yaw, double roll, double distance, bool update = true)
		{
			if (!isPicking)
			{
				if (update)
				{
					Chart.BeginUpdate();
				}
				cameraPitch = pitch;
				cameraYaw = yaw;
				cameraRoll = roll;
				Chart.View3D.Camera.SetEulerAngles(cameraPitch, cameraYaw, cameraRoll);
				cameraDistance = distance;
				Chart.View3D.Camera.ViewDistance = distance;
				if (update)
				{
					Chart.EndUpdate();
				}
			}
		}

		/// <summary>
		/// The view point arrives in percent with X negated, the same sign as RotationUpdatedEvent.
		/// PercentToValue turns it into axis values for the camera target.
		/// </summary>
		public void UpdateViewPoint(double viewPointX, double viewPointY, double viewPointZ)
		{
			if (!isPicking)
			{
				Chart.BeginUpdate();
				targetX = 0.0 - viewPointX;
				targetY = viewPointY;
				targetZ = viewPointZ;
				Chart.View3D.Camera.Target.SetValues(PercentToValue(targetX, MinMax3D.XMin, MinMax3D.XMax), PercentToValue(targetY, MinMax3D.YMin, MinMax3D.YMax), PercentToValue(targetZ, MinMax3D.ZMin, MinMax3D.ZMax));
				Chart.EndUpdate();
			}
		}

		/// <summary>
		/// Every chart message goes to Trace; severities above Info are also logged as errors.
		/// </summary>
		private void OnChartMessage(ChartMessageInfo e)
		{
			string text = StringTableLoader.GetString(21393) + e.MessageSeverity.ToString() + StringTableLoader.GetString(21408) + e.Description + StringTableLoader.GetString(21408) + e.Details;
			Trace.WriteLine(text);
			if (e.MessageSeverity > ChartMessageSeverity.Info)
			{
				Log.Error(text);
			}
		}

		/// <summary>
		/// Runs the initial fit once, on the first render after the chart exists.
		/// </summary>
		private void OnChartAfterRendering(object sender, AfterRenderingEventArgs e)
		{
			if (!initialZoomDone)
			{
				initialZoomDone = true;
				ZoomToFit(setInitialPosition: true);
			}
		}

		private void OnChartSizeChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Ends the pick started in OnChartPreviewMouseLeftButtonDown, so outside rotation updates
		/// apply again.
		/// </summary>
		public void Chart_MouseUp(object sender, MouseButtonEventArgs e)
		{
			isPicking = false;
		}

		/// <summary>
		/// Converts the click to pixels and searches every point for one whose screen position is
		/// within 1 pixel on both axes, then within 2 pixels if none was found. The break only
		/// leaves the inner loop, so a match in a later series replaces an earlier one. A found
		/// point fills the next annotation slot; an even slot starts a pair and an odd slot
		/// completes it.
		/// </summary>
		private void OnChartPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (mode == Mode.Distance)
			{
				isPicking = true;
				Point pos = DpiHelper.DipToPx(e.GetPosition(Chart));
				SeriesPointCompactColored3D p = default(SeriesPointCompactColored3D);
				// float.MinValue in X means no point was found.
				p.Z = (p.Y = (p.X = float.MinValue));
				Cursor = Cursors.Wait;
				foreach (PointLineSeries3D series in pointSeries)
				{
					SeriesPointCompactColored3D[] pointsCompactColored = series.PointsCompactColored;
					for (int i = 0; i < pointsCompactColored.Length; i++)
					{
						SeriesPointCompactColored3D point = pointsCompactColored[i];
						PointInt pointInt = Chart.View3D.ConvertSeriesValueToScreenCoord(series, point.X, point.Y, point.Z);
						if (!(Math.Abs(pointInt.X - pos.X) > 1.0) && !(Math.Abs(pointInt.Y - pos.Y) > 1.0))
						{
							p.X = point.X;
							p.Y = point.Y;
							p.Z = point.Z;
							break;
						}
					}
				}
				if (Math.Abs(p.X - float.MinValue) < float.Epsilon)
				{
					foreach (PointLineSeries3D series in pointSeries)
					{
						SeriesPointCompactColored3D[] pointsCompactColored = series.PointsCompactColored;
						for (int i = 0; i < pointsCompactColored.Length; i++)
						{
							SeriesPointCompactColored3D point = pointsCompactColored[i];
							PointInt pointInt = Chart.View3D.ConvertSeriesValueToScreenCoord(series, point.X, point.Y, point.Z);
							if (!(Math.Abs(pointInt.X - pos.X) > 2.0) && !(Math.Abs(pointInt.Y - pos.Y) > 2.0))
							{
								p.X = point.X;
								p.Y = point.Y;
								p.Z = point.Z;
								break;
							}
						}
					}
				}
				Cursor = Cursors.Arrow;
				if (!(Math.Abs(p.X - float.MinValue) < float.Epsilon))
				{
					Chart.BeginUpdate();
					// An even slot takes a first point, but only when none is held; a held first
					// point counts as a missed click.
					if (annotationIndex % 2 == 0)
					{
						if (Math.Abs(firstPoint.Y - float.MinValue) < float.Epsilon)
						{
							firstPoint = p;
							Annotation3D annotation3D = Chart.View3D.Annotations[annotationIndex];
							annotation3D.TargetAxisValues.SetValues(firstPoint.X, firstPoint.Y, firstPoint.Z);
							annotation3D.Text = StringTableLoader.GetString(21413) + firstPoint.X.ToString(StringTableLoader.GetString(21434)) + StringTableLoader.GetString(21436) + firstPoint.Z.ToString(StringTableLoader.GetString(21434)) + StringTableLoader.GetString(21430) + firstPoint.Y.ToString(StringTableLoader.GetString(21434));
							annotation3D.Visible = true;
							distanceLine.Visible = false;
							// Hides the later slots and clears the second point, so an old second
							// callout or line does not stay with a new first point.
							for (int j = annotationIndex + 1; j < Chart.View3D.Annotations.Count; j++)
							{
								Chart.View3D.Annotations[j].Visible = false;
							}
							secondPoint.X = (secondPoint.Y = (secondPoint.Z = float.MinValue));
							annotationIndex++;
						}
						else
						{
							// The counter is read before it is raised, so the measurement is
							// cleared on the fifth missed click, when the old value is 4.
							int previousMissedClicks = missedClickCount;
							missedClickCount = previousMissedClicks + 1;
							if (previousMissedClicks > 3)
							{
								ClearMeasurement();
							}
						}
					}
					else if (Math.Abs(secondPoint.Y - float.MinValue) < float.Epsilon)
					{
						secondPoint = p;
						distanceLine.Points = new SeriesPoint3D[2]
						{
							new SeriesPoint3D(firstPoint.X, firstPoint.Y, firstPoint.Z),
							new SeriesPoint3D(secondPoint.X, secondPoint.Y, secondPoint.Z)
						};
						distanceLine.Visible = true;
						// Straight-line distance in 3D. planeDistance leaves out Y, the height
						// axis, so it measures along the X–Z plane.
						double distance = Math.Sqrt(Math.Pow(Math.Abs(secondPoint.X - firstPoint.X), 2.0) + Math.Pow(Math.Abs(secondPoint.Y - firstPoint.Y), 2.0) + Math.Pow(Math.Abs(secondPoint.Z - firstPoint.Z), 2.0));
						double planeDistance = Math.Sqrt(Math.Pow(Math.Abs(secondPoint.X - firstPoint.X), 2.0) + Math.Pow(Math.Abs(secondPoint.Z - firstPoint.Z), 2.0));
						double deltaX = Math.Abs(secondPoint.X - firstPoint.X);
						double deltaZ = Math.Abs(secondPoint.Z - firstPoint.Z);
						double deltaY = Math.Abs(secondPoint.Y - firstPoint.Y);
						Annotation3D annotation3D = Chart.View3D.Annotations[annotationIndex];
						annotation3D.TargetAxisValues.SetValues(secondPoint.X, secondPoint.Y, secondPoint.Z);
						// Coordinates and deltas are formatted in X, Z, Y order.
						annotation3D.Text = string.Format(StringTableLoader.GetString(21320), secondPoint.X, secondPoint.Z, secondPoint.Y, Environment.NewLine) + string.Format(StringTableLoader.GetString(21352), deltaX, deltaZ, deltaY, Environment.NewLine) + string.Format(StringTableLoader.GetString(21253), distance, Unit, planeDistance, Unit);
						annotation3D.Visible = true;
						// Clearing the first point lets the next even slot start a new pair.
						firstPoint.X = (firstPoint.Y = (firstPoint.Z = float.MinValue));
						annotationIndex++;
					}
					else
					{
						int previousMissedClicks = missedClickCount;
						missedClickCount = previousMissedClicks + 1;
						if (previousMissedClicks > 3)
						{
							ClearMeasurement();
						}
					}
					Chart.EndUpdate();
					// Wraps the slot index, so after all pairs are used the next pick reuses the
					// first pair.
					if (annotationIndex >= distanceCount * 2)
					{
						annotationIndex = 0;
					}
				}
			}
		}

		/// <summary>
		/// Saves the camera's angles and distance, and turns the target into percentages of each
		/// axis' largest absolute extent. It then sends them out with X negated, the same form
		/// UpdateViewPoint takes.
		/// </summary>
		private void OnCameraViewChanged(Camera3D camera, View3D view, LightningChartUltimate chart)
		{
			cameraPitch = camera.RotationX;
			cameraYaw = camera.RotationY;
			cameraRoll = camera.RotationZ;
			cameraDistance = camera.ViewDistance;
			targetX = ValueToPercent(camera.Target.X, MinMax3D.XMin, MinMax3D.XMax);
			targetY = ValueToPercent(camera.Target.Y, MinMax3D.YMin, MinMax3D.YMax);
			targetZ = ValueToPercent(camera.Target.Z, MinMax3D.ZMin, MinMax3D.ZMax);
			this.RotationUpdatedEvent?.Invoke(cameraPitch, cameraYaw, cameraRoll, cameraDistance, 0.0 - targetX, targetY, targetZ);
		}

		/// <summary>
		/// Makes a point-only series with a colour per point, sized by PixelSize, and registers it
		/// with both the chart and pointSeries.
		/// </summary>
		private void AddPointSeries()
		{
			PointLineSeries3D pointLineSeries3D = new PointLineSeries3D(Chart.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
			pointLineSeries3D.Title.Text = StringTableLoader.GetString(21301);
			pointLineSeries3D.ShowInLegendBox = false;
			pointLineSeries3D.IndividualPointColors = true;
			pointLineSeries3D.LineVisible = false;
			pointLineSeries3D.PointsType = PointsType3D.CompactColored;
			pointLineSeries3D.MouseInteraction = false;
			pointLineSeries3D.MouseHighlight = MouseOverHighlight.None;
			pointLineSeries3D.PointStyle.Shape2D.Height = PixelSize;
			pointLineSeries3D.PointStyle.Shape2D.Width = PixelSize;
			pointLineSeries3D.PointStyle.ShapeType = ShapeType.Shape2D;
			Chart.View3D.PointLineSeries3D.Add(pointLineSeries3D);
			pointSeries.Add(pointLineSeries3D);
		}

		private void UpdateMinMax3D(double x, double y, double z)
		{
			if (MinMax3D.XMin > x)
			{
				MinMax3D.XMin = x;
			}
			if (MinMax3D.YMin > y)
			{
				MinMax3D.YMin = y;
			}
			if (MinMax3D.ZMin > z)
			{
				MinMax3D.ZMin = z;
			}
			if (MinMax3D.XMax < x)
			{
				MinMax3D.XMax = x;
			}
			if (MinMax3D.YMax < y)
			{
				MinMax3D.YMax = y;
			}
			if (MinMax3D.ZMax < z)
			{
				MinMax3D.ZMax = z;
			}
		}

		private void UpdateMinMaxIntensity(double value)
		{
			if (MinMaxIntensity.Min > value)
			{
				MinMaxIntensity.Min = value;
			}
			if (MinMaxIntensity.Max < value)
			{
				MinMaxIntensity.Max = value;
			}
		}

		/// <summary>
		/// Builds a gradient from min to max. When exactly five stops are set, the inner steps sit
		/// at the midpoint of neighbouring stop offsets, read as percent. For example, with min 0,
		/// max 10 and offsets 0, 25, 50, 75, 100, the second step is at 10 * (50 + 25) / 200 =
		/// 3.75. With any other number of stops, the palette has no steps.
		/// </summary>
		private ValueRangePalette CreatePalette(SurfaceSeries3DBase series, double min, double max)
		{
			palette = new ValueRangePalette(series)
			{
				Type = PaletteType.Gradient,
				MinValue = min,
				ShowMinValueLegendLabel = true
			};
			double range = max - min;
			palette.Steps.Clear();
			if (PaletteSteps.Count == 5)
			{
				palette.Steps.Add(new PaletteStep(palette, PaletteSteps[0].Color, min));
				palette.Steps.Add(new PaletteStep(palette, PaletteSteps[1].Color, min + range * (PaletteSteps[2].Offset + PaletteSteps[1].Offset) / 200.0));
				palette.Steps.Add(new PaletteStep(palette, PaletteSteps[2].Color, min + range * (PaletteSteps[3].Offset + PaletteSteps[2].Offset) / 200.0));
				palette.Steps.Add(new PaletteStep(palette, PaletteSteps[3].Color, min + range * (PaletteSteps[4].Offset + PaletteSteps[3].Offset) / 200.0));
				palette.Steps.Add(new PaletteStep(palette, PaletteSteps[4].Color, max));
			}
			return palette;
		}

		/// <summary>
		/// Adds two hidden callouts for one measurement. They are offset in opposite directions
		/// from their target point and share a fill colour chosen by the pair's number.
		/// </summary>
		private void AddAnnotationPair()
		{
			Color color = GetAnnotationColor(Chart.View3D.Annotations.Count / 2);
			Annotation3D firstAnnotation = new Annotation3D(Chart.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
			{
				TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
				LocationCoordinateSystem = CoordinateSystem.RelativeCoordinatesToTarget,
				Visible = false,
				MouseInteraction = false,
				Style = AnnotationStyle.RectangleCallout,
				Shadow = 
				{
					Visible = false
				},
				LocationRelativeOffset = new PointFloatXY(-40f, -70f),
				ArrowLineStyle = 
				{
					Color = Colors.Black
				},
				Fill = 
				{
					Color = ChartTools.CalcGradient(color, Colors.White, 90.0),
					GradientColor = ChartTools.CalcGradient(color, Colors.White, 50.0)
				}
			};
			Annotation3D secondAnnotation = new Annotation3D(Chart.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
			{
				TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
				LocationCoordinateSystem = CoordinateSystem.RelativeCoordinatesToTarget,
				Visible = false,
				MouseInteraction = false,
				Style = AnnotationStyle.RectangleCallout,
				Shadow = 
				{
					Visible = false
				},
				LocationRelativeOffset = new PointFloatXY(40f, 70f),
				ArrowLineStyle = 
				{
					Color = Colors.Black
				},
				Fill = 
				{
					Color = ChartTools.CalcGradient(color, Colors.White, 90.0),
					GradientColor = ChartTools.CalcGradient(color, Colors.White, 50.0)
				}
			};
			Chart.View3D.Annotations.Add(firstAnnotation);
			Chart.View3D.Annotations.Add(secondAnnotation);
		}

		/// <summary>
		/// Clears the first point, hides the line and every annotation, and sets the slot index and
		/// missed clicks back to zero. The second point is not cleared here.
		/// </summary>
		private void ClearMeasurement()
		{
			firstPoint.X = (firstPoint.Y = (firstPoint.Z = float.MinValue));
			distanceLine.Visible = false;
			foreach (Annotation3D annotation in Chart.View3D.Annotations)
			{
				annotation.Visible = false;
			}
			annotationIndex = 0;
			missedClickCount = 0;
		}

		/// <summary>
		/// Gives pairs 0 to 2 their own colours; every later pair is white.
		/// </summary>
		private static Color GetAnnotationColor(int index)
		{
			switch (index)
			{
			case 0:
				return Colors.CornflowerBlue;
			case 1:
				return Colors.Chocolate;
			case 2:
				return Colors.GreenYellow;
			default:
				return Colors.White;
			}
		}

		/// <summary>
		/// Rejects zero and values equal to int.MinValue, the start value from Point3DMinMax.Reset.
		/// The sum is zero only for -2147483648.
		/// </summary>
		private static bool IsValidMax(double value)
		{
			if (Math.Abs(value) > double.Epsilon)
			{
				return Math.Abs(value + 2.147483648E+09) > double.Epsilon;
			}
			return false;
		}

		/// <summary>
		/// Reverses ValueToPercent without clamping. For example, 50 % with min -20 and max 40
		/// gives 20.
		/// </summary>
		private float PercentToValue(double percent, double min, double max)
		{
			double maxExtent = Math.Max(Math.Abs(min), Math.Abs(max));
			return (float)(percent / 100.0 * maxExtent);
		}

		/// <summary>
		/// Scales by the larger absolute bound and clamps to ±100. For example, 25 with min -20 and
		/// max 50 gives 50 %, and 80 is clamped to 100.
		/// </summary>
		private double ValueToPercent(float value, double min, double max)
		{
			double maxExtent = Math.Max(Math.Abs(min), Math.Abs(max));
			double percent = (double)value / maxExtent * 100.0;
			if (percent > 0.0)
			{
				return Math.Min(100.0, percent);
			}
			return Math.Max(-100.0, percent);
		}

		public int PixelSize
		{
			get
			{
				return pixelSize;
			}
			// Applies the size to every series except the last, which after a load is the distance
			// line, and then repaints. With one series or none, only the stored value changes and
			// only later series use it.
			set
			{
				pixelSize = value;
				if (Chart.View3D.PointLineSeries3D.Count > 1)
				{
					for (int i = 0; i < Chart.View3D.PointLineSeries3D.Count - 1; i++)
					{
						Chart.View3D.PointLineSeries3D[i].PointStyle.Shape2D.Height = (Chart.View3D.PointLineSeries3D[i].PointStyle.Shape2D.Width = pixelSize);
					}
					Chart.FullRepaint();
				}
			}
		}

		public int PointLimit
		{
			get
			{
				return pointLimit;
			}
			// Reloads the file only when the limit changes.
			set
			{
				if (value != pointLimit)
				{
					pointLimit = value;
					ReloadImage();
				}
			}
		}

		public ColoringMode ColorMode
		{
			get
			{
				return coloringMode;
			}
			// Always reloads, so even the same mode triggers a full reload.
			set
			{
				coloringMode = value;
				ReloadImage();
			}
		}

		public int Distances
		{
			get
			{
				return distanceCount;
			}
			// Adds or removes annotation pairs until there are two per measurement. If the current
			// slot no longer exists, the measurement is cleared.
			set
			{
				if (value != distanceCount)
				{
					distanceCount = value;
					for (int i = Chart.View3D.Annotations.Count; i < distanceCount * 2; i += 2)
					{
						AddAnnotationPair();
					}
					while (Chart.View3D.Annotations.Count > distanceCount * 2)
					{
						Chart.View3D.Annotations.RemoveAt(Chart.View3D.Annotations.Count - 1);
					}
					if (annotationIndex >= Chart.View3D.Annotations.Count)
					{
						ClearMeasurement();
					}
				}
			}
		}

		/// <summary>
		/// Passes the dialog closing on as CloseDialogHost.
		/// </summary>
		private void OnDialogClosing(object sender, DialogClosingEventArgs e)
		{
			this.CloseDialogHost?.Invoke();
		}

		/// <summary>
		/// Passes the dialog opening on as OpenDialogHost.
		/// </summary>
		private void OnDialogOpened(object sender, DialogOpenedEventArgs e)
		{
			this.OpenDialogHost?.Invoke();
		}
	}
}
