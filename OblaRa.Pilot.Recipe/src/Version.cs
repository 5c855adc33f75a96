/*
 * Versions start at 1, so the default zero matches no member.
 */
using System;

namespace OblaRa.Pilot.Recipe
{
    public enum Version
    {
        V1 = 1,
    }
}
