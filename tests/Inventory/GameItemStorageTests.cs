/*
 * Exercises GameItemStorage directly, without a World, by creating storages of fixed capacity and
 * seeding slots with SetAt. Counts flattens the slot counts into an array so a whole layout can be
 * compared in one assert. The tests cover stacking on add, the order of removal across stacks and
 * tools, and stack splitting, including the exceptions thrown on bad input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using Xunit;

namespace Tests.Inventory
{
    /// <summary>A storage of slots adds with stacking, removes the worst items first and splits stacks.</summary>
    public class GameItemStorageTests
    {
        private static int[] Counts(GameItemStorage storage)
        {
            // Count is cast to int so the arrays compare with int literals; an empty slot reads as
            // 0.
            return storage.Stacks.Select(s => (int)s.Count).ToArray();
        }

        [Fact]
        public void Add_TopsUpStacksOfTheItemFirst_ThenFillsEmptySlots_AndReportsWhatFitted()
        {
            var storage = GameItemStorage.CreateByCapacity(3);
            storage.SetAt(1, "res_wood", 15);
            var added = new List<string>();
            var changes = 0;
            storage.OnItemAdd += (id, count) => added.Add(id + ":" + count);
            storage.OnStorageChange += () => changes++;

            // The 10 wood first top up slot 1 from 15 to 20, and only the 5 left over go into slot
            // 0, which shows a stack size of 20 for wood.
            Assert.Equal(10, storage.Add("res_wood", 10, 0));
            Assert.Equal(new[] { 5, 20, 0 }, Counts(storage));

            // Of 50 more, 15 fill slot 0 and 20 fill slot 2. So 35 fit, and the return value is
            // that count, not the amount requested.
            Assert.Equal(35, storage.Add("res_wood", 50, 0));
            Assert.Equal(new[] { 20, 20, 20 }, Counts(storage));
            Assert.Equal(0, storage.Add("res_wood", 1, 0));
            // Events fire only for adds that placed something. The third add returned 0 and raised
            // neither event, so three adds give two changes.
            Assert.Equal(new[] { "res_wood:10", "res_wood:35" }, added);
            Assert.Equal(2, changes);
            Assert.Equal(0, storage.FreeCountFor("res_wood"));
            // With every slot taken, -1 signals that no free slot is left.
            Assert.Equal(-1, storage.GetFreeStackIndex());
            Assert.Throws<ArgumentException>(() => storage.Add("no_such_item", 1, 0));
        }

        [Fact]
        public void Add_PutsEachToolInItsOwnSlot_WithTheDurabilityScaled()
        {
            var storage = GameItemStorage.CreateByCapacity(4);

            // Tools never stack, so each of the 2 axes takes its own slot. The factor 0.5 gives
            // durability 30, which implies 60 for a fresh axe.
            Assert.Equal(2, storage.Add("tool_axe_stone", 2, 0, 0.5f));

            Assert.Equal(new[] { 1, 1, 0, 0 }, Counts(storage));
            Assert.Equal(30, storage.GetAt(0).Durability);
            Assert.Equal(30, storage.GetAt(1).Durability);
            Assert.Equal(2, storage.GetFreeStacksCount());
        }

        [Fact]
        public void Remove_TakesAcrossStacks_AndTheMostWornToolsFirst()
        {
            var storage = GameItemStorage.CreateByCapacity(5);
            storage.SetAt(0, "res_stone", 20);
            storage.SetAt(1, "res_stone", 6);
            storage.SetAt(2, "tool_axe_stone", 1, 0, 50);
            storage.SetAt(3, "tool_axe_stone", 1, 0, 12);
            storage.SetAt(4, "tool_axe_stone", 1, 0, 31);

            // The 22 stones take all 20 from slot 0 and 2 from slot 1, leaving 4.
            storage.Remove("res_stone", 22);
            // The axes with durability 12 and 31 go first, leaving the one with 50.
            storage.Remove("tool_axe_stone", 2);

            Assert.Equal(4, storage.Count("res_stone"));
            Assert.Equal(1, storage.Count("tool_axe_stone"));
            Assert.Equal(50, storage.GetAt(2).Durability);
            // Only 4 stones remain, so asking for 5 throws instead of removing part of the amount.
            Assert.Throws<ArgumentOutOfRangeException>(() => storage.Remove("res_stone", 5));
        }

        [Fact]
        public void Separate_MovesHalfTheStackToAFreeSlot()
        {
            var storage = GameItemStorage.CreateByCapacity(3);
            storage.SetAt(1, "res_wood", 7);
            storage.SetAt(2, "res_stone", 1);

            // Of the 7 wood, 3 move to the first free slot, slot 0, and 4 stay, so an odd count
            // keeps the larger half in place.
            storage.Separate(1);

            Assert.Equal(new[] { 3, 4, 1 }, Counts(storage));
            Assert.Equal("res_wood", storage.GetAt(0).ItemId);
            // No slot is free now, so a second split throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => storage.Separate(1));
            storage.RemoveAt(0);
            // Slot 0 is free again, but slot 2 holds a single stone, and splitting it throws as
            // well.
            Assert.Throws<ArgumentOutOfRangeException>(() => storage.Separate(2));
        }
    }
}
