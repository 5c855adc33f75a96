/*
 * Hosts an interactive chart editor for batch measurement recipes by wrapping a MeasurementEditor,
 * which owns both the recipe dictionary and the chart, and turning chart mouse input into
 * hit-testing, dragging of area rectangles and profile lines, and rubber-band drawing of new
 * tools. With no tool active, mouse moves hit-test the last active recipe and pick a drag handle,
 * a left press starts a drag, later moves shift SelectedRecipe by incremental deltas, and release
 * ends it. In draw modes a dashed rectangle on GraphCanvas follows the drag, and its chart
 * coordinates are reported through FinishAddToolEvent on release. Most edits end in
 * UpdateElements, which writes SelectedRecipe back into the shared dictionary by name before
 * redrawing. A timer offers stepwise nudging, and CopyModifiedRecipes writes the edited set back
 * into a head recipe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Arction.Wpf.Charting;
using OblaRa.Pilot.Recipe;
using OblaRa.Pilot.Recipe.Utils;
using OblaRa.XYScanner.Model;
using JalteVia;
using JalteVia.View;
using OblaRa.XYScanner.View.Converters;

namespace OblaRa.XYScanner.View
{
    /// <summary>
    /// MeasurementEditView.xaml の相互作用ロジック
    /// </summary>
    public partial class MeasurementEditView : UserControl, IView
    {
        /// <summary>
        /// Title built from a string-table prefix followed by the name of the item currently
        /// selected in the measure service's list view.
        /// </summary>
        public string Header => StringTableLoader.GetString(19234) + AppServices.Measure.SelectedListViewItem.Name;
        public bool Resizable { get; set; } = false;
        public event VisibilityChangedHandler VisibilityChanged;

        public event AreaChanged AreaChangedEvent;
        public event RotationUpdate RotationUpdateEvent;
        public event ResetZoom ResetZoomEvent;

        public event SelectTool SelectToolEvent;
        public event FinishAddTool FinishAddToolEvent;

        private readonly LightningChartUltimate _chart;

        /// <summary>
        /// Named measurement results, used only for their first value as X/Y correction offsets
        /// during hit-testing; stays null until CopyMeasurementRecipes supplies a non-null map.
        /// </summary>
        private Dictionary<string, List<double>> _areaResults;

        private readonly MicrometerToUnitConverter _converter = new MicrometerToUnitConverter();

        private readonly MeasurementEditor _measurementEditor = new MeasurementEditor();

        /// <summary>
        /// Drives stepwise nudging of the selected recipe; it is only started and stopped through
        /// SetMoveSpeed.
        /// </summary>
        private readonly Timer _timer = new Timer();

        /// <summary>
        /// Per-tick offsets added by MoveItem, in the same units as the recipe coordinates.
        /// </summary>
        private int _moveX;
        private int _moveY;
        private bool _timerStarted = false;
        private bool _mouseDown = false;
        /// <summary>
        /// Holds two meanings in turn: after SearchRecipe, the cursor's offset from the hit shape
        /// (used by GetEditMode); after a left press, the absolute chart coordinate, which Move
        /// then advances on every step so that it applies only the latest delta.
        /// </summary>
        private double _anchorX;
        private double _anchorY;
        /// <summary>
        /// Handle chosen by the last hover hit-test; a drag keeps using it until another hover sets
        /// a new one.
        /// </summary>
        private DragHandle _editMode;
        /// <summary>
        /// Recipe found under the cursor by the last hover, or null; a left press only starts a
        /// drag while this is set.
        /// </summary>
        private BatchMeasurementRecipe _anchorRecipe;
        private Point _startPoint;
        private Rectangle _rect;
        private BatchMeasurementRecipe _selectedRecipe;

        public MeasurementEditView(Recipe head)
        {
            // The recipes are copied into the editor before InitializeComponent and before the
            // chart exists; no area results are known yet, so null is passed.
            _measurementEditor.CopyMeasurementRecipes(head, null);
            InitializeComponent();
            _chart = _measurementEditor.CreateChart();
            // Preview events are used for button presses so the view sees them before the chart
            // handles them itself.
            _chart.PreviewMouseLeftButtonDown += Chart_PreviewMouseLeftButtonDown;
            _chart.PreviewMouseLeftButtonUp += Chart_PreviewMouseLeftButtonUp;
            _chart.PreviewMouseDoubleClick += Chart_PreviewMouseDoubleClick;
            _chart.MouseMove += Chart_MouseMove;
            _measurementEditor.PolygonClickedEvent += PolygonClicked;
            _measurementEditor.RotationUpdatedEvent += RotationUpdated;

            // The chart is placed in the second column of GridGraph's first row.
            Grid.SetRow(_chart, 0);
            Grid.SetColumn(_chart, 1);
            GridGraph.Children.Add(_chart);
        }

        public void UpdateElements()
        {
            // SelectedRecipe is written back into the dictionary first, so the redraw and any
            // AreaChangedEvent handlers see its current state.
            StoreSelectedRecipe();
            _measurementEditor.UpdateElements(_chart, SelectedRecipe);

            AreaChangedEvent?.Invoke();
        }

        public void UpdateRecipe()
        {
            // The editor's last active recipe wins; the hovered recipe is used only when the
            // editor has none, and both may be null, which clears the selection.
            BatchMeasurementRecipe recipe = _measurementEditor.LastActiveRecipe ?? _anchorRecipe;
            // The false flag passed here contrasts with ToolVisibilityChanged, which passes true.
            SelectToolEvent?.Invoke(recipe?.Name, false);
            SelectedRecipe = recipe;
        }

        public void SetDrawMode(bool on, int mode)
        {
            if (on)
            {
                // The int is cast straight to DrawToolMode, so callers must pass that enum's
                // numeric values.
                _measurementEditor.ToolMode = (MeasurementEditor.DrawToolMode)mode;
                Cursor = Cursors.Cross;
                return;
            }

            _measurementEditor.ToolMode = MeasurementEditor.DrawToolMode.None;
            Cursor = Cursors.Arrow;
        }

        public void StoreSelectedRecipe()
        {
            if (SelectedRecipe == null)
            {
                return;
            }

            try
            {
                // Rebuilds the dictionary in the copy's order, swapping in the SelectedRecipe
                // object for any key with the same name while keeping that key's Out value. This
                // lets an edited instance replace an older instance that only shares its name.
                Dictionary<BatchMeasurementRecipe, Out> copy = Recipes.ToDictionary(pair => pair.Key, pair => pair.Value);
                Recipes.Clear();
                foreach (KeyValuePair<BatchMeasurementRecipe, Out> recipe in copy)
                {
                    Recipes.Add(SelectedRecipe.Name == recipe.Key.Name ? SelectedRecipe : recipe.Key, recipe.Value);
                }
            }
            catch (Exception)
            {
            }
        }

        public void CopyModifiedRecipes(Recipe headRecipe)
        {
            if (headRecipe == null)
            {
                return;
            }

            // The head's measurement list is replaced completely, in the same order as Recipes.
            headRecipe.BatchParameters.BatchMeasurements.Clear();
            foreach (KeyValuePair<BatchMeasurementRecipe, Out> recipe in Recipes)
            {
                BatchMeasurementRecipe modifiedRecipe = recipe.Key;
                // The keys are modified in place, so these name changes are also visible through
                // Recipes after the call.
                switch (modifiedRecipe)
                {
                    case BatchAveragePointRecipe averagePoint:
                        // The EndsWith test keeps the suffix from being added twice: a name "A"
                        // becomes "A" plus the suffix once, and a later call leaves it as is.
                        averagePoint.Name = averagePoint.Name.EndsWith(StringTableLoader.GetString(19141)) ? averagePoint.Name : averagePoint.Name + StringTableLoader.GetString(19141);
                        break;
                    case BatchFitPlaneRecipe fitPlane:
                        fitPlane.Name = fitPlane.Name.EndsWith(StringTableLoader.GetString(19155)) ? fitPlane.Name : fitPlane.Name + StringTableLoader.GetString(19155);
                        // Point names get the same suffix as average-point names, so a point that
                        // named an average point still matches it after both are suffixed.
                        List<string> points = new List<string>(fitPlane.Points);
                        fitPlane.Points.Clear();
                        foreach (string pointName in points)
                        {
                            fitPlane.Points.Add(pointName + (pointName.EndsWith(StringTableLoader.GetString(19141)) ? "" : StringTableLoader.GetString(19141)));
                        }

                        break;
                }

                headRecipe.BatchParameters.BatchMeasurements.Add(modifiedRecipe, recipe.Value);
            }
        }

        public void CopyMeasurementRecipes(Recipe recipe, Dictionary<string, List<double>> areaResults)
        {
            // Kept so SearchRecipe can shift hit regions by the correction values; passing null
            // turns the shift off.
            _areaResults = areaResults;
            _measurementEditor.CopyMeasurementRecipes(recipe, areaResults);
            UpdateElements();
        }

        public void RemoveCurrentRecipe(SerializableDictionary<BatchMeasurementRecipe, Out> measurementRecipes)
        {
            if (SelectedRecipe == null)
            {
                return;
            }

            // First tries removal by reference; if this instance is not a key, the dictionary is
            // rebuilt without every key that shares SelectedRecipe's name.
            bool removed = Recipes.Remove(SelectedRecipe);
            if (!removed)
            {
                Dictionary<BatchMeasurementRecipe, Out> copy =
                    Recipes.ToDictionary(pair => pair.Key, pair => pair.Value);
                Recipes.Clear();
                foreach (KeyValuePair<BatchMeasurementRecipe, Out> recipe in copy)
                {
                    if (SelectedRecipe.Name == recipe.Key.Name)
                    {
                        continue;
                    }

                    Recipes.Add(recipe.Key, recipe.Value);
                }
            }

            // The caller's dictionary is cleaned the same way, by reference first and then by
            // name.
            if (!measurementRecipes.Remove(SelectedRecipe))
            {
                Dictionary<BatchMeasurementRecipe, Out> copy = measurementRecipes.ToDictionary(pair => pair.Key, pair => pair.Value);
                measurementRecipes.Clear();
                foreach (KeyValuePair<BatchMeasurementRecipe, Out> recipe in copy)
                {
                    if (SelectedRecipe.Name == recipe.Key.Name)
                    {
                        continue;
                    }

                    measurementRecipes.Add(recipe.Key, recipe.Value);
                }
            }

            // SelectedRecipe is not cleared, but StoreSelectedRecipe only replaces keys with a
            // matching name, so the removed recipe is not added back.
            UpdateElements();
        }

        public void ChangeGraphMode()
        {
            // グラフモード変更
            _measurementEditor.ChangeGraphMode();

            UpdateElements();
            // BeginUpdate/EndUpdate batch the zoom change into a single chart refresh.
            _chart.BeginUpdate();
            _measurementEditor.ZoomToFit();
            _chart.EndUpdate();
        }

        public double ResetZoom()
        {
            return _measurementEditor.ResetZoom();
        }

        public void UpdateSelectedRecipeName(string oldName, string newName)
        {
            // Besides renaming the matching key and re-registering it with the editor under its
            // new name, every CorrectionX/CorrectionY reference to the old name is rewritten, so
            // correction lookups in SearchRecipe keep resolving.
            foreach (KeyValuePair<BatchMeasurementRecipe, Out> recipe in Recipes)
            {
                if (recipe.Key.Name == oldName)
                {
                    recipe.Key.Name = newName;
                    _measurementEditor.RemoveVisibleRecipe(oldName);
                    _measurementEditor.AddVisibleRecipe(recipe.Key);
                }

                if (recipe.Key.CorrectionX == oldName)
                {
                    recipe.Key.CorrectionX = newName;
                }

                if (recipe.Key.CorrectionY == oldName)
                {
                    recipe.Key.CorrectionY = newName;
                }
            }

            // Keeps SelectedRecipe's name in step with the renamed key, so the name match in
            // StoreSelectedRecipe still finds it.
            SelectedRecipe.Name = newName;
        }

        public bool UploadScannerMeasurement(string latestFile)
        {
            return _measurementEditor.UploadScannerMeasurement(latestFile);
        }

        public bool CanSave()
        {
            // Saving is allowed only when the editor reports that it has points.
            return _measurementEditor.HasPoints();
        }

        private void Chart_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The editor handles the press first; the view's own handling depends on the tool mode
            // that applies after that call.
            _measurementEditor.ChartOnMouseDown(sender, e);

            switch (_measurementEditor.ToolMode)
            {
                case MeasurementEditor.DrawToolMode.DrawArea:
                case MeasurementEditor.DrawToolMode.DrawLine:
                case MeasurementEditor.DrawToolMode.DrawTemplateSearchArea:
                case MeasurementEditor.DrawToolMode.DrawTemplateSearchArea2:
                    // Starts a dashed rubber-band rectangle at the press position on GraphCanvas;
                    // Chart_MouseMove sizes it and mouse-up reads it back.
                    _startPoint = e.GetPosition(GraphCanvas);
                    _rect = new Rectangle
                    {
                        Stroke = Brushes.Black,
                        StrokeThickness = 1,
                        StrokeDashArray = new DoubleCollection(new[] { 2.0 })
                    };
                    Canvas.SetLeft(_rect, _startPoint.X);
                    Canvas.SetTop(_rect, _startPoint.Y);
                    GraphCanvas.Children.Add(_rect);
                    break;
                case MeasurementEditor.DrawToolMode.None:
                    // A drag starts only in 2D and only if the last hover found a recipe. The
                    // anchor is overwritten with the absolute chart position, replacing the hover
                    // offset.
                    if (!_measurementEditor.Is3D && _anchorRecipe != null)
                    {
                        if (e.ChangedButton == MouseButton.Left)
                        {
                            _mouseDown = true;
                            GetMousePos(e, out double x, out double y);
                            _anchorX = x;
                            _anchorY = y;
                        }
                    }

                    break;
            }
        }

        private void Chart_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _measurementEditor.ChartOnMouseUp(sender, e);
            switch (_measurementEditor.ToolMode)
            {
                case MeasurementEditor.DrawToolMode.None:
                    // Ends a drag; the recipe keeps whatever position the last Move gave it.
                    if (_mouseDown)
                    {
                        _mouseDown = false;
                    }

                    Cursor = Cursors.Arrow;
                    break;
                case MeasurementEditor.DrawToolMode.DrawArea:
                case MeasurementEditor.DrawToolMode.DrawLine:
                    GetDrawnRectangle(out double left, out double top, out double right, out double bottom);
                    // The last argument tells handlers which rectangle this is: 0 for areas, lines
                    // and the first template search area, 1 for the second.
                    FinishAddToolEvent?.Invoke(left, top, right, bottom, 0);
                    _rect = null;
                    // Clear removes every child of GraphCanvas, not only the rubber band.
                    GraphCanvas.Children.Clear();
                    SetDrawMode(false, 0);
                    break;
                case MeasurementEditor.DrawToolMode.DrawTemplateSearchArea:
                    // Unlike the other draw modes, draw mode stays on here, so the next press
                    // starts another rectangle with the same tool.
                    GetDrawnRectangle(out double sl, out double st, out double sr, out double sb);
                    FinishAddToolEvent?.Invoke(sl, st, sr, sb, 0);
                    _rect = null;
                    GraphCanvas.Children.Clear();
                    break;
                case MeasurementEditor.DrawToolMode.DrawTemplateSearchArea2:
                    GetDrawnRectangle(out double ref1, out double ref2, out double ref3, out double ref4);
                    FinishAddToolEvent?.Invoke(ref1, ref2, ref3, ref4, 1);
                    _rect = null;
                    GraphCanvas.Children.Clear();
                    SetDrawMode(false, 0);
                    break;
            }
        }

        /// <summary>
        /// Chart coordinates of the drawn rectangle's corners; a click without a drag gives a
        /// rectangle of no size at the click.
        /// </summary>
        private void GetDrawnRectangle(out double left, out double top, out double right, out double bottom)
        {
            // Canvas positions are truncated to int before conversion, for example a left edge of
            // 10.7 becomes 10.
            double rectLeft = Canvas.GetLeft(_rect);
            double rectTop = Canvas.GetTop(_rect);
            // Width and Height stay NaN until the first drag move sets them, hence the fallback to
            // 0.
            double rectWidth = double.IsNaN(_rect.Width) ? 0 : _rect.Width;
            double rectHeight = double.IsNaN(_rect.Height) ? 0 : _rect.Height;
            _measurementEditor.GetCoordinatesFromPosition((int)rectLeft, (int)rectTop, out left, out top);
            _measurementEditor.GetCoordinatesFromPosition((int)(rectLeft + rectWidth), (int)(rectTop + rectHeight), out right, out bottom);
        }

        private void Chart_MouseMove(object sender, MouseEventArgs e)
        {
            _measurementEditor.ChartOnMouseMove(sender, e);
            switch (_measurementEditor.ToolMode)
            {
                case MeasurementEditor.DrawToolMode.None:
                    if (!_mouseDown)
                    {
                        // No button held: only hover hit-testing, which updates _anchorRecipe,
                        // _editMode and the cursor.
                        SearchRecipe(e);
                    }
                    else
                    {
                        GetMousePos(e, out double x, out double y);
                        Move(x, y);
                    }

                    break;
                case MeasurementEditor.DrawToolMode.DrawArea:
                case MeasurementEditor.DrawToolMode.DrawLine:
                case MeasurementEditor.DrawToolMode.DrawTemplateSearchArea:
                case MeasurementEditor.DrawToolMode.DrawTemplateSearchArea2:
                    // Normalises the rectangle for any drag direction: start (100,50) and mouse
                    // (40,80) give left 40, top 50, width 60, height 30.
                    if (e.LeftButton == MouseButtonState.Pressed && _rect != null)
                    {
                        Point mousePosition = e.GetPosition(GraphCanvas);
                        double x = Math.Min(mousePosition.X, _startPoint.X);
                        double y = Math.Min(mousePosition.Y, _startPoint.Y);
                        _rect.Width = Math.Max(mousePosition.X, _startPoint.X) - x;
                        _rect.Height = Math.Max(mousePosition.Y, _startPoint.Y) - y;
                        Canvas.SetLeft(_rect, x);
                        Canvas.SetTop(_rect, y);
                    }

                    break;
            }
        }

        private void Chart_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click does not reset the zoom itself; handlers of ResetZoomEvent decide
            // what to do.
            ResetZoomEvent?.Invoke();
        }

        public void UpdateRotation(double pitch, double yaw, double roll, double distance)
        {
            _measurementEditor.UpdateRotation(pitch, yaw, roll, distance, true);
        }

        public void UpdateViewPoint(double viewPointX, double viewPointY, double viewPointZ)
        {
            _measurementEditor.UpdateViewPoint(viewPointX, viewPointY, viewPointZ);
        }

        public void SetMoveSpeed(int moveX, int moveY, bool on = true)
        {
            // The speeds are stored on every call, even when the timer state does not change.
            _moveX = moveX;
            _moveY = moveY;

            // The first call with on subscribes MoveItem and starts a 500 ms timer; later calls
            // with on only change the speeds.
            if (!_timerStarted && on)
            {
                _timer.Elapsed += MoveItem;
                _timer.Interval = 500;
                _timer.Enabled = true;
            }
            else
            {
                if (!_timerStarted)
                {
                    return;
                }

                if (on)
                {
                    return;
                }

                // Turning off stops the timer and unsubscribes MoveItem, so a later start does not
                // attach the handler a second time.
                _timer.Stop();
                _timer.Enabled = false;
                _timer.Elapsed -= MoveItem;
            }

            _timerStarted = on;
        }


        public BatchMeasurementRecipe FindRecipe(string name)
        {
            // Returns the first key with this name, or null if there is none.
            return Recipes.Keys.FirstOrDefault(e => e.Name == name);
        }

        public void AddRecipe(BatchMeasurementRecipe recipe, Out output)
        {
            Recipes.Add(recipe, output);
            // The new recipe is also registered with the editor as visible, so the next redraw
            // shows it.
            _measurementEditor.AddVisibleRecipe(recipe);
        }

        public List<BatchMeasurementRecipe> FindRecipesOfType(Type type)
        {
            return _measurementEditor.FindRecipesOfType(type);
        }

        public void PolygonClicked()
        {
            UpdateRecipe();
        }

        public void ToolVisibilityChanged(string tool, bool visible)
        {
            _measurementEditor.ToolVisibilityChanged(tool, visible);
            // If no key has this name, FirstOrDefault yields a default pair, so the event receives
            // null and the selection is cleared.
            KeyValuePair<BatchMeasurementRecipe, Out> selected = Recipes.FirstOrDefault(e => e.Key.Name == tool);
            SelectToolEvent?.Invoke(selected.Key?.Name, true);
            SelectedRecipe = selected.Key;
        }

        public void RotationUpdated(double pitch, double yaw, double roll, double distance, double viewPointX, double viewPointY, double viewPointZ)
        {
            RotationUpdateEvent?.Invoke(pitch, yaw, roll, distance, viewPointX, viewPointY, viewPointZ);
        }

        private void Move(double x, double y)
        {
            // Drags always edit SelectedRecipe, which may differ from _anchorRecipe, the recipe
            // found by hovering.
            BatchMeasurementRecipe recipe = SelectedRecipe;
            if (recipe == null)
            {
                return;
            }

            switch (recipe)
            {
                case BatchAreaMeasurementRecipe area:
                    switch (_editMode)
                    {
                        case DragHandle.Left:
                            // Each branch adds only the movement since the previous call, because
                            // the anchor is advanced to the current position just below.
                            area.RectArea.Left += x - _anchorX;
                            break;
                        case DragHandle.Right:
                            area.RectArea.Right += x - _anchorX;
                            break;
                        case DragHandle.Top:
                            area.RectArea.Top += y - _anchorY;
                            break;
                        case DragHandle.Bottom:
                            area.RectArea.Bottom += y - _anchorY;
                            break;
                        case DragHandle.Move:
                            area.RectArea.Left += x - _anchorX;
                            area.RectArea.Right += x - _anchorX;
                            area.RectArea.Top += y - _anchorY;
                            area.RectArea.Bottom += y - _anchorY;
                            break;
                    }

                    _anchorX = x;
                    _anchorY = y;
                    // Keeps Left <= Right and Top <= Bottom: with Left 10 and Right 20, dragging
                    // the left edge by +15 gives Left 25, which is swapped to Left 20 and Right
                    // 25.
                    if (area.RectArea.Left > area.RectArea.Right)
                    {
                        double t = area.RectArea.Left;
                        area.RectArea.Left = area.RectArea.Right;
                        area.RectArea.Right = t;
                    }

                    if (area.RectArea.Top > area.RectArea.Bottom)
                    {
                        double t = area.RectArea.Top;
                        area.RectArea.Top = area.RectArea.Bottom;
                        area.RectArea.Bottom = t;
                    }

                    break;
                case BatchProfileMeasurementRecipe profile:
                    switch (_editMode)
                    {
                        case DragHandle.StartPoint:
                            // A profile handle moves one endpoint and Move shifts both; unlike
                            // areas, a profile may end up with its endpoints in any order.
                            profile.BatchProfile.StartX += x - _anchorX;
                            profile.BatchProfile.StartY += y - _anchorY;
                            break;
                        case DragHandle.EndPoint:
                            profile.BatchProfile.EndX += x - _anchorX;
                            profile.BatchProfile.EndY += y - _anchorY;
                            break;
                        case DragHandle.Move:
                            profile.BatchProfile.StartX += x - _anchorX;
                            profile.BatchProfile.StartY += y - _anchorY;
                            profile.BatchProfile.EndX += x - _anchorX;
                            profile.BatchProfile.EndY += y - _anchorY;
                            break;
                    }

                    _anchorX = x;
                    _anchorY = y;
                    break;
            }

            UpdateElements();
        }

        private void GetMousePos(MouseEventArgs e, out double x, out double y)
        {
            // The coordinate label shows the editor's values before scaling and is left empty in
            // 3D.
            _measurementEditor.GetMouseCoordinates(e, out x, out y);
            CursorPos.Text = _measurementEditor.Is3D ? "" : "(" + x.ToString("0.00") + "," + y.ToString("0.00");
            // The caller receives values passed through ScaleFromFine, and all hit-testing and
            // dragging use these scaled values.
            x = _converter.ScaleFromFine(x);
            y = _converter.ScaleFromFine(y);
        }

        private void SearchRecipe(MouseEventArgs e)
        {
            GetMousePos(e, out double x, out double y);
            foreach (KeyValuePair<BatchMeasurementRecipe, Out> pair in Recipes)
            {
                BatchMeasurementRecipe batch = pair.Key;
                // Only the recipe the editor last marked active can be hovered; all other recipes
                // are skipped.
                if (_measurementEditor.LastActiveRecipe?.Name != batch.Name)
                {
                    continue;
                }

                double deltaX = 0;
                double deltaY = 0;
                if (_areaResults != null)
                {
                    // A correction shifts the hit region by the first value of the named result
                    // list; a missing name or key leaves the shift at 0.
                    if (!string.IsNullOrEmpty(batch.CorrectionX) && _areaResults.ContainsKey(batch.CorrectionX))
                    {
                        deltaX = _areaResults[batch.CorrectionX][0];
                    }

                    if (!string.IsNullOrEmpty(batch.CorrectionY) && _areaResults.ContainsKey(batch.CorrectionY))
                    {
                        deltaY = _areaResults[batch.CorrectionY][0];
                    }
                }

                // Area
                if (batch is BatchAreaMeasurementRecipe area &&
                    x > area.RectArea.Left + deltaX &&
                    x < area.RectArea.Right + deltaX &&
                    y > area.RectArea.Top + deltaY &&
                    y < area.RectArea.Bottom + deltaY)
                {
                    // Hit inside the shifted rectangle (edges excluded): the anchor becomes the
                    // offset from its top-left, which GetEditMode uses to pick an edge or the
                    // whole shape.
                    _anchorX = x - area.RectArea.Left - deltaX;
                    _anchorY = y - area.RectArea.Top - deltaY;
                    _anchorRecipe = batch;
                    GetEditMode(batch);
                    return;
                }

                // Line
                if (!(batch is BatchProfileMeasurementRecipe profile))
                {
                    continue;
                }

                // Profiles get five times the area border tolerance: a border width of 2 gives a
                // 10-unit grab zone.
                double borderWidth = 5 * _measurementEditor.GetBorderWidth();

                double profileDeltaX = profile.BatchProfile.EndX - profile.BatchProfile.StartX;
                double profileDeltaY = profile.BatchProfile.EndY - profile.BatchProfile.StartY;

                // Start
                if (Math.Abs(x - profile.BatchProfile.StartX - deltaX) < borderWidth &&
                    Math.Abs(y - profile.BatchProfile.StartY - deltaY) < borderWidth)
                {
                    _anchorX = x - profile.BatchProfile.StartX;
                    _anchorY = y - profile.BatchProfile.StartY;
                    _anchorRecipe = batch;
                    _editMode = DragHandle.StartPoint;
                    Cursor = Cursors.ScrollAll;
                    return;
                }

                // End
                if (Math.Abs(x - profile.BatchProfile.EndX - deltaX) < borderWidth &&
                    Math.Abs(y - profile.BatchProfile.EndY - deltaY) < borderWidth)
                {
                    _anchorX = x - profile.BatchProfile.EndX;
                    _anchorY = y - profile.BatchProfile.EndY;
                    _anchorRecipe = batch;
                    _editMode = DragHandle.EndPoint;
                    Cursor = Cursors.ScrollAll;
                    return;
                }

                // Line
                double distX = 10000000;
                double distY = 10000000;
                // With the corrected endpoints, lineOffset is the constant c in y = (dy*x + c)/dx.
                // Start (0,0) and end (10,10) give c = 0, so the cursor at (5,6) gives distY = 1
                // and distX = 1.
                double lineOffset = (profile.BatchProfile.StartY - deltaY) * (profile.BatchProfile.EndX - deltaX) - (profile.BatchProfile.StartX - deltaX) * (profile.BatchProfile.EndY - deltaY);
                if (Math.Abs(profileDeltaX) > double.Epsilon)
                {
                    // Vertical gap between the cursor and the line at the cursor's x; skipped for
                    // vertical lines.
                    distY = Math.Abs((profileDeltaY * x + lineOffset) / profileDeltaX - y);
                }
                if (Math.Abs(profileDeltaY) > double.Epsilon)
                {
                    // Horizontal gap between the cursor and the line at the cursor's y; skipped
                    // for horizontal lines.
                    distX = Math.Abs((profileDeltaX * y - lineOffset) / profileDeltaY - x);
                }
                if (distX < borderWidth || distY < borderWidth ||
                    Math.Pow(distX, 2) + Math.Pow(distY, 2) < Math.Pow(borderWidth, 2))
                {
                    _anchorRecipe = batch;
                    _editMode = DragHandle.Move;
                    Cursor = Cursors.ScrollAll;
                    return;
                }
            }
            // No hit: the cleared anchor keeps a left press from starting a drag.
            _anchorRecipe = null;
            Cursor = Cursors.Arrow;
        }

        private void GetEditMode(BatchMeasurementRecipe recipe)
        {
            if (!(recipe is BatchAreaMeasurementRecipe area))
            {
                return;
            }

            // Distances from the hover offset to each edge: with width 100, offset 3 and border 5,
            // the left edge is 3 away and the right edge 97, so Left is chosen.
            double dx = area.RectArea.Right - area.RectArea.Left;
            double dy = area.RectArea.Bottom - area.RectArea.Top;
            double absX = Math.Abs(_anchorX);
            double absXR = Math.Abs(dx - _anchorX);
            double absY = Math.Abs(_anchorY);
            double absYR = Math.Abs(dy - _anchorY);
            double border = _measurementEditor.GetBorderWidth();
            // Side edges are checked before top and bottom, so a corner grab resolves to Left or
            // Right.
            if (absX < border || absXR < border)
            {
                _editMode = absX < absXR ? DragHandle.Left : DragHandle.Right;
                Cursor = Cursors.ScrollWE;
                return;
            }

            if (absY < border || absYR < border)
            {
                _editMode = absY < absYR ? DragHandle.Top : DragHandle.Bottom;
                Cursor = Cursors.ScrollNS;
                return;
            }

            // A hit that is not within the border of any edge drags the whole rectangle.
            _editMode = DragHandle.Move;
            Cursor = Cursors.ScrollAll;
        }

        internal enum DragHandle
        {
            /// <summary>
            /// Left to Bottom are rectangle edges, StartPoint and EndPoint are profile endpoints,
            /// and Move shifts the whole shape for either kind.
            /// </summary>
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3,
            Move = 4,
            StartPoint = 5,
            EndPoint = 6,
        }

        private void MoveItem(object sender, ElapsedEventArgs e)
        {
            // Runs on each timer tick; returns at once when nothing is selected.
            if (SelectedRecipe == null)
            {
                return;
            }

            foreach (KeyValuePair<BatchMeasurementRecipe, Out> pair in Recipes)
            {
                // Every key sharing the selected name is shifted, since the loop does not stop at
                // the first match.
                if (SelectedRecipe.Name != pair.Key.Name)
                {
                    continue;
                }

                BatchMeasurementRecipe recipe = pair.Key;
                switch (recipe)
                {
                    case BatchAreaMeasurementRecipe area:
                        area.RectArea.Left += _moveX;
                        area.RectArea.Right += _moveX;
                        area.RectArea.Top += _moveY;
                        area.RectArea.Bottom += _moveY;
                        break;
                    case BatchProfileMeasurementRecipe profile:
                        profile.BatchProfile.StartX += _moveX;
                        profile.BatchProfile.StartY += _moveY;
                        profile.BatchProfile.EndX += _moveX;
                        profile.BatchProfile.EndY += _moveY;
                        break;
                }
            }

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the redraw is queued
            // to the UI thread with BeginInvoke.
            Dispatcher?.BeginInvoke(new Action(UpdateElements));
        }

        public SerializableDictionary<BatchMeasurementRecipe, Out> Recipes
        {
            // Backed by the editor's dictionary, so this view and the editor always read and write
            // the same set of recipes.
            get => _measurementEditor.Recipes;
            internal set => _measurementEditor.Recipes = value;
        }

        public BatchMeasurementRecipe SelectedRecipe
        {
            get => _selectedRecipe;
            set => _selectedRecipe = value;
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count <= 0)
            {
                return;
            }

            // Only the first newly selected item is used; its name is looked up in Recipes, and no
            // match selects null.
            MeasurementEditViewModel.ToolItem toolItem = (MeasurementEditViewModel.ToolItem)e.AddedItems[0];
            KeyValuePair<BatchMeasurementRecipe, Out> recipe = Recipes.FirstOrDefault(re => re.Key.Name == toolItem.ToolItemName);
            BatchMeasurementRecipe key = recipe.Key;
            SelectToolEvent?.Invoke(key?.Name, false);
            SelectedRecipe = key;
        }

        public int PixelSize
        {
            // Passed through to the editor.
            get => _measurementEditor.PixelSize;
            set => _measurementEditor.PixelSize = value;
        }

        public bool ZoomMode
        {
            get => _measurementEditor.ZoomMode;
            set => _measurementEditor.ZoomMode = value;
        }

        public bool LoadImage(string imageName)
        {
            // Passed through to the editor, which returns its own success flag.
            return _measurementEditor.LoadImage(imageName);
        }
    }
}
