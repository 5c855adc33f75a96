/*
 * Runs a Z-compensation calibration for a scanner device in one direction at a time, X or Y, and
 * shows its progress, result ranges and preview images. A start command sets device parameters,
 * resets the temporary images and starts a 100 ms DispatcherTimer. Each tick polls the calibration
 * status and, when it changes, moves the Z axis in a widening up and down sweep. Shared fields
 * such as _cellStep, _calibrationCount, _CalibrationStatus and forceFail decide when a run ends.
 * Heights sampled during X runs are kept and later used to set the focus parameter for Y runs.
 * Attach must be called before any start command, because starting uses View.Tabs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using System.Windows.Threading;
using OblaRa.FsApiNet.Model;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using PilotSDK.Model;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;

internal class ZCompensationCalibrationViewModel : ViewModelBase, INotifyPropertyChanged
{
	/// <summary>
	/// Built once, when the type is first used, from the recipe folder. Attach and Save both read
	/// and write the calibration result through this path.
	/// </summary>
	public static readonly string CalibrationSavePath = AppServices.Settings.RecipeFolder + "./ZCompensation.json";

	private static readonly string ImagePathPrefix = AppServices.Settings.RecipeFolder;

	private readonly ScannerLink scannerLink;

	private readonly FsApi fsApi;

	private readonly string deviceId;

	/// <summary>
	/// Each pair is an encoder value and the relative depth reported there, gathered on Succeeded
	/// or Completed ticks of an X run. It is cleared only when an X run starts, so a Y run uses the
	/// samples from the last X run.
	/// </summary>
	private readonly List<Tuple<int, float>> desiredHeights = new List<Tuple<int, float>>();

	/// <summary>
	/// Each image file is deleted before it is rendered again, so the File.Exists checks in the
	/// getters only pass for an image made by the latest render.
	/// </summary>
	private readonly string TempImagePath = ImagePathPrefix + "./temp.bmp";

	private readonly string XDirectionCurrentImagePath = ImagePathPrefix + "./xcurrent.bmp";

	private readonly string YDirectionCurrentImagePath = ImagePathPrefix + "./ycurrent.bmp";

	private readonly string XDirectionSavedImagePath = ImagePathPrefix + "./xsaved.bmp";

	private readonly string YDirectionSavedImagePath = ImagePathPrefix + "./ysaved.bmp";

	private ICommand _closeCommand;

	private ICommand _startXCommand;

	private ICommand _startYCommand;

	private ICommand _stopCommand;

	private ICommand _saveCommand;

	private DispatcherTimer timer;

	private string _PreviewImage;

	private string _YDirectionSavedImage;

	private string _YDirectionCurrentImage;

	private string _XDirectionSavedImage;

	private string _XDirectionCurrentImage;

	private bool _CanStartX;

	private bool _CanStartY;

	private bool _CanStop;

	private bool _CanSave;

	private bool _CanClose;

	private int _focusPosition;

	/// <summary>
	/// Holds the last status the tick handled. It is reset to None after each new level so that the
	/// next real status counts as a change.
	/// </summary>
	private ZCompensationCalibrationStatus _CalibrationStatus;

	private int _calibrationCount;

	/// <summary>
	/// Grows by 0.1 on every odd handled tick and widens the Z sweep. The run ends at the first
	/// handled tick after it passes 0.94, that is after 10 increments, which come on handled ticks
	/// 1, 3 and so on up to 19.
	/// </summary>
	private double _cellStep;

	private Direction _calibrationDirection;

	private const string UNIT_STRING_WITH_LEADING_SPACE = " µm";

	/// <summary>
	/// In an X run, the first Succeeded only starts another level and sets this flag. The next
	/// Succeeded then falls through and moves Z, so Z moves on every second Succeeded.
	/// </summary>
	private bool _newCalibrationLevel;

	/// <summary>
	/// Holds the stage Y position read in StartY. At the end of a Y run the stage moves back to it.
	/// </summary>
	private int _originalFocusPosition;

	private string _instruction;

	private string _yDirectionZRange;

	private string _xDirectionZRange;

	private double _progress;

	/// <summary>
	/// Set by the error statuses or by Stop. The next handled tick ends the run and clears it.
	/// </summary>
	private bool forceFail;

	public event CompletedHandler Completed;

	public event PropertyChangedEventHandler PropertyChanged;

	public ZCompensationCalibrationView View { get; set; }

	/// <summary>
	/// Reads the id of device 0 into a buffer of 100 characters. Every fsApi call below uses this
	/// id.
	/// </summary>
	public ZCompensationCalibrationViewModel()
	{
		fsApi = new FsApi();
		StringBuilder deviceIdBuilder = new StringBuilder(100);
		PilotCoreApi.GetDeviceId(0, deviceIdBuilder, deviceIdBuilder.Capacity);
		deviceId = deviceIdBuilder.ToString();
		scannerLink = ScannerLink.GetInstance();
	}

	/// <summary>
	/// Sets the idle state: only Start X and Close are enabled. It also renders the images of any
	/// result already saved at CalibrationSavePath.
	/// </summary>
	public void Attach(ZCompensationCalibrationView view)
	{
		View = view;
		CalibrationProgress = 0.0;
		CanStartX = true;
		CanStartY = false;
		CanClose = true;
		ShowSavedResult(CalibrationSavePath);
		Instruction = "";
		XDirectionZRange = "";
		YDirectionZRange = "";
		RaisePropertyChanged();
	}

	/// <summary>
	/// The command is created on first access and then cached. Its can-execute predicate is always
	/// true, so whether it is usable depends only on the Can* flags.
	/// </summary>
	public ICommand CloseCommand
	{
		get
		{
			ICommand command = _closeCommand;
			if (command == null)
			{
				RelayCommand relayCommand = new RelayCommand(Close, (object p) => true);
				_closeCommand = relayCommand;
				command = relayCommand;
			}
			return command;
		}
	}

	public ICommand StartXCommand
	{
		get
		{
			ICommand command = _startXCommand;
			if (command == null)
			{
				RelayCommand relayCommand = new RelayCommand(StartX, (object p) => true);
				_startXCommand = relayCommand;
				command = relayCommand;
			}
			return command;
		}
	}

	public ICommand StartYCommand
	{
		get
		{
			ICommand command = _startYCommand;
			if (command == null)
			{
				RelayCommand relayCommand = new RelayCommand(StartY, (object p) => true);
				_startYCommand = relayCommand;
				command = relayCommand;
			}
			return command;
		}
	}

	public ICommand StopCommand
	{
		get
		{
			ICommand command = _stopCommand;
			if (command == null)
			{
				RelayCommand relayCommand = new RelayCommand(Stop, (object p) => true);
				_stopCommand = relayCommand;
				command = relayCommand;
			}
			return command;
		}
	}

	public ICommand SaveCommand
	{
		get
		{
			ICommand command = _saveCommand;
			if (command == null)
			{
				RelayCommand relayCommand = new RelayCommand(Save, (object p) => true);
				_saveCommand = relayCommand;
				command = relayCommand;
			}
			return command;
		}
	}

	/// <summary>
	/// The setter raises no notification. The value reaches the view only through
	/// RaisePropertyChanged.
	/// </summary>
	public double CalibrationProgress
	{
		get
		{
			return _progress;
		}
		private set
		{
			_progress = value;
		}
	}

	/// <summary>
	/// Returns "" when the file is missing or the path is unset, so the view never receives a path
	/// to a file that does not exist. The other image properties follow the same rule.
	/// </summary>
	public string PreviewImage
	{
		get
		{
			if (!File.Exists(_PreviewImage))
			{
				return "";
			}
			return _PreviewImage;
		}
		set
		{
			_PreviewImage = value;
			OnPropertyChanged("PreviewImage");
		}
	}

	public string Instruction
	{
		get
		{
			return _instruction;
		}
		set
		{
			_instruction = value;
			OnPropertyChanged("Instruction");
		}
	}

	public string YDirectionZRange
	{
		get
		{
			return _yDirectionZRange;
		}
		set
		{
			_yDirectionZRange = value;
			OnPropertyChanged("YDirectionZRange");
		}
	}

	public string XDirectionZRange
	{
		get
		{
			return _xDirectionZRange;
		}
		set
		{
			_xDirectionZRange = value;
			OnPropertyChanged("XDirectionZRange");
		}
	}

	public string YDirectionSavedImage
	{
		get
		{
			if (!File.Exists(_YDirectionSavedImage))
			{
				return "";
			}
			return _YDirectionSavedImage;
		}
		set
		{
			_YDirectionSavedImage = value;
			OnPropertyChanged("YDirectionSavedImage");
		}
	}

	public string XDirectionSavedImage
	{
		get
		{
			if (!File.Exists(_XDirectionSavedImage))
			{
				return "";
			}
			return _XDirectionSavedImage;
		}
		set
		{
			_XDirectionSavedImage = value;
			OnPropertyChanged("XDirectionSavedImage");
		}
	}

	public string YDirectionCurrentImage
	{
		get
		{
			if (!File.Exists(_YDirectionCurrentImage))
			{
				return "";
			}
			return _YDirectionCurrentImage;
		}
		set
		{
			_YDirectionCurrentImage = value;
			OnPropertyChanged("YDirectionCurrentImage");
		}
	}

	public string XDirectionCurrentImage
	{
		get
		{
			if (!File.Exists(_XDirectionCurrentImage))
			{
				return "";
			}
			return _XDirectionCurrentImage;
		}
		set
		{
			_XDirectionCurrentImage = value;
			OnPropertyChanged("XDirectionCurrentImage");
		}
	}

	public bool CanStartX
	{
		get
		{
			return _CanStartX;
		}
		set
		{
			_CanStartX = value;
			OnPropertyChanged("CanStartX");
		}
	}

	public bool CanStartY
	{
		get
		{
			return _CanStartY;
		}
		set
		{
			_CanStartY = value;
			OnPropertyChanged("CanStartY");
		}
	}

	public bool CanStop
	{
		get
		{
			return _CanStop;
		}
		set
		{
			_CanStop = value;
			OnPropertyChanged("CanStop");
		}
	}

	public bool CanSave
	{
		get
		{
			return _CanSave;
		}
		set
		{
			_CanSave = value;
			OnPropertyChanged("CanSave");
		}
	}

	public bool CanClose
	{
		get
		{
			return _CanClose;
		}
		set
		{
			_CanClose = value;
			OnPropertyChanged("CanClose");
		}
	}

	/// <summary>
	/// Maps X to 0 and any other direction to 1. This is the direction index passed to the fsApi
	/// calibration calls.
	/// </summary>
	private int ToCalibrationDirection(Direction directionType)
	{
		if (directionType != Direction.X)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Stops polling before reporting completion, so no tick runs after Completed has been invoked.
	/// </summary>
	private void Close(object obj)
	{
		timer?.Stop();
		AppServices.Image.InitializeMeasurement(false, true);
		Completed?.Invoke();
	}

	/// <summary>
	/// Returns 1 for sensor types 1620 and 1220 and 2 for all others. It is sent as the stage type
	/// parameter and also scales the scan parameter in StartY (5000 or 10000).
	/// </summary>
	private int stageType
	{
		get
		{
			if (Scanner.SensorType == 1620 || Scanner.SensorType == 1220)
			{
				return 1;
			}
			return 2;
		}
	}

	private void StartX(object prop)
	{
		StartCalibrationProcess(Direction.X);
	}

	/// <summary>
	/// Returns without starting if either position read or SetScanParameters fails. It then calls
	/// the remove-latest call for the Y direction 50 times before the new Y run begins.
	/// </summary>
	private void StartY(object prop)
	{
		if (!scannerLink.TryReadPositionX(out var positionX) || !scannerLink.TryReadPositionY(out var positionY))
		{
			return;
		}
		_originalFocusPosition = positionY;
		if (!scannerLink.SetScanParameters(1, 5000 * stageType, positionX, positionY, 10, 10000f))
		{
			return;
		}
		scannerLink.VerifyStageDevice("");
		for (int i = 0; i < 50; i++)
		{
			fsApi.ZCompensationCalibrationRemoveLatest(deviceId, ToCalibrationDirection(Direction.Y));
		}
		StartCalibrationProcess(Direction.Y);
	}

	/// <summary>
	/// In an X run the maximum Z change is set by sensor type: 300 for 400 or 401, 10 for 1620 or
	/// 1600, and 20 otherwise. In a Y run the focus parameter is set from desiredHeights instead.
	/// </summary>
	private void StartCalibrationProcess(Direction directionType)
	{
		_CalibrationStatus = ZCompensationCalibrationStatus.ZCompensationCalibrationStatusNone;
		Instruction = "Invalidate relative parameter cache.";
		PreviewImage = "";
		XDirectionCurrentImage = "";
		YDirectionCurrentImage = "";
		View.Tabs.SelectedIndex = 0;
		PilotCoreApi.ZCompensationCalibrationNew(deviceId);
		if (directionType == Direction.X)
		{
			float maxZChange = 20f;
			if (Scanner.SensorType == 400 || Scanner.SensorType == 401)
			{
				maxZChange = 300f;
			}
			else if (Scanner.SensorType == 1620 || Scanner.SensorType == 1600)
			{
				maxZChange = 10f;
			}
			fsApi.SetParameter(deviceId, "ZCompensation.Max Change Z-Stage (µm)", maxZChange);
		}
		else
		{
			UpdateFocusPosition();
		}
		fsApi.SetParameter(deviceId, "ZCompensation.Stage Type", stageType);
		fsApi.SetParameter(deviceId, "ZCompensation.Change Limit (ADDAs)", 0);
		fsApi.SetParameter(deviceId, "ZCompensation.Ratio Threshold", 1000);
		if (File.Exists(TempImagePath))
		{
			File.Delete(TempImagePath);
		}
		if (File.Exists(XDirectionCurrentImagePath))
		{
			File.Delete(XDirectionCurrentImagePath);
		}
		if (File.Exists(YDirectionCurrentImagePath))
		{
			File.Delete(YDirectionCurrentImagePath);
		}
		CanStartX = false;
		CanStartY = false;
		CanSave = false;
		CanClose = false;
		CalibrationProgress = 0.0;
		RaisePropertyChanged();
		// This encoder value is the reference point. Each tick measures how far Z has moved from
		// it.
		scannerLink.TryReadEncoderValue(out _focusPosition);
		_calibrationCount = 0;
		_cellStep = 0.0;
		_calibrationDirection = directionType;
		// A Y run starts a new level and needs trigger mode. An X run clears old height samples
		// and stops if the start call returns nonzero. Either early return leaves the timer
		// unstarted.
		if (_calibrationDirection == Direction.Y)
		{
			fsApi.ZCompensationCalibrationStartNewLevel(deviceId, ToCalibrationDirection(directionType));
			if (!scannerLink.VerifyTriggerMode())
			{
				return;
			}
		}
		else
		{
			desiredHeights.Clear();
			if (fsApi.ZCompensationCalibrationStart(deviceId, ToCalibrationDirection(directionType)) != 0)
			{
				return;
			}
		}
		timer = new DispatcherTimer
		{
			Interval = new TimeSpan(0, 0, 0, 0, 100)
		};
		timer.Tick += timer_Tick;
		timer.Start();
	}

	private void timer_Tick(object sender, EventArgs e)
	{
		// An unchanged status, None and CameraNotCalibrated are all ignored, so the timer just
		// keeps polling.
		ZCompensationCalibrationStatus zCompensationCalibrationStatus = fsApi.ZCompensationCalibrationGetStatus(deviceId);
		ZCompensationCalibrationStatus previousStatus = _CalibrationStatus;
		if (previousStatus == zCompensationCalibrationStatus)
		{
			return;
		}
		if (zCompensationCalibrationStatus == ZCompensationCalibrationStatus.ZCompensationCalibrationStatusNone)
		{
			return;
		}
		if (zCompensationCalibrationStatus == ZCompensationCalibrationStatus.ZCompensationCalibrationStatusCameraNotCalibrated)
		{
			return;
		}
		_CalibrationStatus = zCompensationCalibrationStatus;
		// These three statuses set an instruction and forceFail. They fall through so that this
		// same tick ends the run below.
		if (zCompensationCalibrationStatus == ZCompensationCalibrationStatus.ZCompensationCalibrationStatusNoStripes)
		{
			Instruction = "Do not detect black stripe. Lower Exposure Time slightly on Camera tab. Or clean the sample brightly.";
			forceFail = true;
		}
		else if (zCompensationCalibrationStatus == ZCompensationCalibrationStatus.ZCompensationCalibrationStatusNoPallet)
		{
			Instruction = "Do not detect the sample board. Check Side cam Exposure Time.";
			forceFail = true;
		}
		else if (zCompensationCalibrationStatus == ZCompensationCalibrationStatus.ZCompensationCalibrationStatusNotCalibratable)
		{
			Instruction = "Do not detect the center. Check FV ON condition or repeat with another sample.";
			forceFail = true;
		}
		scannerLink.TryReadEncoderValue(out var encoderValue);
		if (zCompensationCalibrationStatus == ZCompensationCalibrationStatus.ZCompensationCalibrationStatusSucceeded || zCompensationCalibrationStatus == ZCompensationCalibrationStatus.ZCompensationCalibrationStatusCompleted)
		{
			if (_calibrationDirection == Direction.X)
			{
				if (fsApi.GetParameter(deviceId, "ZCompensation.c_Relative/Depth_0", out float relativeDepth) == 0)
				{
					Tuple<int, float> heightSample = new Tuple<int, float>(encoderValue, relativeDepth);
					desiredHeights.Add(heightSample);
				}
				if (zCompensationCalibrationStatus == ZCompensationCalibrationStatus.ZCompensationCalibrationStatusSucceeded && !_newCalibrationLevel)
				{
					fsApi.ZCompensationCalibrationStartNewLevel(deviceId, ToCalibrationDirection(_calibrationDirection));
					timer.Start();
					_CalibrationStatus = ZCompensationCalibrationStatus.ZCompensationCalibrationStatusNone;
					_newCalibrationLevel = true;
					return;
				}
			}
		}
		// Reached for every handled status except the first Succeeded of an X pair. ShowZ sorts
		// both offset arrays in place.
		_newCalibrationLevel = false;
		CanStop = true;
		fsApi.ZCompensationCalibrationProgress(deviceId, TempImagePath, out var zOffsetsX, out var zOffsetsY);
		PreviewImage = TempImagePath;
		XDirectionZRange = ShowZ(zOffsetsX);
		YDirectionZRange = ShowZ(zOffsetsY);
		int newRangeLength = zOffsetsX.Length + zOffsetsY.Length;
		int offsetFromStart = encoderValue - _focusPosition;
		// Polling pauses while Z moves. It is restarted below only when the run continues.
		timer.Stop();
		if (_cellStep > 0.94 || forceFail)
		{
			// Moves Z by the negated offset from the reference encoder value, as long as that is
			// below the range maximum.
			int startHeight = -offsetFromStart;
			if (startHeight < Scanner.GetRangeMax())
			{
				scannerLink.MoveZAxis(startHeight, 80000);
			}
			if (_calibrationDirection == Direction.Y && scannerLink.TryReadPositionX(out var positionX))
			{
				scannerLink.MoveToPosition(positionX, _originalFocusPosition);
			}
			// The run is over. Both starts and Close are enabled again, and Save is enabled only
			// if any offsets came back.
			CanStartX = (CanStartY = true);
			CanClose = true;
			CanSave = newRangeLength > 0;
			CanStop = false;
			RaisePropertyChanged();
			if (zOffsetsX.Length == 0 && _calibrationDirection == Direction.X)
			{
				Instruction = "Calibration fail. You have to reset the mechanical cell adjustment.";
			}
			if (zOffsetsY.Length == 0 && _calibrationDirection == Direction.Y)
			{
				Instruction = "Calibration fail. Please contact OblaRa.";
			}
			forceFail = false;
			return;
		}
		_calibrationCount++;
		// Even counts move up and odd counts first widen the step and then move down. With
		// GetRangeMax 1000: count 1 gives a step of 0.1 and a target of -offset - 50, count 2
		// gives -offset + 50, and count 3 gives a step of 0.2 and -offset - 100.
		if (_calibrationCount % 2 == 0)
		{
			int upperHeight = -offsetFromStart + (int)((double)Scanner.GetRangeMax() * _cellStep / 2.0);
			if (Math.Abs(upperHeight) < Scanner.GetRangeMax())
			{
				scannerLink.MoveZAndWait(upperHeight, 80000);
			}
		}
		else
		{
			_cellStep += 0.1;
			int lowerHeight = -offsetFromStart - (int)((double)Scanner.GetRangeMax() * _cellStep / 2.0);
			if (Math.Abs(lowerHeight) < Scanner.GetRangeMax())
			{
				scannerLink.MoveZAndWait(lowerHeight, 80000);
			}
		}
		// The old image is deleted first, so a failed render leaves the property's getter
		// returning "".
		File.Delete(YDirectionCurrentImagePath);
		if (zOffsetsY.Length != 0 && fsApi.ZCompensationCalibrationVisualizeCurrent(deviceId, ToCalibrationDirection(Direction.Y), "", YDirectionCurrentImagePath) && File.Exists(YDirectionCurrentImagePath))
		{
			YDirectionCurrentImage = YDirectionCurrentImagePath;
		}
		File.Delete(XDirectionCurrentImagePath);
		if (zOffsetsX.Length != 0 && fsApi.ZCompensationCalibrationVisualizeCurrent(deviceId, ToCalibrationDirection(Direction.X), "", XDirectionCurrentImagePath) && File.Exists(XDirectionCurrentImagePath))
		{
			XDirectionCurrentImage = XDirectionCurrentImagePath;
		}
		UpdateFocusPosition();
		fsApi.ZCompensationCalibrationStartNewLevel(deviceId, ToCalibrationDirection(_calibrationDirection));
		timer.Start();
		_CalibrationStatus = ZCompensationCalibrationStatus.ZCompensationCalibrationStatusNone;
		// For example, a step of 0.3 shows 30. After the tenth increment it reaches about 100.
		CalibrationProgress = _cellStep * 100.0;
		if (_calibrationDirection == Direction.Y)
		{
			scannerLink.VerifyTriggerMode();
		}
		RaisePropertyChanged();
	}

	/// <summary>
	/// Sets the focus parameter to the depth of the sample whose encoder value is nearest the
	/// current one. With samples (100, 2.5) and (300, 4.0) and encoder 220, the distances are 120
	/// and 80, so 4.0 is chosen. On a tie the first sample wins, and with no samples nothing is
	/// set.
	/// </summary>
	private void UpdateFocusPosition()
	{
		if (desiredHeights.Count == 0)
		{
			return;
		}
		scannerLink.TryReadEncoderValue(out var originalPositoion);
		AppServices.Logger.Debug($"Original position is {originalPositoion}");
		int closestDistance = int.MaxValue;
		float closestDepth = 10f;
		foreach (Tuple<int, float> desiredHeight in desiredHeights)
		{
			AppServices.Logger.Debug($"Desired height at sampling point is {desiredHeight.Item1} calculated from Z Compensation, and corresponding {desiredHeight.Item2}.");
			int distance = Math.Abs(desiredHeight.Item1 - originalPositoion);
			if (distance < closestDistance)
			{
				closestDistance = distance;
				closestDepth = desiredHeight.Item2;
			}
		}
		AppServices.Logger.Debug($"closet height {closestDepth}");
		fsApi.SetParameter(deviceId, "ZCompensation.No Adaptation Layer Focus Position (ADDAs)", closestDepth);
	}

	/// <summary>
	/// Sorts the caller's array in place. It returns "" for an empty array, the single value for
	/// one element, and otherwise the minimum and maximum. For example, [3.456, -1.2] gives "-1.2
	/// µm(Unfixable) in 3.46 µm".
	/// </summary>
	private static string ShowZ(double[] zList)
	{
		Array.Sort(zList);
		string rangeText = "";
		if (zList.Length != 0)
		{
			rangeText = rangeText + zList[0].ToString("0.##") + " µm";
			if (zList.Length > 1)
			{
				rangeText = rangeText + "(Unfixable) in " + zList[zList.Length - 1].ToString("0.##") + " µm";
			}
		}
		return rangeText;
	}

	/// <summary>
	/// Does not stop the timer. It sets forceFail, so the next status change ends the run and
	/// re-enables Close.
	/// </summary>
	private void Stop(object prop)
	{
		string message = "It stops calibration. Results what you calibrated until next process is saved at input field of \"Calibration File\". Click ok to close.";
		Instruction = message;
		CanClose = false;
		forceFail = true;
		RaisePropertyChanged();
	}

	/// <summary>
	/// Refreshes every bound flag, image and the progress. The Z range properties are not included
	/// because their own setters notify.
	/// </summary>
	private void RaisePropertyChanged()
	{
		OnPropertyChanged("PreviewImage");
		OnPropertyChanged("YDirectionSavedImage");
		OnPropertyChanged("XDirectionSavedImage");
		OnPropertyChanged("YDirectionCurrentImage");
		OnPropertyChanged("XDirectionCurrentImage");
		OnPropertyChanged("CanStartX");
		OnPropertyChanged("CanStartY");
		OnPropertyChanged("CanStop");
		OnPropertyChanged("CanSave");
		OnPropertyChanged("CanClose");
		OnPropertyChanged("CalibrationProgress");
		OnPropertyChanged("Instruction");
	}

	/// <summary>
	/// Save is disabled whether or not the write succeeds. On success, the saved images are
	/// rendered again from the new file.
	/// </summary>
	private void Save(object prop)
	{
		if (fsApi.ZCompensationCalibrationSave(deviceId, CalibrationSavePath))
		{
			Instruction = "Saved.";
			ShowSavedResult(CalibrationSavePath);
		}
		else
		{
			Instruction = "Fail to save File.";
		}
		CanSave = false;
		RaisePropertyChanged();
	}

	/// <summary>
	/// Renders both direction images from the calibration file at the given path. Deleting the old
	/// images first means a failed render shows nothing rather than an old image.
	/// </summary>
	private void ShowSavedResult(string imagePath)
	{
		File.Delete(YDirectionSavedImagePath);
		if (fsApi.ZCompensationCalibrationVisualizeResult(imagePath, ToCalibrationDirection(Direction.Y), "", YDirectionSavedImagePath) && File.Exists(YDirectionSavedImagePath))
		{
			YDirectionSavedImage = YDirectionSavedImagePath;
		}
		File.Delete(XDirectionSavedImagePath);
		if (fsApi.ZCompensationCalibrationVisualizeResult(imagePath, ToCalibrationDirection(Direction.X), "", XDirectionSavedImagePath) && File.Exists(XDirectionSavedImagePath))
		{
			XDirectionSavedImage = XDirectionSavedImagePath;
		}
	}

	/// <summary>
	/// When no name is passed, CallerMemberName fills in the name of the calling property.
	/// </summary>
	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	/// <summary>
	/// ToCalibrationDirection turns X into 0 and Y into 1 for the device calls.
	/// </summary>
	private enum Direction
	{
		X,
		Y
	}
}
