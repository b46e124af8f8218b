using System;

/// <summary>
/// A float range, both ends included. See MinMaxRangeHelpers.
/// </summary>
[Serializable]
public class MinMaxRange
{
    public float rangeStart;
    public float rangeEnd;
}
