/*
 * Runs FsApi against one driver camera: discovery and connection, parameter round trips, grabbing
 * with profile and line callbacks, identity, sensor flash and range checks. Every test addresses
 * the camera by its fixed id, and only the first test calls Discover or Connect. Anything a test
 * registers or writes stays in the shared driver, so tests undo their callbacks before asserting.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OblaRa.FsApiNet.Model;
using Xunit;

namespace OblaRa.Tests
{
    // FsApi over the driver stand-in stubs/Vevo (libVevo.dll.so beside the test assembly). The
    // tests share that one driver, so they stay in this one class and run in turn.
    public class FsApiTests
    {
        /// <summary>
        /// The id Discover must report, used directly by every other test.
        /// </summary>
        const string Camera = "camera0";
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own FsApi over
        /// the same driver.
        /// </summary>
        readonly FsApi api = new FsApi();

        [Fact]
        public void DiscoverFindsTheCameraAndConnectConnectsIt()
        {
            int count = 0;
            api.Discover(ref count, out var ids, 1000);

            // Exactly one id is expected.
            Assert.Equal(new List<string> { Camera }, ids);
            Assert.Equal(CameraStatusCode.Ok, api.Connect(ids[0], "127.0.0.1"));
            Assert.Equal(CameraStatusCode.Ok, api.IsConnected(ids[0]));
        }

        [Fact]
        public void EachParameterKindReadsBackWhatWasSetPlainAndPerLayer()
        {
            // Each overload sets one value kind; the layer 3 values (9, 4.5) differ from the plain
            // ones (7, 1.5), so a layer read that returned the plain value would fail.
            api.SetParameter(Camera, "Test.Int", 7);
            api.SetParameter(Camera, "Test.Float", 1.5f);
            api.SetParameter(Camera, "Test.Double", 2.25);
            api.SetParameter(Camera, "Test.String", "recipe.txt");
            api.SetLayerParameter(Camera, 3, "Test.Int", 9);
            api.SetLayerParameter(Camera, 3, "Test.Float", 4.5f);

            // All six reads run before any assertion, so a failing status code is reported
            // together with the others.
            var codes = new[]
            {
                api.GetParameter(Camera, "Test.Int", out int i), api.GetParameter(Camera, "Test.Float", out float f),
                api.GetParameter(Camera, "Test.Double", out double d), api.GetParameter(Camera, "Test.String", out string s),
                api.GetLayerParameter(Camera, 3, "Test.Int", out int layerInt), api.GetLayerParameter(Camera, 3, "Test.Float", out float layerFloat)
            };

            Assert.All(codes, c => Assert.Equal(CameraStatusCode.Ok, c));
            Assert.Equal((7, 1.5f, 2.25, "recipe.txt", 9, 4.5f), (i, f, d, s, layerInt, layerFloat));
        }

        [Fact]
        public void GrabbingStreamsFramesToProfileAndLineCallbacksUntilStopped()
        {
            IList<FsApi.Point> profile = null;
            float[] z = null, intensity = null;
            int frames = 0;
            var received = new ManualResetEventSlim();
            // A ROI width of 6 gives six values per frame (the six z values below), and brightness
            // 50 is the intensity checked on the profile.
            api.SetParameter(Camera, FsApi.Constants.ParameterStringRoiWidth, 6);
            api.SetParameter(Camera, FsApi.Constants.ParameterStringBrightness, 50);
            api.SetParameter(Camera, FsApi.Constants.ParameterStringFrameRate, 100);
            api.SetProfileCallback(Camera, (points, header) => profile = points);
            // The line callback for layer 2 runs off the test thread, so frames is counted with
            // Interlocked; the third frame releases the wait.
            api.SetLineCallback(Camera, 2, (layer, zValues, intensities, length, xStep, header) =>
            {
                z = zValues;
                intensity = intensities;
                if (Interlocked.Increment(ref frames) == 3)
                    received.Set();
            });

            var status = api.StartGrabbing(Camera);
            // False if three frames do not arrive within 5 seconds.
            bool streamed = received.Wait(5000);
            api.StopGrabbing(Camera);
            // The count taken right after StopGrabbing must still hold after a 100 ms pause; any
            // later callback would make the check further down fail.
            int framesWhenStopped = frames;
            Thread.Sleep(100);
            // Removed before the assertions, so a failing test leaves no callback in the shared
            // driver.
            api.RemoveProfileCallback(Camera);
            api.RemoveLineCallback(Camera);

            Assert.Equal(CameraStatusCode.Ok, status);
            Assert.True(streamed);
            Assert.Equal(framesWhenStopped, frames);
            // The driver sends 6 points, every even one with intensity 0: FsApi drops those.
            Assert.Equal(new[] { 1f, 3f, 5f }, profile.Select(p => p.X));
            Assert.All(profile, p => Assert.Equal(50f, p.Intensity));
            // The line callback gets all six points, including those with intensity 0 that the
            // profile drops.
            Assert.Equal(new[] { 2f, 3f, 4f, 5f, 6f, 7f }, z);
            Assert.Equal(new[] { 0f, 50f, 0f, 50f, 0f, 50f }, intensity);
        }

        [Fact]
        public void SerialNumberAndVersionAreRead()
        {
            Assert.Equal(CameraStatusCode.Ok, api.GetSerialNumber(Camera, out var serial));
            Assert.Equal(CameraStatusCode.Ok, api.GetDeviceVersion(Camera, out var version));
            Assert.Equal(("SN000001", "1.0.0 stand-in"), (serial, version));
        }

        [Fact]
        public void SensorDataReadsBackWhatWasWritten()
        {
            // The byte cast wraps, so the pattern is no plain ramp: i = 100 gives 300, stored as
            // 44.
            var data = Enumerable.Range(0, 128).Select(i => (byte)(i * 3)).ToArray();

            Assert.Equal(CameraStatusCode.Ok, api.WriteToSensorFlash(Camera, data, data.Length));
            Assert.Equal(CameraStatusCode.Ok, api.ReadSensorData(Camera, out var read, out var length));
            // Both the reported length and every byte must match what was written.
            Assert.Equal(128, length);
            Assert.Equal(data, read);
        }

        [Fact]
        public void OutOfRangeLayerIsParamValueInvalid()
        {
            // Layer 10 and layer -1 are refused alike by callback registration and by parameter
            // setting, while layer 3 is accepted above.
            Assert.Equal(CameraStatusCode.CameraErrorParamValueInvalid, api.SetLineCallback(Camera, 10, delegate { }));
            Assert.Equal(CameraStatusCode.CameraErrorParamValueInvalid, api.SetBatchCallback(Camera, -1, delegate { }));
            Assert.Equal(CameraStatusCode.CameraErrorParamValueInvalid, api.SetLayerParameter(Camera, 10, "Test.Int", 1));
        }

        [Fact]
        public void FailedStringReadGivesEmptyText()
        {
            // Even when the read fails, the out string is "" and not null.
            Assert.NotEqual(CameraStatusCode.Ok, api.GetParameter(Camera, "Test.NeverSet", out string value));
            Assert.Equal("", value);
        }
    }
}
