/*
 * Drives a line-profile sensor through batch scans and turns its callbacks into preview data.
 * SetRecipe reads the first head's X and Z calibration files to derive the preview Z range, the X
 * step and the sensor Z range. SetCallBacks reads the sensor type and firmware, then registers
 * OnProfile, OnStatusMessage, OnSavingProgress and OnBatchJobStarting with PilotCore.
 * OnBatchJobStarting positions the axis and starts each job; OnProfile paints profiles into an
 * RGBA preview buffer and forwards them to the 3D preview; OnStatusMessage ends a batch, moves the
 * stage and may chain the next recipe. Counters, the job name, the preview buffer and the chaining
 * state are shared by these callbacks and are reset by StartNewSweep and ScanStoppedHandler.
 */
using OblaRa.FsApiNet.Model;
using OblaRa.Pilot.Recipe;
using JalteVia.View;
using NLog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using PilotSDK.Model;

namespace OblaRa.XYScanner.Model
{
    /// <summary>
    /// Instance state is changed from the sensor callbacks registered in SetCallBacks and from
    /// public callers alike, and no locking is used anywhere in the class.
    /// </summary>
    public class Scanner
    {        
        /// <summary>
        /// Obtained once in the constructor from ScannerLink.GetInstance and used for every stage,
        /// axis, encoder and focus-device call.
        /// </summary>
        readonly ScannerLink scannerLink;

        /// <summary>
        /// Sum of the point counts of all profiles received since the last reset;
        /// ScanStoppedHandler and OnStatusMessage copy it to PointCountAtEnd when nonzero and then
        /// zero it.
        /// </summary>
        public long PointCount;
        /// <summary>
        /// Profiles received since the last reset. A value of 0 marks the first profile of a scan
        /// in OnProfile, which then clears the preview, and MeasurementElapsed and
        /// MeasurementRemained are computed from it.
        /// </summary>
        public int LineCount;
        public bool IsCameraInitialized;

        /// <summary>
        /// Static and overwritten by EstablishActiveSensor with the value the sensor reports, or -1
        /// when it cannot be read; SetRecipe chooses its calibration branch from it and GetRangeMax
        /// maps it to a range.
        /// </summary>
        public static int SensorType = 1200;
        /// <summary>
        /// Set true by EstablishActiveSensor only for types 1220 and 1620; it selects the
        /// high-speed branch of SetRecipe.
        /// </summary>
        static bool  sensorTypeHighSpeed = false;
        public static bool SensorTypeHighSpeed
        {
            get { return sensorTypeHighSpeed; }
            set { sensorTypeHighSpeed = value; }
        }
        /// <summary>
        /// Read through AppServices on every access, so it always reflects the preview view that is
        /// current at that moment.
        /// </summary>
        public PreviewPointCloud PreviewPointCloud { get { return AppServices.Scan.PreviewView.PreviewPointCloud; } }



        /// <summary>
        /// Set true by ScanStoppedHandler, when OnStatusMessage accepts a rotation result, and at
        /// the end of OnStatusMessage; InitializeHeadRotationResult clears it.
        /// </summary>
        public bool WaitBatchReady = false;

        /// <summary>
        /// A copy of one profile, filled by OnProfile only while this is null, so it keeps the
        /// first profile captured until some caller sets it back to null.
        /// </summary>
        public List<FsApi.Point> LastProfile = null;

        /// <summary>
        /// Set true when OnProfile stores LastProfile, and BitmapUpdated when it paints a preview
        /// row; this class never sets either back to false.
        /// </summary>
        public bool LastProfileUpdated = false;
        public bool BitmapUpdated = false;

        /// <summary>
        /// Preview size in pixels. Buffer and rowDrawn are sized from these when an instance is
        /// created, so changing them afterwards leaves the arrays at the old size while OnProfile's
        /// bounds use the new values.
        /// </summary>
        public static int PreviewXSize = 512;
        public static int PreviewYSize = 600;


        /// <summary>
        /// Name of the running batch job. Null or empty makes OnProfile use the head's own batch
        /// parameters, otherwise the matching job's offsets and line sizes; OnBatchJobStarting sets
        /// it and ScanStoppedHandler and OnStatusMessage reset it to empty.
        /// </summary>
        public string JobName;


        /// <summary>
        /// Colour range for the preview map, replaced in SetRecipe by the calibration Z extent
        /// scaled by 1000.
        /// </summary>
        public double minZ = -1500;
        public double maxZ = 1500;

        /// <summary>
        /// Horizontal distance per sensor column, used to map point X values back to columns; set
        /// from calibration in SetRecipe and then overridden by SetStepX when the camera reports a
        /// resolution.
        /// </summary>
        public double stepX = 5.5;

        readonly PilotCore pilotCore = new PilotCore();

        /// <summary>
        /// Replaced in ReadFirmwareVersion by the device version, or by a string-table text when
        /// the query fails.
        /// </summary>
        public string CameraFirmwareVersion = "incorrect version";

        /// <summary>
        /// NaN means no result; OnStatusMessage sets it to Y_after minus Y_before when both values
        /// pass its limits.
        /// </summary>
        public double HeadRotationResult = double.NaN;


        /// <summary>
        /// Dereferenced without null checks in OnProfile and OnStatusMessage, so it has to be set
        /// together with Recipe through SetRecipe before scanning starts.
        /// </summary>
        public ScannerRecipe ScannerRecipe;

        /// <summary>
        /// Sweep index of the last profile; starting at -1 makes the very first profile always
        /// count as a new sweep.
        /// </summary>
        int currentHead = -1;

        /// <summary>
        /// One flag per preview row, so each row is painted at most once per sweep; StartNewSweep
        /// clears them.
        /// </summary>
        bool[] rowDrawn = new bool[PreviewYSize];
        /// <summary>
        /// RGBA preview image with four bytes per pixel in R, G, B, A order and PreviewXSize pixels
        /// per row; 512 × 600 × 4 = 1,228,800 bytes at the default sizes.
        /// </summary>
        public byte[] Buffer = new byte[PreviewXSize * PreviewYSize * 4];

        /// <summary>
        /// Sensor Z range and per-row step from GetCalibrationPropertiesZRange, scaled by 1000 in
        /// SetRecipe, where the step is also made non-negative.
        /// </summary>
        double currentSensorMinZ = -1500;
        double currentSensorMaxZ = 1500;
        double currentSensorZStepInaccurate = 5.5;

        // Number of profiles received in the current sweep
        int sweepProfileCount;

        // Encoder value at the start of a batch job (int.MaxValue when unknown)
        int iWaitingForRestart = int.MaxValue;


        Setup recipe = null;


        /// <summary>
        /// Setting this directly skips the calibration work done in SetRecipe and leaves
        /// ScannerRecipe unchanged.
        /// </summary>
        public Setup Recipe
        {
            get { return recipe; }
            set { recipe = value; }
        }
        
        /// <summary>
        /// State of a recipe chain started from OnStatusMessage: the flag marks a chain in
        /// progress, the path holds the recipe to return to, the offsets sum the rotations applied
        /// after each measurement, and the counter numbers chained starts for logging.
        /// ScanStoppedHandler and the end of a chain reset all four.
        /// </summary>
        bool doingNextScan = false;
        string beforeDoingNextScan = null;
        double AddedMultilocationOffsets = 0;
        int waitingForRecipe = 0;

