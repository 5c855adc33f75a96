using OblaRa.FsApiNet.Model;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.Model;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Shared controller link: the connection, the last known device info and the auto-focus phase
/// flags all live in this one instance.
/// </summary>
internal class ScannerLink : DeviceBase
{
    /// <summary>
    /// Set by SendControlData to the lowest of several frame-rate limits, then turned into the
    /// SCANSPEED value by ClampPulseRate.
    /// </summary>
    public double FeedRate;
    private TcpClient client;
    /// <summary>
    /// Set by any failed reply check and cleared only when SetScanParameters or SendControlData
    /// completes; while it is set IsConnected is false, but SendCommand still sends.
    /// </summary>
    private bool communicationError;
    /// <summary>
    /// Target recorded by MoveToPosition for IsAtExpectedPosition; set to -1 once confirmed so
    /// later checks skip the X comparison.
    /// </summary>
    private int expectedPositionX;
    /// <summary>
    /// Target Y recorded by MoveToPosition; IsAtExpectedPosition compares it on every call.
    /// </summary>
    private int expectedPositionY;
    /// <summary>
    /// True only when the VERSION reply in ReadDeviceInfo starts with "OK: "; Z moves, Zstop and
    /// SetRotationMode refuse to run while it is false, and CheckIdleState clears it.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// Last control mode sent with CONTROL; SetRotationMode sends nothing when asked for the mode
    /// already recorded here.
    /// </summary>
    private bool isController;
    private string cameraType;
    private string cameraVersion;
    private bool rotationEnabled;
    private bool rotationAvailable;
    private bool searchingSurface;
    /// <summary>
    /// Auto-focus phases driven by ProcessFrame: searchingSurface, then approachingSurface, then
    /// focusing, then centering (centering only in _285um mode); zMoving marks a Z move started by
    /// that sequence.
    /// </summary>
    private bool approachingSurface;
    private bool zMoving;
    private bool focusing;
    private bool centering;
    /// <summary>
    /// Set by Close; from then on SendCommand returns an empty string without sending, and
    /// IsAtExpectedPosition reports true.
    /// </summary>
    private bool closed;
    private string identification;
    private object firmwareVersion;
    private bool scanning;
    /// <summary>
    /// Stage parameter values read before auto-focus overwrites them; StopAutoFocus writes them
    /// back and nulls both lists, and Initialize does nothing while either is non-null.
    /// </summary>
    private List<KeyValuePair<string, double>> savedDoubleParameters;
    private List<KeyValuePair<string, int>> savedIntParameters;
    private ScanMode scanMode;
    private static ScannerLink instance;

    public static ScannerLink GetInstance()
    {
        // Created on the first call and returned on every later one.
        return instance ?? (instance = new ScannerLink());
    }

    /// <summary>
    /// Closes the socket only when IsConnected holds, which also requires no communication error
    /// and no prior Close.
    /// </summary>
    ~ScannerLink()
    {
        if (IsConnected())
            client?.Close();
    }

    public void Close()
    {
        // Only flags change here; the socket stays open, but every later SendCommand returns an
        // empty string at once.
        closed = true;
        rotationEnabled = false;
        rotationAvailable = false;
        initialized = false;
    }

    public bool IsRotationEnabled()
    {
        return rotationEnabled;
    }

    public bool IsRotationAvailable()
    {
        return rotationAvailable;
    }

    public int ScanAreaOffsetX
    {
        // The offset follows the static Scanner.SensorType: 401, 1220, 1600 and 1620 have their
        // own settings, and any other type, e.g. 1200 or 400, falls back to the 1200 setting.
        get
        {
            switch (Scanner.SensorType)
            {
                case 401:
                    return AppServices.Settings.ScanningAreaOffset_401X;
                case 1220:
                    return AppServices.Settings.ScanningAreaOffset_1220X;
                case 1600:
                    return AppServices.Settings.ScanningAreaOffset_1600X;
                case 1620:
                    return AppServices.Settings.ScanningAreaOffset_1620X;
                default:
                    return AppServices.Settings.ScanningAreaOffset_1200X;
            }
        }
    }

    public int ScanAreaOffsetY
    {
        // Same sensor-type selection as ScanAreaOffsetX, for the Y settings.
        get
        {
            switch (Scanner.SensorType)
            {
                case 401:
                    return AppServices.Settings.ScanningAreaOffset_401Y;
                case 1220:
                    return AppServices.Settings.ScanningAreaOffset_1220Y;
                case 1600:
                    return AppServices.Settings.ScanningAreaOffset_1600Y;
                case 1620:
                    return AppServices.Settings.ScanningAreaOffset_1620Y;
                default:
                    return AppServices.Settings.ScanningAreaOffset_1200Y;
            }
        }
    }

    private Logger Log
    {
        get
        {
            return AppServices.Logger;
        }
    }

    public bool StartBatch(Recipe recipe, Scanner scanner)
    {
        int sweepCount = recipe.BatchParameters.SweepCount;
        // The cast makes the product long, so MaxLines 100000 at 50 µm gives 5,000,000 µm without
        // int overflow.
        long scanLength = recipe.BatchParameters.MaxLines * (long)recipe.BatchParameters.LineHeightInMicrometers;
        int heightInMicrometers = recipe.BatchParameters.LineHeightInMicrometers;
        this.cameraVersion = scanner.CameraFirmwareVersion;
        int sweeps = sweepCount;
        // Adds half a line to the scan length: 1000 lines of 20 µm give 20000 + 10 = 20010.
        long lineLength = scanLength + (long)(recipe.BatchParameters.LineHeightInMicrometers / 2);
        int lineHeight = heightInMicrometers;
        // StartPosSweep is a fraction of a sweep, e.g. 1.5 × SweepWidth 4000 = 6000, truncated to
        // int.
        int sweepPosition = (int)(recipe.BatchParameters.StartPosSweep * scanner.SweepWidth);
        int startPosY = recipe.BatchParameters.StartPosY;
        HeadParameters headParameters = recipe.HeadParameters;
        // This calibration value is passed as SendControlData's angle argument, where it goes
        // through the cosine that sets jitterpitch.
        double zBegin = ScannerLink.GetZMovementBeginPosition(recipe);
        // Extra lines at start and end are sent in micrometers, e.g. 5 extra lines × 20 µm = 100.
        return this.SendControlData(scanner, sweeps, lineLength, recipe.BatchParameters.ExtraLinesStart * recipe.BatchParameters.LineHeightInMicrometers, recipe.BatchParameters.ExtraLinesEnd * recipe.BatchParameters.LineHeightInMicrometers, sweepPosition, startPosY, headParameters, lineHeight, zBegin);
    }

    private static double GetZMovementBeginPosition(Recipe recipe)
    {
        // Returns 0.0 when no Z calibration path is set or the derived calibration.json file does
        // not exist.
        if (!string.IsNullOrEmpty(recipe.BatchParameters.SystemCalibrationZ))
        {
            // The value is read from calibration.json in the same place as the Z calibration file,
            // found by replacing the file name in the path.
            string path = recipe.BatchParameters.SystemCalibrationZ.Replace("calibration_z.json", "calibration.json");
            if (File.Exists(path))
            {
                // Json.NET turns the text into a JSON object through dynamic, and its
                // ZMovementBeginPOS member is converted to double on return.
                dynamic calibration = JsonConvert.DeserializeObject(File.ReadAllText(path));
                return calibration["ZMovementBeginPOS"];
            }
        }
        return 0.0;
    }

