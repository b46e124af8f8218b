/*
 * Data-free marker attribute that may be applied to properties only.
 */
using System;

[AttributeUsage(AttributeTargets.Property)]
public class ExposePropertyAttribute : Attribute {}
