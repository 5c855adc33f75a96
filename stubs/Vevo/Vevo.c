/* Stand-in for the native sensor driver Vevo.dll that FsApi (OblaRa.FsApiNet.Model) imports (cdecl, exports named as
 * the DllImports in FsApi.cs). Not the real driver: it knows one camera, keeps every parameter set
 * on it (int, float, double, string; plain and per layer 0-9) in memory, gives a serial number and
 * a version, describes itself as one sensor kind, keeps data written to the sensor memory, and
 * from StartGrabbing until StopGrabbing streams frames, computed from the parameters it holds,
 * through every registered callback. Calibration calls answer success and do nothing. Built by OblaRa.FsApiNet.Model's project into libVevo.dll.so (not on Windows). */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

enum { Ok = 0, Detected = 1, ParamValueInvalid = 2 }; /* CameraStatusCode */

typedef struct { float X, Y, Intensity; int32_t Phase; } Point;
typedef struct { int32_t X; float Y, Intensity; int32_t Phase; } Peak;
typedef struct {
    uint64_t EnabledFields; uint32_t ReceptionQueueSize;
    union { double ReceptionFrequency; uint64_t TimeStamp; };
    uint32_t Index; uint8_t InputState; float PulseWidth; int32_t Location;
} Header;
_Static_assert(sizeof(Header) == 40, "Header is 40 bytes");
typedef struct { int32_t Location, Height, Offset; float PulseWidth; int32_t Threshold; } DynSensorControl;
typedef struct {
    double averageStd, maximumStd, minimumStd, averageIntensity, usedPulseLength; uint64_t calibrationBlock;
    double averageAbsoluteDeviation, maximumAbsoluteDeviation, grooveMeasurements[5];
    uint64_t numOfGrooveMeasurements; double calculatedGrooveCorrection, profileZValues[2048], profileStdDevValues[2048];
} FieldCalibrationResults;

typedef void (*ProfileCb)(const char*, Point*, int*, Header*);
typedef void (*LineCb)(const char*, int, float*, float*, int, double, Header*);
typedef void (*BatchCb)(const char*, int, float*, float*, int, int, double, Header*);
typedef void (*RawImageCb)(const char*, unsigned char*, int*, Header*);
typedef void (*PeakCb)(const char*, Peak*, int*, int*, double*, unsigned int*);
typedef void (*PointCloudCb)(const char*, Point*, int*, int*, double*, unsigned int*);
typedef void (*FrameCb)(const char*, unsigned char*, int*, double*);

#define MAX_POINTS 4096
#define MAX_ROWS 2048
static const char* camera = "camera0";
static const char* ids[] = { "camera0" };
static int connected, zstatus;
static volatile int grabbing;
static pthread_t streamThread;
static pthread_mutex_t callbackLock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static unsigned int frameIndex;
static unsigned char flash[128];
static ProfileCb profileCb; static LineCb lineCb[10]; static BatchCb batchCb[10]; static RawImageCb rawCb;
static PeakCb peakCb; static PointCloudCb cloudCb; static FrameCb frameCb;

/* One stored parameter: kind 'i', 'f', 'd' or 's', layer -1 for plain ones. */
typedef struct { char kind; int layer; char name[128]; int i; float f; double d; char s[256]; } Param;
/* The camera describes itself as a 1200 sensor: 2048 pixels of 6 µm, zero line at row 544. */
static Param params[512] = {
    { 'i', -1, "SensorType", 1200 }, { 'i', -1, "SensorResolutionX", 2048 },
    { 'f', -1, "CalibratedXYResolution", 0, 6.0f }, { 'i', -1, "CalibrationDataIndexZero", 544 },
};
static int paramCount = 4;

static Param* find(char kind, int layer, const char* name, int add) {
    for (int n = 0; n < paramCount; n++)
        if (params[n].kind == kind && params[n].layer == layer && strcmp(params[n].name, name) == 0) return &params[n];
    if (!add || paramCount == 512) return 0;
    params[paramCount].kind = kind; params[paramCount].layer = layer;
    strncpy(params[paramCount].name, name, 127);
    return &params[paramCount++];
}
#define SET(kind, layer, field, value) do { Param* p = find(kind, layer, name, 1); if (!p) return ParamValueInvalid; p->field = value; return Ok; } while (0)
#define GET(kind, layer, field, out) do { Param* p = find(kind, layer, name, 0); if (!p) return ParamValueInvalid; *(out) = p->field; return Ok; } while (0)
#define LAYER(l) if ((l) < 0 || (l) >= 10) return ParamValueInvalid
static int intOr(const char* name, int d) { Param* p = find('i', -1, name, 0); return p ? p->i : d; }

