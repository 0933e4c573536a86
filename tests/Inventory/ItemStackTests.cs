/*
 * Tests GameItemsStack through the IGameItemStackInternal interface, whose setters Stack uses to
 * build an unfilled stack with an item and a durability. The tests cover filling and emptying by
 * count, the durability range and its round trip through Serializer, and CryptoData.OnCheatDetect
 * firing when the durability's backing value is written directly. The last test saves the static
 * handler and restores it in finally, so other code keeps its own handler.
 */
using System;
using ConcreteSharedLogic.src.Items;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.Items;
using Xunit;

namespace Tests.Inventory
{
    /// <summary>One stack keeps its count within the item's stack size, its collected count and a protected durability.</summary>
    public class ItemStackTests
    {
        private static IGameItemStackInternal Stack(string id, int durability = 0)
        {
            var stack = (IGameItemStackInternal)new GameItemsStack();
            stack.ItemId = id;
            stack.Item = Definitions.Get<GameItem>(id);
            stack.Durability = durability;
            return stack;
        }

        [Fact]
        public void Stack_FillsUpToTheStackSize_CountsCollectedItems_AndEmptiesAtZero()
        {
            var stack = Stack("food_water");

            // Only 5 of the 7 fit, so water stacks to 5, and the 2 collected are tracked apart
            // from the count.
            stack.Add(7, 2);
            Assert.Equal(5, stack.Count);
            Assert.Equal(2, stack.CollectedCount);
            Assert.True(((GameItemsStack)stack).IsFilled());
            // A filled stack refuses one more item, so Push returns false.
            Assert.False(stack.Push(false));

            // Removing 3 of the 5 leaves 2 and drops the collected count from 2 to 0.
            stack.RemoveCount(3);
            Assert.Equal(2, stack.Count);
            Assert.Equal(0, stack.CollectedCount);
            Assert.Throws<ArgumentOutOfRangeException>(() => stack.RemoveCount(3));

            // When the count reaches zero, the item id is cleared, so an empty stack holds no
            // item.
            stack.RemoveCount(2);
            Assert.True(((GameItemsStack)stack).IsEmpty());
            Assert.Null(stack.ItemId);
        }

        [Theory]
        [InlineData(300, 255)]
        [InlineData(-4, 0)]
        [InlineData(45, 45)]
        public void Durability_IsClampedToAByte_AndSurvivesASave(int durability, int kept)
        {
            var stack = Stack("tool_axe_stone", durability);
            stack.Add(1, 0);
            Assert.Equal(kept, stack.Durability);

            var loaded = Serializer.Deserialize<GameItemsStack>(Serializer.Serialize((GameItemsStack)stack));
            Assert.Equal(kept, loaded.Durability);
            Assert.Equal("tool_axe_stone", loaded.ItemId);
            Assert.Equal(1, loaded.Count);
        }

        [Fact]
        public void DurabilityChangedBehindTheStacksBack_IsReportedAsACheat()
        {
            var detected = 0;
            var handler = CryptoData.OnCheatDetect;
            CryptoData.OnCheatDetect = () => detected++;
            try
            {
                var stack = (GameItemsStack)Stack("tool_axe_stone", 20);
                Assert.Equal(20, stack.Durability);
                Assert.Equal(0, detected);

                // Writing DurabilityValue directly does take effect, and the cheat callback has
                // fired exactly once by the time Durability is read.
                stack.DurabilityValue = 200;
                Assert.Equal(200, stack.Durability);
                Assert.Equal(1, detected);
            }
            finally
            {
                CryptoData.OnCheatDetect = handler;
            }
        }
    }
}
