/*
 * Z compensation settings: four multipliers for X and Y in the bright-to-dark and dark-to-bright
 * directions, an Interpolate flag and a Threshold. The multipliers default to 1 and Interpolate to
 * false. A copy constructor duplicates all six values, so a copy compares equal to its source.
 * Equals checks each double within Double.Epsilon, which is in effect exact, and GetHashCode folds
 * the six values in the same order as Equals.
 */
using System;
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class ZCompensation
    {
        #region Property

        [XmlAttribute]
        public double XBrightToDarkMul { get; set; } = 1;

        [XmlAttribute]
        public double XDarkToBrightMul { get; set; } = 1;

        [XmlAttribute]
        public double YBrightToDarkMul { get; set; } = 1;

        [XmlAttribute]
        public double YDarkToBrightMul { get; set; } = 1;

        [XmlAttribute]
        public bool Interpolate { get; set; } = false;

        [XmlAttribute]
        public double Threshold { get; set; }

        #endregion //Property

        #region Constructor

        /// <summary>
        /// XmlSerializer builds instances through this parameterless constructor before setting the
        /// attributes, so the property defaults apply to any attribute the file omits.
        /// </summary>
        public ZCompensation()
        {
        }

        /// <summary>
        /// another must not be null, because its properties are read without a check. Every copied
        /// value is a double or a bool, so the copy and its source share no state.
        /// </summary>
        public ZCompensation(ZCompensation another)
        {
            Interpolate = another.Interpolate;
            Threshold = another.Threshold;
            XBrightToDarkMul = another.XBrightToDarkMul;
            XDarkToBrightMul = another.XDarkToBrightMul;
            YBrightToDarkMul = another.YBrightToDarkMul;
            YDarkToBrightMul = another.YDarkToBrightMul;
        }

        #endregion //Constructor
        
        #region Override

        public override bool Equals(object obj)
        {
            if (!(obj is ZCompensation another))
            {
                return false;
            }

            if (Interpolate != another.Interpolate)
            {
                return false;
            }

            // With Double.Epsilon at about 4.9e-324, any visible difference fails; 1 and
            // 1.0000001, for example, are unequal.
            if (Math.Abs(Threshold - another.Threshold) > Double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(XBrightToDarkMul - another.XBrightToDarkMul) > Double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(XDarkToBrightMul - another.XDarkToBrightMul) > Double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(YBrightToDarkMul - another.YBrightToDarkMul) > Double.Epsilon)
            {
                return false;
            }

            if (Math.Abs(YDarkToBrightMul - another.YDarkToBrightMul) > Double.Epsilon)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var ret = 17;
            ret = ret * 23 + Interpolate.GetHashCode();
            ret = ret * 23 + Threshold.GetHashCode();
            ret = ret * 23 + XBrightToDarkMul.GetHashCode();
            ret = ret * 23 + XDarkToBrightMul.GetHashCode();
            ret = ret * 23 + YBrightToDarkMul.GetHashCode();
            ret = ret * 23 + YDarkToBrightMul.GetHashCode();

            return ret;
        }

        #endregion //Override
    }
}
