/*
 * Field or property attribute storing one member name, the same shape as ShowIfAttribute.
 */
using System;
using UnityEngine;

namespace Utils
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class StringListAttribute : PropertyAttribute
    {
        public string ConditionalMemberName;
        public StringListAttribute(string conditionalMemberName)
        {
            ConditionalMemberName = conditionalMemberName;
        }

    }

}
