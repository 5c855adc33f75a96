/*
 * Drives an intensity calibration run for the scanner's first camera component and exposes its
 * settings, progress, images and button states to a bound view. The view is attached with
 * AttachView, after which Start sets the filter and pulse parameters, starts the calibration and
 * moves the Z axis. A half-second DispatcherTimer then polls progress and the axis reading,
 * reverses the Z move once, and ends the run when the reading returns near its start value. The
 * Close, Stop and Save commands stop the calibration, finish it or save its results, and the Can*
 * flags lock the buttons while a run is active.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using OblaRa.FsApiNet.Model;
using OblaRa.XYScanner.Model;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using JalteVia.View;
using PilotSDK.Model;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;

internal class IntensityCalibrationViewModel : ViewModelBase, INotifyPropertyChanged
{
	/// <summary>
	/// Shared by every instance; all the raw, preview and result PNG paths below are built from
	/// this folder.
	/// </summary>
	private static readonly string CalibrationFolder = AppServices.Settings.RecipeFolder + StringTableLoader.GetString(28071);

	private CompletedHandler handlerClosed;

	private IntensityCalibrationView View;

	private readonly ScannerLink threadHandler;

	private readonly FsApi FsApiManager;

	private readonly string ComponentName;

	private ICommand closeCommand;

	private ICommand startCommand;

	private ICommand stopCommand;

	private ICommand saveCommand;

	private DispatcherTimer DispTimer;

	private string _previewImage;

	private string _correctedImage;

	private int _selectedFilterLength;

	/// <summary>
	/// Axis reading taken just before the Z move starts; the timer's turn-around and finish
	/// thresholds are offsets from it.
	/// </summary>
	private int NumberOfAvgSeq;

	private double _calibrationProgress;

	private double _pulseWidth;

	private double _gain;

	private bool _isHorizontalSmooth;

	private bool _canStart;

	private bool _canStop;

	private bool _canSave;

	private bool _canClose;

	/// <summary>
	/// True during the first phase of a run, before the Z axis has been sent back.
	/// </summary>
	private bool autocontrast_flag;

	private readonly ObservableCollection<int> _filterLengths;

	public event CompletedHandler Completed
	{
		// Lock-free subscribe: retries the CompareExchange until no other thread has replaced the
		// delegate between the read and the swap.
		add
		{
			CompletedHandler completedHandler = handlerClosed;
			CompletedHandler completedHandler2;
			do
			{
				completedHandler2 = completedHandler;
				CompletedHandler value2 = (CompletedHandler)Delegate.Combine(completedHandler2, value);
				completedHandler = Interlocked.CompareExchange(ref handlerClosed, value2, completedHandler2);
			}
			while (completedHandler != completedHandler2);
		}
		remove
		{
			CompletedHandler completedHandler = handlerClosed;
			CompletedHandler completedHandler2;
			do
			{
				completedHandler2 = completedHandler;
				CompletedHandler value2 = (CompletedHandler)Delegate.Remove(completedHandler2, value);
				completedHandler = Interlocked.CompareExchange(ref handlerClosed, value2, completedHandler2);
			}
			while (completedHandler != completedHandler2);
		}
	}

	public IntensityCalibrationView CalibrationView
	{
		get
		{
			return View;
		}
		set
		{
			View = value;
		}
	}

	public IntensityCalibrationViewModel()
	{
		// Even filter lengths from 2 to 16; AttachView selects 8 from this list.
		_filterLengths = new ObservableCollection<int>
		{
			2,
			4,
			6,
			8,
			10,
			12,
			14,
			16
		};
		FsApiManager = new FsApi();
		StringBuilder stringBuilder = new StringBuilder(100);
		// Fetches the name of component index 0 into a 100-character buffer; every FsApi and
		// PilotCoreApi call here uses this name.
		PilotCoreApi.GetComponentName(0, stringBuilder, stringBuilder.Capacity);
		ComponentName = stringBuilder.ToString();
		threadHandler = ScannerLink.GetInstance();
	}

	/// <summary>
	/// Resets the dialog to its idle state; it must run before Start, because
	/// StartIntensityCalibration switches tabs on the attached view.
	/// </summary>
	public void AttachView(IntensityCalibrationView view)
	{
		CalibrationView = view;
		CalibrationProgress = 0.0;
		PulseWidth = 30.0;
		// A high-speed sensor starts with gain 2, any other sensor with gain 1.
		Gain = (Scanner.SensorTypeHighSpeed ? 2 : 1);
		CanStart = true;
		CanClose = true;
		OnPropertyChanged("IsHorizontalSmooth");
		OnPropertyChanged("PulseWidth");
		OnPropertyChanged("CanStart");
		OnPropertyChanged("CanClose");
		OnPropertyChanged("Gain");
		OnPropertyChanged("CalibrationProgress");
		SelectedFilterLength = 8;
		OnPropertyChanged("SelectedFilterLength");
	}

	private void CloseIntensityCalibration()
	{
		// An empty path is passed, unlike IntensityCalibrationFinished, which passes the result
		// image path.
		FsApiManager.IntensityCalibrationStop(ComponentName, "");
		// The timer is null if no run was ever started.
		DispTimer?.Stop();
		handlerClosed?.Invoke();
	}

	private void StartIntensityCalibration()
	{
		// Clearing the paths blanks both images in the view before the new run.
		PreviewImage = "";
		CorrectedImage = "";
		OnPropertyChanged(StringTableLoader.GetString(27576));
		OnPropertyChanged("CalibrationResultCorrected");
		CalibrationView.Tabs.SelectedIndex = 0;
		autocontrast_flag = true;
		string address = AppServices.Settings.RecipeFolder + "/OblaRa.Pilot.ColorCorrectionMatrix.json";
		string address2 = AppServices.Settings.RecipeFolder + "/OblaRa.Pilot.EmptyGradationTable.json";
		string address3 = AppServices.Settings.RecipeFolder + "/OblaRa.Pilot.EmptyWhiteBalance.json";
		// Filter length and pulse width are sent before the start call so the run uses the current
		// values.
		FsApiManager.SetParameter(ComponentName, "FilterLength", SelectedFilterLength);
		FsApiManager.SetParameter(ComponentName, "PulseWidth", PulseWidth);
		PilotCoreApi.DeleteBuffer(ComponentName);
		// On a failed start the method returns with the buttons still enabled and no timer
		// running.
		if (FsApiManager.IntensityCalibrationStart(ComponentName, address, address2, address3, IsHorizontalSmooth, Gain) != CameraStatusCode.NoError)
		{
			return;
		}
		string path = CalibrationFolder + "/" + "CalibrationResultRaw.png";
		string path2 = CalibrationFolder + "/" + "Preview.png";
		// Old result files are deleted so that the image getters return an empty string until the
		// new run writes them.
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		if (File.Exists(path2))
		{
			File.Delete(path2);
		}
		PreviewImage = path;
		CorrectedImage = path2;
		CanStart = false;
		CanSave = false;
		CanClose = false;
		CalibrationProgress = 0.0;
		OnPropertyChanged("PreviewImage");
		OnPropertyChanged("CorrectedImage");
		OnPropertyChanged("CanStart");
		OnPropertyChanged("CanClose");
		// The timer logic depends on this baseline being read before the Z move below.
		threadHandler.TryReadEncoderValue(out NumberOfAvgSeq);
		threadHandler.MoveZAxis(6000, 1000);
		Thread.Sleep(500);
		DispTimer = new DispatcherTimer
		{
			Interval = new TimeSpan(0, 0, 0, 0, 500)
		};
		DispTimer.Tick += dispatcherTimer_Tick;
		DispTimer.Start();
	}

	/// <summary>
	/// Runs every 500 ms on the UI thread. Example with a baseline of 200: while the reading is at
	/// most 6180, only progress is updated. Above 6180, X is moved by +100 and Z by -6000 with the
	/// timer paused. Later, once the reading falls below 240, X is moved back by -100 and the run
	/// is finished.
	/// </summary>
	private void dispatcherTimer_Tick(object sender, EventArgs e)
	{
		string text = CalibrationFolder + "/" + "CalibrationResultRawIntermediateImage.png";
		double progress = FsApiManager.IntensityCalibrationProgress(ComponentName, text);
		CalibrationProgress = progress;
		threadHandler.TryReadEncoderValue(out int encoderValue);
		// Stopping is only offered once progress has passed 20.
		if (CalibrationProgress > 20.0)
		{
			CanStop = true;
			OnPropertyChanged("CanStop");
		}
		if (autocontrast_flag && encoderValue > NumberOfAvgSeq + 5980)
		{
			autocontrast_flag = false;
			// The timer is paused while the axes move, so no tick sees the move half done.
			DispTimer.Stop();
			threadHandler.TryReadPositionX(out int positionX);
			threadHandler.TryReadPositionY(out int positionY);
			threadHandler.MoveToPosition(positionX + 100, positionY);
			Thread.Sleep(200);
			threadHandler.MoveZAxis(-6000, 1000);
			DispTimer.Start();
		}
		else if (!autocontrast_flag && encoderValue < NumberOfAvgSeq + 40)
		{
			threadHandler.TryReadPositionX(out int positionX);
			threadHandler.TryReadPositionY(out int positionY);
			threadHandler.MoveToPosition(positionX - 100, positionY);
			// The rest of this tick still runs after the finish, so the last intermediate image is
			// copied once more.
			IntensityCalibrationFinished();
		}
		try
		{
			// The intermediate image is copied onto the preview path. A failed copy, for example
			// while the file is still missing, is ignored and the preview keeps its previous
			// image.
			File.Copy(text, CalibrationFolder + "/" + "CalibrationResultRaw.png", overwrite: true);
		}
		catch (Exception)
		{
		}
		OnPropertyChanged("CalibrationProgress");
		OnPropertyChanged("PreviewImage");
	}

	/// <summary>
	/// Reached both from the Stop command and automatically from the timer. It stops polling,
	/// writes the final result image, switches to the second tab and unlocks Start, Save and Close.
	/// </summary>
	private void IntensityCalibrationFinished()
	{
		DispTimer.Stop();
		string text = CalibrationFolder + "/" + "CalibrationResult.png";
		FsApiManager.IntensityCalibrationStop(ComponentName, text);
		CalibrationView.Tabs.SelectedIndex = 1;
		CanStart = true;
		CanStop = false;
		CanSave = true;
		CanClose = true;
		OnPropertyChanged("CanStart");
		OnPropertyChanged("CanSave");
		OnPropertyChanged("CanClose");
		OnPropertyChanged("CanStop");
		OnPropertyChanged("CalibrationResultCorrected");
	}

	/// <summary>
	/// Saves to the recipe folder. Save is disabled afterwards whether or not saving succeeded, so
	/// the same run cannot be saved twice.
	/// </summary>
	private void SaveIntensityCalibration()
	{
		string text = AppServices.Settings.RecipeFolder + "/";
		if (FsApiManager.IntensityCalibrationSave(ComponentName, text))
		{
			MessageService.Show("Calibration data was safed at folder: " + text + "\nPress \"Close\" button to close this window.", "Save files", null);
		}
		else
		{
			MessageService.Show("Failed to save the calibration data at folder: " + text + StringTableLoader.GetString(28073), "Save files", new FSMessageBoxOptions
			{
				Severity = FSMessageSeverity.Warning,
				SpecialOption = FSMessageBoxSpecialOption.OkOnly
			});
		}
		CanSave = false;
		OnPropertyChanged("SaveIntensityCalibration");
	}

	public ICommand CloseCommand => closeCommand ?? (closeCommand = new RelayCommand(delegate
	{
		CloseIntensityCalibration();
	}, (object p) => true));

	public ICommand StartCommand => startCommand ?? (startCommand = new RelayCommand(delegate
	{
		StartIntensityCalibration();
	}, (object p) => true));

	public ICommand StopCommand => stopCommand ?? (stopCommand = new RelayCommand(delegate
	{
		IntensityCalibrationFinished();
	}, (object p) => true));

	public ICommand SaveCommand => saveCommand ?? (saveCommand = new RelayCommand(delegate
	{
		SaveIntensityCalibration();
	}, (object p) => true));

	public ObservableCollection<int> FilterLengths => _filterLengths;

	/// <summary>
	/// The setter raises no change notification; the timer tick raises it explicitly after each
	/// update.
	/// </summary>
	public double CalibrationProgress
	{
		get
		{
			return _calibrationProgress;
		}
		private set
		{
			_calibrationProgress = value;
		}
	}

	public int SelectedFilterLength
	{
		get
		{
			return _selectedFilterLength;
		}
		set
		{
			_selectedFilterLength = value;
			OnPropertyChanged("SelectedFilterLength");
		}
	}

	public double PulseWidth
	{
		get
		{
			return _pulseWidth;
		}
		set
		{
			_pulseWidth = value;
			OnPropertyChanged("PulseWidth");
		}
	}

	public double Gain
	{
		get
		{
			return _gain;
		}
		set
		{
			_gain = value;
			OnPropertyChanged("Gain");
		}
	}

	public bool IsHorizontalSmooth
	{
		get
		{
			return _isHorizontalSmooth;
		}
		set
		{
			_isHorizontalSmooth = value;
			OnPropertyChanged("IsHorizontalSmooth");
		}
	}

	/// <summary>
	/// Returns an empty string while the file does not exist, including before any path is set, so
	/// the bound image shows nothing instead of a missing file.
	/// </summary>
	public string PreviewImage
	{
		get
		{
			if (!File.Exists(_previewImage))
			{
				return "";
			}
			return _previewImage;
		}
		set
		{
			_previewImage = value;
			OnPropertyChanged("PreviewImage");
		}
	}

	public string CorrectedImage
	{
		get
		{
			if (!File.Exists(_correctedImage))
			{
				return "";
			}
			return _correctedImage;
		}
		set
		{
			_correctedImage = value;
			OnPropertyChanged("CorrectedImage");
		}
	}

	public bool CanStart
	{
		get
		{
			return _canStart;
		}
		set
		{
			_canStart = value;
			OnPropertyChanged("CanStart");
		}
	}

	public bool CanStop
	{
		get
		{
			return _canStop;
		}
		set
		{
			_canStop = value;
			OnPropertyChanged("CanStop");
		}
	}

	public bool CanSave
	{
		get
		{
			return _canSave;
		}
		set
		{
			_canSave = value;
			OnPropertyChanged("CanSave");
		}
	}

	public bool CanClose
	{
		get
		{
			return _canClose;
		}
		set
		{
			_canClose = value;
			OnPropertyChanged("CanClose");
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
