/*
 * Correction settings, used for Recipe's ZCorrection and TiltCorrection: an X range plus a Target
 * value.
 */
using System;

namespace OblaRa.Pilot.Recipe
{
    public class ProfileCorrection
    {
        /// <summary>
        /// Because Range is a class, XmlSerializer writes XRoi as a child element carrying its own
        /// attributes.
        /// </summary>
        public Range XRoi { get; set; }
        
        [System.Xml.Serialization.XmlAttribute]
        public double Target { get; set; }
        
        #region Object

        public override bool Equals(object obj)
        {
            if (!(obj is ProfileCorrection another))
            {
                return false;
            }
            
            if (!XRoi.Equals(another.XRoi))
            {
                return false;
            }
            
            // Target must match within Double.Epsilon, which is in effect exact.
            if (Math.Abs(Target - another.Target) > Double.Epsilon)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var ret = 17;
            ret = ret * 23 + (XRoi?.GetHashCode() ?? 0);
            ret = ret * 23 + Target.GetHashCode();

            return ret;
        }

        #endregion //Object
    }
}
