/*
 * Combinable entity flags: BROKEN | OVERLOADED is 3; NONE sets none.
 */
using System;

namespace Zalvivo.Data
{
    [Flags]
    public enum EntityTags
    {
        NONE = 0,
        BROKEN = 1 << 0,
        OVERLOADED = 1 << 1,
        UNDER_CONSTRUCTION = 1 << 2
    }
}
