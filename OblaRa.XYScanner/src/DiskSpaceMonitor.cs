/*
 * Watches the free space on one drive and exposes it for data binding as sizes, ratios, formatted
 * text and warning or critical flags. The constructor picks the drive, sets default byte and
 * percentage thresholds, starts a timer shared by all instances and subscribes to it. Each tick,
 * like each threshold or drive change, calls Refresh. Refresh only raises PropertyChanged, so
 * bound readers re-query the computed properties, which read DriveInfo on every access. Sizes are
 * converted with powers of 1024 taken from SizeUnit values, and the display unit is either set by
 * the caller or, in auto mode, picked from the current free space.
 */
using OblaRa.XYScanner.Annotations;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Timers;

class DiskSpaceMonitor : INotifyPropertyChanged {
	/// <summary>
	/// Each member's numeric value is the power of 1024 used by ConvertToUnit and ConvertFromUnit,
	/// so renumbering a member changes every conversion that uses it.
	/// </summary>
	public enum SizeUnit {
		Bytes = 0,
		KiloBytes = 1,
		MegaBytes = 2,
		GigaBytes = 3,
		TeraBytes = 4
	}

	/// <summary>
	/// Static, so every instance shares this one timer: each constructor adds its own Elapsed
	/// handler, and UpdatePollingPeriod sets the interval for all of them. Elapsed runs on a
	/// thread-pool thread, so Refresh and PropertyChanged can fire off the UI thread.
	/// </summary>
	private static readonly Timer _Timer = new Timer(10000);				//10 sec
	private DriveInfo _DriveInfo;
	private char _VolumeLabel;

	private SizeUnit _CommonCapacityUnit;
	private SizeUnit _CommonUsedCapacityUnit;

	private double _PollingPeriod = 10000;
	/// <summary>
	/// Backs UseAutoUnit; while true, Unit returns _CommonUsedCapacityUnit instead of
	/// _CommonCapacityUnit.
	/// </summary>
	private bool _IsPercentageBased = true;

	private long _WarningLevel;
	private long _CriticalLevel;
	private double _WarningLevelPerc;
	private double _CriticalLevelPerc;
	private double _DefaultWarningLevelPerc = 0.15;
	private double _DefaultCriticalLevelPerc = 0.05;

	/// <summary>
	/// The drive must be set first, because SetWarningLevel and SetCriticalLevel each end with
	/// Refresh, which reads _DriveInfo in auto-unit mode.
	/// </summary>
	public DiskSpaceMonitor(string strDriveLetter = "") {

		InitializeDrive(strDriveLetter);
		// 30 GigaBytes becomes 30 * 1024^3 = 32212254720 bytes; the warning trips below that many
		// free bytes or below 15% free.
		SetWarningLevel(30, SizeUnit.GigaBytes, 0.15);
		SetCriticalLevel(15, SizeUnit.GigaBytes, 0.05);

		UpdatePollingPeriod(RefreshInterval);

		_Timer.Elapsed += CheckForSpaceAvailability;
		Refresh();
	}

	private void CheckForSpaceAvailability(object s, ElapsedEventArgs e) {
		Refresh();
	}
	
	public void InitializeDrive(string strDriveLetter = "") {
		if (string.IsNullOrEmpty(strDriveLetter)) {
			// With no letter given, the first character of the entry assembly's path root is used,
			// so the monitored drive is the one the program runs from.
			strDriveLetter = Path.GetPathRoot(Assembly.GetEntryAssembly().Location)[0].ToString();
		}

		// Only the first character becomes the label, while DriveInfo receives the whole string.
		_VolumeLabel = strDriveLetter[0];
		_DriveInfo = new DriveInfo(strDriveLetter);
	}