        /// <summary>
        /// Coefficient lists of the Z calibration rows, one per 'Row;' line, filled by
        /// ReadZCalibration and read by GetCalibrationPropertiesZRange.
        /// </summary>
        List<List<double>> OriginalCalibrationValues;

        /// <summary>
        /// Time stamp of the previous profile, from which OnProfile derives the line rate; it
        /// starts at 0.
        /// </summary>
        ulong lasttimestamp;
        int lastposition;

        /// <summary>
        /// Set by Close; the callbacks test it before touching UI services and stop early once it
        /// is true.
        /// </summary>
        bool isFormClosing;

        /// <summary>
        /// Only the link and counters are set here; the sensor callbacks are not registered until
        /// SetCallBacks is called.
        /// </summary>
        public Scanner()
        {
            scannerLink = ScannerLink.GetInstance();

            IsCameraInitialized = false;

            PointCount = 0;

            //First clear old data, then start sweep
            StartNewSweep();
        }

        /// <summary>
        /// Only raises the closing flag; removing the sensor callbacks is left to RemoveCallBacks.
        /// </summary>
        public void Close()
        {
           isFormClosing = true;
        }


        /// <summary>
        /// Z step times 50, truncated to int: with the default step 5.5 this gives 275.
        /// </summary>
        public int SensorMinRange
        {
            get
            {
                return (int)(currentSensorZStepInaccurate * 50.0);
            }
        }

        public double SensorMinZ
        {
            get
            {
                return currentSensorMinZ;
            }
        }

        public double SensorMaxZ
        {
            get
            {
                return currentSensorMaxZ;
            }
        }

        public double SensorZStepInaccurate
        {
            get
            {
                return currentSensorZStepInaccurate;
            }
            set
            {
                currentSensorZStepInaccurate = value;
            }
        }


        /// <summary>
        /// Uses the recipe's custom width when it is positive, otherwise stepX times the first
        /// head's SweepInPixels, or times 2000 without a recipe: 5.5 × 2000 = 11000. When
        /// ScannerRecipe is null the lifted comparison is false, so the computed width is used.
        /// </summary>
        public double SweepWidth
        {
            get
            {
                return ScannerRecipe?.CustomSweepWidth > 0 ? ScannerRecipe.CustomSweepWidth : stepX * (double)scalar;
            }
        }


        /// <summary>
        /// Elapsed progress is simply the number of profiles received so far.
        /// </summary>
        public double MeasurementElapsed
        {
            get
            {
                return LineCount;
            }
        }

        public double MeasurementRemained
        {
            get
            {
                var allLinesMax = LineCount;
                if (allLinesMax == 0)
                    return 0;

                if (Recipe == null)
                    return 0;

                // The loop returns on its first entry, so only the first head is counted.
                foreach (var v in Recipe.Heads)
                {
                    double maxLines = v.Value.BatchParameters.MaxLines;
                    double maxTotalLines = maxLines * v.Value.BatchParameters.SweepCount;

                    foreach (var j in v.Value.BatchParameters.BatchJobs.Values)
                        maxTotalLines += (j.MaxLines * j.SweepCount);

                    if (maxTotalLines > LineCount)
                        return maxTotalLines - LineCount;
                    else
                        return 0;
                }

                return 0;
            }
        }

        double measurementSavingPercentage = 0;

        /// <summary>
        /// Last non-negative percentage reported to OnSavingProgress; reset to 0 when a scan stops
        /// or a batch ends.
        /// </summary>
        public double MeasurementSavingPercentage
        {
            get
            {
                return measurementSavingPercentage;
            }
        }


        /// <summary>
        /// Stores both recipes and, when the setup is not null, derives the preview Z range, the X
        /// step and the sensor Z range from the first head's calibration files; the loop body ends
        /// in return, so further heads are ignored. A missing Z calibration file shows an error and
        /// throws. The sensor is queried by FindZeroCrossingLine and SetStepX; if those queries
        /// fail, the zero line is 0 and stepX keeps the calibration value.
        /// </summary>
        public void SetRecipe(Setup recipe, ScannerRecipe scannerRecipeJSON)
        {
            this.recipe = recipe;
            this.ScannerRecipe = scannerRecipeJSON;

            if (Recipe == null)
                return;

            foreach (var v in recipe.Heads)
            {

                double minColumn = 0;
                double maxColumn = 11264;

                // Must run before GetCalibrationPropertiesZRange, which reads the rows loaded
                // here.
                ReadZCalibration(v.Value.HeadParameters.CalibFileZ);

                int yOffset = v.Value.HeadParameters.SensorRoi.YOffset;

                if (yOffset < 0)
                {
                    yOffset = FindZeroCrossingLine() - v.Value.HeadParameters.SensorRoi.Height / 2;
                    if (yOffset < 0)
                        yOffset = 0;
                }


                // minZ and maxZ become the widest Z extent across all calibration lines evaluated
                // at the two ROI rows, used as the preview colour range after scaling by 1000.
                GetCalibrationProperties(v.Value.HeadParameters.CalibFileZ, yOffset, yOffset + v.Value.HeadParameters.SensorRoi.Height, out minZ, out maxZ);

                minZ = minZ * 1000;
                maxZ = maxZ * 1000;

                // Type 401 uses a single X calibration line (1087) over columns 0 to 2047 and
                // takes the Z range over columns 0 to 1087.
                if (SensorType == 401)
                {
                    GetCalibrationPropertiesXRange(v.Value.HeadParameters.CalibFileX, 0, 2047, 1087, out double minColv2, out double maxColv2, out stepX);

                    minColumn = minColv2;
                    maxColumn = maxColv2;

                    // The span of the line divided by 2047 column steps: a span of 0 to 10 becomes
                    // 0 to 10000 after scaling and gives stepX ≈ 4.885.
                    minColumn = minColumn * 1000; maxColumn = maxColumn * 1000; stepX = (maxColumn - minColumn) / (2047 - 0);
                    NativeXResolution = stepX;

                    int minCol = 0;
                    int maxCol = 1087;

                    GetCalibrationPropertiesZRange(minCol, maxCol, out currentSensorMinZ, out currentSensorMaxZ, out currentSensorZStepInaccurate);
                    currentSensorMinZ *= 1000;
                    currentSensorMaxZ *= 1000;
                    currentSensorZStepInaccurate *= 1000;
                }
                else
                {
                    if (SensorTypeHighSpeed)
                    {
                        int cal_line_center = 950;
                        int cal_line = 450;
                        FindMinMaxColumns(v.Value.HeadParameters.CalibFileZ, out int minCol, out int maxCol);

                        // Min
                        GetCalibrationPropertiesXRange(v.Value.HeadParameters.CalibFileX, minCol, maxCol, cal_line, out double minColv2, out double maxColv2, out double averagePixelSizev2);
                        minColumn = minColv2;
                        maxColumn = maxColv2;
                        // Divides by the column count (maxCol − minCol + 1), whereas the other
                        // branches divide by 2047.
                        minColumn *= 1000; maxColumn *= 1000; double needed_minStepX = (maxColumn - minColumn) / (maxCol - minCol + 1);

                        // Max
                        GetCalibrationPropertiesXRange(v.Value.HeadParameters.CalibFileX, minCol, maxCol, cal_line_center, out minColv2, out maxColv2, out averagePixelSizev2);
                        minColumn = minColv2;
                        maxColumn = maxColv2;
                        minColumn *= 1000; maxColumn *= 1000; double needed_maxStepX = (maxColumn - minColumn) / (maxCol - minCol + 1);

                        // Keeps the smaller of the two per-column widths, so stepX is the finer of
                        // the two lines.
                        if (needed_maxStepX > needed_minStepX)
                            needed_maxStepX = needed_minStepX;

                        // NativeXResolution keeps this calibration value even after SetStepX
                        // replaces stepX with the camera's resolution.
                        stepX = needed_maxStepX;
                        NativeXResolution = stepX;

                        int cal_line_z = FindZeroCrossingLine();
                        // The Z range is taken over rows from 220 above to 220 below the zero
                        // line, against ±300 in the standard branch.
                        GetCalibrationPropertiesZRange(cal_line_z - 220, cal_line_z + 220, out currentSensorMinZ, out currentSensorMaxZ, out currentSensorZStepInaccurate);
                        currentSensorMinZ *= 1000;
                        currentSensorMaxZ *= 1000;
                        currentSensorZStepInaccurate *= 1000;
                    }
                    else
                    {
                        int cal_line_left = 843;
                        int cal_line_right = 246;
                        GetCalibrationPropertiesXRange(v.Value.HeadParameters.CalibFileX, 0, 2047, cal_line_right, out double minColv2, out double maxColv2, out double averagePixelSize);

                        minColumn = minColv2;
                        maxColumn = maxColv2;
                        minColumn = minColumn * 1000; maxColumn = maxColumn * 1000; double needed_maxStepX = (maxColumn - minColumn) / (2047 - 0);


                        GetCalibrationPropertiesXRange(v.Value.HeadParameters.CalibFileX, 0, 2047, cal_line_left, out minColv2, out maxColv2, out averagePixelSize);

                        minColumn = minColv2;
                        maxColumn = maxColv2;
                        minColumn = minColumn * 1000; maxColumn = maxColumn * 1000; double needed_minStepX = (maxColumn - minColumn) / (2047 - 0);

                        if (needed_maxStepX > needed_minStepX)
                            needed_maxStepX = needed_minStepX;

                        stepX = needed_maxStepX;
                        NativeXResolution = stepX;


                        int cal_line_z = FindZeroCrossingLine();
                        GetCalibrationPropertiesZRange(cal_line_z - 300, cal_line_z + 300, out currentSensorMinZ, out currentSensorMaxZ, out currentSensorZStepInaccurate);

                        currentSensorMinZ *= 1000;
                        currentSensorMaxZ *= 1000;
                        currentSensorZStepInaccurate *= 1000;
                    }
                }

                // A decreasing calibration yields a negative step; it is flipped to its magnitude,
                // which SensorMinRange and OnProfile's final_height then use.
                if (currentSensorZStepInaccurate < 0)
                    currentSensorZStepInaccurate = -1 * currentSensorZStepInaccurate;

                // Logged only on the first SetRecipe call of this instance, because the flag is
                // cleared right after.
                if (initialMessageBox)
                    AppServices.Logger.Info(string.Format("Scanner size MinZ: {0} MaxZ: {1} ZStep: {2}", currentSensorMinZ, currentSensorMaxZ, currentSensorZStepInaccurate));
                initialMessageBox = false;

                // Runs last so that a valid camera resolution overrides the calibration-derived
                // stepX.
                SetStepX();
                return;
            }
        }

