/*
 * Holds the scanner's tunable values and round-trips them through a JSON file beside the
 * executable. Save hands this whole instance to the inherited ToFile, so its public properties and
 * public fields are written. Load reads the file into a second, freshly constructed instance
 * through FromFile, then copies its values into this one with MapValues, so code holding a
 * reference to this object sees the loaded values. Failures on either path are logged and reported
 * only as a false result; a failed load leaves the current values untouched.
 */
using NLog;
using System;
using System.IO;
using System.Windows.Forms;

namespace OblaRa.XYScanner.Model
{
    /// <summary>
    /// Settings for the scanner, persisted as indented JSON in OblaRa.settings in the startup
    /// folder. Defaults come from the constructor and field initializers; Load overwrites them with
    /// the file's values.
    /// </summary>
    public class GlobalSettings : JsonBase<GlobalSettings>
    {
        private int _pointLimit = 16;
        /// <summary>
        /// Typed as object, so after Load it holds whatever Newtonsoft.Json creates for an untyped
        /// JSON value: a whole number comes back as a boxed long, not the boxed int 10000 set here.
        /// Code reading it must convert the value rather than cast it to int.
        /// </summary>
        private object _rotationVelocity = 10000;
        private int _mtu = 9014;
        private int _motorAcceleration = 100000;

        private int _groovePositionX;
        private int _groovePositionY;

        private string _cameraId = string.Empty;

        /// <summary>
        /// Values set here are the defaults for a fresh instance. Newtonsoft.Json also calls this
        /// constructor when deserializing, so any member absent from the settings file keeps the
        /// value assigned here.
        /// </summary>
        public GlobalSettings()
        {
            ScanningAreaOffset_1200X = 4000;
            ScanningAreaOffset_1200Y = 0;

            ScanningAreaOffset_1220X = 4000;
            ScanningAreaOffset_1220Y = 0;

            ScanningAreaOffset_1600X = 4000;
            ScanningAreaOffset_1600Y = 6000;

            ScanningAreaOffset_1620X = 4000;
            ScanningAreaOffset_1620Y = 6000;

            FlatnessAreaOffset_1600X = -10000;
            FlatnessAreaOffset_1600Y = 0;

            FlatnessAreaOffset_1200X = 0;
            FlatnessAreaOffset_1200Y = 0;

            FlatnessAreaOffset_401X = 4500;
            FlatnessAreaOffset_401Y = 0;

            CertificatedGrooveDepth_401 = 200;
            CertificatedGrooveDepth = 1000;
            CertificatedGrooveDepth30 = 30;

            ScanningAreaOffset_401X = 0;
            ScanningAreaOffset_401Y = 0;

            RecipeFolder = "Recipe.json";

            MaxImagingFrequency = 25000;
            ZcontrollerVisibility = false;
            RcontrollerVisibility = false;
            MeasStart = false;
            OverWriteMeasurement = false;

            ColorScheme = CommonUint.Default;
            ColorRanges = CommonUint.DefaultRanges;

            YResolutionMin = 4;

            MotorMargin = 0.2;
            MotorMarginExtraForSmallSteps = 0.2;

            // Overrides the zero the backing field would otherwise hold.
            GroovePositionX = 172300;
            GroovePositionY = 20000;

            MotorAcceleration = 100000;
        }

        public int ScanningAreaOffset_1200X { get; set; }
        public int ScanningAreaOffset_1200Y { get; set; }

        public int ScanningAreaOffset_1600X { get; set; }
        public int ScanningAreaOffset_1600Y { get; set; }

        public int ScanningAreaOffset_401X { get; set; }
        public int ScanningAreaOffset_401Y { get; set; }

        public int ScanningAreaOffset_1220X { get; set; }
        public int ScanningAreaOffset_1220Y { get; set; }

        public int ScanningAreaOffset_1620X { get; set; }
        public int ScanningAreaOffset_1620Y { get; set; }

        public int FlatnessAreaOffset_1600X { get; set; }
        public int FlatnessAreaOffset_1600Y { get; set; }

        public bool ZcontrollerVisibility { get; set; }
        public bool RcontrollerVisibility { get; set; }
        public bool MeasStart { get; set; }

        /// <summary>
        /// Public fields such as this one are written and read like the properties, since
        /// Newtonsoft.Json includes public fields by default.
        /// </summary>
        public bool SequenceTestingEnabled = false;

