/*
 * Exercises crafting both through the shared logic's CraftModule and through the Unity craft
 * window and the HUD craft button. Every module is fetched with Get<T> from the SharedLogicCore
 * held by UnitySharedLogic.Instance. Private UI fields are reached by name through Fields.Get, and
 * buttons are pressed by invoking onClick directly. Timed crafts run under a SyncedClock that the
 * test advances by hand. After that, either Engine.RunFrame or CraftModule.CompleteCraft finishes
 * a craft that is due.
 */
using System;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SimpleUI;
using SimpleUI.Craft;
using Tests.Energy;
using Tests.Equipment;
using TMPro;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Windows = SimpleUI.SimpleUI;

#pragma warning disable CS0618 // the game itself still calls the inventory's obsolete members

namespace Tests.Craft
{
    public class CraftTests
    {
        /// <summary>
        /// An expression-bodied property, so the instance is looked up on every use and each test
        /// sees the logic of its own World.
        /// </summary>
        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        private static CraftModule Craft => Logic.Get<CraftModule>();

        /// <summary>The craft window as the HUD button opens it; its Start selects the first recipe.</summary>
        private static CraftView ShowCraftView()
        {
            // One frame after showing lets Start run before the caller reads CurrentSelected.
            Windows.Instance.Show<CraftView>();
            World.Frames(1);
            return Windows.Instance.Get<CraftView>();
        }

        private static RecipeView Recipe(CraftView view)
        {
            // The field name is only a string here, so a rename in the view is not caught by the
            // compiler and shows up only when a test runs.
            return Fields.Get<RecipeView>(view, "_recipeView");
        }

