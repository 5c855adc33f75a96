/*
 * Constant operand holding a Name and a double Value. Two are equal when the Names match and the
 * Values lie within Double.Epsilon, which is in effect exact.
 */
using System;
using System.Xml.Serialization;

namespace OblaRa.Pilot.Recipe
{
    public class ScalarRecipe : OperandRecipe
    {
        [XmlAttribute]
        public double Value { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is ScalarRecipe another))
            {
                return false;
            }

            if (!base.Equals(another))
            {
                return false;
            }

            if (Math.Abs(this.Value - another.Value) > Double.Epsilon)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            var ret = 17;
            ret = ret * 23 + base.GetHashCode();
            // Value is folded in after the Name hash, in the same order that Equals checks them.
            ret = ret * 23 + this.Value.GetHashCode();

            return ret;
        }
    }
}
