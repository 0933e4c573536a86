/*
 * Covers harvesting on the ForestIsland that GameRig.Island sets up: InteractableIslandObject
 * chops that give XP and end in felling and dissolving, the resolver that turns a finished
 * interaction into inventory drops, statistics and a notice, and PickupInteraction on a bush.
 * IsAlive reads the saved state that felling changes, from sphere 0 of the island record.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using Core.Environments;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using Xunit;

namespace Tests.Interactions
{
    public class HarvestTests
    {
        /// <summary>The object's prefab, spawned as the island's sphere does, with its saved state.</summary>
        private static InteractableIslandObject Spawn(string id, int index, bool alive = true)
        {
            // The prefab comes from Resources under IslandObjects, and its state makes it object
            // index of sphere 0, alive or already felled.
            var islandObject = Object.Instantiate(Resources.Load<InteractableIslandObject>("IslandObjects/" + id));
            islandObject.SetState(index, 0, id, null, new IslandObject { Id = index, IsAlive = alive });
            return islandObject;
        }

        private static bool IsAlive(int index)
        {
            // Single throws unless exactly one object of sphere 0 has that id; the island
            // registers ids 0 to 2.
            return GameRig.Get<IslandObjectsModule>().GetIslandInfo("ForestIsland")[0].IslandObjects.Single(o => o.Id == index).IsAlive;
        }

        [Fact]
        public void Extract_CountsTheChopsWithXp_ThenSavesThePalmAsFelledGivesItsWood_AndDissolvesIt()
        {
            using (new World())
            {
                GameRig.Island();
                var palm = Spawn("tree_palm", 2);
                World.Frames(1);
                var experience = GameRig.Get<ExperienceModule>();

                // Each chop gives 5 XP and a palm takes three, so after two it has one left and is
                // still alive.
                palm.Extract();
                palm.Extract();
                Assert.Equal(1, palm.GetRemainingChopCount());
                Assert.Equal(10f, experience.GetXP());
                Assert.True(IsAlive(2));

                // The third chop brings XP to 15, marks object 2 felled in the saved state and
                // drops two or three wood.
                palm.Extract();
                World.Frames(6);

                Assert.Equal(15f, experience.GetXP());
                Assert.False(IsAlive(2));
                Assert.InRange(GameRig.Get<PlayerInventoryModule>().Count("res_wood"), 2, 3);
                var renderer = palm.GetComponent<MeshRenderer>();
                // The felled palm switches to the dissolve shader; six frames in, _dissolve is
                // between 0.05 and 0.45, and 18 frames later the object is destroyed, which
                // Unity's == null reports.
                Assert.Equal("SolnoTra/vegetation_Dissolve", renderer.material.shader.name);
                Assert.InRange(renderer.material.GetFloat("_dissolve"), 0.05f, 0.45f);
                World.Frames(18);
                Assert.True(palm == null);
            }
        }

        [Fact]
        public void SetState_TakesChopsAndWearFromTheDefinition_AndRemovesWhatWasAlreadyFelled()
        {
            using (new World())
            {
                GameRig.Island();
                var rock = Spawn("rock_small", 0);
                var felled = Spawn("tree_palm", 1, false);
                World.Frames(1);

                // The rock's four chops and durability cost of 2 come from its definition; the
                // palm saved as felled removes itself once spawned.
                Assert.Equal(4, rock.GetRemainingChopCount());
                Assert.Equal(2, rock.GetDurabilityCost());
                Assert.True(felled == null);
            }
        }

        [Fact]
        public void OnFinishInteractWith_PutsTheDropInTheInventory_CountsItAndTellsThePlayer()
        {
            using (new World())
            {
                GameRig.Island();
                var resolver = GameRig.Get<IslandObjectsInteractionResolver>();
                string finished = null;
                resolver.OnFinishInteractAction += id => finished = id;

                // The resolver is called directly with the object id, as at the end of an
                // interaction.
                resolver.OnFinishInteractWith("rock_small");

                var stone = GameRig.Get<PlayerInventoryModule>().Count("res_stone");
                var statistics = GameRig.Get<StatisticModule>();
                // Two or three stone arrive; the Harvest statistic counts the same number,
                // Interact counts the rock once, the finish event passes its id and the notice
                // reads like +2 Stone.
                Assert.InRange(stone, 2, 3);
                Assert.Equal(stone, statistics.GetStatisticCount(ActionType.Harvest, "res_stone"));
                Assert.Equal(1, statistics.GetStatisticCount(ActionType.Interact, "rock_small"));
                Assert.Equal("rock_small", finished);
                Assert.Equal("+" + stone + " Stone", GameRig.Notice());
            }
        }

        [Fact]
        public void AFullInventory_RefusesTheDrop_AndSaysWhatDidNotFit()
        {
            using (new World())
            {
                GameRig.Island();
                var inventory = GameRig.Get<PlayerInventoryModule>();
                // 200 wood fills the inventory, leaving no room for stone.
                inventory.Add("res_wood", 200);
                var resolver = GameRig.Get<IslandObjectsInteractionResolver>();

                // The drop check answers false, and the finish call still runs, adding no stone
                // and naming the item that did not fit.
                Assert.False(resolver.CanBeDropPickupedToInventory("rock_small"));
                resolver.OnFinishInteractWith("rock_small");

                Assert.Equal(0, inventory.Count("res_stone"));
                Assert.EndsWith(" Stone did not fit", GameRig.Notice());
            }
        }

        [Fact]
        public void PickupInteraction_PicksTheBushOnThePickUpEvent_AndTakesItAway()
        {
            using (new World())
            {
                GameRig.Island();
                var player = GameRig.Player(Vector3.zero);
                var bush = Spawn("bush_grass", 0);
                var picked = 0;
                global::System.Action onPickup = () => picked++;
                // OnTutorPickup is static, so the handler is removed at the end to stop it
                // counting in later tests.
                PickupInteraction.OnTutorPickup += onPickup;
                World.Frames(1);

                // Run sets the animator's PickUp parameter at once; 20 frames later it is cleared,
                // two grass are in the inventory, the bush is saved as felled and destroyed, and
                // the event fired once.
                bush.GetComponent<PickupInteraction>().Run(player);
                var animator = player.GetComponent<Animator>();
                Assert.Equal(true, GameRig.Param(animator, "PickUp"));
                World.Frames(20);

                Assert.Equal(false, GameRig.Param(animator, "PickUp"));
                Assert.Equal(2, GameRig.Get<PlayerInventoryModule>().Count("res_grass"));
                Assert.False(IsAlive(0));
                Assert.True(bush == null);
                Assert.Equal(1, picked);
                PickupInteraction.OnTutorPickup -= onPickup;
            }
        }
    }
}
