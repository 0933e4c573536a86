using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using Core.Building;
using Core.Character.InputSpace;
using Core.Environments;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Inventory;
using Tests.Controls;
using Tests.Inventory;
using Tutorial;
using UnityEngine;
using System.Linq;
using Xunit;

namespace Tests.TutorialFlow
{
    /// <summary>The tutorial's steps, each reached from the saved step and led on by what the player does.</summary>
    public class TutorialFlowTests
    {
        private static SimpleUI.SimpleUI Ui => SimpleUI.SimpleUI.Instance;

        private static T Module<T>() where T : class, SharedLogic.Core.ISharedModule => UnitySharedLogic.Instance.SharedLogic.Get<T>();

        [Fact]
        public void SavedStep_IsWhereTheTutorialResumes_WithItsGuidance()
        {
            using (new World())
            using (var tutor = new Tutor(TutorialStep.EyeСontrol, Vector3.zero))
            {
                Assert.Equal(TutorialStep.EyeСontrol, Tutor.Step);
                Assert.True(tutor.Hud.TutorEyeHole.activeSelf);
                Assert.True(PlayerInput.IsLockMove);
                Assert.False(tutor.Find("Joystick").activeSelf);
                Assert.False(tutor.Find("Craft").GetComponent<UnityEngine.UI.Image>().enabled);
                Assert.Equal(GameLocalization.Localize("tutorial_look"), tutor.Manager.GetTutMessageManager()
                    .GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text);
            }
        }

        [Theory]
        [InlineData(TutorialStep.Completed, "HomeLocation")]
        [InlineData(TutorialStep.EyeСontrol, "ForestIsland")]
        public void Tutorial_WhenCompletedOrAwayFromHome_RemovesItself(TutorialStep step, string scene)
        {
            using (new World())
            using (var tutor = new Tutor(step, Vector3.zero, scene))
            {
                Assert.True(tutor.Manager == null);
                Assert.Equal(step, Tutor.Step);
                Assert.False(tutor.Hud.TutorEyeHole.activeSelf);
            }
        }

        [Fact]
        public void ChangeStep_SavesTheStep_AndRaisesThatStepsBorders()
        {
            using (new World())
            using (var tutor = new Tutor(TutorialStep.EyeСontrol, Vector3.zero))
            {
                var border = tutor.Scene.transform.GetChild(0).gameObject;
                var borders = tutor.Scene.GetComponent<BorderManager>();

                tutor.Manager.ChangeStep(TutorialStep.OpenShop);
                Assert.Equal(TutorialStep.OpenShop, Tutor.Step);
                Assert.True(border.activeSelf);
                Assert.Same(tutor.Scene.transform.GetChild(1).GetChild(0), borders.GetSpawnPoint(TutorialStep.OpenShop));
                Assert.Null(borders.GetSpawnPoint(TutorialStep.Chop));

                tutor.Manager.ChangeStep(TutorialStep.OpenMailItems);
                Assert.False(border.activeSelf);
            }
        }

        [Fact]
        public void LookingAround_ThenMoving_LeadsToTheChest()
        {
            using (new World())
            using (var tutor = new Tutor(TutorialStep.EyeСontrol, Vector3.zero))
            {
                var message = Fields.Child<TMPro.TextMeshProUGUI>(tutor.Manager.GetTutMessageManager(), "Text");
                Assert.Equal("Swipe the screen to look around.", message.text);
                var onThePad = new Vector2(1300, 700);
                Hud.Finger(onThePad);
                for (var i = 0; i < 8 && Tutor.Step == TutorialStep.EyeСontrol; i++)
                {
                    onThePad.x += 20;
                    Hud.Finger(onThePad, TouchPhase.Moved);
                }

                Hud.Finger(onThePad, TouchPhase.Ended);

                Assert.Equal(TutorialStep.MoveControl, Tutor.Step);
                Assert.False(PlayerInput.IsLockMove);
                Assert.True(tutor.Hud.TutorMoveHole.activeSelf);

                var stick = Hud.Centre(tutor.Hud.Joystick.transform);
                Hud.Finger(stick);
                Hud.Finger(stick + new Vector2(0, 80), TouchPhase.Moved);
                World.Frames(25);
                Assert.Equal(TutorialStep.MoveControl, Tutor.Step);
                World.Frames(10);
                Assert.Equal(TutorialStep.MoveControlToChest, Tutor.Step);
            }
        }

