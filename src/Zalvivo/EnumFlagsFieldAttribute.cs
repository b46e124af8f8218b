/*
 * Unity property attribute with no members; it only marks a field.
 */
using UnityEngine;

namespace Zalvivo
{
    public class EnumFlagsFieldAttribute : PropertyAttribute
    {
    }
}
