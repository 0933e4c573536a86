// Engine stand-in: UnityEngine.Random, one shared generator seeded from the clock unless InitState is called.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Draws every value from one System.Random that InitState replaces, so a given seed yields
    /// other numbers here than in Unity, whose generator is Xorshift128; the unit-sphere and
    /// unit-circle points are drawn in the cube or square until one falls inside.
    /// </summary>
    public static class Random
    {
        private static System.Random _generator = new System.Random(unchecked((int)DateTime.Now.Ticks));

        public static void InitState(int seed)
        {
            _generator = new System.Random(seed);
        }

        // Uniform in 0..1, both ends included.
        public static float value => (float)(_generator.Next() / (double)(int.MaxValue - 1));

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // Max is exclusive; returns min when min == max.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return (int)(minInclusive + _generator.NextInt64((long)maxExclusive - minInclusive));
            }
            if (minInclusive > maxExclusive)
            {
                return (int)(minInclusive - _generator.NextInt64((long)minInclusive - maxExclusive));
            }
            return minInclusive;
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    float px = (float)(_generator.NextDouble() * 2.0 - 1.0);
                    float py = (float)(_generator.NextDouble() * 2.0 - 1.0);
                    float pz = (float)(_generator.NextDouble() * 2.0 - 1.0);
                    if (px * px + py * py + pz * pz <= 1f)
                    {
                        return new Vector3(px, py, pz);
                    }
                }
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    float px = (float)(_generator.NextDouble() * 2.0 - 1.0);
                    float py = (float)(_generator.NextDouble() * 2.0 - 1.0);
                    if (px * px + py * py <= 1f)
                    {
                        return new Vector2(px, py);
                    }
                }
            }
        }
    }
}
