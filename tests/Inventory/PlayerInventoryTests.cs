/*
 * Runs PlayerInventoryModule, EquipmentModule and ItemsUsingModule together on the player storage
 * inside a World. The bag test equips a bag with EquipBug to enlarge the player storage and checks
 * that the larger size and its contents survive a round trip through SerialisedState. It then
 * calls EquipBug again to take the bag off. The use test fills known slots, calls UseItem on each,
 * and checks the module each item acts on; CanUse is checked per item id, including an unknown
 * one.
 */
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Xunit;

namespace Tests.Inventory
{
    /// <summary>Pocket and bag slots, and the generic "use" of an inventory item.</summary>
    public class PlayerInventoryTests
    {
        private const int Player = PlayerInventoryModule.PlayerInventoryId;

        [Fact]
        public void Bag_AddsItsSlotsToThePockets_AndTakesThemAwayWhenRemoved()
        {
            using (new World())
            {
                var core = UnitySharedLogic.Instance.SharedLogic;
                var inventory = core.Get<PlayerInventoryModule>();
                var storages = core.Get<StoragesModule>();
                // With no bag, the player storage has exactly PocketSize elements.
                Assert.Equal(PlayerInventoryModule.PocketSize, inventory.GetAllElements().Count);

                inventory.Add("bag_leather", 1);
                // Slot 0 holds the bag just added. Equipping it grows the storage to 15 elements,
                // 5 of which belong to the bag.
                core.Get<EquipmentModule>().EquipBug(Player, 0);
                Assert.Equal(15, inventory.GetAllElements().Count);
#pragma warning disable CS0618 // the inventory window's query
                Assert.Equal(5, inventory.GetBagElements().Count);
#pragma warning restore CS0618
                // Of the 400 wood asked for, only 300 fit, 15 slots at 20 each. The return value
                // and the statistic both count just those 300.
                Assert.Equal(300, inventory.Add("res_wood", 400));
                Assert.Equal(300, storages.Count(Player, "res_wood"));
                Assert.Equal(300, core.Get<StatisticModule>().GetStatisticCount(ActionType.Get, "res_wood"));
                // The state is serialized first, so a new SharedLogic built from it shows the same
                // 15 slots and 300 wood.
                core.UpdateSerializedState();
                var loaded = ConcreteSLCreater.CreateNewSharedLogic(core.SerialisedState);
                Assert.Equal(15, loaded.Get<PlayerInventoryModule>().GetAllElements().Count);
                Assert.Equal(300, loaded.Get<StoragesModule>().Count(Player, "res_wood"));

                // The wood is removed before the second EquipBug call, which takes the bag off:
                // the storage shrinks back to PocketSize and the bag returns to slot 0.
                storages.Remove(Player, "res_wood", 300);
                core.Get<EquipmentModule>().EquipBug(Player, 0);
                Assert.Equal(PlayerInventoryModule.PocketSize, inventory.GetAllElements().Count);
                Assert.Equal("bag_leather", storages.GetAt(Player, 0).ItemId);
            }
        }

        [Fact]
        public void UseItem_EquipsGear_EatsFood_AndCashesCoinsMarksAndLootboxes()
        {
            using (new World())
            {
                var core = UnitySharedLogic.Instance.SharedLogic;
                var storages = core.Get<StoragesModule>();
                var use = core.Get<ItemsUsingModule>();
                var equipment = core.Get<EquipmentModule>().GetInfo();
                // Axe, boots and bag do not stack and fill slots 0-1, 2-3 and 4-5. Water, coins,
                // the mark and the lootbox stack in slots 6 to 9, which gives the slot list below.
                foreach (var id in new[] { "tool_axe_stone", "armor_boots_leather", "bag_leather", "food_water", "coins", "black_mark", "lootbox_chest_wood" })
                {
                    storages.Add(Player, id, 2);
                }

                var money = core.Get<MoneyModule>().GetMoneyAmount();
                var marks = core.Get<BlackMarkModule>().GetMarksAmount();
                var stats = core.Get<PlayerStatsModule>();
                stats.AddThirst(-50);
                var thirst = stats.GetThirst();
                foreach (var slot in new[] { 0, 2, 4, 6, 7, 8, 9 })
                {
                    // Each call uses one item from the given slot.
                    use.UseItem(Player, slot);
                }

                Assert.Equal("tool_axe_stone", equipment.GetEquip(EquipType.weapon).ItemId);
                Assert.Equal("armor_boots_leather", equipment.GetEquip(EquipType.boots).ItemId);
                Assert.Equal("bag_leather", equipment.GetEquip(EquipType.bag).ItemId);
                // Drinking one water leaves an empty flask, and thirst rises by 40.
                Assert.Equal(1, storages.Count(Player, "food_water"));
                Assert.Equal(1, storages.Count(Player, "res_empty_flask"));
                Assert.Equal(thirst + 40, stats.GetThirst());
                // One coin adds one unit of money and one mark adds one mark. The lootbox goes to
                // MailStorageModule instead of being opened.
                Assert.Equal(money + 1, core.Get<MoneyModule>().GetMoneyAmount());
                Assert.Equal(1, storages.Count(Player, "coins"));
                Assert.Equal(marks + 1, core.Get<BlackMarkModule>().GetMarksAmount());
                Assert.Equal(1, core.Get<MailStorageModule>().GetItemCountByID("lootbox_chest_wood"));
                Assert.Equal(1, storages.Count(Player, "lootbox_chest_wood"));
            }
        }

        [Theory]
        [InlineData("food_berries", true)]
        [InlineData("tool_axe_stone", true)]
        [InlineData("lootbox_chest_wood", true)]
        [InlineData("res_wood", false)]
        [InlineData("furniture_box_wood", false)]
        [InlineData("no_such_item", false)]
        public void CanUse_RefusesResourcesFurnitureAndUnknownItems(string id, bool usable)
        {
            using (new World())
            {
                Assert.Equal(usable, UnitySharedLogic.Instance.SharedLogic.Get<ItemsUsingModule>().CanUse(id));
            }
        }
    }
}
