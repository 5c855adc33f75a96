using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using OblaRa.Pilot.Recipe;
using OblaRa.XYScanner.Model;
using PilotSDK.Model;
using Xunit;

namespace OblaRa.Tests
{
    // The program's model classes that hold no WPF type. They share static state (Scanner's sensor type,
    // the settings file beside the test host), so they run in one collection with MotorLinkTests.
    [Collection("Program model")]
    public class ProgramModelTests
    {
        static string SettingsFile(GlobalSettings s) =>
            (string)typeof(GlobalSettings).GetField("_settingsFile", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s);

        [Fact]
        public void SettingsSavedAreLoadedBackWithEveryValue()
        {
            var saved = new GlobalSettings();
            int n = 1;
            foreach (var p in typeof(GlobalSettings).GetProperties())
            {
                var type = p.PropertyType == typeof(object) ? typeof(long) : p.PropertyType;
                p.SetValue(saved, type == typeof(bool) ? true : type == typeof(string) ? "s" + n : Convert.ChangeType(1000 + n, type));
                n++;
            }
            foreach (var f in typeof(GlobalSettings).GetFields())
                f.SetValue(saved, f.FieldType == typeof(bool) ? (object)true : "f" + n++);
            try
            {
                saved.Save();
                var loaded = new GlobalSettings();
                Assert.True(loaded.Load());
                foreach (var p in typeof(GlobalSettings).GetProperties())
                    Assert.True(Equals(p.GetValue(saved), p.GetValue(loaded)), p.Name);
                foreach (var f in typeof(GlobalSettings).GetFields())
                    Assert.True(Equals(f.GetValue(saved), f.GetValue(loaded)), f.Name);
            }
            finally
            {
                File.Delete(SettingsFile(saved));
            }
        }

        // The settings file shipped beside the exe (copied here by the build) holds only what a
        // first run needs; the rest keeps the built-in values.
        [Fact]
        public void ShippedSettingsNameTheRecipesFolderAndKeepTheBuiltInValues()
        {
            var shipped = GlobalSettings.FromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OblaRa.settings"));
            Assert.Equal("Recipes\\", shipped.RecipeFolder);
            var builtIn = new GlobalSettings();
            Assert.Equal((builtIn.MTU, builtIn.ColorScheme), (shipped.MTU, shipped.ColorScheme));
        }

        [Fact]
        public void SettingsLoadFailsAndKeepsTheValuesForAnUnknownMemberOrNoFile()
        {
            var settings = new GlobalSettings();
            File.WriteAllText(SettingsFile(settings), "{ \"MTU\": 1500, \"NoSuchSetting\": 1 }");
            Assert.False(settings.Load());
            Assert.Equal(9014, settings.MTU);
            File.Delete(SettingsFile(settings));
            Assert.False(settings.Load());
        }

        [Fact]
        public void OpenWithTypeIsChosenByDescriptionAndFallsBackToNone()
        {
            var recipe = new ScannerRecipe();
            Assert.True(recipe.SetOpenWithType("PcdViewer"));
            Assert.Equal(OpenWithType.PcdViewer, recipe.OpenWithType);
            Assert.Equal("PcdViewer", recipe.GetOpenWithType());
            Assert.False(recipe.SetOpenWithType("Notepad"));
            Assert.Equal(OpenWithType.None, recipe.OpenWithType);
        }

        // ScannerRecipe.Load and Save name the file with hidden extensions (string ids 51976 and
        // 51913), so a saved companion is read back here through JsonBase.FromFile.
        [Fact]
        public void RecipeCompanionSavedIntoANewFolderIsReadBackAndAMissingOneResetsOpenWith()
        {
            string folder = Path.Combine(Path.GetTempPath(), "oblara-" + Guid.NewGuid().ToString("N"));
            var recipe = new ScannerRecipe { OpenWithType = OpenWithType.OblaRaMap, MaterialType = "opaque", CustomSweepWidth = 8000 };
            recipe.Save(Path.Combine(folder, "recipe1"));
            var read = ScannerRecipe.FromFile(Directory.GetFiles(folder).Single());
            Assert.Equal((OpenWithType.OblaRaMap, "opaque", 8000.0), (read.OpenWithType, read.MaterialType, read.CustomSweepWidth));
            Directory.Delete(folder, true);

            Assert.False(recipe.Load(Path.Combine(folder, "recipe1")));
            Assert.Equal((OpenWithType.None, "opaque"), (recipe.OpenWithType, recipe.MaterialType));
        }

        [Fact]
        public void ScannerReadsTheSensorKindFromTheCameraAndRegistersItsCallbacksWithTheCore()
        {
            var scanner = new Scanner();
            scanner.SetCallBacks();
            Assert.True(scanner.IsCameraInitialized);
            Assert.Equal((1200, false), (Scanner.SensorType, Scanner.SensorTypeHighSpeed));
            Assert.Equal(2048 * 6.0, scanner.CameraWidth);
            Assert.Equal(544, scanner.FindZeroCrossingLine());
            // OnProfile itself cannot run under Mono: it reaches the preview (ScannerViewModel's
            // MeasurementView, a WPF type). The saving progress does reach the scanner.
            Assert.Equal("OnProfile", PilotCoreApi.ProfileHandles[""].Method.Name);
            Assert.Same(scanner, PilotCoreApi.ProfileHandles[""].Target);
            PilotCoreApi.ReferenceHandles[""]("camera0", 42);
            PilotCoreApi.ReferenceHandles[""]("camera0", -1);
            Assert.Equal(42.0, scanner.MeasurementSavingPercentage);

            scanner.RemoveCallBacks();
            Assert.False(PilotCoreApi.ProfileHandles.ContainsKey("") || PilotCoreApi.ReferenceHandles.ContainsKey(""));
        }

        // The recipe a first run finds in Recipes names its calibrations relative to the program's
        // folder, which is the working folder when the program is started from there.
        [Fact]
        public void ShippedRecipeLoadsAndItsZCalibrationGivesTheSensorRoiZRange()
        {
            string workingFolder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                var recipe = Setup.FromXml(Path.Combine("Recipes", "Recipe1.xys"));
                var head = recipe.Heads.Values.Single().HeadParameters;
                Assert.True(File.Exists(head.CalibFileZ) && File.Exists(head.CalibFileX));
                // SetRecipe's calibration readers build the message box options, which hold a WPF
                // window: Mono cannot compile them, so this part runs where WPF does.
                if (Type.GetType("System.Windows.Window, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                    return;
                var scanner = new Scanner();
                scanner.SetCallBacks();
                scanner.SetRecipe(recipe, new ScannerRecipe());
                // Rows 244 to 844 of the sensor, at 2 µm a row from the zero line 544.
                Assert.Equal(-600, scanner.minZ, 6);
                Assert.Equal(600, scanner.maxZ, 6);
                scanner.RemoveCallBacks();
            }
            finally
            {
                Environment.CurrentDirectory = workingFolder;
            }
        }

        [Fact]
        public void ColorMapRunsBlueCyanGreenYellowRedOverTheRangeAndClampsOutside()
        {
            void Is(int r, int g, int b, double value, double max = 100) =>
                Assert.Equal(Color.FromArgb(r, g, b).ToArgb(), ColorMap.ValueToColor(value, 0, max).ToArgb());
            Is(0, 0, 255, -5);
            Is(0, 102, 255, 10);
            Is(0, 255, 255, 25);
            Is(0, 255, 0, 50);
            Is(127, 255, 0, 62.5);
            Is(255, 255, 0, 75);
            Is(255, 0, 0, 150);
            Is(0, 0, 0, 1, 0.005);
        }
    }
}