        bool initialMessageBox = true;

        double nativeXResolution;
        public double NativeXResolution
        {
            get { return nativeXResolution; }
            set { nativeXResolution = value; }
        }


        /// <summary>
        /// While a cancel is pending this only runs the stop handling and clears the flag, leaving
        /// the preview buffer, row flags and sweep count as they were. Otherwise it blanks the
        /// whole buffer and all row flags and zeroes the sweep profile count.
        /// </summary>
        public void StartNewSweep()
        {
            if (WaitForBatchCancelled)
            {
                scannerLink.CheckScanningStopped();
                ScanStoppedHandler();
                WaitForBatchCancelled = false;
                return;
            }

            for (int i = 0; i < Buffer.Length; i++)
                Buffer[i] = 0;

            for (int i = 0; i < rowDrawn.Length; i++)
                rowDrawn[i] = false;

            sweepProfileCount = 0;
        }

        /// <summary>
        /// Needs a readable sensor type; without it nothing is registered and IsCameraInitialized
        /// stays false. Raw profiles go to OnProfile, and the status, saving-progress and job-start
        /// events to OnStatusMessage, OnSavingProgress and OnBatchJobStarting.
        /// </summary>
        public unsafe void SetCallBacks()
        {
            if (!EstablishActiveSensor()) return;

            ReadFirmwareVersion();
            IsCameraInitialized = true;
 
            pilotCore.RegisterProfile(string.Empty, CallBackType.RawProfile, new PilotCoreApi.ProfileHandle(OnProfile));
            pilotCore.StoreProfileData(string.Empty, new PilotCoreApi.ProfileRecord(OnStatusMessage), new PilotCoreApi.ReferenceHandle(OnSavingProgress), new PilotCoreApi.ScanHandle(OnBatchJobStarting));
        }

        /// <summary>
        /// Undoes SetCallBacks for the same empty sensor id.
        /// </summary>
        public void RemoveCallBacks()
        {
            // Clear call backs
            pilotCore.RemoveProfile(string.Empty);
            pilotCore.DeleteProfile(string.Empty);
        }

        /// <summary>
        /// Sensor width in pixels from SensorResolutionX, or 2048 when the query fails.
        /// </summary>
        public int MaxPixelCountInSweep()
        {
            CameraStatusCode result = CreateApi(out string sensorName).GetParameter(sensorName, "SensorResolutionX", out int roiWidth);

            if (result == CameraStatusCode.Ok)
                return roiWidth;
            else
                return 2048;
        }

        /// <summary>
        /// Pixel count times the camera's calibrated XY resolution; 0 when the resolution is not
        /// available.
        /// </summary>
        public double CameraWidth
        {
            get
            {
                return MaxPixelCountInSweep() * GetCameraResolutionX();
            }
        }

        /// <summary>
        /// Returns the smallest and largest value, over every calibration line, of the polynomial
        /// evaluated at varMin and varMax. Every line containing ';' is parsed with its first field
        /// skipped, and double.Parse throws on any field that is not a number. With no such lines,
        /// calibMin stays double.MaxValue and calibMax double.MinValue.
        /// </summary>
        public void GetCalibrationProperties(string calibrationFile, int varMin, int varMax, out double calibMin, out double calibMax)
        {

            calibMin = double.MaxValue;
            calibMax = double.MinValue;

            // Shows a critical message before throwing, so SetRecipe stops at this point.
            if (!File.Exists(calibrationFile))
            {
                MessageService.Show("Calibration file does not exist: " + calibrationFile, "Error", new FSMessageBoxOptions() { Severity = FSMessageSeverity.Critical });
                throw new Exception("No calibration file");
            }

            string[] lines = File.ReadAllLines(calibrationFile);

            // Parse the exported Z calibration data
            for (int row = 0; row < lines.Length; row++)
            {
                string s = lines[row];
                if (s.Contains(";"))
                {
                    List<double> list = s.Split(';').Skip(1).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToList();
                    double calibPixelMin = Math.Min(SensorCPoly(list, varMin), SensorCPoly(list, varMax));
                    double calibPixelMax = Math.Max(SensorCPoly(list, varMin), SensorCPoly(list, varMax));

                    calibMin = calibPixelMin < calibMin ? calibPixelMin : calibMin;
                    calibMax = calibPixelMax > calibMax ? calibPixelMax : calibMax;
                }
            }

        }

