namespace OblaRa.Pilot.Recipe
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Class to define filtering parameters for the hole measurement
    /// </summary>
    public class Filtering
    {
        /// <summary>
        /// Empty constructor required by XmlSerializer. NoiseRemoval starts at 1 and everything
        /// else at zero.
        /// </summary>
        public Filtering()
        {
        }

        /// <summary>
        /// Copies all twelve filtering values. A property added to this class must be added here,
        /// to Equals and to GetHashCode.
        /// </summary>
        public Filtering(Filtering another)
        {
            this.AveragingIntensity = another.AveragingIntensity;
            this.AveragingZ = another.AveragingZ;
            this.MedianIntensity = another.MedianIntensity;
            this.MedianZ = another.MedianZ;
            this.XResolution = another.XResolution;
            this.NoiseRemoval = another.NoiseRemoval;
            this.SurfaceMode = another.SurfaceMode;
            this.TrimEdges = another.TrimEdges;
            this.FillGapXMax = another.FillGapXMax;
            this.ClusteringDistanceX = another.ClusteringDistanceX;
            this.ClusteringDistanceZ = another.ClusteringDistanceZ;
            this.ClusterMinLength = another.ClusterMinLength;
        }

        /// <summary>
        /// Gets or sets averaging length for intensity
        /// </summary>
        [XmlAttribute] public double AveragingIntensity { get; set; }

        /// <summary>
        /// Gets or sets filtering length in Z direction
        /// </summary>
        [XmlAttribute] public double AveragingZ { get; set; }

        /// <summary>
        /// Gets or sets Median filter window's size in pixels for intensity
        /// </summary>
        [XmlAttribute] public int MedianIntensity { get; set; }

        /// <summary>
        /// Gets or sets Median filter window's size in pixels for Z
        /// </summary>
        [XmlAttribute] public int MedianZ { get; set; }

        /// <summary>
        /// Gets or sets resolution of measurement in X direction in microns
        /// </summary>
        [XmlAttribute] public double XResolution { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether single point cloud filtering is applied
        /// </summary>
        [XmlAttribute] public int NoiseRemoval { get; set; } = 1;

        /// <summary>
        /// Gets or sets a value indicating whether plain surface mode
        /// </summary>
        [XmlAttribute] public int SurfaceMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating how many points to skip on the edges
        /// </summary>
        [XmlAttribute] public int TrimEdges { get; set; }

        /// <summary>
        /// Gets or sets maximum gap length that is filled in microns.
        /// </summary>
        [XmlAttribute] public double FillGapXMax { get; set; }

        /// <summary>
        /// Gets or sets threshold for splitting points into clusters in microns
        /// </summary>
        [XmlAttribute] public double ClusteringDistanceX { get; set; }

        /// <summary>
        /// Gets or sets threshold for splitting points into clusters in microns
        /// </summary>
        [XmlAttribute] public double ClusteringDistanceZ { get; set; }

        /// <summary>
        /// Gets or sets minimum length of clusters in microns
        /// </summary>
        [XmlAttribute] public double ClusterMinLength { get; set; }

        public override bool Equals(object obj)
        {
            Filtering other = obj as Filtering;
            if (other == null)
            {
                return false;
            }

            // The double.Epsilon tolerance means doubles must match exactly. For example, 0.1 +
            // 0.2 does not equal 0.3 here, so a value recomputed rather than read back will count
            // as a change.
            if (Math.Abs(this.AveragingIntensity - other.AveragingIntensity) > double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(this.AveragingZ - other.AveragingZ) > double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(this.XResolution - other.XResolution) > double.Epsilon)
            {
                return false;
            }

            // Window sizes and flags are ints and are compared directly.
            if (this.MedianIntensity != other.MedianIntensity)
            {
                return false;
            }

            if (this.MedianZ != other.MedianZ)
            {
                return false;
            }

            if (this.NoiseRemoval != other.NoiseRemoval)
            {
                return false;
            }

            if (this.SurfaceMode != other.SurfaceMode)
            {
                return false;
            }

            if (this.TrimEdges != other.TrimEdges)
            {
                return false;
            }

            // Gap and clustering limits are in microns and also use an exact-match comparison.
            if (Math.Abs(this.FillGapXMax - other.FillGapXMax) > double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(this.ClusteringDistanceX - other.ClusteringDistanceX) > double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(this.ClusteringDistanceZ - other.ClusteringDistanceZ) > double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(this.ClusterMinLength - other.ClusterMinLength) > double.Epsilon)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            // Hashes the same twelve fields that Equals compares, in a different order. Order does
            // not matter for correctness, only consistency does.
            hash = (hash * 23) + this.XResolution.GetHashCode();
            hash = (hash * 23) + this.AveragingIntensity.GetHashCode();
            hash = (hash * 23) + this.AveragingZ.GetHashCode();
            hash = (hash * 23) + this.MedianIntensity.GetHashCode();
            hash = (hash * 23) + this.MedianZ.GetHashCode();
            hash = (hash * 23) + this.NoiseRemoval.GetHashCode();
            hash = (hash * 23) + this.SurfaceMode.GetHashCode();
            hash = (hash * 23) + this.TrimEdges.GetHashCode();
            hash = (hash * 23) + this.FillGapXMax.GetHashCode();
            hash = (hash * 23) + this.ClusteringDistanceX.GetHashCode();
            hash = (hash * 23) + this.ClusteringDistanceZ.GetHashCode();
            hash = (hash * 23) + this.ClusterMinLength.GetHashCode();
            return hash;
        }
    }
}