        public bool RotationAsTrigger { get; set; }

        public bool EditBatchMeasurements { get; set; }

        /// <summary>
        /// RecipePath gets no default, so it stays null until a settings file supplies it.
        /// </summary>
        public string RecipePath;
        public string RecipeFolder;
        public bool ImperialUnits { get; set; }

        public int MaxImagingFrequency { get; set; }

        public int PointLimit
        {
            get { return _pointLimit; }
            set { _pointLimit = value; }
        }

        public bool WaitBetweenMeasurements { get; set; }

        public object RotationVelocity
        {
            get { return _rotationVelocity; }
            set { _rotationVelocity = value; }
        }

        public bool Is3DViewMaximized { get; set; }
        public bool OverWriteMeasurement { get; set; }

        public string ColorScheme;
        public string ColorRanges;

        public int MTU
        {
            get { return _mtu; }
            set { _mtu = value; }
        }

        public int FlatnessAreaOffset_401X { get; set; }
        public int FlatnessAreaOffset_401Y { get; set; }

        public int FlatnessAreaOffset_1200X { get; set; }
        public int FlatnessAreaOffset_1200Y { get; set; }

        public double CertificatedGrooveDepth_401 { get; set; }
        public double CertificatedGrooveDepth { get; set; }
        public int YResolutionMin { get; set; }
        public double MotorMargin { get; set; }
        public double MotorMarginExtraForSmallSteps { get; set; }

        public int MotorAcceleration
        {
            get { return _motorAcceleration; }
            set { _motorAcceleration = value; }
        }
        public double CertificatedGrooveDepth30 { get; set; }
        public int GroovePositionX
        {
            get { return _groovePositionX; }
            set { _groovePositionX = value; }
        }

        public int GroovePositionY
        {
            get { return _groovePositionY; }
            set { _groovePositionY = value; }
        }

        public int ZCompensationPositionX
        {
            get { return _zCompensationPositionX; }
            set { _zCompensationPositionX = value; }
        }

        public int ZCompensationPositionY
        {
            get { return _zCompensationPositionY; }
            set { _zCompensationPositionY = value; }
        }

        public string CameraId
        {
            get { return _cameraId; }
            set { _cameraId = value; }
        }

        /// <summary>
        /// Private, so Newtonsoft.Json leaves it out of the settings file, as it does the private
        /// fields below.
        /// </summary>
        private NLog.Logger Log => AppServices.Logger;

        /// <summary>
        /// Built once per instance by plain concatenation with a backslash separator, so the file
        /// sits directly in the executable's folder.
        /// </summary>
        private readonly string _settingsFile = System.Windows.Forms.Application.StartupPath + @"\OblaRa.settings";
        /// <summary>
        /// These initializers are the only defaults for the Z-compensation position; the
        /// constructor does not set it.
        /// </summary>
        private int _zCompensationPositionX = 147720;
        private int _zCompensationPositionY = 90000;

        #region Public methods

