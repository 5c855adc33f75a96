/*
 * Region of interest: a Range plus a statistics type and a minimum point count, stored as XML
 * attributes.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class Roi : Range
    {
        [XmlAttribute]
        public StatisticsType StatisticsType { get; set; }
        
        [XmlAttribute]
        public int MinPoints { get; set; }
        
        #region Object

        public override bool Equals(object obj)
        {
            // StatisticsType is tested first, then the inherited positions, then MinPoints. The
            // hash instead folds StatisticsType, MinPoints and then the positions.
            if (!(obj is Roi another) || this.StatisticsType != another.StatisticsType)
            {
                return false;
            }

            if (!base.Equals(another))
            {
                return false;
            }

            if (another.MinPoints != MinPoints)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var hash = 17;
            hash = hash * 23 + StatisticsType.GetHashCode();
            hash = hash * 23 + MinPoints.GetHashCode();
            hash = hash * 23 + base.GetHashCode();
            
            return hash;
        }

        #endregion //Object
    }
}
