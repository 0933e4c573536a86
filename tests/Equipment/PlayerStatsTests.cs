/*
 * Exercises the player's vitals end to end: PlayerStatsModule read through the shared logic
 * singleton, the spawned player prefab with its StatsTicker, SharedLogicPlayerStats and Animator,
 * and the death flow through IslandObjectsModule, the save file and the DeadPopUp. Each test opens
 * a World, drives time with Engine.RunFrame or World.Frames, then reads results back from the
 * modules. Most tests call FinishTutorial first, because before that the ticker leaves hunger at
 * 100 and damage stops at 20 health.
 */
using System.IO;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using Core.Stats;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using Tests.Energy;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Windows = SimpleUI.SimpleUI;

#pragma warning disable CS0618 // the game itself still calls the inventory's obsolete members

namespace Tests.Equipment
{
    public class PlayerStatsTests
    {
        /// <summary>
        /// Re-read on every access, so it follows whatever instance UnitySharedLogic holds at that
        /// moment.
        /// </summary>
        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        /// <summary>The player as the scene loader spawns it.</summary>
        private static GameObject SpawnPlayer()
        {
            // Placed at (1, 2, 3), the point the death test later compares with the recorded death
            // coordinates.
            var player = (GameObject)Object.Instantiate(Resources.Load("Player/Character"));
            player.transform.position = new Vector3(1f, 2f, 3f);
            player.SetActive(true);
            // One frame lets the activated player's components run their Start before the test
            // acts on it.
            World.Frames(1);
            return player;
        }

        private static void FinishTutorial()
        {
            Logic.Get<TutorialModule>().SetStep(TutorialStep.Completed);
        }

        [Fact]
        public void StatsTicker_AfterTheTutorial_TakesHungerAndThirstEvery15s_AndStarvingHurts()
        {
            using (new World())
            {
                var stats = Logic.Get<PlayerStatsModule>();
                var player = SpawnPlayer();
                // Before the tutorial ends, a 15 second frame leaves hunger untouched at 100.
                Engine.RunFrame(15f);
                Assert.Equal(100f, stats.GetHunger());

                FinishTutorial();
                // After it, one 15 second tick takes 1 from hunger and 1 from thirst and leaves
                // health at 100.
                Engine.RunFrame(15f);
                Assert.Equal(new[] { 99f, 99f, 100f }, new[] { stats.GetHunger(), stats.GetThirst(), stats.GetHealth() });

                // Hunger at 99 minus 99 reaches 0, so the next 10 second frame costs health: 100
                // becomes 99.
                stats.AddHunger(-99);
                Engine.RunFrame(10f);
                Assert.Equal(99f, stats.GetHealth());
                Assert.Equal(4f, player.GetComponent<Animator>().GetFloat(AnimatorHashes.MoveSpeed));
                Assert.Equal(1f, player.GetComponent<Animator>().GetFloat(AnimatorHashes.AttackSpeed));
            }
        }

        [Fact]
        public void HungerAndThirst_StopAtZero_AndSayTheyDid()
        {
            using (new World())
            {
                var stats = Logic.Get<PlayerStatsModule>();
                var starved = 0;
                var dehydrated = 0;
                // The handlers count calls, so the asserts check how often each event fired.
                stats.OnStarved += () => starved++;
                stats.OnDehydrated += () => dehydrated++;

                // 100 minus 150 clamps hunger at 0 and raises OnStarved once; 100 minus 99 leaves
                // thirst at 1, so OnDehydrated stays silent.
                stats.AddHunger(-150);
                stats.AddThirst(-99);

                Assert.Equal(0f, stats.GetHunger());
                Assert.Equal(1f, stats.GetThirst());
                Assert.True(stats.IsStarved() && !stats.IsDehydrated());
                Assert.Equal(1, starved);
                Assert.Equal(0, dehydrated);
            }
        }

        [Fact]
        public void Eating_RaisesTheVitalsUpTo100_AndWaterLeavesAFlask()
        {
            using (new World())
            {
                var stats = Logic.Get<PlayerStatsModule>();
                var inventory = Logic.Get<PlayerInventoryModule>();
                // Hunger drops to 70 and thirst to 90, leaving room for the food to show its
                // effect.
                stats.AddHunger(-30);
                stats.AddThirst(-10);
                inventory.Add("food_berries", 2);
                inventory.Add("food_water", 1);

                // Slot 0 holds the berries and slot 1 the water, in the order they were added;
                // each call uses one item from that slot.
                stats.UseConsumables(PlayerInventoryModule.PlayerInventoryId, 0);
                stats.UseConsumables(PlayerInventoryModule.PlayerInventoryId, 1);

                // One berry lifts hunger from 70 to 80 and the water takes thirst from 90 to 100;
                // the second berry stays, the water becomes res_empty_flask, and one Use of
                // food_berries is recorded.
                Assert.Equal(new[] { 80f, 100f, 100f }, new[] { stats.GetHunger(), stats.GetThirst(), stats.GetHealth() });
                Assert.Equal(1, inventory.Count("food_berries"));
                Assert.Equal(0, inventory.Count("food_water"));
                Assert.Equal(1, inventory.Count("res_empty_flask"));
                Assert.Equal(1, Logic.Get<StatisticModule>().GetStatisticCount(ActionType.Use, "food_berries"));
            }
        }

