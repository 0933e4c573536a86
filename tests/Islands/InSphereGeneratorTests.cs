using System.Linq;
using IslandGeneration;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tests.Controls;
using Tests.Interactions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Islands
{
    /// <summary>The spheres float over open water: no ground is under them, so no point is sampled and nothing spawns.</summary>
    public class InSphereGeneratorTests
    {
        /// <summary>The island scene loads, and SceneLoader enters the island.</summary>
        private static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            World.Frames(1);
            GameRig.Get<IslandObjectsModule>().EnterIsland(scene);
        }

        /// <summary>A sphere as the island scene holds it: its objects in the config's serialized lists.</summary>
        private static InSphereGenerator Sphere(int index, bool randomSeed, params string[] objects)
        {
            var ids = string.Join(", ", objects.Select(id => $"\"{id}\""));
            var drops = string.Join(", ", objects.Select(id => "\"drop_tree\""));
            return Hud.Build($@"{{ ""name"": ""Sphere{index}"", ""components"": [
                {{ ""type"": ""IslandObjectsConfig"", ""fields"": {{ ""_keys"": [{ids}], ""_values"": [{drops}] }} }},
                {{ ""type"": ""IslandGeneration.InSphereGenerator"", ""fields"": {{ ""IndexOfSphere"": {index},
                  ""_isRandomSeed"": {(randomSeed ? "true" : "false")}, ""_spawnCount"": 5, ""_spawnRadius"": 10 }} }} ] }}")
                .GetComponent<InSphereGenerator>();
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
