/*
 * Extension methods that scale Random.NextDouble's [0, 1) sample linearly onto [min, max): min 2,
 * max 6 and a sample of 0.5 give 4.
 */
using System;

public static class RandomExts
{
    public static double NextDouble(this Random @this, double min, double max)
    {
        return (@this).NextDouble() * (max-min)+min;
    }

    public static float NextFloat(this Random @this, float min, float max)
    {
        return (float)NextDouble(@this, min, max);
    }
}
