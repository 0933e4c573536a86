/*
 * Tests EquipmentModule: moving weapons, armor, bags and the fast-usage slot in and out of the
 * player inventory, and the attack, attack speed, player speed and armor stats it recomputes.
 * Equipment is also a storage under EquipmentModule.EquipModuleStorageIndex, with EquipKeys.Length
 * slots indexed by EquipType, so plain storage swaps equip items too. Other tests follow weapon
 * wear, drinking from the fast slot through the HUD button, and how a bag widens the inventory.
 */
using System;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SimpleUI;
using TMPro;
using UnityEngine.UI;
using Xunit;

#pragma warning disable CS0618 // the game itself still calls the inventory's obsolete members

namespace Tests.Equipment
{
    public class EquipmentTests
    {
        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        /// <summary>
        /// Returns the stats in a fixed order (attack, attack speed, player speed, armor), so a
        /// test can compare all four at once.
        /// </summary>
        private static float[] Stats(EquipmentModule equipment)
        {
            return new[] { equipment.GetAttackStat(), equipment.GetAttackSpeedStat(), equipment.GetPlayerSpeedStat(), equipment.GetArmorStat() };
        }

        [Fact]
        public void EquippingAWeaponAndArmor_TakesThemFromTheInventoryAndRecomputesTheStats()
        {
            using (new World())
            {
                var inventory = Logic.Get<PlayerInventoryModule>();
                var equipment = Logic.Get<EquipmentModule>();
                var events = 0;
                // Both events count into one variable; one of each fires, so the total is 2.
                equipment.OnWeaponChange += () => events++;
                equipment.OnArmorChange += () => events++;
                inventory.Add("weapon_spear_wood", 1);
                inventory.Add("armor_boots_leather", 1);

                // The spear is in inventory slot 0 and the boots in slot 1, in the order they were
                // added; equipping takes each out of its slot.
                equipment.EquipWeapon(PlayerInventoryModule.PlayerInventoryId, 0);
                equipment.EquipArmor(PlayerInventoryModule.PlayerInventoryId, 1, EquipType.boots);

                Assert.True(equipment.IsWeaponEquiped("weapon_spear_wood"));
                Assert.Equal("armor_boots_leather", equipment.GetInfo().GetEquip(EquipType.boots).ItemId);
                Assert.True(inventory.GetAt(0).IsEmpty() && inventory.GetAt(1).IsEmpty());
                // Against the bare-hand stats of 5, 1, 80, 0, the spear and boots give attack 14,
                // player speed 85 and armor 1.
                Assert.Equal(new[] { 14f, 1f, 85f, 1f }, Stats(equipment));
                Assert.Equal(2, events);
                Assert.Equal(1, Logic.Get<StatisticModule>().GetStatisticCount(ActionType.Equip, "armor_boots_leather"));
            }
        }

        [Fact]
        public void TheHandCountsWithoutAWeapon_AndLoadingOrTakingGearOffRecomputesTheStats()
        {
            using (new World())
            {
                var equipment = Logic.Get<EquipmentModule>();
                // With nothing equipped, the hand stats are 5, 1, 80, 0.
                Assert.Equal(new[] { 5f, 1f, 80f, 0f }, Stats(equipment));
                Logic.Get<PlayerInventoryModule>().Add("tool_axe_stone", 1);
                Logic.Get<PlayerInventoryModule>().Add("armor_shirt_leather", 1);
                equipment.EquipWeapon(PlayerInventoryModule.PlayerInventoryId, 0);
                equipment.EquipArmor(PlayerInventoryModule.PlayerInventoryId, 1, EquipType.shirt);

                // The loaded module recomputes the stats from saved state alone: the axe and shirt
                // give attack 8, attack speed 1/1.2 and armor 2 without any equip call.
                Logic.UpdateSerializedState();
                var loaded = ConcreteSLCreater.CreateNewSharedLogic(Logic.SerialisedState).Get<EquipmentModule>();
                Assert.Equal(new[] { 8f, 1f / 1.2f, 80f, 2f }, Stats(loaded));

                // Removing both items from the original module brings back the hand stats and sets
                // the weapon slot to EmptyWeapon.
                equipment.DeleteSlotitem(EquipType.weapon);
                equipment.DeleteSlotitem(EquipType.shirt);
                Assert.Equal(new[] { 5f, 1f, 80f, 0f }, Stats(equipment));
                Assert.True(equipment.IsWeaponEquiped(EquipmentModule.EmptyWeapon));
            }
        }

