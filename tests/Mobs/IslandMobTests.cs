/*
 * Checks the boar that an island sphere spawns and the save record behind it. Boar spawns the
 * prefab and calls SetState with an index and an IslandObject, and Saved reads that record back by
 * Id from IslandObjectsModule's first ForestIsland entry. A killed boar marks its record dead and
 * stores its drop in a new storage that its BoxInteraction opens; the boar is removed once looted.
 * Given a dead record, SetState either restores the corpse or removes the boar.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using Core.Character.AI;
using Core.Environments;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tests.Interactions;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Tests.Mobs
{
    public class IslandMobTests
    {
        private static GameObject Island()
        {
            GameRig.Island();
            // The Player-tagged target at the origin is the hunter whose hits count.
            return MobRig.Target(Vector3.zero);
        }

        /// <summary>A boar as the island's sphere spawns it: its prefab, then its saved state.</summary>
        private static IslandMob Boar(int index, IslandObject saved)
        {
            var boar = MobRig.Spawn("mob_boar", new Vector3(5f, 0f, 5f)).GetComponent<IslandMob>();
            boar.SetState(index, 0, "mob_boar", "drop_boar", saved);
            return boar;
        }

        private static IslandObject Saved(int index)
        {
            return GameRig.Get<IslandObjectsModule>().GetIslandInfo("ForestIsland")[0].IslandObjects.Single(o => o.Id == index);
        }

        [Fact]
        public void ABoar_TakesHits_AndDiesIntoACorpseHoldingItsDrop_ThatIsForgottenAndRemovedOnceLooted()
        {
            using (new World())
            {
                var hunter = Island();
                var boar = Boar(1, IslandObject.CreateById(1));
                World.Frames(2);
                Assert.Equal(6f, boar.DamageOfMob);
                // The animator's AttackSpeed is the reciprocal of 1.5, compared to four decimals.
                Assert.Equal(1f / 1.5f, (float)GameRig.Param(boar.GetComponent<Animator>(), "AttackSpeed"), 4);

                boar.Damage(25f, new GameObject("wolf") { tag = "Enemy" });
                boar.Damage(25f, hunter);
                Assert.Equal(35f, boar.Health);
                // 40 damage on 35 health leaves 0, not -5: unlike the tutorial pirate, the boar's
                // health stops at zero.
                boar.Damage(40f, hunter);

                Assert.Equal(0f, boar.Health);
                Assert.False(boar.CanBeDamaged());
                Assert.Equal(1, GameRig.Get<StatisticModule>().GetStatisticCount(ActionType.Kill, "mob_boar"));
                Assert.Equal(20f, GameRig.Get<ExperienceModule>().GetXP());
                var saved = Saved(1);
                Assert.False(saved.IsAlive);
                // DieCoords keeps where the boar died, which is the (5, 0, 5) it was spawned at.
                Assert.Equal(new Vector3(5f, 0f, 5f), saved.DieCoords.ToVector3());
                var storages = GameRig.Get<StoragesModule>();
                Assert.Equal(2, storages.Count(saved.InventoryId, "res_raw_meat"));
                // The leather count varies between 1 and 2, so only the range is checked.
                Assert.InRange(storages.Count(saved.InventoryId, "res_leather"), 1, 2);
                Assert.Equal(saved.InventoryId, boar.GetComponent<BoxInteraction>().Id);
                Assert.Equal(true, GameRig.Param(boar.GetComponent<Animator>(), "IsDeath"));
                Assert.False(boar.GetComponent<SafetyInput>().enabled);
                Assert.False(boar.GetComponent<NavMeshAgent>().enabled);

                // Emptying the storage removes it and sets the record's InventoryId to -1 within a
                // frame. The corpse then disappears after the 31-second frame.
                storages.TakeAllFromToPlayerInventory(saved.InventoryId);
                World.Frames(1);
                Assert.False(storages.Contains(saved.InventoryId));
                Assert.Equal(-1, Saved(1).InventoryId);
                Assert.False(boar.GetComponent<BoxInteraction>().enabled);
                Engine.RunFrame(31f);
                World.Frames(1);
                Assert.True(boar == null);
            }
        }

        [Fact]
        public void SetState_RestoresAnUnlootedCorpseWhereItDied_AndRemovesALootedOne()
        {
            using (new World())
            {
                Island();
                var storage = GameRig.Get<StoragesModule>().RegisterStorage(4);
                // A real storage id brings the corpse back at its DieCoords, wired to that
                // storage. An InventoryId of -1 marks a looted corpse, which SetState removes
                // within a frame.
                var corpse = Boar(0, new IslandObject { Id = 0, IsAlive = false, InventoryId = storage, DieCoords = SharedVector3.FromVector(new Vector3(7f, 1f, 2f)) });
                var looted = Boar(1, new IslandObject { Id = 1, IsAlive = false, InventoryId = -1 });
                World.Frames(1);

                Assert.True(corpse.IsDead);
                Assert.Equal(new Vector3(7f, 1f, 2f), corpse.transform.position);
                Assert.Equal(storage, corpse.GetComponent<BoxInteraction>().Id);
                // The death clip played: the corpse's collider is on.
                Assert.True(corpse.GetComponentsInChildren<Transform>(true).Single(t => t.name == "Corpse").gameObject.activeSelf);
                Assert.True(looted == null);
            }
        }
    }
}