        /// <summary>
        /// Returns false when writing failed; exceptions from ToFile are logged, so callers can
        /// learn from the result whether the file was written.
        /// </summary>
        public bool Save()
        {
            // ToFile retries once after creating a missing directory. An exception reaching this
            // catch therefore means serialization failed, or the write failed even after that
            // retry.
            try
            {
                ToFile(this, _settingsFile);
            }
            catch (Exception ex)
            {
                Log.Error($"Serialization to '{_settingsFile}' failed! Reason: {ex.Message}" + $"{Environment.NewLine}{ex.StackTrace}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only after the file was read, parsed and copied into this instance. A
        /// missing file, a file holding JSON null, or any parse error returns false and leaves
        /// every current value in place.
        /// </summary>
        public bool Load()
        {
            // A missing file is the normal state before the first Save. Checking here returns
            // quietly without going through the deserializer.
            if (!File.Exists(_settingsFile))
                return false;

            try
            {
                // FromJson rejects JSON members this class lacks. A file containing a setting that
                // was renamed or removed throws here, and the whole load fails, not just that one
                // value.
                var temp = FromFile(_settingsFile);
                // The file may contain the JSON literal null, which deserializes to null rather
                // than throwing.
                if (temp == null)
                    return false;
                this.MapValues(temp);
            }
            catch (Exception ex)
            {
                // FromJson has already logged the message and rethrown, so a parse failure appears
                // twice in the log: once there, and once here with the stack trace.
                Log.Error($"Deserialization of '{_settingsFile}' failed! Reason: {ex.Message}" + $"{Environment.NewLine}{ex.StackTrace}");
                return false;
            }

            return true;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Copies all relevant properties only (non-statics)
        /// </summary>
        /// <param name="settings">Source settings, normally valid instance with all its values </param>
        private void MapValues(GlobalSettings settings)
        {
            // Each setting must be copied explicitly. A new property that is not added here is
            // still written by Save, but its stored value never reaches this instance on Load.
            this.SequenceTestingEnabled = settings.SequenceTestingEnabled;

            this.ScanningAreaOffset_1200X = settings.ScanningAreaOffset_1200X;
            this.ScanningAreaOffset_1200Y = settings.ScanningAreaOffset_1200Y;

            this.ScanningAreaOffset_1600X = settings.ScanningAreaOffset_1600X;
            this.ScanningAreaOffset_1600Y = settings.ScanningAreaOffset_1600Y;

            this.ScanningAreaOffset_401X = settings.ScanningAreaOffset_401X;
            this.ScanningAreaOffset_401Y = settings.ScanningAreaOffset_401Y;

            this.ScanningAreaOffset_1220X = settings.ScanningAreaOffset_1220X;
            this.ScanningAreaOffset_1220Y = settings.ScanningAreaOffset_1220Y;

            this.ScanningAreaOffset_1620X = settings.ScanningAreaOffset_1620X;
            this.ScanningAreaOffset_1620Y = settings.ScanningAreaOffset_1620Y;

            this.RotationAsTrigger = settings.RotationAsTrigger;
            this.RotationVelocity = settings.RotationVelocity;

            this.ZcontrollerVisibility = settings.ZcontrollerVisibility;
            this.RcontrollerVisibility = settings.RcontrollerVisibility;
            this.MeasStart = settings.MeasStart;

            this.RecipePath = settings.RecipePath;
            this.RecipeFolder = settings.RecipeFolder;
            this.MaxImagingFrequency = settings.MaxImagingFrequency;
            this.ImperialUnits = settings.ImperialUnits;
            this.Is3DViewMaximized = settings.Is3DViewMaximized;
            this.EditBatchMeasurements = settings.EditBatchMeasurements;
            this.OverWriteMeasurement = settings.OverWriteMeasurement;

            this.FlatnessAreaOffset_1600X = settings.FlatnessAreaOffset_1600X;
            this.FlatnessAreaOffset_1600Y = settings.FlatnessAreaOffset_1600Y;

            this.FlatnessAreaOffset_1200X = settings.FlatnessAreaOffset_1200X;
            this.FlatnessAreaOffset_1200Y = settings.FlatnessAreaOffset_1200Y;

            this.FlatnessAreaOffset_401X = settings.FlatnessAreaOffset_401X;
            this.FlatnessAreaOffset_401Y = settings.FlatnessAreaOffset_401Y;

            this.MTU = settings.MTU;

            this.CertificatedGrooveDepth = settings.CertificatedGrooveDepth;
            this.CertificatedGrooveDepth_401 = settings.CertificatedGrooveDepth_401;
            this.CertificatedGrooveDepth30 = settings.CertificatedGrooveDepth30;

            this.WaitBetweenMeasurements = settings.WaitBetweenMeasurements;
            this.ColorScheme = settings.ColorScheme;
            this.ColorRanges = settings.ColorRanges;

            this.PointLimit = settings.PointLimit;
            this.YResolutionMin = settings.YResolutionMin;

            this.MotorMargin = settings.MotorMargin;
            this.MotorMarginExtraForSmallSteps = settings.MotorMarginExtraForSmallSteps;

            this.GroovePositionX = settings.GroovePositionX;
            this.GroovePositionY = settings.GroovePositionY;

            this.MotorAcceleration = settings.MotorAcceleration;
            this.ZCompensationPositionX = settings.ZCompensationPositionX;
            this.ZCompensationPositionY = settings.ZCompensationPositionY;

            this.CameraId = settings.CameraId;
        }
        #endregion
    }
}
