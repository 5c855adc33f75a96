/*
 * Root settings of a batch scan. It holds keyed collections of layer, blob-area and measurement
 * recipes, each mapped to an Out value, plus named sub-jobs and the scan geometry, calibration
 * names and flags, all serializable through XmlSerializer. Width in pixels and sweep count share
 * the same 2048 coupling as in BatchJobsRecipe. SetNewSweepWidth derives the usable sweep width
 * from the hardware width and, when half-step mode is toggled, rescales the start sweep and sweep
 * counts here and in each job. The Find methods look up jobs and measurements by name, and
 * EstimateNumberOfPoints multiplies the sweep geometry across the scan and its jobs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using OblaRa.Pilot.Recipe.Utils;

namespace OblaRa.Pilot.Recipe
{
    public class BatchParameters
    {
        /// <summary>
        /// Stored sweep count, where zero means the count is derived from MaxWidthInPixels on read.
        /// SetNewSweepWidth changes this field directly instead of going through the property
        /// setter.
        /// </summary>
        private int sweepCount;

        private int maxWidthInPixels;

        /// <summary>
        /// The constructor creates all four collections, and the methods below enumerate them
        /// without null checks.
        /// </summary>
        public SerializableDictionary<BatchLayerParameters, Out> Layers { get; set; }

        public SerializableDictionary<BatchBlobAreas, Out> BlobAreas { get; set; }

        public SerializableDictionary<BatchMeasurementRecipe, Out> BatchMeasurements { get; set; }

        public SerializableDictionary<string, BatchJobsRecipe> BatchJobs { get; set; }


        /// <summary>
        /// Defaults to empty. Equals compares it only while it is non-null on this instance.
        /// </summary>
        [XmlAttribute]
        public string SystemCalibrationFlatness { get; set; } = string.Empty;

        [XmlAttribute]
        public int MaxWidthInPixels
        {
            get => maxWidthInPixels;
            // Zero or negative widths are ignored. A positive width also resets the stored count
            // to width / 2048 with integer division, so 6144 gives 3. The property assigned last
            // therefore decides the count.
            set
            {
                if (value > 0)
                {
                    maxWidthInPixels = value;
                    sweepCount = value / 2048;
                }
            }
        }

        [XmlAttribute]
        public int SweepCount
        {
            // With no stored count the count comes from the width: 4096 gives 2, and anything
            // below 2048 gives 0.
            get
            {
                if (sweepCount == 0)
                {
                    return MaxWidthInPixels / 2048;
                }

                return sweepCount;
            }
            // Any value is stored. Zero hands the count back to the width-derived fallback in the
            // getter.
            set
            {
                sweepCount = value;
                if (value > 0)
                    MaxWidthInPixels = 0;
            }
        }

        /// <summary>
        /// Line count of the main scan, used as a factor in EstimateNumberOfPoints.
        /// </summary>
        [XmlAttribute] 
        public long MaxLines { get; set; } 

        [XmlAttribute]
        public int StartPosY { get; set; }

        /// <summary>
        /// SetNewSweepWidth doubles or halves this value on a mode switch.
        /// </summary>
        [XmlAttribute]
        public int StartPosSweep { get; set; }

        [XmlAttribute]
        public int LineHeightInMicrometers { get; set; }

        /// <summary>
        /// SystemCalibrationZ and SystemCalibrationIntensity have no default and may be null. They
        /// compare with string !=, under which two nulls are equal.
        /// </summary>
        [XmlAttribute]
        public string SystemCalibrationZ { get; set; }
        [XmlAttribute]
        public string SystemCalibrationZCompensation { get; set; } = string.Empty;

        [XmlAttribute]
        public string SystemCalibrationIntensity { get; set; }

        [XmlAttribute] 
        public YUnit YUnit { get; set; }

        /// <summary>
        /// Usable pixels per sweep. The constructor sets it to 2000 and SetNewSweepWidth recomputes
        /// it. EstimateNumberOfPoints uses it as the per-sweep width for the main scan and for
        /// every job.
        /// </summary>
        [XmlAttribute]
        public int SweepInPixels { get; set; }

        [XmlAttribute]
        public bool RemoveUncertainPoints { get; set; } 
        
        /// <summary>
        /// SetNewSweepWidth reads this flag to detect a mode switch, so setting it directly changes
        /// that detection without rescaling any counts.
        /// </summary>
        [XmlAttribute]
        public bool HalfStepEnabled { get; set; }
        public Stitching Stitching { get; set; } = new Stitching();

        [XmlAttribute]
        public bool RemoveOverlappingPointsInJobs { get; set; }

        [XmlAttribute]
        public int ExtraLinesStart { get; set; }

        [XmlAttribute]
        public int ExtraLinesEnd { get; set; }


        /// <summary>
        /// Creates empty collections so lookups and loops work on a fresh instance. Sets the
        /// defaults: 2000 pixels per sweep, uncertain points kept, and overlapping points in jobs
        /// removed.
        /// </summary>
        public BatchParameters()
        {
            Layers = new SerializableDictionary<BatchLayerParameters, Out>();
            BlobAreas = new SerializableDictionary<BatchBlobAreas, Out>();
            BatchMeasurements = new SerializableDictionary<BatchMeasurementRecipe, Out>();
            BatchJobs = new SerializableDictionary<string, BatchJobsRecipe>();

            SweepInPixels = 2000;
            RemoveUncertainPoints = false;
            RemoveOverlappingPointsInJobs = true;
        }

        public override bool Equals(object obj)
        {
            // Scalars and strings compare by value. The flatness calibration and the four
            // collections are compared only when this instance has them, and each collection uses
            // its own Equals.
            if (!(obj is BatchParameters recipe)) return false;
            if (YUnit != recipe?.YUnit) return false;
            if (MaxWidthInPixels != recipe.MaxWidthInPixels) return false;
            if (MaxLines != recipe.MaxLines) return false;
            if (StartPosY != recipe.StartPosY) return false;
            if (StartPosSweep != recipe.StartPosSweep) return false;
            if (SystemCalibrationZ != recipe.SystemCalibrationZ) return false;
            if (SystemCalibrationZCompensation !=recipe.SystemCalibrationZCompensation ) return false;
            if (SystemCalibrationIntensity != recipe.SystemCalibrationIntensity) return false;
            if (SystemCalibrationFlatness != null)
                if (SystemCalibrationFlatness != recipe.SystemCalibrationFlatness) return false;
            if (LineHeightInMicrometers != recipe.LineHeightInMicrometers) return false;
            if (Layers != null && !Layers.Equals(recipe.Layers)) return false;
            if (BlobAreas != null && !BlobAreas.Equals(recipe.BlobAreas)) return false;
            if (BatchMeasurements != null && !BatchMeasurements.Equals(recipe.BatchMeasurements)) return false;
            if (BatchJobs != null && !BatchJobs.Equals(recipe.BatchJobs)) return false;
            if (SweepInPixels != recipe?.SweepInPixels) return false;
            if (RemoveUncertainPoints != recipe?.RemoveUncertainPoints) return false;
            if (HalfStepEnabled != recipe?.HalfStepEnabled) return false;
            if (SweepCount != recipe?.SweepCount) return false;
            if (Stitching != recipe?.Stitching) return false;
            if (RemoveOverlappingPointsInJobs != recipe?.RemoveOverlappingPointsInJobs) return false;
            if (ExtraLinesStart != recipe?.ExtraLinesStart) return false;
            if (ExtraLinesEnd != recipe?.ExtraLinesEnd) return false;
            return true;
        }

        public override int GetHashCode()
        {
            var hashCode = 17;
            hashCode = hashCode * 23 + YUnit.GetHashCode();
            hashCode = hashCode * 23 + MaxWidthInPixels.GetHashCode();
            hashCode = hashCode * 23 + MaxLines.GetHashCode();
            hashCode = hashCode * 23 + StartPosY.GetHashCode();
            hashCode = hashCode * 23 + StartPosSweep.GetHashCode();
            hashCode = hashCode * 23 + LineHeightInMicrometers.GetHashCode();
            hashCode = hashCode * 23 + (SystemCalibrationZ?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (SystemCalibrationZCompensation?.GetHashCode() ?? 0);

            hashCode = hashCode * 23 + (SystemCalibrationIntensity?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (SystemCalibrationFlatness?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + (BlobAreas?.GetHashCode() ?? 0);

            // Measurements and jobs enter the hash only when their collection has entries, so an
            // empty collection hashes like a missing one.
            if (BatchMeasurements != null && BatchMeasurements.Count > 0)
            {
                hashCode = hashCode * 23 + BatchMeasurements?.GetHashCode() ?? 0;
            }
            if (BatchJobs != null && BatchJobs.Count >0)
            {
                hashCode = hashCode * 23 + BatchJobs?.GetHashCode() ?? 0;
            }
            hashCode = hashCode * 23 + SweepInPixels.GetHashCode();
            hashCode = hashCode * 23 + RemoveUncertainPoints.GetHashCode();
            hashCode = hashCode * 23 + HalfStepEnabled.GetHashCode();
            hashCode = hashCode * 23 + SweepCount.GetHashCode();
            hashCode = hashCode * 23 + (Stitching?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + RemoveOverlappingPointsInJobs.GetHashCode();
            hashCode = hashCode * 23 + ExtraLinesStart.GetHashCode();
            hashCode = hashCode * 23 + ExtraLinesEnd.GetHashCode();

            return hashCode;
        }

        /// <summary>
        /// Verringert die Scangröße des Scans.
        /// Es wird ein Vierzigstel der Größe des HW-Scans abgezogen, mindestens aber 4px.
        /// Im Halfstepmodus wird die verbleibende Breite halbiert.
        /// </summary>
        /// <param name="maxPixelCountInSweep"></param>
        /// <param name="halfStep"></param>
        public void SetNewSweepWidth(int maxPixelCountInSweep, bool halfStep)
        {
            // Buffer kann nicht unter 4px sinken
            var bufferSize = maxPixelCountInSweep / 40;
            if (bufferSize < 4)
                bufferSize = 4;

            // Worked example: 2048 pixels give a buffer of 2048 / 40 = 51, leaving 1997 usable
            // pixels, which half-step mode halves to 998. 100 pixels give a buffer of 2, raised to
            // 4, leaving 96.
            SweepInPixels = maxPixelCountInSweep - bufferSize;

            if (halfStep)
            {
                // Nimmt die halbe Sweepbreite, da diese auf der anderen Seite anschließt
                SweepInPixels = SweepInPixels / 2;
            }

            // Wird von dem Fullstepmodus auf den Halfstepmodus umgestellt, wird die Sweepanzahl verdoppelt um die gesamte Auflösung beizubehalten
            if (halfStep && !HalfStepEnabled)
            {
                // Doubling happens only on a switch from full step to half step, judged against
                // HalfStepEnabled before it is updated below, so repeated calls in the same mode
                // leave the counts alone. The recipe's own count changes through its field, while
                // each job goes through its SweepCount property, which stores the result
                // explicitly. For example, a job with width 4096 and no stored count reads 2 and
                // gets 4 stored.
                StartPosSweep = StartPosSweep * 2;
                sweepCount = sweepCount * 2;
                foreach (var batchJob in BatchJobs)
                {
                    var job = batchJob.Value;
                    job.StartPosSweep = job.StartPosSweep * 2;
                    job.SweepCount = job.SweepCount * 2;
                }

            }
            // Wird von dem Halfstepmodus auf den Fullstepmodus umgestellt, wird die Sweepanzahl halbiert um die gesamte Auflösung beizubehalten
            if (!halfStep && HalfStepEnabled)
            {
                // Halving uses integer division, so odd values round down: a start sweep of 3
                // becomes 1, and a later switch back to half step doubles that to 2.
                StartPosSweep = StartPosSweep / 2;
                sweepCount = sweepCount / 2;
                foreach (var batchJob in BatchJobs)
                {
                    var job = batchJob.Value;
                    job.StartPosSweep = job.StartPosSweep / 2;
                    job.SweepCount = job.SweepCount / 2;
                }
            }
            // Updated last, because both branches above compare the requested mode with the
            // previous one.
            HalfStepEnabled = halfStep;
        }

        /// <summary>
        /// Scans the jobs for an exact key match and returns null when no job has that name.
        /// </summary>
        public BatchJobsRecipe FindBatchJobRecipe(string name)
        {
            foreach (var recipe in BatchJobs)
            {
                if (recipe.Key == name)
                {
                    return recipe.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first measurement, in enumeration order, whose name matches exactly or after
        /// a placeholder is expanded. A name containing "_[Point]" matches with [Point] replaced by
        /// x or y, one with [Point3D] by x, y or z, and one with [Plane] by [0] to [3]. For
        /// example, Edge_[Point] is found by Edge_x, and Fit[Plane] by Fit[2]. Returns null when
        /// nothing matches.
        /// </summary>
        public BatchMeasurementRecipe FindBatchMeasurementRecipe(string name)
        {
            foreach (var recipe in BatchMeasurements)
            {
                if (recipe.Key.Name.Contains("_[Point]"))
                {
                    if (recipe.Key.Name.Replace("[Point]", "x") == name ||
                        recipe.Key.Name.Replace("[Point]", "y") == name)
                    {
                        return recipe.Key;
                    }
                }
                if (recipe.Key.Name.Contains("[Point3D]"))
                {
                    if (recipe.Key.Name.Replace("[Point3D]", "x") == name ||
                        recipe.Key.Name.Replace("[Point3D]", "y") == name ||
                        recipe.Key.Name.Replace("[Point3D]", "z") == name)
                    {
                        return recipe.Key;
                    }
                }
                if (recipe.Key.Name.Contains("[Plane]"))
                {
                    if (recipe.Key.Name.Replace("[Plane]", "[0]") == name ||
                        recipe.Key.Name.Replace("[Plane]", "[1]") == name ||
                        recipe.Key.Name.Replace("[Plane]", "[2]") == name ||
                        recipe.Key.Name.Replace("[Plane]", "[3]") == name)
                    {
                        return recipe.Key;
                    }
                }
                if (recipe.Key.Name == name)
                {
                    return recipe.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Multiplies sweeps, pixels per sweep and lines for the main scan, then adds the same
        /// product for each job. Jobs use their own sweep and line counts but this instance's
        /// SweepInPixels. For example, 2 sweeps × 2000 pixels × 1000 lines give 4,000,000 points
        /// before any jobs are added.
        /// </summary>
        public long EstimateNumberOfPoints()
        {
            var countPoints = SweepCount * SweepInPixels * MaxLines;
            foreach (var jobsRecipe in BatchJobs)
            {
                countPoints += jobsRecipe.Value.SweepCount * SweepInPixels * jobsRecipe.Value.MaxLines;
            }

            return countPoints;
        }

        public void RemoveMatlabMeasurements()
        {
            // ToList takes a snapshot of the entries, so keys can be removed from the collection
            // inside the loop. Only keys of type BatchMatlabMeasurement, or a subclass of it, are
            // removed.
            foreach (var batchMeasurement in BatchMeasurements.ToList())
            {
                if (batchMeasurement.Key is BatchMatlabMeasurement)
                {
                    BatchMeasurements.Remove(batchMeasurement.Key);
                }
            }
        }
    }
}
