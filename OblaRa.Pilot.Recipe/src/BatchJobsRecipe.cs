/*
 * Settings for one named batch job: scan height, line count, start positions, line height, head
 * parameters, extra lines and stitching. Width in pixels and sweep count are coupled through the
 * divisor 2048, so setting either one rewrites the stored sweep count. BatchParameters keeps these
 * jobs by name, compares them through Equals, and rewrites StartPosSweep and SweepCount in
 * SetNewSweepWidth.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    [XmlInclude(typeof(HeadParameters))]
    public class BatchJobsRecipe
    {
        [XmlAttribute]
        public double HeightToBase { get; set; }

        private int maxWidthInPixels;

        [XmlAttribute]
        public int MaxWidthInPixels
        {
            get => maxWidthInPixels;
            // Zero or negative widths are ignored. A positive width also recomputes the stored
            // count as width / 2048 with integer division, so 5000 gives 2. Whichever of the two
            // properties is assigned last therefore decides the count.
            set
            {
                if (value > 0)
                {
                    maxWidthInPixels = value;
                    sweepCount = value / 2048;
                }
            }
        }

        private int sweepCount;

        [XmlAttribute]
        public int SweepCount
        {
            get
            {
                // When no count is stored, the count is derived from the width: 4096 pixels give
                // 2, and any width below 2048 gives 0.
                if (sweepCount == 0)
                {
                    return MaxWidthInPixels / 2048;
                }

                return sweepCount;
            }
            set
            {
                // Any value is stored, zero and negatives included. Zero makes the getter fall
                // back to the width-derived count.
                sweepCount = value;
                if (value > 0)
                    MaxWidthInPixels = 0;
            }
        }

        [XmlAttribute]
        public long MaxLines { get; set; }

        [XmlAttribute]
        public int StartPosY { get; set; }

        [XmlAttribute]
        public int StartPosSweep { get; set; }

        [XmlAttribute]
        public int LineHeightInMicrometers { get; set; }

        public HeadParameters HeadParameters { get; set; }

        [XmlAttribute]
        public int ExtraLinesStart { get; set; }

        [XmlAttribute]
        public int ExtraLinesEnd { get; set; }

        public Stitching Stitching { get; set; } = new Stitching();

        public override bool Equals(object obj)
        {
            if (!(obj is BatchJobsRecipe recipe)) return false;
            // Fields are compared by value. HeadParameters is checked only when this instance has
            // one.
            if (!HeightToBase.Equals(recipe.HeightToBase)) return false;
            if (MaxLines != recipe.MaxLines) return false;
            if (MaxWidthInPixels != recipe.MaxWidthInPixels) return false;
            if (SweepCount != recipe.SweepCount) return false;
            if (StartPosY != recipe.StartPosY) return false;
            if (StartPosSweep != recipe.StartPosSweep) return false;
            if (LineHeightInMicrometers != recipe.LineHeightInMicrometers) return false;
            if (HeadParameters != null && !HeadParameters.Equals(recipe.HeadParameters)) return false;
            if (Stitching != recipe?.Stitching) return false;
            if (ExtraLinesStart != recipe?.ExtraLinesStart) return false;
            if (ExtraLinesEnd != recipe?.ExtraLinesEnd) return false;
            return true;
        }

        public override int GetHashCode()
        {
            var hashCode = 17;
            hashCode = hashCode * 23 + HeightToBase.GetHashCode();
            hashCode = hashCode * 23 + MaxLines.GetHashCode();
            hashCode = hashCode * 23 + MaxWidthInPixels.GetHashCode();
            hashCode = hashCode * 23 + StartPosY.GetHashCode();
            hashCode = hashCode * 23 + StartPosSweep.GetHashCode();
            hashCode = hashCode * 23 + LineHeightInMicrometers.GetHashCode();
            // A null HeadParameters is skipped.
            if (HeadParameters != null)
                hashCode = hashCode * 23 + HeadParameters.GetHashCode();
            hashCode = hashCode * 23 + SweepCount.GetHashCode();
            hashCode = hashCode * 23 + (Stitching?.GetHashCode() ?? 0);
            hashCode = hashCode * 23 + ExtraLinesStart.GetHashCode();
            hashCode = hashCode * 23 + ExtraLinesEnd.GetHashCode();
            return hashCode;
        }

    }
}
