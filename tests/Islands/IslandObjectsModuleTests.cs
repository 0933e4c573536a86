/*
 * Tests IslandObjectsModule inside the shared logic: how a visit records spheres and object
 * changes, which islands survive entering another, and what a save keeps. SailTo moves the raft
 * through RaftTravelModule, so the module has a raft location to compare islands against. Corpse
 * builds a dead object tied to a storage id. That lets the tests see whether dropping an island
 * also removes that storage from StoragesModule.
 */
using System.Linq;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using Xunit;

namespace Tests.Islands
{
    public class IslandObjectsModuleTests
    {
        private static IslandObject Corpse(int id, int storage)
        {
            // The object is marked dead and given a storage id, so its storage can be checked for
            // surviving alongside the island.
            return new IslandObject { Id = id, IsAlive = false, InventoryId = storage };
        }

        private static void SailTo(SharedLogicCore core, string island)
        {
            // One food_water is added before the trip. StartTravelTo must return true, otherwise
            // the test fails here.
            core.Get<PlayerInventoryModule>().Add("food_water", 1);
            var raft = core.Get<RaftTravelModule>();
            Assert.True(raft.StartTravelTo(island));
            raft.EndTravel();
        }

        [Fact]
        public void AVisit_RegistersSpheresUpdatesObjectsAndMarksTheFirstExit()
        {
            using (new World())
            {
                var core = UnitySharedLogic.Instance.SharedLogic;
                var islands = core.Get<IslandObjectsModule>();

                islands.EnterIsland("ForestIsland");
                // The sphere is registered with seed 42 and objects 0 and 1, both alive.
                islands.RegisterSphereInfo("ForestIsland", 0, 42, new[] { IslandObject.CreateById(0), IslandObject.CreateById(1) });
                islands.UpdateObjectInfo("ForestIsland", 0, 1, new IslandObject { Id = 1, IsAlive = false });
                // Updating object 1 changes it in place. Updating id 7, which the sphere never
                // had, adds it, giving ids 0, 1, 7.
                islands.UpdateObjectInfo("ForestIsland", 0, 7, new IslandObject { Id = 7, IsAlive = false });
                // The flag stays false until the first island is exited.
                Assert.False(islands.IsFirstIslandExitted());
                islands.ExitIsland("ForestIsland");

                var sphere = islands.GetIslandInfo("ForestIsland")[0];
                Assert.Equal(42, sphere.Seed);
                Assert.Equal(new[] { 0, 1, 7 }, sphere.IslandObjects.Select(o => o.Id));
                Assert.Equal(new[] { true, false, false }, sphere.IslandObjects.Select(o => o.IsAlive));
                Assert.True(islands.IsFirstIslandExitted());
                // Exiting also counts one Travel statistic for that island.
                Assert.Equal(1, core.Get<StatisticModule>().GetStatisticCount(ActionType.Travel, "ForestIsland"));
            }
        }

        [Fact]
        public void EnterIsland_ForgetsAnOldVisit_ButKeepsHomeRandomIslandsAndTheIslandTheRaftIsAt()
        {
            using (new World())
            {
                var core = UnitySharedLogic.Instance.SharedLogic;
                var islands = core.Get<IslandObjectsModule>();
                var storages = core.Get<StoragesModule>();
                // This 4-slot storage belongs to the RockIsland corpse.
                var boar = storages.RegisterStorage(4);
                foreach (var scene in new[] { "HomeLocation", "TraderIsland", "RockIsland", "ForestIsland" })
                {
                    islands.RegisterSphereInfo(scene, 0, 1, new[] { scene == "RockIsland" ? Corpse(0, boar) : IslandObject.CreateById(0) });
                }

                // With the raft at region1_forest, the assertions below expect ForestIsland to be
                // kept as the raft's island.
                SailTo(core, "region1_forest");
                foreach (var scene in new[] { "HomeLocation", "TraderIsland", "RockIsland", "ForestIsland" })
                {
                    // Each scene is entered in turn. HomeLocation and TraderIsland are kept,
                    // RockIsland is forgotten along with its corpse's storage, and ForestIsland
                    // stays as the raft's island.
                    islands.EnterIsland(scene);
                }

                Assert.NotNull(islands.GetIslandInfo("HomeLocation"));
                Assert.NotNull(islands.GetIslandInfo("TraderIsland"));
                Assert.Null(islands.GetIslandInfo("RockIsland"));
                Assert.NotNull(islands.GetIslandInfo("ForestIsland"));
                Assert.False(storages.Contains(boar));
            }
        }

        [Fact]
        public void TheSave_KeepsOnlyTheIslandTheRaftIsAt_AndDropsTheCorpsesOfTheOthers()
        {
            using (new World())
            {
                var core = UnitySharedLogic.Instance.SharedLogic;
                var islands = core.Get<IslandObjectsModule>();
                var storages = core.Get<StoragesModule>();
                SailTo(core, "region1_forest");
                var wolf = storages.RegisterStorage(4);
                var boar = storages.RegisterStorage(4);
                islands.RegisterSphereInfo("ForestIsland", 2, 9, new[] { Corpse(3, wolf) });
                islands.RegisterSphereInfo("RockIsland", 0, 5, new[] { Corpse(0, boar) });

                core.UpdateSerializedState();
                // Serialising and building a new shared logic from that state acts as a save and
                // reload.
                var loaded = ConcreteSLCreater.CreateNewSharedLogic(core.SerialisedState);

                var forest = loaded.Get<IslandObjectsModule>().GetIslandInfo("ForestIsland")[2];
                Assert.Equal(9, forest.Seed);
                Assert.Equal(wolf, forest.IslandObjects.Single().InventoryId);
                Assert.True(loaded.Get<StoragesModule>().Contains(wolf));
                // RockIsland is not the raft's island, so its record and its corpse's storage are
                // both gone after the reload.
                Assert.Null(loaded.Get<IslandObjectsModule>().GetIslandInfo("RockIsland"));
                Assert.False(loaded.Get<StoragesModule>().Contains(boar));
            }
        }
    }
}
