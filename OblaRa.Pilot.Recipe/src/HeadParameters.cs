namespace OblaRa.Pilot.Recipe
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Sensor head settings, including the nested ROI, peak, filtering, HDR, layer and Z
    /// compensation groups.
    /// </summary>
    public class HeadParameters
    {
        #region public members

        /// <summary>
        /// New heads start with peak data enabled and a limit of 10000 points. All other numbers
        /// start at zero.
        /// </summary>
        public HeadParameters()
        {
            this.PeakEnable = 1;
            this.MaximumNumberOfPoints = 10000;
        }

        /// <summary>
        /// Copy constructor. Nested groups go through their own copy constructors, so editing the
        /// copy does not change the source head. A null nested group stays null.
        /// </summary>
        public HeadParameters(HeadParameters another)
        {
            this.Name = another.Name;
            this.IPAddress = another.IPAddress;
            this.CalibFileX = another.CalibFileX;
            this.CalibFileZ = another.CalibFileZ;
            this.CalibFileIntensity = another.CalibFileIntensity;
            this.LedPulseWidth = another.LedPulseWidth;
            this.Gain = another.Gain;
            this.PulseFrequency = another.PulseFrequency;
            this.PulseDivider = another.PulseDivider;
            this.SensorRoi = another.SensorRoi == null ? null : new SensorRoi(another.SensorRoi);
            this.PeakCore = another.PeakCore == null ? null : new PeakCore(another.PeakCore);
            this.Filtering = another.Filtering == null ? null : new Filtering(another.Filtering);
            this.HDR = another.HDR == null ? null : new HDR(another.HDR);
            this.Layers = another.Layers == null ? null : new Layers(another.Layers);
            this.ZCompensation = another.ZCompensation == null ? null : new ZCompensation(another.ZCompensation);
            this.EncoderPulseWidth = another.EncoderPulseWidth;
            this.EncoderZeroPosition= another.EncoderZeroPosition;
            this.AgcPulseWidthLimit = another.AgcPulseWidthLimit;
            this.AgcEnabled = another.AgcEnabled;
            this.InterleaveFactor = another.InterleaveFactor;
            this.PulseCurrentEdges = another.PulseCurrentEdges;
            this.PulseCurrentMiddle = another.PulseCurrentMiddle;
            this.SortingOrder = another.SortingOrder;
            this.PeakEnable = another.PeakEnable;
            this.DetectMissingFirstLayer = another.DetectMissingFirstLayer;
            this.DetectMissingFirstLayerX = another.DetectMissingFirstLayerX;
            this.DetectMissingFirstLayerMinLength = another.DetectMissingFirstLayerMinLength;
            // A field added to this class must be copied here and also added to Equals and
            // GetHashCode, or change detection will miss it.
            this.MaximumNumberOfPoints = another.MaximumNumberOfPoints;
        }

        /// <summary>
        /// Enumeration for hole sorting order
        /// </summary>
        public enum SortingOrderEnum
        {
            FromTopToBottom,
            FromBottomToTop,
            FromMaxIntensityToLower,
            FromMaxIntensityToLowerAndTopToBottom
        }

        public override bool Equals(object obj)
        {
            HeadParameters other = obj as HeadParameters;
            if (other == null)
            {
                return false;
            }

            // A tolerance of double.Epsilon is effectively an exact match. LedPulseWidth is a
            // float, so it is widened to double before subtracting.
            if (Math.Abs(this.LedPulseWidth - other.LedPulseWidth) > double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(this.Gain - other.Gain) > double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(this.EncoderPulseWidth - other.EncoderPulseWidth) > double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(this.EncoderZeroPosition - other.EncoderZeroPosition) > double.Epsilon)
            {
                return false;
            }

            if (this.AgcEnabled != other.AgcEnabled)
            {
                return false;
            }

            if (this.AgcPulseWidthLimit != other.AgcPulseWidthLimit)
            {
                return false;
            }

            if (this.PulseFrequency != other.PulseFrequency)
            {
                return false;
            }

            if (this.PulseDivider != other.PulseDivider)
            {
                return false;
            }

            // Nested groups are compared by value; the ROI and peak groups may be absent on both.
            if (!Equals(this.SensorRoi, other.SensorRoi))
            {
                return false;
            }

            if (!Equals(this.PeakCore, other.PeakCore))
            {
                return false;
            }

            if (!this.Filtering.Equals(other.Filtering))
            {
                return false;
            }

            if (!this.HDR.Equals(other.HDR))
            {
                return false;
            }

            if (!this.Layers.Equals(other.Layers))
            {
                return false;
            }

            if (!this.ZCompensation.Equals(other.ZCompensation))
            {
                return false;
            }

            // Name and file names compare by ordinal string value, so letter case counts.
            if (this.Name != other.Name)
            {
                return false;
            }

            if (this.IPAddress != other.IPAddress)
            {
                return false;
            }

            if (this.CalibFileX != other.CalibFileX)
            {
                return false;
            }

            if (this.CalibFileZ != other.CalibFileZ)
            {
                return false;
            }

            if (this.CalibFileIntensity != other.CalibFileIntensity)
            {
                return false;
            }

            if (Math.Abs(this.PulseCurrentEdges - other.PulseCurrentEdges) > double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(this.PulseCurrentMiddle - other.PulseCurrentMiddle) > double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(this.InterleaveFactor - other.InterleaveFactor) > double.Epsilon)
            {
                return false;
            }

            if (this.SortingOrder != other.SortingOrder)
            {
                return false;
            }

            if (this.PeakEnable != other.PeakEnable)
            {
                return false;
            }

            if (this.DetectMissingFirstLayer != other.DetectMissingFirstLayer)
            {
                return false;
            }

            // X and min-length are compared even when DetectMissingFirstLayer is off, so editing
            // them still marks the recipe as changed.
            if (this.DetectMissingFirstLayerX!= other.DetectMissingFirstLayerX)
            {
                return false;
            }

            if (this.DetectMissingFirstLayerMinLength != other.DetectMissingFirstLayerMinLength)
            {
                return false;
            }

            if (this.MaximumNumberOfPoints != other.MaximumNumberOfPoints)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            // Every field that Equals compares exactly also feeds the hash. EncoderZeroPosition is
            // compared but not hashed, which is allowed because equal heads still get the same
            // hash.
            hash = (hash * 23) + this.LedPulseWidth.GetHashCode();
            hash = (hash * 23) + this.Gain.GetHashCode();
            hash = (hash * 23) + this.PulseFrequency.GetHashCode();
            hash = (hash * 23) + this.PulseDivider.GetHashCode();
            hash = (hash * 23) + (this.SensorRoi?.GetHashCode() ?? 0);
            hash = (hash * 23) + (this.PeakCore?.GetHashCode() ?? 0);
            // The optional strings below are skipped when null.
            hash = (hash * 23) + (this.Name?.GetHashCode() ?? 0);
            if (this.IPAddress != null)
            {
                hash = (hash * 23) + this.IPAddress.GetHashCode();
            }

            if (this.CalibFileX != null)
            {
                hash = (hash * 23) + this.CalibFileX.GetHashCode();
            }

            if (this.CalibFileZ != null)
            {
                hash = (hash * 23) + this.CalibFileZ.GetHashCode();
            }

            if (this.CalibFileIntensity != null)
            {
                hash = (hash * 23) + this.CalibFileIntensity.GetHashCode();
            }
            hash = (hash * 23) + this.EncoderPulseWidth.GetHashCode();
            hash = (hash * 23) + this.AgcPulseWidthLimit.GetHashCode();
            hash = (hash * 23) + this.AgcEnabled.GetHashCode();
            hash = (hash * 23) + this.PulseCurrentEdges.GetHashCode();
            hash = (hash * 23) + this.PulseCurrentMiddle.GetHashCode();
            hash = (hash * 23) + this.InterleaveFactor.GetHashCode();
            hash = (hash * 23) + this.SortingOrder.GetHashCode();
            hash = (hash * 23) + this.PeakEnable.GetHashCode();
            hash = (hash * 23) + this.DetectMissingFirstLayer.GetHashCode();
            hash = (hash * 23) + this.DetectMissingFirstLayerX.GetHashCode();
            hash = (hash * 23) + this.DetectMissingFirstLayerMinLength.GetHashCode();
            hash = (hash * 23) + (this.Filtering?.GetHashCode() ?? 0);
            hash = (hash * 23) + (this.HDR?.GetHashCode() ?? 0);
            hash = (hash * 23) + this.MaximumNumberOfPoints.GetHashCode();
            hash = (hash * 23) + (this.Layers?.GetHashCode() ?? 0);
            hash = (hash * 23) + (this.ZCompensation?.GetHashCode() ?? 0);
            return hash;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets head name
        /// </summary>
        [XmlAttribute] public string Name { get; set; }

        /// <summary>
        /// Gets or sets head IP address
        /// </summary>
        [XmlAttribute] public string IPAddress { get; set; }

        /// <summary>
        /// Gets or sets the file name with calibration coefficients in channel space
        /// </summary>
        [XmlAttribute] public string CalibFileX { get; set; }

        /// <summary>
        /// Gets or sets the file name with calibration coefficients in z-axis
        /// </summary>
        [XmlAttribute] public string CalibFileZ { get; set; }

        /// <summary>
        /// Gets or sets the file name with calibration coefficients in intensity
        /// </summary>
        [XmlAttribute] public string CalibFileIntensity { get; set; }

        /// <summary>
        /// Gets or sets LED pulse width
        /// </summary>
        [XmlAttribute] public float LedPulseWidth { get; set; }

        /// <summary>
        /// Gets or sets linear gain between 0.0 and 1.0 controling distribution of intensities for different layers of the same laser beam
        /// </summary>
        [XmlAttribute] public double Gain { get; set; }

        /// <summary>
        /// Gets or sets Laser pulse rate
        /// </summary>
        [XmlAttribute] public int PulseFrequency { get; set; }

        /// <summary>
        /// Gets or sets Sensor internal pulse rate divider
        /// </summary>
        [XmlAttribute] public int PulseDivider { get; set; }

        /// <summary>
        /// Gets or sets Sensor ROI
        /// </summary>
        public SensorRoi SensorRoi { get; set; }

        /// <summary>
        /// Gets or sets peak detection parameters
        /// </summary>
        public PeakCore PeakCore { get; set; }

        /// <summary>
        /// Gets or sets Encoder driver pulse width
        /// </summary>
        [XmlAttribute] public double EncoderPulseWidth { get; set; }

        /// <summary>
        /// Gets or sets Encoder zero position measured as the distance from sensor's prizm
        /// </summary>
        [XmlAttribute] public double EncoderZeroPosition { get; set; }

        /// <summary>
        /// Gets or sets AGC Pulse Width Limit
        /// </summary>
        [XmlAttribute] public int AgcPulseWidthLimit { get; set; }

        /// <summary>
        /// Gets or sets AGC enable
        /// </summary>
        [XmlAttribute] public int AgcEnabled { get; set; }

        /// <summary>
        /// Gets or sets interleave factor
        /// </summary>
        [XmlAttribute] public double InterleaveFactor { get; set; }

        /// <summary>
        /// Gets or sets head driver pulse current at edges
        /// </summary>
        [XmlAttribute] public double PulseCurrentEdges { get; set; }

        /// <summary>
        /// Gets or sets head driver pulse current at middle
        /// </summary>
        [XmlAttribute] public double PulseCurrentMiddle { get; set; }

        /// <summary>
        /// Gets or sets order of holes for sorting
        /// </summary>
        [XmlAttribute] public SortingOrderEnum SortingOrder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether peak core data is used
        /// </summary>
        [XmlAttribute] public int PeakEnable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether allow detection non-coaxial layers
        /// </summary>
        [XmlAttribute] public int DetectMissingFirstLayer { get; set; }

        /// <summary>
        /// Gets or sets max X distance between first non-coaxial layer and following layer
        /// </summary>
        [XmlAttribute] public int DetectMissingFirstLayerX { get; set; }

        /// <summary>
        /// Gets or sets min X distance between first non-coaxial layer and following layer
        /// </summary>
        [XmlAttribute] public int DetectMissingFirstLayerMinLength { get; set; }

        /// <summary>
        /// Gets or sets filtering parameters
        /// </summary>
        public Filtering Filtering { get; set; } = new Filtering();

        /// <summary>
        /// Gets or sets hdr parameters
        /// </summary>
        public HDR HDR { get; set; } = new HDR();

        /// <summary>
        /// Gets or sets layers processing
        /// </summary>
        public Layers Layers { get; set; } = new Layers();

        /// <summary>
        /// Gets or sets Z compensation
        /// </summary>
        public ZCompensation ZCompensation { get; set; } = new ZCompensation();

        /// <summary>
        /// Gets or sets max amount of point to be measured
        /// </summary>
        [XmlAttribute] public int MaximumNumberOfPoints { get; set; }

        #endregion
    }
}