        [Fact]
        public void DeadlyDamage_RegistersTheDeath_SavesAndShowsTheDeadPopUp()
        {
            using (var world = new World())
            {
                FinishTutorial();
                Logic.Get<IslandObjectsModule>().EnterIsland("ForestIsland");
                var player = SpawnPlayer();
                var playerStats = player.GetComponent<SharedLogicPlayerStats>();
                var died = false;
                playerStats.OnDie.AddListener(() => died = true);

                // 150 damage kills the player now that the tutorial is over.
                playerStats.ProceedDamage(150f, null);

                // The death info holds the island, the position (1, 2, 3) and NotFinished, which a
                // respawn choice later clears.
                var death = Logic.Get<IslandObjectsModule>().GetDieInfo();
                Assert.Equal("ForestIsland", death.IslandName);
                Assert.Equal(player.transform.position, death.DieCoords.ToVector3());
                Assert.True(death.NotFinished);
                Assert.True(died && playerStats.IsDied());
                // The module's health already reads 100 again while the component reports IsDied;
                // save.bin is written to the world's data folder, the DeadPopUp shows and the
                // StatsTicker is off.
                Assert.Equal(100f, Logic.Get<PlayerStatsModule>().GetHealth());
                Assert.True(File.Exists(Path.Combine(world.DataPath, "save.bin")));
                Assert.True(Windows.Instance.Get<DeadPopUp>().gameObject.activeSelf);
                Assert.False(player.GetComponent<StatsTicker>().enabled);
            }
        }

        [Fact]
        public void BeforeTheTutorialEnds_DamageLeaves20Health()
        {
            using (new World())
            {
                var stats = Logic.Get<PlayerStatsModule>();
                // Before the tutorial, 150 damage does not kill: ProceedDamage returns false and
                // health is held at 20.
                Assert.False(stats.ProceedDamage(150f));
                Assert.Equal(20f, stats.GetHealth());
            }
        }

