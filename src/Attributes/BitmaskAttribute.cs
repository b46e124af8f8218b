/*
 * Field attribute storing a bit count for a property drawer to read.
 */
using System;
using UnityEngine;

namespace Attributes
{
    [AttributeUsage(AttributeTargets.Field)] 
    public class BitmaskAttribute : PropertyAttribute
    {
        public int bitCount;
        public BitmaskAttribute(int bitCount)
        {
            this.bitCount = bitCount;
        }
    }
    
}
