/*
 * Checks the item definitions loaded from the export. It covers lookups by id, by the id's
 * ComputeHash, by type and by predicate, the difference between shared rows and clones, and how a
 * missing id is reported.
 */
using System;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Extensions;
using Xunit;

namespace Tests.Plumbing
{
    /// <summary>The definitions loaded from Resources/Def/Export and their lookups.</summary>
    public class DefinitionsTests
    {
        [Fact]
        public void Definitions_LoadTheExport_AndFindRowsByIdHashTypeAndPredicate()
        {
            var axe = Definitions.Get<ToolsGameItem>("tool_axe_stone");
            Assert.Equal(60, axe.GetDurability());
            Assert.Equal(ToolTypes.axe, axe.ToolType);
            // The hash of an id finds the very same instance as the id itself.
            Assert.Same(axe, Definitions.Get<ToolsGameItem>("tool_axe_stone".ComputeHash()));
            Assert.IsType<BagDef>(Definitions.Get<GameItem>("bag_leather"));
            Assert.Equal("furniture_box_wood", Definitions.CraftRecipesHashMap["furniture_box_wood".ComputeHash()]);

            // GetClone gives a separate copy that holds equal values.
            var clone = Definitions.GetClone<ToolsGameItem>("tool_axe_stone");
            Assert.NotSame(axe, clone);
            Assert.Equal(axe.Damage, clone.Damage);

            // The Try forms return null for a missing id, while Get throws an Exception instead.
            Assert.Null(Definitions.TryGet<GameItem>("no_such_item"));
            Assert.Null(Definitions.TryGetClone<GameItem>("no_such_item"));
            Assert.Throws<Exception>(() => Definitions.Get<GameItem>("no_such_item"));

            Assert.Equal(3, Definitions.GetAll<IslandChests>().Count);
            Assert.Equal(8, ((IslandChests)Definitions.GetIIslandSpawnable("chest_rare")).Slots);
            // The predicate finds the one chest with 8 slots.
            Assert.Equal("chest_rare", Definitions.Get<IslandChests>(c => c.Slots == 8).Id);
            Assert.Contains("res_wood_key", Definitions.GetAllLocalizeKeys());
            Assert.Contains("black_mark", Definitions.GetAllGameitemsNames());
        }
    }
}
