using System.Collections.Generic;
using IslandGeneration;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tests.Interactions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Islands
{
    /// <summary>The stand-in has no ground to raycast onto, so no point is sampled and nothing spawns.</summary>
    public class InSphereGeneratorTests
    {
        /// <summary>The island scene loads, and SceneLoader enters the island.</summary>
        private static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            World.Frames(1);
            GameRig.Get<IslandObjectsModule>().EnterIsland(scene);
        }

        private static InSphereGenerator Sphere(int index, bool randomSeed, params string[] objects)
        {
            var go = new GameObject("Sphere" + index);
            var generator = go.AddComponent<InSphereGenerator>();
            generator.IndexOfSphere = index;
            generator.SetRandomSeed(randomSeed);
            Fields.Set(generator, "_spawnCount", 5);
            Fields.Set(generator, "_spawnRadius", 10f);
            foreach (var id in objects)
            {
                go.GetComponent<IslandObjectsConfig>().Objects.Add(new KeyValuePair<string, string>(id, "drop_tree"));
            }

            return generator;
        }

        [Fact]
        public void Start_OnTheFirstVisit_RegistersEachSphere_AndALaterVisitKeepsTheRecord()
        {
            using (new World())
            {
                Load("ForestIsland");
                Sphere(3, true, "tree_palm");
                Sphere(4, false, "tree_palm");
                foamCamera.NeedUpdate = false;
                World.Frames(1);

                var islands = GameRig.Get<IslandObjectsModule>();
                var random = islands.GetIslandInfo("ForestIsland")[3];
                Assert.Empty(random.IslandObjects);
                Assert.Equal(0, islands.GetIslandInfo("ForestIsland")[4].Seed);
                Assert.True(foamCamera.NeedUpdate);

                Sphere(3, true, "tree_palm");
                World.Frames(1);
                Assert.Same(random, islands.GetIslandInfo("ForestIsland")[3]);
            }
        }

        [Fact]
        public void Start_WithoutConfiguredObjects_DisablesItselfAndRegistersNothing()
        {
            using (new World())
            {
                Load("RockIsland");
                var generator = Sphere(0, true);
                World.Frames(1);

                Assert.False(generator.enabled);
                Assert.Null(GameRig.Get<IslandObjectsModule>().GetIslandInfo("RockIsland"));
            }
        }
    }
}
