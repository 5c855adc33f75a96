/*
 * Base for output destinations, identified by Name. XmlInclude registers seven output types, so a
 * property or value declared as Out can be written and read as any of them. Equals compares only
 * Name.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    [XmlInclude(typeof(UdpSocketOut))]
    [XmlInclude(typeof(CSVOut))]
    [XmlInclude(typeof(BmpOut))]
    [XmlInclude(typeof(SurOut))]
    [XmlInclude(typeof(PcdOut))]
    [XmlInclude(typeof(CalibratorOut))]
    [XmlInclude(typeof(StlOut))]
    public class Out
    {
        [XmlAttribute]
        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is Out another))
            {
                return false;
            }

            // The != comparison is ordinal, and two null names count as equal.
            if (Name != another.Name)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var ret = 17;
            // Recipe.SetOutput always assigns a name such as "L1".
            ret = ret * 23 + (Name?.GetHashCode() ?? 0);

            return ret;
        }
    }
}
