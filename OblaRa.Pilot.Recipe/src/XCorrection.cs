/*
 * X correction settings: a Roi with a Threshold defaulting to 50 and a FilterWidth defaulting to
 * 2. Equals checks the two integers before the inherited Roi values. GetHashCode folds
 * FilterWidth, then Threshold, then the Roi hash.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class XCorrection : Roi
    {
        /// <summary>
        /// When the attribute is absent from the file, XmlSerializer leaves the initial 50 in
        /// place.
        /// </summary>
        [XmlAttribute]
        public int Threshold { get; set; } = 50;

        [XmlAttribute]
        public int FilterWidth { get; set; } = 2;

        public override bool Equals(object obj)
        {
            if (!(obj is XCorrection another))
            {
                return false;
            }

            if (Threshold != another.Threshold)
            {
                return false;
            }

            if (FilterWidth != another.FilterWidth)
            {
                return false;
            }

            if (!base.Equals(another))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var ret = 17;
            ret = ret * 23 + FilterWidth.GetHashCode();
            ret = ret * 23 + Threshold.GetHashCode();
            ret = ret * 23 + base.GetHashCode();

            return ret;
        }
    }
}
