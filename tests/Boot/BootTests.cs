/*
 * Boots the game to check that a new player reaches the home scene and that inventory saved before
 * a quit is back after the next boot, and loads ForestIsland to check its generation. Until steps
 * frames while the island's generator threads work, so checks on textures, player placement and
 * decorations wait on it. The island test runs its checks in order: spheres first, then textures,
 * then the player's fall, then the decorations.
 */
using System.Threading;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using IslandGeneration;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tests.Interactions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Boot
{
    public class BootTests
    {
        /// <summary>Frames, while the island's generators work in their threads, until the condition holds.</summary>
        private static void Until(System.Func<bool> done)
        {
            // At most 600 frames, each after a 2 ms sleep, so a stuck condition ends the wait
            // instead of hanging the test.
            for (var frame = 0; frame < 600 && !done(); frame++)
            {
                Thread.Sleep(2);
                World.Frames(1);
            }

            // The condition is checked once more, so a wait that ran out fails here.
            Assert.True(done());
        }


        [Fact]
        public void NewPlayer_BootsToHomeLocation_AndTheNextStartLoadsTheSave()
        {
            using (new World())
            {
                World.Boot();
                Assert.Equal(SceneNames.HomeScene, SceneManager.GetActiveScene().name);
                UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Add("res_wood", 7);
                // The 7 wood added before this quit must be read back from the save on the second
                // boot.
                Engine.Quit();

                World.Boot();
                Assert.Equal(SceneNames.HomeScene, SceneManager.GetActiveScene().name);
                Assert.Equal(7, UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count("res_wood"));
            }
        }

        [Fact]
        public void AnIsland_LoadedThroughTheLoader_IsGenerated_ItsSpheresSpawnTheirObjects_AndThePlayerStandsOnTheGroundAtItsSpawnPoint()
        {
            using (new World())
            {
                World.Load("ForestIsland");
                var spheres = Object.FindObjectsOfType<InSphereGenerator>();
                var saved = UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().GetIslandInfo("ForestIsland");
                // ForestIsland has four spheres; each must spawn exactly as many children as the
                // saved island info lists under its IndexOfSphere.
                Assert.Equal(4, spheres.Length);
                Assert.All(spheres, s => Assert.NotEqual(0, s.transform.childCount));
                Assert.All(spheres, s => Assert.Equal(saved[s.IndexOfSphere].IslandObjects.Length, s.transform.childCount));
                var island = Object.FindObjectOfType<IslandGenerator>().GetComponent<MeshRenderer>();
                // The island's material has _BlendTex once its textures are in.
                Until(() => island.material.HasProperty("_BlendTex"));
                // 256 * 256 = 65536 vertices, one for each point of a 256 by 256 grid.
                Assert.Equal(256 * 256, island.GetComponent<MeshCollider>().sharedMesh.vertices.Length);
                var spawn = GameObject.FindWithTag("PlayerSpawn").transform.position;
                // The player, let fall from the spawn point whatever frame the textures came in, lands on the ground under it.
                var player = GameObject.FindWithTag("Player").transform;
                // The target is the spawn point's x and z at the ground height under it, within
                // 0.001 units.
                Until(() => Vector3.Distance(new Vector3(spawn.x, GameRig.Ground(spawn).y, spawn.z), player.position) < 0.001f);

                // Two seconds after its textures, the island scatters its decorations on the ground.
                var generator = Object.FindObjectOfType<IslandObjectsGenerator>();
                Until(() => generator.GetComponentsInChildren<MeshRenderer>().Length > 10);
                // Every decoration must sit 0.1 below the ground under its own position, compared
                // to three decimals.
                Assert.All(generator.GetComponentsInChildren<MeshRenderer>(), d => Assert.Equal(GameRig.Ground(d.transform.position).y - 0.1f, d.transform.position.y, 3));
            }
        }
    }
}
