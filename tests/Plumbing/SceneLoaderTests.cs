/*
 * Exercises scene travel through SceneLoader inside a disposable World harness. Each test boots a
 * new player into the home scene, changes the shared-logic state, and then triggers a load, a full
 * reload or a progress reset. World.WhileLoading then runs until the target scene is active, and
 * the test checks it. The checks cover the save written before travel and the travel statistic.
 * They also cover the world map chosen once the first island is left, the new UnitySharedLogic
 * instance after a full reload, and the empty inventory after a deleted save. Last come the
 * objects placed in a fresh island scene, including the corpse left by a death.
 */
using System.IO;
using ConcreteSharedLogic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using Core;
using Core.Character;
using Core.Character.InputSpace;
using Core.Interactions.Concrete;
using MiniMap;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tests.Controls;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Plumbing
{
    /// <summary>The loader's choice of scene, travel through the loader, the full restart (also after a reset of
    /// the progress) and the new scene's objects.</summary>
    public class SceneLoaderTests
    {
        /// <summary>Boots a new player into the home island.</summary>
        private static void BootNewPlayer()
        {
            // The assert makes every test start from the home scene, so a boot that lands
            // elsewhere fails here rather than in a later check.
            World.Boot();
            Assert.Equal(SceneNames.HomeScene, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void Load_SavesCountsTheTravelAndGoesThroughTheLoaderToTheScene()
        {
            using (var world = new World())
            {
                BootNewPlayer();
                var core = UnitySharedLogic.Instance.SharedLogic;
                core.Get<PlayerInventoryModule>().Add("res_stone", 4);

                // The save file is read right after Load returns and before any loading frame
                // runs, so the 4 stones show that Load itself wrote the save.
                SceneLoader.Load(SceneNames.WorldMap);
                // The bytes are parsed into a separate core, so the check reads what reached the
                // disk and not the live state.
                var saved = ConcreteSLCreater.CreateNewSharedLogic(File.ReadAllBytes(Path.Combine(world.DataPath, "save.bin")));
                Assert.Equal(4, saved.Get<StoragesModule>().Count(PlayerInventoryModule.PlayerInventoryId, "res_stone"));

                // The target scene is only asserted after WhileLoading has run the loader's
                // frames. Then the active scene and SceneNames.CurrentScene agree, and WorldMap's
                // Travel count is 1 for the single Load.
                World.WhileLoading();
                Assert.Equal(SceneNames.WorldMap, SceneManager.GetActiveScene().name);
                Assert.Equal(SceneNames.WorldMap, SceneNames.CurrentScene);
                // core was captured before the load, so the Travel count is read from that same
                // object.
                Assert.Equal(1, core.Get<StatisticModule>().GetStatisticCount(ActionType.Travel, SceneNames.WorldMap));
            }
        }

        [Fact]
        public void FullReload_RestartsTheClient_AndTheLoaderPicksTheWorldMapOnceTheFirstIslandIsLeft()
        {
            using (new World())
            {
                BootNewPlayer();
                var first = UnitySharedLogic.Instance;
                // Leaving the home island and saving puts that fact in the save. After the
                // restart, the loader then picks the world map instead of the home scene.
                first.SharedLogic.Get<IslandObjectsModule>().ExitIsland(SceneNames.HomeScene);
                first.Save();
                // Set to true beforehand so the later assert shows that the full reload clears it.
                PlayerInput.IsLockMove = true;

                SceneLoader.FullReload();
                World.WhileLoading();

                Assert.Equal(SceneNames.WorldMap, SceneManager.GetActiveScene().name);
                // UnityEngine.Object converts to false once destroyed, so the old UnitySharedLogic
                // is gone and a different instance has taken its place.
                Assert.False(first);
                Assert.NotSame(first, UnitySharedLogic.Instance);
                Assert.False(PlayerInput.IsLockMove);
            }
        }

        [Fact]
        public void ResetProgress_DeletesTheSave_AndRestartsWithANewPlayer()
        {
            using (var world = new World())
            {
                BootNewPlayer();
                UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Add("res_wood", 5);
                UnitySharedLogic.Instance.Save();

                // save.bin is gone as soon as DeleteSave returns, checked before any loading
                // frame, and WhileLoading then completes the restart into the home scene.
                UnitySharedLogic.Instance.DeleteSave();
                Assert.False(File.Exists(Path.Combine(world.DataPath, "save.bin")));
                World.WhileLoading();

                Assert.Equal(SceneNames.HomeScene, SceneManager.GetActiveScene().name);
                // 0 wood shows that the restarted player starts from a default state, not from the
                // 5 wood saved before deletion.
                Assert.Equal(0, UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().Count(PlayerInventoryModule.PlayerInventoryId, "res_wood"));
            }
        }

        [Fact]
        public void NewIslandScene_GetsThePlayerAtItsSpawnPoint_TheRaftTheMinimapOriginAndTheHud_AndRunsWithoutError()
        {
            using (new World())
            {
                BootNewPlayer();
                // Only errors logged during these 30 startup frames are collected, because the
                // using block ends before the scene checks.
                using (var log = new ErrorLog())
                {
                    World.Frames(30);
                    Assert.Empty(log.Errors);
                }

                var spawn = GameObject.FindWithTag("PlayerSpawn");
                var raftRoot = GameObject.FindWithTag("RaftSpawn").transform;
                var player = Object.FindObjectOfType<PlayerInput>();
                // On the raft's foundation, whose top is 0.1 above the spawn point.
                Assert.True(Vector3.Distance(spawn.transform.position + Vector3.up * 0.1f, player.transform.position) < 0.001f);
                // Equal positions show that the raft's first child sits exactly on the RaftSpawn
                // root.
                Assert.Equal(raftRoot.position, raftRoot.GetChild(0).position);
                var origin = Camera.main.GetComponent<MiniMapReceiver>();
                // _isOrigin on the main camera's receiver marks the camera as the minimap's
                // origin.
                Assert.True(origin._isOrigin);
                Assert.True(SimpleUI.SimpleUI.Instance.Get<HUDView>().gameObject.activeSelf);
            }
        }

        [Fact]
        public void SceneWhereThePlayerDied_GetsTheCorpseHoldingTheLostInventory()
        {
            using (new World())
            {
                BootNewPlayer();
                var core = UnitySharedLogic.Instance.SharedLogic;
                core.Get<PlayerInventoryModule>().Add("res_stone", 9);
                var islands = core.Get<IslandObjectsModule>();
                // The death at (7, 0, -2) is where the corpse must appear. After the free
                // resurrection, Load with no scene name ends in the home scene, where the death
                // happened.
                islands.RegisterDeath(SharedVector3.FromVector(new Vector3(7, 0, -2)));

                islands.RessurectForFree();
                SceneLoader.Load();
                World.WhileLoading();

                Assert.Equal(SceneNames.HomeScene, SceneManager.GetActiveScene().name);
                var corpse = Object.FindObjectOfType<DeadPlayer>();
                Assert.Equal(new Vector3(7, 0, -2), corpse.transform.position);
                var box = corpse.GetComponent<BoxInteraction>();
                // The box id equals the death record's InventoryId and holds all 9 stones, while
                // the player inventory holds 0, so the items moved to the corpse rather than being
                // copied.
                Assert.Equal(islands.GetDieInfo().InventoryId, box.Id);
                Assert.Equal(9, core.Get<StoragesModule>().Count(box.Id, "res_stone"));
                Assert.Equal(0, core.Get<StoragesModule>().Count(PlayerInventoryModule.PlayerInventoryId, "res_stone"));
            }
        }
    }
}
