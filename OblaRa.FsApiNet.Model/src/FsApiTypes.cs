namespace OblaRa.FsApiNet.Model {
    /// <summary>
    /// Status returned by every driver call. Success is 0 under each name the callers use
    /// (FsApi checks CameraOk, the program checks Ok and NoError or compares with 0). The other
    /// numbers are not given by the code; stubs/Vevo answers with the same ones.
    /// </summary>
    public enum CameraStatusCode {
        CameraOk = 0,
        Ok = CameraOk,
        NoError = CameraOk,
        /// <summary>
        /// Discover: the camera is detected but not connected.
        /// </summary>
        CameraDetected = 1,
        CameraErrorParamValueInvalid = 2,
        CameraErrorFlashRead = 3
    }

    public enum SortingOrder {
        bright_first,
        top_first,
        bottom_first
    }

    public enum ZCompensationCalibrationStatus {
        ZCompensationCalibrationStatusNone,
        ZCompensationCalibrationStatusSucceeded,
        ZCompensationCalibrationStatusCompleted,
        ZCompensationCalibrationStatusCameraNotCalibrated,
        ZCompensationCalibrationStatusNoStripes,
        ZCompensationCalibrationStatusNoPallet,
        ZCompensationCalibrationStatusNotCalibratable
    }

    /// <summary>
    /// Passed through to the driver as a number; the program only casts it from int.
    /// </summary>
    public enum MaterialType {
    }

    /// <summary>
    /// Passed through to the driver as a number; the program only casts it from int.
    /// </summary>
    public enum DetectionSensitivity {
    }

    public partial class FsApi {
        /// <summary>
        /// Parameter names for GetParameter/SetParameter. The code does not give their text; each
        /// is its own name.
        /// </summary>
        public static class Constants {
            public const string ParameterStringRoiWidth = "ParameterStringRoiWidth";
            public const string ParameterStringRoiHeight = "ParameterStringRoiHeight";
            public const string ParameterStringBrightness = "ParameterStringBrightness";
            public const string ParameterStringBinning = "ParameterStringBinning";
            public const string ParameterStringFrameRate = "ParameterStringFrameRate";
            public const string ParameterStringPixelFormat = "ParameterStringPixelFormat";
        }
    }
}
