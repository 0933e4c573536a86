// Replacement for LibNoise.Unity.Noise2D (not served by any registry): samples a noise module over a plane into a float map.
using System;

namespace LibNoise.Unity
{
    public class Noise2D
    {
        private readonly ModuleBase _generator;
        private readonly float[,] _data;

        public Noise2D(int width, int height, ModuleBase generator = null)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException(width <= 0 ? nameof(width) : nameof(height));
            }
            _generator = generator;
            _data = new float[width, height];
        }

        public int Width => _data.GetLength(0);

        public int Height => _data.GetLength(1);

        /// <summary>
        /// isCropped is ignored: this stub keeps no uncropped border around the data.
        /// </summary>
        public float this[int x, int y, bool isCropped = true] => _data[x, y];

        // x runs from left to right across Width samples, z from top to bottom across Height samples, y = 0.
        // isSeamless is accepted but the plane is simply sampled (no edge blending).
        public void GeneratePlanar(double left, double right, double top, double bottom, bool isSeamless = true)
        {
            if (_generator == null)
            {
                throw new InvalidOperationException("Noise2D has no generator.");
            }
            double stepX = (right - left) / Width;
            double stepZ = (bottom - top) / Height;
            for (int x = 0; x < Width; x++)
            {
                double px = left + x * stepX;
                for (int z = 0; z < Height; z++)
                {
                    _data[x, z] = (float)_generator.GetValue(px, 0.0, top + z * stepZ);
                }
            }
        }
    }
}