        /// <summary>
        /// Replaces OriginalCalibrationValues with the coefficient lists of all lines containing
        /// 'Row;', label skipped. A missing file shows an error and throws before the list is
        /// replaced, so the previous values stay.
        /// </summary>
        public void ReadZCalibration(string calibrationFile)
        {
            if (!File.Exists(calibrationFile))
            {
                FSMessageBoxResult res = MessageService.Show("Calibration file does not exist: " + calibrationFile, "Error", new FSMessageBoxOptions() { Severity = FSMessageSeverity.Critical });
                throw new Exception("No calibration file");
            }
            OriginalCalibrationValues = new List<List<double>>();

            string[] lines = File.ReadAllLines(calibrationFile);

            // Parse the exported Z calibration data
            for (int row = 0; row < lines.Length; row++)
            {
                string s = lines[row];
                if (s.Contains("Row;"))
                {
                    // Add the Z calibration for the current row to a list
                    List<double> list = s.Split(';').Skip(1).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToList();
                    OriginalCalibrationValues.Add(list);
                }
            }
        }

        /// <summary>
        /// Evaluates topRow and bottomRow in every non-empty row. rangeTop ends as the largest
        /// lower end and rangeBottom as the smallest upper end, the Z interval every row covers.
        /// averagePixelSize is the last qualifying row's span over the row count: rows 200 to 800
        /// with values 1.2 and 3.6 give 2.4 / 600 = 0.004. Without ReadZCalibration all outputs are
        /// 0; equal rows divide by zero and give a non-finite size.
        /// </summary>
        public void GetCalibrationPropertiesZRange(int topRow, int bottomRow, out double rangeTop, out double rangeBottom, out double averagePixelSize)
        {
            // Requires ReadZCalibration to have been run
            List<List<double>> z = OriginalCalibrationValues;
            if (z == null) { rangeTop = 0; rangeBottom = 0; averagePixelSize = 0; return; }
            rangeTop = double.MinValue;
            rangeBottom = double.MaxValue;
            averagePixelSize = 0;

            foreach (List<double> list in OriginalCalibrationValues)
            {
                // See that there really are the Z calibration values present in a row, and the zero row is not included
                if (!(Math.Abs(list[0]) < 0.01 && Math.Abs(list[1]) < 0.01))
                {
                    // Calculate the calibration of the current row based on the values read earlier
                    double pixelFromMinScaled = SensorCPoly(list, topRow);
                    double pixelFromMaxScaled = SensorCPoly(list, bottomRow);

                    if (pixelFromMinScaled > pixelFromMaxScaled)
                    {
                        var temp = pixelFromMinScaled;
                        pixelFromMinScaled = pixelFromMaxScaled;
                        pixelFromMaxScaled = temp;
                    }

                    // Update the max and min Z values
                    rangeTop = pixelFromMinScaled > rangeTop ? pixelFromMinScaled : rangeTop;
                    rangeBottom = pixelFromMaxScaled < rangeBottom ? pixelFromMaxScaled : rangeBottom;

                    // How long a pixel in Z is.
                    averagePixelSize = (pixelFromMaxScaled - pixelFromMinScaled) / (bottomRow - topRow);
                }
            }
        }

        /// <summary>
        /// Resets the two values that OnStatusMessage sets when it accepts a head rotation result.
        /// </summary>
        public void InitializeHeadRotationResult()
        {
            WaitBatchReady = false;
            HeadRotationResult = double.NaN;
        }

        /// <summary>
        /// Queries CalibrationDataIndexZero for sensor 0 and returns 0 when the query fails, so
        /// callers then centre their row ranges on row 0.
        /// </summary>
        public int FindZeroCrossingLine()
        {
            FsApi fsapi = new FsApi();
            StringBuilder name = new StringBuilder(100);
            PilotCoreApi.GetSensorId(0, name, name.Capacity);
            string sensor = name.ToString();
            var result = fsapi.GetParameter(sensor, "CalibrationDataIndexZero", out int zero_line);
            return result == CameraStatusCode.Ok ? zero_line: 0; 
        }

        public static void FindMinMaxColumns(string calibrationFile, out int min, out int max)
        {
            min = 0;
            max = 0;
            try
            {
                string[] lines = File.ReadAllLines(calibrationFile);
                bool ok = false;
                int n_startLine = -1;

                foreach (string s in lines)
                {
                    if (s.Contains("Line;"))
                    {
                        n_startLine++;
                        List<double> Xs = s.Split(';').Skip(1).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToList();
                        if (Math.Abs(Xs[0]) < 0.01 && Math.Abs(Xs[1]) < 0.01) continue;
                        if (!ok) { min = n_startLine; ok = true; }
                        max = n_startLine;
                    }
                }
            }
            catch (FileNotFoundException) { }
        }

        /// <summary>
        /// line indexes all lines of the file, not only 'Line;' ones, and that file line must
        /// contain 'Line;' to match. Its polynomial is evaluated at minCal and maxCal, and
        /// averagePixelSize is its second coefficient. With no match the list is empty and Average
        /// throws InvalidOperationException, which the handler below does not catch; a missing file
        /// leaves minCol and maxCol at double.MaxValue and double.MinValue.
        /// </summary>
        void GetCalibrationPropertiesXRange(string file, int minCal, int maxCal, int line, out double minCol, out double maxCol, out double averagePixelSize)
        {
            minCol = double.MaxValue;
            maxCol = double.MinValue;
            try
            {
                string[] lines = File.ReadAllLines(file);
                List<double> centerLJZs = new List<double>();
                int n_startLine = 0;

                foreach (string s in lines)
                {
                    if (s.Contains("Line;") && n_startLine == line)
                    {
                        List<double> listXs = s.Split(';').Skip(1).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToList();
                        centerLJZs.Add(listXs[1]);

                        double min = Math.Min(SensorCPoly(listXs, minCal), SensorCPoly(listXs, maxCal));
                        double max = Math.Max(SensorCPoly(listXs, minCal), SensorCPoly(listXs, maxCal));

                        minCol = min < minCol ? min : minCol;
                        maxCol = max > maxCol ? max : maxCol;
                        break; // The required line is found.
                    }
                    n_startLine++;
                }
                averagePixelSize = centerLJZs.Average();
            }
            catch (FileNotFoundException ex)
            {
                MessageService.Show("File Calibration X not found: " + ex.Message, "Error", new FSMessageBoxOptions() { Severity = FSMessageSeverity.Critical });
                averagePixelSize = 0;
            }
        }

        /// <summary>
        /// SweepInPixels of the first head, or 2000 without a recipe; used by SweepWidth.
        /// </summary>
        int scalar
        {
            get
            {
                if (Recipe != null)
                    foreach (var v in recipe.Heads)
                        return v.Value.BatchParameters.SweepInPixels;
                return 2000;
            }
        }

        public string LatestFile { get; set; }

        /// <summary>
        /// Highest line rate seen in the current scan, reset to 0 on its first profile.
        /// </summary>
        public int LinesFPS { get; set; }

        /// <summary>
        /// When true, StartNewSweep, OnBatchJobStarting and OnStatusMessage stop the scan and clear
        /// it, and OnBatchJobStarting returns false; its encoder wait loop also refuses to succeed
        /// while it is set.
        /// </summary>
        public bool WaitForBatchCancelled { get; set; }