	public void SetWarningLevel(double dblTargetValue, SizeUnit sizeUnit, double dblPercentageValue = double.NaN) {
		long lngTargetBytes = ConvertFromUnit(dblTargetValue, sizeUnit);

		WarningThresholdBytes = lngTargetBytes;
		// Percentages are fractions of the disk. NaN or any value outside 0..1 falls back to the
		// default, so passing 15 instead of 0.15 yields 0.15.
		WarningThresholdPercentValue = double.IsNaN(dblPercentageValue) || dblPercentageValue < 0.0 || dblPercentageValue > 1.0 ? _DefaultWarningLevelPerc : dblPercentageValue;

		Refresh();
	}

	public void SetCriticalLevel(double dblTargetValue, SizeUnit sizeUnit, double dblPercentageValue = double.NaN) {
		long lngTargetBytes = ConvertFromUnit(dblTargetValue, sizeUnit);

		CriticalThresholdBytes = lngTargetBytes;
		CriticalThresholdPercentValue = double.IsNaN(dblPercentageValue) || dblPercentageValue < 0.0 || dblPercentageValue > 1.0 ? _DefaultCriticalLevelPerc : dblPercentageValue;

		Refresh();
	}
	
	/// <summary>
	/// Computes nothing except the auto unit. It raises PropertyChanged for fourteen names from the
	/// string table so listeners re-read the getters.
	/// </summary>
	public void Refresh() {
		if (_IsPercentageBased) {
			_CommonUsedCapacityUnit = ToClosestProperCommonUnit(_DriveInfo.AvailableFreeSpace);
		}

		OnPropertyChanged(StringTableLoader.GetString(56382));
		OnPropertyChanged(StringTableLoader.GetString(57283));
		OnPropertyChanged(StringTableLoader.GetString(57301));
		OnPropertyChanged(StringTableLoader.GetString(57315));
		OnPropertyChanged(StringTableLoader.GetString(57342));
		OnPropertyChanged(StringTableLoader.GetString(57333));
		OnPropertyChanged(StringTableLoader.GetString(57217));
		OnPropertyChanged(StringTableLoader.GetString(57260));
		OnPropertyChanged(StringTableLoader.GetString(57164));
		OnPropertyChanged(StringTableLoader.GetString(57168));
		OnPropertyChanged(StringTableLoader.GetString(57188));
		OnPropertyChanged(StringTableLoader.GetString(57101));
		OnPropertyChanged(StringTableLoader.GetString(57118));
		OnPropertyChanged(StringTableLoader.GetString(57127));
	}
	
	public double ConvertToUnit(double dblByteSize, SizeUnit sizeUnit) {
		// For example, 5368709120 bytes in GigaBytes gives 5368709120 / 1024^3 = 5.0.
		return dblByteSize / Math.Pow(1024, (int)sizeUnit);
	}

	public long ConvertFromUnit(double dblByteSize, SizeUnit sizeUnit) {
		// The cast to long truncates the fraction toward zero.
		return (long)(dblByteSize * Math.Pow(1024, (int)sizeUnit));
	}

	//formatted string
	public string FormatSize(double dblByteSize, SizeUnit sizeUnit) {
		// Picks one of four format strings by magnitude (over 1000, over 100, over 10, otherwise),
		// then appends a separator and the unit name.
		var opSize = ConvertToUnit(dblByteSize, sizeUnit);

		if (opSize > 1000) {
			return string.Format(StringTableLoader.GetString(57039), opSize) + StringTableLoader.GetString(57025) + GetUnitName(sizeUnit);
		}
		if (opSize > 100) {
			return string.Format(StringTableLoader.GetString(57031), opSize) + StringTableLoader.GetString(57025) + GetUnitName(sizeUnit);
		}
		if (opSize > 10) {
			return string.Format(StringTableLoader.GetString(57048), opSize) + StringTableLoader.GetString(57025) + GetUnitName(sizeUnit);
		}

		return string.Format(StringTableLoader.GetString(57040), opSize) + StringTableLoader.GetString(57025) + GetUnitName(sizeUnit);
	}

