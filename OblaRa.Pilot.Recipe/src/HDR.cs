namespace OblaRa.Pilot.Recipe
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Class to define parameters for HDR detection
    /// </summary>
    public class HDR
    {
        /// <summary>
        /// Empty constructor required by XmlSerializer. HDR starts disabled with all coefficients
        /// at zero.
        /// </summary>
        public HDR()
        {
        }

        /// <summary>
        /// Copies the flag and all four coefficients. Throws if another is null.
        /// </summary>
        public HDR(HDR another)
        {
            this.Enabled = another.Enabled;
            this.Kp1 = another.Kp1;
            this.Kp2 = another.Kp2;
            this.VLow2 = another.VLow2;
            this.VLow3 = another.VLow3;
        }

        /// <summary>
        /// Gets or sets a value indicating whether HDR is enabled
        /// </summary>
        [XmlAttribute] public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets HDR long exposure correction cooficient
        /// </summary>
        [XmlAttribute] public double Kp1 { get; set; }

        /// <summary>
        /// Gets or sets HDR short exposure correction cooficient
        /// </summary>
        [XmlAttribute] public double Kp2 { get; set; }

        /// <summary>
        /// Gets or sets Long exposure low-level intensity threshold
        /// </summary>
        [XmlAttribute] public double VLow2 { get; set; }

        /// <summary>
        /// Gets or sets Short exposure low-level intensity threshold
        /// </summary>
        [XmlAttribute] public double VLow3 { get; set; }

        public override bool Equals(object obj)
        {
            HDR other = obj as HDR;
            if (other == null)
            {
                return false;
            }

            // The coefficients are compared even when HDR is disabled, so editing them counts as a
            // change.
            if (this.Enabled != other.Enabled)
            {
                return false;
            }

            // Coefficients must match exactly, because double.Epsilon is the smallest positive
            // double.
            if (Math.Abs(this.Kp1 - other.Kp1) > double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(this.Kp2 - other.Kp2) > double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(this.VLow2 - other.VLow2) > double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(this.VLow3 - other.VLow3) > double.Epsilon)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 23) + this.Enabled.GetHashCode();
            hash = (hash * 23) + this.Kp1.GetHashCode();
            hash = (hash * 23) + this.Kp2.GetHashCode();
            // VLow3 is added before VLow2. Changing this order changes every stored hash value,
            // though equality is unaffected.
            hash = (hash * 23) + this.VLow3.GetHashCode();
            hash = (hash * 23) + this.VLow2.GetHashCode();
            return hash;
        }
    }
}
