/*
 * Checks how a hit on the player reaches the shared stats: armour reduces the hit and wears, a red
 * damage flash shows and then hides, and while the tutorial is unfinished health is held at a
 * floor.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using Core;
using Core.Stats;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tests.Interactions;
using UnityEngine;
using Xunit;

namespace Tests.Combat
{
    public class PlayerDamageTests
    {
        [Fact]
        public void AHit_IsSoftenedByTheArmour_WearsIt_AndFlashesTheScreenRed()
        {
            using (new World())
            {
                // The tutorial is completed first, so the floor checked in the next test does not
                // affect this result.
                GameRig.CompleteTutorial();
                var player = GameRig.Player(Vector3.zero);
                var inventory = GameRig.Get<PlayerInventoryModule>();
                inventory.Add("armor_shirt_leather", 1);
                var equipment = GameRig.Get<EquipmentModule>();
                equipment.EquipArmor(0, inventory.GetIndexOf("armor_shirt_leather"), EquipType.shirt);
                // The attacker is just a bare object tagged Enemy.
                var wolf = new GameObject("wolf") { tag = "Enemy" };

                // A raw 22 damage is expected to leave health at 80 and the leather shirt at 55
                // durability.
                player.GetComponent<IDamageable>().Damage(22f, wolf);

                Assert.Equal(80f, GameRig.Get<PlayerStatsModule>().GetHealth(), 3);
                Assert.Equal(55, equipment.GetInfo().GetEquip(EquipType.shirt).Durability);
                var flash = global::SimpleUI.SimpleUI.Instance.Get<ShowDamageUI>();
                Assert.True(flash.gameObject.activeSelf);
                World.Frames(3);
                Assert.InRange(flash.GetComponent<global::UnityEngine.UI.Image>().color.a, 0.1f, 1f);
                World.Frames(10);
                Assert.False(flash.gameObject.activeSelf);
            }
        }

        [Fact]
        public void DuringTheTutorial_HealthStopsAtTwenty_AndThePlayerLives()
        {
            using (new World())
            {
                // The tutorial is not completed here. A 500 hit should leave health at exactly 20
                // and the player alive.
                var player = GameRig.Player(Vector3.zero);

                player.GetComponent<DamageReceiver>().Damage(500f, new GameObject("pirate"));

                Assert.Equal(20f, GameRig.Get<PlayerStatsModule>().GetHealth());
                Assert.False(player.GetComponent<SharedLogicPlayerStats>().IsDied());
            }
        }
    }
}
