/*
 * Peak detection settings for the sensor, held as five integer attributes with a copy constructor,
 * value equality and a hash.
 */
namespace OblaRa.Pilot.Recipe
{
    using System.Xml.Serialization;

    /// <summary>
    /// Sensor peak core parameters
    /// </summary>
    public class PeakCore
    {
        public PeakCore()
        {
        }

        /// <summary>
        /// Copies all five integers, so the copy is independent of the source.
        /// </summary>
        public PeakCore(PeakCore another)
        {
            this.Threshold = another.Threshold;
            this.FirLength = another.FirLength;
            this.AveragingFirLength = another.AveragingFirLength;
            this.DetectionFilterLength = another.DetectionFilterLength;
            this.XFilter = another.XFilter;
        }

        [XmlAttribute] public int Threshold { get; set; }
        [XmlAttribute] public int FirLength { get; set; }
        [XmlAttribute] public int AveragingFirLength { get; set; }
        [XmlAttribute] public int DetectionFilterLength { get; set; }

        /// <summary>
        /// Read-only view of AveragingFirLength. Having no setter, it is not written by
        /// XmlSerializer and changes only when AveragingFirLength does.
        /// </summary>
        public int AverageFilterLength
        {
            get { return this.AveragingFirLength; }
        }

        [XmlAttribute] public int XFilter { get; set; }

        public override bool Equals(object obj)
        {
            PeakCore other = obj as PeakCore;

            if (other == null)
            {
                return false;
            }

            // Equal only when Threshold, FirLength, AveragingFirLength, DetectionFilterLength and
            // XFilter all match. AverageFilterLength needs no check because it follows
            // AveragingFirLength.
            return this.Threshold == other.Threshold && this.FirLength == other.FirLength &&
                this.AveragingFirLength == other.AveragingFirLength && this.DetectionFilterLength == other.DetectionFilterLength && this.XFilter == other.XFilter;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            // Each step multiplies the running value by 23 and adds the next field's hash, which
            // for an int is the value itself: Threshold 5 gives 17 * 23 + 5 = 396.
            hash = (hash * 23) + this.Threshold.GetHashCode();
            hash = (hash * 23) + this.FirLength.GetHashCode();
            hash = (hash * 23) + this.AveragingFirLength.GetHashCode();
            hash = (hash * 23) + this.XFilter.GetHashCode();
            hash = (hash * 23) + this.AveragingFirLength.GetHashCode();
            return hash;
        }
    }
}