        /// <summary>
        /// Evaluates l[0] + l[1]·d + l[2]·d² + …: for [1, 2, 3] at d = 2 the result is 1 + 4 + 12 =
        /// 17. An empty list throws on l[0].
        /// </summary>
        private double SensorCPoly(List<double> l, double d)
        {
            double y = l[0];
            double d2 = d;
            for (int i = 1; i < l.Count; i++)
            {
                y += d2 * l[i];
                d2 *= d;
            }
            return y;
        }

        /// <summary>
        /// The core of the scan processing: this function passes the scannned data on to our 3D visualization etc.
        /// </summary>
        private unsafe void OnProfile(string sensorId, CallBackType callBackType, FsApi.Point* Points, int count, FsApi.Header* h, string jobName, int suggVarChanel)
        {
            // Line rate from the time stamps of consecutive profiles
            double linesPerSecond = 0;
            // The rate is 10,000,000 divided by the time stamp gap: a gap of 10,000 gives 1000
            // lines per second. Equal or decreasing stamps leave it 0, rates outside 0.1 to
            // 100,000 are ignored, and the first profile is measured against a stored stamp of 0.
            if (lasttimestamp < h->TimeStamp)
                linesPerSecond = 10000000.0 / (h->TimeStamp - lasttimestamp);

            lasttimestamp = h->TimeStamp;
            lastposition = h->Location;

            if (linesPerSecond > 0.1 && linesPerSecond < 100000)
                LinesFPS = Math.Max((int)linesPerSecond, LinesFPS);

            // A change of sweep index starts a new sweep, clearing the preview buffer and row
            // flags.
            if (currentHead != suggVarChanel) // New sweep
                StartNewSweep();
            else
                sweepProfileCount++;

            // LineCount 0 marks the first profile after a reset: the preview is cleared and the
            // rate maximum starts over.
            if (LineCount == 0)
            {

                if (isFormClosing)
                    return;

                AppServices.Scan.PreviewView.ClearScanData();

                // Clear nFPS on first data packet
                LinesFPS = 0;
            }

            // Trigger measurements status on new sweep reception
            if (LineCount == 0 && suggVarChanel == 0)
            {
                // Only the first profile of sweep 0 checks the focus device and disables the tabs.
                scannerLink.VerifyFocusDevice("");

                if (isFormClosing)
                    return;

                AppServices.DisableTabWhileSelected();
            }

            // Counts are updated before the recipe and line checks below, so profiles that are
            // later dropped still count toward PointCount and LineCount.
            currentHead = suggVarChanel;
            PointCount += count;
            LineCount++;

            // Final vertical coordinate
            double final_y = -(h->Location);
            // Horizontal coordinate
            double final_x = 0;
            // Final height in Z
            double final_height = 0;

            // See that a recipe is loaded
            if (Recipe == null)
                return;


            // Location serves both as the vertical coordinate and, after division by the line
            // height, as the preview row.
            int headCenterLine = h->Location;

            int reportedPosition = (int)headCenterLine;

            int SweepCount = 1;

            // Queried from the sensor on every profile.
            int MaxPixels = MaxPixelCountInSweep();

            // Only the first head is used; the loop breaks after it.
            foreach (var v in Recipe.Heads)
            {
                SweepCount = v.Value.BatchParameters.SweepCount;
                final_y += v.Value.BatchParameters.StartPosY;
                // Stitched or multi-sweep scans place each sweep by StartPosSweep times
                // SweepWidth, with the sweep index added near the end of the method; a single
                // unstitched sweep uses the fixed X offset instead.
                if (ScannerRecipe.IsStitchingEnabled || SweepCount > 1)
                    final_x += v.Value.BatchParameters.StartPosSweep * SweepWidth;
                else
                    final_x = ScannerRecipe.xOffsetForSingleSweep;

                // Half the ROI height, divided as integers first, times the Z step: height 401
                // with step 5.5 gives 200 × 5.5 = 1100.
                final_height = v.Value.HeadParameters.SensorRoi.Height / 2 * currentSensorZStepInaccurate;

                // With a job running, its offsets and line geometry apply; if no job name matches,
                // reportedPosition stays the raw location and is checked only against the preview
                // bounds further down.
                if (!string.IsNullOrEmpty(JobName))
                {
                    foreach (var v2 in v.Value.BatchParameters.BatchJobs)
                    {
                        if (v2.Key == JobName)
                        {
                            final_y -= v2.Value.StartPosY;

                            if (ScannerRecipe.IsStitchingEnabled)
                                final_x += v2.Value.StartPosSweep * SweepWidth;

                            final_height += v2.Value.HeightToBase;

                            int f = v2.Value.LineHeightInMicrometers;
                            // Integer division of the location by the line height gives the line
                            // index, and a line height of 0 throws. Lines outside 0 to MaxLines −
                            // 1 end the method without preview or point data.
                            reportedPosition /= f;
                            if (reportedPosition < 0 || reportedPosition >= v2.Value.MaxLines)
                                return;

                            if (v2.Value.MaxLines > PreviewYSize)
                                reportedPosition = (int)((double)PreviewYSize / (double)v2.Value.MaxLines * reportedPosition);
                            break;
                        }
                    }
                }
                else
                {
                    // Same mapping with the head's own batch parameters when no job is named.
                    int f = v.Value.BatchParameters.LineHeightInMicrometers;
                    reportedPosition /= f;
                    if (reportedPosition < 0 || reportedPosition >= v.Value.BatchParameters.MaxLines)
                        return;

                    if (v.Value.BatchParameters.MaxLines > PreviewYSize)
                        reportedPosition = (int)((double)PreviewYSize / (double)v.Value.BatchParameters.MaxLines * reportedPosition);
                }

                break;
            }

            if (isFormClosing)
                return;

            //If the row has not been drawn yet and checks if the row is in 
            if (reportedPosition < PreviewYSize && reportedPosition >= 0 && !rowDrawn[reportedPosition])
            {
                // Only rows not yet painted in this sweep are drawn, and only while the preview is
                // enabled.
                if (AppServices.Scan.PreviewEnabled)
                {
                    int bufferPosition = reportedPosition * PreviewXSize * 4;
                    
                    // Sensor columns per preview pixel: 2048 / 512 = 4.
                    double columnToPreviewCoef = (double)MaxPixels / (double)PreviewXSize;

                    // Clear data in pixel line
                    Array.Clear(Buffer, bufferPosition, PreviewXSize * 4);
                    rowDrawn[reportedPosition] = true;

                    if (columnToPreviewCoef > 0.01)
                    {
                        for (int x = 0; x < count; x++)
                        {
                            // Converts X back to a sensor column and then to a preview column: X
                            // 5500 with stepX 5.5 is column 1000, which at coefficient 4 lands in
                            // preview column 250.
                            int columnInPreview = (int)((Points[x].X / stepX) / columnToPreviewCoef);

                            // Bounds check
                            if (columnInPreview < 0 || columnInPreview >= PreviewXSize) continue;

                            columnInPreview = columnInPreview * 4;

                            // Colour follows the point's Y value within minZ to maxZ and is
                            // darkened by intensity over 255, capped at 1.
                            Color c = ColorMap.ValueToColor(Points[x].Y,
                                minZ,
                                maxZ);

                            // Fill pixel from latest Z scan
                            double intens = (double)Points[x].Intensity / 255.0;
                            if (intens > 1) intens = 1;

                            Buffer[bufferPosition + columnInPreview + 3] = 255;  // A
                            Buffer[bufferPosition + columnInPreview] = (byte)(c.R * intens); ;    //R
                            Buffer[bufferPosition + columnInPreview + 1] = (byte)(c.G * intens); ;    //G
                            Buffer[bufferPosition + columnInPreview + 2] = (byte)(c.B * intens); ;    //B

                            // Fill missing preview columns (depending on coef)
                            // This process will smooth the picture as if it had been rescaled
                            if (columnToPreviewCoef < 1)
                            {
                                // With fewer sensor columns than preview pixels, each point is
                                // also written into the next 8 pixels; at the last pixel of the
                                // row the index stops advancing and that pixel is rewritten.
                                for (int j = 0; j < 8; j++)
                                {
                                    if (columnInPreview < PreviewXSize * 4 - 4) columnInPreview += 4;

                                    Buffer[bufferPosition + columnInPreview + 3] = 255;  // A
                                    Buffer[bufferPosition + columnInPreview] = (byte)(c.R * intens); ;    //R
                                    Buffer[bufferPosition + columnInPreview + 1] = (byte)(c.G * intens); ;    //G
                                    Buffer[bufferPosition + columnInPreview + 2] = (byte)(c.B * intens); ;    //B
                                }
                            }
                        }
                    }

                    // Fill missed rows
                    if (reportedPosition > 0)
                    {
                        // If the previous row looks unpainted, judged only by the first byte of
                        // its first and middle pixels, it receives a copy of this row; only one
                        // row back is filled.
                        int prevBufferPosition = (reportedPosition - 1) * PreviewXSize * 4;

                        if (Buffer[prevBufferPosition] == 0 &&
                            Buffer[prevBufferPosition + PreviewXSize / 2 * 4] == 0)
                            for (int x = 0; x < PreviewXSize * 4; x++)
                                Buffer[prevBufferPosition + x] = Buffer[bufferPosition + x];
                    }


                    BitmapUpdated = true;
                }
            }

            if (LastProfile == null)
            {
                List<FsApi.Point> list = new List<FsApi.Point>();
                for (int i = 0; i < count; i++)
                {
                    FsApi.Point point = new FsApi.Point() { X = Points[i].X, Y = Points[i].Y, Intensity = Points[i].Intensity };
                    list.Add(point);
                }
                LastProfile = list;
                LastProfileUpdated = true;
            }
            double final_width = 0;
            // For stitched or multi-sweep scans the sweep index shifts the data by whole sweep
            // widths and the reported width is one sweep; otherwise the width is the full sensor
            // width, MaxPixels × stepX, from final_x.
            if (ScannerRecipe.IsStitchingEnabled || SweepCount > 1)
            { final_x += suggVarChanel * SweepWidth; 
                final_width = final_x + SweepWidth ; 
            }
            else { final_width = final_x + MaxPixels * stepX; }

            // Render it
            if (isFormClosing) return;

            // Every profile that passes the line checks reaches the 3D preview, whether or not a
            // preview row was painted.
            AppServices.Scan.PreviewView.UpdatePointData(Points, count, h, stepX, final_x, final_y, final_height, final_width);
        }