        [Fact]
        public void TheHudsFastUsageButton_DrinksFromTheFastSlotAndShowsWhatIsLeft()
        {
            using (new World())
            {
                var equipment = Logic.Get<EquipmentModule>();
                var stats = Logic.Get<PlayerStatsModule>();
                // Thirst is lowered first so that drinking has an effect.
                stats.AddThirst(-50);
                Logic.Get<PlayerInventoryModule>().Add("food_water", 3);
                // All three waters go into the fast slot, so the button's count reads 3.
                equipment.EquipFastUsageSlot(PlayerInventoryModule.PlayerInventoryId, 0);

                var view = Interactions.GameRig.Hud().GetComponentInChildren<FastUsageButton>();
                var button = view.GetComponent<Button>();
                var count = Fields.Get<TextMeshProUGUI>(view, "_countText");
                Assert.Equal("3", count.text);

                // One water is drunk: thirst reaches 90, the slot keeps 2 and the label follows;
                // with water left, the count and the button stay active.
                button.onClick.Invoke();

                Assert.Equal(90f, stats.GetThirst());
                Assert.Equal(2, equipment.GetInfo().GetEquip(EquipType.fastslot).Count);
                Assert.Equal("2", count.text);
                Assert.True(count.gameObject.activeSelf && button.enabled);
            }
        }

        [Fact]
        public void FastSlot_ParksTheWeaponWhenEmpty_ThenSwapsWithIt_AndTheStatsFollow()
        {
            using (new World())
            {
                var inventory = Logic.Get<PlayerInventoryModule>();
                var equipment = Logic.Get<EquipmentModule>();
                inventory.Add("weapon_spear_wood", 1);
                equipment.EquipWeapon(PlayerInventoryModule.PlayerInventoryId, 0);

                // With the fast slot empty the weapon moves into it and the hand is left empty, so
                // attack falls back to 5.
                equipment.UseFastUsageSlot();
                Assert.Equal("weapon_spear_wood", equipment.GetInfo().GetEquip(EquipType.fastslot).ItemId);
                Assert.True(equipment.GetInfo().GetEquip(EquipType.weapon).IsEmpty());
                Assert.Equal(5f, equipment.GetAttackStat());

                inventory.Add("tool_axe_stone", 1);
                // The axe takes the hand; using the fast slot now swaps the two, putting the spear
                // back with its attack of 14.
                equipment.EquipWeapon(PlayerInventoryModule.PlayerInventoryId, 0);
                equipment.UseFastUsageSlot();
                Assert.Equal("tool_axe_stone", equipment.GetInfo().GetEquip(EquipType.fastslot).ItemId);
                Assert.True(equipment.IsWeaponEquiped("weapon_spear_wood"));
                Assert.Equal(14f, equipment.GetAttackStat());
            }
        }

        [Fact]
        public void FastSlot_TakesOnlyToolsAndConsumables_AndTheLastWaterLeavesAFlask()
        {
            using (new World())
            {
                var inventory = Logic.Get<PlayerInventoryModule>();
                var equipment = Logic.Get<EquipmentModule>();
                inventory.Add("armor_helm_leather", 1);
                // A helm is neither a tool nor a consumable, so equipping it into the fast slot
                // throws, and so does swapping it there.
                Assert.ThrowsAny<Exception>(() => equipment.EquipFastUsageSlot(PlayerInventoryModule.PlayerInventoryId, 0));
                Assert.ThrowsAny<Exception>(() => equipment.SwapFastUsageSlot(PlayerInventoryModule.PlayerInventoryId, 0));

                Logic.Get<PlayerStatsModule>().AddThirst(-70);
                inventory.Add("food_water", 1);
                // The helm stays in slot 0, so the water lands in slot 1.
                equipment.EquipFastUsageSlot(PlayerInventoryModule.PlayerInventoryId, 1);
                // Drinking the only water empties the fast slot, brings thirst to 70 and puts an
                // empty flask in the inventory.
                equipment.UseFastUsageSlot();

                Assert.True(equipment.GetInfo().GetEquip(EquipType.fastslot).IsEmpty());
                Assert.Equal(70f, Logic.Get<PlayerStatsModule>().GetThirst());
                Assert.Equal(1, inventory.Count("res_empty_flask"));
            }
        }