    public bool SetScanParameters(int ccr, int right, int left, int up, int down, float headPosition)
    {
        // Eight commands are sent in a fixed order under one lock; the first reply without "OK"
        // stops the sequence, sets communicationError and returns false, and only a full run
        // clears the flag.
        lock (this.syncRoot)
        {
            // Setter commands end with a carriage return; any reply that contains "OK" anywhere
            // counts as acceptance.
            string command = "ccr_no " + ccr.ToString() + "\r";
            string reply = this.SendCommand(command);
            this.Log.Info(string.Format("CCR value set to {0}.", ccr));
            if (!reply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetCCR] - Response was '" + reply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            command = "right " + right.ToString() + "\r";
            reply = this.SendCommand(command);
            if (!reply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetCCR] - Response was '" + reply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            command = "left " + left.ToString() + "\r";
            reply = this.SendCommand(command);
            if (!reply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetCCR] - Response was '" + reply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            command = "up " + up.ToString() + "\r";
            reply = this.SendCommand(command);
            if (!reply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetCCR] - Response was '" + reply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            command = "down " + down.ToString() + "\r";
            reply = this.SendCommand(command);
            if (!reply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetCCR] - Response was '" + reply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            // The log shows headPosition divided by 10000, but OUT4 receives the raw value: 25000
            // is logged as 2.5 and sent as 25000.
            this.Log.Info(string.Format("Head position updated to {0} µm.", headPosition / 10000f));
            command = string.Format("OUT4 {0}\r", headPosition);
            reply = this.SendCommand(command);
            if (!reply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetCCR] - Response was '" + reply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            // The same MotorAcceleration setting feeds both ACCEL1 and FnDecel 1.
            int accelerationSpeed = AppServices.Settings.MotorAcceleration;
            command = string.Format("ACCEL1 {0}\r", accelerationSpeed);
            reply = this.SendCommand(command);
            if (!reply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetCCR] - Response was '" + reply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            command = string.Format("FnDecel 1 {0}\r", accelerationSpeed);
            reply = this.SendCommand(command);
            if (!reply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetCCR] - Response was '" + reply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            this.communicationError = false;
        }
        return true;
    }

