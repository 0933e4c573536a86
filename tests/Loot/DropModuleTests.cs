/*
 * Tests DropModule against the loaded definitions. Common chests roll distinct resource blocks
 * plus a food item. Rare chests end with one piece of gear whose durability lies in its block's
 * range. The listing helpers report what a drop can give. BlockOf traces an item back to its block
 * by searching only among the blocks that a tier lists.
 */
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Xunit;

namespace Tests.Loot
{
    /// <summary>A drop rolls one block per tier slot, never the same block twice for one tier, and lists what it can give.</summary>
    public class DropModuleTests
    {
        private static string BlockOf(string tierId, string itemId)
        {
            var blocks = Definitions.GetAll<TierDiceDef>().Where(t => t.TierId == tierId).Select(t => t.BlockId);
            // The first block in the tier's set that holds the item is returned. First throws when
            // there is none, which fails the test.
            return Definitions.GetAll<BlockDiceDef>().First(b => b.Id == itemId && blocks.Contains(b.BlockId)).BlockId;
        }

        [Fact]
        public void GetDrop_RollsDistinctBlocksForRepeatedTiers_AndCountsTheSteps()
        {
            using (new World())
            {
                var drops = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>();
                for (ulong roll = 0; roll < 40; roll++)
                {
                    var drop = drops.GetDrop("drop_chest_common");

                    // Step counts calls on this module: the n-th roll reports n, starting at 0.
                    Assert.Equal(roll, drop.Step);
                    Assert.Equal(3, drop.Items.Count);
                    // The first two items come from the t_chest_res tier and must come from
                    // different blocks.
                    var resources = drop.Items.Take(2).Select(i => BlockOf("t_chest_res", i.ID)).ToArray();
                    Assert.NotEqual(resources[0], resources[1]);
                    // The third item comes from the t_chest_food tier's b_food block.
                    Assert.Equal("b_food", BlockOf("t_chest_food", drop.Items[2].ID));
                    Assert.All(drop.Items, i => Assert.True(i.Count > 0 && i.DurabilityMult == 1f));
                }
            }
        }

        [Fact]
        public void GetDrop_GivesToolsOneByOne_WithADurabilityWithinTheBlockRange()
        {
            using (new World())
            {
                var drops = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>();
                for (var roll = 0; roll < 40; roll++)
                {
                    var gear = drops.GetDrop("drop_chest_rare").Items.Last();
                    // The gear's definition is looked up among the b_tools and b_armor blocks
                    // only.
                    var block = Definitions.GetAll<BlockDiceDef>().First(b => b.Id == gear.ID && (b.BlockId == "b_tools" || b.BlockId == "b_armor"));

                    Assert.Equal(1, gear.Count);
                    Assert.InRange(gear.DurabilityMult, block.DurabilityMinMult, block.DurabilityMaxMult);
                }
            }
        }

        [Fact]
        public void PossibleDrop_ListsEveryItemOfTheDropsTiers_AndTheMostLikelyOne()
        {
            using (new World())
            {
                var drops = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>();

                var possible = drops.GetAllPossibleDrop("drop_bush");

                // Each count a bush can give is its own entry, so berries appear once for 1 and
                // once for 2.
                Assert.Equal(new[] { "res_grass:2", "food_berries:1", "food_berries:2" }, possible.Select(p => p.Id + ":" + p.Count));
                Assert.Equal("res_wood", drops.GetMostPossibleItemIdInDrop("drop_chest_common"));
            }
        }
    }
}
