/*
 * Builds an island terrain mesh from a square height grid. Generating computes vertices, UVs and
 * triangle indices on a lowest-priority worker thread through GenerateMeshParams, yields one frame
 * at a time until that thread ends, then flattens the vertex rows and builds the Mesh on the
 * calling thread, handing it to the filter and collider. The caller must run Generating as a
 * coroutine.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace IslandGeneration
{
    [Serializable]
    public class MeshGenerator
    {
        [SerializeField] private MeshFilter _meshFilter;
        [SerializeField] private MeshRenderer _meshRenderer;
        [SerializeField] private MeshCollider _meshCollider;

        private float[,] _heights;

        [SerializeField] private float _spacing = 1.0f;
        [SerializeField] private float _maxHeight = 5.0f;


        public IEnumerator Generating(float[,] heights)
        {
            int islandWidth = heights.GetLength(0);

            var meshVerts = new List<Vector3[]>();
            var meshTris = new List<int>();
            var meshUVs = new List<Vector2>();

            // The out arguments write into these captured locals, replacing the empty lists above;
            // they are read only after the thread has ended.
            var thread = new System.Threading.Thread(() => GenerateMeshParams(islandWidth, _spacing, heights, _maxHeight, out meshVerts, out meshUVs, out meshTris));
            thread.Priority = System.Threading.ThreadPriority.Lowest;
            thread.Start();

            while (thread.IsAlive)
            {
                yield return null;
            }
            thread.Join();

            // Row z is copied to offset z * width, which matches the triangle index formula, so
            // vertex (x, z) lands at x + z * width.
            Vector3[] meshVertsPlaner = new Vector3[islandWidth * islandWidth];
            for (int i = 0; i < meshVerts.Count; i++)
            {
                meshVerts[i].CopyTo(meshVertsPlaner, i * islandWidth);
            }

            Mesh mesh = new Mesh();
            mesh.name = "Island";
            mesh.vertices = meshVertsPlaner;
            mesh.triangles = meshTris.ToArray();
            mesh.uv = meshUVs.ToArray();
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();

            _meshFilter.mesh = mesh;
            _meshCollider.sharedMesh = mesh;
        }

        private void GenerateMeshParams(int width, float spacing, float[,] heightsMap, float maxHeight, out List<Vector3[]> meshVertsOut, out List<Vector2> meshUVsOut, out List<int> meshTrisOut)
        {
            var meshVerts = new List<Vector3[]>();
            var meshUVs = new List<Vector2>();
            var meshTris = new List<int>();

            Vector3 vert;
            for (int z = 0; z < width; z++)
            {
                meshVerts.Add(new Vector3[width]);

                for (int x = 0; x < width; x++)
                {
                    // Centres the grid on the origin: with width 4 and spacing 1 the shift is 2,
                    // so x runs from -2 to 1; odd rows then move half a spacing left, giving a
                    // staggered grid.
                    float shiftHeight_ = width / 2f * spacing;
                    vert.x = x * spacing - shiftHeight_;
                    vert.z = z * spacing - shiftHeight_;

                    int shift = z % 2;
                    if (shift == 1)
                    {
                        vert.x -= spacing * 0.5f;
                    }

                    // heightsMap needs at least width entries in its second dimension; a height of
                    // 0.5 with maxHeight 5 gives y = 2.5.
                    vert.y = heightsMap[x, z] * maxHeight;

                    meshVerts[z][x] = vert;
                    meshUVs.Add(new Vector2(x, z));

                    // On even rows x2 = x + 1 and on odd rows x2 = x, so x2 - 1 and x2 are the two
                    // row-above vertices on either side of this one in the staggered layout.
                    int x2 = x + (1 - shift);

                    if (x2 - 1 <= 0) continue;
                    if (z <= 0) continue;
                    if (x2 >= width) continue;

                    meshTris.Add(x + z * width);
                    meshTris.Add(x2 + (z - 1) * width);
                    meshTris.Add(x2 - 1 + (z - 1) * width);

                    if (x - 1 <= 0) continue;
                    if (z <= 0) continue;

                    meshTris.Add(x + z * width);
                    meshTris.Add(x2 - 1 + (z - 1) * width);
                    meshTris.Add(x - 1 + z * width);
                }
            }

            meshVertsOut = meshVerts;
            meshUVsOut = meshUVs;
            meshTrisOut = meshTris;
        }
    }
}
