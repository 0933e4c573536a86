/*
 * Computes a masked, smoothed noise height grid as a standalone MonoBehaviour. Calculating is a
 * coroutine. It reads the shape texture on the calling thread, then generates and normalizes noise
 * on a low-priority worker thread while yielding each frame. Masking and smoothing follow on the
 * calling thread. GetHeights returns null until the coroutine has completed, and the smoothing
 * passes write straight into the grid they are given.
 */
using LibNoise.Unity;
using LibNoise.Unity.Generator;
using LibNoise.Unity.Operator;
using System.Collections;
using UnityEngine;
using System.Threading;

namespace IslandGeneration
{
    public class IslandHeightsGenerator : MonoBehaviour
    {
        [SerializeField]
        private int _seed = 1;
        [SerializeField]
        private float _frequency = 1;
        [SerializeField]
        private float _lacunarity = 1;
        [SerializeField]
        private float _persistance = 0.25f;
        [SerializeField]
        private int _octaves = 2;
        [SerializeField]
        private float _displacement = 1f;
        [SerializeField]
        private int _smooth = 3;
        [SerializeField]
        private Texture2D _islandForm;

        private float[,] _heights;

        public float[,] GetHeights()
        {
            return _heights;
        }

        public IEnumerator Calculating()
        {
            float[,] heights = new float[0, 0];          
           float[,] forms = GetIslandForm(_islandForm);
            // The lambda fills the captured local through the out parameter, so heights is valid
            // only after the thread ends.
            var worker = new Thread(() => Calculate(out heights));
            worker.Priority = System.Threading.ThreadPriority.Lowest;
            worker.Start();
            while (true)
            {
                if (worker.IsAlive)
                {

                    yield return null;
                }
                else
                    break;
            }
            // Runs on the calling thread. If the sizes differ, the noise grid itself is returned
            // unmasked.
            heights = Multiply(heights, forms);

            // Flips the checkerboard colour per pass, starting with true.
            bool smooth = false;
            for (int i = 0; i < _smooth; i++)
            {
                smooth = !smooth;
                heights = Smooth(heights, smooth);
            }            
            _heights = heights;

           
        }

        private float[,] Multiply(float[,] a, float[,] b)
        {
            if (a.GetLength(0) != b.GetLength(0) || a.GetLength(1) != b.GetLength(1))
            {
                return a;
            }
            float[,] temp = new float[a.GetLength(0), a.GetLength(1)];
            for (int y = 0; y < a.GetLength(1); y++)
            {
                for (int x = 0; x < a.GetLength(0); x++)
                {
                    temp[x, y] = a[x, y] * b[x, y];
                }
            }
            return temp;
        }

        private float[,] Smooth(float[,] values, bool isSmooth)
        {
            // Works on the passed array itself, so the caller's grid is changed as well as
            // returned. With 256 columns, true smooths interior cells with odd x + y and false the
            // even ones. Each cell is averaged with its four neighbours, which this pass leaves
            // unchanged; border cells stay fixed.
            float[,] temp = values;
            for (int y = 1; y < temp.GetLength(1) - 1; y++)
            {
                isSmooth = !isSmooth;
                for (int x = 1; x < temp.GetLength(0) - 1; x++)
                {
                    if (isSmooth)
                    {
                        temp[x, y] = (temp[x - 1, y] + temp[x + 1, y] + temp[x, y] + temp[x, y + 1] + temp[x, y - 1]) / 5;
                    }
                    isSmooth = !isSmooth;
                }
            }
            return temp;
        }

        private void Calculate(out float[,] heightsOut)
        {
            Noise2D noiseMap = GetNoizeMap(256, _seed, _frequency, _lacunarity, _persistance, _octaves, _displacement);
            heightsOut = CalculateHeights(noiseMap);
        }

        private float[,] GetIslandForm(Texture2D islandForm)
        {
            // The mask fits the height grid only when the texture is 256 by 256.
            float[,] forms = new float[islandForm.width, islandForm.height];
            for (int i = 0; i < islandForm.height; i++)
            {
                for (int j = 0; j < islandForm.width; j++)
                {
                    forms[j, i] = islandForm.GetPixel(j, i).r;
                }
            }
            return forms;
        }

        private Noise2D GetNoizeMap(int width, int seed, float frequency, float lacunarity, float persistance, int octaves, float displacements)
        {
            Voronoi voroni = new Voronoi((double)frequency, (double)displacements, seed, false);
            Perlin perlin = new Perlin((double)frequency, (double)lacunarity, (double)persistance, octaves, seed, QualityMode.High);
            Add add = new Add(perlin, voroni);
            Noise2D noiseMap = new Noise2D(width, width, add);
            return noiseMap;
        }

        private float[,] CalculateHeights(Noise2D noiseMap)
        {
            float[,] heightsOut = new float[noiseMap.Width, noiseMap.Height];
            // Samples the square from -1 to 1 on both axes.
            noiseMap.GeneratePlanar(-1, 1, -1, 1);
            var min = float.PositiveInfinity;
            var max = float.NegativeInfinity;

            for (int i = 0; i < noiseMap.Width; i++)
            {
                for (int j = 0; j < noiseMap.Height; j++)
                {
                    if (noiseMap[i, j] < min)
                        min = noiseMap[i, j];
                    if (noiseMap[i, j] > max)
                        max = noiseMap[i, j];
                }
            }
            // Both branches give -min, so the result is (value - min) / (max - min). For example,
            // min 0.1 and max 0.6 give offset -0.1 and height 0.5, and a raw 0.35 becomes 0.5. A
            // flat map gives height 0.
            var offset = min < 0 ? Mathf.Abs(min) : -min;
            var height = max + offset;

            for (int i = 0; i < noiseMap.Width; i++)
            {
                for (int j = 0; j < noiseMap.Height; j++)
                {
                    heightsOut[i, j] = noiseMap[i, j] + offset;
                    heightsOut[i, j] /= height;
                }
            }

            return heightsOut;
        }
    }
}
