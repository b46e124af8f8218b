/*
 * Data-free PropertyAttribute for fields; only its presence carries meaning.
 */
using System;
using UnityEngine;


[AttributeUsage(AttributeTargets.Field)]
public class LayerFieldAttribute : PropertyAttribute
{
    public LayerFieldAttribute()
    {
    }
}
