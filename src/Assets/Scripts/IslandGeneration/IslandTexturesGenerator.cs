/*
 * Builds a blend texture from a height grid and puts it on the renderer's material. Sand weight is
 * a curve of height and grass is one minus that same curve; stone is a second curve applied to the
 * steepest local height difference. GetTexture packs the three maps into the red, green and blue
 * channels. GetGrassMap returns null until SetTextures has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IslandGeneration
{
public class IslandTexturesGenerator : MonoBehaviour
{
    [SerializeField] private MeshRenderer _meshRenderer;
    
    [SerializeField] private AnimationCurve _sandGrassCurve;
    [SerializeField] private AnimationCurve _stoneCurve;

    private float[,] _grassMap;
    private float[,] _sandMap;
    private float[,] _stoneMap;
    /// <summary>
    /// All work happens synchronously before the single yield, so the coroutine finishes one frame
    /// after it starts.
    /// </summary>
    public IEnumerator SetTextures(float[,] heights)
    {
        _sandMap = GetSandTexture(heights);
        _grassMap = GetGrassTexture(heights);
        _stoneMap = GetStoneTexture(heights);
        var texture = GetTexture(_sandMap, _grassMap, _stoneMap, "Island");
        SetTextureOnMaterial(texture);

        yield return null;
    }

    public float[,] GetGrassMap()
    {
        return _grassMap;
    }

    private float[,] GetStoneTexture(float[,] heights)
    {
        var stone = heights.Clone() as float[,];
        
        stone = GetDeltaHeights(stone);
        
        for (int y = 0; y < stone.GetLength(1); y++)
        {
            for (int x = 0; x < stone.GetLength(0); x++)
            {
                stone[x, y] = _stoneCurve.Evaluate(stone[x, y]);
            }
        }

        return stone;
    }

    private float[,] GetGrassTexture(float[,] heights)
    {
        // Each builder works on its own array, so the shared heights grid passed to all three is
        // not modified.
        var grass = heights.Clone() as float[,];
        
        for (int y = 0; y < grass.GetLength(1); y++)
        {
            for (int x = 0; x < grass.GetLength(0); x++)
            {
                // Grass reuses the sand curve, so the two weights add up to 1 wherever the curve
                // stays within 0..1. For example, a curve value of 0.3 gives sand 0.3 and grass
                // 0.7.
                grass[x, y] = 1 - _sandGrassCurve.Evaluate(grass[x, y]);
            }
        }

        return grass;
    }

    private float[,] GetSandTexture(float[,] heights)
    {
        var sand = heights.Clone() as float[,];

        for (int y = 0; y < sand.GetLength(1); y++)
        {
            for (int x = 0; x < sand.GetLength(0); x++)
            {
                sand[x, y] = _sandGrassCurve.Evaluate(sand[x, y]);
            }
        }
        
        return sand;
    }

    private void SetTextureOnMaterial(Texture2D texture)
    {
        // Reading .material gives this renderer its own material instance, so the texture reaches
        // only this renderer's _BlendTex property.
        _meshRenderer.material.SetTexture("_BlendTex", texture);
    }

    private Texture2D GetTexture(float[,] sandHeights, float[,] grassHeights, float[,] stoneHeights, string name)
    {
        int width = sandHeights.GetLength(0);
        int height = sandHeights.GetLength(1);
        
        var noiseTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);

        for (int y = 0, a = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++, a++)
            {
                // Lerping from clear clamps each weight to 0..1 and sets alpha equal to it: sand
                // becomes (s,0,0,s), grass (0,g,0,g) and stone (0,0,b,b).
                var sand = Color.Lerp(Color.clear, Color.red, sandHeights[x, y]);
                var grass = Color.Lerp(Color.clear, Color.green, grassHeights[x, y]);
                var stone = Color.Lerp(Color.clear, Color.blue, stoneHeights[x, y]);

                // Stone is subtracted from the sand and grass channels, and alpha ends up as
                // s+g+b. For example, s=0.3, g=0.7 and b=0.5 give r=-0.2, g=0.2, b=0.5 and a=1.5.
                sand.r -= stone.b;
                grass.g -= stone.b;

                var edge = sand + grass + stone;

                noiseTexture.SetPixel(x, y, edge);
            }
        }
        noiseTexture.Apply();

        noiseTexture.wrapMode = TextureWrapMode.Clamp;
        noiseTexture.name = name;
        
        return noiseTexture;
    }

    /// <summary>
    /// For each interior cell, returns the largest absolute difference to its four direct
    /// neighbours, and border cells stay 0. For example, a cell of 0.5 with neighbours 0.4, 0.7,
    /// 0.5 and 0.45 gives 0.2.
    /// </summary>
    private float[,] GetDeltaHeights(float[,] values)
    {
        var delta = new float[values.GetLength(0), values.GetLength(1)];

        for (int y = 1; y < values.GetLength(1) - 1; y++)
        {
            for (int x = 1; x < values.GetLength(0) - 1; x++)
            {
                var d = 0f;
                var currentDelta = Mathf.Abs(values[x, y] - values[x - 1, y]);
                if (currentDelta > d)
                {
                    d = currentDelta;
                }

                currentDelta = Mathf.Abs(values[x, y] - values[x + 1, y]);
                if (currentDelta > d)
                {
                    d = currentDelta;
                }
                
                currentDelta = Mathf.Abs(values[x, y] - values[x, y + 1]);
                if (currentDelta > d)
                {
                    d = currentDelta;
                }

                currentDelta = Mathf.Abs(values[x, y] - values[x, y - 1]);
                if (currentDelta > d)
                {
                    d = currentDelta;
                }

                delta[x, y] = d;
            }
        }

        return delta;
    }
}
}
