/*
 * Turns a grid of heights into a blend texture whose red, green and blue channels weight sand,
 * grass and stone, and assigns it to the renderer's material as "_BlendTex". SetTextures builds
 * the three weight maps from separate copies of the heights, then GetTexture packs them into
 * pixels. Sand and grass both come from one curve and are complements of each other. Stone comes
 * from local steepness, the largest difference to the four neighbours, reshaped by a second curve.
 * Where stone is present it is subtracted from the sand and grass channels.
 */
using System.Collections;
using UnityEngine;

namespace IslandGeneration
{
    [System.Serializable]
    public class TextureGenerator
    {
        [SerializeField]
        private MeshRenderer _meshRenderer;

        [SerializeField]
        private AnimationCurve _sandGrassCurve; //чтобы карта песка была четкой и ровной
        [SerializeField]
        private AnimationCurve _stoneCurve; //тоже для кривой камней

        private float[,] _grassMap;
        private float[,] _sandMap;
        private float[,] _stoneMap;

        /// <summary>
        /// All work happens before the single yield, so the texture is set on the coroutine's first
        /// step; the three maps stay in fields afterwards.
        /// </summary>
        public IEnumerator SetTextures(float[,] heights)
        {
            _sandMap = GetSandTexture(heights);
            _grassMap = GetGrassTexture(heights);
            _stoneMap = GetStoneTexture(heights);

            Texture2D texture = GetTexture(_sandMap, _grassMap, _stoneMap, "Island");
            SetTextureOnMaterial(texture);
            yield return null;
        }

        private float[,] GetStoneTexture(float[,] heights)
        {
            // The input is cloned here and again inside GetDeltaHeights, so the caller's array is
            // never modified.
            var stoneHeights = heights.Clone() as float[,];
            stoneHeights = GetDeltaHeights(stoneHeights);

            for (var j = 0; j < stoneHeights.GetLength(1); j++)
            {
                for (var i = 0; i < stoneHeights.GetLength(0); i++)
                {
                    stoneHeights[i, j] = _stoneCurve.Evaluate(stoneHeights[i, j]);
                }
            }

            return stoneHeights;
        }

        private float[,] GetGrassTexture(float[,] heights)
        {
            var grassHeights = heights.Clone() as float[,];

            for (var j = 0; j < grassHeights.GetLength(1); j++)
            {
                for (var i = 0; i < grassHeights.GetLength(0); i++)
                {
                    // Grass is one minus the same curve used for sand, so before stone is
                    // subtracted the two add up to 1: a curve value of 0.3 gives sand 0.3 and
                    // grass 0.7.
                    grassHeights[i, j] = 1 - _sandGrassCurve.Evaluate(grassHeights[i, j]);
                }
            }

            return grassHeights;
        }

        private float[,] GetSandTexture(float[,] heights)
        {
            var sandHeights = heights.Clone() as float[,];

            for (var j = 0; j < sandHeights.GetLength(1); j++)
            {
                for (var i = 0; i < sandHeights.GetLength(0); i++)
                {
                    sandHeights[i, j] = _sandGrassCurve.Evaluate(sandHeights[i, j]);
                }
            }

            return sandHeights;
        }

        private void SetTextureOnMaterial(Texture2D texture)
        {
            // Renderer.material returns this renderer's own material instance, so other renderers
            // using the shared material are not affected.
            _meshRenderer.material.SetTexture("_BlendTex", texture);
        }

        private Texture2D GetTexture(float[,] sandHeights, float[,] grassHeights, float[,] stoneHeights, string name)
        {
            // Dimension 0 becomes the texture width and dimension 1 the height, so heights[i, j]
            // lands on pixel (i, j); the grass and stone maps must be at least this size.
            var width = sandHeights.GetLength(0);
            var height = sandHeights.GetLength(1);

            var textureMaxPart = new Texture2D(width, height, TextureFormat.ARGB32, false);
            int counter = 0;

            for (var j = 0; j < height; j++)
            {
                for (var i = 0; i < width; i++)
                {
                    // Lerp from clear also scales alpha, so each colour carries its weight in its
                    // alpha as well as in its own channel.
                    var sand = Color.Lerp(Color.clear, Color.red, sandHeights[i, j]);
                    var grass = Color.Lerp(Color.clear, Color.green, grassHeights[i, j]);
                    var stone = Color.Lerp(Color.clear, Color.blue, stoneHeights[i, j]);

                    // Example: sand 0.3, grass 0.7 and stone 0.2 give r 0.1, g 0.5 and b 0.2;
                    // channels pushed below 0 or summed above 1 are clamped when stored in the
                    // 8-bit ARGB32 texture.
                    sand.r -= stone.b;
                    grass.g -= stone.b;

                    var result = sand + grass + stone;
                    textureMaxPart.SetPixel(i, j, result);
                    counter++;
                }
            }
            // Apply uploads the SetPixel changes to the GPU; without it the texture would keep its
            // initial contents.
            textureMaxPart.Apply();
            textureMaxPart.wrapMode = TextureWrapMode.Clamp;
            textureMaxPart.name = name;
            return textureMaxPart;
        }

        /// <summary>
        /// Each interior cell becomes the largest absolute difference to its left, right, upper and
        /// lower neighbours: 0.5 with neighbours 0.4, 0.7, 0.5 and 0.45 gives 0.2. Border rows and
        /// columns keep their original height because the result starts as a clone and the loops
        /// skip the first and last index, and a grid under 3 cells in either dimension comes back
        /// unchanged.
        /// </summary>
        private float[,] GetDeltaHeights(float[,] values)
        {
            var result = values.Clone() as float[,];

            for (var j = 1; j < values.GetLength(1) - 1; j++)
            {
                for (var i = 1; i < values.GetLength(0) - 1; i++)
                {
                    var maxDelta = 0f;

                    var delta = Mathf.Abs(values[i, j] - values[i - 1, j]);
                    if (delta > maxDelta)
                    {
                        maxDelta = delta;
                    }
                    delta = Mathf.Abs(values[i, j] - values[i + 1, j]);
                    if (delta > maxDelta)
                    {
                        maxDelta = delta;
                    }

                    delta = Mathf.Abs(values[i, j] - values[i, j + 1]);
                    if (delta > maxDelta)
                    {
                        maxDelta = delta;
                    }
                    delta = Mathf.Abs(values[i, j] - values[i, j - 1]);
                    if (delta > maxDelta)
                    {
                        maxDelta = delta;
                    }

                    result[i, j] = maxDelta;
                }
            }

            return result;
        }
    }
}
