/*
 * Exercises furniture on the home raft, each test in a fresh World: the build-mode ghost,
 * furniture anchors, what a placed piece registers, removing chests, and saving across a scene
 * reload. Tests either drive the HUD through a Site (build button, FurnTab, Build) or skip the UI
 * with Place, which instantiates the prefab and calls Build directly. Module<T> reads inventory,
 * storage, workshop and statistic state straight from the shared logic. Reload loads the home
 * scene again and rebuilds a Site, so restored furniture can be found by its Furniture tag.
 */
using System;
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Building;
using Core.Interactions;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tests.Controls;
using Tests.TutorialFlow;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Building
{
    public class FurnitureTests
    {
        /// <summary>
        /// Resolves a shared-logic module from the UnitySharedLogic singleton. Every caller here
        /// runs inside a using World block.
        /// </summary>
        private static T Module<T>() where T : class, SharedLogic.Core.ISharedModule => UnitySharedLogic.Instance.SharedLogic.Get<T>();

        /// <summary>A piece of furniture the player placed: what FurnManager does when "Build" is pressed on a good spot.</summary>
        private static FurnUnit Place(string id)
        {
            // The id is used twice: as a prefab name under Furnitures/ in Resources, and as the
            // key of a FurnituresItems definition. Both must exist.
            var unit = Object.Instantiate(Resources.Load<GameObject>("Furnitures/" + id)).GetComponent<FurnUnit>();
            unit.enabled = false;
            // In the theory below, Build is expected to raise OnTutorBuild exactly once and to
            // register a chest or workshop under the unit's FurnitureId.
            unit.Build(Definitions.Get<FurnituresItems>(id));
            return unit;
        }

        [Fact]
        public void FurnitureGhost_WithNothingInSight_FloatsBeforeTheCameraInRed_AndRotateTurnsIt()
        {
            // Each test owns its World, which is disposed when the using block ends, so scene
            // objects and module state do not carry into the next test.
            using (new World())
            {
                var site = new Site(Vector3.zero);
                // One chest in the inventory gives the furniture tab a piece to offer as a ghost.
                Module<PlayerInventoryModule>().Add("furniture_box_wood", 1);
                site.ClickBuildButton();
                Hud.Tap(site.Child("FurnTab"));
                var ghost = site.Child("Furnitures").GetComponentInChildren<FurnUnit>();
                // After one frame the ghost has placed itself. With nothing aimed at, it should
                // float five units along the camera's forward vector, within 0.001.
                World.Frames(1);

                var camera = Camera.main.transform;
                Assert.InRange(Vector3.Distance(camera.position + camera.forward * 5, ghost.transform.position), 0f, 0.001f);
                // Child 2 active, with children 0 and 1 hidden, is the invalid (red) look. A later
                // test expects child 1 when the spot is good.
                Assert.True(ghost.transform.GetChild(2).gameObject.activeSelf);
                Assert.False(ghost.transform.GetChild(1).gameObject.activeSelf);
                Assert.False(ghost.transform.GetChild(0).gameObject.activeSelf);
                Assert.False(ghost.GetCorrect());

                Hud.Tap("Rotate");
                // Rotate should set the ghost's yaw 90 degrees past the camera's. Mathf.Repeat
                // wraps the sum into 0..360, so a camera yaw of 300 gives 30. The comparison uses
                // two decimal places.
                Assert.Equal(Mathf.Repeat(camera.eulerAngles.y + 90, 360), ghost.transform.eulerAngles.y, 2);
            }
        }

        [Fact]
        public void FurnitureAnchor_IsListedWhileEnabled_OnTheLevelOfItsPiece()
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                // AddComponent enables the anchor at once, and that alone is expected to list it
                // in the static Anchors map, keyed by its transform.
                var anchor = new GameObject("Anchor").AddComponent<FurnAnchor>();
                anchor.transform.SetParent(site.Wall);
                // Sets the wall's private _level by reflection. An anchor under the wall should
                // report that level as its own.
                Fields.Set(site.Wall.GetComponent<BuildUnit>(), "_level", 2);

                Assert.Same(anchor, FurnAnchor.Anchors[anchor.transform]);
                Assert.Equal(2, anchor.GetLevel());
                // Disabling the component is enough to drop it from the map.
                anchor.enabled = false;
                Assert.False(FurnAnchor.Anchors.ContainsKey(anchor.transform));
            }
        }

        [Theory]
        [InlineData("furniture_box_wood", FurnitureType.box)]
        [InlineData("furniture_campfire", FurnitureType.oven)]
        [InlineData("furniture_sawmill", FurnitureType.factory)]
        public void PlacedFurniture_RegistersItsChestOrWorkshop_AndBecomesUsable(string id, FurnitureType type)
        {
            using (new World())
            {
                // The Site is built only for the scene it sets up; the instance itself is not
                // used.
                new Site(Vector3.zero);
                var built = 0;
                // Counts raises of OnTutorBuild. The handler is removed in finally, so the static
                // event does not keep it after the test.
                Action count = () => built++;
                FurnUnit.OnTutorBuild += count;
                try
                {
                    var unit = Place(id);

                    Assert.Equal(1, built);
                    if (type == FurnitureType.box)
                    {
                        // A new wooden box is expected to offer 10 free stacks. This proves its
                        // storage exists under the unit's FurnitureId.
                        Assert.Equal(10, Module<StoragesModule>().GetFreeStacksCount(unit.FurnitureId));
                    }
                    else
                    {
                        // Oven and factory types register a workshop in FabriquesModule instead of
                        // a storage.
                        Assert.True(Module<FabriquesModule>().Exist(unit.FurnitureId));
                    }

                    // Whatever the type, the BoxInteraction carries the unit's id and the
                    // FurnitureType given in InlineData.
                    var box = unit.GetComponent<BoxInteraction>();
                    Assert.Equal(unit.FurnitureId, box.Id);
                    Assert.Equal(type, box.FurnitureType);
                    Assert.True(unit.GetComponent<FurnPlacer>().enabled);
                }
                finally
                {
                    FurnUnit.OnTutorBuild -= count;
                }
            }
        }

        [Fact]
        public void RemovingAnEmptyChest_GivesItBack_AndUnregistersItsStorage()
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                var chest = Place("furniture_box_wood");
                var storage = chest.FurnitureId;

                // Runs removal with the site's player as the actor. One frame later the chest is
                // expected to be destroyed.
                chest.GetComponent<FurnRemoveInteraction>().Run(site.Player);
                World.Frames(1);

                // Unity's overloaded == treats a destroyed object as null even though the C#
                // reference is still set.
                Assert.True(chest == null);
                Assert.False(Module<StoragesModule>().Contains(storage));
                Assert.Equal(1, Module<PlayerInventoryModule>().Count("furniture_box_wood"));
                // Removal is expected to lower the Build statistic for this id, which ends at -1
                // here.
                Assert.Equal(-1, Module<StatisticModule>().GetStatisticCount(ActionType.Build, "furniture_box_wood"));
            }
        }

        [Fact]
        public void RemovingAChestWithThingsInIt_IsRefused()
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                var chest = Place("furniture_box_wood");
                // Two wood placed straight into the chest's storage make it non-empty.
                Module<StoragesModule>().Add(chest.FurnitureId, "res_wood", 2);

                // A refusal surfaces as an exception from Run. Any exception type passes.
                Assert.ThrowsAny<Exception>(() => chest.GetComponent<FurnRemoveInteraction>().Run(site.Player));
                World.Frames(1);

                Assert.False(chest == null);
                Assert.True(Module<StoragesModule>().Contains(chest.FurnitureId));
                Assert.Equal(0, Module<PlayerInventoryModule>().Count("furniture_box_wood"));
                // The refusal also shows the localized chest-not-empty text as a small
                // notification, read through BuildModeTests.Notice.
                Assert.Equal(GameLocalization.Localize("buildingUI_ChestNotEmpty"), BuildModeTests.Notice(NotifType.Small));
            }
        }

        [Fact]
        public void RemoveInteraction_IsADestroyModeInteraction()
        {
            using (new World())
            {
                // A bare RemoveInteraction on a new object. After one frame it should be indexed
                // under the Destroy interaction type and not under Default.
                var crate = new GameObject("Crate").AddComponent<RemoveInteraction>().transform;
                World.Frames(1);

                // Interactions is indexed by the enum's integer value. Each entry is a map keyed
                // by transform.
                Assert.True(AbstractInteraction.Interactions[(int)InteractionType.Destroy].ContainsKey(crate));
                Assert.False(AbstractInteraction.Interactions[(int)InteractionType.Default].ContainsKey(crate));
            }
        }

        /// <summary>The home scene loaded again: the site rebuilt, its FurnSaver puts the saved furniture back.</summary>
        private static GameObject[] Reload()
        {
            // LoadScene takes effect on the next frame, so the Site built after the wait belongs
            // to the reloaded scene.
            SceneManager.LoadScene(SceneNames.HomeScene);
            World.Frames(1);
            new Site(Vector3.zero);
            // Only objects tagged Furniture are returned, so an empty array means nothing was
            // restored.
            return GameObject.FindGameObjectsWithTag("Furniture");
        }

        [Fact]
        public void AChestGhostOnAFreeAnchor_IsBuiltOnThePieceUnderIt_IsThereAfterTheSceneLoadsAgain_AndARemovedOneIsNot()
        {
            using (new World())
            {
                // The player stands at z -2.5 and looks at (0.5, 0.15, 0.5), where the test
                // expects a free furniture anchor on the foundation.
                var site = new Site(new Vector3(0.5f, 0f, -2.5f));
                Module<PlayerInventoryModule>().Add("furniture_box_wood", 1);
                Hands.Look(new Vector3(0.5f, 0.15f, 0.5f));
                site.ClickBuildButton();
                Hud.Tap(site.Child("FurnTab"));
                var ghost = site.Child("Furnitures").GetComponentInChildren<FurnUnit>();
                // Aimed at the anchor, the ghost is valid and shows child 1 instead of the red
                // child 2.
                Assert.True(ghost.GetCorrect());
                Assert.True(ghost.transform.GetChild(1).gameObject.activeSelf);

                // Build should spend the chest from the inventory, snap the ghost onto the aimed
                // point within 0.001, and parent it to the foundation. Three frames allow for
                // that.
                Hud.Tap("Build");
                World.Frames(3);
                Assert.Equal(0, Module<PlayerInventoryModule>().Count("furniture_box_wood"));
                Assert.InRange(Vector3.Distance(new Vector3(0.5f, 0.15f, 0.5f), ghost.transform.position), 0f, 0.001f);
                Assert.Same(site.Foundation, ghost.transform.parent);
                Assert.True(Module<StoragesModule>().Contains(ghost.GetComponent<BoxInteraction>().Id));

                // Single fails unless exactly one Furniture object was restored from the save.
                var chest = Reload().Single().GetComponent<FurnUnit>();
                Assert.Equal(ghost.transform.position, chest.transform.position);
                Assert.Equal("furniture_box_wood", chest.GetID());
                // The restored chest keeps its storage id, so its contents stay linked to it.
                Assert.Equal(ghost.FurnitureId, chest.GetComponent<BoxInteraction>().Id);

                // The player is found by tag, because the reload replaced the scene that held
                // site.Player.
                chest.GetComponent<FurnRemoveInteraction>().Run(GameObject.FindGameObjectWithTag("Player"));
                World.Frames(1);
                // After the chest is removed, the next reload restores no furniture at all.
                Assert.Empty(Reload());
            }
        }
    }
}
