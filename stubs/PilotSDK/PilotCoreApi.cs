// Stand-in for the external processing core (PilotSDK.Model.PilotCoreApi, its delegates and
// enums): only the members the program calls. Plain: it keeps the callbacks registered per key and clears
// them when asked, and knows one sensor. Its licence check stays in force: PilotCoreInit answers
// NoLicense, so the core never starts; what needs a started core answers "not initialized" or 0.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using OblaRa.FsApiNet.Model;

[assembly: InternalsVisibleTo("OblaRa.Tests")]

namespace PilotSDK.Model
{
    public enum CallBackType
    {
        RawProfile,
        BothProfiles
    }

    public enum PilotCoreApiReturnCode
    {
        Ok,
        NotInitialized,
        NoLicense,
        SetupFileParsingError,
        FsapiError
    }

    public static class PilotCoreApi
    {
        public unsafe delegate void ProfileHandle(string sensorId, CallBackType type, FsApi.Point* points, int count, FsApi.Header* header, string json, int sweepIndex);

        public delegate void ProfileRecord(string sensorId, string status, string fileList, double httpTime);

        public delegate void ReferenceHandle(string sensorId, double percentage);

        public delegate bool ScanHandle(string sensorId, string jobName);

        /// <summary>The id of the one sensor the core knows (the camera the driver stand-in knows).</summary>
        internal const string SensorId = "camera0";

        internal static readonly Dictionary<string, ProfileHandle> ProfileHandles = new Dictionary<string, ProfileHandle>();
        internal static readonly Dictionary<string, ProfileRecord> ProfileRecords = new Dictionary<string, ProfileRecord>();
        internal static readonly Dictionary<string, ReferenceHandle> ReferenceHandles = new Dictionary<string, ReferenceHandle>();
        internal static readonly Dictionary<string, ScanHandle> ScanHandles = new Dictionary<string, ScanHandle>();

        /// <summary>Registers the profile callback for the key; a null handle clears it.</summary>
        public static void dqo(string key, CallBackType type, ProfileHandle handle)
        {
            if (handle == null)
                ProfileHandles.Remove(key);
            else
                ProfileHandles[key] = handle;
        }

        /// <summary>Registers the status, progress and job callbacks for the key; all null clears them.</summary>
        public static PilotCoreApiReturnCode dqp(string key, ProfileRecord record, ReferenceHandle reference, ScanHandle scan)
        {
            if (record == null && reference == null && scan == null)
            {
                ProfileRecords.Remove(key);
                ReferenceHandles.Remove(key);
                ScanHandles.Remove(key);
            }
            else
            {
                ProfileRecords[key] = record;
                ReferenceHandles[key] = reference;
                ScanHandles[key] = scan;
            }
            return PilotCoreApiReturnCode.Ok;
        }

        public static PilotCoreApiReturnCode PilotCoreInit(string key, string setupPath)
        {
            return PilotCoreApiReturnCode.NoLicense;
        }

        public static PilotCoreApiReturnCode PilotCoreClose(string key)
        {
            return PilotCoreApiReturnCode.Ok;
        }

        public static PilotCoreApiReturnCode PilotCoreGetStatus(string key)
        {
            return PilotCoreApiReturnCode.NoLicense;
        }

        public static int GetSensorCount()
        {
            return 1;
        }

        /// <summary>Writes the id of sensor number index (only 0 is known) into the buffer.</summary>
        public static void GetSensorId(int index, StringBuilder buffer, int capacity)
        {
            buffer.Clear();
            if (index == 0 && SensorId.Length < capacity)
                buffer.Append(SensorId);
        }

        public static void GetCameraId(int index, StringBuilder buffer, int capacity) => GetSensorId(index, buffer, capacity);

        public static void PilotCoreGetCameraId(int index, StringBuilder buffer, int capacity) => GetSensorId(index, buffer, capacity);

        public static void GetComponentName(int index, StringBuilder buffer, int capacity) => GetSensorId(index, buffer, capacity);

        public static void GetDeviceId(int index, StringBuilder buffer, int capacity) => GetSensorId(index, buffer, capacity);

        public static void dqs(int index, StringBuilder buffer, int capacity) => GetSensorId(index, buffer, capacity);

        public static PilotCoreApiReturnCode ReadFscgFile(string key)
        {
            return PilotCoreApiReturnCode.NotInitialized;
        }

        public static void PrepareCapture(string key)
        {
        }

        public static int GetLaserPower()
        {
            return 0;
        }

        public static void StopProcessing(string sensorId)
        {
        }

        public static void DeleteBuffer(string sensorId)
        {
        }

        public static void SetMeasName(string key, string name)
        {
        }

        public static void StopScan(string key)
        {
        }

        public static void ZCompensationCalibrationNew(string sensorId)
        {
        }

        /// <summary>Prepares a field calibration.</summary>
        public static void dqn(string key)
        {
        }

        /// <summary>0 aborts the field calibration; the core is not started, so it answers 0.</summary>
        public static int dqt()
        {
            return 0;
        }

        /// <summary>Prepares a system calibration.</summary>
        public static void dqr(string key)
        {
        }

        /// <summary>Recalculates after the setup file was written.</summary>
        public static void dqu(string key, string setupPath)
        {
        }
    }
}
