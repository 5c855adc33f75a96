/*
 * Unit tests that load a recipe from XML, save it and load it back, and check the behaviour built
 * on the loaded values. Each test reads the shared XML through a temporary file, changes the
 * result and asserts the expected values. These cover head copying, sweep-width changes, per-type
 * output layers and lookup of measurements by placeholder name.
 */
using System.IO;
using System.Linq;
using OblaRa.Pilot.Recipe;
using Xunit;

namespace OblaRa.Tests
{
    public class RecipeTests
    {
        /// <summary>
        /// One head, "Head1", with one CSVOut layer at index 0, one measurement keyed by a
        /// placeholder name and one job "Job1". The tests rely on SweepInPixels 1997, batch
        /// MaxLines 100 and job MaxLines 50.
        /// </summary>
        private const string RecipeXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Setup xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" Version=""1"" Timestamp=""2026-01-02T03:04:05"">
  <Heads>
    <KeyValuePair>
      <Key><string>Head1</string></Key>
      <Value>
        <Recipe>
          <HeadParameters Name=""Head1"" LedPulseWidth=""12.5"" Gain=""2"" PulseFrequency=""1000"" MaximumNumberOfPoints=""5000"" />
          <BatchParameters MaxWidthInPixels=""4096"" MaxLines=""100"" SweepInPixels=""1997"" SystemCalibrationZ=""z.cal"">
            <Layers>
              <KeyValuePair>
                <Key><BatchLayerParameters Name=""OblaRa.Pilot.Recipe.CSVOut0"" Layer=""0"" Value=""Z"" /></Key>
                <Value><Out xsi:type=""CSVOut"" Name=""L1"" Precision=""3"" /></Value>
              </KeyValuePair>
            </Layers>
            <BlobAreas />
            <BatchMeasurements>
              <KeyValuePair>
                <Key><BatchMeasurementRecipe Name=""Height_[Point]"" /></Key>
                <Value><Out xsi:type=""CSVOut"" Name=""M1"" /></Value>
              </KeyValuePair>
            </BatchMeasurements>
            <BatchJobs>
              <KeyValuePair>
                <Key><string>Job1</string></Key>
                <Value><BatchJobsRecipe SweepCount=""1"" MaxLines=""50"" /></Value>
              </KeyValuePair>
            </BatchJobs>
          </BatchParameters>
        </Recipe>
      </Value>
    </KeyValuePair>
  </Heads>
</Setup>";

