/*
 * Edits the batch measurement recipes of a pilot recipe and shows their results on a
 * MeasurementEditView, which this class creates with itself as DataContext. Most bindable
 * properties read or write MeasurementEditor.SelectedRecipe and then call UpdateElements so the
 * drawing follows the bound value. Selecting a tool through CurrentToolName first writes the
 * previous recipe's input and fit-plane settings back (UpdateInputData), then loads the new
 * recipe's combo lists, average points and input fields and raises change notices. The view
 * reports back through five events wired in the constructor, and the constructor must create the
 * view before anything reads MeasurementEditor. Recalculate and Close copy the edited recipes into
 * the pilot recipe; Recalculate also saves the setup, calls the core API and rereads a result file
 * into the results dictionary that AreaResults formats.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.View.Converters;
using OblaRa.XYScanner.ViewModel;
using JalteVia.Model;
using JalteVia.View;
using PilotSDK.Model;
using Application = System.Windows.Forms.Application;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;

/// <summary>
/// Declares its own PropertyChanged event and OnPropertyChanged rather than using one from
/// ViewModelBase, and every notice in this class goes through that event.
/// </summary>
internal class MeasurementEditViewModel : ViewModelBase, INotifyPropertyChanged
{
	/// <summary>
	/// Only the member names are used: the constructor fills EdgeDirectionTypes from Enum.GetNames,
	/// so this order is the list order, and SelectedEdgeDirection matches the recipe's stored
	/// string against these names.
	/// </summary>
	internal enum EdgeDirection
	{
		LeftToRight,
		RightToLeft,
		TopToBottom,
		BottomToTop,
	}

	/// <summary>
	/// Used only by AreaResults, to scale each stored result value and to supply the unit label
	/// that follows it.
	/// </summary>
	readonly MicrometerToUnitConverter converter = new MicrometerToUnitConverter();   // v2.2.3
	private readonly ApplicationEngine applicationEngine;
	private readonly Recipe pilotRecipe;
	private readonly Setup setup;
	/// <summary>
	/// Set by MiscAddClicked and read later by MiscAddMouseLeftButtonDown when the view reports a
	/// finished drawing. It stays null until the add dialog has been opened once.
	/// </summary>
	private ToolSelectionViewModel addToolViewModel;

	/// <summary>
	/// Each command field is created on the first get of its property and reused after that.
	/// </summary>
	private ICommand cancelCommand;
	private ICommand closeCommand;
	private ICommand graphModeCommand;
	private ICommand loadBackgroundCommand;
	private ICommand moveModeCommand;
	private ICommand recalculateCommand;
	private ICommand referenceTargetCommand;
	private ICommand upCommand;
	private ICommand downCommand;
	private ICommand addCommand;
	private ICommand removeCommand;
	private ICommand resetZoomCommand;
	private ICommand roiCommand;
	private ICommand viewTemplateCommand;

	/// <summary>
	/// Holds one row per key of MeasurementEditor.Recipes and is rebuilt by Init. Up and Down
	/// reorder only this list.
	/// </summary>
	public ObservableCollection<ToolItem> Tools { get; } = new ObservableCollection<ToolItem>();   // v2.0.0
	/// <summary>
	/// LoadItems updates these lists in place through CheckDifference instead of replacing them, so
	/// bound combo boxes keep the same collection instance.
	/// </summary>
	public ObservableCollection<string> CorrectionXItems { get; } = new ObservableCollection<string>();
	public ObservableCollection<string> CorrectionYItems { get; } = new ObservableCollection<string>();
	public ObservableCollection<string> EdgeDirectionTypes { get; }
	public ObservableCollection<string> InputTypes { get; }
	/// <summary>
	/// Holds the checkbox rows for a fit-plane recipe. LoadAveragePoints fills it and
	/// UpdateInputData reads the checked rows back into the recipe's Points.
	/// </summary>
	public ObservableCollection<AveragePointItem> AveragePoints { get; set; } = new ObservableCollection<AveragePointItem>();
	public ObservableCollection<string> DirectionTypes { get; }

	/// <summary>
	/// Each key is a measurement name with three table substrings removed. The value holds every
	/// parsed value for that key, in file order. LoadResults fills it, and AreaResults and
	/// IsResults read it.
	/// </summary>
	private readonly Dictionary<string, List<double>> results = new Dictionary<string, List<double>>();    // v2.2.5
	public event PropertyChangedEventHandler PropertyChanged;
	public event CompletedHandler Completed;

	public MeasurementEditView MeasurementEditor    // v2.0.0
	{
		get { return measurementEditView; }
	}

	/// <summary>
	/// With no argument, CallerMemberName supplies the name of the calling property.
	/// </summary>
	protected virtual void OnPropertyChanged([CallerMemberName] String propertyName = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	/// <summary>
	/// Returns 0 when there is no editor, no selection, or the selection is not an area recipe.
	/// </summary>
	public double Left     // v2.1.5
	{
		get { return (MeasurementEditor?.SelectedRecipe as BatchAreaMeasurementRecipe)?.RectArea.Left ?? 0; }
		set
		{
			var recipe = MeasurementEditor?.SelectedRecipe as BatchAreaMeasurementRecipe;
			if (recipe != null)
				recipe.RectArea.Left = value;
			OnPropertyChanged(nameof(Left));
			MeasurementEditor.UpdateElements();
		}
	}

	/// <summary>
	/// For an area recipe the width is Right − Left, so Left 50 and Right 1000 give 950. For a
	/// profile recipe it is BatchProfile.Width. For any other selection it is 0.
	/// </summary>
	public double Width   // v2.1.5
	{
		get
		{
			if (MeasurementEditor.SelectedRecipe is BatchAreaMeasurementRecipe areaRecipe)
				return areaRecipe.RectArea.Right - areaRecipe.RectArea.Left;
			if (MeasurementEditor.SelectedRecipe is BatchProfileMeasurementRecipe profileRecipe)
				return profileRecipe.BatchProfile.Width;
			return 0;
		}
		set
		{
			var recipe = MeasurementEditor.SelectedRecipe as BatchAreaMeasurementRecipe;
			if (recipe != null)
			{
				// Width is stored by moving Right: Left 50 with value 200 gives Right 250.
				// Changing Left afterwards does not move Right, so the width changes.
				recipe.RectArea.Right = recipe.RectArea.Left + value;
			}
			else
			{
				var recipe1 = MeasurementEditor.SelectedRecipe as BatchProfileMeasurementRecipe;
				// When the selection is neither an area nor a profile recipe, the setter leaves
				// without a change notice or a redraw.
				if (recipe1 == null) return;
				recipe1.BatchProfile.Width = value;
			}
			OnPropertyChanged(nameof(Width));
			MeasurementEditor.UpdateElements();
		}
	}

	/// <summary>
	/// The setter returns early for a non-area selection, so no notice or redraw happens in that
	/// case.
	/// </summary>
	public double Top     // v2.1.5
	{
		get { return (MeasurementEditor?.SelectedRecipe as BatchAreaMeasurementRecipe)?.RectArea.Top ?? 0; }
		set
		{
			var recipe = MeasurementEditor?.SelectedRecipe as BatchAreaMeasurementRecipe;
			if (recipe == null) return;
			recipe.RectArea.Top = value;
			OnPropertyChanged(nameof(Top));
			MeasurementEditor.UpdateElements();
		}
	}

	/// <summary>
	/// Height is Bottom − Top, and the setter moves Bottom: Top 1000 with value 500 gives Bottom
	/// 1500.
	/// </summary>
	public double Height  // v2.1.5
	{
		get
		{
			var recipe = MeasurementEditor?.SelectedRecipe as BatchAreaMeasurementRecipe;
			return recipe != null ? recipe.RectArea.Bottom - recipe.RectArea.Top : 0;
		}
		set
		{
			var recipe = MeasurementEditor?.SelectedRecipe as BatchAreaMeasurementRecipe;
			if (recipe == null) return;
			recipe.RectArea.Bottom = recipe.RectArea.Top + value;
			OnPropertyChanged(nameof(Height));
			MeasurementEditor.UpdateElements();
		}
	}

	/// <summary>
	/// StartX, StartY, EndX and EndY are the endpoints of a profile recipe's line. Each getter
	/// gives 0 and each setter does nothing when the selection is not a profile recipe.
	/// </summary>
	public double StartX     // v2.1.5
	{
		get { return (MeasurementEditor.SelectedRecipe as BatchProfileMeasurementRecipe)?.BatchProfile.StartX ?? 0; }
		set
		{
			var recipe = MeasurementEditor.SelectedRecipe as BatchProfileMeasurementRecipe;
			if (recipe == null) return;
			recipe.BatchProfile.StartX = value;
			OnPropertyChanged(nameof(StartX));
			MeasurementEditor.UpdateElements();
		}
	}
	public double StartY     // v2.1.5
	{
		get { return (MeasurementEditor.SelectedRecipe as BatchProfileMeasurementRecipe)?.BatchProfile.StartY ?? 0; }
		set
		{
			var recipe = MeasurementEditor.SelectedRecipe as BatchProfileMeasurementRecipe;
			if (recipe == null) return;
			recipe.BatchProfile.StartY = value;
			OnPropertyChanged(nameof(StartY));
			MeasurementEditor.UpdateElements();
		}
	}

	public double EndX     // v2.1.5
	{
		get { return (MeasurementEditor.SelectedRecipe as BatchProfileMeasurementRecipe)?.BatchProfile.EndX ?? 0; }
		set
		{
			var recipe = MeasurementEditor.SelectedRecipe as BatchProfileMeasurementRecipe;
			if (recipe == null) return;
			recipe.BatchProfile.EndX = value;
			OnPropertyChanged(nameof(EndX));
			MeasurementEditor.UpdateElements();
		}
	}
	public double EndY     // v2.1.5
	{
		get { return (MeasurementEditor.SelectedRecipe as BatchProfileMeasurementRecipe)?.BatchProfile.EndY ?? 0; }
		set
		{
			var recipe = MeasurementEditor.SelectedRecipe as BatchProfileMeasurementRecipe;
			if (recipe == null) return;
			recipe.BatchProfile.EndY = value;
			OnPropertyChanged(nameof(EndY));
			MeasurementEditor.UpdateElements();
		}
	}

	/// <summary>
	/// LineDistanceThreshold and MinIntensity apply only to kneepoint recipes and read 0 for any
	/// other selection.
	/// </summary>
	public double LineDistanceThreshold     // v2.1.5
	{
		get { return (MeasurementEditor.SelectedRecipe as BatchKneepointRecipe)?.LineDistanceThreshold ?? 0; }
		set
		{
			var recipe = MeasurementEditor.SelectedRecipe as BatchKneepointRecipe;
			if (recipe == null) return;
			recipe.LineDistanceThreshold = value;

			OnPropertyChanged(nameof(LineDistanceThreshold));
			MeasurementEditor.UpdateElements();
		}
	}

	public int MinIntensity     // v2.1.5
	{
		get { return (MeasurementEditor.SelectedRecipe as BatchKneepointRecipe)?.MinIntensity ?? 0; }
		set
		{
			var recipe = MeasurementEditor.SelectedRecipe as BatchKneepointRecipe;
			if (recipe == null) return;
			recipe.MinIntensity = value;

			OnPropertyChanged(nameof(MinIntensity));
			MeasurementEditor.UpdateElements();
		}
	}

	/// <summary>
	/// These two have no change notice. LoadInputData parses them from the recipe's Input string
	/// and UpdateInputData writes them back, so they keep their last parsed values until the next
	/// tool switch or refresh.
	/// </summary>
	public string SelectedInput { get; set; }   // v2.2.1
	public int SelectedLayer { get; set; }      // v2.2.1

	public string Name
	{
		// Returns an empty string when nothing is selected.
		get { return MeasurementEditor.SelectedRecipe != null ? MeasurementEditor.SelectedRecipe.Name : string.Empty; }
		// Renaming goes through every batch measurement: a key whose Name, CorrectionX or
		// CorrectionY equals the selected recipe's name is given the new value, so correction
		// references follow the rename.
		set   // v2.1.5
		{
			if (MeasurementEditor.SelectedRecipe == null) return;
			foreach (var recipe in pilotRecipe.BatchParameters.BatchMeasurements)
			{
				if (recipe.Key.Name == MeasurementEditor.SelectedRecipe.Name)
					recipe.Key.Name = value;
				if (recipe.Key.CorrectionX == MeasurementEditor.SelectedRecipe.Name)
					recipe.Key.CorrectionX = value;
				if (recipe.Key.CorrectionY == MeasurementEditor.SelectedRecipe.Name)
					recipe.Key.CorrectionY = value;
			}

			// After the view records the rename, Init rebuilds Tools so the list shows the new
			// name. The next line then reselects the renamed row, and CurrentToolName becomes null
			// if no row has that name.
			MeasurementEditor.UpdateSelectedRecipeName(MeasurementEditor.SelectedRecipe.Name, value);
			OnPropertyChanged(nameof(Name));
			MeasurementEditor.UpdateElements();
			Init();
			CurrentToolName = Tools.FirstOrDefault(tool => tool.ToolItemName == value)?.ToolItemName;
			OnPropertyChanged(StringTableLoader.GetString(3322));
		}
	}

	public string SelectedEdgeDirection    // v2.1.5
	{
		get
		{
			var recipe = MeasurementEditor.SelectedRecipe as BatchEdgeRecipe;
			// Returns the list entry equal to the stored direction string. It returns null when
			// the string is empty, when it is not one of the enum names, or when the selection is
			// not an edge recipe.
			return recipe == null || string.IsNullOrEmpty(recipe.EdgeDirection) ? null : EdgeDirectionTypes.FirstOrDefault(item => item == recipe.EdgeDirection);
		}
		set
		{
			var recipe = MeasurementEditor.SelectedRecipe as BatchEdgeRecipe;
			if (recipe != null)
				recipe.EdgeDirection = value;
			OnPropertyChanged(nameof(SelectedEdgeDirection));
			MeasurementEditor.UpdateElements();
		}
	}

	public string SelectedDirection    // v2.2.0
	{
		get
		{
			var recipe = MeasurementEditor.SelectedRecipe as BatchKneepointRecipe;
			return recipe?.Dir.ToString();
		}
		set
		{
			var recipe = MeasurementEditor.SelectedRecipe as BatchKneepointRecipe;
			if (recipe != null)
			{
				Dir direction;
				// If TryParse fails, direction is default(Dir), so an unparseable value stores the
				// default direction.
				Enum.TryParse(value, out direction);
				recipe.Dir = direction;
			}
			OnPropertyChanged(nameof(SelectedDirection));
			MeasurementEditor.UpdateElements();
		}
	}

	public string SelectedCorrectionX
	{
		get
		{
			// Returns null when the list is empty or when the stored name is not in it. LoadItems
			// may store altered names, so a stored name can be missing from the list.
			if (CorrectionXItems.Count == 0) return null;
			var recipe = MeasurementEditor.SelectedRecipe;
			return recipe != null ? CorrectionXItems.FirstOrDefault(item => item == recipe.CorrectionX) : null;     // v2.1.2
		}
		set
		{
			var recipe = MeasurementEditor.SelectedRecipe;
			// A null value is stored as "", so this setter never writes null into CorrectionX.
			// CorrectionY follows the same rule.
			if (recipe != null)
				recipe.CorrectionX = value ?? "";
			OnPropertyChanged(nameof(SelectedCorrectionX));
		}
	}

	public string SelectedCorrectionY
	{
		get
		{
			if (CorrectionYItems.Count == 0) return null;
			var recipe = MeasurementEditor.SelectedRecipe;
			return recipe != null ? CorrectionYItems.FirstOrDefault(item => item == recipe.CorrectionY) : null;    // v2.1.2
		}
		set
		{
			var recipe = MeasurementEditor.SelectedRecipe;
			if (recipe != null)
				recipe.CorrectionY = value ?? "";
			OnPropertyChanged(nameof(SelectedCorrectionY));
		}
	}

	/// <summary>
	/// Computed from whether the template file exists. The setter ignores its value and only raises
	/// a change notice, which makes bindings reread the getter.
	/// </summary>
	public bool ViewImageEnabled   // v2.2.3
	{
		get
		{
			if ((MeasurementEditor.SelectedRecipe as BatchTemplateMatchRecipe) is BatchTemplateMatchRecipe recipe && recipe.TemplateFile.Length > 0)
				return File.Exists(recipe.TemplateFile);
			return false;
		}
		set
		{
			OnPropertyChanged(nameof(ViewImageEnabled));
		}
	}

	/// <summary>
	/// Only MiscCloseClicked sets this to true. Cancel leaves it unchanged.
	/// </summary>
	public bool IsDirty { get; set; }
	public bool CanSave => MeasurementEditor.CanSave();   // v2.1.5
	/// <summary>
	/// The mode is read from the button caption: the view counts as 3D when the caption equals one
	/// table string.
	/// </summary>
	public bool Is3D => GraphModeButtonText == StringTableLoader.GetString(3155);
	public bool IsResults => results.Count > 0;   // v2.2.4
	/// <summary>
	/// Compares names only. With Tools [A, B, C], CanMoveUp is false when A is current and
	/// CanMoveDown is false when C is current.
	/// </summary>
	public bool CanMoveUp => Tools.Count > 0 && Tools[0].ToolItemName != currentToolName;		// v2.2.5
	public bool CanMoveDown => Tools.Count > 0 && Tools[Tools.Count - 1].ToolItemName != currentToolName;   // v2.2.5
	public bool CanRemove => currentToolName != null;   // v2.2.5

	/// <summary>
	/// Each of these type checks looks the recipe up again by currentToolName on every get, instead
	/// of using SelectedRecipe.
	/// </summary>
	public bool IsAreaMeasurement => MeasurementEditor.FindRecipe(currentToolName) is BatchAreaMeasurementRecipe;		// v2.2.5
	public bool IsProfile => MeasurementEditor.FindRecipe(currentToolName) is BatchProfileMeasurementRecipe;		// v2.2.5
	public bool IsEdge => MeasurementEditor.FindRecipe(currentToolName) is BatchEdgeRecipe;		// v2.2.3
	public bool IsKneePoint => MeasurementEditor.FindRecipe(currentToolName) is BatchKneepointRecipe;		// v2.2.3
	public bool IsFitPlane => MeasurementEditor.FindRecipe(currentToolName) is BatchFitPlaneRecipe;		// v2.2.4
	public bool IsTemplateMatch => MeasurementEditor.FindRecipe(currentToolName) is BatchTemplateMatchRecipe;	// v2.2.4
	public bool IsWidth => IsAreaMeasurement || IsProfile;   // v2.2.8

	/// <summary>
	/// Camera values mirrored from the view. distance starts at 10, and MiscResetClicked sets it
	/// back to 10.
	/// </summary>
	private double pitch;
	private double yaw;
	private double roll;
	private double viewPointX;
	private double viewPointY;
	private double viewPointZ;
	private double distance = 10;

	/// <summary>
	/// Each camera setter sends all four rotation values to the view but raises no change notice
	/// here. OnRotationUpdated raises the notices when the view reports new values.
	/// </summary>
	public double Pitch   // v2.2.3
	{
		get { return pitch; }
		set
		{
			pitch = value;
			MeasurementEditor.UpdateRotation(pitch, yaw, roll, distance);
		}
	}

	public double Yaw     // v2.2.3
	{
		get { return yaw; }
		set
		{
			yaw = value;
			MeasurementEditor.UpdateRotation(pitch, yaw, roll, distance);
		}
	}

	public double Roll    // v2.2.3
	{
		get { return roll; }
		set
		{
			roll = value;
			MeasurementEditor.UpdateRotation(pitch, yaw, roll, distance);
		}
	}

	public double Distance     // v2.2.3
	{
		get { return distance; }
		set
		{
			distance = value;
			MeasurementEditor.UpdateRotation(pitch, yaw, roll, distance);
		}
	}

	/// <summary>
	/// The view point setters likewise send all three coordinates together on every change.
	/// </summary>
	public double ViewPointX      // v2.2.3
	{
		get { return viewPointX; }
		set
		{
			viewPointX = value;
			MeasurementEditor.UpdateViewPoint(viewPointX, viewPointY, viewPointZ);
		}
	}

	public double ViewPointY      // v2.2.3
	{
		get { return viewPointY; }
		set
		{
			viewPointY = value;
			MeasurementEditor.UpdateViewPoint(viewPointX, viewPointY, viewPointZ);
		}
	}

	public double ViewPointZ      // v2.2.3
	{
		get { return viewPointZ; }
		set
		{
			viewPointZ = value;
			MeasurementEditor.UpdateViewPoint(viewPointX, viewPointY, viewPointZ);
		}
	}

	/// <summary>
	/// If the move button shows a particular table caption, the move mode is toggled first. The
	/// squared speeds are then sent to the view.
	/// </summary>
	public int MoveX   // v2.2.3
	{
		get { return moveX; }
		set
		{
			moveX = value;
			if (MoveModeButtonText == StringTableLoader.GetString(3152))
				MiscMoveModeClicked();
			MeasurementEditor.SetMoveSpeed(MoveXSpeed, MoveYSpeed, true);
			OnPropertyChanged(nameof(MoveX));
		}
	}

	public int MoveY   // v2.2.3
	{
		get { return moveY; }
		set
		{
			moveY = value;
			if (MoveModeButtonText == StringTableLoader.GetString(3168))
				MiscMoveModeClicked();
			MeasurementEditor.SetMoveSpeed(MoveXSpeed, MoveYSpeed, true);
			OnPropertyChanged(nameof(MoveY));
		}
	}

	/// <summary>
	/// The speed is the signed square of the slider value divided by 10, using integer division.
	/// moveX 7 gives 49/10 = 4, and −7 gives −4. Any value from −3 to 3 gives 0.
	/// </summary>
	public int MoveXSpeed => moveX <= 0 ? 0 - moveX * moveX / 10 : moveX * moveX / 10;   // v2.2.3
	public int MoveYSpeed => moveY <= 0 ? 0 - moveY * moveY / 10 : moveY * moveY / 10;   // v2.2.3

	private string graphModeButtonText;
	public string GraphModeButtonText   // v2.2.3
	{
		get { return graphModeButtonText; }
		set
		{
			graphModeButtonText = value;
			OnPropertyChanged(nameof(GraphModeButtonText));
		}
	}

	private string moveModeButtonText;
	public string MoveModeButtonText   // v2.2.3
	{
		get { return moveModeButtonText; }
		set
		{
			moveModeButtonText = value;
			OnPropertyChanged(nameof(MoveModeButtonText));
		}
	}

	/// <summary>
	/// Builds the result text in results order and skips empty lists; with no results it returns
	/// "". A single value is written as key, separator, scaled and formatted value, separator, unit
	/// label, terminator. Several values are written as key, an opening string, then each value
	/// followed by a separator, then a closing string.
	/// </summary>
	public string AreaResults   // v2.2.4
	{
		get
		{
			string result = "";
			foreach (var kvp in results)
			{
				if (kvp.Value.Count == 0) continue;
				if (kvp.Value.Count == 1)
					result += kvp.Key + StringTableLoader.GetString(3113) + converter.ScaleToFine(kvp.Value[0]).ToString(StringTableLoader.GetString(3119)) + StringTableLoader.GetString(3113) + converter.GetUnitLabel() + StringTableLoader.GetString(3107);
				else
				{
					result += kvp.Key + StringTableLoader.GetString(3105);
					foreach (var value in kvp.Value)
						result += converter.ScaleToFine(value).ToString(StringTableLoader.GetString(3119)) + StringTableLoader.GetString(3110);
					// Strips the spaces and then the commas left by the last separator before the
					// closing string is added.
					result = result.TrimEnd(' ').TrimEnd(',');
					result += StringTableLoader.GetString(3131);
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Setting the current name again does nothing. Use OnSelectTool with refresh to force a redraw
	/// in that case.
	/// </summary>
	public string CurrentToolName
	{
		get { return currentToolName; }
		set
		{
			if (Equals(value, currentToolName)) return;
			currentToolName = value;
			// Runs before the selection changes, so the previous recipe receives SelectedInput,
			// SelectedLayer and its fit-plane points before the view switches to the new one.
			UpdateInputData();
			MeasurementEditor.SelectedRecipe = MeasurementEditor.FindRecipe(currentToolName);
			if (MeasurementEditor.SelectedRecipe != null)
			{
				LoadItems();
				LoadAveragePoints();
				LoadInputData();
				ToolType = GetToolType(MeasurementEditor.SelectedRecipe);
				// Assigning the recipe's own values writes them back (null becomes "") and raises
				// the notices, so the combo boxes reselect after their item lists change.
				SelectedCorrectionX = MeasurementEditor.SelectedRecipe.CorrectionX;   // v2.2.7
				SelectedCorrectionY = MeasurementEditor.SelectedRecipe.CorrectionY;   // v2.2.7
			}
			// RefreshSelectedTool re-reads the name from SelectedRecipe. If FindRecipe found
			// nothing, currentToolName becomes null.
			RefreshSelectedTool();
			MeasurementEditor.UpdateElements();
		}
	}

	/// <summary>
	/// Set only when a tool is selected, and raises no change notice.
	/// </summary>
	public string ToolType { get; set; }   // v2.2.8

	public int PixelSize
	{
		get { return MeasurementEditor.PixelSize; }
		set
		{
			MeasurementEditor.PixelSize = value;
			OnPropertyChanged(nameof(PixelSize));
		}
	}

	public bool ZoomMode   // v2.2.3
	{
		get { return MeasurementEditor.ZoomMode; }
		set
		{
			MeasurementEditor.ZoomMode = value;
			OnPropertyChanged(nameof(ZoomMode));
		}
	}

	private int moveX;
	private int moveY;
	private string currentToolName;
	private string measurementFile;
	private readonly MeasurementEditView measurementEditView;

	/// <summary>
	/// Checks the recipe types in this order and returns the first match. It returns an empty
	/// string for any other type, including area and profile recipes.
	/// </summary>
	private string GetToolType(BatchMeasurementRecipe br)	// v2.2.8
	{
		if (br is BatchEdgeRecipe)
			return StringTableLoader.GetString(4045);
		if (br is BatchKneepointRecipe)
			return StringTableLoader.GetString(4032);
		if (br is BatchAveragePointRecipe)
			return StringTableLoader.GetString(4061);
		if (br is BatchFitPlaneRecipe)
			return StringTableLoader.GetString(4079);
		if (br is BatchTemplateMatchRecipe)
			return StringTableLoader.GetString(4069);
		return "";
	}

	/// <summary>
	/// Input is read as a prefix that ends with the last underscore, followed by a layer number.
	/// For "abc_3", index is 3, SelectedLayer becomes 3 and the prefix "abc_" is compared with a
	/// table string. If there is no underscore, both fields stay as they were.
	/// </summary>
	private void LoadInputData()   // v2.2.8
	{
		if (MeasurementEditor.SelectedRecipe == null) return;
		try
		{
			int index = MeasurementEditor.SelectedRecipe.Input.LastIndexOf('_');
			if (index >= 0)
			{
				SelectedLayer = Convert.ToInt32(MeasurementEditor.SelectedRecipe.Input.Substring(index + 1));
				SelectedInput = (MeasurementEditor.SelectedRecipe.Input.Substring(0, index + 1) == StringTableLoader.GetString(3975)) ? StringTableLoader.GetString(4009) : StringTableLoader.GetString(3999);
			}
		}
		catch (Exception)
		{
			SelectedLayer = 0;
			SelectedInput = StringTableLoader.GetString(3999);
		}
	}

	/// <summary>
	/// Rebuilds Input as one of two prefixes followed by the layer number, the reverse of
	/// LoadInputData. It runs before every tool switch, recalculation and close, and after the add
	/// dialog closes.
	/// </summary>
	private void UpdateInputData()
	{
		if (MeasurementEditor.SelectedRecipe == null) return;
		MeasurementEditor.SelectedRecipe.Input = (SelectedInput == StringTableLoader.GetString(4007) ? StringTableLoader.GetString(4020) : StringTableLoader.GetString(4029)) + SelectedLayer.ToString();

		if (MeasurementEditor.SelectedRecipe is BatchFitPlaneRecipe fitPlaneRecipe)
		{
			// The recipe's Points are replaced with the names of the checked rows, in
			// AveragePoints order.
			fitPlaneRecipe.Points.Clear();
			foreach (var item in AveragePoints)
			{
				if (!item.AveragePointItemIsChecked) continue;
				fitPlaneRecipe.Points.Add(item.AveragePointItemName);
			}
		}
		// Hands the updated selected recipe back to the view's own store.
		MeasurementEditor.StoreSelectedRecipe();
	}

	public void OnToolVisibilityChanged(string toolItemName, bool visible)
	{
		MeasurementEditor.ToolVisibilityChanged(toolItemName, visible);
	}

	/// <summary>
	/// Setting the current name to the same value does nothing, so the refresh flag is the only way
	/// to get a redraw for the tool that is already selected.
	/// </summary>
	public void OnSelectTool(string toolItemName, bool refresh)
	{
		bool sameTool = CurrentToolName == toolItemName;
		CurrentToolName = toolItemName;
		if (sameTool && refresh)
			MeasurementEditor.UpdateElements();
	}

	/// <summary>
	/// Raised by the view after it changes an area. It sends notices for a fixed list of property
	/// names taken from the string table, so the bindings re-read the geometry.
	/// </summary>
	public void OnAreaChanged()
	{
		OnPropertyChanged(StringTableLoader.GetString(336));
		OnPropertyChanged(StringTableLoader.GetString(363));
		OnPropertyChanged(StringTableLoader.GetString(354));
		OnPropertyChanged(StringTableLoader.GetString(357));
		OnPropertyChanged(StringTableLoader.GetString(383));
		OnPropertyChanged(StringTableLoader.GetString(371));
		OnPropertyChanged(StringTableLoader.GetString(372));
		OnPropertyChanged(StringTableLoader.GetString(269));
		OnPropertyChanged(StringTableLoader.GetString(262));
		OnPropertyChanged(StringTableLoader.GetString(281));
		OnPropertyChanged(StringTableLoader.GetString(284));
		OnPropertyChanged(StringTableLoader.GetString(279));
		OnPropertyChanged(StringTableLoader.GetString(289));
		OnPropertyChanged(StringTableLoader.GetString(307));
		OnPropertyChanged(StringTableLoader.GetString(199));
		OnPropertyChanged(StringTableLoader.GetString(235));
		OnPropertyChanged(StringTableLoader.GetString(253));
		OnPropertyChanged(StringTableLoader.GetString(131));
		OnPropertyChanged(StringTableLoader.GetString(149));
	}

	/// <summary>
	/// Writes the backing field directly from the view's selection, which skips the setter's
	/// write-back and reload steps. It then re-parses the input and raises a fixed list of notices.
	/// </summary>
	public void RefreshSelectedTool()
	{
		currentToolName = MeasurementEditor.SelectedRecipe?.Name;
		LoadInputData();
		OnPropertyChanged(StringTableLoader.GetString(164));
		OnPropertyChanged(StringTableLoader.GetString(178));
		OnPropertyChanged(StringTableLoader.GetString(78));
		OnPropertyChanged(StringTableLoader.GetString(92));
		OnPropertyChanged(StringTableLoader.GetString(85));
		OnPropertyChanged(StringTableLoader.GetString(97));
		OnPropertyChanged(StringTableLoader.GetString(127));
		OnPropertyChanged(StringTableLoader.GetString(116));
		OnPropertyChanged(StringTableLoader.GetString(4));
		OnPropertyChanged(StringTableLoader.GetString(28));
		OnPropertyChanged(StringTableLoader.GetString(42));
		OnPropertyChanged(StringTableLoader.GetString(38));
		OnPropertyChanged(StringTableLoader.GetString(60));
	}

	/// <summary>
	/// The combo lists and average points are built from MeasurementEditor.Recipes, not from Tools,
	/// so running them before Init does not depend on the old Tools list.
	/// </summary>
	public void ReloadRecipesAndTools()
	{
		LoadItems();
		LoadAveragePoints();
		Init();
		OnPropertyChanged(StringTableLoader.GetString(963));
		OnAreaChanged();
	}

	/// <summary>
	/// Only values that differ by more than Double.Epsilon are stored and announced. Writing the
	/// fields rather than the properties means the values are not sent back to the view.
	/// </summary>
	public void OnRotationUpdated(double pitch, double yaw, double roll, double distance, double viewPointX, double viewPointY, double viewPointZ)
	{
		if (Math.Abs(this.pitch - pitch) > Double.Epsilon)
		{
			this.pitch = pitch;
			OnPropertyChanged(StringTableLoader.GetString(965));
		}
		if (Math.Abs(this.yaw - yaw) > Double.Epsilon)
		{
			this.yaw = yaw;
			OnPropertyChanged(StringTableLoader.GetString(991));
		}
		if (Math.Abs(this.roll - roll) > Double.Epsilon)
		{
			this.roll = roll;
			OnPropertyChanged(StringTableLoader.GetString(979));
		}
		if (Math.Abs(this.distance - distance) > Double.Epsilon)
		{
			this.distance = distance;
			OnPropertyChanged(StringTableLoader.GetString(982));
		}
		if (Math.Abs(this.viewPointX - viewPointX) > Double.Epsilon)
		{
			this.viewPointX = viewPointX;
			OnPropertyChanged(StringTableLoader.GetString(1005));
		}
		if (Math.Abs(this.viewPointY - viewPointY) > Double.Epsilon)
		{
			this.viewPointY = viewPointY;
			OnPropertyChanged(StringTableLoader.GetString(1018));
		}
		if (Math.Abs(this.viewPointZ - viewPointZ) > Double.Epsilon)
		{
			this.viewPointZ = viewPointZ;
			OnPropertyChanged(StringTableLoader.GetString(1015));
		}
	}

	/// <summary>
	/// Handles FinishAddToolEvent. Type 0 turns the drawn rectangle into a new recipe of the tool
	/// type chosen in the add dialog; an unrecognised type falls back to an edge recipe. Type 1
	/// resizes the selected template-match recipe. Any other type is ignored. A type 0 call needs
	/// addToolViewModel to have been set by MiscAddClicked.
	/// </summary>
	private void MiscAddMouseLeftButtonDown(double left, double top, double right, double bottom, int type)
	{
		if (type == 0)
		{
			string measureName = addToolViewModel.ToolName;
			string toolType = addToolViewModel.SelectedToolType;
			BatchMeasurementRecipe recipe = toolType == StringTableLoader.GetString(908) ?
				CreateEdgeRecipe(measureName, left, top, right, bottom) :
				toolType == StringTableLoader.GetString(903) ?
				CreateKneepointRecipe(measureName, left, top, right, bottom) :
				toolType == StringTableLoader.GetString(924) ?
				CreateAveragePointRecipe(measureName, left, top, right, bottom) :
				toolType == StringTableLoader.GetString(942) ?
				CreateFitPlaneRecipe(measureName, left, top, right, bottom) :
				toolType == StringTableLoader.GetString(932) ?
				CreateTemplateMatchRecipe(measureName, left, top, right, bottom) :
				CreateEdgeRecipe(measureName, left, top, right, bottom);
			// The recipe gets a CSVOut with the same name. Tools is then rebuilt so that
			// CurrentToolName can find the new entry.
			MeasurementEditor.AddRecipe(recipe, new CSVOut { Name = recipe.Name });
			ReloadRecipesAndTools();
			CurrentToolName = recipe.Name;
			MeasurementEditor.SelectedRecipe = recipe;
			MeasurementEditor.UpdateElements();
			if (recipe is BatchTemplateMatchRecipe) 	// v2.2.8
			{
				// The setter only raises the change notice, so the getter re-checks whether the
				// template file exists.
				ViewImageEnabled = true;
				OnPropertyChanged(StringTableLoader.GetString(949));
				var options = new FSMessageBoxOptions
				{
					Style = FSMessageBoxStyle.YesNoCancel,
					Severity = FSMessageSeverity.Information,
					SpecialOption = FSMessageBoxSpecialOption.DontShowAgainCheckbox
				};
				// Recalculation and the template draw mode only start when the dialog returns
				// Yes.
				if (MessageService.Show(StringTableLoader.GetString(836), StringTableLoader.GetString(932), options) == FSMessageBoxResult.Yes)
				{
					MiscRecalculateClicked();
					// Blocks the calling thread for half a second between the recalculation and
					// switching the view to draw mode 4.
					Thread.Sleep(500);
					MeasurementEditor.SetDrawMode(true, 4);
				}
			}
		}
		else if (type == 1)
		{
			if (MeasurementEditor.SelectedRecipe is BatchTemplateMatchRecipe templateRecipe)
			{
				// Replaces the RectArea object with the drawn bounds and keeps the old PixelUnit
				// flag.
				templateRecipe.RectArea = new RectArea { Bottom = bottom, Right = right, Left = left, Top = top, PixelUnit = templateRecipe.RectArea.PixelUnit };
				MeasurementEditor.UpdateElements();
			}
		}
	}

	/// <summary>
	/// The selectable lists are built before the view is created. CreateDefaultRecipes runs before
	/// the view is built from the recipe, so a recipe with no measurements shows two default edges.
	/// </summary>
	public MeasurementEditViewModel(ApplicationEngine applicationEngine, Recipe recipe, Setup setup, string filepath)   // v2.1.5
	{
		this.applicationEngine = applicationEngine;
		pilotRecipe = recipe;
		measurementFile = filepath;   // v2.2.8
		this.setup = setup;
		GraphModeButtonText = StringTableLoader.GetString(3452);
		MoveModeButtonText = StringTableLoader.GetString(3441);
		EdgeDirectionTypes = new ObservableCollection<string>(Enum.GetNames(typeof(EdgeDirection)).ToList());   // v2.1.5
		DirectionTypes = new ObservableCollection<string>(Enum.GetNames(typeof(Dir)).ToList());   // v2.2.0

		InputTypes = new ObservableCollection<string>() { StringTableLoader.GetString(3444), StringTableLoader.GetString(3334) };

		CreateDefaultRecipes();
		measurementEditView = new MeasurementEditView(recipe)
		{
			DataContext = this,    // v2.0.0
		};

		// The handlers are subscribed before Init and the first load, so any events the view
		// raises while the measurement uploads are handled.
		MeasurementEditor.AreaChangedEvent += OnAreaChanged;
		MeasurementEditor.RotationUpdateEvent += OnRotationUpdated;
		MeasurementEditor.ResetZoomEvent += MiscResetClicked;
		MeasurementEditor.SelectToolEvent += OnSelectTool;
		MeasurementEditor.FinishAddToolEvent += MiscAddMouseLeftButtonDown;

		Init();
		// When UploadScannerMeasurement returns true, LoadMeasurement is called with loadImage
		// false and the image is not loaded a second time. The first tool is then selected if any
		// exist.
		bool getReferenceImage = MeasurementEditor.UploadScannerMeasurement(filepath);
		LoadMeasurement(filepath, !getReferenceImage);   // v2.2.2
		if (Tools.Count > 0)
			CurrentToolName = Tools[0].ToolItemName;
	}

	/// <summary>
	/// Every command's CanExecute returns true, so whether a button is available is not controlled
	/// here.
	/// </summary>
	public ICommand CancelCommand
	{
		get
		{
			return cancelCommand ?? (cancelCommand = new RelayCommand(
					param => MiscCancelClicked()
			, param => (true)));
		}
	}

	public ICommand CloseCommand
	{
		get
		{
			return closeCommand ?? (closeCommand = new RelayCommand(
					param => MiscCloseClicked()
			, param => (true)));
		}
	}

	public ICommand LoadBackgroundCommand
	{
		get
		{
			return loadBackgroundCommand ?? (loadBackgroundCommand = new RelayCommand(
					param => MiscLoadBackgroundClicked()
			, param => (true)));
		}
	}

	public ICommand UpCommand
	{
		get
		{
			return upCommand ?? (upCommand = new RelayCommand(
					param => MiscUpClicked()
			, param => (true)));
		}
	}

	public ICommand DownCommand
	{
		get
		{
			return downCommand ?? (downCommand = new RelayCommand(
					param => MiscDownClicked()
			, param => (true)));
		}
	}

	public ICommand AddCommand
	{
		get
		{
			return addCommand ?? (addCommand = new RelayCommand(
					param => MiscAddClicked()
			, param => (true)));
		}
	}

	public ICommand RemoveCommand
	{
		get
		{
			return removeCommand ?? (removeCommand = new RelayCommand(
					param => MiscRemoveClicked()
			, param => (true)));
		}
	}

	public ICommand RecalculateCommand
	{
		get
		{
			return recalculateCommand ?? (recalculateCommand = new RelayCommand(
					param => MiscRecalculateClicked()
			, param => (true)));
		}
	}

	public ICommand GraphModeCommand
	{
		get
		{
			return graphModeCommand ?? (graphModeCommand = new RelayCommand(
					param => MiscGraphModeClicked()
			, param => (true)));
		}
	}

	public ICommand ResetZoomCommand
	{
		get
		{
			return resetZoomCommand ?? (resetZoomCommand = new RelayCommand(
					param => MiscResetClicked()
			, param => (true)));
		}
	}

	public ICommand MoveModeCommand
	{
		get
		{
			return moveModeCommand ?? (moveModeCommand = new RelayCommand(
					param => MiscMoveModeClicked()
			, param => (true)));
		}
	}

	public ICommand ReferenceTargetCommand
	{
		get
		{
			return referenceTargetCommand ?? (referenceTargetCommand = new RelayCommand(
					param => MiscReferenceTargetClicked()
			, param => (true)));
		}
	}

	public ICommand RoiCommand   // v2.2.0
	{
		get
		{
			return roiCommand ?? (roiCommand = new RelayCommand(
					param => MiscRoiClicked()
			, param => (true)));
		}
	}

	public ICommand ViewTemplateCommand   // v2.2.5
	{
		get
		{
			return viewTemplateCommand ?? (viewTemplateCommand = new RelayCommand(
					param => MiscViewTemplateClicked()
			, param => (true)));
		}
	}

	#region - USER DEFINED EVENT SECTIONS -
	/// <summary>
	/// Steps in order: write back the current tool, copy the editor's recipes into the pilot
	/// recipe, save the setup to RecipePath, run the core call on that path, then reread the
	/// results for measurementFile. When measurementFile is null, LoadResults only clears the
	/// results.
	/// </summary>
	private void MiscRecalculateClicked()
	{
		Cursor.Current = Cursors.WaitCursor;
		UpdateInputData();
		MeasurementEditor.CopyModifiedRecipes(pilotRecipe);
		setup.ToXml(AppServices.Settings.RecipePath);
		PilotCoreApi.dqu(string.Empty, AppServices.Settings.RecipePath);
		LoadResults(measurementFile);
		OnPropertyChanged(StringTableLoader.GetString(3595));
		OnPropertyChanged(StringTableLoader.GetString(3585));
		Cursor.Current = Cursors.Default;
	}

	/// <summary>
	/// Cancelling the dialog changes nothing.
	/// </summary>
	private void MiscLoadBackgroundClicked()
	{
		var dialog = new Microsoft.Win32.OpenFileDialog
		{
			Filter = StringTableLoader.GetString(3613),
			Title = StringTableLoader.GetString(3640)
		};
		if (dialog.ShowDialog() != true) return;
		Application.UseWaitCursor = true;
		Cursor.Current = Cursors.WaitCursor;
		// measurementFile is cleared before loading. If the image fails to load or an exception
		// occurs, it stays null, and a later recalculation finds no result file. The cursors are
		// reset afterwards either way.
		measurementFile = null;
		try
		{
			LoadMeasurement(dialog.FileName, true);
		}
		catch (Exception ex)
		{
			MessageService.Show(StringTableLoader.GetString(455) + ex.Message, "", null);
		}
		Application.UseWaitCursor = false;
		Cursor.Current = Cursors.Default;
	}

	/// <summary>
	/// GetSelectedToolIndex finds the current row and Move shifts it by one. Only Tools is
	/// reordered, not MeasurementEditor.Recipes, and a later Init rebuilds the list in recipe
	/// order.
	/// </summary>
	private void MiscUpClicked()
	{
		if (Tools == null || currentToolName == null) return;
		int index = GetSelectedToolIndex();
		Tools.Move(index, index - 1);
		RefreshSelectedTool();
	}

	private void MiscDownClicked()
	{
		if (Tools == null || currentToolName == null) return;
		int index = GetSelectedToolIndex();
		Tools.Move(index, index + 1);
		RefreshSelectedTool();
	}

	/// <summary>
	/// Opens the add dialog. On Completed the dialog closes and the current tool is written back.
	/// With a non-empty name the view enters draw mode, and the finished drawing comes back through
	/// FinishAddToolEvent to MiscAddMouseLeftButtonDown. An empty name stops here.
	/// </summary>
	private void MiscAddClicked()
	{
		addToolViewModel = new ToolSelectionViewModel { ToolName = "" };   // v2.2.3
		var view = new AddToolView { DataContext = addToolViewModel };
		addToolViewModel.Completed += (() =>
		{
			applicationEngine.ApplicationView.Close(view);
			UpdateInputData();
			if (string.IsNullOrEmpty(addToolViewModel.ToolName)) return;
			// The draw mode is 2 or 3 for two particular table tool types and 1 for any other
			// type.
			int mode = addToolViewModel.SelectedToolType == StringTableLoader.GetString(733) ? 2 : addToolViewModel.SelectedToolType == StringTableLoader.GetString(746) ? 3 : 1;
			MeasurementEditor.SetDrawMode(true, mode);   // v2.2.3
		});
		applicationEngine.ApplicationView.ShowIndependently(view, true, true, false, null);
	}

	/// <summary>
	/// After the removal, the lists are rebuilt and both the first tool row and the first recipe
	/// key are selected, if any remain.
	/// </summary>
	private void MiscRemoveClicked()
	{
		if (MeasurementEditor.SelectedRecipe == null) return;
		MeasurementEditor.RemoveCurrentRecipe(pilotRecipe.BatchParameters.BatchMeasurements);
		ReloadRecipesAndTools();
		if (Tools.Count > 0)
			CurrentToolName = Tools[0].ToolItemName;
		if (MeasurementEditor.Recipes.Count > 0)
			MeasurementEditor.SelectedRecipe = MeasurementEditor.Recipes.Keys.ElementAt(0);
		OnPropertyChanged(StringTableLoader.GetString(495));
	}

	/// <summary>
	/// Only raises Completed. Edits are not copied into the pilot recipe and IsDirty is left
	/// unchanged.
	/// </summary>
	private void MiscCancelClicked()
	{
		Completed?.Invoke();
	}

	/// <summary>
	/// Copies the edits into the pilot recipe and marks them dirty before Completed is raised, so a
	/// handler sees the updated recipe.
	/// </summary>
	private void MiscCloseClicked()
	{
		UpdateInputData();
		MeasurementEditor.CopyModifiedRecipes(pilotRecipe);
		IsDirty = true;
		Completed?.Invoke();
	}

	/// <summary>
	/// Movement is stopped first. The caption is switched based on the current Is3D value, and then
	/// the view changes mode.
	/// </summary>
	private void MiscGraphModeClicked()
	{
		Application.UseWaitCursor = true;
		Cursor.Current = Cursors.WaitCursor;
		MiscStopMove();
		GraphModeButtonText = Is3D ? StringTableLoader.GetString(487) : StringTableLoader.GetString(482);
		OnPropertyChanged(StringTableLoader.GetString(484));
		MeasurementEditor.ChangeGraphMode();
		Application.UseWaitCursor = false;
		Cursor.Current = Cursors.Default;
	}

	/// <summary>
	/// Also runs when the view raises ResetZoomEvent. The fields are written directly so no
	/// rotation is sent to the view, and viewPointZ takes the value that ResetZoom returns.
	/// </summary>
	private void MiscResetClicked()
	{
		this.pitch = this.yaw = this.roll = this.viewPointX = this.viewPointY = 0.0;
		this.distance = 10;
		this.viewPointZ = MeasurementEditor.ResetZoom();
		OnPropertyChanged(StringTableLoader.GetString(511));
		OnPropertyChanged(StringTableLoader.GetString(497));
		OnPropertyChanged(StringTableLoader.GetString(501));
		OnPropertyChanged(StringTableLoader.GetString(392));
		OnPropertyChanged(StringTableLoader.GetString(391));
		OnPropertyChanged(StringTableLoader.GetString(412));
		OnPropertyChanged(StringTableLoader.GetString(425));
	}

	/// <summary>
	/// A two-state toggle: when the caption equals one table string it changes to another and
	/// movement stays on. Otherwise movement stops.
	/// </summary>
	private void MiscMoveModeClicked()
	{
		if (MoveModeButtonText == StringTableLoader.GetString(422))
		{
			MoveModeButtonText = StringTableLoader.GetString(441);
			return;
		}
		MiscStopMove();
	}

	/// <summary>
	/// Writes moveX and moveY directly, so the MoveX and MoveY setters, with their mode toggle, do
	/// not run. The view receives a speed of 0 and 0.
	/// </summary>
	private void MiscStopMove()
	{
		MoveModeButtonText = StringTableLoader.GetString(3916);
		moveX = moveY = 0;
		MeasurementEditor.SetMoveSpeed(0, 0, false);
		OnPropertyChanged(StringTableLoader.GetString(3911));
		OnPropertyChanged(StringTableLoader.GetString(3929));
		OnPropertyChanged(StringTableLoader.GetString(3923));
		OnPropertyChanged(StringTableLoader.GetString(3944));
	}

	/// <summary>
	/// Only for kneepoint recipes. The ROI dialog edits the reference target, and on Completed the
	/// edited ROI is assigned, the drawing refreshes and the dialog closes. MiscRoiClicked does the
	/// same for Roi, passing false to RoiViewModel.
	/// </summary>
	private void MiscReferenceTargetClicked()    // v2.1.5
	{
		var kneepoint = MeasurementEditor.SelectedRecipe as BatchKneepointRecipe;
		if (kneepoint == null) return;
		var roiEditor = new RoiViewModel(true);  // v2.2.0
		var roiView = new RoiView() { DataContext = roiEditor, Header = StringTableLoader.GetString(444) };
		roiEditor.Bind(roiView, kneepoint.ReferenceTarget);
		roiEditor.Completed += (() =>
		{
			kneepoint.ReferenceTarget = roiEditor.roi;
			MeasurementEditor.UpdateElements();
			applicationEngine.ApplicationView.Close(roiView);
		});
		applicationEngine.ApplicationView.ShowIndependently(roiView, true, true, false, null);
	}

	private void MiscRoiClicked()    // v2.1.5
	{
		var kneepoint = MeasurementEditor.SelectedRecipe as BatchKneepointRecipe;
		if (kneepoint == null) return;
		var roiEditor = new RoiViewModel(false);  // v2.2.0
		var roiView = new RoiView() { DataContext = roiEditor, Header = StringTableLoader.GetString(323) };
		roiEditor.Bind(roiView, kneepoint.Roi);
		roiEditor.Completed += (() =>
		{
			kneepoint.Roi = roiEditor.roi;
			MeasurementEditor.UpdateElements();
			applicationEngine.ApplicationView.Close(roiView);
		});
		applicationEngine.ApplicationView.ShowIndependently(roiView, true, true, false, null);
	}

	/// <summary>
	/// Returns without showing anything when the selection is not a template-match recipe or when
	/// its template image cannot be loaded.
	/// </summary>
	private void MiscViewTemplateClicked()   // v2.2.5
	{
		if (MeasurementEditor.SelectedRecipe as BatchTemplateMatchRecipe is BatchTemplateMatchRecipe recipe)
		{
			var vm = new TemplateMatchViewModel();
			if (!vm.LoadImageFile(recipe.TemplateFile)) return;
			var templateView = new TemplateMatchView() { DataContext = vm };
			vm.DisplayImage(templateView);
			vm.Completed += (() =>
			{
				applicationEngine.ApplicationView.Close(templateView);
			});
			applicationEngine.ApplicationView.ShowIndependently(templateView, true, true, false, null);
		}
	}
	#endregion

	/// <summary>
	/// Every rebuilt row starts visible, whatever visibility was set on the earlier rows.
	/// </summary>
	private void Init()
	{
		Tools.Clear();
		foreach (var recipe in MeasurementEditor.Recipes)
			Tools.Add(new ToolItem(this, recipe.Key.Name, true));   // v2.2.0
	}

	/// <summary>
	/// Candidate correction names are "" plus the name of every recipe other than the selected one,
	/// with one substring replaced differently for X and for Y. Duplicates are skipped. For recipes
	/// A, B and C with B selected, each list becomes "", A, C after replacement. With no selection,
	/// each list holds only "".
	/// </summary>
	private void LoadItems()
	{
		var correctionXDiff = new List<string> { "" };
		var correctionYDiff = new List<string> { "" };

		if (MeasurementEditor.SelectedRecipe != null)
		{
			foreach (var recipe in MeasurementEditor.Recipes)
			{
				if (recipe.Key.Name != MeasurementEditor.SelectedRecipe.Name)	// v2.2.5
				{
					string nameX = recipe.Key.Name, nameY = recipe.Key.Name;
					if (nameX.Contains(StringTableLoader.GetString(4086)))
						nameX = nameX.Replace(StringTableLoader.GetString(4086), StringTableLoader.GetString(3981));
					if (nameY.Contains(StringTableLoader.GetString(4086)))
						nameY = nameY.Replace(StringTableLoader.GetString(4086), StringTableLoader.GetString(3970));
					if (!correctionXDiff.Contains(nameX))
						correctionXDiff.Add(nameX);
					if (!correctionYDiff.Contains(nameY))
						correctionYDiff.Add(nameY);
				}
			}
		}
		CheckDifference(CorrectionXItems, correctionXDiff);     // v2.1.5
		CheckDifference(CorrectionYItems, correctionYDiff);     // v2.1.5
	}

	/// <summary>
	/// Always cleared first and filled only for a fit-plane recipe. There is one row per
	/// average-point recipe, checked when the fit plane's Points already contain its name.
	/// </summary>
	private void LoadAveragePoints()
	{
		AveragePoints.Clear();     // v2.2.4
		if (MeasurementEditor.SelectedRecipe is BatchFitPlaneRecipe fitPlaneRecipe)
		{
			foreach (var recipe in MeasurementEditor.FindRecipesOfType(typeof(BatchAveragePointRecipe)))
			{
				AveragePoints.Add(new AveragePointItem(recipe.Name, fitPlaneRecipe.Points.Contains(recipe.Name)));
			}
		}
	}

	// sourceItems에서 refItems에 없는 항목들을 제거한다.
	private void CheckDifference(ObservableCollection<string> sourceItems, List<string> refItems)
	{
		foreach (var comboItem in refItems)
		{
			if (!sourceItems.Contains(comboItem))
				sourceItems.Add(comboItem);
		}
		var diff = new List<string>();
		foreach (var tool in sourceItems)
		{
			if (!refItems.Contains(tool))
				diff.Add(tool);
		}
		foreach (var del in diff)
			sourceItems.Remove(del);
	}

	/// <summary>
	/// Does nothing for an empty path. When the image fails to load it returns before results or
	/// measurementFile change. Otherwise results are loaded before measurementFile is set.
	/// </summary>
	private void LoadMeasurement(string filePath, bool loadImage)
	{
		if (string.IsNullOrEmpty(filePath)) return;
		if (loadImage && !MeasurementEditor.LoadImage(filePath)) return;
		LoadResults(filePath);
		measurementFile = filePath;
		OnPropertyChanged(StringTableLoader.GetString(3941));
		OnPropertyChanged(StringTableLoader.GetString(3965));
		RefreshSelectedTool();
	}

	/// <summary>
	/// results is always cleared first. The result path is made by replacing the first matching of
	/// three substrings with one replacement. If none matches, resultFile stays "" and File.Exists
	/// fails. A missing file returns before CopyMeasurementRecipes, so the view is not told that
	/// the results are now empty.
	/// </summary>
	private void LoadResults(string filePath)
	{
		results.Clear();
		if (string.IsNullOrEmpty(filePath)) return;
		string resultFile = "";
		if (filePath.Contains(StringTableLoader.GetString(3852)))
			resultFile = filePath.Replace(StringTableLoader.GetString(3852), StringTableLoader.GetString(3845));
		else if (filePath.Contains(StringTableLoader.GetString(3859)))
			resultFile = filePath.Replace(StringTableLoader.GetString(3859), StringTableLoader.GetString(3845));
		else if (filePath.Contains(StringTableLoader.GetString(3860)))
			resultFile = filePath.Replace(StringTableLoader.GetString(3860), StringTableLoader.GetString(3845));
		if (!File.Exists(resultFile)) return;
		try
		{
			using (TextReader reader = new StreamReader(File.OpenRead(resultFile)))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					// Each line is split on ';'. The first field is the recipe name and the second
					// is a value parsed with the invariant culture, so "E1;12.5" adds 12.5 under
					// E1's key. Lines with fewer than two fields, unknown names or unparseable
					// values are skipped.
					string[] parts = line.Split(';');
					if (parts.Length < 2) continue;
					var measurement = pilotRecipe.BatchParameters.FindBatchMeasurementRecipe(parts[0]);
					double value;
					if (measurement != null && double.TryParse(parts[1], NumberStyles.Any, CultureInfo.InvariantCulture, out value))
					{
						// Three substrings are removed from the name to form the key, so several
						// recipes can share one key and their values build up in a single list.
						string key = measurement.Name.Replace(StringTableLoader.GetString(3885), "").Replace(StringTableLoader.GetString(3899), "").Replace(StringTableLoader.GetString(3891), "");
						if (results.ContainsKey(key))
							results[key].Add(value);
						else
							results.Add(key, new List<double> { value });
					}
				}
			}
		}
		catch (Exception ex)
		{
			// An IOException shows a message and returns without copying the results to the view.
			// Other exceptions are ignored, and whatever was read before them is still copied.
			if (ex is IOException)
			{
				MessageService.Show(StringTableLoader.GetString(3787) + resultFile + StringTableLoader.GetString(3712), "", null);
				return;
			}
		}
		MeasurementEditor.CopyMeasurementRecipes(pilotRecipe, results);
	}

	/// <summary>
	/// With Tools [A, B, C] and B current, this returns 1. When no row matches, it returns
	/// Tools.Count.
	/// </summary>
	private int GetSelectedToolIndex()
	{
		int index = 0;
		while (index < Tools.Count && Tools[index].ToolItemName != currentToolName)
			index++;
		return index;
	}

	/// <summary>
	/// Adds defaults only when the recipe has no measurements. It adds two edge recipes over
	/// adjacent bands: 50–1000 by 0–1000, and 0–1000 by 1000–1500.
	/// </summary>
	private void CreateDefaultRecipes()
	{
		var measurements = pilotRecipe.BatchParameters.BatchMeasurements;
		if (measurements.Count > 0) return;

		var firstEdge = new BatchEdgeRecipe
		{
			Name = StringTableLoader.GetString(3718),
			Input = StringTableLoader.GetString(3729),
			EdgeDirection = StringTableLoader.GetString(3759),
			CorrectionX = "",
			CorrectionY = ""
		};
		firstEdge.RectArea = new RectArea { Left = 50, Right = 1000, Top = 0, Bottom = 1000, PixelUnit = false };
		measurements.Add(firstEdge, new CSVOut { Name = firstEdge.Name });

		var secondEdge = new BatchEdgeRecipe
		{
			Name = StringTableLoader.GetString(3771),
			Input = StringTableLoader.GetString(3729),
			EdgeDirection = StringTableLoader.GetString(3766),
			CorrectionX = "",
			CorrectionY = StringTableLoader.GetString(3718)
		};
		secondEdge.RectArea = new RectArea { Left = 0, Right = 1000, Top = 1000, Bottom = 1500, PixelUnit = false };
		measurements.Add(secondEdge, new CSVOut { Name = secondEdge.Name });
	}

	private BatchMeasurementRecipe CreateEdgeRecipe(string name, double left, double top, double right, double bottom)
	{
		var recipe = new BatchEdgeRecipe
		{
			Name = name,
			Input = StringTableLoader.GetString(3650),
			EdgeDirection = StringTableLoader.GetString(3672),
			CorrectionX = "",
			CorrectionY = ""
		};
		// The drawn rectangle becomes the edge's area, with PixelUnit false.
		recipe.RectArea = new RectArea { Left = left, Right = right, Top = top, Bottom = bottom, PixelUnit = false };
		return recipe;
	}

	private BatchMeasurementRecipe CreateKneepointRecipe(string name, double left, double top, double right, double bottom)
	{
		var recipe = new BatchKneepointRecipe
		{
			Name = name,
			Input = StringTableLoader.GetString(3668),
			CorrectionX = "",
			CorrectionY = "",
			LineDistanceThreshold = 5,
			MinIntensity = 0,
			Dir = default(Dir)
		};
		var referenceTarget = new Roi();
		referenceTarget.StartPosition = 30;
		referenceTarget.StartPosition2 = 0;
		referenceTarget.EndPosition = 400;
		referenceTarget.EndPosition2 = 0;
		referenceTarget.MinPoints = 0;
		referenceTarget.StatisticsType = StatisticsType.None;
		recipe.ReferenceTarget = referenceTarget;
		var roi = new Roi();
		roi.StartPosition = 400;
		roi.StartPosition2 = 0;
		roi.EndPosition = 80;
		roi.EndPosition2 = 0;
		roi.MinPoints = 0;
		roi.StatisticsType = StatisticsType.None;
		recipe.Roi = roi;
		// The rectangle's corners become the profile line: (left, top) is the start, (right,
		// bottom) is the end, and the width is 1.5.
		recipe.BatchProfile = new BatchProfile { StartX = left, StartY = top, EndX = right, EndY = bottom, Width = 1.5 };
		return recipe;
	}

	private BatchMeasurementRecipe CreateAveragePointRecipe(string name, double left, double top, double right, double bottom)
	{
		var recipe = new BatchAveragePointRecipe
		{
			Name = name,
			Input = StringTableLoader.GetString(3682),
			CorrectionX = "",
			CorrectionY = ""
		};
		recipe.RectArea = new RectArea { Left = left, Right = right, Top = top, Bottom = bottom, PixelUnit = false };
		return recipe;
	}

	private BatchMeasurementRecipe CreateFitPlaneRecipe(string name, double left, double top, double right, double bottom)
	{
		var recipe = new BatchFitPlaneRecipe
		{
			Name = name,
			Input = StringTableLoader.GetString(3687),
			CorrectionX = "",
			CorrectionY = ""
		};
		recipe.RectArea = new RectArea { Left = left, Right = right, Top = top, Bottom = bottom, PixelUnit = false };
		var averagePoints = MeasurementEditor.FindRecipesOfType(typeof(BatchAveragePointRecipe));
		// Starts with every existing average-point recipe listed, so all of them show as checked.
		recipe.Points = averagePoints.Select(point => point.Name).ToList();
		return recipe;
	}

	private BatchMeasurementRecipe CreateTemplateMatchRecipe(string name, double left, double top, double right, double bottom)
	{
		var recipe = new BatchTemplateMatchRecipe
		{
			Name = name + StringTableLoader.GetString(3684),
			Input = StringTableLoader.GetString(3699),
			CorrectionX = "",
			CorrectionY = ""
		};
		recipe.RectArea = new RectArea { Left = left, Right = right, Top = top, Bottom = bottom, PixelUnit = false };
		// The recipe name gets a table suffix, but the template path uses the name without it. The
		// path is joined by plain concatenation, with no separator added after RecipeFolder.
		recipe.TemplateFile = AppServices.Settings.RecipeFolder + name + StringTableLoader.GetString(3696);
		return recipe;
	}

	/// <summary>
	/// One row of the tool list. Renaming a row renames through owner.Name, and toggling visibility
	/// forwards the change to the view.
	/// </summary>
	public class ToolItem : INotifyPropertyChanged
	{
		private readonly MeasurementEditViewModel owner;
		private bool toolItemIsVisible;
		private string toolItemName;

		public ToolItem(MeasurementEditViewModel owner, string toolItemName, bool toolItemIsVisible)
		{
			this.owner = owner;
			this.toolItemName = toolItemName;
			this.toolItemIsVisible = toolItemIsVisible;
		}

		public string ToolItemName
		{
			get { return toolItemName; }
			set
			{
				toolItemName = value;
				// owner.Name calls Init, which clears Tools and creates new rows, so this instance
				// is no longer in the list after a rename.
				owner.Name = value;
			}
		}

		public bool ToolItemIsVisible
		{
			get { return toolItemIsVisible; }
			set
			{
				toolItemIsVisible = value;
				owner.OnToolVisibilityChanged(ToolItemName, toolItemIsVisible);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// One checkbox row for a fit-plane recipe. UpdateInputData reads the checked state back into
	/// the recipe's Points, and each setter raises a notice named by a table string.
	/// </summary>
	public class AveragePointItem : INotifyPropertyChanged
	{
		private bool averagePointItemIsChecked;
		private string averagePointItemName;

		public AveragePointItem(string averagePointItemName, bool averagePointItemIsChecked)
		{
			this.averagePointItemName = averagePointItemName;
			this.averagePointItemIsChecked = averagePointItemIsChecked;
		}

		public string AveragePointItemName
		{
			get { return averagePointItemName; }
			set
			{
				averagePointItemName = value;
				RaisePropertyChanged(StringTableLoader.GetString(812));
			}
		}

		public bool AveragePointItemIsChecked
		{
			get { return averagePointItemIsChecked; }
			set
			{
				averagePointItemIsChecked = value;
				RaisePropertyChanged(StringTableLoader.GetString(823));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
