/*
 * Field or property attribute holding filter strings and a sorting flag, false unless passed.
 */
using System;
using UnityEngine;

namespace Utils
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)] 
    public class FilterEnumAttribute : PropertyAttribute
    {
        public string[] filters;
        public bool isSorting;
        public FilterEnumAttribute(string[] filters, bool isSorting = false)
        {
            // Keeps the caller's array itself, not a copy.
            this.filters = filters;
            this.isSorting = isSorting;
        }
    }   
}
