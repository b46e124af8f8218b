/*
 * Stores a member's name as a string; unlike ShowIfAttribute, it is also allowed on methods.
 */
using System;
using UnityEngine;

namespace Utils
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)] 
    public class HideIfAttribute : PropertyAttribute
    {
        public string ConditionalMemberName;

        public HideIfAttribute(string conditionalMemberName)
        {
            ConditionalMemberName = conditionalMemberName;
        }
    }

}