int _Close(void) { connected = 0; return Ok; }
int _Connect(const char* id, const char* ipv4) { if (strcmp(id, camera)) return ParamValueInvalid; connected = 1; return Ok; }
int _IsConnected(const char* id) { return strcmp(id, camera) ? ParamValueInvalid : connected ? Ok : Detected; }
int _Open(int* count, const char*** list, int timeout) { *count = 1; *list = ids; connected = 1; return Ok; }
int _Discover(int* count, const char*** list, int timeout) { *count = 1; *list = ids; return connected ? Ok : Detected; }
int _UseVirtualCamera(const char* path, char separator) { connected = 1; return Ok; }
int _GetDeviceVersion(const char* id, char* buf) { strcpy(buf, "1.0.0 stand-in"); return Ok; }
int _GetSerialNumber(const char* id, char* buf) { strcpy(buf, "SN000001"); return Ok; }

int _SetIntParameter(const char* id, const char* name, int v) { SET('i', -1, i, v); }
int _SetFloatParameter(const char* id, const char* name, float v) { SET('f', -1, f, v); }
int _SetDoubleParameter(const char* id, const char* name, double v) { SET('d', -1, d, v); }
int _SetStringParameter(const char* id, const char* name, const char* v) {
    Param* p = find('s', -1, name, 1); if (!p) return ParamValueInvalid;
    strncpy(p->s, v, 255); return Ok;
}
int _SetLayerIntParameter(const char* id, int layer, const char* name, int v) { LAYER(layer); SET('i', layer, i, v); }
int _SetLayerFloatParameter(const char* id, int layer, const char* name, float v) { LAYER(layer); SET('f', layer, f, v); }
int _GetIntParameter(const char* id, const char* name, int* v) { GET('i', -1, i, v); }
int _GetFloatParameter(const char* id, const char* name, float* v) { GET('f', -1, f, v); }
int _GetDoubleParameter(const char* id, const char* name, double* v) { GET('d', -1, d, v); }
int _GetStringParameter(const char* id, const char* name, char* buf) {
    Param* p = find('s', -1, name, 0); if (!p) return ParamValueInvalid;
    strcpy(buf, p->s); return Ok;
}
int _GetLayerIntParameter(const char* id, int layer, const char* name, int* v) { LAYER(layer); GET('i', layer, i, v); }
int _GetLayerFloatParameter(const char* id, int layer, const char* name, float* v) { LAYER(layer); GET('f', layer, f, v); }
/* A parameter is supported once it holds a value of any kind. */
int _GetParameterSupport(const char* id, const char* name, unsigned char* v) {
    *v = find('i', -1, name, 0) || find('f', -1, name, 0) || find('d', -1, name, 0) || find('s', -1, name, 0);
    return Ok;
}
int _AdjustRoiAndFps(const char* id, int operation, int in, int* out) { *out = in; return Ok; }
int _SetLineSortingOrder(const char* id, int order) { return Ok; }
int _SetPeakDetectionParameters(const char* id, int material, int sensitivity) { return Ok; }
int _DynamicSensorCtrlParameters(const char* id, int count, const DynSensorControl* controls) { return Ok; }
int _ConvertPixelsToMicrometers(const char* id, float* x, float* z) { return Ok; } /* 1 pixel = 1 µm */

int _WriteSensorData(const char* id, const unsigned char* data, int length) {
    if (length < 0 || length > (int)sizeof flash) return ParamValueInvalid;
    memcpy(flash, data, length); return Ok;
}
int _ReadSensorData(const char* id, unsigned char** data, intptr_t* length) { *data = flash; *length = sizeof flash; return Ok; }

#define SETCB(slot, cb) do { pthread_mutex_lock(&callbackLock); slot = cb; pthread_mutex_unlock(&callbackLock); return Ok; } while (0)
int _SetProfileCallback(const char* id, ProfileCb cb) { SETCB(profileCb, cb); }
int _SetLineCallback(const char* id, int layer, LineCb cb) { LAYER(layer); SETCB(lineCb[layer], cb); }
int _SetBatchCallback(const char* id, int layer, BatchCb cb) { LAYER(layer); SETCB(batchCb[layer], cb); }
int _SetRawImageCallback(const char* id, RawImageCb cb) { SETCB(rawCb, cb); }
int _SetPeaksGrabbedCallback(const char* id, PeakCb cb) { SETCB(peakCb, cb); }
int _SetPointCloudCallback(const char* id, PointCloudCb cb) { SETCB(cloudCb, cb); }
int _SetFrameGrabbedCallback(const char* id, FrameCb cb) { SETCB(frameCb, cb); }

/* One frame: width = ParameterStringRoiWidth (default 16) points, point i at (i, i / 2) with
 * intensity ParameterStringBrightness (default 100) on odd i and 0 (no peak) on even i; a line of
 * layer l holds z = i + l; the raw image is width x ParameterStringRoiHeight (default 8) bytes of
 * the brightness; the reception frequency is ParameterStringFrameRate (default 30). */
