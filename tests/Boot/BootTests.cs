using System.Threading;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using IslandGeneration;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Boot
{
    public class BootTests
    {
        [Fact]
        public void NewPlayer_BootsToHomeLocation_AndTheNextStartLoadsTheSave()
        {
            using (new World())
            {
                World.Boot();
                Assert.Equal(SceneNames.HomeScene, SceneManager.GetActiveScene().name);
                UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Add("res_wood", 7);
                Engine.Quit();

                World.Boot();
                Assert.Equal(SceneNames.HomeScene, SceneManager.GetActiveScene().name);
                Assert.Equal(7, UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count("res_wood"));
            }
        }

        [Fact]
        public void AnIsland_LoadedThroughTheLoader_IsGenerated_ItsSpheresSpawnTheirObjects_AndThePlayerStandsAtItsSpawnPoint()
        {
            using (new World())
            {
                World.Load("ForestIsland");
                var spheres = Object.FindObjectsOfType<InSphereGenerator>();
                var saved = UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().GetIslandInfo("ForestIsland");
                Assert.Equal(4, spheres.Length);
                Assert.All(spheres, s => Assert.NotEqual(0, s.transform.childCount));
                Assert.All(spheres, s => Assert.Equal(saved[s.IndexOfSphere].IslandObjects.Length, s.transform.childCount));
                var island = Object.FindObjectOfType<IslandGenerator>().GetComponent<MeshRenderer>();
                for (var frame = 0; frame < 600 && !island.material.HasProperty("_BlendTex"); frame++)
                {
                    Thread.Sleep(2);
                    World.Frames(1);
                }

                Assert.True(island.material.HasProperty("_BlendTex"));
                Assert.Equal(256 * 256, island.GetComponent<MeshCollider>().sharedMesh.vertices.Length);
                Assert.Equal(GameObject.FindWithTag("PlayerSpawn").transform.position, GameObject.FindWithTag("Player").transform.position);
            }
        }
    }
}
