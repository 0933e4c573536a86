/*
 * Tests the island generation chain made of the heights, mesh, textures and objects generators
 * driven by IslandGenerator. The helpers add each component and set its serialized fields through
 * Fields.Set, because the objects are built in code rather than loaded from a scene. Generation
 * runs as coroutines that can need several frames, so RunUntil keeps stepping the engine until a
 * condition holds. The focused tests feed hand-made height or grass maps and check vertex
 * positions, triangle coverage, splat maps and where decorations land.
 */
using System.Collections;
using System.Linq;
using System.Threading;
using IslandGeneration;
using Tests.Interactions;
using UnityEngine;
using Xunit;

namespace Tests.Islands
{
    public class IslandGeneratorTests
    {
        /// <summary>
        /// Steps the engine in 0.05 s frames until done returns true, stopping after 3000 frames.
        /// With a 2 ms sleep per frame, the sleeps alone add up to at most 6 s.
        /// </summary>
        private static void RunUntil(global::System.Func<bool> done)
        {
            for (var frame = 0; frame < 3000 && !done(); frame++)
            {
                Thread.Sleep(2);
                Engine.RunFrame(0.05f);
            }
        }

        private static IslandMeshGenerator MeshGenerator(GameObject go)
        {
            var generator = go.AddComponent<IslandMeshGenerator>();
            Fields.Set(generator, "_meshFilter", go.AddComponent<MeshFilter>());
            Fields.Set(generator, "_meshCollider", go.AddComponent<MeshCollider>());
            return generator;
        }

        private static IslandTexturesGenerator TexturesGenerator(GameObject go)
        {
            var generator = go.AddComponent<IslandTexturesGenerator>();
            Fields.Set(generator, "_meshRenderer", go.AddComponent<MeshRenderer>());
            Fields.Set(generator, "_sandGrassCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
            Fields.Set(generator, "_stoneCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
            return generator;
        }

        private static IslandObjectsGenerator ObjectsGenerator(Transform island)
        {
            var go = new GameObject("Palms");
            go.transform.SetParent(island);
            var generator = go.AddComponent<IslandObjectsGenerator>();
            Fields.Set(generator, "_parentName", "PalmTrees");
            Fields.Set(generator, "_objects", new[] { new GameObject("palm") });
            // The island object is put on the same Island layer that the generator's mask names,
            // so the two agree.
            Fields.Set(generator, "_islandLayer", (LayerMask)LayerMask.GetMask("Island"));
            island.gameObject.layer = LayerMask.NameToLayer("Island");
            return generator;
        }

        /// <summary>Decorations over flat ground whose top is at y = 1.</summary>
        private static Vector3[] Scatter(float[,] grassMap)
        {
            var ground = new GameObject("Island").AddComponent<BoxCollider>();
            // A 300 × 2 × 300 box centred at the origin has its top face at y = 1. It reaches 150
            // either way, which covers map offsets of ±128.
            ground.size = new Vector3(300, 2, 300);
            var generator = ObjectsGenerator(ground.transform);
            generator.StartCoroutine(generator.CalculateMap(grassMap));
            // Two frames give the CalculateMap coroutine time to place its objects.
            World.Frames(2);
            // The decorations are read from the generator's first child, the parent object it
            // creates for them.
            var parent = generator.transform.GetChild(0);
            return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).position).ToArray();
        }

        private static float[,] Filled(int size, float value)
        {
            var map = new float[size, size];
            for (var x = 0; x < size; x++)
            {
                for (var y = 0; y < size; y++)
                {
                    map[x, y] = value;
                }
            }

            return map;
        }

        [Fact]
        public void Start_BuildsTheMeshTheSplatTextureAndTheDecoration()
        {
            using (new World())
            {
                var island = new GameObject("Island");
                var heights = island.AddComponent<IslandHeightsGenerator>();
                // A 1×1 island form texture is all the heights generator is given.
                Fields.Set(heights, "_islandForm", new Texture2D(1, 1, TextureFormat.ARGB32, false));
                MeshGenerator(island);
                Fields.Set(TexturesGenerator(island), "_sandGrassCurve", new AnimationCurve(new Keyframe(0f, 0f)));
                var palms = ObjectsGenerator(island.transform);
                island.AddComponent<IslandGenerator>();

                // The chain counts as finished once the decoration generator has a child.
                RunUntil(() => palms.transform.childCount > 0);

                // The mesh has one vertex per height cell: 256 × 256 = 65536.
                Assert.Equal(256 * 256, island.GetComponent<MeshCollider>().sharedMesh.vertices.Length);
                Assert.True(island.GetComponent<MeshRenderer>().material.HasProperty("_BlendTex"));
                var trees = palms.transform.GetChild(0);
                Assert.Equal("PalmTrees", trees.name);
                Assert.True(trees.childCount > 0);
                var ground = heights.GetHeights();
                Assert.All(Enumerable.Range(0, trees.childCount).Select(i => trees.GetChild(i).position), p =>
                {
                    // Odd rows of the grid are shifted half a step: the tree stands midway between two vertices.
                    int x = (int)(p.x + 128), z = (int)(p.z + 128);
                    var height = z % 2 == 0 ? ground[x, z] : (ground[x, z] + ground[x + 1, z]) / 2;
                    // A tree stands at the ground height scaled by 5, minus 0.1. For example, a
                    // ground value of 0.4 gives y = 1.9.
                    Assert.Equal(height * 5 - 0.1f, p.y, 3);
                });
            }
        }

