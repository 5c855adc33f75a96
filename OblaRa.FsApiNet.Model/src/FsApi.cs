using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace OblaRa.FsApiNet.Model {
    public partial class FsApi {
        #region Structs and enum definitions

        /// <summary>
        /// Handlers index native Peak arrays by pointer, so field order and sizes must stay in step
        /// with the native peak record. Adding or reordering fields shifts every element after the
        /// first.
        /// </summary>
        [Serializable]
        public struct Peak {
            public int X;
            public float Y;
            public float Intensity;
            public InterleavePhase InterleavePhase;
        }

        public enum InterleavePhase {
            Long = 0,
            Short = 1
        }

        /// <summary>
        /// Explicit offsets must match the native header byte for byte, because handlers read it
        /// through a raw pointer. The gap at 12 to 15 and the end at 40 are part of that layout, so
        /// fields must not be moved or resized.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct Header {
            [FieldOffset(0)]
            public ulong EnabledFields;

            [FieldOffset(8)]
            public uint ReceptionQueueSize;

            /// <summary>
            /// ReceptionFrequency and TimeStamp share offset 16, so the same eight bytes read
            /// either as a double or as a ulong. Writing one overwrites the other.
            /// </summary>
            [FieldOffset(16)]
            public double ReceptionFrequency;

            /// <summary>
            /// TimeStamp has no copy of its own in Convert(Header*), but copying ReceptionFrequency
            /// moves the same eight bytes, so the copy still carries the timestamp bits.
            /// </summary>
            [FieldOffset(16)]
            public ulong TimeStamp;

            [FieldOffset(24)]
            public uint Index;

            /// <summary>
            /// Test single bits of InputState with IsBitSet rather than comparing the whole byte.
            /// </summary>
            [FieldOffset(28)]
            public byte InputState;

            [FieldOffset(32)]
            public float PulseWidth;

            [FieldOffset(36)]
            public int Location;
        }

        /// <summary>
        /// Flags for Header.EnabledFields that say which optional header fields hold data. Test
        /// them with IsBitSet, for example IsBitSet(Bit.PulseWidth, header.EnabledFields).
        /// </summary>
        public class Bit {
            public const ulong InputState = 1;
            public const ulong PulseWidth = 2;
            public const ulong Location = 4;
        }

        /// <summary>
        /// Same rule as Peak: Point is read straight from native memory by pointer arithmetic, so
        /// its layout must match the native point record.
        /// </summary>
        [Serializable]
        public struct Point {
            public float X;
            public float Y;
            public float Intensity;
            public InterleavePhase InterleavePhase;
        }

        [Serializable]
        public struct FieldCalibrationResults {
            public Double averageStd;
            public Double maximumStd;
            public Double minimumStd;
            public Double averageIntensity;
            public Double usedPulseLength;
            public UInt64 calibrationBlock;
            public Double averageAbsoluteDeviation;
            public Double maximumAbsoluteDeviation;

            /// <summary>
            /// The fixed array sizes are part of the marshalled struct size, so they must match the
            /// native struct. FieldCalibrationStart copies at most 5 groove heights to fit this 5.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public double[] grooveMeasurements;
            public UInt64 numOfGrooveMeasurements;
            public Double calculatedGrooveCorrection;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
            public double[] profileZValues;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
            public double[] profileStdDevValues;
        }

        /// <summary>
        /// Passed as an array to the native call, so field order and types form the native record
        /// layout.
        /// </summary>
        [Serializable]
        public struct DynSensorControl {

            public int DynCtrlLocation;
            public int DynCtrlHeight;   // only used by FF Systems
            public int DynCtrlOffset;
            public float DynCtrlPulseWidth;
            public int DynCtrlThreshold;

            public DynSensorControl(int setLocation, int setHeight, int setOffset, float setPulseWidth) {
                DynCtrlLocation = setLocation;
                DynCtrlHeight = setHeight;
                DynCtrlOffset = setOffset;
                DynCtrlPulseWidth = setPulseWidth;
                // 65535 marks the threshold as disabled. The five-argument constructor sets a real
                // threshold in its place.
                DynCtrlThreshold = 65535; // disabled
            }
            public DynSensorControl(int setLocation, int setHeight, int setOffset, float setPulseWidth, int setThreshold) {
                DynCtrlLocation = setLocation;
                DynCtrlHeight = setHeight;
                DynCtrlOffset = setOffset;
                DynCtrlPulseWidth = setPulseWidth;
                DynCtrlThreshold = setThreshold;  // enabled
            }
        }
        #endregion

        #region Public getters

        /// <summary>
        /// SerialNumber returns at maximum 256 ASCII symbols 
        /// </summary>
        /// <remarks>
        /// We can not retrieve a StringBuilder pointer from native function with StringBuilder as parameter,<br />
        /// which forced us to use IntPtr return type, but for some reason it didn't worked.
        /// So, StringBuilder must be with a max character length.
        /// </remarks>
        /// <param name="serialNumber">output string</param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode GetSerialNumber(string cameraId, out string serialNumber) {
            // The native call writes into this fixed buffer, so 256 is the largest serial number
            // returned. On any status other than CameraOk an empty string is returned, never
            // partial text.
            var strBuilder = new StringBuilder(256);
            CameraStatusCode res = (CameraStatusCode)_GetSerialNumber(cameraId, strBuilder);
            serialNumber = (res == CameraStatusCode.CameraOk) ? strBuilder.ToString() : "";
            return res;
        }

        /// <summary>
        /// GetDeviceVersion returns at maximum 64 ASCII symbols
        /// </summary>
        /// <remarks>
        /// We can not retrieve a StringBuilder pointer from native function with StringBuilder as parameter,<br />
        /// which forced us to use IntPtr return type, but for some reason it didn't worked.
        /// So, StringBuilder must be with a max character length.
        /// </remarks>
        /// <param name="deviceVersion">output string</param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode GetDeviceVersion(string cameraId, out string deviceVersion) {
            // Same rule with a 64-character buffer. Failure yields an empty string.
            var strBuilder = new StringBuilder(64);
            CameraStatusCode res = (CameraStatusCode)_GetDeviceVersion(cameraId, strBuilder);
            deviceVersion = (res == CameraStatusCode.CameraOk) ? strBuilder.ToString() : "";
            return res;
        }

        #endregion

        #region Callbacks

        [Obsolete("Replaced by RawImageCallback")]
        public delegate void FrameGrabberCallback(byte[] image, int bytes, double receptionFreq);
        /// <summary>
        /// Managed user callbacks keyed by camera id. Registering again for the same id replaces
        /// the earlier one.
        /// </summary>
        private readonly Dictionary<string, FrameGrabberCallback> _frameGrabberCallbacks = new Dictionary<string, FrameGrabberCallback>();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [Obsolete("Replaced by RawImageUnManagedCallback")]
        private unsafe delegate void FrameGrabberUnManagedCallback(string cameraId, byte* image, int* bytes, double* receptionFreq);
        /// <summary>
        /// Holding the delegate passed to native code here keeps it reachable, so the garbage
        /// collector cannot collect it while the driver still has the function pointer.
        /// </summary>
        private readonly Dictionary<string, FrameGrabberUnManagedCallback> _frameGrabberUnManagedCallbacks = new Dictionary<string, FrameGrabberUnManagedCallback>();

        /// <summary>
        /// FrameGrabberUnManagedHandler
        /// Expects every time when grabber acknowledges another data from camera.
        /// For each call of grabber that function will be invoken and take peak's buffer pointer peaks with amount of peaks <see cref="peakCount"/>.
        /// Also the amount of all available (not sended) peaks left in queue <see cref="peaksLeftInQueue"/>
        /// receptionFreq this is the number of how many cameras frame are sending by second
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="image"></param>
        /// <param name="bytes"></param>
        /// <param name="receptionFreq"></project>
        [Obsolete("Replaced by RawImageUnManagedCallback")]
    private unsafe void FrameGrabberUnManagedHandler(string cameraId, byte* image, int* bytes, double* receptionFreq) {
            // The native buffer is copied before the user sees it, so the callback gets its own
            // array that stays valid after the native call returns.
            byte[] buffer = new byte[*bytes];
            Marshal.Copy((IntPtr)image, buffer, 0, *bytes);

            if (_frameGrabberCallbacks.TryGetValue(cameraId, out var callback))
            {
                // Exceptions are swallowed so that nothing unwinds into the native caller. A
                // faulty user callback therefore fails silently.
                try
                {
                    callback(buffer, *bytes, *receptionFreq);
                }
                catch (Exception) {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Offers a API to process every single frame with intensity and height information from camera.
        /// <remarks>Replated by SetRawImageCallback</remarks>
        /// </summary>
        /// <param name="cameraId">target camera</param>
        /// <param name="callback">target function to invoke</param>
        /// <see cref="CameraStatusCode"/>
        [Obsolete("Replaced by RawImageCallback")]
        public unsafe CameraStatusCode SetFrameGrabberCallback(string cameraId, FrameGrabberCallback callback) {
            // The user callback is stored before the native registration, so the first frame can
            // already find it in the dictionary.
            _frameGrabberCallbacks[cameraId] = callback;
            _frameGrabberUnManagedCallbacks[cameraId] = FrameGrabberUnManagedHandler;
            return (CameraStatusCode)_SetFrameGrabbedCallback(cameraId, _frameGrabberUnManagedCallbacks[cameraId]);
        }

        /// <summary>
        /// Removes registered callback for @cameraId.
        /// </summary>
        /// <remarks>ATTENTION: Replaced by <see cref="RemoveRawImageCallback"/>.</remarks>
        /// <param name="cameraId"></param>
        public void RemoveFrameGrabberCallback(string cameraId) {
            // A null id is ignored, because Dictionary.Remove would throw on a null key.
            if (cameraId == null) return;
            _frameGrabberCallbacks.Remove(cameraId);
            // Native deregistration happens before the delegate is dropped, so the driver stops
            // calling through the pointer before the delegate can be collected.
            _SetFrameGrabbedCallback(cameraId, null);
            _frameGrabberUnManagedCallbacks.Remove(cameraId);
        }

        /// <summary>
        /// Header arrives as a managed copy, so the callback may keep it after returning.
        /// </summary>
        public delegate void RawImageCallback(byte[] image, int bytes, Header header);
        private readonly Dictionary<string, RawImageCallback> _rawImageCallbacks = new Dictionary<string, RawImageCallback>();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void RawImageUnManagedCallback(string cameraId, byte* image, int* bytes, Header* header);
        private readonly Dictionary<string, RawImageUnManagedCallback> _rawImageUnManagedCallbacks = new Dictionary<string, RawImageUnManagedCallback>();

        /// <summary>
        /// RawImageUnManagedHandler
        /// Expects every time when grabber acknowledges another data from camera.
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="image"></param>
        /// <param name="bytes"></param>
        /// <param name="header"></param>
        private unsafe void RawImageUnManagedHandler(string cameraId, byte* image, int* bytes, Header* header) {
            // Copies *bytes bytes from native memory. A count of zero gives an empty array.
            byte[] buffer = new byte[*bytes];
            Marshal.Copy((IntPtr)image, buffer, 0, *bytes);

            if (_rawImageCallbacks.TryGetValue(cameraId, out var callback))
            {
                try
                {
                    // The header is copied inside the try, so a failure while reading it is
                    // swallowed as well.
                    Convert(header, out var headerData);
                    callback(buffer, *bytes, headerData);
                }
                catch (Exception) {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Offers a API to process every single frame with intensity and height information from camera.
        /// </summary>
        /// <param name="cameraId">target camera</param>
        /// <param name="callback">target function to invoke</param>
        /// <see cref="CameraStatusCode"/>
        public unsafe CameraStatusCode SetRawImageCallback(string cameraId, RawImageCallback callback) {
            // Same ordering and lifetime rule as SetFrameGrabberCallback.
            _rawImageCallbacks[cameraId] = callback;
            _rawImageUnManagedCallbacks[cameraId] = RawImageUnManagedHandler;
            return (CameraStatusCode)_SetRawImageCallback(cameraId, _rawImageUnManagedCallbacks[cameraId]);
        }

        /// <summary>
        /// Removes registered callback for @cameraId.
        /// </summary>
        /// <param name="cameraId"></param>
        public void RemoveRawImageCallback(string cameraId) {
            if (cameraId == null) return;
            _rawImageCallbacks.Remove(cameraId);
            // The native side is cleared first, then the kept delegate is released. Reversing this
            // order could leave the driver holding a pointer to a collected delegate.
            _SetRawImageCallback(cameraId, null);
            _rawImageUnManagedCallbacks.Remove(cameraId);
        }

        [Obsolete("Replaced by ProfileCallback")]
        public delegate void PeakGrabberCallback(IList<Peak> peaks, int peaksLeftInQueue, double receptionFreq, uint imageIndex);
        private readonly Dictionary<string, PeakGrabberCallback> _peakGrabberCallbacks = new Dictionary<string, PeakGrabberCallback>();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [Obsolete("Replaced by ProfileUnmanagedCallback")]
        private unsafe delegate void PeakGrabberUnmanagedCallback(string cameraId, Peak* peaks, int* peakCount, int* peaksLeftInQueue, double* receptionFreq, uint* imageIndex);
        private readonly Dictionary<string, PeakGrabberUnmanagedCallback> _peakGrabberUnmanagedCallbacks = new Dictionary<string, PeakGrabberUnmanagedCallback>();

        /// <summary>
        /// PeakGrabberUnmanagedHandler
        /// Expects every time when grabber acknowledges another data from camera.
        /// For each call of grabber that function will be invoken and take peak's buffer pointer peaks with amount of peaks <see cref="peakCount"/>.
        /// Also the amount of all available (not sended) peaks left in queue <see cref="peaksLeftInQueue"/>
        /// receptionFreq this is the number of how many cameras frame are sending by second
        /// imageIndex is the index/sequence number of a frame
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="peaks"></param>
        /// <param name="peakCount"></param>
        /// <param name="peaksLeftInQueue"></param>
        /// <param name="receptionFreq"></project>
        /// <param name="imageIndex"></project>
        [Obsolete("Replaced by ProfileUnmanagedCallback")]
        private unsafe void PeakGrabberUnmanagedHandler(string cameraId, Peak* peaks, int* peakCount, int* peaksInQueue, double* receptionFreq, uint* imageIndex) {
            // Only peaks with Intensity above zero are passed on, so the list can be shorter than
            // *peakCount, and it is empty if every peak is dark.
            IList<Peak> peakBuffer = new List<Peak>();

            for (int i = 0; i < *peakCount; ++i) {
                if (peaks[i].Intensity > 0) {
                    peakBuffer.Add(new Peak { X = peaks[i].X, Y = peaks[i].Y, Intensity = peaks[i].Intensity, InterleavePhase = peaks[i].InterleavePhase });
                }
            }

            if (_peakGrabberCallbacks.TryGetValue(cameraId, out var callback))
            {
                try
                {
                    // The queue pointer may be null. In that case 0 is reported instead of
                    // dereferencing it.
                    if (IntPtr.Zero == (IntPtr)peaksInQueue) {
                        callback(peakBuffer, 0, *receptionFreq, *imageIndex);
                    }
                    else {
                        callback(peakBuffer, *peaksInQueue, *receptionFreq, *imageIndex);
                    }
                }
                catch(Exception) {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Offers a API to process every single peak list.
        /// </summary>
        /// <remarcs>ATTENTION: Replaced by <see cref="SetProfileCallback"/>.</remarcs>
        /// <param name="cameraId">target camera</param>
        /// <param name="callback">target function to invoke</param>
        /// <see cref="CameraStatusCode"/>
        [Obsolete("Replaced by ProfileCallback")]
        public unsafe CameraStatusCode SetPeakGrabberCallback(string cameraId, PeakGrabberCallback callback) {
            _peakGrabberCallbacks[cameraId] = callback;
            _peakGrabberUnmanagedCallbacks[cameraId] = PeakGrabberUnmanagedHandler;
            // The stored delegate, not a new one, is handed to native code, so the one kept alive
            // is the one the driver calls.
            return (CameraStatusCode)_SetPeaksGrabbedCallback(cameraId, _peakGrabberUnmanagedCallbacks[cameraId]);
        }

        /// <summary>
        /// Removes registered callback for @cameraId.
        /// </summary>
        /// <param name="cameraId"></param>
        public void RemovePeakGrabberCallback(string cameraId) {
            if (cameraId == null) return;
            _peakGrabberCallbacks.Remove(cameraId);
            // Same order as the other removals: clear the native registration, then release the
            // delegate.
            _SetPeaksGrabbedCallback(cameraId, null);
            _peakGrabberUnmanagedCallbacks.Remove(cameraId);
        }

        [Obsolete("Replaced by ProfileCallback")]
        public delegate void PointCloudCallback(IList<Point> pointCloud, int pointCloudsLeftInQueue, double receptionFreq, uint imageIndex);
        private readonly Dictionary<string, PointCloudCallback> _pointCloudCallbacks = new Dictionary<string, PointCloudCallback>();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [Obsolete("Replaced by ProfileUnmanagedCallback")]
        private unsafe delegate void PointCloudUnmanagedCallback(string cameraId, Point* points, int* pointCount, int* pointsLeftInQueue, double* receptionFreq, uint* imageIndex);
        private readonly Dictionary<string, PointCloudUnmanagedCallback> _pointCloudUnmanagedCallbacks = new Dictionary<string, PointCloudUnmanagedCallback>();

        /// <summary>
        /// PointCloudUnmanagedHandler
        /// Expects for every time when grabber acknowledges another data from camera.
        /// For each call of grabber that function will be invoken and take point's buffer pointer points with amount of points <see cref="pointCount"/>.
        /// Also the amount of all available (not sended) points left in queue <see cref="pointsLeftInQueue"/>
        /// receptionFreq this is the number of how many cameras frame are sending by second
        /// </summary>
        /// <param name="pointCloud"></param>
        /// <param name="pointCount"></param>
        /// <param name="pointsLeftInQueue"></param>
        /// <param name="receptionFreq"></project>
        /// <param name="imageIndex"></project>
        [Obsolete("Replaced by ProfileUnmanagedCallback")]
        private unsafe void PointCloudUnmanagedHandler(string cameraId, Point* pointCloud, int* pointCount, int* pointsLeftInQueue, double* receptionFreq, uint* imageIndex) {
            IList<Point> buffer;
            // Convert drops points with Intensity of zero or less, as the peak handler does.
            Convert(pointCloud, pointCount, out buffer);

            if (_pointCloudCallbacks.TryGetValue(cameraId, out var callback))
            {
                try
                {
                    // A null pointsLeftInQueue is reported as 0.
                    if (IntPtr.Zero == (IntPtr)pointsLeftInQueue) {
                        callback(buffer, 0, *receptionFreq, *imageIndex);
                    }
                    else {
                        callback(buffer, *pointsLeftInQueue, *receptionFreq, *imageIndex);
                    }
                }
                catch (Exception) {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Offers a API to process every single point cloud.
        /// </summary>
        /// <remarks>ATTENTION: Replaced by <see cref="SetProfileCallback"/>.</remarks>
        /// <param name="cameraId">target camera</param>
        /// <param name="callback">target function to invoke</param>
        /// <see cref="CameraStatusCode"/>
        [Obsolete("Replaced by SetProfileCallback")]
        public unsafe CameraStatusCode SetPointCloudCallback(string cameraId, PointCloudCallback callback) {
            _pointCloudCallbacks[cameraId] = callback;
            _pointCloudUnmanagedCallbacks[cameraId] = PointCloudUnmanagedHandler;
            return (CameraStatusCode)_SetPointCloudCallback(cameraId, _pointCloudUnmanagedCallbacks[cameraId]);
        }

        /// <summary>
        /// Removes registered callback for @cameraId.
        /// </summary>
        /// <remarks>Replaced by RemoveProfileCallback.</remarks>
        /// <param name="cameraId"></param>
        public void RemovePointCloudCallback(string cameraId) {
            if (cameraId == null) return;
            _pointCloudCallbacks.Remove(cameraId);
            _SetPointCloudCallback(cameraId, null);
            _pointCloudUnmanagedCallbacks.Remove(cameraId);
        }

        /// <summary>
        /// The profile holds only points with positive intensity, and the header is a managed copy.
        /// </summary>
        public delegate void ProfileCallback(IList<Point> profile, Header header);
        private readonly Dictionary<string, ProfileCallback> _profileCallbacks = new Dictionary<string, ProfileCallback>();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void ProfileUnmanagedCallback(string cameraId, Point* points, int* pointCount, Header* header);
        private readonly Dictionary<string, ProfileUnmanagedCallback> _profileUnmanagedCallbacks = new Dictionary<string, ProfileUnmanagedCallback>();

        /// <summary>
        /// ProfileUnmanagedHandler
        /// Expects for every time when grabber acknowledges another data from camera.
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="points"></param>
        /// <param name="pointCount"></param>
        /// <param name="header"></param>
        private unsafe void ProfileUnmanagedHandler(string cameraId, Point* points, int* pointCount,  Header* header) {
            IList<Point> buffer;
            // Points are converted before the lookup, so this work runs even when no callback is
            // registered for the id.
            Convert(points, pointCount, out buffer);

            if (_profileCallbacks.TryGetValue(cameraId, out ProfileCallback callback))
            {
                // SetProfileCallback accepts null and stores it, so a registered id can map to
                // null. This check skips the call in that case.
                if (callback != null)
                {
                    try
                    {
                        Convert(header, out var headerData);
                        callback(buffer, headerData);
                    }
                    catch (Exception) {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// zValues and intensityValues each hold lineLength elements for one line of the given
        /// layer.
        /// </summary>
        public delegate void LineCallback(int layerId, float[] zValues, float[] intensityValues, int lineLength, double xStep, Header header);
        readonly Dictionary<string, LineCallback> _lineCallbacks = new Dictionary<string, LineCallback>();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void LineUnmanagedCallback(string cameraId, int layerId, float* zValues, float* intensityValues, int lineLength, double xStep, Header* header);
        readonly Dictionary<string, LineUnmanagedCallback> _lineUnmanagedCallbacks = new Dictionary<string, LineUnmanagedCallback>();

        /// <summary>
        /// Lookups use the composite key cameraId_layerId, so each camera can have a separate
        /// callback for every layer from 0 to 9.
        /// </summary>
        private unsafe void LineUnmanagedHandler(string cameraId, int layerId, float* zValues, float* intensityValues, int line_length, double xStep, Header* header) {
            if (_lineCallbacks.TryGetValue(cameraId+ "_" + layerId.ToString(), out LineCallback callback))
            {
                if (callback != null)
                {
                    try
                    {
                        Convert(header, out var headerData);
                        // Both arrays are copied with line_length elements. A length of zero gives
                        // empty arrays.
                        float[] zValueArr = Convert(zValues, line_length);
                        float[] intensityValueArr = Convert(intensityValues, line_length);
                        callback(layerId, zValueArr, intensityValueArr, line_length, xStep, headerData);
                    }
                    catch (Exception) {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// zValues and intensityValues hold batchLength lines of lineLength values each, stored one
        /// after another. For example, lineLength 2048 and batchLength 100 give 204800 floats, and
        /// line k starts at k*2048. lineHeaders has one entry per line.
        /// </summary>
        public delegate void BatchCallback(int layerId, float[] zValues, float[] intensityValues, int lineLength, int batchLength, double xStep, IList<Header> lineHeaders);
        readonly Dictionary<string, BatchCallback> _batchCallbacks = new Dictionary<string, BatchCallback>();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void BatchUnmanagedCallback(string cameraId, int layerId, float* zValues, float* intensityValues, int lineLength, int batchLength, double xStep, Header* headerLastLine);
        readonly Dictionary<string, BatchUnmanagedCallback> _batchUnmanagedCallbacks = new Dictionary<string, BatchUnmanagedCallback>();

        private unsafe void BatchUnmanagedHandler(string cameraId, int layerId, float* zValues, float* intensityValues, int lineLength, int batchLength, double xStep, Header* lineHeaders) {
            if (_batchCallbacks.TryGetValue(cameraId+ "_" + layerId.ToString(), out BatchCallback callback))
            {
                if (callback != null)
                {
                    try
                    {
                        // batchLength headers are read from the native pointer, one per line, in
                        // the order the lines appear in the value arrays.
                        IList<Header> headerListData = new List<Header>();
                        for (int i = 0; i < batchLength; i++)
                        {
                            headerListData.Add(lineHeaders[i]);

                        }
                        // The element count is lineLength * batchLength in int arithmetic, for
                        // example 2048 * 100 = 204800.
                        var zValueArr = Convert(zValues, lineLength * batchLength);
                        var intensityValueArr = Convert(intensityValues, lineLength * batchLength);
                        callback(layerId, zValueArr, intensityValueArr, lineLength, batchLength, xStep, headerListData);
                    }
                    catch (Exception) {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// Offers a API to process every single profile.
        /// </summary>
        /// <param name="cameraId">target camera</param>
        /// <param name="callback">target function to invoke</param>
        /// <see cref="CameraStatusCode"/>
        public unsafe CameraStatusCode SetProfileCallback(string cameraId, ProfileCallback callback) {
            // A null callback is stored as given. The profile handler then skips the call but
            // stays registered with the driver.
            _profileCallbacks[cameraId] = callback;
            _profileUnmanagedCallbacks[cameraId] = ProfileUnmanagedHandler;
            return (CameraStatusCode)_SetProfileCallback(cameraId, _profileUnmanagedCallbacks[cameraId]);
        }

        /// <summary>
        /// Removes registered callback for @cameraId.
        /// </summary>
        /// <param name="cameraId"></param>
        public void RemoveProfileCallback(string cameraId) {
            if (cameraId == null) return;
            _profileCallbacks.Remove(cameraId);
            _SetProfileCallback(cameraId, null);
            _profileUnmanagedCallbacks.Remove(cameraId);
        }

        public unsafe CameraStatusCode SetLineCallback(string cameraId, int layerId, LineCallback callback) {
            // Layer ids are limited to 0 to 9, matching the ten keys the Remove methods walk.
            // Anything else is rejected before any state changes.
            if (layerId >= 10 || layerId < 0) return CameraStatusCode.CameraErrorParamValueInvalid;
            // The same composite key must be built here, in the handler and in RemoveLineCallback.
            // A change to its format in one place would break lookups.
            _lineCallbacks[cameraId + "_" + layerId.ToString()] = callback;
            _lineUnmanagedCallbacks[cameraId + "_" + layerId.ToString()] = LineUnmanagedHandler;
            return (CameraStatusCode)_SetLineCallback(cameraId, layerId, _lineUnmanagedCallbacks[cameraId + "_" + layerId.ToString()]);
        }

        public void RemoveLineCallback(string cameraId) {
            if (cameraId == null) return;
            // All ten layers are cleared, even ones never registered, so one call removes every
            // line callback of the camera. Native status codes are ignored here.
            for (int i = 0; i < 10; ++i)
            {
                _lineCallbacks.Remove(cameraId + "_" + i.ToString());
                _SetLineCallback(cameraId, i, null);
                _lineUnmanagedCallbacks.Remove(cameraId + "_" + i.ToString());
            }
            
        }

        public unsafe CameraStatusCode SetBatchCallback(string cameraId, int layerId, BatchCallback callback) {
            // Same 0 to 9 layer range as line callbacks.
            if (layerId >= 10 || layerId < 0) return CameraStatusCode.CameraErrorParamValueInvalid;
            _batchCallbacks[cameraId + "_" + layerId.ToString()] = callback;
            _batchUnmanagedCallbacks[cameraId + "_" + layerId.ToString()] = BatchUnmanagedHandler;
            return (CameraStatusCode)_SetBatchCallback(cameraId, layerId, _batchUnmanagedCallbacks[cameraId + "_" + layerId.ToString()]);
        }

        public void RemoveBatchCallback(string cameraId) {
            if (cameraId == null) return;
            // Clears batch callbacks for all ten layers of the camera, ignoring native status
            // codes.
            for (int i = 0; i < 10; ++i)
            {
                _batchCallbacks.Remove(cameraId + "_" + i.ToString());
                _SetBatchCallback(cameraId, i, null);
                _batchUnmanagedCallbacks.Remove(cameraId + "_" + i.ToString());
            }
        }
        #endregion
        #region API function wrappers        
 
        /// <summary>
        /// Start the transmission of the sensor data to the driver
        /// </summary>
        public CameraStatusCode StartGrabbing(string cameraId) {
            return (CameraStatusCode)_StartGrabbing(cameraId);
        }

        /// <summary>
        /// Stop the transmission of the sensor data to the driver
        /// </summary>
        public CameraStatusCode StopGrabbing(string cameraId) {
            return (CameraStatusCode)_StopGrabbing(cameraId);
        }

        /// <summary>
        /// Clear the batch buffers of the driver
        /// </summary>
        public CameraStatusCode ClearBatchBuffers(string cameraId) {
            return (CameraStatusCode)_ClearBatchBuffers(cameraId);
        }

        /// <summary>
        /// Set the sorting order for batch/line data
        /// </summary>
        public CameraStatusCode SetLineSortingOrder(string cameraId, SortingOrder sortingOrder)
        {
            return (CameraStatusCode)_SetLineSortingOrder(cameraId, (int)sortingOrder);
        }

        /// <summary>
        /// Set the dynamic sensor control parameters
        /// </summary>
        /// <param name="paramSetCount">Number of parameter sets</param>
        /// <param name="controlParameters">Array containing the parameter sets</param>
        public CameraStatusCode DynamicSensorCtrlParameters(string cameraId, int paramSetCount, DynSensorControl[] controlParameters) {
            return (CameraStatusCode)_DynamicSensorCtrlParameters(cameraId, paramSetCount, controlParameters);
        }

        /// <summary>
        /// Perform CMM measure and auto height and pulse length correction
        /// </summary>
        /// <param name="cameraId">The camera ID</param>
        /// <param name="xCalibFile">X-Calibration file</param>
        /// <param name="zCalibFile">Z-Calibration file</param>
        /// <param name="grooveHeightsExpected">Vector of maximum 5 expected groove heights</param>
        /// <param name="results">The results (see FsApi::FieldCalibrationResults for details)</param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode FieldCalibrationStart(string cameraId, string xCalibFile, string zCalibFile, List<double> grooveHeightsExpected, ref FieldCalibrationResults results) {
            // The native side always receives a five-element array. Unused slots stay 0 and the
            // real count is passed separately.
            double[] grooveHeights = new double[5];
            int numOfGrooveHeightsExpected = grooveHeightsExpected.Count();
            // More than five expected heights are truncated. For example, 7 values send only the
            // first 5, with a count of 5.
            if (numOfGrooveHeightsExpected > 5)
            {
                numOfGrooveHeightsExpected = 5;
            }
            for(int index = 0; index < numOfGrooveHeightsExpected; index++)
            {
                grooveHeights[index] = grooveHeightsExpected[index];
            }

            // results goes by ref, so the native call fills the fixed-size arrays in place.
            return (CameraStatusCode)_FieldCalibrationStart(cameraId, xCalibFile, zCalibFile, grooveHeights, numOfGrooveHeightsExpected, ref results);
        }

        /// <summary>
        /// Perform intensity calibration
        /// </summary>
        /// <param name="cameraId">The camera ID</param>
        /// <param name="xCalibrationFile">X-Calibration file</param>
        /// <param name="zCalibrationFile">Z-Calibration file</param>
        /// <param name="intensityCalibrationFile">Intensity calibration file</param>
        /// <param name="smoothHorizontal">Smooth intensity image horizontally</param>
        /// <param name="gain">Gain for calibration, options are: 1.0, 0.5, or 0.125</param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode IntensityCalibrationStart(string cameraId, string xCalibrationFile, string zCalibrationFile, string intensityCalibrationFile, bool smoothHorizontal, double gain) {
            return (CameraStatusCode)_IntensityCalibrationStart(cameraId, xCalibrationFile, zCalibrationFile, intensityCalibrationFile, smoothHorizontal, gain);
        }

        /// <summary>
        /// To check for the calibration progress is done periodically
        /// </summary>
        /// <param name="cameraId">The camera ID</param>
        /// <param name="progressBitmap">Bitmap showing the progress</param>
        /// <returns>double: Calibration progress between 0.0 and 100.0</returns>
        public double IntensityCalibrationProgress(string cameraId, string progressBitmap) {
            return _IntensityCalibrationProgress(cameraId, progressBitmap);
        }

        /// <summary>
        /// Stop an intensity calibration
        /// </summary>
        /// <param name="cameraId">The camera ID</param>
        /// <param name="correctedBitmap">Bitmap showing the progress</param>
        public void IntensityCalibrationStop(string cameraId, string correctedBitmap) {
            _IntensityCalibrationStop(cameraId, correctedBitmap);
        }

        /// <summary>
        /// Save intensity calibration data
        /// </summary>
        /// <param name="cameraId">The camera ID</param>
        /// <param name="outputFile">Output .txt file</param>
        /// <returns>True if success</returns>
        public bool IntensityCalibrationSave(string cameraId, string outputFile) {
            return _IntensityCalibrationSave(cameraId, outputFile);
        }

        /// <summary>
        /// Perform a ZCompensation calibration
        /// </summary>
        /// <param name="cameraId">The camera ID</param>
        /// <param name="direction">The direction in which to perform the calibration: 0 for Dark to Bright, 1 for Bright to Dark</param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode ZCompensationCalibrationStart(string cameraId, int direction) {
            return (CameraStatusCode)_ZCompensationCalibrationStart(cameraId, direction);
        }

        /// <summary>
        /// Signal the start of a new ZCompensation level for Dark to Bright mode, has no effect for other directions
        /// </summary>
        /// <param name="cameraId">The camera ID</param>
        /// <param name="direction">The direction in which the calibration is performed, only Dark to Bright is supported</param>
        public void ZCompensationCalibrationStartNewLevel(string cameraId, int direction) {
            _ZCompensationCalibrationStartNewLevel(cameraId, direction);
        }

        /// <summary>
        /// Save ZCompensation calibration data
        /// </summary>
        /// <param name="cameraId">The camera ID</param>
        /// <param name="outputFile">Output .txt file</param>
        /// <returns>True if success</returns>
        public bool ZCompensationCalibrationSave(string cameraId, string outputFile) {
            return _ZCompensationCalibrationSave(cameraId, outputFile);
        }

        /// <summary>
        /// To check for the calibration progress is done periodically
        /// </summary>
        /// <param name="cameraId">The camera ID</param>
        /// <param name="progressBitmap">Bitmap showing the progress, pass empty string to ignore this parameter</param>
        /// <param name="levelsX">Result buffer, contains the exposure levels from left to right</param>
        /// <param name="levelsY">Result buffer, contains the exposure levels from top to bottom</param>
        public void ZCompensationCalibrationProgress(string cameraId, string progressBitmap, out double[] levelsX, out double[] levelsY) {
            // The native call can return at most 4096 levels per axis, the capacity passed as
            // levelsMax.
            levelsX = new double[4096];
            levelsY = new double[4096];
            int levelsCountX;
            int levelsCountY;
            _ZCompensationCalibrationProgress(cameraId, progressBitmap, levelsX, 4096, out levelsCountX, levelsY, 4096, out levelsCountY);
            
            // The buffers are trimmed to the counts the driver reports. For example, 12 X levels
            // leave levelsX with length 12.
            Array.Resize(ref levelsX, levelsCountX);
            Array.Resize(ref levelsY, levelsCountY);
        }

        public ZCompensationCalibrationStatus ZCompensationCalibrationGetStatus(string cameraId) {
            return (ZCompensationCalibrationStatus)_ZCompensationCalibrationGetStatus(cameraId);
        }

        public bool ZCompensationCalibrationRemoveLatest(string cameraId, int direction) {
            return _ZCompensationCalibrationRemoveLatest(cameraId, direction);
        }

        public bool ZCompensationCalibrationVisualizeResult(string calibrationFile, int direction, string darkToBrightFile, string brightToDarkFile) {
            return _ZCompensationCalibrationVisualizeResult(calibrationFile, direction, darkToBrightFile, brightToDarkFile);
        }

        public bool ZCompensationCalibrationVisualizeCurrent(string cameraId, int direction, string darkToBrightFile, string brightToDarkFile) {
            return _ZCompensationCalibrationVisualizeCurrent(cameraId, direction, darkToBrightFile, brightToDarkFile);
        }

        /// <summary>
        /// FieldCalibrationSave
        /// Save pulse length and gain values to connected sensor.
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="calibFile"></param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode FieldCalibrationSave(string cameraId, string fileName) {
            return (CameraStatusCode)_FieldCalibrationSave(cameraId, fileName);
        }

        #endregion

        #region Get&Set functions
        /// <summary>
        /// SetParameter
        /// Set camera parameter for @cameraId and @name
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="name">Name of parameter see FsApi::Constants</param>
        /// <param name="value"></param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode SetParameter(string cameraId, string name, float value) {
            return (CameraStatusCode)_SetFloatParameter(cameraId, name, value);
        }

        /// <summary>
        /// SetParameter
        /// Set camera parameter for @cameraId and @name
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="name">Name of parameter see FsApi::Constants</param>
        /// <param name="value"></param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode SetParameter(string cameraId, string name, int value) {
            return (CameraStatusCode)_SetIntParameter(cameraId, name, value);
        }

        /// <summary>
        /// SetLayerParameter
        /// Set layer camera parameter for @cameraId and @layerID and @name
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="layerId"></param>
        /// <param name="name">Name of parameter see FsApi::Constants</param>
        /// <param name="value"></param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode SetLayerParameter(string cameraId, int layerId, string name, float value) {
            return (CameraStatusCode)_SetLayerFloatParameter(cameraId, layerId, name, value);
        }

        /// <summary>
        /// SetLayerParameter
        /// Set layer camera parameter for @cameraId and @layerID and @name
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="layerId"></param>
        /// <param name="name">Name of parameter see FsApi::Constants</param>
        /// <param name="value"></param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode SetLayerParameter(string cameraId, int layerId, string name, int value) {
            return (CameraStatusCode)_SetLayerIntParameter(cameraId, layerId, name, value);
        }

        public unsafe CameraStatusCode GetLayerParameter(string cameraId, int layerId, string name, out int value) {
            // The native call writes through a pointer to a local. The result is then copied to
            // the out parameter even when the status is an error, so check the status before
            // trusting value.
            int tmp;
            var res = _GetLayerIntParameter(cameraId, layerId, name, &tmp);
            value = tmp;
            return (CameraStatusCode)res;
        }

        public unsafe CameraStatusCode GetLayerParameter(string cameraId, int layerId, string name, out float value) {
            // Same pattern as the int overload. value is set even on failure.
            float tmp;
            var res = _GetLayerFloatParameter(cameraId, layerId, name, &tmp);
            value = tmp;
            return (CameraStatusCode)res;
        }

        /// <summary>
        /// SetParameter
        /// Set camera parameter for @cameraId and @name
        /// <remarks>"Cm7Spp::FieldCalibrationBlock" is the only use case for this function.</remarks>
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="name">Name of parameter see FsApi::Constants</param>
        /// <param name="value"></param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode SetParameter(string cameraId, string name, double value) {
            return (CameraStatusCode)_SetDoubleParameter(cameraId, name, value);
        }

        public CameraStatusCode SetParameter(string cameraId, string name, string value) {
            return (CameraStatusCode)_SetStringParameter(cameraId, name, value);
        }

        /// <summary>
        /// GetParameter
        /// Get camera parameter for @cameraId and @name with return value of float.
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="name">Name of parameter see FsApi::Constants</param>
        /// <param name="pValue">pointer to return value</param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public unsafe CameraStatusCode GetParameter(string cameraId, string name, out float value) {
            float tmp;
            // The value is copied regardless of status, so callers must check the returned code.
            var res = _GetFloatParameter(cameraId, name, &tmp);
            value = tmp;
            return (CameraStatusCode)res;
        }

        /// <summary>
        /// GetParameter
        /// Get camera parameter for @cameraId and @name with return value of double.
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="name">Name of parameter see FsApi::Constants</param>
        /// <param name="pValue">pointer to return value</param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public unsafe CameraStatusCode GetParameter(string cameraId, string name, out double value) {
            double tmp;
            var res = _GetDoubleParameter(cameraId, name, &tmp);
            value = tmp;
            return (CameraStatusCode)res;
        }

        /// <summary>
        /// GetParameter
        /// Get camera parameter for @cameraId and @name with return value of integer
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="name">Name of parameter see <a href="Vevo.h#L919">Vevo.h#L919</a></param>
        /// <param name="pValue">pointer to return value</param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public unsafe CameraStatusCode GetParameter(string cameraId, string name, out int value) {
            int tmp;
            var res = _GetIntParameter(cameraId, name, &tmp);
            value = tmp;
            return (CameraStatusCode)res;
        }

        public unsafe CameraStatusCode GetParameterSupport(string cameraId, string name, out bool value)
        {
            bool tmp;
            // bool is passed by pointer, so the native side must write a value of the size the
            // runtime uses for bool here.
            var res = _GetParameterSupport(cameraId, name, &tmp);
            value = tmp;
            return (CameraStatusCode)res;
        }

        public unsafe CameraStatusCode AdjustRoiAndFps(string cameraId, int roiOperation, int inValue, out int outValue) {
            int tmp;
            // The adjusted result is copied out whatever the status.
            var res = _AdjustRoiAndFps(cameraId, roiOperation, inValue, &tmp);
            outValue = tmp;
            return (CameraStatusCode)res;
        }

        /// <summary>
        /// GetParameter
        /// Get camera parameter for @cameraId and @name with return value of string.
        /// 
        /// The output string must be with a max character length of 256.
        /// </summary>
        /// <remarks>
        /// We can not retrieve a StringBuilder pointer from native function with StringBuilder as parameter,<br />
        /// which forced us to use IntPtr return type, but for some reason it didn't worked.
        /// So, StringBuilder must be with a max character length.
        /// </remarks>
        /// <param name="cameraId"></param>
        /// <param name="name">Name of parameter see <a href="Vevo.h#L919">Vevo.h#L919</a></param>
        /// <param name="pValue">pointer to return value</param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode GetParameter(string cameraId, string name, out string value) {
            // MSDN states that the supplied buffer must be at least the length of the data + 1 to further allow the PInvoker 
            // to append a null character to make sure we have valid string in unmanaged world.
            // This should resolve the issue with possible heap corruption
            var strBuilder = new StringBuilder(256);
            // On any status other than CameraOk an empty string is returned instead of the buffer
            // contents.
            var res = (CameraStatusCode)_GetStringParameter(cameraId, name, strBuilder);
            value = (res == CameraStatusCode.CameraOk) ? strBuilder.ToString() : "";
            return res;
        }

        #endregion

        #region Connection handling
        /// <summary>
        /// Close
        /// Closes every available camera connection.
        /// </summary>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode Close() {
            return (CameraStatusCode)_Close();
        }

        /// <summary>
        /// Open
        /// Open one or more camera connection.
        /// <remarks>
        /// <param name="cameraCount"></param>
        /// </remarks>
        /// <param name="timeout">in ms - to find all cameras</param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        /// </summary>
        public CameraStatusCode Open(ref int cameraCount, out List<string> cameraIds, int timeout) {
            // cameraIds stays null unless the open succeeds with at least one camera.
            cameraIds = null;

            var result = _Open(ref cameraCount, out var pCameraIds, timeout);

            // The ids are read only when the status is CameraOk and the count is positive.
            // Otherwise the native pointer is never touched.
            if ((int)CameraStatusCode.CameraOk == result && cameraCount > 0)
            {
                cameraIds = ToList(pCameraIds, cameraCount);
                return (CameraStatusCode)result;
            }

            // On failure, or when no cameras are found, the count is reset to 0, so cameraCount
            // and cameraIds always agree.
            cameraCount = 0;
            return (CameraStatusCode)result;
        }

        /// <summary>
        /// Discover
        /// Search for cameras.
        /// <remarks>
        /// <param name="cameraCount"></param>
        /// </remarks>
        /// <param name="timeout">in ms - to find all cameras</param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        /// </summary>
        public CameraStatusCode Discover(ref int cameraCount, out List<string> cameraIds, int timeout) {
            cameraIds = null;

            var result = _Discover(ref cameraCount, out var pCameraIds, timeout);

            // Could provide cameraIDs even we have CameraStatusCode.CameraDetected, because the camera is detected but not connected.
            if (cameraCount > 0)
            {    
                cameraIds = ToList(pCameraIds, cameraCount);
            }

            return (CameraStatusCode)result;
        }

        /// <summary>
        /// Connect
        /// Connect to a specific camera.
        /// <param name="cameraId"></param>
        /// <param name="ipv4"></param>
        /// </summary>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode Connect(string cameraId, string ipv4) {
            return (CameraStatusCode)_Connect(cameraId, ipv4);
        }
        #endregion

        #region Special functions
        /// <summary>
        /// Set peak detection parameters.
        /// </summary>
        /// <returns>CameraStatusCode</returns>
        public CameraStatusCode SetPeakDetectionParameters(string cameraId, MaterialType type, DetectionSensitivity sensitivity) {
            return (CameraStatusCode)_SetPeakDetectionParameters(cameraId, type, sensitivity);
        }

        /// <summary>
        /// Expects to be a byte array of 128 bytes in size
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="data">128 bytes array as expectation</param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode WriteToSensorFlash(string cameraId, byte[] data, int dataLength) {
            // dataLength is passed separately from the array, so it must not exceed data.Length.
            return (CameraStatusCode)_WriteSensorData(cameraId, data, dataLength);
        }

        public unsafe CameraStatusCode ConvertPixelsToMicrometers(string cameraId, float pixelX, float pixelZ, out float xValue, out float zValue) {
            // The inputs seed the locals, which the native call overwrites in place with
            // micrometre values.
            float x = pixelX;
            float z = pixelZ;
            int result = _ConvertPixelsToMicrometers(cameraId, &x, &z);
            xValue = x;
            zValue = z;
            return (CameraStatusCode)result;
        }

        /// <summary>
        /// Fetches the data from camera.
        ///
        /// Please note that ReadSensorData would strongly expect 128 bytes to be red. <br />
        /// If not then it will fail by unknown or undefined reasons.
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="data">128 bytes if not then heap corruption will be the reward which is undefined</param>
        /// <param name="dataLength"></param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode ReadSensorData(string cameraId, out byte[] data, out int dataLength) {
            // On failure the caller gets an empty array and a length of 0, never null.
            data = new byte[0];
            dataLength = 0;

            int err = _ReadSensorData(cameraId, out var ptr, out var bytes);
            var res = (CameraStatusCode)err;
            if (CameraStatusCode.CameraOk == res)
            {
                try
                {
                    // ToInt32 narrows the pointer-sized length. A length above int.MaxValue
                    // throws, which lands in the catch.
                    dataLength = bytes.ToInt32(); //otherwise System.IntPtr is UInt64
                    data = new byte[dataLength];
                    Marshal.Copy(ptr, data, 0, dataLength);
                }
                catch (Exception)
                {
                    // Any failure while copying is reported as CameraErrorFlashRead, even though
                    // the native read returned CameraOk.
                    return CameraStatusCode.CameraErrorFlashRead;
                }
            }
            return res;
        }

        /// <summary>
        /// UseVirtualCamera
        /// Establish connection with <path/to/vircam.points> if you have one<br/>
        /// This option will overwrite any existing connection.
        /// </summary>
        /// <param name="pathToPoints">vircam.points</param>
        /// <returns>CameraStatusCode</returns>
        /// <see cref="CameraStatusCode"/>
        public CameraStatusCode UseVirtualCamera(string pathToPoints, char separator = ';') {
            // Defaults to ';' as the separator in the points file.
            return (CameraStatusCode)_UseVirtualCamera(pathToPoints, separator);
        }

        /// <summary>
        /// Checks if the given @cameraId is still there.
        /// </summary>
        /// <param name="cameraId"></param>
        /// <returns>CameraStatusCode</returns>
        public CameraStatusCode IsConnected(string cameraId) {
            return (CameraStatusCode)_IsConnected(cameraId);
        }

        // Native library imports: assume that the library is accessible
        // Default location is at C:/Windows/system32/ as of 2014.11.28
        // http://msdn.microsoft.com/en-us/library/aa309387(v=vs.71).aspx
        // Below are the restrictions by Windows

        /* Explicit DLL Loading:
                        Default search order for desktop applications:
                        1. DLL search order for desktop applications
                        2. The directory from which the application is loaded.
                        3. The system directory. Use the GetSystemDirectory function to get the path of this directory.
                        4. The 16-bit system directory. There is no function that obtains the path of this directory, but it is searched.
                        5. The Windows directory. Use the GetWindowsDirectory function to get the path of this directory.
                        6. The current directory.
                        7. The directories that are listed in the PATH environment variable. */
        /// <summary>
        /// FsApi.DLLNAME<br />
        /// See also: <a href='http://msdn.microsoft.com/library/7k2yfk98.aspx'>CallingConvention</a><br />
        /// </summary>
        private const string FsApiDll = "Vevo.dll";

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _Close();

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _Connect(string cameraId, string ipv4);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _GetDeviceVersion(string cameraId, StringBuilder deviceVersion);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int _GetDoubleParameter(string cameraId, string name, double* value);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int _GetFloatParameter(string cameraId, string name, float* value);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int _GetIntParameter(string cameraId, string name, int* value);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int _GetParameterSupport(string cameraId, string name, bool* value);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int _AdjustRoiAndFps(string cameraId, int roiOperation, int inValue, int* outValue);

        /// <summary>
        /// At this time we can not use StringBuilder as parameter for PInvoker "_GetStringParameter".<br />
        /// Windows restriction "A buffer's maximum size is 64 KB".
        /// </summary>
        /// <param name="cameraId"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _GetStringParameter(string cameraId, string name, StringBuilder value);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _GetSerialNumber(string cameraId, StringBuilder serialNumber);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _Open(ref int cameraCount, out IntPtr cameraIds, int timeout);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _Discover(ref int cameraCount, out IntPtr cameraIds, int timeout);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetDoubleParameter(string cameraId, string name, double value);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetFloatParameter(string cameraId, string name, float value);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetLayerFloatParameter(string cameraId, int layerId, string name, float value);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetRawImageCallback(string cameraId, [MarshalAs(UnmanagedType.FunctionPtr)] RawImageUnManagedCallback callback);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetIntParameter(string cameraId, string name, int value);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetLayerIntParameter(string cameraId, int layerId, string name, int value);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int _GetLayerIntParameter(string cameraId, int layerId, string name, int* value);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int _GetLayerFloatParameter(string cameraId, int layerId, string name, float* value);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetPeaksGrabbedCallback(string cameraId, [MarshalAs(UnmanagedType.FunctionPtr)] PeakGrabberUnmanagedCallback callback);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetPointCloudCallback(string cameraId, [MarshalAs(UnmanagedType.FunctionPtr)] PointCloudUnmanagedCallback callback);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetFrameGrabbedCallback(string cameraId, [MarshalAs(UnmanagedType.FunctionPtr)] FrameGrabberUnManagedCallback callback);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetProfileCallback(string cameraId, [MarshalAs(UnmanagedType.FunctionPtr)] ProfileUnmanagedCallback callback);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetLineCallback(string cameraId, int layerId, [MarshalAs(UnmanagedType.FunctionPtr)] LineUnmanagedCallback callback);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetBatchCallback(string cameraId, int layerId, [MarshalAs(UnmanagedType.FunctionPtr)] BatchUnmanagedCallback callback);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetStringParameter(string cameraId, string name, string value);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _StartGrabbing(string cameraId);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _StopGrabbing(string cameraId);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _ClearBatchBuffers(string cameraId);

        /// <summary>
        /// The array is marshalled as a pointer to its first element for the duration of the call.
        /// </summary>
        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _WriteSensorData(string cameraId, byte[] data, int dataLength);

        /// <summary>
        /// The driver returns both the data pointer and its length by out parameter. The length is
        /// pointer-sized and is narrowed by ReadSensorData.
        /// </summary>
        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _ReadSensorData(string cameraId, out IntPtr data, out IntPtr dataLength);


        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _UseVirtualCamera(string pathToPoints, char separator);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _IsConnected(string cameraId);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetLineSortingOrder(string cameraId, int sortingOrder);

        /// <summary>
        /// The array is marshalled as a contiguous block of DynSensorControl records. paramSetCount
        /// should not exceed its length.
        /// </summary>
        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _DynamicSensorCtrlParameters(string cameraId, int paramSetCount, DynSensorControl[] controlParameters);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int _ConvertPixelsToMicrometers(string cameraId, float* xValue, float* zValue);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _FieldCalibrationStart(string cameraId, string xCalibFile, string zCalibFile, double[] grooveHeightsExpected, int numOfGrooveHeightsExpected, ref FieldCalibrationResults results);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _IntensityCalibrationStart(string cameraId, string xCalibrationFile, string zCalibrationFile, string intensityCalibrationFile, bool smoothHorizontal, double gain);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern double _IntensityCalibrationProgress(string cameraId, string progressBitmapFile);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void _IntensityCalibrationStop(string cameraId, string correctedBitmap);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool _IntensityCalibrationSave(string cameraId, string outputFile);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _ZCompensationCalibrationStart(string cameraId, int direction);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void _ZCompensationCalibrationStartNewLevel(string cameraId, int direction);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool _ZCompensationCalibrationSave(string cameraId, string outputFile);

        /// <summary>
        /// levelsMaxX and levelsMaxY tell the driver the capacity of the arrays. The out counts
        /// give how many entries it filled.
        /// </summary>
        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void _ZCompensationCalibrationProgress(string cameraId, string outputFile, double[] levelsX, int levelsMaxX, out int levelsCountX, double[] levelsY, int levelsMaxY, out int levelsCountY);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _ZCompensationCalibrationGetStatus(string cameraId);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool _ZCompensationCalibrationRemoveLatest(string cameraId, int direction);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool _ZCompensationCalibrationVisualizeResult(string calibrationFile, int direction, string darkToBrightFile, string brightToDarkFile);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool _ZCompensationCalibrationVisualizeCurrent(string cameraID, int direction, string darkToBrightFile, string brightToDarkFile);

        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _FieldCalibrationSave(string cameraId, string calibFile);


        [DllImport(FsApiDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int _SetPeakDetectionParameters(string cameraId, MaterialType type, DetectionSensitivity sensitivity);
        #endregion

        #region Ansillary functions

        /// <summary>
        /// A sentinel value for points with no measurement. Compare against it before using a
        /// coordinate.
        /// </summary>
        public const float NoMeasurement = 9.999999e6f;

        /// <summary>
        /// The driver returns an array of count pointers to ANSI C strings. Both the pointer table
        /// and each string are read. count must not exceed what the driver returned.
        /// </summary>
        private static List<string> ToList(IntPtr ptrToCStringArray, int count)
        {
            var arr = new IntPtr[count];
            var res = new string[count];

            // Copies the pointer table first, then each pointer is turned into a managed string.
            Marshal.Copy(ptrToCStringArray, arr, 0, count);
            for (int i = 0; i < count; i++)
            {
                res[i] = Marshal.PtrToStringAnsi(arr[i]);
            }

            return res.ToList();
        }
        #endregion

        public static byte[] ConvertPeakDataToImage(IList<Peak> peaks, int width, int height)
        {
            // An empty list returns null, not a blank image, so callers must check for null.
            if (!peaks.Any())
            {
                return null;
            }

            // The image is row-major with one byte per pixel, width * height bytes, and starts all
            // zero.
            byte[] image = new byte[height * width];
            // Peaks outside the image are skipped. Y is truncated to its row, so X 10, Y 3.7 at
            // width 640 lands at index 3*640+10 = 1930. A later peak on the same pixel overwrites
            // an earlier one.
            foreach (var p in peaks.Where(p => p.X >= 0 && p.X < width && p.Y >= 0 && p.Y < height)) {
                image[p.X + (int) p.Y * width] = (byte) p.Intensity;
            }
            return image;
        }

        public static byte[] ConvertPointCloudToImage(IList<Point> pointCloud, int width, int height)
        {
            if (!pointCloud.Any())
            {
                return null;
            }

            byte[] image = new byte[height * width];
            // Same bounds filter, but X is a float. X 10.6, Y 3 at width 640 gives 1930.6,
            // truncated to index 1930.
            foreach (var p in pointCloud.Where(p => p.X >= 0 && p.X < width && p.Y >= 0 && p.Y < height)) {
                image[(int) (p.X + (int) p.Y * width)] = (byte) p.Intensity;
            }
            return image;
        }

        #region Internal helper functions

        /// <summary>
        /// Points with Intensity of zero or less are dropped, so dst can hold fewer than
        /// *srcItemCount entries.
        /// </summary>
        private unsafe void Convert(Point* src, int* srcItemCount, out IList<Point> dst) {
            dst = new List<Point>();
            for (int i = 0; i < *srcItemCount; ++i)
            {
                if (src[i].Intensity > 0)
                {
                    dst.Add(new Point { X = src[i].X, Y = src[i].Y, Intensity = src[i].Intensity, InterleavePhase = src[i].InterleavePhase });
                }
            }
        }

        private unsafe void Convert(Header* src, out Header dst) {
             // Fields are copied one by one from native memory into a managed Header that the
             // callback can keep.
             dst = new Header {
                 EnabledFields = src->EnabledFields,
                 ReceptionQueueSize = src->ReceptionQueueSize,
                 ReceptionFrequency = src->ReceptionFrequency,
                 Index = src->Index,
                 InputState = src->InputState,
                 PulseWidth = src->PulseWidth,
                 Location = src->Location
             };
            
        }

        /// <summary>
        /// Copies srcItemCount floats from native memory. A count of zero returns an empty array.
        /// </summary>
        private unsafe float[] Convert(float* src, int srcItemCount) {
            float[] dst = new float[srcItemCount];
            for (int i = 0; i < srcItemCount; i++)
            {
                dst[i] = src[i];
            }
            return dst;
        }

        /// <summary>
        /// Bit #0 represents wether the sensor detected an invalid signal (0) or valid signal (1).<br />
        /// Bit #1 represents internal detection status,<br />
        /// see SensorState enumeration on line 530 in <a href="Vevo.h#L530">Vevo.h</a>.<br />
        /// Bit #2 represents the actual interleave phase.<br />
        /// Bit #3-7 is reserved and should not be used.<br />
        /// </summary>
        /// <param name="bit">@Bit.InputState</param>
        /// <param name="bitmask">inputState</param>
        /// <returns>true or false</returns>
        public static bool IsBitSet(ulong bit, ulong bitmask) {
            // True if any bit of bit is set in bitmask. Passing a mask with several bits tests
            // whether any of them is set, not all of them.
            return (bitmask & bit) != 0;
        }

        #endregion
    }
}