    private bool SendControlData(
      Scanner scanner,
      int sweepCount,
      long lineLength,
      int extraStart,
      int extraEnd,
      int sweepPosition,
      int startY,
      HeadParameters headParameters,
      int lineHeight,
      double angle)
    {
        // Sends alloc, linepitch, scanpos, linestart, jitterpitch, SCANSPEED, JITTERSPEED and
        // FnDecel 0 in this order; the first reply without "OK" aborts the rest and sets
        // communicationError.
        lock (this.syncRoot)
        {
            string command = "alloc " + sweepCount.ToString() + "\r";
            string allocReply = this.SendCommand(command);
            this.Log.Info(string.Format("Number of lines set to {0}.", sweepCount));
            if (!allocReply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetControlData] - Response was '" + allocReply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            // The pitch covers the whole travel including both extra margins: 20010 + 100 + 60 =
            // 20170.
            command = "linepitch " + (lineLength + (long)extraStart + (long)extraEnd).ToString() + "\r";
            string pitchReply = this.SendCommand(command);
            if (!pitchReply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetControlData] - Response was '" + pitchReply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            this.Log.Info(string.Format("Sweep width set to {0} pixels.", scanner.SweepWidth));
            // Without stitching, the recipe's sweep position is replaced by the fixed single-sweep
            // X offset.
            if (!scanner.ScannerRecipe.IsStitchingEnabled)
                sweepPosition = (int)scanner.ScannerRecipe.xOffsetForSingleSweep;
            // Machine X is the recipe position plus the sensor-type scan-area offset, e.g. 6000 +
            // 1500 = 7500.
            int scanPosition = sweepPosition + this.ScanAreaOffsetX;
            command = "scanpos " + scanPosition.ToString() + "\r";
            string scanPosReply = this.SendCommand(command);
            if (!scanPosReply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetControlData] - Response was '" + scanPosReply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            // A zero or negative start Y falls back to 350000, the same base that MoveToPosition
            // uses as its Y ceiling.
            if (startY <= 0)
                startY = 350000;
            // Start line = start Y + Y offset + extra start margin, e.g. 100000 + 500 + 100 =
            // 100600.
            int lineStart = startY + this.ScanAreaOffsetY;
            lineStart += extraStart;
            command = "linestart " + lineStart.ToString() + "\r";
            string lineStartReply = this.SendCommand(command);
            if (!lineStartReply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetControlData] - Response was '" + lineStartReply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            // Degrees to radians. jitterpitch is SweepWidth / cos(angle), truncated, so 0° sends
            // SweepWidth and 60° sends twice SweepWidth.
            double radians = angle * 3.14159265 / 180.0;
            command = "jitterpitch " + ((int)(scanner.SweepWidth / Math.Cos(radians))).ToString() + "\r";
            string jitterReply = this.SendCommand(command);
            if (!jitterReply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetControlData] - Response was '" + jitterReply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            // FeedRate is the minimum of three limits: the sensor frame rate, the LED pulse limit,
            // and that pulse limit divided by PulseCurrentMiddle.
            this.FeedRate = ScannerLink.CalculateMaxFrameRate(headParameters, false);
            double pulseDelay = ScannerLink.GetPulseDelay(headParameters);
            this.FeedRate = Math.Min(pulseDelay, this.FeedRate);
            // With a pulse limit of 800 and PulseCurrentMiddle 2 this limit is 400; a
            // PulseCurrentMiddle below 1 makes it larger than the pulse limit, so it has no
            // effect.
            double currentLimit = pulseDelay * 1.0 / headParameters.PulseCurrentMiddle;
            this.FeedRate = Math.Min(currentLimit, this.FeedRate);
            // Lines under 10 µm slow the motor by a further settings margin, floored at a factor
            // of 0.1; a margin of 0.3 turns 400 into 280.
            if (lineHeight < 10)
            {
                double factor = 1.0 - AppServices.Settings.MotorMarginExtraForSmallSteps;
                if (factor < 0.1)
                    factor = 0.1;
                this.FeedRate *= factor;
            }
            // Pulses per line are lineHeight/1000 × FeedRate × 10000, capped at MaxPulseRate; the
            // log shows them divided by 10000.
            double pulseRate = ScannerLink.ClampPulseRate((double)lineHeight, this.FeedRate, out bool _);
            this.Log.Info(string.Format("Pulses between lines {0}, motor speed is {1}.", pulseRate / 10000.0, this.FeedRate));
            command = string.Format("SCANSPEED {0}\r", pulseRate);
            string reply = this.SendCommand(command);
            if (!reply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetControlData] - Response was '" + reply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            // JITTERSPEED and FnDecel 0 both use the motor acceleration setting, as the scan-axis
            // commands in SetScanParameters do.
            int decelerationSpeed = AppServices.Settings.MotorAcceleration;
            command = string.Format("JITTERSPEED {0}\r", decelerationSpeed);
            reply = this.SendCommand(command);
            if (!reply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetControlData] - Response was '" + reply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            command = string.Format("FnDecel 0 {0}\r", decelerationSpeed);
            reply = this.SendCommand(command);
            if (!reply.Contains("OK"))
            {
                this.Log.Error("[Camera][SetControlData] - Response was '" + reply + "' instead of 'OK' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            this.communicationError = false;
            return true;
        }
    }

    internal bool StartBatchJob(Recipe recipe, BatchJobsRecipe job, Scanner scanner)
    {
        // The job's own line count and height set its length; the long cast keeps the product from
        // overflowing.
        long heightInMicrometers = job.MaxLines * (long)job.LineHeightInMicrometers;
        // Here the half line is integer-divided before widening, so a 15 µm line adds 7.
        long lineLength = heightInMicrometers + job.LineHeightInMicrometers / 2;
        // The job's sweep offset is added to the recipe's before scaling, e.g. (0.5 + 1.0) × 4000
        // = 6000.
        int sweepPosition = (int)((job.StartPosSweep + recipe.BatchParameters.StartPosSweep) * scanner.SweepWidth);
        // The job's start Y is subtracted from the recipe's start Y; a result of zero or less is
        // replaced by 350000 in SendControlData.
        int startPosY = recipe.BatchParameters.StartPosY - job.StartPosY;
        HeadParameters headParameters = job.HeadParameters;
        // The head settings come from the job, but the Z begin value still comes from the recipe's
        // calibration.
        double zBegin = ScannerLink.GetZMovementBeginPosition(recipe);
        return this.SendControlData(scanner, job.SweepCount, lineLength, job.ExtraLinesStart * job.LineHeightInMicrometers, job.ExtraLinesEnd * job.LineHeightInMicrometers, sweepPosition, startPosY, headParameters, job.LineHeightInMicrometers, zBegin);
    }

    public static double ClampPulseRate(double lineHeight, double feedRate, out bool clamped)
    {
        // Example: a 20 µm line at 5000 frames/s gives 100 and then 1,000,000 pulses. A 100 µm
        // line at 6000 gives 6,000,000, which is capped to 5,000,000 with clamped set to true.
        double speed = lineHeight / 1000.0 * feedRate;
        double pulseRate = 10000.0 * speed;
        if (pulseRate > (double)ScannerLink.MaxPulseRate)
        {
            pulseRate = (double)ScannerLink.MaxPulseRate;
            clamped = true;
            return pulseRate;
        }
        clamped = false;
        return pulseRate;
    }

    public static double GetPulseDelay(HeadParameters headParameters)
    {
        // The margin is 1 minus MotorMargin, never below 0.1, so a margin setting of 0.95 still
        // leaves 10 % of the rate.
        double margin = 1.0 - AppServices.Settings.MotorMargin;
        if (margin < 0.1)
            margin = 0.1;
        float pulseWidth = headParameters.LedPulseWidth;
        // Pulse widths above 1999 get 500 added before the rate is computed, so 2000 becomes 2500.
        if (pulseWidth > 1999f)
            pulseWidth += 500f;
        double rate;
        // Rate = 1,000,000 / (width + 30) on high-speed sensors, or / (width + 100) otherwise. A
        // width of 1000 on a standard sensor with margin 0.9 gives 909.09 × 0.9 ≈ 818.2.
        if (Scanner.SensorTypeHighSpeed)
            rate = 1000000f / (pulseWidth + 30f);
        else
            rate = 1000000f / (pulseWidth + 100f);
        return rate * margin;
    }

    public static double CalculateMaxFrameRate(HeadParameters headParameters, bool search)
    {
        // Uses the same margin floor of 0.1 as GetPulseDelay.
        double margin = 1.0 - AppServices.Settings.MotorMargin;
        if (margin < 0.1)
            margin = 0.1;
        double rate;
        if (Scanner.SensorTypeHighSpeed)
        {
            double fps = 25000.0;
            if (search)
            {
                // Search mode steps down from 25000 in steps of 10 until 1,218,750 / candidate
                // exceeds the ROI height; a height of 100 stops at 12180. If no candidate above
                // 100 qualifies, fps stays at 25000.
                for (double candidate = fps; candidate > 100.0; candidate -= 10.0)
                {
                    if (1250000.0 * (0.975 / candidate) > headParameters.SensorRoi.Height)
                    {
                        fps = candidate;
                        break;
                    }
                }
            }
            else
                fps = Scanner.GetMaxFps(headParameters.SensorRoi.Height);
            // A high-speed rate below 10 frames/s is raised to 10 before the margin is applied.
            if (fps < 10.0)
                fps = 10.0;
            rate = fps * margin;
        }
        else
        {
            // Standard sensors: rate = 1,000,000 / (32.589 + 2.7158 × ROI height); a height of 100
            // gives about 3287.6 before the margin.
            double readoutTime = 2.715789528 * headParameters.SensorRoi.Height;
            rate = 1000000.0 / (32.58947368 + readoutTime);
            rate *= margin;
        }
        // Every path is capped at the MaxImagingFrequency setting.
        if (rate > AppServices.Settings.MaxImagingFrequency)
            rate = AppServices.Settings.MaxImagingFrequency;
        return rate;
    }

    public bool VerifyFocusDevice(string description = "")
    {
        // Refuses without a connection, which includes a pending communication error, so any
        // earlier failed reply makes this return false until a full SetScanParameters or
        // SendControlData run clears the error.
        if (!this.IsConnected())
        {
            this.Log.Error("[Camera][WaitForZMovementEnd] - Camera is not connected ");
            return false;
        }
        lock (this.syncRoot)
        {
            // Polls once, without a loop; a reply without "YES" counts as failure and sets
            // communicationError. The description is only written to the debug log.
            string command = "Zmov ?";
            string reply = this.SendCommand(command);
            this.Log.Info("Wating for Z movment end...");
            if (!string.IsNullOrEmpty(description))
                this.Log.Debug(string.Format("   Ignoire description: {0}", description));
            if (!reply.Contains("YES"))
            {
                this.Log.Error("[Camera][WaitForZMovementEnd] - Response was '" + reply + "' instead of 'YES' when sending '" + command);
                this.communicationError = true;
                return false;
            }
        }
        return true;
    }

    public bool VerifyStageDevice(string description = "")
    {
        if (!this.IsConnected())
        {
            this.Log.Error("[Camera][WaitForLineMovementEnd] - Camera is not connected ");
            return false;
        }
        lock (this.syncRoot)
        {
            // Same single poll as VerifyFocusDevice, using the line-axis query.
            string command = "LINEMOV ?";
            string reply = this.SendCommand(command);
            this.Log.Info("Wating for line movment end...");
            if (!string.IsNullOrEmpty(description))
                this.Log.Debug(string.Format("   Ignoire description: {0}", description));
            if (!reply.Contains("YES"))
            {
                this.Log.Error("[Camera][WaitForLineMovementEnd] - Response was '" + reply + "' instead of 'YES' when sending '" + command);
                this.communicationError = true;
                return false;
            }
        }
        return true;
    }

    public bool VerifyTriggerMode()
    {
        // Refuses while disconnected or while the scanning flag is still set.
        if (!this.IsConnected() || this.scanning)
        {
            this.Log.Error("[Camera][StartScan] flagReadInputTriggers " + (this.scanning ? "true" : "false"));
            return false;
        }
        // When rotation is configured as the trigger, the scan starts with STARTMODE 0 and ROT
        // instead of "start".
        if (AppServices.Settings.RotationAsTrigger)
            return this.StartRotation();
        lock (this.syncRoot)
        {
            string command = "start";
            string reply = this.SendCommand(command);
            this.Log.Info("Starting...");
            // Success requires this exact phrase in the reply, not "OK".
            if (!reply.Contains("Entered the scanning state"))
            {
                this.Log.Error("[Camera][StartScan] - Response was '" + reply + "' instead of 'Entered the scanning state' when sending '" + command);
                this.communicationError = true;
                return false;
            }
        }
        return true;
    }

    public bool ValidateLinkState()
    {
        if (!this.IsConnected())
        {
            this.Log.Error("[Camera][BreakScan] - Camera is not connected ");
            return false;
        }
        lock (this.syncRoot)
        {
            // Sends STOP and sets the scanning flag from whether the reply contains "Stop scanning
            // state"; a mismatch also sets communicationError.
            string command = "STOP";
            string reply = this.SendCommand(command);
            this.Log.Info("Stopping...");
            if (!reply.Contains("Stop scanning state"))
            {
                this.Log.Error("[Camera][BreakScan] - Response was '" + reply + "' instead of 'Stop scanning state' when sending '" + command);
                this.communicationError = true;
                this.scanning = true;
                return false;
            }
            this.scanning = false;
            this.Log.Error(StringTableLoader.GetString(54030) + reply + "' instead of 'Stop scanning state' when sending '" + command);
        }
        return this.scanning;
    }

    public bool CheckScanningStopped()
    {
        if (!this.IsConnected())
        {
            this.Log.Error("[Camera][Disconnect] - Camera is not connected ");
            return false;
        }
        lock (this.syncRoot)
        {
            // SHUTDOWN must be answered with "MasterShutdown"; only then is the scanning-stopped
            // indicator in the image view shown.
            string command = "SHUTDOWN";
            string reply = this.SendCommand(command);
            this.Log.Info("Disconnecting");
            if (!reply.Contains("MasterShutdown"))
            {
                this.Log.Error("[Camera][Disconnect] - Response was '" + reply + "' instead of 'MasterShutdown' when sending '" + command);
                this.communicationError = true;
                return false;
            }
            this.Log.Error("Disconnected received: " + reply + "' instead of 'MasterShutdown' when sending '" + command);
        }
        AppServices.Image.ScanningStoppedVisibility = true;
        return true;
    }

    public bool IsConnected()
    {
        // All four must hold: a client exists, its socket reports connected, no reply check has
        // failed since the last full parameter run, and Close has not been called.
        return this.client != null && this.client.Connected && (!this.communicationError && !this.closed);
    }

    public bool MoveToOffsetPosition(int x, int y)
    {
        // Adds the sensor-type offsets, so clamping in MoveToPosition then applies to the machine
        // coordinates.
        return this.MoveToPosition(x + this.ScanAreaOffsetX, y + this.ScanAreaOffsetY);
    }

    public bool MoveToPosition(int x, int y)
    {
        if (!this.IsConnected())
        {
            this.Log.Error("[Camera][SetSensorOffset] - Camera is not connected ");
            return false;
        }
        // Y is clamped into [0, 350000 + offsetY] and X into [offsetX, 230000]; with offsetX 1500,
        // x = -10 becomes 1500.
        if (y < 0)
            y = 0;
        if (y > 350000 + this.ScanAreaOffsetY)
            y = 350000 + this.ScanAreaOffsetY;
        if (x < this.ScanAreaOffsetX)
            x = this.ScanAreaOffsetX;
        if (x > 230000)
            x = 230000;
        this.Log.Info(string.Format("Sensor position set to X {0}, Y {1}.", x, y));
        lock (this.syncRoot)
        {
            // The current X is queried before moving, and only its "OK" is checked; the value is
            // not used.
            string command = "XPOS ?";
            string xReply = this.SendCommand(command);
            if (!this.ValidateResponse(xReply, command))
                return false;
            // Targets are stored before each move is sent, so IsAtExpectedPosition still compares
            // against them if a later command fails.
            this.expectedPositionX = x;
            command = "XPOS " + x.ToString() + "\r";
            xReply = this.SendCommand(command);
            if (!this.ValidateResponse(xReply, command))
                return false;
            this.expectedPositionY = y;
            command = "YPOS " + y.ToString() + "\r";
            string yReply = this.SendCommand(command);
            if (!this.ValidateResponse(yReply, command))
                return false;
            // The sequence ends with GetErr, whose reply only needs to contain "OK" here;
            // IsAtExpectedPosition parses the same reply's value.
            command = "GetErr\r";
            string errorReply = this.SendCommand(command);
            if (!this.ValidateResponse(errorReply, command))
                return false;
        }
        return true;
    }

    public bool TryReadPositionX(out int position)
    {
        lock (this.syncRoot)
        {
            string command = "XPOS ?";
            // A reply such as "OK 1234\r" parses to 1234; a parse failure forces 0 and false.
            if (!this.TryQueryInt(command, out position))
            {
                this.Log.Error("[Camera][GetSensorOffsetX] - Response was '" + command + "' instead of 'OK'");
                position = 0;
                return false;
            }
        }
        // The controller's X value is negated, the same sign convention IsAtExpectedPosition uses
        // when it expects -expectedPositionX.
        position *= -1;
        return true;
    }

    public bool TryReadPositionY(out int position)
    {
        lock (this.syncRoot)
        {
            string command = "YPOS ?";
            if (!this.TryQueryInt(command, out position))
            {
                this.Log.Error("[Camera][GetSensorOffsetY] - Response was '" + command + "' instead of 'OK'");
                position = 0;
                return false;
            }
        }
        return true;
    }

    public bool TryReadEncoderValue(out int position)
    {
        lock (this.syncRoot)
        {
            // Reads the Z encoder count used by WaitForZSettled.
            string command = "ZMOVPOS ?";
            if (!this.TryQueryInt(command, out position))
            {
                this.Log.Error("[Camera][GetZPosition] - Response was '" + command + "' instead of 'OK'");
                position = 0;
                return false;
            }
        }
        return true;
    }

    public bool IsAtExpectedPosition()
    {
        // Once Close has been called, the position always counts as reached.
        if (this.closed)
            return true;
        lock (this.syncRoot)
        {
            string command = "GetErr";
            // X is only checked while a target is pending. For a target of 12000 the second field
            // of the GetErr reply must parse to -12000; a match sets the target to -1 so later
            // calls check only Y.
            if (this.expectedPositionX >= 0)
            {
                string reply = this.SendCommand(command);
                this.Log.Debug(reply);
                string[] fields = reply.Split(' ');
                if (fields.Length < 2)
                    return false;
                int expected = -1 * this.expectedPositionX;
                int actual;
                if (!int.TryParse(fields[1], out actual) || expected != actual)
                {
                    this.Log.Debug(string.Format("Read error diff! sent=xpos {0} recv={1}", expected, fields[1]));
                    return false;
                }
                this.expectedPositionX = -1;
            }
        }
        // Y is checked on every call through GETYPOS, in a separate lock, so other commands can
        // run between the X and Y checks.
        lock (this.syncRoot)
        {
            string command = "GETYPOS";
            string reply = this.SendCommand(command);
            this.Log.Debug(reply);
            string[] fields = reply.Split(' ');
            if (fields.Length < 2)
                return false;
            int expected = this.expectedPositionY;
            int actual;
            if (!int.TryParse(fields[1], out actual) || expected != actual)
            {
                this.Log.Debug(string.Format("Read error diff! sent=xpos {0} recv={1}", expected, fields[1]));
                return false;
            }
        }
        return true;
    }

    public bool SetRotationMode(bool controlled)
    {
        // Asking for the mode already recorded returns true at once, even before initialization.
        if (this.isController == controlled)
            return true;
        if (!this.initialized)
        {
            this.Log.Error("[Camera][IsController] - Camera not initialized ");
            return false;
        }
        // The new mode is recorded before the command is sent.
        this.isController = controlled;
        string command;
        if (controlled)
        {
            this.Log.Info("Control by master...");
            command = "CONTROL =1";
        }
        else
        {
            this.Log.Info("Control by GUI...");
            command = "CONTROL =0";
        }
        lock (this.syncRoot)
        {
            if (!this.ValidateResponse(this.SendCommand(command), command))
                return false;
            // Taking master control sends two more commands from the string table, each of which
            // must be answered with "OK".
            if (controlled)
            {
                command = StringTableLoader.GetString(54563);
                if (!this.ValidateResponse(this.SendCommand(command), command))
                    return false;
                command = StringTableLoader.GetString(54590);
                if (!this.ValidateResponse(this.SendCommand(command), command))
                    return false;
            }
        }
        // Pauses 100 ms after every mode change that reaches this point.
        Thread.Sleep(100);
        return true;
    }

    /// <summary>
    /// Takes control back to the GUI before ProfileScanner's moves; its following
    /// SetRotationMode(true) hands control to the master again with the master's setup commands.
    /// </summary>
    public bool SetStartRecord()
    {
        // When GUI control is already recorded this returns true without sending anything.
        return this.SetRotationMode(false);
    }

    public bool MoveZAxis(int position, int destination = 80000)
    {
        // Requires the VERSION handshake from ReadDeviceInfo, and rejects positions beyond
        // ±1,000,000 without sending.
        if (!this.initialized)
        {
            this.Log.Error("[Camera][DebugMovezPosition] - Camera not initialized ");
            return false;
        }
        if (Math.Abs(position) > 1000000)
            return false;
        bool success;
        lock (this.syncRoot)
        {
            // Zdest is sent first; Zmove is sent only if Zdest was accepted, and the result is the
            // Zmove check.
            string command = "Zdest " + destination.ToString() + "\r";
            success = this.ValidateResponse(this.SendCommand(command), command);
            if (!success)
                return false;
            command = "Zmove " + position.ToString() + "\r";
            success = this.ValidateResponse(this.SendCommand(command), command);
        }
        // The 100 ms pause happens even when Zmove failed.
        Thread.Sleep(100);
        return success;
    }

    public bool CheckMotorReady()
    {
        if (!this.initialized)
        {
            this.Log.Error("[Camera][StopZmove] - Camera not initialized ");
            return false;
        }
        lock (this.syncRoot)
        {
            // Sends Zstop; ProcessFrame uses this to halt a Z move before starting the next one.
            string command = "Zstop";
            return this.ValidateResponse(this.SendCommand(command), command);
        }
    }

    public bool StartRotation()
    {
        lock (this.syncRoot)
        {
            // STARTMODE 0 must be accepted before ROT is sent with the configured rotation
            // velocity.
            string command = "STARTMODE 0";
            if (!this.ValidateResponse(this.SendCommand(command), command))
                return false;
            command = string.Format("ROT {0}", AppServices.Settings.RotationVelocity);
            return this.ValidateResponse(this.SendCommand(command), command);
        }
    }

    public bool SetFocusPosition(int position)
    {
        lock (this.syncRoot)
        {
            // Values under 100 in magnitude select JITTERMODE 1 and others JITTERMODE 0, e.g. 50
            // gives mode 1 and -150 gives mode 0; then the value itself is sent with JITTER.
            string command = "JITTERMODE 0";
            if (Math.Abs(position) < 100)
                command = "JITTERMODE 1";
            if (!this.ValidateResponse(this.SendCommand(command), command))
                return false;
            command = "JITTER " + position.ToString() + "\r";
            return this.ValidateResponse(this.SendCommand(command), command);
        }
    }

    private static bool ContainsCarriageReturn(int length, byte[] buffer)
    {
        // Scans the first length bytes for byte 13 (CR); a length of 0 returns false.
        bool found = false;
        for (int index = 0; index < length; ++index)
        {
            if ((int)buffer[index] == 13)
                return true;
        }
        return found;
    }

    private bool TryQueryInt(string command, out int value)
    {
        // Takes the second space-separated token, so "OK 1234\r" gives 1234; int.TryParse allows
        // the trailing CR as white space.
        string[] fields = this.SendCommand(command).Split(' ');
        if (fields.Length < 2)
        {
            value = 0;
            return false;
        }
        return int.TryParse(fields[1], out value);
    }

    private string SendCommand(string command)
    {
        string response = string.Empty;
        // After Close nothing is sent and callers get an empty reply, which fails every marker
        // check.
        if (this.closed)
            return response;
        // Reconnects to the default address; Connect runs ReadDeviceInfo, which calls back into
        // this method on the same thread, and the reentrant lock on syncRoot allows that.
        if (this.client == null || !this.client.Connected)
            this.Connect(string.Empty);
        if (this.client == null)
            return string.Empty;
        if (!this.client.Connected)
        {
            this.Log.Error("[Camera][SendCommand] - client not connected and reconnect failed.");
            return response;
        }
        this.Log.Debug("Send command: " + command);
        byte[] bytes = Encoding.ASCII.GetBytes(command);
        NetworkStream stream = this.client.GetStream();
        // A 3 ms read timeout makes each Read fail fast with IOException, which the loop below
        // turns into a retry.
        stream.ReadTimeout = 3;
        try
        {
            stream.Write(bytes, 0, bytes.Length);
        }
        catch (Exception)
        {
            this.Log.Error("Camera read exception");
            return string.Empty;
        }
        bytes = new byte[256];
        // Waits 50 ms before the first read, then tries up to 20 times with 50 ms pauses after
        // each timeout; if all attempts fail the reply is empty and an error is logged.
        Thread.Sleep(50);
        for (int attempt = 0; attempt < 20; ++attempt)
        {
            try
            {
                int length = stream.Read(bytes, 0, bytes.Length);
                // A read without a CR gets one more read after 300 ms into the rest of the
                // 256-byte buffer; if that part also has no CR the method returns empty, and a
                // first read that filled all 256 bytes leaves no room.
                if (!ScannerLink.ContainsCarriageReturn(length, bytes))
                {
                    this.Log.Debug(string.Format("This is only a partial response - readlength {0}", length));
                    Thread.Sleep(300);
                    byte[] rest = new byte[256];
                    int count = stream.Read(rest, 0, rest.Length - length);
                    if (!ScannerLink.ContainsCarriageReturn(count, rest))
                        return string.Empty;
                    for (int index = 0; index < count; ++index)
                        bytes[length + index] = rest[index];
                    length += count;
                }
                // The reply keeps its trailing CR; callers use Contains or StartsWith, so it does
                // not disturb them.
                response = Encoding.ASCII.GetString(bytes, 0, length);
                break;
            }
            catch (IOException)
            {
                response = string.Empty;
                Thread.Sleep(50);
            }
        }
        if (response.Length == 0)
            this.Log.Error("Read error on command '" + command);
        this.Log.Debug("Camera response: " + response);
        return response;
    }

    private bool ValidateResponse(string response, string command)
    {
        // Any reply without "OK", including an empty one from SendCommand, sets
        // communicationError.
        if (!response.Contains("OK"))
        {
            this.Log.Error("[Camera][ValidateCameraResponse] - Response was '" + response + "' instead of 'OK' when sending '" + command);
            this.communicationError = true;
            return false;
        }
        return true;
    }

    private void Connect(string address, int port = 4001)
    {
        // An empty address means the local host; the port defaults to 4001.
        if (address == string.Empty)
            address = "127.0.0.1";
        try
        {
            TcpClient tcpClient = new TcpClient();
            // Socket timeouts are 1 s, and the connect itself is abandoned after 2 s, leaving
            // client null.
            tcpClient.ReceiveTimeout = 1000;
            tcpClient.SendTimeout = 1000;
            this.client = tcpClient;
            if (!this.client.ConnectAsync(address, port).Wait(2000))
            {
                this.client = null;
                this.Log.Error(string.Format("connection to address {0} with port {1} - failed...", address, port));
                return;
            }
        }
        catch (Exception)
        {
            this.client = null;
            this.Log.Error(string.Format("connection to address {0} with port {1} - failed...", address, port));
            return;
        }
        // Runs only after a successful connect: it reads device info and then refreshes the active
        // device in the measurement view.
        this.ReadDeviceInfo();
        AppServices.Measure.UpdateActiveDevice(false);
    }

    private void ReadDeviceInfo()
    {
        lock (this.syncRoot)
        {
            // Queries CAMTYPE, VERSION and IDENT in turn under one lock; each value is kept only
            // if its reply starts with "OK: " and contains neither "ERROR" nor "UNMATCHED".
            string typeCommand = "CAMTYPE";
            string typeReply = this.SendCommand(typeCommand);
            this.Log.Info(typeReply.StartsWith("OK: ") ? "Camera type is " + typeReply.Substring(2) : "Camera version not recognized");
            if (!typeReply.Contains("ERROR") && !typeReply.Contains("UNMATCHED") && typeReply.StartsWith("OK: "))
                this.cameraType = typeReply.Substring(2);
            this.initialized = false;
            string versionCommand = "VERSION";
            string versionReply = this.SendCommand(versionCommand);
            this.Log.Info(versionReply.StartsWith("OK: ") ? "Camera version is " + versionReply.Substring(2) : "Camera version not recognized");
            if (!versionReply.Contains("ERROR") && !versionReply.Contains("UNMATCHED") && versionReply.StartsWith("OK: "))
                this.firmwareVersion = versionReply.Substring(2);
            // Both initialized and rotationEnabled come from the VERSION reply alone.
            this.initialized = this.rotationEnabled = versionReply.StartsWith("OK: ");
            // With rotation configured as the trigger, STARTMODE 0 is sent at once, and its reply
            // is not checked.
            if (this.rotationEnabled && AppServices.Settings.RotationAsTrigger)
            {
                this.SendCommand("STARTMODE 0");
            }
            this.rotationAvailable = false;
            string identCommand = "IDENT ?";
            string identReply = this.SendCommand(identCommand);
            // Any IDENT reply that neither starts with "ERROR" nor contains "UNMATCHED" takes the
            // supported branch, including an empty reply.
            if (identReply.StartsWith("ERROR") || identReply.Contains("UNMATCHED"))
            {
                this.rotationAvailable = false;
                this.Log.Info("Camera identification is not supported: " + identReply);
            }
            else
            {
                this.rotationAvailable = true;
                this.Log.Info("Camera identification is supported: " + identReply);
                string idCommand = StringTableLoader.GetString(55039);
                string idReply = this.SendCommand(idCommand);
                this.Log.Info(idReply.StartsWith("OK: ") ? "Camera identification returned: " + idReply.Substring(2) : "Camera version not recognized");
                if (idReply.StartsWith("OK: "))
                {
                    this.identification = idReply.Substring(2);
                    this.rotationAvailable = true;
                    this.Log.Info("Camera identification is supported: " + idReply);
                }
            }
            // Recording master control here makes the following SetRotationMode(false) differ from
            // the recorded mode, so it sends CONTROL =0.
            this.isController = true;
        }
        this.SetRotationMode(false);
    }

    public bool CheckIdleState()
    {
        lock (this.syncRoot)
        {
            // Only a reply starting with "OK" passes; otherwise initialized is cleared and stays
            // cleared until a reconnect runs ReadDeviceInfo.
            if (this.SendCommand("CONNCHK").StartsWith("OK"))
                return true;
            this.Log.Info("Camera not connected...");
            this.initialized = false;
        }
        return false;
    }

    public string GetCameraVersionText()
    {
        // cameraVersion is only set by StartBatch, so this is empty until a batch has been
        // started.
        if (this.cameraVersion != null)
            return "Tactica3 stream version: " + this.cameraVersion;
        return "";
    }

    public string GetZVersionText()
    {
        if (this.cameraType == null)
            return "";
        // Reading this text also makes the Z-movement group box visible whenever a camera type is
        // known.
        AppServices.Calibration.ZMovementGroupBoxVisibility = true;
        return "Type: " + this.cameraType;
    }

    public string GetRotationVersionText()
    {
        if (this.identification == null)
            return "";
        // Shows the rotation group box once an identification is known, and returns empty when it
        // equals the firmware version.
        AppServices.Measure.RotationGroupBoxVisibility = true;
        if (this.identification.Equals(this.firmwareVersion))
            return "";
        return "v.camera version" + this.identification;
    }

    public string GetRotationVersionStatus()
    {
        if (this.firmwareVersion == null)
            return "";
        // Both values are strings, so Equals compares their text.
        if (this.firmwareVersion.Equals(this.identification))
            return "FPGA version: " + this.firmwareVersion?.ToString();
        return "camera " + this.firmwareVersion?.ToString();
    }

    public static TimeSpan EstimateBatchDuration(
      Recipe recipe,
      Scanner scanner,
      out bool frameRateLimited,
      out bool pulseRateClamped,
      string batchJobName)
    {
        frameRateLimited = false;
        pulseRateClamped = false;
        // A null recipe or missing head parameters give a zero duration.
        HeadParameters headParameters = recipe != null ? recipe.HeadParameters : null;
        if (headParameters == null)
            return TimeSpan.Zero;
        bool isDefaultJob = batchJobName == "DefaultBatchJob";
        double maxFrameRate;
        double pulseLimit;
        BatchJobsRecipe batchJobRecipe = null;
        int lineHeight;
        if (isDefaultJob)
        {
            // The default job uses the recipe's head parameters and line height; a named job uses
            // its own, and an unknown name gives zero.
            maxFrameRate = ScannerLink.CalculateMaxFrameRate(headParameters, true);
            pulseLimit = ScannerLink.GetPulseDelay(headParameters);
            lineHeight = recipe.BatchParameters.LineHeightInMicrometers;
        }
        else
        {
            batchJobRecipe = recipe.BatchParameters.FindBatchJobRecipe(batchJobName);
            if (batchJobRecipe == null)
                return TimeSpan.FromSeconds(0.0);
            maxFrameRate = ScannerLink.CalculateMaxFrameRate(batchJobRecipe.HeadParameters, true);
            pulseLimit = ScannerLink.GetPulseDelay(batchJobRecipe.HeadParameters);
            lineHeight = batchJobRecipe.LineHeightInMicrometers;
        }
        // frameRateLimited is true when the pulse limit, not the search frame rate, sets the
        // speed.
        frameRateLimited = maxFrameRate > pulseLimit;
        maxFrameRate = Math.Min(pulseLimit, maxFrameRate);
        bool clamped;
        double speed = ScannerLink.ClampPulseRate((double)lineHeight, maxFrameRate, out clamped);
        // Scaled back so speed = lineHeight/1000 × rate, or 500 when clamped.
        speed /= 10000.0;
        pulseRateClamped = clamped;
        double sweepCount;
        long maxLines;
        if (isDefaultJob)
        {
            sweepCount = (double)recipe.BatchParameters.SweepCount;
            maxLines = recipe.BatchParameters.MaxLines;
        }
        else
        {
            sweepCount = (double)batchJobRecipe.SweepCount;
            maxLines = batchJobRecipe.MaxLines;
        }
        double secondsPerSweep = 0.9;
        if (lineHeight == 0)
            return TimeSpan.FromSeconds(0.0);
        // Example: 4 sweeps, 500 lines of 20 µm at rate 1000 give speed 20, so 1 + 4 × 0.9 + 4 ×
        // 0.02 × 500 / 20 = 6.6 s.
        double seconds = 1.0 + sweepCount * secondsPerSweep + sweepCount * (double)lineHeight / 1000.0 * (double)maxLines / speed;
        try
        {
            return TimeSpan.FromSeconds(seconds);
        }
        catch (ArgumentException)
        {
            return TimeSpan.FromSeconds(0.0);
        }
    }

    public static TimeSpan EstimateTotalDuration(Recipe recipe, Scanner scanner)
    {
        if (recipe == null)
            return TimeSpan.Zero;
        TimeSpan total = ScannerLink.EstimateBatchDuration(recipe, scanner, out bool _, out bool _, "DefaultBatchJob");
        // Adds each named batch job's estimate plus 5 s per job, so a 6.6 s default and two 10 s
        // jobs give 31.6 s.
        foreach (KeyValuePair<string, BatchJobsRecipe> batchJob in (Dictionary<string, BatchJobsRecipe>)recipe.BatchParameters.BatchJobs)
            total += ScannerLink.EstimateBatchDuration(recipe, scanner, out bool _, out bool _, batchJob.Key) + TimeSpan.FromSeconds(5.0);
        return total;
    }

    public void ProcessFrame(
      int frameIndex,
      float[] zValues,
      float[] intensities,
      int count,
      double position,
      FsApi.Header header,
      bool keepMoving)
    {
        // Checked first: any frame that arrives while a Z move is flagged and keepMoving is false
        // halts the motor and ends the auto-focus run.
        if (this.zMoving && !keepMoving)
        {
            this.CheckMotorReady();
            this.StopAutoFocus();
            this.zMoving = false;
            return;
        }
        // A Z value below 9999989 counts as a reading. Only when a frame has none does the head
        // move to -500000 and switch to approaching; frames with readings leave the search phase
        // unchanged.
        if (this.searchingSurface)
        {
            bool found = false;
            for (int index = 0; index < count; ++index)
            {
                if (zValues[index] < 9999989f)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                this.MoveZAxis(-500000);
                this.zMoving = true;
                this.searchingSurface = false;
                this.approachingSurface = true;
            }
            return;
        }
        // The usable Z range is the measured range, capped at 6000 for type 1600, 1200 for types
        // 400/401 and 3000 otherwise.
        int maxRange = 3000;
        if (Scanner.SensorType == 1600)
            maxRange = 6000;
        else if (Scanner.SensorType == 401 || Scanner.SensorType == 400)
            maxRange = 1200;
        double range = Math.Min(AppServices.Measure.ZRange, (double)maxRange);
        if (this.approachingSurface)
        {
            int validCount = 0;
            for (int index = 0; index < count; ++index)
            {
                if (zValues[index] < 9999989f)
                    ++validCount;
            }
            // More than 10 readings in one frame stop the motor and move to -range/4 (e.g. -750
            // for 3000), then focusing begins.
            if (validCount > 10)
            {
                this.CheckMotorReady();
                this.MoveZAxis(-1 * (int)range / 4);
                this.zMoving = true;
                this.approachingSurface = false;
                this.focusing = true;
            }
            return;
        }
        bool ready;
        // Focusing waits until TryCheckReady reports idle, then moves to the highest reading if it
        // lies between -9999 and the range; a frame with no readings keeps -10000 and no move is
        // made.
        if (this.focusing && this.TryCheckReady(out ready) && ready)
        {
            this.focusing = false;
            double highest = -10000.0;
            for (int index = 0; index < count; ++index)
            {
                if (zValues[index] < 9999989f && zValues[index] > highest)
                    highest = zValues[index];
            }
            if (highest > -9999.0 && highest < range)
            {
                this.MoveZAxis((int)highest);
                // Only _285um mode goes on to a centering step; any other mode stops auto-focus
                // right after the focus move.
                if (this.scanMode == ScanMode._285um)
                    this.centering = true;
            }
            if (this.scanMode != ScanMode._285um)
                this.StopAutoFocus();
        }
        if (!this.centering)
            return;
        bool settled;
        // Centering waits for the controller to be idle again, then moves to range/2 (1500 for a
        // range of 3000) and ends the run.
        if (this.TryCheckReady(out settled) && settled)
        {
            this.centering = false;
            this.MoveZAxis((int)range / 2);
            this.StopAutoFocus();
        }
    }

    private void StopAutoFocus()
    {
        // A new delegate for the same instance method compares equal, so this removes the handler
        // that Initialize added.
        AppServices.Stage.LineDataReceived -= new ScanViewModel.LineDataHandler(ProcessFrame);
        AppServices.Stage.WriteDoubleParameters(this.savedDoubleParameters);
        AppServices.Stage.WriteIntParameters(this.savedIntParameters);
        // Clearing both lists lets Initialize start a new run.
        this.savedDoubleParameters = null;
        this.savedIntParameters = null;
    }

    public void Initialize(ScanMode mode)
    {
        // A run already in progress leaves its saved parameters and phase untouched.
        if (this.savedDoubleParameters != null)
            return;
        if (this.savedIntParameters != null)
            return;
        this.scanMode = mode;
        List<KeyValuePair<string, double>> doubleParameters = new List<KeyValuePair<string, double>>();
        List<KeyValuePair<string, int>> intParameters = new List<KeyValuePair<string, int>>();
        List<KeyValuePair<string, int>> resetParameters = new List<KeyValuePair<string, int>>();
        // _200um mode uses a trigger level of 200; every other mode uses 500.
        double level = this.scanMode == ScanMode._200um ? 200.0 : 500.0;
        doubleParameters.Add(new KeyValuePair<string, double>("Z2ndTriggerLevel", level));
        doubleParameters.Add(new KeyValuePair<string, double>("Total000", 1.0));
        doubleParameters.Add(new KeyValuePair<string, double>("total", 1.0));
        intParameters.Add(new KeyValuePair<string, int>("z2nd_mask_begin0", 0));
        // This parameter is written as 0 first and then set to 200 by the int list; its previous
        // value is saved through that list.
        resetParameters.Add(new KeyValuePair<string, int>("Z2NDTRGJUDGEENGERATH2", 0));
        intParameters.Add(new KeyValuePair<string, int>("z2nd_mask_end0", 600));
        intParameters.Add(new KeyValuePair<string, int>("Z2NDTRGJUDGEENGERATH2", 200));
        // Current values are read before any write, so StopAutoFocus can restore them.
        this.savedDoubleParameters = AppServices.Stage.ReadDoubleParameters(doubleParameters);
        this.savedIntParameters = AppServices.Stage.ReadIntParameters(intParameters);
        AppServices.Stage.WriteIntParameters(resetParameters);
        AppServices.Stage.WriteDoubleParameters(doubleParameters);
        AppServices.Stage.WriteIntParameters(intParameters);
        // Searching begins before ProcessFrame is subscribed, so the first frame is handled as a
        // surface search.
        this.searchingSurface = true;
        this.focusing = false;
        AppServices.Stage.LineDataReceived += new ScanViewModel.LineDataHandler(this.ProcessFrame);
    }

    public bool TryCheckReady(out bool ready)
    {
        // Without an initialized controller this reports ready at once, so the focus steps in
        // ProcessFrame go ahead without polling.
        if (!this.initialized)
        {
            ready = true;
            return true;
        }
        int state;
        lock (this.syncRoot)
        {
            if (!this.TryQueryInt("WaitForInput ?", out state))
            {
                ready = false;
                return false;
            }
        }
        // The controller reports 0 when it is idle; a failed query returns false with ready false.
        ready = state == 0;
        return true;
    }

    public bool TryCheckFlag(out bool stopped)
    {
        int state;
        lock (this.syncRoot)
        {
            if (!this.TryQueryInt("Zmov ?", out state))
            {
                stopped = false;
                return false;
            }
        }
        // A value of 0 from the Z-motion query means stopped.
        stopped = state == 0;
        return true;
    }

    public bool SetRotationAngle(double angle)
    {
        // Angles under 0.01 in magnitude send nothing and return false.
        if (Math.Abs(angle) < 0.01)
            return false;
        // The angle is scaled and truncated: 10 gives 227 and thus JITTERMODE 0, while 2 gives 45
        // and thus JITTERMODE 1.
        return this.SetFocusPosition((int)(22.755555555555556 * angle));
    }

    public static void GetGroovePosition(Scanner scanner, out int x, out int y)
    {
        // Reverses SaveGroovePosition: stored X 50000 with CameraWidth 2000 gives 49000.
        x = AppServices.Settings.GroovePositionX - (int)scanner.CameraWidth / 2;
        y = AppServices.Settings.GroovePositionY;
    }

    public bool SaveGroovePosition(Scanner scanner, out int x, out int y)
    {
        // y is assigned first so the out value is defined when the X read fails.
        y = 0;
        if (!this.TryReadPositionX(out x))
            return false;
        if (!this.TryReadPositionY(out y))
            return false;
        // Stores the read X plus half the camera width, using the sign-flipped X from
        // TryReadPositionX, and saves settings at once.
        AppServices.Settings.GroovePositionX = x + (int)scanner.CameraWidth / 2;
        AppServices.Settings.GroovePositionY = y;
        AppServices.Settings.Save();
        return true;
    }

    public static void GetZCompensationPosition(Scanner scanner, out int x, out int y)
    {
        // Same half-width shift as GetGroovePosition, applied to the Z-compensation settings.
        x = AppServices.Settings.ZCompensationPositionX - (int)scanner.CameraWidth / 2;
        y = AppServices.Settings.ZCompensationPositionY;
    }

    public bool SaveZCompensationPosition(Scanner scanner)
    {
        int x;
        if (!this.TryReadPositionX(out x))
            return false;
        int y;
        if (!this.TryReadPositionY(out y))
            return false;
        // Same conversion and immediate save as SaveGroovePosition.
        AppServices.Settings.ZCompensationPositionX = x + (int)scanner.CameraWidth / 2;
        AppServices.Settings.ZCompensationPositionY = y;
        AppServices.Settings.Save();
        return true;
    }

    public static int GetDefaultFrequency()
    {
        // Returns 18000 for every sensor type.
        switch (Scanner.SensorType)
        {
            default:
                return 18000;
        }
    }

    public static int GetSensorLimit()
    {
        // 1600 and 1620 have their own limits; every other type gets 103000.
        switch (Scanner.SensorType)
        {
            case 1600:
                return 100000;
            case 1620:
                return 99000;
            default:
                return 103000;
        }
    }

    public bool WaitForZSettled()
    {
        Thread.Sleep(100);
        int previous;
        // If the first encoder read fails, the method waits 10 s and reports failure.
        if (!this.TryReadEncoderValue(out previous))
        {
            Thread.Sleep(10000);
            return false;
        }
        // Polls every 100 ms for up to 100 tries (about 10 s); two successful reads less than 5
        // apart count as settled, and failed reads leave the previous value in place.
        for (int index = 0; index < 100; ++index)
        {
            Thread.Sleep(100);
            int current;
            if (this.TryReadEncoderValue(out current))
            {
                if (Math.Abs(current - previous) < 5)
                    return true;
                previous = current;
            }
        }
        return false;
    }

    public void WaitForRotationStop()
    {
        // Polls every 50 ms for up to 200 tries (about 10 s) and returns without reporting whether
        // the stop was seen.
        for (int index = 0; index < 200; ++index)
        {
            Thread.Sleep(50);
            bool stopped;
            if (this.TryCheckFlag(out stopped) && stopped)
                break;
        }
    }

    public bool MoveZAndWait(int position, int destination = 80000)
    {
        // The settle wait runs only when the move command was accepted.
        return this.MoveZAxis(position, destination) && this.WaitForZSettled();
    }

    /// <summary>
    /// Guards every command sequence; Monitor locks are reentrant, so nested locking through
    /// SendCommand, Connect and ReadDeviceInfo on one thread does not deadlock.
    /// </summary>
    private readonly object syncRoot = new object();

    /// <summary>
    /// Upper bound for pulses per line in ClampPulseRate, shown as 500 in the log after the
    /// division by 10000.
    /// </summary>
    private static readonly int MaxPulseRate = 5000000;
}