        [Fact]
        public void AtTheChest_OpeningItTakingAllAndClosingIt_LeadsToTheInventory()
        {
            using (new World())
            using (var tutor = new Tutor(TutorialStep.MoveControlToChest, Vector3.zero))
            {
                var chest = Object.FindObjectOfType<BoxInteraction>();
                World.Frames(1);
                Assert.Equal(TutorialStep.MoveControlToChest, Tutor.Step);

                tutor.Player.transform.position = new Vector3(0, 0, 7);
                World.Frames(1);
                Assert.Equal(TutorialStep.OpenContainer, Tutor.Step);
                Assert.True(PlayerInput.IsLockMove);

                tutor.Player.transform.position = Vector3.zero;
                World.Frames(1);
                Assert.Equal(TutorialStep.MoveControlToChest, Tutor.Step);

                tutor.Player.transform.position = new Vector3(0, 0, 7);
                World.Frames(1);
                chest.Run(tutor.Player);
                World.Frames(70);
                Assert.Equal(TutorialStep.GetItemsFromContainer, Tutor.Step);
                Assert.True(Ui.Get<ModalBlockerUI>().gameObject.activeSelf);

                Module<StoragesModule>().TakeAllFromToPlayerInventory(chest.Id);
                World.Frames(1);
                Assert.Equal(TutorialStep.CloseContainer, Tutor.Step);
                Assert.Equal(1, Module<PlayerInventoryModule>().Count("weapon_spear_wood"));

                Ui.Hide<InventoryView>();
                World.Frames(2);
                Assert.Equal(TutorialStep.OpenInvetory, Tutor.Step);
                Assert.Equal(TutorialStep.OpenInvetory, tutor.State);
            }
        }

        [Fact]
        public void OpeningTheInventoryWithTheDoll_DraggingTheSpearToTheDoll_ThenClosingIt_LeadsToGathering()
        {
            using (new World())
            using (new Tutor(TutorialStep.OpenInvetory, Vector3.zero))
            {
                Assert.True(Ui.Get<ModalBlockerUI>().gameObject.activeSelf);
                Module<StoragesModule>().Add(PlayerInventoryModule.PlayerInventoryId, "weapon_spear_wood", 1);

                var view = Ui.GetOrCreate<InventoryView>();
                view.ShowWtihPlayerDoll();
                World.Frames(1);
                Assert.Equal(TutorialStep.ItemsEquiping, Tutor.Step);

                var spear = InventoryViewTests.Cells(view, "Pocket").First(c => c.Item?.Id == "weapon_spear_wood");
                DragAndDropTests.Drag(spear, view.GetComponentsInChildren<EquipmentSlot>().Single(s => s.name == "Weapon"));
                World.Frames(1);
                Assert.Equal(TutorialStep.CloseInventory, Tutor.Step);
                Ui.Hide<InventoryView>();
                World.Frames(1);
                Assert.Equal(TutorialStep.ResourceCollection, Tutor.Step);
            }
        }

        [Fact]
        public void PickingSomethingUp_LeadsToTheAxe()
        {
            using (new World())
            using (new Tutor(TutorialStep.ResourceCollection, Vector3.zero))
            {
                World.Frames(1);
                Assert.Equal(TutorialStep.ResourceCollection, Tutor.Step);

                PickupInteraction.OnTutorPickup();
                World.Frames(1);

                Assert.Equal(1, Tutor.Module.GetTutorialStepCounter(TutorialStep.ResourceCollection));
                Assert.Equal(TutorialStep.OpenCraftForAxe, Tutor.Step);
            }
        }

        [Fact]
        public void CraftingTheAxe_IsToppedUp_AndClosingCraftLeadsToChopping()
        {
            using (new World())
            using (new Tutor(TutorialStep.OpenCraftForAxe, Vector3.zero))
            {
                var inventory = Module<PlayerInventoryModule>();
                inventory.Add("res_wood", 1);

                Ui.Show<SimpleUI.Craft.CraftView>();
                World.Frames(1);
                Assert.Equal(TutorialStep.CraftAxe, Tutor.Step);
                Assert.Equal(3, inventory.Count("res_wood"));
                Assert.Equal(1, inventory.Count("res_stone"));
                Assert.Equal(2, inventory.Count("res_grass"));

                inventory.Add("tool_axe_stone", 1);
                World.Frames(1);
                Assert.Equal(TutorialStep.CloseCraftAfterAxe, Tutor.Step);

                Ui.Hide<SimpleUI.Craft.CraftView>();
                World.Frames(1);
                Assert.Equal(TutorialStep.Chop, Tutor.Step);
            }
        }

        [Fact]
        public void ChoppingTheTree_LeadsToTheFight_WithItsPirate_AndBeatingThePirateLeadsToTheShop()
        {
            using (new World())
            using (var tutor = new Tutor(TutorialStep.Chop, Vector3.zero))
            {
                var marks = GameObject.FindGameObjectsWithTag("TutorTarget");
                Assert.All(Object.FindObjectsOfType<TreeBreaker>(), palm => Assert.Contains(marks, t => t.transform.parent == palm.transform));
                Assert.NotNull(Object.FindObjectOfType<WayNotifier>());

                ChopInteraction.OnTutorChop();
                World.Frames(1);

                Assert.Equal(TutorialStep.War, Tutor.Step);
                var pirate = Object.FindObjectOfType<TutorIslandMob>();
                var place = tutor.Scene.GetComponent<TargetManager>().GetTargetObj("EnemySpawnPlace");
                Assert.Equal(place.transform.position, pirate.transform.position);
                pirate.Damage(100f, tutor.Player);
                World.Frames(1);
                Assert.Equal(TutorialStep.OpenShop, Tutor.Step);
            }
        }

