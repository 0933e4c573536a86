/*
 * Scatters prefab copies over an island at the peaks of a seeded Perlin noise grid. CalculateMap
 * builds a 256×256 noise grid normalized to 0..1 and marks each interior cell that is not lower
 * than its four neighbours with 1. It then multiplies the result by the caller's mask when the
 * sizes match. After one yield it spawns a random prefab at each cell with a value of 0.5 or more,
 * laid out on a grid centred on this object and dropped onto the island by a downward raycast.
 * Only the noise follows _seed, while prefab choice and rotation use Unity's global Random.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LibNoise.Unity;
using LibNoise.Unity.Generator;


namespace IslandGeneration
{
    public class IslandObjectsGenerator : MonoBehaviour
    {
        [SerializeField] private string _parentName;
        [SerializeField] private GameObject[] _objects;

        [SerializeField] private LayerMask _islandLayer;
        /// <summary>
        /// _spacing is the world distance between grid cells. _deepOffset moves each placed object
        /// along its up axis, so a negative value sinks it into the ground.
        /// </summary>
        [SerializeField] private float _spacing = 1.0f;
        [SerializeField] private float _deepOffset = -0.1f;
        [SerializeField] private bool _isRandomRotation = true;

        /// <summary>
        /// Perlin settings for the noise that picks the candidate cells; the same settings and seed
        /// always give the same cells.
        /// </summary>
        [SerializeField] private int _seed = 1;
        [SerializeField] private float _frequency = 1.0f;
        [SerializeField] private float _lacunarity = 1.0f;
        [SerializeField] private float _persistance = 0.25f;
        [SerializeField] private int _octaves = 2;

        void Start()
        {
            
        }

        public IEnumerator CalculateMap(float[,] map)
        {
            var objectsMap = Calculate();
            objectsMap = GetObjectsMap(objectsMap);
            // A mask of a different size is ignored, and the unmasked peaks are used as they are.
            objectsMap = GetCuttedMap(map, objectsMap);

            // Objects are spawned on the frame after the maps are built.
            yield return null;

            InstantiateObjects(objectsMap);
        }

        private float[,] Calculate()
        {
            var noiseMap = GetNoizeMap(256, _seed, _frequency, _lacunarity, _persistance, _octaves);
            
            return ConvertNoizeToFloats(noiseMap);
        }

        private float[,] ConvertNoizeToFloats(Noise2D noiseMap)
        {
            float[,] heightsFloat = new float[noiseMap.Width, noiseMap.Height];

            //Convert to float, save in array
            noiseMap.GeneratePlanar(-1.0f, 1.0f, -1.0f, 1.0f);
            float minValue = float.PositiveInfinity;
            float maxValue = float.NegativeInfinity;
            for (int x = 0; x < noiseMap.Width; ++x)
            {
                for (int y = 0; y < noiseMap.Height; ++y)
                {
                    if (noiseMap[x, y] < minValue)
                        minValue = (float) noiseMap[x, y];

                    if (noiseMap[x, y] > maxValue)
                        maxValue = (float) noiseMap[x, y];
                }
            }

            // Both branches give -minValue, so each sample is shifted by -min and divided by
            // max-min to land in 0..1. For example, with min -0.8 and max 0.6, a sample of 0
            // becomes 0.8/1.4, about 0.57.
            float abs = minValue < 0 ? Mathf.Abs(minValue) : -minValue;
            float delta = maxValue + abs;
            for (int x = 0; x < noiseMap.Width; ++x)
            {
                for (int y = 0; y < noiseMap.Height; ++y)
                {
                    heightsFloat[x, y] = (float) noiseMap[x, y] + abs;
                    heightsFloat[x, y] /= delta;
                }
            }

            return heightsFloat;
        }

        private Noise2D GetNoizeMap(int width, int seed, float frequency, float lacunarity, float persistance, int octaves)
        {
            var noize = new Perlin(frequency, lacunarity, persistance, octaves, seed, QualityMode.High);
            Noise2D noiseMap = new Noise2D(width, width, noize);
            return noiseMap;
        }

        private float[,] GetCuttedMap(float[,] mask, float[,] objectsMap)
        {
            if (mask.GetLength(0) != objectsMap.GetLength(0) || mask.GetLength(1) != objectsMap.GetLength(1))
            {
                return objectsMap;
            }
            
            var map = new float[objectsMap.GetLength(0), objectsMap.GetLength(1)];

            for (int y = 0; y < map.GetLength(1); y++)
            {
                for (int x = 0; x < map.GetLength(0); x++)
                {
                    // Each peak keeps the mask value as its weight. Because the spawn threshold is
                    // 0.5, a peak where the mask is 0.4 is dropped.
                    map[x, y] = mask[x, y] * objectsMap[x, y];
                }
            }
            
            return map;
        }

        private float[,] GetObjectsMap(float[,] heights)
        {
            var map = new float[heights.GetLength(0), heights.GetLength(1)];

            // Border cells are skipped because they lack four neighbours, so they stay 0.
            for (int y = 1; y < heights.GetLength(1) - 1; y++)
            {
                for (int x = 1; x < heights.GetLength(0) - 1; x++)
                {
                    if (IsExtremum(heights, x, y))
                    {
                        map[x, y] = 1;
                    }
                }
            }

            return map;
        }

        private bool IsExtremum(float[,] heights, int x, int y)
        {
            // The comparisons use strict less-than, so equal neighbours do not disqualify a cell,
            // and every cell of a flat plateau counts as a peak.
            if (heights[x, y] < heights[x - 1, y])
            {
                return false;
            }
            
            if (heights[x, y] < heights[x + 1, y])
            {
                return false;
            }

            if (heights[x, y] < heights[x, y - 1])
            {
                return false;
            }
            
            if (heights[x, y] < heights[x, y + 1])
            {
                return false;
            }

            return true;
        }

        private void InstantiateObjects(float[,] map)
        {
            var parent = new GameObject(_parentName).transform;
            parent.SetParent(transform);

            for (int y = 0, a = 0; y < map.GetLength(1); y++)
            {
                for (int x = 0; x < map.GetLength(0); x++, a++)
                {
                    if (map[x, y] < 0.5f)
                    {
                        continue;
                    }
                    
                    var obj = Instantiate(_objects[UnityEngine.Random.Range(0, _objects.Length)]);

                    // Cell (x,y) maps to world XZ centred on this transform. With 256 cells and a
                    // spacing of 1, x=0 lands 128 units to the left. The ray starts at world
                    // height 100.
                    var vec = new Vector3(x * _spacing, 100, y * _spacing);
                    vec.x += transform.position.x;
                    vec.x -= map.GetLength(0) * 0.5f * _spacing;
                    vec.z += transform.position.z;
                    vec.z -= map.GetLength(1) * 0.5f * _spacing;

                    var normal = Vector3.zero;
                    // If the ray hits nothing on _islandLayer, the height stays at 100.
                    vec.y = GetCorrectHeight(vec, out normal);

                    obj.transform.position = vec;
                    if (_isRandomRotation)
                    {
                        obj.transform.eulerAngles = Vector3.up * UnityEngine.Random.Range(0f, 360f);    
                    }
                    else
                    {
                        obj.transform.up = normal;
                    }
                    // The offset is applied after rotation, so when objects align to the normal it
                    // follows the surface normal; otherwise it follows world up.
                    obj.transform.position += obj.transform.up * _deepOffset;

                    obj.transform.SetParent(parent);

                    var colliders = obj.GetComponentsInChildren<Collider>();

                    for (int i = 0; i < colliders.Length; i++)
                    {
                        colliders[i].enabled = false;
                        colliders[i].enabled = true;
                    }
                }
            }
        }

        private float GetCorrectHeight(Vector3 pos, out Vector3 normal)
        {
            var hit = new RaycastHit();
            // Casts 200 units down and ignores trigger colliders. The normal is read even when
            // nothing is hit, and an unfilled RaycastHit has a zero normal.
            if (Physics.Raycast(pos, Vector3.down, out hit, 200, _islandLayer,
                    QueryTriggerInteraction.Ignore))
            {
                pos.y = hit.point.y;
            }

            normal = hit.normal;
            return pos.y;
        }
    }
}
