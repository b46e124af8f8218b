/*
 * Data-free Unity PropertyAttribute that may be applied to fields only.
 */
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Field)]
public class ExposedAttribute : PropertyAttribute {
}
