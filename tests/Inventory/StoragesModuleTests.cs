/*
 * Checks StoragesModule's storage ids and the moves between storages, with the player storage as
 * the target. Storages made with RegisterStorage get ids from 2 upward, and freed ids are handed
 * out again. Swap is tried with matching items, which merge, and with different ones, which trade
 * places. TakeAllFromToPlayerInventory is run against a player storage with too little room.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Xunit;

namespace Tests.Inventory
{
    /// <summary>Storages by id (0 the player, 1 the equipment, 2+ chests), moves between them and "take all".</summary>
    public class StoragesModuleTests
    {
        private const int Player = PlayerInventoryModule.PlayerInventoryId;

        [Fact]
        public void RegisterStorage_GivesTheFirstFreeIdFromTwo_AndReusesAFreedOne()
        {
            using (new World())
            {
                var storages = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
                var first = storages.RegisterStorage(4);
                var second = storages.RegisterStorage(6);
                // The first free id is 2, and the next is 3.
                Assert.Equal(2, first);
                Assert.Equal(3, second);
                Assert.Equal(6, storages.GetAllElements(second).Count);

                storages.UnRegisterStorage(first);
                Assert.False(storages.Contains(first));
                // Id 2 is free again and is the lowest free id, so the next registration gets it
                // back even with a different capacity.
                Assert.Equal(first, storages.RegisterStorage(2));
            }
        }

        [Fact]
        public void Swap_MergesTheSameItemUpToTheStackSize_AndExchangesDifferentOnes()
        {
            using (new World())
            {
                var storages = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
                var chest = storages.RegisterStorage(3);
                storages.Add(chest, "res_wood", 15);
                // The chest holds 15 wood in slot 0 and, in slot 1, an axe at half durability, 30.
                storages.Add(chest, "tool_axe_stone", 1, 0, 0.5f);
                storages.Add(Player, "res_wood", 12);
                var changes = 0;
                storages.SubscribeToChange(() => changes++, Player);

                // Both slots hold wood, 15 + 12 = 27 in all, so the player slot fills to the stack
                // size of 20 and the other 7 stay in the chest.
                storages.Swap(chest, Player, 0, 0);
                Assert.Equal(20, storages.GetAt(Player, 0).Count);
                Assert.Equal(7, storages.GetAt(chest, 0).Count);

                // Different items trade places whole: the axe goes to player slot 0 and the 20
                // wood to chest slot 1, so the chest ends with 7 + 20 = 27 wood.
                storages.Swap(chest, Player, 1, 0);
                Assert.Equal("tool_axe_stone", storages.GetAt(Player, 0).ItemId);
                Assert.Equal(30, storages.GetAt(Player, 0).Durability);
                Assert.Equal("res_wood", storages.GetAt(chest, 1).ItemId);
                Assert.Equal(20, storages.GetAt(chest, 1).Count);
                Assert.Equal(27, storages.Count(chest, "res_wood"));
                // Each swap notifies the player storage's subscribers, so there are at least two
                // changes; the exact count is left open.
                Assert.True(changes >= 2);
            }
        }

        [Fact]
        public void TakeAll_MovesEverythingThatFitsIntoThePlayerInventory()
        {
            using (new World())
            {
                var core = UnitySharedLogic.Instance.SharedLogic;
                var storages = core.Get<StoragesModule>();
                var chest = storages.RegisterStorage(4);
                storages.Add(chest, "tool_pickaxe_stone", 1);
                storages.Add(chest, "res_stone", 30);
                // The 160 wood fill 8 of the player's 10 pocket slots, leaving 2 free.
                storages.Add(Player, "res_wood", 160);

                // The pickaxe takes one free slot and 20 stones take the other. The remaining 10
                // stones stay in the chest, so it is not emptied.
                storages.TakeAllFromToPlayerInventory(chest);

                Assert.Equal(1, storages.Count(Player, "tool_pickaxe_stone"));
                Assert.Equal(20, storages.Count(Player, "res_stone"));
                Assert.Equal(10, storages.Count(chest, "res_stone"));
                Assert.Equal(0, storages.Count(chest, "tool_pickaxe_stone"));
                Assert.False(storages.IsEmpty(chest));
            }
        }
    }
}