        [Fact]
        public void Equipment_IsStorageOne_ItemsFromAChestCountAsGotOnce()
        {
            using (new World())
            {
                var storages = Logic.Get<StoragesModule>();
                var equipment = Logic.Get<EquipmentModule>();
                // A four-slot chest; the spear goes into its slot 0.
                var chest = storages.RegisterStorage(4);
                storages.Add(chest, "weapon_spear_wood", 1);

                // A plain storage swap into the weapon index equips the spear, and the storage has
                // as many slots as EquipKeys.
                storages.Swap(chest, EquipmentModule.EquipModuleStorageIndex, 0, (int)EquipType.weapon);
                Assert.True(equipment.IsWeaponEquiped("weapon_spear_wood"));
                Assert.Equal(1, storages.Count(EquipmentModule.EquipModuleStorageIndex, "weapon_spear_wood"));
                Assert.Equal(equipment.EquipKeys.Length, storages.GetAllElements(EquipmentModule.EquipModuleStorageIndex).Count);
                // Moving the spear on to the player inventory records one Get: an item from a
                // chest is counted once, not again for passing through equipment.
                storages.Swap(EquipmentModule.EquipModuleStorageIndex, PlayerInventoryModule.PlayerInventoryId, (int)EquipType.weapon, 0);
                Assert.Equal(1, Logic.Get<StatisticModule>().GetStatisticCount(ActionType.Get, "weapon_spear_wood"));

                // Writing 21 wood into the weapon slot is rejected with
                // ArgumentOutOfRangeException.
                Assert.Throws<ArgumentOutOfRangeException>(() => ((IStorage)equipment).SetAt((int)EquipType.weapon, "res_wood", 21));
            }
        }

        [Fact]
        public void UsingTheWeapon_WearsItOut_AndABrokenWeaponLeavesTheHand()
        {
            using (new World())
            {
                var equipment = Logic.Get<EquipmentModule>();
                string broken = null;
                equipment.OnSomethingBroken += id => broken = id;
                Logic.Get<PlayerInventoryModule>().Add("tool_axe_stone", 1);
                equipment.EquipWeapon(PlayerInventoryModule.PlayerInventoryId, 0);

                // One attack takes 1/60 of the axe's durability, so 59 more interactions break it.
                equipment.ProccedAttack();
                Assert.Equal(59f / 60f, equipment.GetMainWeaponDurabilityNormalized(), 4);

                equipment.ProceedInteract(59);
                // The break event passes the item id; the hand is emptied and attack returns to 5.
                Assert.Equal("tool_axe_stone", broken);
                Assert.True(equipment.GetInfo().GetEquip(EquipType.weapon).IsEmpty());
                Assert.Equal(5f, equipment.GetAttackStat());
            }
        }

        [Fact]
        public void ABag_WidensTheInventory_ButNotFromTheBagItself_NorLeavesWhileItHoldsItems()
        {
            using (new World())
            {
                var inventory = Logic.Get<PlayerInventoryModule>();
                var equipment = Logic.Get<EquipmentModule>();
                inventory.Add("bag_leather", 1);

                // The equipped bag adds five slots after the pocket slots, starting at index
                // PocketSize.
                equipment.EquipBug(PlayerInventoryModule.PlayerInventoryId, 0);
                Assert.True(equipment.IsBugEquiped("bag_leather"));
                Assert.Equal(PlayerInventoryModule.PocketSize + 5, inventory.GetMaxCapacity());

                // A second bag placed in the first bag slot cannot be equipped from there and
                // stays in place.
                inventory.SetAt(PlayerInventoryModule.PocketSize, "bag_leather", 1, 1);
                equipment.EquipBug(PlayerInventoryModule.PlayerInventoryId, PlayerInventoryModule.PocketSize);
                Assert.Equal("bag_leather", inventory.GetAt(PlayerInventoryModule.PocketSize).ItemId);

                // DeleteSlotitem does not take the bag off while its first slot holds an item.
                equipment.DeleteSlotitem(EquipType.bag);
                Assert.True(equipment.IsBugEquiped("bag_leather"));

                // The second bag moves into pocket slot 1, leaving the bag slots empty; after
                // EquipBug, slot 1 still holds a leather bag.
                Logic.Get<StoragesModule>().Swap(PlayerInventoryModule.PlayerInventoryId, PlayerInventoryModule.PlayerInventoryId, PlayerInventoryModule.PocketSize, 1);
                equipment.EquipBug(PlayerInventoryModule.PlayerInventoryId, 1);
                Assert.Equal("bag_leather", inventory.GetAt(1).ItemId);

                // With wood in the bag slot, EquipBug from slot 2 keeps the equipped bag, and the
                // wood is not moved.
                inventory.SetAt(PlayerInventoryModule.PocketSize, "res_wood", 1, 1);
                equipment.EquipBug(PlayerInventoryModule.PlayerInventoryId, 2);
                Assert.True(equipment.IsBugEquiped("bag_leather"));
                Assert.Equal("res_wood", inventory.GetAt(PlayerInventoryModule.PocketSize).ItemId);
            }
        }
    }
}