        [Fact]
        public void Generating_JoinsEveryVertexOfTheStaggeredGrid_TheFirstColumnsToo()
        {
            using (new World())
            {
                var heights = new float[4, 4];
                // The 4 × 4 map is flat except for one raised vertex at x = 2, z = 1.
                heights[2, 1] = 0.5f;
                var generator = MeshGenerator(new GameObject("Island"));
                generator.StartCoroutine(generator.Generating(heights));
                var collider = generator.GetComponent<MeshCollider>();
                RunUntil(() => collider.sharedMesh != null);

                var mesh = collider.sharedMesh;
                var vertices = mesh.vertices;
                // Vertices are centred on the origin, so index 0 of a 4-wide grid sits at x = -2,
                // z = -2.
                Assert.Equal(new Vector3(-2f, 0f, -2f), vertices[0]);
                // Index 4 starts row 1, an odd row, so it is shifted half a step left to x = -2.5.
                // Rows are 1 apart in z.
                Assert.Equal(new Vector3(-2.5f, 0f, -1f), vertices[4]);
                // Index 2 + 1 × 4 = 6 is the raised vertex. Heights are scaled by 5, so 0.5 gives
                // y = 2.5.
                Assert.Equal(2.5f, vertices[2 + 1 * 4].y);
                var triangles = mesh.GetTriangles(0);
                // There are 17 triangles of 3 indices each, and together they use all 16 vertices,
                // the first column included.
                Assert.Equal(17 * 3, triangles.Length);
                Assert.Equal(Enumerable.Range(0, 16), triangles.Distinct().OrderBy(i => i));
            }
        }

        [Fact]
        public void SetTextures_PaintsSandGrassFromTheHeightAndStoneFromTheSlope()
        {
            using (new World())
            {
                var heights = Filled(5, 0.2f);
                // The map is flat at 0.2 with one 0.7 peak in the centre.
                heights[2, 2] = 0.7f;
                var generator = TexturesGenerator(new GameObject("Island"));
                generator.StartCoroutine(generator.SetTextures(heights));
                World.Frames(1);

                var sand = (float[,])Fields.Get<object>(generator, "_sandMap");
                var stone = (float[,])Fields.Get<object>(generator, "_stoneMap");
                // Sand takes the cell's height, 0.7. Grass reads back as its complement, 1 - 0.7 =
                // 0.3.
                Assert.Equal(0.7f, sand[2, 2], 4);
                Assert.Equal(0.3f, generator.GetGrassMap()[2, 2], 4);
                // Stone follows the slope to the direct neighbours. The peak and the cell beside
                // it [1,2] both differ by 0.7 - 0.2 = 0.5.
                Assert.Equal(0.5f, stone[2, 2], 4);
                Assert.Equal(0.5f, stone[1, 2], 4);
                // Cell [1,1] touches the peak only diagonally, and its direct neighbours are all
                // 0.2, so it gets no stone.
                Assert.Equal(0f, stone[1, 1], 4);
                Assert.True(generator.GetComponent<MeshRenderer>().material.HasProperty("_BlendTex"));
            }
        }

        [Fact]
        public void SetTextures_FlatGround_HasNoStoneAlongTheEdges()
        {
            using (new World())
            {
                var generator = TexturesGenerator(new GameObject("Island"));
                // On flat ground the edge cells lack some neighbours, and the test requires that
                // those missing cells never count as slope.
                generator.StartCoroutine(generator.SetTextures(Filled(4, 0.6f)));
                World.Frames(1);

                var stone = (float[,])Fields.Get<object>(generator, "_stoneMap");
                Assert.All(stone.Cast<float>(), s => Assert.Equal(0f, s));
            }
        }

        [Fact]
        public void CalculateMap_PlacesObjectsOnNoisePeaks_OnlyWhereGrassGrows()
        {
            using (new World())
            {
                // A grass map of all 1 against one of all 0 shows that noise peaks are kept only
                // where grass grows.
                var onGrass = Scatter(Filled(256, 1f));
                var onSand = Scatter(Filled(256, 0f));

                Assert.NotEmpty(onGrass);
                Assert.Empty(onSand);
                // Objects stand at 0.9, which is 0.1 below the box top at y = 1, the same 0.1 drop
                // seen on the generated mesh.
                Assert.All(onGrass, p => Assert.Equal(0.9f, p.y, 3));
            }
        }

        [Fact]
        public void CalculateMap_GrassMapOfAnotherSize_LeavesThePeaksUnmasked()
        {
            using (new World())
            {
                var unmasked = Scatter(Filled(8, 1f));
                var onGrass = Scatter(Filled(256, 1f));

                // An 8×8 grass map, unlike a 256×256 one, does not mask the peaks, so placement
                // matches full grass exactly.
                Assert.Equal(onGrass, unmasked);
            }
        }
    }
}
