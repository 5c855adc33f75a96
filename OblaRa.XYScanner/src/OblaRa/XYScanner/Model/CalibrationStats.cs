/*
 * Keeps Z calibration statistics (a calibrated set and a measured set) and the id of the sensor
 * they belong to, in a JSON file under the Data folder of a given directory. The constructor fixes
 * the file path and loads at once, so a new instance holds either the stored values or defaults
 * when the file is absent or unreadable. Save writes the current values back through the JsonBase
 * helpers. Load reads a separate object and copies its fields into this one.
 */
using System;
using System.IO;
using NLog;

namespace OblaRa.XYScanner.Model;

public class CalibrationStats : JsonBase<CalibrationStats>
{
        /// <summary>
        /// Calibration data for Z in acquisition calibrations.
        /// </summary>
        public ZCalibrationStats CalibratedZ
        {
            get => _calibratedZ;
            set => _calibratedZ = value;
        }

        /// <summary>
        /// Measured data for Z in acquisition calibrations.
        /// </summary>
        public ZCalibrationStats MeasuredZ
        {
            get => _measuredZ;
            set => _measuredZ = value;
        }

        public string SensorId
        {
            get => _sensorId;
            set => _sensorId = value;
        }

        /// <summary>
        /// Path of the stats file.
        /// </summary>
        private readonly string _saveFile;
        private ZCalibrationStats _calibratedZ;
        private ZCalibrationStats _measuredZ;
        private string _sensorId;

        /// <summary>
        /// Creates a new calibration stat file object at a given path.
        /// </summary>
        /// <param name="path"></param>
        public CalibrationStats(string path)
        {
            // For a path of C:\App the file is C:\App\Data\CalibrationStat.FS. The parts are
            // joined by plain string concatenation.
            this._saveFile = path + @"\Data\CalibrationStat.FS";
            Load();
        }


        /// <summary>
        /// Save stats via JSON library
        /// </summary>
        /// <returns>True</returns>
        public bool Save()
        {
            // Always reports true; any exception thrown by ToFile reaches the caller instead of
            // turning into false.
            JsonBase<CalibrationStats>.ToFile(this, _saveFile);
            return true;
        }
        
        /// <summary>
        /// Load stats via JSON library
        /// </summary>
        /// <returns></returns>
        public bool Load()
        {
            if (File.Exists(_saveFile) == false)
            {
                return false;
            }

            try
            {
                // Deserializing yields a separate instance, so its values are copied into this
                // object below rather than replacing it.
                CalibrationStats calibratedZ = FromFile(_saveFile);
                if (calibratedZ == null)
                {
                    return false;
                }

                Copy(calibratedZ);
            }
            catch (Exception e)
            {
                // Read or parse errors are logged with message and stack trace through the shared
                // application logger and reported as false. The current values stay as they were.
                Log.Error("Error while trying to load CalibrationStat.FS at " + _saveFile + ". Error: " + e.Message + " Stack Trace: " + e.StackTrace);
                return false;
            }

            return true;
        }

        private void Copy(CalibrationStats calibratedZ)
        {            
            // ZCalibrationStats is a struct, so both stat sets are copied by value.
            CalibratedZ = calibratedZ.CalibratedZ;            
            MeasuredZ = calibratedZ.MeasuredZ;
            SensorId = calibratedZ.SensorId;
        }

        private Logger Log => AppServices.Logger;

        /// <summary>
        /// Contains Flatness, Linearity, GrooveCheck, HeadRotation, ZRepeatability
        /// </summary>
        public struct ZCalibrationStats
        {
            public double Flatness
            {
                get => _flatness;
                set => _flatness = value;
            }

            public double Linearity
            {
                get => _linearity;
                set => _linearity = value;
            }

            public double GrooveCheck
            {
                get => _grooveCheck;
                set => _grooveCheck = value;
            }

            public double HeadRotation
            {
                get => _headRotation;
                set => _headRotation = value;
            }

            public double ZRepeatability
            {
                get => _zrepeatability;
                set => _zrepeatability = value;
            }

            private double _flatness;
            private double _linearity;
            private double _grooveCheck;
            private double _headRotation;
            private double _zrepeatability;

        }
}
