/*
 * Extends Random with its seed and a count of draws kept in Step, so a generator can be rebuilt at
 * the same point by passing that seed and count to the second constructor.
 */
using System;

namespace SharedLogic.SharedLogic.src.Core
{
    public class SharedRandom : Random
    {
        public SharedRandom(int seed) : base(seed)
        {
            this.Seed = seed;
        }

        public int Seed { get;}

        public SharedRandom(int seed, ulong step) : base(seed)
        {
            this.Seed = seed;

            // Each discarded Sample call raises Step through the override, so new SharedRandom(5,
            // 3) ends with Step 3 after replaying three draws of seed 5.
            for (ulong i = 0; i < step; i++)
            {
                Sample();
            }
        }

        public ulong Step { get; private set; }

        public override int Next(int minValue, int maxValue)
        {
            return base.Next(minValue, maxValue);
        }

        protected override double Sample()
        {
            this.Step++;
            return base.Sample();
        }


        public override int Next(int maxValue)
        {
            return base.Next(maxValue);
        }

        public override int Next()
        {
            // Next() and NextBytes raise Step here themselves rather than through the Sample
            // override.
            this.Step++;
            return base.Next();
        }

        public override void NextBytes(byte[] buffer)
        {
            this.Step++;
            base.NextBytes(buffer);
        }

        public override double NextDouble()
        {
            return base.NextDouble();
        }
    }
}
