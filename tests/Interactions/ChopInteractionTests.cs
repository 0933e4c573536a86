/*
 * Drives ChopInteraction with the player GameRig spawns: CanChop's check of the inventory's tools,
 * and Run taking the tool from the inventory, equipping it and swinging while Interact is held,
 * then returning it on release or naming the missing tool.
 */
using System.Linq;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Character;
using Core.Character.InputSpace;
using Core.Interactions.Concrete;
using Core.Weapons;
using CustomInput;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using Xunit;

namespace Tests.Interactions
{
    public class ChopInteractionTests
    {
        /// <summary>
        /// A bare palm 10 units along z from the origin, looking at itself, needing a tool of the
        /// given type and at least the given tier.
        /// </summary>
        private static ChopInteraction Tree(ToolTypes tool, int tier)
        {
            var tree = new GameObject("palm");
            tree.transform.position = new Vector3(0f, 0f, 10f);
            var chop = tree.AddComponent<ChopInteraction>();
            chop.LookAtTarget = tree.transform;
            chop.ToolType = tool;
            chop.MinToolTier = tier;
            return chop;
        }

        [Fact]
        public void Run_EquipsTheAxeAndSwingsWhileInteractIsHeld_ThenPutsTheAxeBack()
        {
            using (new World())
            {
                var player = GameRig.Player(Vector3.zero);
                var inventory = GameRig.Get<PlayerInventoryModule>();
                inventory.Add("tool_axe_stone", 1);
                var chop = Tree(ToolTypes.axe, 1);
                World.Frames(1);
                var equipment = GameRig.Get<EquipmentModule>();
                var interact = CustomButton.AllButtons1["Interact"];

                var swings = 0;
                player.GetComponent<CharacterAttacker>().OnUse.AddListener(() => swings++);

                // Interact is held down before Run starts; 60 frames give time for the approach
                // and one or two swings.
                interact.Press();
                chop.Run(player);
                World.Frames(60);

                // While chopping, the stone axe leaves the inventory for the equipment slot, one
                // instance of it sits under the player, target finding is off and the player has
                // moved toward the tree at z 10.
                Assert.True(equipment.IsWeaponEquiped("tool_axe_stone"));
                Assert.Equal(0, inventory.Count("tool_axe_stone"));
                Assert.Equal("tool_axe_stone(Clone)", player.GetComponentsInChildren<AbstractTool>().Single().name);
                Assert.False(player.GetComponent<PlayerTargetFinder>().enabled);
                Assert.InRange(swings, 1, 2);
                Assert.True(player.transform.position.z > 0f);

                // Two frames after release the axe is back in the inventory and unequipped, target
                // finding is on and the attacker's private _isUse flag is cleared.
                interact.Release();
                World.Frames(2);

                Assert.False(equipment.IsWeaponEquiped("tool_axe_stone"));
                Assert.Equal(1, inventory.Count("tool_axe_stone"));
                Assert.True(player.GetComponent<PlayerTargetFinder>().enabled);
                Assert.False((bool)Fields.Get<object>(player.GetComponent<CharacterAttacker>(), "_isUse"));
            }
        }

        /// <summary>
        /// A stone axe meets an axe tier 1 need but not tier 2 or a pickaxe need; with
        /// IsConreteTool set only RequiredTool counts, so an owned stone pickaxe passes even at
        /// tier 5 and a stone axe fails even at tier 0.
        /// </summary>
        [Theory]
        [InlineData(false, ToolTypes.axe, 1, "tool_axe_stone", true)]
        [InlineData(false, ToolTypes.axe, 2, "tool_axe_stone", false)]
        [InlineData(false, ToolTypes.pickaxe, 1, "tool_axe_stone", false)]
        [InlineData(true, ToolTypes.axe, 5, "tool_pickaxe_stone", true)]
        [InlineData(true, ToolTypes.axe, 0, "tool_axe_stone", false)]
        public void CanChop_WantsAToolOfTheTypeAndTier_OrTheOneConcreteTool(bool concrete, ToolTypes tool, int tier, string owned, bool expected)
        {
            using (new World())
            {
                GameRig.Get<PlayerInventoryModule>().Add(owned, 1);
                var chop = Tree(tool, tier);
                chop.IsConreteTool = concrete;
                chop.RequiredTool = "tool_pickaxe_stone";

                Assert.Equal(expected, chop.CanChop(true));
            }
        }

        [Fact]
        public void Run_WithoutTheTool_NamesTheMissingToolAndDoesNotStart()
        {
            using (new World())
            {
                var player = GameRig.Player(Vector3.zero);
                var chop = Tree(ToolTypes.pickaxe, 1);
                World.Frames(1);

                // With no pickaxe owned, Run shows the localized no_have_tool text then the
                // localized tool name, leaves target finding on and equips nothing.
                chop.Run(player);
                World.Frames(2);

                Assert.Equal(GameLocalization.Localize("no_have_tool") + " " + GameLocalization.Localize("tool_pickaxe_stone_key"), GameRig.Notice());
                Assert.True(player.GetComponent<PlayerTargetFinder>().enabled);
                Assert.False(GameRig.Get<EquipmentModule>().IsWeaponEquiped("tool_pickaxe_stone"));
            }
        }
    }
}