	/// <summary>
	/// Returns the largest unit in which the value is at least 1. For example, 524288000 bytes is
	/// about 0.49 GB but 500 MB, so MegaBytes is returned; zero or negative input gives Bytes.
	/// </summary>
	private SizeUnit ToClosestProperCommonUnit(double dblByteSize) {
		if (ConvertToUnit(dblByteSize, SizeUnit.TeraBytes) >= 1) {
			return SizeUnit.TeraBytes;
		}
		if (ConvertToUnit(dblByteSize, SizeUnit.GigaBytes) >= 1) {
			return SizeUnit.GigaBytes;
		}
		if (ConvertToUnit(dblByteSize, SizeUnit.MegaBytes) >= 1) {
			return SizeUnit.MegaBytes;
		}
		if (ConvertToUnit(dblByteSize, SizeUnit.KiloBytes) >= 1) {
			return SizeUnit.KiloBytes;
		}
		return SizeUnit.Bytes;
	}

	private void UpdatePollingPeriod(double dblPollingPeriod) {
		// Interval is in milliseconds, and AutoReset makes the timer fire repeatedly rather than
		// once.
		_Timer.Interval = dblPollingPeriod;
		_Timer.AutoReset = true;
		_Timer.Start();
	}

	public double RefreshInterval {
		get { return _PollingPeriod; }
		set {
			if (value.Equals(_PollingPeriod)) return;
			_PollingPeriod = value;
			OnPropertyChanged(StringTableLoader.GetString(56509));
			UpdatePollingPeriod(_PollingPeriod);
		}
	}

	public SizeUnit Unit {
		// In auto mode the unit comes from the free space, so a unit set here only takes effect
		// once UseAutoUnit is false.
		get { return _IsPercentageBased ? _CommonUsedCapacityUnit : _CommonCapacityUnit; }
		set {
			if (value == _CommonCapacityUnit) return;
			_CommonCapacityUnit = value;
			OnPropertyChanged(StringTableLoader.GetString(56472));
			Refresh();
		}
	}

	public string UnitName {
		get { return GetUnitName(Unit); }
	}

	public string GetUnitName(SizeUnit sizeUnit) {
		switch (sizeUnit) {
			case SizeUnit.Bytes:
				return StringTableLoader.GetString(56471);
			case SizeUnit.KiloBytes:
				return StringTableLoader.GetString(56469);
			case SizeUnit.MegaBytes:
				return StringTableLoader.GetString(56490);
			case SizeUnit.GigaBytes:
				return StringTableLoader.GetString(56495);
			case SizeUnit.TeraBytes:
				return StringTableLoader.GetString(56492);
			default:
				// Reached only for an integer cast to SizeUnit outside 0..4.
				throw new ArgumentOutOfRangeException();
		}
	}

	public char VolumeLabel {
		get { return _VolumeLabel; }
		set {
			if (value == _VolumeLabel) return;
			_VolumeLabel = value;
			OnPropertyChanged(StringTableLoader.GetString(56481));
			// Changing the label rebuilds DriveInfo for the new letter and refreshes all bound
			// values.
			_DriveInfo = new DriveInfo(_VolumeLabel.ToString());
			Refresh();
		}
	}

	public long WarningThresholdBytes {
		get { return _WarningLevel; }
		// Private, so thresholds change only through SetWarningLevel and SetCriticalLevel, which
		// also apply the percentage rule.
		private set {
			if (value == _WarningLevel) {
				return;
			}
			_WarningLevel = value;

			OnPropertyChanged(StringTableLoader.GetString(56398));
		}
	}

	public long CriticalThresholdBytes {
		get { return _CriticalLevel; }
		private set {
			if (value == _CriticalLevel) {
				return;
			}
			_CriticalLevel = value;

			OnPropertyChanged(StringTableLoader.GetString(56409));
		}
	}

