/*
 * Extension returning an enum value's DescriptionAttribute text, or the value's ToString name when
 * no matching member carries one.
 */
using System;
using System.Linq;
using System.Reflection;

namespace JalteVia.Model
{
    public static class Utils
    {
        public static string GetDescription(this Enum enumeration)
        {
            // Undefined or combined flag values match no member, so they fall through to the name.
            MemberInfo[] memInfo = enumeration.GetType().GetMember(enumeration.ToString());
            foreach (var mem in memInfo)
            {
                var attributes = mem.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                if (attributes.Any()) return ((System.ComponentModel.DescriptionAttribute)attributes.ElementAt(0)).Description;
            }
            return enumeration.ToString();
        }
    }
}