        [Fact]
        public void OpeningTheShop_TakingTheMail_AndClosingIt_LeadsToBuilding()
        {
            using (new World())
            using (new Tutor(TutorialStep.OpenShop, Vector3.zero))
            {
                Ui.Show<ShopManagerUI>();
                World.Frames(1);
                Assert.Equal(TutorialStep.OpenMailItems, Tutor.Step);

                var mail = Module<MailStorageModule>();
                foreach (var item in mail.GetAllItems().ToArray())
                {
                    mail.RemoveItem(item);
                }

                Ui.Get<ShopManagerUI>().ShowContent(ShopManagerUI.ShopType.Mail);
                World.Frames(1);
                Assert.Equal(TutorialStep.CloseShop, Tutor.Step);

                Ui.Hide<ShopManagerUI>();
                World.Frames(1);
                Assert.Equal(TutorialStep.Build, Tutor.Step);
            }
        }

        private static string Message(Tutor tutor)
        {
            return tutor.Manager.GetTutMessageManager().GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text;
        }

        [Fact]
        public void BuildModeOpenedAtTheSite_FourFoundationsBuilt_AndBuildModeClosed_LeadToTheBox()
        {
            using (new World())
            using (var tutor = new Tutor(TutorialStep.Build, new Vector3(0, 0, -7)))
            {
                tutor.Site.ClickBuildButton();
                Assert.Equal(GameLocalization.Localize("tutorial_found_building"), Message(tutor));
                Hud.Tap(tutor.Site.Child("Foundation"));
                for (var i = 0; i < 4; i++)
                {
                    BuildUnit.OnTutorBuild();
                }

                World.Frames(1);
                Assert.Equal(GameLocalization.Localize("tutorial_close_building"), Message(tutor));
                tutor.Site.ClickBuildButton();
                Assert.Equal(TutorialStep.OpenCraftForBox, Tutor.Step);
            }
        }

        [Fact]
        public void CraftingTheBox_IsToppedUp_AndClosingCraftLeadsToPlacingIt()
        {
            using (new World())
            using (new Tutor(TutorialStep.OpenCraftForBox, Vector3.zero))
            {
                var inventory = Module<PlayerInventoryModule>();
                Ui.Show<SimpleUI.Craft.CraftView>();
                World.Frames(1);
                Assert.Equal(TutorialStep.CraftBox, Tutor.Step);
                Assert.Equal(5, inventory.Count("res_wood"));

                inventory.Add("furniture_box_wood", 1);
                World.Frames(1);
                Assert.Equal(TutorialStep.CloseCraftAfterBox, Tutor.Step);

                Ui.Hide<SimpleUI.Craft.CraftView>();
                World.Frames(1);
                Assert.Equal(TutorialStep.BuildChest, Tutor.Step);
            }
        }

        [Fact]
        public void ChoosingTheBoxInBuildMode_PlacingIt_AndClosingBuildMode_LeadToAutoHarvest()
        {
            using (new World())
            using (var tutor = new Tutor(TutorialStep.BuildChest, Vector3.zero))
            {
                Assert.Equal(1, Module<PlayerInventoryModule>().Count("furniture_box_wood"));
                tutor.Site.ClickBuildButton();
                Hud.Tap(tutor.Site.Child("FurnTab"));
                Assert.Equal(GameLocalization.Localize("tutorial_building_furniture_choose"), Message(tutor));
                Hud.Tap(tutor.Site.Child("Box"));
                Assert.Equal(GameLocalization.Localize("tutorial_box_building"), Message(tutor));

                FurnUnit.OnTutorBuild();
                World.Frames(1);
                Assert.Equal(GameLocalization.Localize("tutorial_close_building_box"), Message(tutor));
                Assert.Equal(TutorialStep.BuildChest, Tutor.Step);
                tutor.Site.ClickBuildButton();
                Assert.Equal(TutorialStep.AutoHarvest, Tutor.Step);
            }
        }

        [Fact]
        public void ThreeHarvestsWithAutoHarvest_CompleteTheTutorial()
        {
            using (new World())
            using (var tutor = new Tutor(TutorialStep.AutoHarvest, Vector3.zero))
            {
                var harvester = tutor.Player.GetComponentInChildren<PlayerAutoHarvester>(true);
                harvester.enabled = true;
                ChopInteraction.OnTutorChop();
                PickupInteraction.OnTutorPickup();
                World.Frames(1);
                Assert.Equal(TutorialStep.AutoHarvest, Tutor.Step);

                ChopInteraction.OnTutorChop();
                World.Frames(1);

                Assert.Equal(TutorialStep.Completed, Tutor.Step);
                Assert.True(Tutor.Module.IsTutorialCompleted());
                Assert.False(harvester.enabled);
                Assert.True(tutor.Manager == null);
            }
        }

        [Fact]
        public void CompletingTheTutorial_WithoutHavingOpenedTheShop_RaisesNoError()
        {
            using (new World())
            using (var tutor = new Tutor(TutorialStep.AutoHarvest, Vector3.zero))
            using (var log = new ErrorLog())
            {
                tutor.Manager.ChangeStep(TutorialStep.Completed);
                World.Frames(1);

                Assert.True(tutor.Manager == null);
                Assert.Empty(log.Errors);
            }
        }
    }
}