        /// <summary>
        /// The free row keeps the single starting black mark; the buy row spends it and ends with
        /// none.
        /// </summary>
        [Theory]
        [InlineData("_freeButton", 1)]
        [InlineData("_buyButton", 0)]
        public void DeadPopUp_TheFreeRespawnGoesOnWhenTheAdFails_TheOtherSpendsABlackMark_BothReloadTheIsland(string button, int marksLeft)
        {
            using (new World())
            {
                FinishTutorial();
                Logic.Get<IslandObjectsModule>().EnterIsland("ForestIsland");
                SpawnPlayer().GetComponent<SharedLogicPlayerStats>().ProceedDamage(150f, null);
                var popUp = Windows.Instance.Get<DeadPopUp>();
                // Eight frames give the pop-up time to fill its texts.
                World.Frames(8);
                Assert.Equal("Black marks: 1", Fields.Get<TextMeshProUGUI>(popUp, "_amountOfMarksText").text);
                // The timer starts at ten minutes; 09:59 is allowed in case a second passes before
                // the read.
                Assert.Matches("^00:(10:00|09:59)$", Fields.Get<TextMeshProUGUI>(popUp, "_timerText").text);

                // The button is read from the pop-up's private field of that name and tapped
                // through the HUD controls.
                Controls.Hud.Tap(Fields.Get<Button>(popUp, button).gameObject);

                // After either choice the death is finished or gone; a null die info counts as
                // finished through ?? false.
                Assert.False(Logic.Get<IslandObjectsModule>().GetDieInfo()?.NotFinished ?? false);
                Assert.Equal(marksLeft, Logic.Get<BlackMarkModule>().GetMarksAmount());
                Assert.Equal(SceneNames.LoadingScene, SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void DeadPopUp_WithNoBlackMarks_BuyOpensTheirPanel_WhoseCloseLeadsBackToTheFreeRespawn()
        {
            using (new World())
            {
                FinishTutorial();
                // Spending the one starting mark leaves none for the buy button.
                Logic.Get<BlackMarkModule>().SpendMarks(1);
                Logic.Get<IslandObjectsModule>().EnterIsland("ForestIsland");
                SpawnPlayer().GetComponent<SharedLogicPlayerStats>().ProceedDamage(150f, null);
                var popUp = Windows.Instance.Get<DeadPopUp>();
                World.Frames(30);

                // With no marks the buy button opens the BlackMarkPanel; 30 frames let it open.
                Controls.Hud.Tap(Fields.Get<Button>(popUp, "_buyButton").gameObject);
                World.Frames(30);
                var panel = Windows.Instance.Get<BlackMarkPanel>();
                Assert.True(panel.gameObject.activeSelf);
                // The close button is found by path under the panel; once it hides, the free
                // button still reaches the loading scene.
                Controls.Hud.Tap(Tests.WorldMap.Scene.Find(panel.gameObject, "Panel/Close").gameObject);
                World.Frames(30);
                Assert.False(panel.gameObject.activeSelf);
                Controls.Hud.Tap(Fields.Get<Button>(popUp, "_freeButton").gameObject);

                Assert.Equal(SceneNames.LoadingScene, SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void AnUnfinishedDeath_OnTheNextStart_LeavesACorpseWithAllThePlayerCarried_ForTenMinutes()
        {
            using (new World())
            using (var clock = new SyncedClock())
            {
                // A standalone shared logic, not the singleton, plays a first session that dies on
                // ForestIsland at (1, 1, 1) carrying five wood and an equipped spear.
                var logic = ConcreteSLCreater.CreateNewSharedLogic();
                logic.Get<PlayerInventoryModule>().Add("res_wood", 5);
                logic.Get<PlayerInventoryModule>().Add("weapon_spear_wood", 1);
                logic.Get<EquipmentModule>().EquipWeapon(PlayerInventoryModule.PlayerInventoryId, 1);
                logic.Get<IslandObjectsModule>().EnterIsland("ForestIsland");
                logic.Get<IslandObjectsModule>().RegisterDeath(SharedVector3.FromVector(Vector3.one));
                // The state is serialized and a second logic built from it, which is how the next
                // start sees the unfinished death.
                logic.UpdateSerializedState();

                logic = ConcreteSLCreater.CreateNewSharedLogic(logic.SerialisedState);
                var islands = logic.Get<IslandObjectsModule>();
                var death = islands.GetDieInfo();
                // Loading finishes the death: the storage named by InventoryId holds the wood (5)
                // then the spear, the player's wood is gone, and the attack stat reads 5.
                Assert.False(death.NotFinished);
                var corpse = logic.Get<StoragesModule>().GetAllElements(death.InventoryId);
                Assert.Equal(new[] { "res_wood", "weapon_spear_wood" }, corpse.ConvertAll(s => s.ItemId));
                Assert.Equal(5, corpse[0].Count);
                Assert.Equal(0, logic.Get<PlayerInventoryModule>().Count("res_wood"));
                Assert.Equal(5f, logic.Get<EquipmentModule>().GetAttackStat());
                // The corpse lives ten minutes, 599 or 600 seconds depending on how much of the
                // first second has passed.
                Assert.InRange(islands.GetSecondsForCorpAlive(), 599, 600);

                // The synced clock jumps past the island reset time, so no corpse time is left and
                // CheckCorp clears the death info and deletes the storage.
                clock.Advance(IslandObjectsModule.IslandResetTime + 1000);
                Assert.Equal(0, islands.GetSecondsForCorpAlive());
                islands.CheckCorp();
                Assert.Null(islands.GetDieInfo());
                Assert.False(logic.Get<StoragesModule>().Contains(death.InventoryId));
            }
        }

        [Fact]
        public void TypingAName_StoresIt_AndTheLabelShowsIt()
        {
            using (new World())
            {
                // Both objects are made inactive by Fields.Component and get ChangeName before
                // activation; once active, the label shows the default name User.
                var input = Fields.Component<TMP_InputField>("NameInput");
                input.gameObject.AddComponent<ChangeName>();
                var label = Fields.Component<TextMeshProUGUI>("NameLabel");
                label.gameObject.AddComponent<ChangeName>();
                input.gameObject.SetActive(true);
                label.gameObject.SetActive(true);
                Assert.Equal("User", label.text);

                // Assigning the text alone carries the new name to PlayerStatsModule and to the
                // label.
                input.text = "Ivan";

                Assert.Equal("Ivan", Logic.Get<PlayerStatsModule>().GetName());
                Assert.Equal("Ivan", label.text);
            }
        }

        [Fact]
        public void TheName_OutlivesALevelUpAndADeath()
        {
            using (new World())
            {
                var stats = Logic.Get<PlayerStatsModule>();
                FinishTutorial();
                stats.ChangeName("Ivan");
                // Hunger drops to 50 so the level-up's refill to 100 can be seen; 100 XP takes
                // level 1 to 2.
                stats.AddHunger(-50);

                Logic.Get<ExperienceModule>().AddExp(100);
                Assert.Equal(100f, stats.GetHunger());
                // Lethal damage after the tutorial follows; the name must come through both events
                // unchanged.
                stats.ProceedDamage(150f);

                Assert.Equal("Ivan", stats.GetName());
            }
        }
    }
}
