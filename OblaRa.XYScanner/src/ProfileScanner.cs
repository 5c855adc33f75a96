/*
 * Runs a laser line profile calibration. It steps the scanner's Z axis through a fixed series of
 * positions, averages the camera profiles taken at each one, and fits a cubic polynomial per
 * camera column that maps measured height in pixels to the step's reference value. Camera profiles
 * arrive through OnProfile, which ConfigureCamera registers; AccumulateProfile adds them to
 * per-column sums until every column has enough hits, while RunCalibration polls the ready flag.
 * ComputeAverages, ComputeStdDev, the smoothing step and the tilt step then turn each step into
 * results keyed by step position. After the sweep, AdjustPositionOffset trims the set of steps,
 * CorrectTiltAndMeasureRange levels the profiles, SaveDistortionCoefficients writes the
 * coefficient table, and the Save methods write CSV reports from the same dictionaries.
 * ResetBuffers must run before any profile arrives, and SaveDistortionCoefficients must run before
 * SaveProfilesDistortion.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

using OblaRa.FsApiNet.Model;
using OblaRa.XYScanner.Model;

using MathNet.Numerics;
using MathNet.Numerics.LinearRegression;
using NLog;
using PilotSDK.Model;

internal class ProfileScanner
{
    private readonly Logger _logger = LogManager.GetCurrentClassLogger();

    private readonly DeviceBase _device;
    private readonly FsApi _fsApi;
    private readonly string _cameraId;
    /// <summary>
    /// Path read by TryReadCenterColumn, built once when the object is created from the recipe
    /// folder setting.
    /// </summary>
    private readonly string _calibrationFile = AppServices.Settings.RecipeFolder + StringTableLoader.GetString(51805);

    /// <summary>
    /// Z step positions for the current run, in sweep order; the count is also the denominator of
    /// GetProgressPercent.
    /// </summary>
    private readonly List<int> _columnsToMeasure = new List<int>();
    /// <summary>
    /// Averaged and smoothed height per buffer column, keyed by step position, and later
    /// tilt-corrected in place; the first step of a sweep is never stored here.
    /// </summary>
    private readonly Dictionary<int, double[]> _profiles = new Dictionary<int, double[]>();
    private readonly Dictionary<int, double[]> _intensities = new Dictionary<int, double[]>();
    /// <summary>
    /// Cubic coefficients per absolute camera column, filled by SaveDistortionCoefficients in the
    /// unscaled units that Fit.Polynomial returns, lowest order first.
    /// </summary>
    private readonly Dictionary<int, double[]> _distortionMatrix = new Dictionary<int, double[]>();

    /// <summary>
    /// Per step position, the second micrometer output from converting the smoothed center-column
    /// height; these values become the polynomial fit targets. It is not readonly because
    /// AdjustPositionOffset replaces it with a shifted copy.
    /// </summary>
    private Dictionary<int, double> _trackYValues = new Dictionary<int, double>();
    private readonly Dictionary<int, double> _tiltAngles = new Dictionary<int, double>();
    private readonly Dictionary<int, double> _tiltSlopes = new Dictionary<int, double>();

    /// <summary>
    /// Every accepted raw profile of the current step as a pair of heights and intensities;
    /// StartAcquisition clears it and ComputeStdDev converts its heights in place.
    /// </summary>
    private readonly List<Tuple<double[], double[]>> _allRawProfiles = new List<Tuple<double[], double[]>>();

    /// <summary>
    /// Per-column standard deviations per step, including the first step and steps that
    /// AdjustPositionOffset later drops.
    /// </summary>
    private readonly Dictionary<int, double[]> _deviationProfiles = new Dictionary<int, double[]>();

    /// <summary>
    /// Last header pulse width seen during each step, including the first step.
    /// </summary>
    public readonly Dictionary<int, double> PulseWidths = new Dictionary<int, double>();

    public double MaxDeviation;
    public double MaxColumnRange;

    /// <summary>
    /// Running per-column sums and hit counts for the step in progress; ComputeAverages turns them
    /// into means and then zeroes them.
    /// </summary>
    private double[] _profileSum;
    private double[] _intensitySum;
    private int[] _profileHits;

    /// <summary>
    /// _isGrabbing gates OnProfile; _isImageReady is set from AccumulateProfile and polled by
    /// RunCalibration.
    /// </summary>
    private bool _isGrabbing = false;
    private bool _isImageReady = false;

    /// <summary>
    /// Profiles still to discard after StartAcquisition before accumulation starts.
    /// </summary>
    private int _profilesToSkip;

    /// <summary>
    /// Index of the step in progress, also read by GetProgressPercent.
    /// </summary>
    private int _countFirstImages;

    /// <summary>
    /// Output folder and timestamp prefix that every CSV file name starts with.
    /// </summary>
    private string _dataFolderPath;
    private string _dataTime;

    /// <summary>
    /// Written by OnProfile from each accepted header; RunCalibration records the last value after
    /// each step.
    /// </summary>
    private float _pulseWidth;

    private float _laserPowerPercentage = 90;

    internal ProfileScanner(FsApi fsApi, string cameraId)
    {
        _fsApi = fsApi;
        _cameraId = cameraId;
        _device = ScannerLink.GetInstance();
    }

    public double MeanDeviation { get; set; }

    /// <summary>
    /// Returns false on a camera setup failure, an unsupported sensor type, too few stored steps or
    /// too short a covered range. On success MeanDeviation holds the mean of all saved standard
    /// deviations.
    /// </summary>
    internal bool RunCalibration(bool standard, string recipeName)
    {
        MeanDeviation = 0.0;

        CreateDataFolder();

        int firstColumn, lastColumn;
        Scanner.FindMinMaxColumns(recipeName, out firstColumn, out lastColumn);

        ResetBuffers(lastColumn - firstColumn + 1);
        _isGrabbing = false;
        _isImageReady = false;

        // This is an index into the per-column buffers, not an absolute camera column.
        int centerColumn = (lastColumn - firstColumn) / 2;

        int storedCenterColumn;
        // A stored absolute center column above 1 overrides the default, after conversion to a
        // buffer index by subtracting firstColumn.
        if (TryReadCenterColumn(out storedCenterColumn))
        {
            centerColumn = storedCenterColumn - firstColumn;
        }

        int imageHeight;
        if (!ConfigureCamera(recipeName, out imageHeight))
        {
            return false;
        }

        _columnsToMeasure.Clear();

        double scanRange;
        float sensorSetting = 12f;
        int stepCount = 30;
        bool adjustForPower = false;

        // The sensor type picks the total travel; any other type aborts before anything moves.
        if (Scanner.SensorType == 1600 || Scanner.SensorType == 1620)
        {
            scanRange = 5500.0;
        }
        else if (Scanner.SensorType == 401)
        {
            scanRange = 1100.0;
            sensorSetting = 50f;
        }
        else if (Scanner.SensorType == 1200)
        {
            scanRange = 2800.0;
        }
        else if (Scanner.SensorType == 1201 || Scanner.SensorType == 1220)
        {
            scanRange = 3000.0;
        }
        else
        {
            return false;
        }

        // Worked: 5500 / 29 = 189.66, truncated to 189. For type 401, 1100 / 29 gives 37.
        int stepSize = (int)(scanRange / (stepCount - 1));

        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(51836), sensorSetting);

        int stepsBefore = 4;
        int stepsAfter = 4;

        if (Scanner.SensorType == 401)
        {
            stepsAfter = 9;
        }

        // Positions run from four steps below the centered range to four steps (nine for type 401)
        // past the last regular step. Worked for 5500: 38 positions, from -2750 - 4*189 = -3506 up
        // to -2750 + 33*189 = 3487.
        for (int i = -stepsBefore; i < stepCount + stepsAfter; i++)
        {
            _columnsToMeasure.Add((int)(-scanRange / 2.0) + i * stepSize);
        }

        double xPositionToMeasure = _columnsToMeasure[0];

        _device.SetStartRecord();

        Thread.Sleep(200);
        // The first move goes to the first position. Later moves pass stepSize, and
        // xPositionToMeasure keeps the running sum so the final return move can undo the sweep.
        _device.MoveZAndWait((int)xPositionToMeasure, 10000);
        Thread.Sleep(200);
        _device.SetRotationMode(true);

        double previousTrack = 0;

        _countFirstImages = 0;

        while (_countFirstImages < _columnsToMeasure.Count)
        {
            int xPosition = _columnsToMeasure[_countFirstImages];
            _isGrabbing = false;

            if (_countFirstImages > 0)
            {
                xPositionToMeasure += stepSize;

                _device.MoveZAndWait(stepSize, 5000);
                Thread.Sleep(200);
                _device.SetRotationMode(true);
            }

            StartAcquisition();

            // Waits up to 3000 sleeps of one millisecond, at least about 3 s, for
            // AccumulateProfile to report 300 hits in every column. On timeout the partial sums
            // are still used.
            for (int i = 0; i < 3000; i++)
            {
                Thread.Sleep(1);

                if (_isImageReady)
                {
                    break;
                }
            }

            // Clearing _isGrabbing before StopGrabbing makes OnProfile ignore any profile still
            // delivered.
            _isGrabbing = false;
            _isImageReady = false;
            _fsApi.StopGrabbing(_cameraId);
            Thread.Sleep(10);

            double[] profile, count;

            // ComputeAverages fails only when some column had no valid sample at all; such a step
            // is logged and skipped.
            if (ComputeAverages(out profile, out count))
            {
                // Pulse width and deviations are recorded before the first-step check, so they
                // also exist for the first position. Both use Add, so a repeated position throws.
                PulseWidths.Add(xPosition, _pulseWidth);

                double[] deviations = ComputeStdDev(xPosition);

                double slope;
                // The tilt is taken from the average before smoothing.
                double tiltAngle = CalculateTiltAngle(profile, out slope);

                SmoothProfile(profile);

                // The smoothed height at the center column is the step's reference value.
                float headerPosition = (float)profile[centerColumn];

                // For type 401, AccumulateProfile stored 1087 minus the sensor row. This undoes
                // that flip, clamped at 0, so the conversion receives the sensor row.
                if (Scanner.SensorType == 401)
                {
                    headerPosition = 1087f - headerPosition;

                    if (headerPosition < 0f)
                    {
                        headerPosition = 0f;
                    }
                }

                float xpos, yMeas;
                // The second output is the one kept as the track value. CalculateTiltAngle and
                // ComputeStdDev also read height from the second output.
                _fsApi.ConvertPixelsToMicrometers(_cameraId, centerColumn, headerPosition, out yMeas, out xpos);

                if (_trackYValues.Count > 0)
                {
                    double currentTrackDelta = Math.Abs(xpos - previousTrack);
                    _logger.Info(string.Format(StringTableLoader.GetString(51718), xPosition, xpos, stepSize, currentTrackDelta, deviations.Max(), _pulseWidth));
                }
                else
                {
                    _logger.Info(string.Format(StringTableLoader.GetString(52731), xPosition, xpos, deviations.Max(), _pulseWidth));
                }

                previousTrack = xpos;

                // The first position is measured but never stored.
                if (_countFirstImages > 0)
                {
                    StoreStepResult(xPosition, xpos, profile, count, tiltAngle, slope);
                }
                else
                {
                    _logger.Info(StringTableLoader.GetString(52670));
                }
            }
            else
            {
                _logger.Info(string.Format(StringTableLoader.GetString(52544), xPosition));
            }

            _countFirstImages++;
        }

        // This runs before the count check, so any steps it removes count against the minimum.
        int positionOffset = AdjustPositionOffset(scanRange, stepSize, adjustForPower);

        // Worked: with stepCount 30, fewer than 20 remaining steps fails.
        if (_profiles.Count < stepCount - 10)
        {
            _logger.Error(StringTableLoader.GetString(52590));
            return false;
        }

        // The call also levels every stored profile to the mean slope. Worked: for scanRange 5500
        // the stored positions must span at least 5500 - 4*189 = 4744.
        if (CorrectTiltAndMeasureRange(firstColumn, _columnsToMeasure, centerColumn) < scanRange - stepSize * 4)
        {
            _logger.Error(StringTableLoader.GetString(52504));
            return false;
        }

        // Ratio of commanded span to measured track span, used only for logging. With all track
        // values equal, the double division gives infinity or NaN instead of throwing.
        if (_trackYValues.Count > 0)
        {
            int minColumn = 0;
            int maxColumn = 0;
            double minTrack = 0.0;
            double maxTrack = 0.0;
            bool first = true;

            foreach (KeyValuePair<int, double> item in _trackYValues)
            {
                if (first)
                {
                    minColumn = item.Key;
                    maxColumn = item.Key;
                    minTrack = item.Value;
                    maxTrack = item.Value;
                }
                else
                {
                    minColumn = Math.Min(item.Key, minColumn);
                    minTrack = Math.Min(item.Value, minTrack);
                    maxColumn = Math.Max(item.Key, maxColumn);
                    maxTrack = Math.Max(item.Value, maxTrack);
                }

                first = false;
            }

            double scale = (maxColumn - minColumn) / (maxTrack - minTrack);
            _logger.Info(string.Format(StringTableLoader.GetString(52531), scale));
        }

        _fsApi.StopGrabbing(_cameraId);
        // Moves back by the accumulated position, with the window offset folded in.
        _device.MoveZAxis((int)-xPositionToMeasure - positionOffset, 80000);

        // Must run before SaveProfilesDistortion, which evaluates the coefficients stored here.
        SaveDistortionCoefficients(recipeName, firstColumn, lastColumn, _columnsToMeasure);

        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(52462), 1);
        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(52474), 1);
        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(52470), 0);

        // Passing false writes heights; passing true writes intensities.
        SaveRawProfiles(firstColumn, _columnsToMeasure, false);
        SaveRawProfiles(firstColumn, _columnsToMeasure, true);
        SaveProfilesDistortion(firstColumn, _columnsToMeasure);
        MeanDeviation = SaveDeviationProfiles(firstColumn, _columnsToMeasure);

        _device.SetStartRecord();
        Thread.Sleep(200);
        _device.SetRotationMode(true);

        return true;
    }

    /// <summary>
    /// Uses Add, so a position already stored throws. All five dictionaries get the same key.
    /// </summary>
    internal void StoreStepResult(int xPosition, float trackPosition, double[] profile, double[] count, double tiltAngle, double slope)
    {
        _trackYValues.Add(xPosition, trackPosition);
        _profiles.Add(xPosition, profile);
        _intensities.Add(xPosition, count);
        _tiltAngles.Add(xPosition, tiltAngle);
        _tiltSlopes.Add(xPosition, slope);
    }

    /// <summary>
    /// Each column mean is sum / hits; for example, a sum of 3000 over 300 hits gives 10. Columns
    /// with zero hits come out as 0 and make the result false. The accumulators are always zeroed,
    /// so the next step starts clean.
    /// </summary>
    internal bool ComputeAverages(out double[] profile, out double[] count)
    {
        profile = new double[_profileSum.Length];
        count = new double[_intensitySum.Length];

        bool result = true;

        for (int i = 0; i < _profileSum.Length; i++)
        {
            if (_profileHits[i] == 0)
            {
                result = false;
            }
            else
            {
                _profileSum[i] /= _profileHits[i];
                _intensitySum[i] /= _profileHits[i];
            }

            profile[i] = _profileSum[i];
            count[i] = _intensitySum[i];

            _profileHits[i] = 0;
            _profileSum[i] = 0.0;
            _intensitySum[i] = 0.0;
        }

        return result;
    }

    /// <summary>
    /// Allocates new accumulators sized to the column span and clears all per-step results. It must
    /// run before OnProfile can fire, because AccumulateProfile indexes these arrays.
    /// </summary>
    internal void ResetBuffers(int length)
    {
        _profileSum = new double[length];
        _intensitySum = new double[length];
        _profileHits = new int[length];

        Array.Clear(_profileSum, 0, _profileSum.Length);
        Array.Clear(_intensitySum, 0, _intensitySum.Length);
        Array.Clear(_profileHits, 0, _profileHits.Length);

        _profiles.Clear();
        _intensities.Clear();
        _trackYValues.Clear();
        _tiltAngles.Clear();
        _tiltSlopes.Clear();
        _deviationProfiles.Clear();
        PulseWidths.Clear();
    }

    /// <summary>
    /// Chooses a shift for the usable track window in multiples of stepSize, then drops steps
    /// outside the window and re-centers the rest. The window is scanRange/2 minus 5 at each end,
    /// e.g. ±2745 for 5500.
    /// </summary>
    public int AdjustPositionOffset(double scanRange, int stepSize, bool adjustForPower)
    {
        int offset = 0;
        double upperLimit = scanRange / 2.0 - 5.0;
        double lowerLimit = -scanRange / 2.0 + 5.0;
        bool powerAdjusted = false;

        for (int iteration = 0; iteration < 5; iteration++)
        {
            double upperDeviation = -1.0;
            double lowerDeviation = -1.0;
            double upperPulseWidth = -1.0;
            double lowerPulseWidth = -1.0;

            // The upper end uses the last matching step seen before the loop stops, and the loop
            // stops at the first step below the lower limit.
            foreach (KeyValuePair<int, double> item in _trackYValues)
            {
                if (_deviationProfiles.ContainsKey(item.Key) && PulseWidths.ContainsKey(item.Key))
                {
                    if (item.Value > upperLimit + offset)
                    {
                        upperDeviation = _deviationProfiles[item.Key].Max();
                        upperPulseWidth = PulseWidths[item.Key];
                    }
                    else if (item.Value < lowerLimit + offset)
                    {
                        lowerDeviation = _deviationProfiles[item.Key].Max();
                        lowerPulseWidth = PulseWidths[item.Key];
                        break;
                    }
                }
            }

            // If either end has no step, the window stays where it is.
            if (upperDeviation < 0.0 || lowerDeviation < 0.0 || upperPulseWidth < 0.0 || lowerPulseWidth < 0.0)
            {
                break;
            }

            // A pulse width more than 2.5 times the other end's moves the window one step toward
            // the end with the smaller pulse width, and the search repeats with the new limits.
            if (adjustForPower)
            {
                if (lowerPulseWidth * 2.5 < upperPulseWidth)
                {
                    offset -= stepSize;
                    _logger.Info(string.Format(StringTableLoader.GetString(52354), offset, upperPulseWidth, lowerPulseWidth));
                    powerAdjusted = true;
                    continue;
                }

                if (upperPulseWidth * 2.5 < lowerPulseWidth)
                {
                    offset += stepSize;
                    _logger.Info(string.Format(StringTableLoader.GetString(52354), offset, upperPulseWidth, lowerPulseWidth));
                    powerAdjusted = true;
                    continue;
                }
            }

            // Stops once power has moved the window, or once both ends have a deviation under 2.5.
            if (powerAdjusted || lowerDeviation < 2.5 && upperDeviation < 2.5)
            {
                break;
            }

            // Moves the window away from the noisier end when one deviation exceeds 1.5 times the
            // other. Worked: upper 4.0 and lower 2.0 gives 3.0 < 4.0, so offset drops by one step
            // and the search repeats, five passes at most.
            if (lowerDeviation * 1.5 < upperDeviation)
            {
                offset -= stepSize;
            }
            else if (upperDeviation * 1.5 < lowerDeviation)
            {
                offset += stepSize;
            }
            else
            {
                break;
            }

            _logger.Info(string.Format(StringTableLoader.GetString(52294), offset, upperDeviation, lowerDeviation));
        }

        bool removed;

        // The scan restarts after each removal because a Dictionary cannot be changed while it is
        // enumerated. Deviation profiles and pulse widths are kept.
        do
        {
            removed = false;

            foreach (KeyValuePair<int, double> item in _trackYValues)
            {
                if (item.Value > upperLimit + offset || item.Value < lowerLimit + offset)
                {
                    _trackYValues.Remove(item.Key);
                    _profiles.Remove(item.Key);
                    _intensities.Remove(item.Key);
                    _tiltAngles.Remove(item.Key);
                    _tiltSlopes.Remove(item.Key);
                    removed = true;
                    break;
                }
            }
        }
        while (removed);

        // Subtracting the offset centers the kept values again; for example, offset -189 turns
        // 2600 into 2789.
        Dictionary<int, double> adjusted = new Dictionary<int, double>();

        foreach (KeyValuePair<int, double> item in _trackYValues)
        {
            adjusted[item.Key] = item.Value - offset;
        }

        _trackYValues = adjusted;

        return offset;
    }

    /// <summary>
    /// _isGrabbing is set only after StartGrabbing, so nothing delivered earlier is counted. The
    /// first 300 profiles after that are skipped as well.
    /// </summary>
    public void StartAcquisition()
    {
        _profilesToSkip = 300;
        _isImageReady = false;
        _allRawProfiles.Clear();

        _fsApi?.StartGrabbing(_cameraId);

        _isGrabbing = true;
    }

    /// <summary>
    /// Population standard deviation per column over the step's raw samples, in micrometers.
    /// Example: heights 10 and 12 give mean 11 and sqrt((1+1)/2) = 1. A column with no sample stays
    /// 0.
    /// </summary>
    public double[] ComputeStdDev(int xPosition)
    {
        double[] deviations = new double[_profileSum.Length];

        for (int i = 0; i < deviations.Length; i++)
        {
            double sum = 0.0;
            int count = 0;

            foreach (Tuple<double[], double[]> rawProfile in _allRawProfiles)
            {
                // Samples with intensity below 0.1 are left out of the mean. The variance loop
                // below leaves them out as well.
                if (rawProfile.Item2[i] < 0.1)
                    continue;

                float currentProfileHeight = (float)rawProfile.Item1[i];

                if (_fsApi != null)
                {
                    // Every column converts at the middle column's x. The converted height
                    // overwrites the raw array in place, so later readers of _allRawProfiles see
                    // micrometers.
                    _fsApi.ConvertPixelsToMicrometers(_cameraId, deviations.Length / 2f, currentProfileHeight, out float _, out float micrometerHeight);
                    rawProfile.Item1[i] = micrometerHeight;
                }

                sum += rawProfile.Item1[i];
                count++;
            }

            deviations[i] = 0;

            if (count != 0)
            {
                double averageProfileHeight = sum / count;
                int profileCount = 0;

                foreach (Tuple<double[], double[]> rawProfile in _allRawProfiles)
                {
                    if (rawProfile.Item2[i] < 0.1)
                        continue;

                    double deltaMeanHeight = rawProfile.Item1[i] - averageProfileHeight;
                    deviations[i] += (deltaMeanHeight * deltaMeanHeight);
                    profileCount++;
                }

                deviations[i] /= profileCount;
                deviations[i] = Math.Sqrt(deviations[i]);
            }
        }

        // Adding by key throws if the same step position is measured twice within one
        // calibration run.
        _deviationProfiles.Add(xPosition, deviations);

        return deviations;
    }

    /// <summary>
    /// Skips the header line and reads the eighth semicolon field of each remaining line, so the
    /// last line wins. An unparsable field gives 0, and a line with fewer fields or a read failure
    /// returns false. Only values above 1 count as success.
    /// </summary>
    private bool TryReadCenterColumn(out int centerColumn)
    {
        centerColumn = 0;

        try
        {
            using (StreamReader reader = new StreamReader(_calibrationFile))
            {
                reader.ReadLine();

                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();

                    if (line == null)
                    {
                        break;
                    }

                    string[] fields = line.Split(';');

                    try
                    {
                        double value;
                        double.TryParse(fields[7], NumberStyles.Any, CultureInfo.InvariantCulture, out value);
                        centerColumn = (int)value;
                    }
                    catch (Exception)
                    {
                        _logger.Error(StringTableLoader.GetString(52226) + _calibrationFile);
                        return false;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _logger.Error(string.Format(StringTableLoader.GetString(52283), _calibrationFile, ex));
            return false;
        }

        return centerColumn > 1;
    }

    /// <summary>
    /// Builds the output folder under the application base directory from the camera id with one
    /// substring replaced, creates it, and keeps a timestamp string as the file name prefix.
    /// </summary>
    private void CreateDataFolder()
    {
        string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;

        _dataFolderPath = baseDirectory + StringTableLoader.GetString(53224) + _cameraId.Replace(StringTableLoader.GetString(53247), StringTableLoader.GetString(53245)) + StringTableLoader.GetString(53235);
        Directory.CreateDirectory(_dataFolderPath);

        _dataTime = DateTime.Now.ToString(StringTableLoader.GetString(53233));
    }

    /// <summary>
    /// Writes one row of track values, then one row per buffer column holding the chosen array's
    /// value for each stored step. The do-while always writes at least one row, and the row count
    /// comes from the last stored array.
    /// </summary>
    private void SaveRawProfiles(int firstColumn, List<int> columns, bool second)
    {
        int yValue = 0;
        StringBuilder csv = new StringBuilder();
        int last = 0;
        string line = "";

        foreach (int item in columns)
        {
            if (_trackYValues.ContainsKey(item))
            {
                line += string.Format(StringTableLoader.GetString(53072), _trackYValues[item]);
            }
        }

        csv.AppendLine(line);

        do
        {
            line = string.Format(StringTableLoader.GetString(53096), yValue + firstColumn);

            foreach (int item in columns)
            {
                if (_profiles.ContainsKey(item))
                {
                    double[] numArray = second ? _intensities[item] : _profiles[item];

                    line += string.Format(StringTableLoader.GetString(53072), numArray[yValue]);

                    last = numArray.Length;
                }
            }

            csv.AppendLine(line);

            ++yValue;
        }
        while (yValue < last);

        if (second)
        {
            File.WriteAllText(_dataFolderPath + _dataTime + StringTableLoader.GetString(53100), csv.ToString());
        }
        else
        {
            File.WriteAllText(_dataFolderPath + _dataTime + StringTableLoader.GetString(53108), csv.ToString());
        }
    }

    /// <summary>
    /// Works like SaveRawProfiles but with standard deviations, limited to steps still in
    /// _trackYValues, so the first step and removed steps are left out. Returns the mean of every
    /// written value, or 0 if there are none.
    /// </summary>
    private double SaveDeviationProfiles(int firstColumn, List<int> columns)
    {
        double sum = 0.0;
        int count = 0;
        int yValue = 0;
        StringBuilder csv = new StringBuilder();
        int last = 0;
        string line = "";

        foreach (int item in columns)
        {
            if (_trackYValues.ContainsKey(item))
            {
                line += string.Format(StringTableLoader.GetString(52999), _trackYValues[item]);
            }
        }

        csv.AppendLine(line);

        do
        {
            line = string.Format(StringTableLoader.GetString(53023), yValue + firstColumn);

            foreach (int item in columns)
            {
                if (_deviationProfiles.ContainsKey(item) && _trackYValues.ContainsKey(item))
                {
                    double[] deviations = _deviationProfiles[item];
                    last = deviations.Length;

                    line += string.Format(StringTableLoader.GetString(52999), deviations[yValue]);
                    sum += deviations[yValue];
                    count++;
                }
            }

            csv.AppendLine(line);

            ++yValue;
        }
        while (yValue < last);

        File.WriteAllText(_dataFolderPath + _dataTime + StringTableLoader.GetString(53011), csv.ToString());

        if (count == 0)
        {
            return 0.0;
        }

        return sum / count;
    }

    /// <summary>
    /// For each column and step, the residual is the cubic evaluated at the measured height minus
    /// the track value. The last value in each row is the spread of its residuals, and MaxDeviation
    /// keeps the largest. A closing row holds each step's spread across columns, and MaxColumnRange
    /// keeps the largest. Every column from firstColumn on needs an entry in _distortionMatrix.
    /// </summary>
    private void SaveProfilesDistortion(int firstColumn, List<int> columns)
    {
        int yValue = 0;
        StringBuilder csv = new StringBuilder();
        int columnCount = 0;
        string line = "";

        foreach (int value in columns)
        {
            if (_trackYValues.ContainsKey(value) && _profiles.ContainsKey(value))
            {
                line += string.Format(StringTableLoader.GetString(53033), _trackYValues[value]);
            }
        }

        line += StringTableLoader.GetString(53025);
        csv.AppendLine(line);

        MaxDeviation = 0.0;

        do
        {
            line = string.Format(StringTableLoader.GetString(52943), yValue + firstColumn);

            double d2 = 0.0;
            double d1 = 9.999999999e+09;

            foreach (int value in columns)
            {
                if (_profiles.ContainsKey(value))
                {
                    double[] numArray = _profiles[value];

                    double d4 = MathNet.Numerics.Polynomial.Evaluate(numArray[yValue], _distortionMatrix[yValue + firstColumn]) - _trackYValues[value];

                    d2 = Math.Max(d4, d2);
                    d1 = Math.Min(d4, d1);

                    line += string.Format(StringTableLoader.GetString(53033), d4);

                    columnCount = numArray.Length;
                }
            }

            double totalError = d2 - d1;
            line += string.Format(StringTableLoader.GetString(53033), totalError);
            MaxDeviation = Math.Max(totalError, MaxDeviation);

            csv.AppendLine(line);

            ++yValue;
        }
        while (yValue < columnCount);

        line = StringTableLoader.GetString(52931);

        MaxColumnRange = 0.0;

        foreach (int value in columns)
        {
            if (_profiles.ContainsKey(value))
            {
                double[] numArray = _profiles[value];

                double d2 = 0.0;
                double d1 = 9.999999999e+09;

                for (int columnNumber = 0; columnNumber < numArray.Length; ++columnNumber)
                {
                    double d4 = MathNet.Numerics.Polynomial.Evaluate(numArray[columnNumber], _distortionMatrix[columnNumber + firstColumn]) - _trackYValues[value];

                    d2 = Math.Max(d4, d2);
                    d1 = Math.Min(d4, d1);
                }

                double d5 = d2 - d1;

                MaxColumnRange = Math.Max(d5, MaxColumnRange);
                line += string.Format(StringTableLoader.GetString(53033), d5);
            }
        }

        csv.AppendLine(line);
        csv.AppendLine(string.Format(StringTableLoader.GetString(52947), MaxDeviation));
        csv.AppendLine(string.Format(StringTableLoader.GetString(52967), MaxColumnRange));

        File.WriteAllText(_dataFolderPath + _dataTime + StringTableLoader.GetString(52980), csv.ToString());
    }

    /// <summary>
    /// Example: 19 of 38 steps done gives 50.
    /// </summary>
    internal double GetProgressPercent()
    {
        if (_columnsToMeasure.Count == 0)
        {
            return 0;
        }

        return 100.0 * _countFirstImages / _columnsToMeasure.Count;
    }

    /// <summary>
    /// Worked: a profile a + s*i gets (s - m)*(centerColumn - i) added, which leaves slope m and
    /// keeps the value at centerColumn. Returns the span between the smallest and largest stored
    /// step position, or 0 if none are stored.
    /// </summary>
    private int CorrectTiltAndMeasureRange(int firstColumn, List<int> columnsToMeasure, int centerColumn)
    {
        int minCalibrationValue = 999999999;
        int maxCalibrationValue = -1000;

        double meanSlope = 0;
        int totalProfiles = 0;

        foreach (int column in columnsToMeasure)
        {
            if (_profiles.ContainsKey(column))
            {
                totalProfiles++;
                meanSlope += _tiltSlopes[column];
            }
        }

        if (totalProfiles == 0)
        {
            return 0;
        }

        meanSlope /= totalProfiles;

        foreach (int column in columnsToMeasure)
        {
            if (_profiles.ContainsKey(column))
            {
                minCalibrationValue = Math.Min(minCalibrationValue, column);
                maxCalibrationValue = Math.Max(maxCalibrationValue, column);

                double[] profile = _profiles[column];
                double slope = _tiltSlopes[column];

                for (int i = 0; i < profile.Length; i++)
                {
                    profile[i] += (slope - meanSlope) * (centerColumn - i);
                }

                double correctedSlope;
                double tiltAngle = CalculateTiltAngle(profile, out correctedSlope);

                _logger.Info(string.Format(StringTableLoader.GetString(52890), column, _tiltAngles[column], tiltAngle));
            }
        }

        return maxCalibrationValue - minCalibrationValue;
    }

    /// <summary>
    /// Fits a least squares line of height against column index; Fit.Line returns the intercept,
    /// then the slope. The angle is atan(slope) in degrees, where 57.2957... is 180/pi; for
    /// example, slope 0.01 gives about 0.573 degrees.
    /// </summary>
    private double CalculateTiltAngle(double[] profile, out double slope)
    {
        double[] xValues = new double[profile.Length];
        double[] yValues = new double[profile.Length];

        for (int i = 0; i < profile.Length; i++)
        {
            xValues[i] = i;
            yValues[i] = profile[i];
        }

        Tuple<double, double> line = Fit.Line(xValues, yValues);
        slope = line.Item2;

        float firstX, lastX, lowHeight, highHeight;

        _fsApi.ConvertPixelsToMicrometers(_cameraId, 0f, 0f, out firstX, out float _);
        _fsApi.ConvertPixelsToMicrometers(_cameraId, profile.Length - 1, 0f, out lastX, out float _);
        float width = lastX - firstX;

        _fsApi.ConvertPixelsToMicrometers(_cameraId, profile.Length / 2f, 200f, out float _, out lowHeight);
        _fsApi.ConvertPixelsToMicrometers(_cameraId, profile.Length / 2f, 800f, out float _, out highHeight);
        float height = highHeight - lowHeight;

        for (int i = 0; i < profile.Length; i++)
        {
            xValues[i] = width * i;
            yValues[i] = height * profile[i];
        }

        return Math.Atan2(line.Item2, 1.0) * 57.29577951308232;
    }

    /// <summary>
    /// Stops grabbing and processing, waits, then swaps the profile callback so OnProfile is
    /// registered only once. It fails only when setting the recipe parameter fails; other
    /// SetParameter results are not checked. imageHeight is 1400 for high-speed sensors and 1088
    /// otherwise.
    /// </summary>
    private bool ConfigureCamera(string recipeName, out int imageHeight)
    {
        imageHeight = 0;

        _fsApi.StopGrabbing(_cameraId);
        PilotCoreApi.StopProcessing(_cameraId);

        Thread.Sleep(200);

        _fsApi.RemoveProfileCallback(_cameraId);
        _fsApi.SetProfileCallback(_cameraId, new FsApi.ProfileCallback(OnProfile));

        if (_fsApi.SetParameter(_cameraId, StringTableLoader.GetString(52815), recipeName + StringTableLoader.GetString(52823)) != CameraStatusCode.Ok)
        {
            return false;
        }

        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(52842), 0);

        if (Scanner.SensorTypeHighSpeed)
        {
            imageHeight = 1400;
            _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(52836), 600);
        }
        else
        {
            imageHeight = 1088;
            _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(52836), 300);
        }

        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(52853), imageHeight);
        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(52842), 0);
        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(52736), 1);
        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(52764), 0);
        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(52776), 0);
        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(52772), 1);
        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(52784), _laserPowerPercentage);

        if (Scanner.SensorType == 401)
        {
            _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(49613), 550);
        }
        else
        {
            _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(49613), 50);
        }

        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(49623), 10);
        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(49639), 2);
        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(49562), 10);
        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(49595), 11);
        _fsApi.SetParameter(_cameraId, StringTableLoader.GetString(49589), 1);

        return true;
    }

    /// <summary>
    /// Writes a 2048-row table with one row per camera column: placeholder rows outside
    /// firstColumn..lastColumn and a fitted cubic per column inside. The table is followed by the
    /// recipe lines that lack the marker string.
    /// </summary>
    private void SaveDistortionCoefficients(string recipeName, int firstColumn, int lastColumn, List<int> columns)
    {
        int order = 3;
        StringBuilder csv = new StringBuilder();

        _distortionMatrix.Clear();

        string[] recipeLines = File.ReadAllLines(recipeName);
        List<string> keptLines = new List<string>();

        foreach (string recipeLine in recipeLines)
        {
            if (!recipeLine.Contains(StringTableLoader.GetString(49479)))
            {
                keptLines.Add(recipeLine);
            }
        }

        int row = 0;
        string line;

        for (; row < firstColumn; row++)
        {
            line = string.Format(CultureInfo.InvariantCulture, StringTableLoader.GetString(49477), row);

            for (int i = 0; i <= order; i++)
            {
                line += StringTableLoader.GetString(49503);
            }

            csv.AppendLine(line);
        }

        for (int pixel = 0; pixel <= lastColumn - firstColumn; pixel++)
        {
            int fitCount = 0;
            int validCount = 0;
            List<int> excludedColumns = new List<int>();

            // Every fifth stored step is held out of the fit. Worked: 30 stored steps hold out the
            // 5th, 10th through 30th; since more than one is held out, the last goes back, leaving
            // 5 held out and 25 fitted. With 5 to 9 stored steps, the single held-out step stays
            // out.
            foreach (int column in columns)
            {
                if (_profiles.ContainsKey(column))
                {
                    validCount++;

                    if (validCount % 5 == 0)
                    {
                        excludedColumns.Add(column);
                    }
                    else
                    {
                        fitCount++;
                    }
                }
            }

            if (excludedColumns.Count > 1)
            {
                excludedColumns.Remove(excludedColumns[excludedColumns.Count - 1]);
                fitCount++;
            }

            double[] calibrationMeasurements = new double[fitCount];
            double[] trackingMeasurements = new double[fitCount];
            int index = 0;

            foreach (int column in columns)
            {
                if (_profiles.ContainsKey(column) && !excludedColumns.Contains(column))
                {
                    calibrationMeasurements[index] = _profiles[column][pixel];
                    trackingMeasurements[index] = _trackYValues[column];
                    index++;
                }
            }

            // The fit needs more than two points; otherwise the row is a placeholder and no
            // coefficients are stored for that column.
            if (calibrationMeasurements.Length > 2 && calibrationMeasurements.Length == index)
            {
                double[] coefficients = Fit.Polynomial(calibrationMeasurements, trackingMeasurements, order, DirectRegressionMethod.QR);

                // The stored copy keeps the fit's units for SaveProfilesDistortion; only the
                // written values are divided by 1000.
                _distortionMatrix.Add(pixel + firstColumn, (double[])coefficients.Clone());

                double scale = 1000.0;

                coefficients[0] /= scale;
                line = string.Format(CultureInfo.InvariantCulture, StringTableLoader.GetString(49490), row, coefficients[0]);

                for (int i = 0; i < order; i++)
                {
                    coefficients[i + 1] /= scale;
                    line += string.Format(CultureInfo.InvariantCulture, StringTableLoader.GetString(49530), coefficients[i + 1]);
                }
            }
            else
            {
                line = string.Format(CultureInfo.InvariantCulture, StringTableLoader.GetString(49477), row);

                for (int i = 0; i <= order; i++)
                {
                    line += StringTableLoader.GetString(49503);
                }
            }

            csv.AppendLine(line);
            row++;
        }

        for (; row < 2048; row++)
        {
            line = string.Format(CultureInfo.InvariantCulture, StringTableLoader.GetString(49477), row);

            for (int i = 0; i <= order; i++)
            {
                line += StringTableLoader.GetString(49503);
            }

            csv.AppendLine(line);
        }

        foreach (string keptLine in keptLines)
        {
            csv.AppendLine(keptLine);
        }

        File.WriteAllText(StringTableLoader.GetString(49521), csv.ToString());
    }

    /// <summary>
    /// Replaces the values in place with a quartic least squares fit over their index.
    /// </summary>
    private void FitPolynomial(double[] values)
    {
        double[] positions = new double[values.Length];

        for (int i = 0; i < values.Length; i++)
        {
            positions[i] = i;
        }

        double[] coefficients = Fit.Polynomial(positions, values, 4, DirectRegressionMethod.QR);

        for (int i = 0; i < values.Length; i++)
        {
            double position = i;
            values[i] = coefficients[0] + position * coefficients[1] + position * position * coefficients[2] + Math.Pow(position, 3.0) * coefficients[3] + Math.Pow(position, 4.0) * coefficients[4];
        }
    }

    /// <summary>
    /// Applies a moving average with up to 39 neighbours on each side, shrinking so the window
    /// stays centred; index 1 uses only itself. Needs at least two points. Indices 0 to 19 and the
    /// last 19 are then rebuilt from the anchor at 20 (or length minus 20) plus the change in the
    /// quartic fit, so the edges follow the fit's shape.
    /// </summary>
    private void SmoothProfile(double[] profile)
    {
        double[] smoothed = new double[profile.Length];
        int windowSize = 40;
        double[] fitted = (double[])profile.Clone();

        FitPolynomial(fitted);

        smoothed[0] = (profile[0] + profile[1]) / 2.0;
        smoothed[profile.Length - 1] = (profile[profile.Length - 1] + profile[profile.Length - 2]) / 2.0;

        for (int i = 1; i < profile.Length - 1; i++)
        {
            double sum = profile[i];
            int count = 1;

            for (int j = 1; j < windowSize; j++)
            {
                if (i - j <= 0 || j + i >= profile.Length)
                {
                    break;
                }

                sum += profile[j + i];
                sum += profile[i - j];
                count += 2;
            }

            smoothed[i] = sum / count;
        }

        int halfWindow = windowSize / 2;

        for (int i = halfWindow - 1; i >= 0; i--)
        {
            smoothed[i] = smoothed[halfWindow] - (fitted[halfWindow] - fitted[i]);
        }

        for (int i = profile.Length - (halfWindow - 1); i < profile.Length; i++)
        {
            smoothed[i] = smoothed[profile.Length - halfWindow] - (fitted[profile.Length - halfWindow] - fitted[i]);
        }

        double totalChange = 0.0;

        for (int i = 0; i < profile.Length; i++)
        {
            totalChange += Math.Abs(smoothed[i] - profile[i]);
            profile[i] = smoothed[i];
        }

        _logger.Debug(string.Format(StringTableLoader.GetString(49293), totalChange / profile.Length));
    }

    /// <summary>
    /// Camera callback. It ignores profiles while not grabbing or once the step is ready, counts
    /// down the skip counter, then accumulates the profile and records the header pulse width.
    /// </summary>
    private void OnProfile(IList<FsApi.Point> points, FsApi.Header header)
    {
        if (!_isGrabbing)
        {
            _isImageReady = false;
            return;
        }

        if (_isImageReady)
        {
            return;
        }

        if (_profilesToSkip > 0)
        {
            _profilesToSkip--;
            return;
        }

        AccumulateProfile(points);

        _pulseWidth = header.PulseWidth;
    }

    /// <summary>
    /// Bins points by x rounded with +0.4, so x 2.6 goes to column 3 and x 2.5 to column 2. In each
    /// column the point with the highest intensity wins, and points outside the buffer are dropped.
    /// </summary>
    internal bool AccumulateProfile(IList<FsApi.Point> points)
    {
        double[] profile = new double[_profileSum.Length];
        double[] intensity = new double[_profileSum.Length];

        Array.Clear(profile, 0, _profileSum.Length);
        Array.Clear(intensity, 0, _profileSum.Length);

        foreach (FsApi.Point point in points)
        {
            int column = (int)(point.X + 0.4);

            if (column >= 0 && column < _profileSum.Length && point.Intensity > intensity[column])
            {
                intensity[column] = point.Intensity;

                if (Scanner.SensorType == 401)
                {
                    profile[column] = 1087f - point.Y;

                    if (profile[column] < 0.0)
                    {
                        profile[column] = 0.0;
                    }
                }
                else
                {
                    profile[column] = point.Y;
                }
            }
        }

        // The raw arrays are kept even for columns with no light, so ComputeStdDev can filter them
        // by intensity itself.
        _allRawProfiles.Add(Tuple.Create(profile, intensity));

        // Only columns with intensity above 0.1 add to the sums. Readiness needs at least 300 hits
        // in every column, which takes at least 300 accepted profiles.
        for (int i = 0; i < _profileSum.Length; i++)
        {
            if (intensity[i] > 0.1)
            {
                _profileSum[i] += profile[i];
                _intensitySum[i] += intensity[i];
                _profileHits[i]++;
            }
        }

        bool ready = true;

        for (int i = 0; i < _profileSum.Length; i++)
        {
            if (_profileHits[i] < 300)
            {
                ready = false;
            }
        }

        _isImageReady = ready;

        return _isImageReady;
    }
}
