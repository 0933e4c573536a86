// Replacement for LibNoise.Unity.Generator.Voronoi (not served by any registry): own cellular noise, written from the game's calls.
using System;

namespace LibNoise.Unity.Generator
{
    public class Voronoi : ModuleBase
    {
        private readonly double _frequency;
        private readonly double _displacement;
        private readonly int _seed;
        private readonly bool _distance;

        public Voronoi(double frequency, double displacement, int seed, bool distance)
        {
            _frequency = frequency;
            _displacement = displacement;
            _seed = seed;
            _distance = distance;
        }

        public override double GetValue(double x, double y, double z)
        {
            x *= _frequency;
            y *= _frequency;
            z *= _frequency;
            int cx = NoiseHash.Floor(x);
            int cy = NoiseHash.Floor(y);
            int cz = NoiseHash.Floor(z);

            double best = double.MaxValue;
            int bestI = cx;
            int bestJ = cy;
            int bestK = cz;
            for (int k = cz - 1; k <= cz + 1; k++)
            {
                for (int j = cy - 1; j <= cy + 1; j++)
                {
                    for (int i = cx - 1; i <= cx + 1; i++)
                    {
                        // The seed point of cell (i, j, k), placed inside the cell by the hash.
                        uint h = NoiseHash.Hash(i, j, k, _seed);
                        double dx = i + ((h & 0x3FF) / 1024.0) - x;
                        double dy = j + (((h >> 10) & 0x3FF) / 1024.0) - y;
                        double dz = k + (((h >> 20) & 0x3FF) / 1024.0) - z;
                        double d = dx * dx + dy * dy + dz * dz;
                        if (d < best)
                        {
                            best = d;
                            bestI = i;
                            bestJ = j;
                            bestK = k;
                        }
                    }
                }
            }

            // The nearest cell's own value comes from a second hash of the cell, in [-1, 1].
            double cellValue = NoiseHash.Signed(NoiseHash.Hash(bestI, bestJ, bestK, _seed ^ 0x5A5A5A5A), 0);
            double value = cellValue * _displacement;
            if (_distance)
            {
                value += Math.Sqrt(best);
            }
            return value;
        }
    }
}
