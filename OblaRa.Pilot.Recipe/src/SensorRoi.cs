namespace OblaRa.Pilot.Recipe
{
    using System.Xml.Serialization;

    /// <summary>
    /// Sensor ROI
    /// </summary>
    public class SensorRoi
    {
        /// <summary>
        /// Empty constructor required by XmlSerializer.
        /// </summary>
        public SensorRoi()
        {
        }

        /// <summary>
        /// Copies both values. Throws if another is null.
        /// </summary>
        public SensorRoi(SensorRoi another)
        {
            this.Height = another.Height;
            this.YOffset = another.YOffset;
        }

        /// <summary>
        /// Gets or sets height of sensor ROI
        /// </summary>
        [XmlAttribute] public int Height { get; set; }

        /// <summary>
        /// Gets or sets vertical offset between 0 and 255 that specifies the position of the sensor ROI. The value is for the upper left corner of ROI.
        /// </summary>
        [XmlAttribute] public int YOffset { get; set; }

        public override bool Equals(object obj)
        {
            SensorRoi other = obj as SensorRoi;
            if (other == null)
            {
                return false;
            }

            // Both Height and YOffset must match exactly.
            return this.Height == other.Height && this.YOffset == other.YOffset;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            // Uses the same two fields as Equals, so equal ROIs hash alike.
            hash = (hash * 23) + this.Height.GetHashCode();
            hash = (hash * 23) + this.YOffset.GetHashCode();
            return hash;
        }
    }
}
