/*
 * Edits one region of interest in a dialog, reading and writing the positions, minimum point count
 * and statistics type directly on the Roi passed to Bind. The tooltips for the start and end
 * fields change depending on whether the region is a reference target. Closing the dialog raises
 * Completed, and the edits are already in the Roi at that point.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.View;
using OblaRa.XYScanner.ViewModel;
using CompletedHandler = JalteVia.ViewModel.CompletedHandler;

internal class RoiViewModel : ViewModelBase, INotifyPropertyChanged
{
	/// <summary>
	/// Holds the subscribers of Completed; CloseRoiEdit invokes it.
	/// </summary>
	private CompletedHandler handlerClosed;

	private RoiView View;

	/// <summary>
	/// Shared with the caller and edited in place, so changes show up in the caller's Roi at once.
	/// </summary>
	public Roi roi;

	private ICommand closeCommand;

	private readonly ObservableCollection<string> statisticsTypes;

	/// <summary>
	/// Lock-free subscribe and unsubscribe: the CompareExchange loop retries until no concurrent
	/// change slipped in between reading and swapping the delegate.
	/// </summary>
	public event CompletedHandler Completed
	{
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

	public RoiView RoiView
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

	public ObservableCollection<string> StatisticsTypes => statisticsTypes;

	public RoiViewModel(bool isReferenceTarget)
	{
		IsReferenceTarget = isReferenceTarget;
		// Offers the names of two enum values, Render and Resonance, which SelectedStatisticsType
		// parses back.
		statisticsTypes = new ObservableCollection<string>
		{
			StatisticsType.Render.ToString(),
			StatisticsType.Resonance.ToString()
		};
	}

	/// <summary>
	/// Must be called before the view reads any Roi-backed property, since each one reads or writes
	/// the roi field directly.
	/// </summary>
	public void Bind(RoiView view, Roi roi)
	{
		RoiView = view;
		this.roi = roi;
	}

	private void CloseRoiEdit()
	{
		handlerClosed?.Invoke();
	}

	public ICommand CloseCommand => closeCommand ?? (closeCommand = new RelayCommand(delegate
	{
		CloseRoiEdit();
	}, (object p) => true));

	public bool IsReferenceTarget { get; set; }

	public string StartPositionToolTip
	{
		get
		{
			if (!IsReferenceTarget)
			{
				return StringTableLoader.GetString(28082);
			}
			return StringTableLoader.GetString(27846);
		}
	}

	public string EndPositionToolTip
	{
		get
		{
			if (!IsReferenceTarget)
			{
				return StringTableLoader.GetString(27799);
			}
			return StringTableLoader.GetString(27749);
		}
	}

	public double StartPosition
	{
		get
		{
			return roi.StartPosition;
		}
		set
		{
			roi.StartPosition = value;
			OnPropertyChanged("StartPosition");
		}
	}

	public double EndPosition
	{
		get
		{
			return roi.EndPosition;
		}
		set
		{
			roi.EndPosition = value;
			OnPropertyChanged("EndPosition");
		}
	}

	public double StartPosition2
	{
		get
		{
			return roi.StartPosition2;
		}
		set
		{
			roi.StartPosition2 = value;
			OnPropertyChanged("StartPosition2");
		}
	}

	public double EndPosition2
	{
		get
		{
			return roi.EndPosition2;
		}
		set
		{
			roi.EndPosition2 = value;
			OnPropertyChanged("EndPosition2");
		}
	}

	public int MinPoints
	{
		get
		{
			return roi.MinPoints;
		}
		set
		{
			roi.MinPoints = value;
			OnPropertyChanged("MinPoints");
		}
	}

	public string SelectedStatisticsType
	{
		get
		{
			return roi.StatisticsType.ToString();
		}
		set
		{
			// The parse result is not checked, so a name that does not parse stores the default
			// StatisticsType value.
			Enum.TryParse<StatisticsType>(value, out var result);
			roi.StatisticsType = result;
			OnPropertyChanged("SelectedStatisticsType");
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
