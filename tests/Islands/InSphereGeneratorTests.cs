/*
 * Tests that island spheres built through Hud.Build, each with an IslandObjectsConfig and an
 * InSphereGenerator, spawn their configured objects onto a ground collider and record them in
 * IslandObjectsModule. Load has to run before any sphere is built, because it enters the island
 * the module then records against. Spawning happens on the following frame. The first test covers
 * five spheres with one object kind each, and checks that rebuilding a sphere leaves the stored
 * record alone. The second test checks that a sphere with no objects disables itself and stores
 * nothing.
 */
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
    /// <summary>The island's spheres spawn their objects from the prefabs of Resources/IslandObjects onto the ground below.</summary>
    public class InSphereGeneratorTests
    {
        /// <summary>The island's ground: a flat collider on layer Island, its top at y = 1.</summary>
        private const string Ground = """
            { "name": "Ground", "layer": "Island", "components": [ { "type": "UnityEngine.BoxCollider", "fields": { "center": [0, 0.5, 0], "size": [100, 1, 100] } } ] }
            """;

        /// <summary>The island scene loads, and SceneLoader enters the island.</summary>
        private static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            // One frame lets the scene that LoadScene queued become the active one before the
            // module is told the player entered it.
            World.Frames(1);
            GameRig.Get<IslandObjectsModule>().EnterIsland(scene);
        }

        /// <summary>A sphere as the island scene holds it: its objects in the config's serialized lists.</summary>
        private static InSphereGenerator Sphere(int index, bool randomSeed, params string[] objects)
        {
            // Each id becomes a quoted JSON string, so ids a and b give "a", "b" for _keys.
            // _values gets one drop_tree per id, so both lists keep the same length.
            var ids = string.Join(", ", objects.Select(id => $"\"{id}\""));
            var drops = string.Join(", ", objects.Select(id => "\"drop_tree\""));
            // _spawnCount 5 is why every sphere is expected to hold five objects. _spawnLayer
            // names Island, the layer the Ground collider is on.
            return Hud.Build($@"{{ ""name"": ""Sphere{index}"", ""components"": [
                {{ ""type"": ""IslandObjectsConfig"", ""fields"": {{ ""_keys"": [{ids}], ""_values"": [{drops}] }} }},
                {{ ""type"": ""IslandGeneration.InSphereGenerator"", ""fields"": {{ ""IndexOfSphere"": {index},
                  ""_isRandomSeed"": {(randomSeed ? "true" : "false")}, ""_spawnCount"": 5, ""_spawnRadius"": 10, ""_spawnLayer"": [""Island""] }} }} ] }}")
                .GetComponent<InSphereGenerator>();
        }

        [Fact]
        public void Start_OnTheFirstVisit_SpawnsEachConfiguredObjectOnTheGround_AndRegistersIt_ALaterVisitKeepsTheRecord()
        {
            using (new World())
            {
                Load("ForestIsland");
                Hud.Build(Ground);
                var ids = new[] { "tree_palm", "rock_small", "bush_grass", "chest_wood", "chest_rare" };
                // Only sphere 0 draws a random seed. The others keep a fixed seed, which the test
                // checks as 0 for sphere 1.
                var spheres = ids.Select((id, index) => Sphere(index, index == 0, id)).ToArray();
                // The flag is cleared first, so the assertion further down shows that spawning set
                // it.
                foamCamera.NeedUpdate = false;
                using (var errors = new ErrorLog())
                {
                    // The spheres start on this frame, and any error logged during it fails the
                    // test.
                    World.Frames(1);
                    Assert.Empty(errors.Errors);
                }

                var islands = GameRig.Get<IslandObjectsModule>();
                for (var i = 0; i < ids.Length; i++)
                {
                    var spawned = spheres[i].GetComponentsInChildren<IIslandObject>().Cast<Component>().ToArray();
                    Assert.Equal(5, spawned.Length);
                    // Each clone is named after its prefab id plus Unity's (Clone) suffix and
                    // stands at y = 1, the top of Ground.
                    Assert.All(spawned, o => Assert.Equal((ids[i] + "(Clone)", 1f), (o.name, o.transform.position.y)));
                    // The module's record for sphere i holds as many objects as the sphere
                    // spawned.
                    Assert.Equal(5, islands.GetIslandInfo("ForestIsland")[i].IslandObjects.Length);
                }

                Assert.Equal(0, islands.GetIslandInfo("ForestIsland")[1].Seed);
                Assert.True(foamCamera.NeedUpdate);

                var random = islands.GetIslandInfo("ForestIsland")[0];
                // A second sphere 0 with a random seed must leave the stored record as the very
                // same instance, so a later visit does not register it again.
                Sphere(0, true, "tree_palm");
                World.Frames(1);
                Assert.Same(random, islands.GetIslandInfo("ForestIsland")[0]);
            }
        }

        [Fact]
        public void Start_WithoutConfiguredObjects_DisablesItselfAndRegistersNothing()
        {
            using (new World())
            {
                Load("RockIsland");
                // No ids are passed, so the config's lists are empty.
                var generator = Sphere(0, true);
                World.Frames(1);

                Assert.False(generator.enabled);
                Assert.Null(GameRig.Get<IslandObjectsModule>().GetIslandInfo("RockIsland"));
            }
        }
    }
}
