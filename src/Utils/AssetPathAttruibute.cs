/*
 * Field attribute carrying a System.Type, set at construction, for inspector code to read.
 */
using System;
using UnityEngine;

namespace Utils
{
    [AttributeUsage(AttributeTargets.Field)] 
    public class AssetPathAttruibute : PropertyAttribute
    {
        public Type type;

        public AssetPathAttruibute(Type type)
        {
            this.type = type;
        }
    }

}
