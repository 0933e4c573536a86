/*
 * Tests the upgrade and remove interactions on built pieces and Upgrading.UpgradeBuild. Each test
 * builds a Site, runs an interaction for the site's player, steps frames so its effects land, then
 * checks resources, notices, level, statistics, the save and the labels on the site's Shower
 * panels. The Inventory and Label helpers read the current shared logic and a panel's text.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Building;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tests.Controls;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.Building
{
    public class BuildEditTests
    {
        /// <summary>
        /// Re-read on each access, so it always gets the module of the shared logic current at that
        /// moment.
        /// </summary>
        private static PlayerInventoryModule Inventory => UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();

        /// <summary>
        /// Reads the first TextMeshProUGUI found among the panel's children.
        /// </summary>
        private static string Label(Component panel) => panel.GetComponentInChildren<TMPro.TextMeshProUGUI>().text;

        [Fact]
        public void Upgrade_WithTheResources_TakesThem_RaisesTheLevel_CountsItAndSaves()
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                var floor = site.Floor();
                // Starting with 3 wood and ending with 2 means the upgrade to level 1 costs one
                // res_wood.
                Inventory.Add("res_wood", 3);

                floor.GetComponent<BuildUpgradeInteraction>().Run(site.Player);
                World.Frames(2);

                Assert.Equal(2, Inventory.Count("res_wood"));
                Assert.Equal(1, floor.GetComponent<BuildUnit>().GetLevel());
                // The build statistic is counted under the floor's level-1 id, build_floor_1.
                Assert.Equal(1, UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
                    .GetStatisticCount(ActionType.Build, "build_floor_1"));
                var saved = UnitySharedLogic.Instance.SharedLogic.Get<BuildModule>().GetContainers();
                // The floor is expected in the save under BuildID 3, now at level 1.
                Assert.Equal(1, saved.Single(c => c.BuildID == 3).Level);
            }
        }

        /// <summary>
        /// A floor at level 1 with 1 plank cannot pay for the next level; at level 2, even with 5
        /// planks, it is already at the top.
        /// </summary>
        [Theory]
        [InlineData(1, 1, "buildingUI_NotEnought")]
        [InlineData(5, 2, "buildingUI_upgradeFull")]
        public void Upgrade_WithoutEnoughResources_OrAtTheTopLevel_OnlyTellsThePlayer(int planks, int level, string notice)
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                var floor = site.Floor();
                Inventory.Add("res_plank", planks);
                var unit = floor.GetComponent<BuildUnit>();
                // Writes the private _level directly, so the test starts at the chosen level
                // without running an upgrade.
                Fields.Set(unit, "_level", level);

                floor.GetComponent<BuildUpgradeInteraction>().Run(site.Player);
                World.Frames(2);

                // Only the small notice changes: planks and level must stay as they were.
                Assert.Equal(GameLocalization.Localize(notice), BuildModeTests.Notice(NotifType.Small));
                Assert.Equal(planks, Inventory.Count("res_plank"));
                Assert.Equal(level, unit.GetLevel());
            }
        }

        [Fact]
        public void SelectingAPieceToUpgrade_ShowsItsNextLevel()
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                var upgrade = site.Floor().GetComponent<BuildUpgradeInteraction>();

                // Selecting shows the name of the next level, "Wooden floor"; deselecting shows
                // the not-selected text.
                upgrade.SetSelected(true);
                Assert.Equal("Wooden floor", Label(site.Shower.UpgradeUI));

                upgrade.SetSelected(false);
                Assert.Equal(GameLocalization.Localize("upgrade_object_not_selected_key"), Label(site.Shower.UpgradeUI));
            }
        }

        [Fact]
        public void UpgradeBuild_ReplacesThePieceWithItsNextLevel_KeepingPoseStabilityAndChildren()
        {
            using (new World())
            {
                // A Log at (1, 0, 2), turned 90 degrees about y, with stability 40, a child Wall,
                // and an Upgrading that points at the inactive Templates/Plank.
                var raft = Hud.Build("""
                    { "name": "Raft", "children": [
                      { "name": "Log", "position": [1, 0, 2], "rotation": [0, 90, 0], "components": [
                        { "type": "Core.Building.Stability", "fields": { "_stability": 40 } },
                        { "type": "Core.Building.Upgrading", "fields": { "_nextLevelObject": { "ref": "Templates/Plank" } } } ],
                        "children": [ { "name": "Wall", "components": [ { "type": "Core.Building.Stability" } ] } ] },
                      { "name": "Templates", "active": false, "children": [
                        { "name": "Plank", "components": [ { "type": "Core.Building.Stability" } ] } ] } ] }
                    """);
                var log = raft.transform.GetChild(0);
                var wall = log.GetChild(0);

                log.GetComponent<Upgrading>().UpgradeBuild();
                // Three frames let the old piece's destroy take effect, after which the destroyed
                // log compares equal to null.
                World.Frames(3);

                Assert.True(log == null);
                // The new piece is found as the Wall's parent, which shows the children moved
                // over; StartsWith allows a suffix on the copy's name.
                var plank = wall.parent;
                Assert.StartsWith("Plank", plank.name);
                Assert.Equal(raft.transform, plank.parent);
                Assert.Equal(new Vector3(1, 0, 2), plank.localPosition);
                Assert.Equal(90f, plank.localEulerAngles.y, 2);
                // The new piece keeps the old piece's stability of 40, not its template's default.
                Assert.Equal(40f, plank.GetComponent<Stability>().GetStability());
            }
        }

        [Fact]
        public void Remove_IsRefusedWhileFurnitureStandsOnThePiece_ElseTakesItDown()
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                var floor = site.Floor().gameObject;
                // An inactive furniture piece under the floor is enough for the removal to be
                // refused.
                var chest = Hud.Build("""{ "name": "Chest", "active": false, "components": [ { "type": "Core.Building.FurnUnit" } ] }""");
                chest.transform.SetParent(floor.transform);
                var remove = floor.GetComponent<BuildRemoveInteraction>();

                remove.Run(site.Player);
                World.Frames(1);
                Assert.Equal(GameLocalization.Localize("buildingUI_CantRemoveBuild"), BuildModeTests.Notice(NotifType.Small));
                Assert.False(floor == null);

                // Destroy takes effect at the end of a frame, so a frame must pass before the
                // second Run.
                Object.Destroy(chest);
                World.Frames(1);
                remove.Run(site.Player);
                World.Frames(1);
                Assert.True(floor == null);
                // A successful removal leaves an active Debris object in place of the piece.
                Assert.Contains(GameObject.FindGameObjectsWithTag("Debris"), d => d.activeInHierarchy);
            }
        }

        [Fact]
        public void SelectingAPieceToRemove_ShowsItsName()
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                var remove = site.Floor().GetComponent<BuildRemoveInteraction>();
                // At level 1 the label must show the localised name of build_floor_1.
                Fields.Set(remove.GetComponent<BuildUnit>(), "_level", 1);

                remove.SetSelected(true);
                Assert.Equal(GameLocalization.Localize(Definitions.GetAll<BuildItem>().Single(b => b.Id == "build_floor_1").GetNameKey()),
                    Label(site.Shower.DeleteUI));

                remove.SetSelected(false);
                Assert.Equal(GameLocalization.Localize("delete_object_not_selected_key"), Label(site.Shower.DeleteUI));
            }
        }
    }
}
