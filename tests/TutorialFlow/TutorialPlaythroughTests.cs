using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using Core.Building;
using Core.Character.InputSpace;
using Core.Environments;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Craft;
using SimpleUI.Inventory;
using Tests.Controls;
using Tests.Inventory;
using Tutorial;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.TutorialFlow
{
    /// <summary>The first-session tutorial, played from a new save on the host's home island by touches only.</summary>
    public class TutorialPlaythroughTests
    {
        /// <summary>
        /// Looked up on every call, so each read sees the shared logic that is current.
        /// </summary>
        private static T Module<T>() where T : class, SharedLogic.Core.ISharedModule => UnitySharedLogic.Instance.SharedLogic.Get<T>();

        private static TutorialStep Step => Module<TutorialModule>().GetStep();

        private static SimpleUI.SimpleUI Ui => SimpleUI.SimpleUI.Instance;

        private static Transform Nearest<T>() where T : Component
        {
            // The closest object of that type to the player; First throws when there is none.
            return Object.FindObjectsOfType<T>().Select(c => c.transform).OrderBy(t => Vector3.Distance(t.position, Hands.Player.position)).First();
        }

        private static Vector3 Target(string name)
        {
            return Object.FindObjectOfType<TargetManager>().GetTargetObj(name).transform.position;
        }

        [Fact]
        public void ANewPlayer_PlaysTheTutorialThrough_FromLookingAroundToCompleted()
        {
            using (new World())
            using (var log = new ErrorLog())
            {
                World.Boot();
                // The first step is recorded by hand, then each announced step is added; the list
                // must end up as every TutorialStep once, in declared order.
                var steps = new List<TutorialStep> { Step };
                Module<TutorialModule>().OnSetStep += steps.Add;

                // The Shop is locked in the first step, its mail count too.
                Hands.Tap(Hands.Control("Shop"));
                // The shop view may not exist yet, which also counts as closed.
                Assert.False(Ui.Get<ShopManagerUI>()?.gameObject.activeSelf ?? false);

                // Look around, walk, and on to the start chest: open it, take all, close it.
                Hands.Look(Hands.Player.position + new Vector3(1, 0, 1));
                // The walk stops 3.5 units from the chest.
                Hands.WalkTo(Target("StartChest"), 3.5f);
                Hands.Look(Object.FindObjectOfType<BoxInteraction>().transform.position);
                Hands.Tap(Hands.Control("Interact"));
                Hands.Until(() => Step == TutorialStep.GetItemsFromContainer);
                var inventory = Ui.Get<InventoryView>();
                Hands.Tap(inventory.GetTakeAllBtnRect());
                Hands.Tap(inventory.GetCloseBtnRect());

                // The inventory: the spear dragged onto the doll.
                Hands.Tap(Hands.Control("Inventory"));
                var spear = InventoryViewTests.Cells(inventory, "Pocket").First(c => c.Item?.Id == "weapon_spear_wood");
                Hands.Drag(spear, inventory.GetComponentsInChildren<EquipmentSlot>().Single(s => s.name == "Weapon"));
                Hands.Tap(inventory.GetCloseBtnRect());

                // A bush picked up, once the view the tutorial leads to it is free again.
                Hands.Until(() => Hands.Player.GetComponent<PlayerInput>().GetLookTarget() == null);
                var bush = Nearest<PickupInteraction>();
                Hands.WalkTo(bush.position, 2f);
                Hands.Look(bush.position);
                Hands.Tap(Hands.Control("Interact"));
                Hands.Until(() => Step == TutorialStep.OpenCraftForAxe);

                // The axe crafted, and a palm chopped with it.
                Craft("tool_axe_stone");
                Hands.Until(() => Hands.Player.GetComponent<PlayerInput>().GetLookTarget() == null);
                var palm = Nearest<TreeBreaker>();
                Hands.WalkTo(palm.position, 2f);
                Hands.Look(palm.position);
                // Interact is held until the step moves on to War.
                Hands.Hold(Hands.Control("Interact"), () => Step == TutorialStep.War);

                // The pirate comes; the spear hits it until it falls.
                var pirate = Object.FindObjectOfType<TutorIslandMob>();
                // Attacks start only once the pirate is within 3 units.
                Hands.Until(() => Vector3.Distance(pirate.transform.position, Hands.Player.position) < 3);
                Hands.Hold(Hands.Control("Attack"), () => Step == TutorialStep.OpenShop);

                // The mail taken in the shop.
                Hands.Tap(Hands.Control("Shop"));
                var shop = Ui.Get<ShopManagerUI>();
                Hands.Tap(shop.GetShopContents().GetToggle(ShopManagerUI.ShopType.Mail));
                var mails = shop.GetShopContents().GetShopContent(ShopManagerUI.ShopType.Mail);
                // The first mail entry is tapped until the step leaves OpenMailItems, at most 10
                // times.
                for (var i = 0; i < 10 && Step == TutorialStep.OpenMailItems; i++)
                {
                    Hands.Tap(mails.GetChild(0).GetComponent<MailShopObject>().GetButton);
                }

                Hands.Tap(shop.BtnClose);

                // Four floors built at the site, each where the tutorial turns the view.
                Hands.WalkTo(Target("BuildingPlace_0"), 0.9f);
                OpenOrCloseBuilding();
                Hands.Tap(Hands.Control("Foundation"));
                for (var i = 0; i < 4; i++)
                {
                    Hands.UntilLookingAtTheTarget();
                    Hands.Tap(Hands.Control("Build"));
                }

                OpenOrCloseBuilding();

                // The box crafted and placed on a floor, then auto-harvest turned on.
                Craft("furniture_box_wood");
                OpenOrCloseBuilding();
                Hands.Tap(Hands.Control("FurnTab"));
                Hands.Tap(Hands.Control("Box"));
                Hands.UntilLookingAtTheTarget();
                Hands.Tap(Hands.Control("Build"));
                OpenOrCloseBuilding();
                Hands.Tap(Hands.Control("AutoHarvest"));

                // Exactly every step, each once and in order.
                Assert.Equal(Enum.GetValues(typeof(TutorialStep)).Cast<TutorialStep>(), steps);
                Assert.Null(Object.FindObjectOfType<TutorialManager>());
                Assert.True(Module<EquipmentModule>().IsWeaponEquiped("weapon_spear_wood"));
                Assert.Equal(1, Module<StatisticModule>().GetStatisticCount(ActionType.Craft, "tool_axe_stone"));
                Assert.Equal(1, Module<StatisticModule>().GetStatisticCount(ActionType.Craft, "furniture_box_wood"));
                Assert.True(pirate.Health <= 0);
                Assert.Empty(Module<MailStorageModule>().GetAllItems());
                // Only units named Floor are counted.
                Assert.Equal(4, GameObject.FindWithTag("BuildingSite").GetComponentsInChildren<BuildUnit>().Count(u => u.name.StartsWith("Floor")));
                var box = GameObject.FindGameObjectsWithTag("Furniture").Single();
                Assert.Equal("furniture_box_wood", box.GetComponent<FurnUnit>().GetID());
                Assert.True(Module<StoragesModule>().Contains(box.GetComponent<BoxInteraction>().Id));
                Assert.Empty(log.Errors);
            }
        }

        /// <summary>The craft window opened by its HUD button, the recipe and the craft button tapped, the craft's seconds
        /// waited and the window closed.</summary>
        private static void Craft(string product)
        {
            Hands.Tap(Hands.Control("Craft"));
            var craft = Ui.Get<CraftView>();
            Hands.Tap(craft.GetRectOf(product));
            Hands.Tap(craft.GetRectOfCraftButton());
            // Real time is waited as well, as a craft takes its seconds of the clock.
            Hands.Until(() => Module<StatisticModule>().GetStatisticCount(ActionType.Craft, product) > 0, true);
            Hands.Tap(craft.GetCloseButtonRect());
        }

        /// <summary>A tap on the building UI's button, and the 1.5 s its panels take to slide.</summary>
        private static void OpenOrCloseBuilding()
        {
            Hands.Tap(Hands.Control("Open"));
            // 45 frames at 30 a second are the 1.5 s.
            World.Frames(45);
        }
    }
}
