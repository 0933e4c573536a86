/*
 * List shuffle and generic clamp helpers.
 */
using System;
using System.Collections.Generic;

public static class SomeUtils
{
    static Random _random = new Random();

    /// <summary>
    /// Shuffles the given list in place and returns that same list; each position swaps with a
    /// randomly chosen index anywhere in the list.
    /// </summary>
    public static List<T> RandomChilds<T>(List<T> someList)
    {
        List<T> res = someList;

        for (int i = 0; i < someList.Count; i++)
        {
            var swapIndex = _random.Next(0, someList.Count);
            var a = res[swapIndex];
            res[swapIndex] = res[i];
            res[i] = a;
        }
        return res;
    }
    
    
    /// <summary>
    /// Returns min below the range and max above it; values equal to a bound pass through
    /// unchanged.
    /// </summary>
    public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
    {
        if (val.CompareTo(min) < 0) return min;
        else if (val.CompareTo(max) > 0) return max;
        else return val;
    }
}
