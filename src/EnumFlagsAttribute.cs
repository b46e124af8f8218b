/*
 * Data-free PropertyAttribute; only its presence on a member carries meaning.
 */
using UnityEngine;

public class EnumFlagsAttribute : PropertyAttribute
{
    public EnumFlagsAttribute()
    {
    }
}
