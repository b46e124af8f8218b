/*
 * Field attribute carrying one System.Type, given at construction, for inspector code to read.
 */
using System;
using UnityEngine;

namespace SollaVik.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class LimitTypeAttribute : PropertyAttribute
    {
        public Type type;
       
        public LimitTypeAttribute(Type type)
        {
            this.type = type;
        }
    }
}
