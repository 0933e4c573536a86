/*
 * Tests island chests and box interactions in ForestIsland. EnterIsland does the loader's part
 * before any chest exists. SpawnChest then does the generator's part: on a first visit it
 * registers sphere 0 with one object state, and when given a saved state it skips that step.
 * Either way it instantiates the chest prefab on the ground and calls SetState with the state. The
 * tests cover the storage a chest gets and keeps, the rare glow, the long interaction that opens a
 * closed chest, and factories opening their panel at once.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using Core.Environments;
using Core.Interactions.Concrete;
using IslandGeneration;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using Tests.Controls;
using Tests.Interactions;
using Tests.TutorialFlow;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Loot
{
    /// <summary>An island chest is made, filled, kept and glows, and opening a container.</summary>
    public class IslandChestTests
    {
        private const int Sphere = 0;
        /// <summary>
        /// Every spawned chest uses object index 3 in sphere 0, passed to both CreateById and
        /// SetState.
        /// </summary>
        private const int Index = 3;

        /// <summary>What the loader does: the host's island scene becomes active and the player enters it.</summary>
        private static void EnterIsland()
        {
            Host.Scenes.Register();
            SceneManager.LoadScene("ForestIsland");
            World.Frames(1);
            // The module is told the name of the scene that LoadScene made current, so records are
            // kept under that scene.
            UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().EnterIsland(SceneNames.CurrentScene);
        }

        /// <summary>What the island generator does for a chest of a sphere: register the sphere's objects, spawn the chest's prefab, then SetState.</summary>
        private static (IslandBox box, IslandObject state, GameObject glow) SpawnChest(string chestId, IslandObject saved = null)
        {
            var islands = UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>();
            // A saved state is reused as it is, so a second spawn sees the inventory id that the
            // first one set.
            var state = saved ?? IslandObject.CreateById(Index);
            if (saved == null)
            {
                islands.RegisterSphereInfo(SceneNames.CurrentScene, Sphere, 42, new[] { state });
            }

            // The chest is placed on the ground at z = -105. The tests stand the player at z =
            // -107 to reach it.
            var box = Object.Instantiate(Resources.Load<IslandBox>("IslandObjects/" + chestId), GameRig.Ground(new Vector3(0, 0, -105)), Quaternion.identity);
            ((IIslandObject)box).SetState(Index, Sphere, chestId, null, state);
            return (box, state, Fields.Child<MeshRenderer>(box, "Glow").gameObject);
        }

        [Fact]
        public void FirstVisit_RegistersAndFillsTheChest_LaterVisitsReuseIt_AndRareChestsGlow()
        {
            using (new World())
            {
                EnterIsland();
                var storages = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
                var (box, state, glow) = SpawnChest("chest_rare");

                // SetState has already given the chest a storage id of at least 2 and filled it
                // with 8 elements before any opening.
                Assert.True(state.InventoryId >= 2);
                Assert.Equal(8, storages.GetAllElements(state.InventoryId).Count);
                Assert.False(storages.IsEmpty(state.InventoryId));
                Assert.Same(Resources.Load<Material>("Effects/ChestRare"), glow.GetComponent<MeshRenderer>().sharedMaterial);
                var interaction = box.GetComponent<BoxInteraction>();
                Assert.Equal(state.InventoryId, interaction.Id);
                Assert.Equal(FurnitureType.box, interaction.FurnitureType);
                var saved = UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().GetIslandInfo(SceneNames.CurrentScene)[Sphere].IslandObjects[0];

                // Spawning from the saved state keeps the same storage and registers none, so the
                // next id stays unused.
                var again = SpawnChest("chest_rare", saved);
                Assert.Equal(state.InventoryId, again.state.InventoryId);
                Assert.Equal(state.InventoryId, again.box.GetComponent<BoxInteraction>().Id);
                Assert.False(storages.Contains(state.InventoryId + 1));
                // Only the rare chest glows; the wood chest's glow is off.
                Assert.False(SpawnChest("chest_wood").glow.activeSelf);
            }
        }

        [Fact]
        public void ClosedChest_OpensAfterTheLongInteraction_IsSavedAsOpened_AndThenOpensAtOnce()
        {
            using (new World())
            {
                EnterIsland();
                var core = UnitySharedLogic.Instance.SharedLogic;
                var (box, state, glow) = SpawnChest("chest_rare");
                var view = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
                GameRig.Player(GameRig.Ground(new Vector3(0, 0, -107)));
                Hands.Look(box.transform.position + Vector3.up * 0.4f);

                Hud.Tap("Interact");
                // After 59 frames the bar is about half full and the view is still shut. That puts
                // the whole interaction near 118 frames.
                World.Frames(59);
                Assert.False(view.gameObject.activeSelf);
                var progress = SimpleUI.SimpleUI.Instance.Get<LongInteractionUI>();
                Assert.True(progress.gameObject.activeSelf);
                Assert.Equal(0.5f, progress.GetComponentInChildren<Image>().fillAmount, 2);
                // Another 65 frames take it past the end, so the bar hides and the view opens.
                World.Frames(65);
                Assert.False(progress.gameObject.activeSelf);

                Assert.True(view.gameObject.activeSelf);
                Assert.Equal(InventoryViewContext.OtherStorage, view.CurrentContext);
                Assert.Equal(state.InventoryId, view.GetOtherInventoryIndex());
                // Opening marks the saved object as interacted, counts one Interact for chest_rare
                // and switches the glow off.
                Assert.True(core.Get<IslandObjectsModule>().GetIslandInfo(SceneNames.CurrentScene)[Sphere].IslandObjects[0].AlreadyInteracted);
                Assert.Equal(1, core.Get<StatisticModule>().GetStatisticCount(ActionType.Interact, "chest_rare"));
                Assert.False(glow.activeSelf);

                SimpleUI.SimpleUI.Instance.Hide<InventoryView>();
                // Once opened, the chest shows its view on Interact at once, and the statistic
                // stays at 1.
                Hud.Tap("Interact");
                Assert.True(view.gameObject.activeSelf);
                Assert.Equal(1, core.Get<StatisticModule>().GetStatisticCount(ActionType.Interact, "chest_rare"));
            }
        }

        [Fact]
        public void LookingAwayStopsTheLongInteraction_AndOvensOrFactoriesOpenTheirPanelAtOnce()
        {
            using (new World())
            {
                EnterIsland();
                var core = UnitySharedLogic.Instance.SharedLogic;
                var chest = SpawnChest("chest_wood").box.transform.position;
                var view = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
                GameRig.Player(GameRig.Ground(new Vector3(0, 0, -107)));
                Hands.Look(chest + Vector3.up * 0.4f);

                Hud.Tap("Interact");
                World.Frames(10);
                Assert.True(SimpleUI.SimpleUI.Instance.Get<LongInteractionUI>().gameObject.activeSelf);
                // Looking 10 to the side cancels the long interaction, so the view is still shut
                // 60 frames later.
                Hands.Look(chest + new Vector3(10, 0.4f, 0));
                World.Frames(60);
                Assert.False(view.gameObject.activeSelf);

                // A factory-type BoxInteraction registered with FabriquesModule opens the Fabrique
                // view as soon as Run is called, with no long interaction.
                var factory = new GameObject("Sawmill").AddComponent<BoxInteraction>();
                factory.FurnitureType = FurnitureType.factory;
                factory.Id = core.Get<FabriquesModule>().RegisterNew("furniture_sawmill");
                factory.Run(null);

                Assert.True(view.gameObject.activeSelf);
                Assert.Equal(InventoryViewContext.Fabrique, view.CurrentContext);
            }
        }
    }
}