static void sendFrame(const char* id) {
    static Point points[MAX_POINTS]; static Peak peaks[MAX_POINTS]; static float z[MAX_POINTS], in[MAX_POINTS];
    static unsigned char image[MAX_POINTS * MAX_ROWS];
    int width = intOr("ParameterStringRoiWidth", 16), height = intOr("ParameterStringRoiHeight", 8);
    int brightness = intOr("ParameterStringBrightness", 100), left = 0;
    if (width < 0 || width > MAX_POINTS || height < 0 || height > MAX_ROWS) return;
    Header h = { 0 };
    h.ReceptionFrequency = intOr("ParameterStringFrameRate", 30); h.Index = frameIndex++; h.InputState = 1;
    double freq = h.ReceptionFrequency;
    for (int i = 0; i < width; i++) {
        float intensity = (i % 2) ? (float)brightness : 0;
        points[i] = (Point){ (float)i, i / 2.0f, intensity, 0 };
        peaks[i] = (Peak){ i, i / 2.0f, intensity, 0 };
        in[i] = intensity;
    }
    int count = width, bytes = width * height;
    memset(image, brightness, bytes);
    if (profileCb) profileCb(id, points, &count, &h);
    for (int l = 0; l < 10; l++) {
        for (int i = 0; i < width; i++) z[i] = (float)(i + l);
        if (lineCb[l]) lineCb[l](id, l, z, in, width, 1.0, &h);
        if (batchCb[l]) batchCb[l](id, l, z, in, width, 1, 1.0, &h);
    }
    if (rawCb) rawCb(id, image, &bytes, &h);
    if (peakCb) { count = width; peakCb(id, peaks, &count, &left, &freq, &h.Index); }
    if (cloudCb) { count = width; cloudCb(id, points, &count, &left, &freq, &h.Index); }
    if (frameCb) frameCb(id, image, &bytes, &freq);
}

/* Like the device, frames stream on a thread of their own from StartGrabbing until StopGrabbing,
 * at the frame rate held then. Callbacks are set and called under one lock, so a callback that is
 * removed is not called afterwards. */
static void* stream(void* unused) {
    while (grabbing) {
        pthread_mutex_lock(&callbackLock);
        sendFrame(camera);
        pthread_mutex_unlock(&callbackLock);
        int rate = intOr("ParameterStringFrameRate", 30);
        usleep(1000000 / (rate > 0 ? rate : 30));
    }
    return 0;
}
int _StartGrabbing(const char* id) {
    int width = intOr("ParameterStringRoiWidth", 16), height = intOr("ParameterStringRoiHeight", 8);
    if (width < 0 || width > MAX_POINTS || height < 0 || height > MAX_ROWS) return ParamValueInvalid;
    if (grabbing) return Ok;
    grabbing = 1;
    return pthread_create(&streamThread, 0, stream, 0) ? (grabbing = 0, ParamValueInvalid) : Ok;
}
/* Called from a callback (the stream's own thread) it only ends the stream after that frame. */
int _StopGrabbing(const char* id) {
    if (!grabbing) return Ok;
    grabbing = 0;
    if (!pthread_equal(pthread_self(), streamThread)) pthread_join(streamThread, 0);
    else pthread_detach(streamThread);
    return Ok;
}
int _ClearBatchBuffers(const char* id) { return Ok; }

int _FieldCalibrationStart(const char* id, const char* xFile, const char* zFile, const double* grooves, int n, FieldCalibrationResults* r) {
    memcpy(r->grooveMeasurements, grooves, sizeof r->grooveMeasurements);
    r->numOfGrooveMeasurements = n; return Ok;
}
int _FieldCalibrationSave(const char* id, const char* file) { return Ok; }
int _IntensityCalibrationStart(const char* id, const char* x, const char* z, const char* i, int smooth, double gain) { return Ok; }
double _IntensityCalibrationProgress(const char* id, const char* bitmap) { return 100.0; }
void _IntensityCalibrationStop(const char* id, const char* bitmap) { }
int _IntensityCalibrationSave(const char* id, const char* file) { return 1; }
/* Z compensation: every started level reports ZCompensationCalibrationStatusSucceeded (1). */
int _ZCompensationCalibrationStart(const char* id, int direction) { zstatus = 1; return Ok; }
void _ZCompensationCalibrationStartNewLevel(const char* id, int direction) { zstatus = 1; }
int _ZCompensationCalibrationSave(const char* id, const char* file) { return 1; }
void _ZCompensationCalibrationProgress(const char* id, const char* file, double* lx, int maxx, int* cx, double* ly, int maxy, int* cy) { *cx = 0; *cy = 0; }
int _ZCompensationCalibrationGetStatus(const char* id) { return zstatus; }
int _ZCompensationCalibrationRemoveLatest(const char* id, int direction) { return 1; }
int _ZCompensationCalibrationVisualizeResult(const char* file, int direction, const char* d2b, const char* b2d) { return 0; }
int _ZCompensationCalibrationVisualizeCurrent(const char* id, int direction, const char* d2b, const char* b2d) { return 0; }