        /// <summary>
        /// Negative percentages are ignored and the previous value is kept.
        /// </summary>
        private void OnSavingProgress(string sensorId, double percentage)
        {
            if (percentage >= 0)
                measurementSavingPercentage = percentage;
        }

        /// <summary>
        /// Returns true only after StartBatchJob succeeds and the view is updated. It returns false
        /// on a pending cancel, no recipe, a job name not found in the first head, an encoder read
        /// failure, a move that fails or is too large, a position that is not reached, or while
        /// closing.
        /// </summary>
        private bool OnBatchJobStarting(string sensorId, string jobName)
        {
            // Cancellation is checked both before and after the job name is stored.
            if (WaitForBatchCancelled)
            {
                scannerLink.CheckScanningStopped();
                ScanStoppedHandler();
                WaitForBatchCancelled = false;
                return false;
            }

            ScannerLink link = scannerLink;

            // Remember the encoder position at the start of the first job
            if (string.IsNullOrEmpty(JobName))
            {
                // An empty JobName means this is the first job since the last reset, so the
                // encoder start value is recorded only then and kept for later jobs.
                iWaitingForRestart = int.MaxValue;
                if (link.IsRotationEnabled() && link.TryReadEncoderValue(out int startValue))
                    iWaitingForRestart = startValue;
            }

            JobName = jobName;

            if (WaitForBatchCancelled)
            {
                scannerLink.CheckScanningStopped();
                ScanStoppedHandler();
                WaitForBatchCancelled = false;
                return false;
            }

            // Each job starts with a cleared preview.
            StartNewSweep();

            if (Recipe == null)
                return false;

            foreach (var v in Recipe.Heads)
            {
                foreach (var job in v.Value.BatchParameters.BatchJobs)
                {
                    if (job.Key != jobName)
                        continue;

                    // With rotation on and a known start value, the axis is moved so the encoder
                    // reads start + HeightToBase: start 1000, current 1200 and HeightToBase 300
                    // give delta 100.
                    if (link.IsRotationEnabled() && iWaitingForRestart != int.MaxValue)
                    {
                        if (!link.TryReadEncoderValue(out int currentValue))
                            return false;

                        int delta = iWaitingForRestart - currentValue + (int)job.Value.HeightToBase;
                        if (Math.Abs(delta) > 1)
                        {
                            if (isFormClosing)
                                return false;

                            AppServices.Logger.Info(string.Format(StringTableLoader.GetString(51333), delta));

                            // Moves above 10000 in magnitude are refused with a message instead of
                            // being driven.
                            if (Math.Abs(delta) > 10000)
                            {
                                MessageBox.Show(StringTableLoader.GetString(51373), "", MessageBoxButton.OK);
                                scannerLink.VerifyFocusDevice("");
                                return false;
                            }

                            if (!link.MoveZAxis(delta, 80000))
                                return false;

                            AppServices.Calibration.RefreshPosition();
                        }

                        // After a fixed 2 s pause the encoder is polled up to 10 times at 100 ms
                        // intervals and must be within 20 of start + HeightToBase with no cancel
                        // pending; these sleeps hold the calling thread for at least 2.1 s.
                        bool positionReached = false;
                        Thread.Sleep(2000);
                        for (int i = 0; i < 10; i++)
                        {
                            if (link.TryReadEncoderValue(out int position) && Math.Abs(position - iWaitingForRestart - job.Value.HeightToBase) < 20 && !WaitForBatchCancelled)
                            {
                                positionReached = true;
                                break;
                            }
                            Thread.Sleep(100);
                        }

                        // Failing to reach the position stops the scan through ScanStoppedHandler
                        // before the message is shown.
                        if (!positionReached)
                        {
                            ScanStoppedHandler();
                            if (isFormClosing)
                                return false;

                            MessageBox.Show(StringTableLoader.GetString(51373), "", MessageBoxButton.OK);
                            scannerLink.VerifyFocusDevice("");
                            return false;
                        }

                        Thread.Sleep(100);
                    }

                    // Only the first job with the matching key is started; the method returns from
                    // inside the loop.
                    if (!link.StartBatchJob(v.Value, job.Value, this))
                        return false;

                    if (isFormClosing)
                        return false;

                    AppServices.Scan.ApplyRecipeToView(job.Value, job.Key);
                    link.VerifyStageDevice("");
                    Thread.Sleep(100);
                    link.VerifyTriggerMode();
                    return true;
                }

                // Only the first head is searched.
                break;
            }

            return false;
        }

