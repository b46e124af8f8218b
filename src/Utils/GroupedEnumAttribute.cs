/*
 * Field or property attribute storing a separator string, an underscore unless another is passed.
 */
using System;
using UnityEngine;

namespace Utils
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)] 
    public class GroupedEnumAttribute : PropertyAttribute
    {
        public string separator;
        public GroupedEnumAttribute(string separator = "_")
        {
            this.separator = separator;
        }
    }
    
}