        /// <summary>
        /// FromXml reads from a path, so the text goes through a temp file. The finally block
        /// deletes the file even when loading throws, which the failing-head case depends on.
        /// </summary>
        private static Setup Load(string xml)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, xml);
            try { return Setup.FromXml(path); }
            finally { File.Delete(path); }
        }

        /// <summary>
        /// GetTempFileName creates an empty file, and ToXml then writes over it before it is read
        /// back.
        /// </summary>
        private static Setup SaveAndLoad(Setup setup)
        {
            var path = Path.GetTempFileName();
            try
            {
                setup.ToXml(path);
                return Setup.FromXml(path);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void RecipeFileLoadsSavesAndLoadsBackWithTheSameValues()
        {
            var setup = Load(RecipeXml);
            var recipe = setup.Heads["Head1"];
            var batch = recipe.BatchParameters;
            // The batch XML has no SweepCount attribute, yet 2 is expected after loading, so that
            // value comes from the load itself.
            Assert.Equal(Version.V1, setup.Version);
            Assert.Null(recipe.HeadParameters.SensorRoi);
            Assert.Equal(12.5f, recipe.HeadParameters.LedPulseWidth);
            Assert.Equal(4096, batch.MaxWidthInPixels);
            Assert.Equal(2, batch.SweepCount);
            Assert.Equal(3, ((CSVOut)batch.Layers.Single().Value).Precision);
            Assert.Equal(50, batch.FindBatchJobRecipe("Job1").MaxLines);

            var again = SaveAndLoad(setup);

            // Assert.Equal compares the two collections entry by entry, so this relies on value
            // equality of the layer keys and outputs.
            Assert.Equal(batch.Layers, again.Heads["Head1"].BatchParameters.Layers);
            Assert.Equal(batch.BatchMeasurements, again.Heads["Head1"].BatchParameters.BatchMeasurements);
            Assert.Equal(50, again.Heads["Head1"].BatchParameters.FindBatchJobRecipe("Job1").MaxLines);
            Assert.Equal(12.5f, again.Heads["Head1"].HeadParameters.LedPulseWidth);
            Assert.Equal(4096, again.Heads["Head1"].BatchParameters.MaxWidthInPixels);
            Assert.Equal("z.cal", again.Heads["Head1"].BatchParameters.SystemCalibrationZ);

            // A head that cannot be read fails the load instead of giving a recipe with no heads.
            Assert.Throws<System.InvalidOperationException>(() => Load(RecipeXml.Replace("LedPulseWidth=\"12.5\"", "LedPulseWidth=\"x\"")));
        }

        [Fact]
        public void HeadCopyKeepsAbsentGroupsAbsentAndCopiesTheOthers()
        {
            var head = Load(RecipeXml).Heads["Head1"].HeadParameters;

            // The copy constructor must create new group objects, as NotSame checks for Layers,
            // but still compare equal and hash the same.
            var copy = new HeadParameters(head);

            Assert.Null(copy.SensorRoi);
            Assert.Null(copy.PeakCore);
            Assert.NotSame(head.Layers, copy.Layers);
            Assert.Equal(head.GetHashCode(), copy.GetHashCode());
            Assert.Equal(head, copy);
            // A copied head whose Layers is null keeps Layers null.
            Assert.Null(new HeadParameters(new HeadParameters { Layers = null }).Layers);
        }

        [Fact]
        public void SweepWidthKeepsABufferAndHalfStepDoublesTheSweeps()
        {
            var batch = Load(RecipeXml).Heads["Head1"].BatchParameters;
            // StartPosSweep is set to 1 so that its doubling to 2 under half-step can be seen.
            batch.StartPosSweep = 1;

            batch.SetNewSweepWidth(100, false);
            Assert.Equal(96, batch.SweepInPixels);

            // With half-step on, the width is expected to be 998, about half of 1997. The batch
            // sweeps go from 2 to 4 and the job sweeps from 1 to 2.
            batch.SetNewSweepWidth(2048, true);
            Assert.Equal(998, batch.SweepInPixels);
            Assert.Equal(4, batch.SweepCount);
            Assert.Equal(2, batch.StartPosSweep);
            Assert.Equal(2, batch.FindBatchJobRecipe("Job1").SweepCount);
            // The batch term is 4 sweeps × 998 px × 100 lines, and the job term is 2 sweeps × 998
            // px × 50 lines.
            Assert.Equal(4L * 998 * 100 + 2L * 998 * 50, batch.EstimateNumberOfPoints());

            // Turning half-step off again brings back the loaded values of 1997 px, 2 sweeps and
            // job sweep count 1.
            batch.SetNewSweepWidth(2048, false);
            Assert.Equal(1997, batch.SweepInPixels);
            Assert.Equal(2, batch.SweepCount);
            Assert.Equal(1, batch.FindBatchJobRecipe("Job1").SweepCount);
        }

        [Fact]
        public void OutputsFollowTheLayerCountPerOutputType()
        {
            var recipe = Load(RecipeXml).Heads["Head1"];

            // Only PcdOut layers are set to 3, so the CSVOut count stays at 1. New layer 2 is
            // expected to be named "L3", matching "L1" on layer 0.
            recipe.SetOutputs<PcdOut>(3, Value.Enabled);
            Assert.Equal(3, recipe.CountNumberOfSelectedLayers<PcdOut>());
            Assert.Equal(1, recipe.CountNumberOfSelectedLayers<CSVOut>());
            Assert.Equal("L3", recipe.BatchParameters.Layers.Single(l => l.Key.Layer == 2).Value.Name);

            // Enabling a layer that is already enabled returns false, the first disable returns
            // true and a repeated disable returns false.
            Assert.False(recipe.SetOutput<PcdOut>(0, true, Value.Z));
            Assert.True(recipe.SetOutput<PcdOut>(0, false, Value.Z));
            Assert.False(recipe.SetOutput<PcdOut>(0, false, Value.Z));
            Assert.Equal(2, recipe.CountNumberOfSelectedLayers<PcdOut>());
            Assert.False(recipe.IsOutputEnabled<Out>(0));

            // The collection initializer uses the Heads instance that Setup creates, so it needs a
            // non-null Heads on a new Setup.
            var saved = SaveAndLoad(new Setup { Heads = { ["Head1"] = recipe } });
            Assert.Equal(2, saved.Heads["Head1"].CountNumberOfSelectedLayers<PcdOut>());
        }

        [Fact]
        public void MeasurementPlaceholderNamesResolveToTheirRecipe()
        {
            var batch = Load(RecipeXml).Heads["Head1"].BatchParameters;
            // This is the only measurement from the XML, keyed "Height_[Point]".
            var point = batch.BatchMeasurements.Keys.Single();
            var point3D = new BatchMeasurementRecipe { Name = "Pos[Point3D]" };
            var plane = new BatchMeasurementRecipe { Name = "Fit[Plane]" };
            batch.BatchMeasurements.Add(point3D, new CSVOut());
            batch.BatchMeasurements.Add(plane, new CSVOut());

            // These cases map "Height_y" and the literal name to [Point], "Posz" to [Point3D] and
            // "Fit[3]" to [Plane]. "Height_z" and "Fit[4]" find nothing.
            Assert.Same(point, batch.FindBatchMeasurementRecipe("Height_y"));
            Assert.Same(point, batch.FindBatchMeasurementRecipe("Height_[Point]"));
            Assert.Same(point3D, batch.FindBatchMeasurementRecipe("Posz"));
            Assert.Same(plane, batch.FindBatchMeasurementRecipe("Fit[3]"));
            Assert.Null(batch.FindBatchMeasurementRecipe("Height_z"));
            Assert.Null(batch.FindBatchMeasurementRecipe("Fit[4]"));
            // A profile measurement without its profile still compares.
            Assert.Equal(new BatchProfileMeasurementRecipe { Name = "P" }, new BatchProfileMeasurementRecipe { Name = "P" });
        }
    }
}