        /// <summary>
        /// Resets counts, job and chaining state and the UI after a scan ends or is cancelled. The
        /// last nonzero counts are kept in PointCountAtEnd and LineCountAtEnd, and the preview
        /// buffer is not cleared here.
        /// </summary>
        public void ScanStoppedHandler()
        {
            if (PointCount > 0)
            {
                PointCountAtEnd = PointCount;
                LineCountAtEnd = LineCount;
            }

            HeadRotationResult = double.NaN;
            WaitBatchReady = true;

            PointCount = 0;
            LineCount = 0;
            sweepProfileCount = 0;

            scannerLink.VerifyStageDevice("");

            AppServices.EnableTabWhenIdle();
            AppServices.Scan.ApplyRecipeToView(null, null);

            iWaitingForRestart = int.MaxValue;

            JobName = string.Empty;

            measurementSavingPercentage = 0;

            AppServices.Scan.PreviewView.UpdateChart();

            doingNextScan = false;
            beforeDoingNextScan = null;

            AddedMultilocationOffsets = 0;

            waitingForRecipe = 0;

            AppServices.Image.CancelButtonVisibility = false;
        }

        int lineCountAtEnd;
        long pointCountAtEnd;

        public int LineCountAtEnd
        {
            get { return lineCountAtEnd; }
            set { lineCountAtEnd = value; }
        }
        public long PointCountAtEnd
        {
            get { return pointCountAtEnd; }
            set { pointCountAtEnd = value; }
        }

        /// <summary>
        /// Runs when a batch finishes: records final counts, handles a pending cancel, reads
        /// rotation and Y values from statusCode, calls StartBatch for the first head and moves the
        /// stage, restores encoder and rotation, optionally unloads, resets job state, picks the
        /// result file and may chain the next recipe. Recipe and ScannerRecipe are used without
        /// null checks.
        /// </summary>
        private void OnStatusMessage(string sensorId, string statusCode, string fileList, double httpTime)
        {
            if (PointCount > 0)
            {
                PointCountAtEnd = PointCount;
                LineCountAtEnd = LineCount;
            }

            HeadRotationResult = double.NaN;
            PointCount = 0;
            LineCount = 0;
            sweepProfileCount = 0;

            // A pending cancel runs the full stop handling, but the method then carries on with
            // the rest of the batch end.
            if (WaitForBatchCancelled)
            {
                scannerLink.CheckScanningStopped();
                ScanStoppedHandler();
                WaitForBatchCancelled = false;
            }

            if (isFormClosing)
                return;

            if (httpTime > 0.001)
                AppServices.Logger.Info(string.Format(StringTableLoader.GetString(51314), httpTime));
            
            // statusCode holds ';'-separated 'key value' pairs, and pairs that do not split into
            // exactly two words are skipped. Example: 'Rotate 150; Y_before 1200; Y_after 1350'
            // moves the axis by 150 and gives a head rotation result of 150 when both Y values
            // pass the limit.
            if (statusCode.Length > 1)
            {
                double dd;

                double hp = 0;
                double ld = 0;

                foreach (var z in statusCode.Split(';'))
                {
                    var info = z.Trim().Split(' ');

                    if (info.Length != 2) continue;

                    if (info[0].Trim().StartsWith("Rotate"))
                    {
                        try
                        {
                            dd = 0;

                            dd = double.Parse(info[1], CultureInfo.InvariantCulture);
                            // Rotations of 2000 or more in magnitude are ignored, and the int cast
                            // drops any fraction.
                            if (Math.Abs(dd) < 2000)
                            {
                                // Rotate head axis to initial position

                                var s = (int)dd;

                                scannerLink.MoveZAxis(s, 80000);
                            }
                        }
                        catch (Exception) { continue; }
                    }

                    if (info[0].Trim().StartsWith("Y_before"))
                    {
                        try { hp = double.Parse(info[1], CultureInfo.InvariantCulture); } catch (Exception) { continue; }
                    }

                    if (info[0].Trim().StartsWith("Y_after"))
                    {
                        try { ld = double.Parse(info[1], CultureInfo.InvariantCulture); } catch (Exception) { }
                    }
                }

                // Limits come from the first head, (MaxLines − 10) × EncoderPulseWidth, or
                // 1,000,000 × 4 without heads. Both Y values must be above 0.1 and below that
                // limit for HeadRotationResult to be set.
                long maximumEncoder = 1000000;
                double dataAmountPerMicrometer = 4;

                foreach (var v in Recipe.Heads)
                {
                    maximumEncoder = v.Value.BatchParameters.MaxLines - 10;
                    dataAmountPerMicrometer = v.Value.HeadParameters.EncoderPulseWidth;
                    break;
                }

                double encoderLimit = maximumEncoder * dataAmountPerMicrometer;

                if (hp > 0.1 && ld > 0.1 && hp < encoderLimit && ld < encoderLimit)
                {
                    HeadRotationResult = ld - hp;
                    WaitBatchReady = true;
                }
            }

            ScannerLink link = scannerLink;

            // StartPosY of the first head, with 0 replaced by 350000, is the second coordinate
            // passed to MoveToOffsetPosition.
            int headCenterLine = 0;

            // Stays -1 without heads, which skips the move below.
            int yOffsetFromStart_um = -1;
            foreach (var v in Recipe.Heads)
            {
                link.StartBatch(v.Value, this);
                headCenterLine = v.Value.BatchParameters.StartPosY;
                if (headCenterLine == 0)
                    headCenterLine = 350000;

                if (ScannerRecipe.IsStitchingEnabled)
                {
                    yOffsetFromStart_um = (int)(v.Value.BatchParameters.StartPosSweep * SweepWidth);
                    break;
                }
                else
                {
                    yOffsetFromStart_um = (int)ScannerRecipe.xOffsetForSingleSweep;
                    break;
                }
            }

            if (yOffsetFromStart_um >= 0)
            {
                link.MoveToOffsetPosition(yOffsetFromStart_um, headCenterLine);

                // Waits at most 200 × 50 ms = 10 s for the stage and carries on even if the
                // position is never reported.
                for (int i = 0; i < 200; i++)
                {
                    if (link.IsAtExpectedPosition())
                        break;
                    Thread.Sleep(50);
                }
            }

            // Add back coordinate offset created by zig-zag
            bool shouldRotate = link.SetRotationAngle(ScannerRecipe.RotateAfterMeasurement);
            // With a recorded start value, the axis is moved back so the encoder returns to where
            // the first job began: start 1000 and current 1300 give −300.
            if (link.IsRotationEnabled() && iWaitingForRestart != int.MaxValue && link.TryReadEncoderValue(out var val))
            {
                var dlta = iWaitingForRestart - val;
                if (Math.Abs(dlta) > 1)
                    link.MoveZAndWait(dlta, 80000);
            }

            if (shouldRotate)
            {
                // The rotation is summed so that the end of a recipe chain can undo it.
                AddedMultilocationOffsets += ScannerRecipe.RotateAfterMeasurement;
                AppServices.Calibration.RefreshPosition();
                link.WaitForRotationStop();
            }

            // x1, x2 and x3 select load positions 0, 1 and 2; any other text keeps 0.
            if (ScannerRecipe.isUnloadSampleSelected == true)
            {
                int pos = 0;

                if (ScannerRecipe.UnloadSamplePosition.Equals("x1"))
                {
                    pos = 0;
                }

                if (ScannerRecipe.UnloadSamplePosition.Equals("x2"))
                {
                    pos = 1;
                }

                if (ScannerRecipe.UnloadSamplePosition.Equals("x3"))
                {
                    pos = 2;
                }
                if (isFormClosing) return;
                AppServices.Calibration.MoveToLoadPosition(pos);
            }

            link.VerifyStageDevice("");

            if (isFormClosing)
                return;

            AppServices.EnableTabWhenIdle();
            AppServices.Scan.ApplyRecipeToView(null, null);

            iWaitingForRestart = int.MaxValue;
            // Called after the reset, it clears the preview, or runs the stop handling again if a
            // cancel is pending.
            StartNewSweep();

            JobName = string.Empty;

            measurementSavingPercentage = 0;

            if (isFormClosing)
                return;

            AppServices.Scan.PreviewView.UpdateChart();

            // The result file is the first name containing _LJX_, otherwise the first containing
            // _UAI_, otherwise null.
            var files = fileList.Split(';');
            LatestFile = null;
            foreach (var l in files)
            {
                if (l.Contains("_LJX_"))
                {
                    LatestFile = l;
                    break;
                }
            }

            if (LatestFile == null)
            {
                foreach (var l in files)
                {
                    if (l.Contains("_UAI_"))
                    {
                        LatestFile = l;
                        break;
                    }
                }
            }

            if (ScannerRecipe?.OpenWithType != OpenWithType.None)
            {
                if (isFormClosing)
                    return;
                AppServices.OpenRecipe(ScannerRecipe, files);

            }

            // A chain continues only when a next recipe is named and the option is set, and, with
            // WaitBetweenMeasurements on, only if the user answers Yes.
            bool startNextMeasurement = ScannerRecipe?.SelectedNextRecipe != null && ScannerRecipe.IsStartNextMeasurementSelected;

            if (isFormClosing) return;

            // Asks for confirmation if the setting is turned on.
            if (startNextMeasurement && AppServices.Settings.WaitBetweenMeasurements)
            {
                string recipepath = Path.GetFileNameWithoutExtension(ScannerRecipe?.SelectedNextRecipe);

                if (MessageService.Show(StringTableLoader.GetString(52200) + recipepath + StringTableLoader.GetString(52124), StringTableLoader.GetString(52114), new FSMessageBoxOptions() { Style = FSMessageBoxStyle.YesNo, Severity = FSMessageSeverity.Question, SpecialOption = FSMessageBoxSpecialOption.DontShowAgainCheckbox }) != FSMessageBoxResult.Yes)
                    startNextMeasurement = false;
            }

            // Start the next measurement here.
            if (startNextMeasurement)
            {
                // The recipe path in effect when the chain began is stored once and kept through
                // later links.
                if (beforeDoingNextScan == null)
                    beforeDoingNextScan = string.Copy(AppServices.Settings.RecipePath);
                if (isFormClosing) return;
                AppServices.Scan.ScheduleRecipeSave();
                doingNextScan = true;
                waitingForRecipe++;
                AppServices.Logger.Info(string.Format(StringTableLoader.GetString(52133), waitingForRecipe));

            }
            else
            {
                // When a chain ends, the rotations added during it are reversed if their sum
                // exceeds 0.009 in magnitude, and the original recipe path is scheduled again.
                if (doingNextScan)
                {
                    // Go back to the previous head rotation
                    if (Math.Abs(AddedMultilocationOffsets) > 0.009)
                        link.SetRotationAngle(-1 * AddedMultilocationOffsets);
                    if (isFormClosing)
                        return;
                    AppServices.Scan.ScheduleRecipePath(beforeDoingNextScan);
                }
                doingNextScan = false;
                beforeDoingNextScan = null;

                AddedMultilocationOffsets = 0;
                waitingForRecipe = 0;
            }

            WaitBatchReady = true;
        }


