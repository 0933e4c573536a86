// Replacement for LibNoise.Unity.Generator.Perlin (not served by any registry): own Perlin-style fractal gradient noise, written from the game's calls.
using System;

namespace LibNoise.Unity.Generator
{
    public class Perlin : ModuleBase
    {
        private readonly double _frequency;
        private readonly double _lacunarity;
        private readonly double _persistence;
        private readonly int _octaves;
        private readonly int _seed;
        private readonly QualityMode _quality;

        public Perlin(double frequency, double lacunarity, double persistence, int octaves, int seed, QualityMode quality)
        {
            _frequency = frequency;
            _lacunarity = lacunarity;
            _persistence = persistence;
            _octaves = Math.Max(1, octaves);
            _seed = seed;
            _quality = quality;
        }

        public override double GetValue(double x, double y, double z)
        {
            double sum = 0.0;
            double amplitude = 1.0;
            double frequency = _frequency;
            for (int octave = 0; octave < _octaves; octave++)
            {
                // Here each octave's seed steps by 1013, where libnoise adds the octave number, so
                // a given seed yields other noise than LibNoise does.
                int octaveSeed = unchecked(_seed + octave * 1013);
                sum += amplitude * Gradient(x * frequency, y * frequency, z * frequency, octaveSeed);
                frequency *= _lacunarity;
                amplitude *= _persistence;
            }
            return sum;
        }

        // Single octave of gradient noise, roughly in [-1, 1].
        private double Gradient(double x, double y, double z, int seed)
        {
            int x0 = NoiseHash.Floor(x);
            int y0 = NoiseHash.Floor(y);
            int z0 = NoiseHash.Floor(z);
            double fx = x - x0;
            double fy = y - y0;
            double fz = z - z0;
            double sx = Curve(fx);
            double sy = Curve(fy);
            double sz = Curve(fz);

            double c000 = Corner(x0, y0, z0, fx, fy, fz, seed);
            double c100 = Corner(x0 + 1, y0, z0, fx - 1, fy, fz, seed);
            double c010 = Corner(x0, y0 + 1, z0, fx, fy - 1, fz, seed);
            double c110 = Corner(x0 + 1, y0 + 1, z0, fx - 1, fy - 1, fz, seed);
            double c001 = Corner(x0, y0, z0 + 1, fx, fy, fz - 1, seed);
            double c101 = Corner(x0 + 1, y0, z0 + 1, fx - 1, fy, fz - 1, seed);
            double c011 = Corner(x0, y0 + 1, z0 + 1, fx, fy - 1, fz - 1, seed);
            double c111 = Corner(x0 + 1, y0 + 1, z0 + 1, fx - 1, fy - 1, fz - 1, seed);

            double a = Lerp(Lerp(c000, c100, sx), Lerp(c010, c110, sx), sy);
            double b = Lerp(Lerp(c001, c101, sx), Lerp(c011, c111, sx), sy);
            // Each octave is scaled by 1.5 and clamped to [-1, 1] here, where libnoise does not
            // clamp a single octave's gradient noise.
            return Math.Clamp(Lerp(a, b, sz) * 1.5, -1.0, 1.0);
        }

        // Dot product of the corner's pseudo-random gradient with the offset to the sample point.
        private static double Corner(int cx, int cy, int cz, double dx, double dy, double dz, int seed)
        {
            uint h = NoiseHash.Hash(cx, cy, cz, seed);
            double gx = NoiseHash.Signed(h, 0);
            double gy = NoiseHash.Signed(h, 10);
            double gz = NoiseHash.Signed(h, 20);
            double length = Math.Sqrt(gx * gx + gy * gy + gz * gz);
            if (length < 1e-6)
            {
                return 0.0;
            }
            return (gx * dx + gy * dy + gz * dz) / length;
        }

        private double Curve(double t)
        {
            switch (_quality)
            {
                case QualityMode.Low:
                    return t;
                case QualityMode.Medium:
                    return t * t * (3.0 - 2.0 * t);
                default:
                    return t * t * t * (t * (t * 6.0 - 15.0) + 10.0);
            }
        }

        private static double Lerp(double a, double b, double t)
        {
            return a + (b - a) * t;
        }
    }
}
