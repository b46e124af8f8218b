/*
 * Extensions on MinMaxRange that sample a random float between start and end, or test inclusive
 * membership.
 */
using System;

public static class MinMaxRangeHelpers
{
    public static float GetRandomValue(this MinMaxRange range)
    {
        return UnityEngine.Random.Range(range.rangeStart, range.rangeEnd);
    }

    public static bool IsInRange(this MinMaxRange range, float value)
    {
        return value >= range.rangeStart && value <= range.rangeEnd;
    }
}
