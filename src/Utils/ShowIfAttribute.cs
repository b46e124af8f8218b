/*
 * Stores a member's name as a plain string, so renaming that member is not caught at compile time.
 */
using System;
using UnityEngine;

namespace Utils
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] 
    public class ShowIfAttribute : PropertyAttribute
    {
        public string ConditionalMemberName;

        public ShowIfAttribute(string conditionalMemberName)
        {
            ConditionalMemberName = conditionalMemberName;
        }
    }
}
