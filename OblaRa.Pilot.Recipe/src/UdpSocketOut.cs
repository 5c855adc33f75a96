/*
 * Output destination given by an IPv4 address string and a port. Equals needs the same Name,
 * address text and port. The address is compared as an ordinal string, so two spellings of one
 * address differ.
 */
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class UdpSocketOut : Out
    {
        [XmlAttribute]
        public string Ipv4Address { get; set; }
        
        [XmlAttribute]
        public int Port { get; set; }

        #region Object

        public override bool Equals(object obj)
        {
            if (!(obj is UdpSocketOut another))
            {
                return false;
            }

            if (!base.Equals(another))
            {
                return false;
            }

            if (Ipv4Address != another.Ipv4Address)
            {
                return false;
            }
            
            if (Port != another.Port)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var ret = 17;
            ret = ret * 23 + base.GetHashCode();
            // A null address adds 0, in line with Equals treating two null addresses as equal.
            ret = ret * 23 + (Ipv4Address?.GetHashCode() ?? 0);
            ret = ret * 23 + Port.GetHashCode();

            return ret;
        }
        #endregion //Object
    }
}