        /// <summary>
        /// Reads the sensor type into the static SensorType; on failure it sets -1 and returns
        /// false, which stops SetCallBacks.
        /// </summary>
        bool EstablishActiveSensor()
        {
            var s = CreateApi(out string sensorId).GetParameter(sensorId, "SensorType", out SensorType);

            if (s != CameraStatusCode.Ok)
            {
                SensorType = -1;
                return false;
            }
            SensorTypeHighSpeed = (SensorType == 1220 || SensorType == 1620) ? true : false;
            return true;
        }

        void ReadFirmwareVersion()
        {
            if (CreateApi(out string sensorId).GetDeviceVersion(sensorId, out CameraFirmwareVersion) != CameraStatusCode.Ok)
                CameraFirmwareVersion = StringTableLoader.GetString(52059);
        }

        /// <summary>
        /// Replaces stepX only when the camera resolution exceeds 0.01 in magnitude, since
        /// GetCameraResolutionX returns 0 on failure.
        /// </summary>
        public void SetStepX()
        {
            var res = GetCameraResolutionX();

            if (Math.Abs(res) > 0.01)
                stepX = res;
        }

        static float GetCameraResolutionX()
        {
            var result = CreateApi(out string sensorId).GetParameter(sensorId, "CalibratedXYResolution", out float val);

            if (result == CameraStatusCode.Ok && Math.Abs(val) > 0.01)
                return val;
            else
                return 0;
        }

        /// <summary>
        /// Returns whether the query succeeded; the support answer comes back through val.
        /// </summary>
        public static bool GetParameterSupport(string parameter, out bool val)
        {
            var result = CreateApi(out string sensorId).GetParameterSupport(sensorId, parameter, out val);
            return result == CameraStatusCode.Ok;
        }

        /// <summary>
        /// Output path of the first head, or an empty string without a recipe or heads.
        /// </summary>
        public string GetDataPath()
        {
            if (Recipe == null)
                return "";

            foreach (var v in recipe.Heads)
                return v.Value.FileOutput.Path;

            return "";
        }

        /// <summary>
        /// Returns the support answer without checking the query status.
        /// </summary>
        public static bool IsParameterSupported(string parameterName)
        {
            CreateApi(out string s).GetParameterSupport(s, parameterName, out bool val2);
            return val2;
        }

        /// <summary>
        /// Returns 0 when the sensor rejects the request.
        /// </summary>
        public static int GetMaxFps(int height)
        {
            var result = CreateApi(out string s).AdjustRoiAndFps(s, 7, height, out int val);
            return result == CameraStatusCode.Ok ? val : 0;
        }

        /// <summary>
        /// Creates a new FsApi on every call and names the sensor at index 0, read into a
        /// 100-character buffer; FindZeroCrossingLine repeats the same steps inline.
        /// </summary>
        static FsApi CreateApi(out string sensorId)
        {
            FsApi api = new FsApi();
            StringBuilder name = new StringBuilder(100);
            PilotCoreApi.GetSensorId(0, name, name.Capacity);
            sensorId = name.ToString();
            return api;
        }

        /// <summary>
        /// Fixed range per SensorType; 1600 and 1620 share a value, and unknown types, including -1
        /// after a failed read, give 0.
        /// </summary>
        public static int GetRangeMax()
        {
            switch (SensorType)
            {
                case 401:
                    return 1100;

                case 1200: 
                    return 2800;

                case 1201:
                    return 3000;

                case 1220:
                    return 3000;

                case 1600:
                case 1620:
                    return 5500;
            }
	  
            return 0;
        }

        /// <summary>
        /// Serial number of sensor 0; the query status is not checked.
        /// </summary>
        internal string GetSerialNumber2()
        {
            CreateApi(out string s1).GetSerialNumber(s1, out string ret);
            return ret;
        }
    }
}