	public double WarningThresholdPercentValue {
		get { return _WarningLevelPerc; }
		set {
			if (value.Equals(_WarningLevelPerc)) return;
			_WarningLevelPerc = value;
			OnPropertyChanged(StringTableLoader.GetString(56427));
		}
	}

	public double CriticalThresholdPercentValue {
		get { return _CriticalLevelPerc; }
		set {
			if (value.Equals(_CriticalLevelPerc)) return;
			_CriticalLevelPerc = value;
			OnPropertyChanged(StringTableLoader.GetString(56444));
		}
	}

	public double AvailableFreeSpaceInUnit { get => ConvertToUnit(_DriveInfo.AvailableFreeSpace, Unit); }
	public string AvailableFreeSpaceTxt { get => FormatSize(_DriveInfo.AvailableFreeSpace, Unit); }

	public double UsedSpaceInUnit { get => ConvertToUnit(_DriveInfo.TotalSize - _DriveInfo.AvailableFreeSpace, Unit); }
	public string UsedSpaceTxt { get => FormatSize(_DriveInfo.TotalSize - _DriveInfo.AvailableFreeSpace, Unit); }

	public double DiskSizeInUnit { get => ConvertToUnit(_DriveInfo.TotalSize, Unit); }
	public string DiskSizeTxt { get => FormatSize(_DriveInfo.TotalSize, Unit); }

	/// <summary>
	/// Free space divided by total size; for example, 20 GB free of 500 GB gives 0.04.
	/// </summary>
	public double AvailableFreeSpaceRatio { get => _DriveInfo == null ? double.NaN : _DriveInfo.AvailableFreeSpace / (double)_DriveInfo.TotalSize; }
	public string AvailableFreeSpacePercentageTxt { get => (AvailableFreeSpaceRatio * 100).ToString(StringTableLoader.GetString(56324)) + StringTableLoader.GetString(56344); }
	public string AvailableSpaceOfTxt { get => AvailableFreeSpaceTxt + StringTableLoader.GetString(56350) + DiskSizeTxt; }

	public double UsedSpacePercentage { get => (_DriveInfo.TotalSize - _DriveInfo.AvailableFreeSpace) / (double)_DriveInfo?.TotalSize; }
	public string UsedSpacePercentageTxt { get => (UsedSpacePercentage * 100).ToString(StringTableLoader.GetString(56338)) + StringTableLoader.GetString(56342); }
	public string UsedSpaceOfTxt { get => UsedSpaceTxt + StringTableLoader.GetString(56340) + DiskSizeTxt; }

	/// <summary>
	/// Either rule alone trips the flag. With 20 GB free of 500 GB and the constructor defaults, 20
	/// GB is under 30 GB, so warning is true. Critical is also true: 20 GB is not under 15 GB, but
	/// the ratio 0.04 is under 0.05.
	/// </summary>
	public bool IsWarningLevelExceeded { get => _DriveInfo.AvailableFreeSpace < WarningThresholdBytes || AvailableFreeSpaceRatio < WarningThresholdPercentValue; }
	public bool IsCriticalLevelExceeded { get => _DriveInfo.AvailableFreeSpace < CriticalThresholdBytes || AvailableFreeSpaceRatio < CriticalThresholdPercentValue; }

	public bool UseAutoUnit {
		get { 
			return _IsPercentageBased; 
		}
		set {
			if(value == _IsPercentageBased) {
				return;
			}
			_IsPercentageBased = value;
			OnPropertyChanged(StringTableLoader.GetString(56360));
			if (_IsPercentageBased) {
				// Recomputes the auto unit from the current free space; size properties are
				// re-notified on the next Refresh or timer tick.
				_CommonUsedCapacityUnit = ToClosestProperCommonUnit(_DriveInfo.AvailableFreeSpace);
			}
		}
	}

	#region INotifyPropertyChanged implementation

	public event PropertyChangedEventHandler PropertyChanged;

	[NotifyPropertyChangedInvocator]
	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
		// The null-conditional call does nothing when no handler is subscribed.
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	#endregion
}