        private static void Select(CraftView view, string productId)
        {
            // Invokes the Button that GetRectOf returns for the product id, as a click on that
            // entry would.
            view.GetRectOf(productId).GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>
        /// The first craft test leaves 1 wood and no stone or grass after one axe, so an axe costs
        /// 3 wood, 1 stone and 2 grass; another test confirms it with 20 wood going down to 17.
        /// </summary>
        private static void GiveAxeResources()
        {
            var inventory = Logic.Get<PlayerInventoryModule>();
            inventory.Add("res_wood", 4);
            inventory.Add("res_stone", 1);
            inventory.Add("res_grass", 2);
        }

        [Fact]
        public void RecipeViewCraftButton_CraftsTheAxe_OnceItsTimeIsUp()
        {
            using (new World())
            {
                var inventory = Logic.Get<PlayerInventoryModule>();
                GiveAxeResources();
                using (var clock = new SyncedClock())
                {
                    var view = ShowCraftView();
                    Assert.Equal("tool_axe_stone", view.CurrentSelected);

                    // The craft button starts the process at once. A single frame does not finish
                    // it, so no axe is added yet.
                    Fields.Get<Button>(Recipe(view), "_craftButton").onClick.Invoke();
                    Assert.Equal("tool_axe_stone", Craft.GetState().ActiveProcess.ResultId);
                    Engine.RunFrame(1f);
                    Assert.Equal(0, inventory.Count("tool_axe_stone"));

                    // Once the clock passes the craft time, three frames complete it. The process
                    // is cleared, the axe is added, the resources are spent and the Craft
                    // statistic counts the axe once.
                    clock.Advance(3000);
                    for (var i = 0; i < 3; i++)
                    {
                        Engine.RunFrame(1f);
                    }

                    Assert.Null(Craft.GetState().ActiveProcess);
                    Assert.Equal(1, inventory.Count("tool_axe_stone"));
                    Assert.Equal(new[] { 1, 0, 0 }, new[] { inventory.Count("res_wood"), inventory.Count("res_stone"), inventory.Count("res_grass") });
                    Assert.Equal(1, Logic.Get<StatisticModule>().GetStatisticCount(ActionType.Craft, "tool_axe_stone"));
                }
            }
        }

        [Fact]
        public void Craft_WaitsForResourcesRoomAndTheRunningCraft_AndCompletesOnlyWhenDue()
        {
            using (new World())
            {
                var inventory = Logic.Get<PlayerInventoryModule>();
                using (var clock = new SyncedClock())
                {
                    // With no resources the call starts nothing.
                    Craft.Craft("tool_axe_stone");
                    Assert.Null(Craft.GetState().ActiveProcess);

                    inventory.Add("res_wood", 20);
                    inventory.Add("res_stone", 20);
                    inventory.Add("res_grass", 20);
                    // With 140 planks on top of the resources the craft still does not start.
                    // After 20 are removed, leaving 120, it does.
                    inventory.Add("res_plank", 140);
                    Craft.Craft("tool_axe_stone");
                    Assert.Null(Craft.GetState().ActiveProcess);

                    inventory.Remove("res_plank", 20);
                    Craft.Craft("tool_axe_stone");
                    // A second craft while the axe is running does not replace the active process.
                    Craft.Craft("furniture_box_wood");
                    Assert.Equal("tool_axe_stone", Craft.GetState().ActiveProcess.ResultId);

                    // 2000 is not yet due, so CompleteCraft adds nothing. After 1000 more, 3000 in
                    // all, it adds the axe and wood drops from 20 to 17.
                    clock.Advance(2000);
                    Craft.CompleteCraft();
                    Assert.Equal(0, inventory.Count("tool_axe_stone"));
                    clock.Advance(1000);
                    Craft.CompleteCraft();
                    Assert.Equal(1, inventory.Count("tool_axe_stone"));
                    Assert.Equal(17, inventory.Count("res_wood"));
                }
            }
        }

        [Fact]
        public void RecipeViewOpenButton_UnlocksTheSelectedRecipeWithASkillPoint()
        {
            using (new World())
            {
                var view = ShowCraftView();
                // 100 experience gives one skill point, which opening the pickaxe spends, leaving
                // 0.
                Logic.Get<ExperienceModule>().AddExp(100);
                Select(view, "tool_pickaxe_stone");
                var recipe = Recipe(view);
                var open = Fields.Get<Button>(recipe, "_openButton");
                Assert.True(open.gameObject.activeSelf);

                open.onClick.Invoke();

                Assert.True(Craft.IsRecipeOpened("tool_pickaxe_stone"));
                // The module reports points as an unsigned number, hence 0u.
                Assert.Equal(0u, Logic.Get<SkillpointsModule>().GetPoints());
                Assert.False(open.gameObject.activeSelf);
                Assert.True(Fields.Get<Button>(recipe, "_craftButton").gameObject.activeSelf);
            }
        }

        [Fact]
        public void RecipeView_ShowsWhyARecipeCannotBeCrafted()
        {
            using (new World())
            {
                var view = ShowCraftView();
                var recipe = Recipe(view);
                var craftButton = Fields.Get<Button>(recipe, "_craftButton");
                // The axe, selected first, has its craft button shown but disabled while the
                // inventory is empty.
                Assert.True(craftButton.gameObject.activeSelf);
                Assert.False(craftButton.interactable);

                // Before any experience the pickaxe shows the level-restriction panel and hides
                // the craft button. After AddExp(100) and a reselect, the panel is hidden and the
                // open button's label reads 1.
                Select(view, "tool_pickaxe_stone");
                Assert.True(Fields.Get<GameObject>(recipe, "_restrictedByLevelPanel").activeSelf);
                Assert.EndsWith("2", Fields.Get<TextMeshProUGUI>(recipe, "_restrictedLabel").text);
                Assert.False(craftButton.gameObject.activeSelf);

                Logic.Get<ExperienceModule>().AddExp(100);
                Select(view, "tool_pickaxe_stone");
                Assert.False(Fields.Get<GameObject>(recipe, "_restrictedByLevelPanel").activeSelf);
                Assert.Equal("1", Fields.Get<TextMeshProUGUI>(recipe, "_openButtonLabel").text);

                // Once the axe's resources are given, reselecting the axe makes its craft button
                // interactable.
                GiveAxeResources();
                Select(view, "tool_axe_stone");
                Assert.True(craftButton.interactable);
            }
        }

        [Fact]
        public void OpeningARecipe_WithoutSkillPointsFails()
        {
            using (new World())
            {
                // ThrowsAny accepts any exception type; the recipe stays closed afterwards.
                Assert.ThrowsAny<Exception>(() => Craft.OpenRecipe("tool_pickaxe_stone"));
                Assert.False(Craft.IsRecipeOpened("tool_pickaxe_stone"));
            }
        }

        [Fact]
        public void Reset_RefundsTheSkillPointsOfUnlockedRecipes_ButNotDuringACraft()
        {
            using (new World())
            {
                Windows.Instance.Preload<CraftView>();
                var points = Logic.Get<SkillpointsModule>();
                var resets = 0;
                Craft.OnReset += () => resets++;
                // 250 experience gives two skill points, both spent by opening two recipes.
                Logic.Get<ExperienceModule>().AddExp(250);
                Craft.OpenRecipe("tool_pickaxe_stone");
                Craft.OpenRecipe("weapon_spear_wood");
                Assert.Equal(0u, points.GetPoints());
                Assert.True(Craft.HasSpentSkillPoints);

                GiveAxeResources();
                using (var clock = new SyncedClock())
                {
                    // A Reset while a craft is running does nothing: OnReset is not raised, and
                    // the craft still completes after 3000.
                    Craft.Craft("tool_axe_stone");
                    Craft.Reset();
                    Assert.Equal(0, resets);
                    clock.Advance(3000);
                    Craft.CompleteCraft();
                }

                // With no craft running, Reset raises OnReset once and refunds both points. It
                // closes the pickaxe, but tool_axe_stone stays open.
                Craft.Reset();
                Assert.Equal(1, resets);
                Assert.Equal(2u, points.GetPoints());
                Assert.False(Craft.IsRecipeOpened("tool_pickaxe_stone"));
                Assert.True(Craft.IsRecipeOpened("tool_axe_stone"));
                Assert.False(Craft.HasSpentSkillPoints);
            }
        }

        [Fact]
        public void SelectingARecipe_MarksItSeen_OnceTheLevelAllows()
        {
            using (new World())
            {
                var view = ShowCraftView();
                // Start has already selected the axe, which is therefore watched; selecting the
                // pickaxe below its level does not mark it.
                Select(view, "tool_pickaxe_stone");

                Assert.True(Craft.GetState().GetState("tool_axe_stone").IsWatched);
                Assert.False(Craft.GetState().GetState("tool_pickaxe_stone").IsWatched);
            }
        }

        [Fact]
        public void TheRecipeBook_KeepsItsFlagsInTheSave_AndFollowsTheDefinitions()
        {
            using (new World())
            {
                Windows.Instance.Preload<CraftView>();
                Logic.Get<ExperienceModule>().AddExp(100);
                Craft.OpenRecipe("weapon_spear_wood");
                Craft.MarkAsWatched("weapon_spear_wood");
                // The state is taken out of the live list before UpdateSerializedState writes the
                // save. CreateNewSharedLogic then builds a separate module from that save. The
                // loaded book keeps the opened and watched flags of the spear, reports bag_leather
                // as not opened and furniture_campfire as opened, though this test never opened
                // the campfire.
                Craft.GetStateUnsafe().RecipeStates.RemoveAll(r => r.RecipeId == "bag_leather");
                Logic.UpdateSerializedState();

                var loaded = ConcreteSLCreater.CreateNewSharedLogic(Logic.SerialisedState).Get<CraftModule>();

                Assert.Equal(11, loaded.GetState().RecipeStates.Count);
                Assert.True(loaded.IsRecipeOpened("weapon_spear_wood"));
                Assert.True(loaded.GetState().GetState("weapon_spear_wood").IsWatched);
                Assert.False(loaded.IsRecipeOpened("bag_leather"));
                Assert.True(loaded.IsRecipeOpened("furniture_campfire"));
            }
        }

        [Fact]
        public void HudCraftButton_ShowsTheUnspentSkillPoints_AndOpensTheCraftWindow()
        {
            using (new World())
            {
                // The badge stays hidden with no points. One frame after AddExp(100) it shows with
                // a count of 1, and its button shows the craft window.
                Windows.Instance.Show<HUDView>();
                var button = Windows.Instance.Get<HUDView>().GetComponentInChildren<CraftButton>();
                World.Frames(2);
                var badge = Fields.Get<GameObject>(button, "_notifyGameObject");
                Assert.False(badge.activeSelf);

                Logic.Get<ExperienceModule>().AddExp(100);
                World.Frames(1);
                Assert.True(badge.activeSelf);
                Assert.Equal("1", Fields.Get<TextMeshProUGUI>(button, "_countOfNotif").text);

                Fields.Get<Button>(button, "_button").onClick.Invoke();
                Assert.True(Windows.Instance.Get<CraftView>().gameObject.activeSelf);
            }
        }
    }
}
