/*
 * Tests ScannerLink against the MotorController program, which each test starts as a mono child
 * process. The Motor helper waits for the controller's ready line, puts a connected TcpClient into
 * the link's private field and runs ReadDeviceInfo by reflection. Disposing closes that client and
 * waits for the controller to exit. The tests cover moves, stage clamping, relative Z moves, batch
 * start and a lost controller. The shared collection keeps these tests from running alongside
 * ProgramModelTests, which also sets Scanner's static sensor type.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.Model;
using Xunit;

namespace OblaRa.Tests
{
    // ScannerLink (OblaRa.XYScanner) over the motor stand-in stubs/MotorController, which each test starts on
    // 127.0.0.1:4001 (ScannerLink's fixed address) and stops again.
    [Collection("Program model")]
    public class MotorLinkTests
    {
        /// <summary>
        /// Owns one controller process and the link connected to it, for a single test.
        /// </summary>
        sealed class Motor : IDisposable
        {
            readonly Process server;
            public readonly ScannerLink Link = new ScannerLink();

            // ScannerLink.Connect ends in AppServices.Measure (RecipeViewModel, which holds WPF
            // types that Mono cannot load), so the test opens Connect's TcpClient itself and runs
            // the rest of Connect, ReadDeviceInfo.
            public Motor()
            {
                string exe = Path.Combine(Path.GetDirectoryName(typeof(Motor).Assembly.Location), "MotorController.exe");
                // The arguments are the port and a 60 second limit, after which the controller
                // exits by itself. Standard output is redirected so the ready line can be read.
                server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" 4001 60") { UseShellExecute = false, RedirectStandardOutput = true });
                // Blocks until the controller is listening, so the TcpClient below cannot connect
                // before the listener has started.
                Assert.Equal("listening 4001", server.StandardOutput.ReadLine());
                const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
                // Reaches the private field "client" and the method "ReadDeviceInfo" by name:
                // renaming either breaks these tests only when they run.
                typeof(ScannerLink).GetField("client", flags).SetValue(Link, new TcpClient("127.0.0.1", 4001));
                typeof(ScannerLink).GetMethod("ReadDeviceInfo", flags).Invoke(Link, null);
            }

            public void Kill()
            {
                server.Kill();
                // Waits until the process is gone before the test goes on.
                server.WaitForExit();
            }

            public void Dispose()
            {
                ((TcpClient)typeof(ScannerLink).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Link))?.Close();
                if (!server.WaitForExit(5000))
                    Kill();
            }
        }

        /// <summary>
        /// The controller stores X as sent and reports it with the opposite sign, so matching
        /// values show that the link's sending and reading of X agree.
        /// </summary>
        static void AssertAt(ScannerLink link, int x, int y)
        {
            Assert.True(link.TryReadPositionX(out int readX));
            Assert.True(link.TryReadPositionY(out int readY));
            Assert.Equal((x, y), (readX, readY));
        }

        [Fact]
        public void MovesToAPositionAndReadsItBack()
        {
            using var motor = new Motor();
            // The stand-in answers the identification query UNMATCHED: no rotation.
            Assert.False(motor.Link.IsRotationAvailable());
            Assert.True(motor.Link.MoveToPosition(10000, 20000));
            AssertAt(motor.Link, 10000, 20000);
            Assert.True(motor.Link.IsAtExpectedPosition());
        }

        [Fact]
        public void MovesAreClampedToTheStageAndOffsetMovesAddTheScanAreaOffset()
        {
            using var motor = new Motor();
            ScannerLink link = motor.Link;
            int x = link.ScanAreaOffsetX, y = link.ScanAreaOffsetY;
            // A target off the stage is clamped: x 300000 reads back 230000 and y -5 reads back 0.
            Assert.True(link.MoveToPosition(300000, -5));
            AssertAt(link, 230000, 0);
            // Clamping comes before the offset is added: x -9000 becomes 0 plus the X offset, and
            // y 400000 becomes 350000 plus the Y offset.
            Assert.True(link.MoveToOffsetPosition(-9000, 400000));
            AssertAt(link, x, 350000 + y);
            Assert.True(link.MoveToOffsetPosition(1000, 2000));
            AssertAt(link, 1000 + x, 2000 + y);
        }

        [Fact]
        public void ZMovesReachTheEncoderAndMovesBeyondTheLimitAreRefused()
        {
            using var motor = new Motor();
            // The controller sums relative moves: 1234 - 234 = 1000. The refused move of -1000001
            // must not reach it, or the reading would differ.
            Assert.True(motor.Link.MoveZAxis(1234));
            Assert.True(motor.Link.MoveZAxis(-234));
            Assert.False(motor.Link.MoveZAxis(-1000001));
            Assert.True(motor.Link.TryReadEncoderValue(out int z));
            Assert.Equal(1000, z);
        }

        [Fact]
        public void StartBatchSendsTheControlDataAtTheSlowestRateAndStartEntersScanning()
        {
            // Set explicitly because this static can be left by other tests in the collection.
            Scanner.SensorTypeHighSpeed = false;
            var recipe = new Recipe
            {
                HeadParameters = new HeadParameters { LedPulseWidth = 2000, PulseCurrentMiddle = 2, SensorRoi = new SensorRoi { Height = 100 } },
                BatchParameters = new BatchParameters { SweepCount = 1, MaxLines = 100, LineHeightInMicrometers = 20 }
            };
            using var motor = new Motor();
            Assert.True(motor.Link.StartBatch(recipe, new Scanner { ScannerRecipe = new ScannerRecipe() }));
            // Pulse bound: 1e6 / (2000 + 500 + 100) times the margin 0.8, divided by PulseCurrentMiddle.
            Assert.Equal(1e6 / 2600 * 0.8 / 2, motor.Link.FeedRate, 2);
            Assert.True(motor.Link.VerifyTriggerMode());
        }

        [Fact]
        public void ALostControllerFailsTheMoveAndMarksTheLinkDisconnected()
        {
            using var motor = new Motor();
            Assert.True(motor.Link.IsConnected());
            // With the controller gone, the move fails, the link reports itself disconnected, and
            // Dispose finds the process already exited.
            motor.Kill();
            Assert.False(motor.Link.MoveToPosition(10000, 20000));
            Assert.False(motor.Link.IsConnected());
        }
    }
}
