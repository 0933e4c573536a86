/*
 * Covers weapons from equipment to the hand and beyond. Equipping raises the animator's hand
 * change, a later clip event swaps the model onto the right hand bone, hits wear the tool, and a
 * worn-out tool breaks back to the bare hand. Equip and InHand go through the inventory and
 * EquipmentModule and then wait 15 frames for the change; WeaponDurability reads the equipped
 * weapon's wear. A Bolt and an NPC are assembled by hand, with private fields set while the object
 * is inactive so they are in place before the components start.
 */
using System.Linq;
using ConcreteSharedLogic.src.Modules;
using Core.Character;
using Core.Environments;
using Core.Weapons;
using Core.Weapons.Bullets;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tests.Interactions;
using Tests.TutorialFlow;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests.Combat
{
    public class WeaponTests
    {
        private static void Equip(string id, float durabilityMult = 1f)
        {
            var inventory = GameRig.Get<PlayerInventoryModule>();
            // durabilityMult is passed to Add as its fourth argument. The break test passes 1/60,
            // so a single use is expected to break the axe.
            inventory.Add(id, 1, 0, durabilityMult);
            // Slot 0 takes the inventory index of the item just added.
            GameRig.Get<EquipmentModule>().EquipWeapon(0, inventory.GetIndexOf(id));
        }

        /// <summary>The player with the weapon in hand: equipped, then the change clip's event.</summary>
        private static AbstractTool InHand(GameObject player, string id, float durabilityMult = 1f)
        {
            Equip(id, durabilityMult);
            World.Frames(15);
            // Single asserts that exactly one tool sits under the player once the change has
            // finished.
            return player.GetComponentsInChildren<AbstractTool>().Single();
        }

        private static int WeaponDurability()
        {
            return GameRig.Get<EquipmentModule>().GetInfo().GetEquip(EquipType.weapon).Durability;
        }

        [Fact]
        public void EquippingAWeapon_RaisesTheHandChange_AndTheChangeEventPutsTheNewModelInTheHand()
        {
            using (new World())
            {
                var player = GameRig.Player(Vector3.zero);
                var animator = player.GetComponent<Animator>();
                // Before anything is equipped, 15 frames leave the bare hand model in place.
                World.Frames(15);
                Assert.Equal("weapon_hand(Clone)", player.GetComponentsInChildren<AbstractTool>().Single().name);

                Equip("tool_axe_stone");
                // The flag is raised by Equip itself, before any frame passes.
                Assert.Equal(true, GameRig.Param(animator, "IsRightChange"));
                World.Frames(15);

                // After 15 frames the change event has cleared the flag and put the axe under the
                // right hand bone.
                Assert.Equal(false, GameRig.Param(animator, "IsRightChange"));
                var tool = player.GetComponentsInChildren<AbstractTool>().Single();
                Assert.Equal("tool_axe_stone(Clone)", tool.name);
                Assert.Same(animator.GetBoneTransform(HumanBodyBones.RightHand), tool.transform.parent);
            }
        }

        [Fact]
        public void TheToolInHand_TakesItsDamageFromTheEquipment_AndWearsWithEveryHitAndExtraction_NotWithMisses()
        {
            using (new World())
            {
                // The player stands at z -10 and the rock at z -8.5, 1.5 units ahead and in view.
                var player = GameRig.AtHome(new Vector3(0f, 0f, -10f));
                var spear = InHand(player, "weapon_spear_wood");
                var rock = Object.Instantiate(Resources.Load<InteractableIslandObject>("IslandObjects/rock_small"), new Vector3(0f, 0f, -8.5f), Quaternion.identity);
                rock.SetState(0, 0, "rock_small", "drop_stone", IslandObject.CreateById(0));
                Hands.Look(rock.transform.position + Vector3.up * 0.5f);

                Assert.True(spear.IsPlayer);
                // Damage 14 and gain 2 are the expected values for the wooden spear in hand.
                Assert.Equal(14f, spear.OverridedDamage);
                Assert.Equal(2f, spear.OverridedGain);
                var attacker = player.GetComponent<CharacterAttacker>();
                var swings = 0;
                attacker.OnAttack.AddListener(() => swings++);
                attacker.OnUse.AddListener(() => swings++);
                // Both inputs are set at once. Over 30 frames, one attack and one use event give
                // two swings; the rock is expected at 3 chops left and the spear at durability 78.
                attacker.SetAttackInputs();
                attacker.SetUseInputs();
                World.Frames(30);
                Assert.Equal(2, swings);
                Assert.Equal(3, rock.GetRemainingChopCount());
                Assert.Equal(78, WeaponDurability());
            }
        }

        [Fact]
        public void AWornOutTool_Breaks_AndTheBareHandComesBack()
        {
            using (new World())
            {
                var player = GameRig.AtHome(new Vector3(0f, 0f, -10f));
                InHand(player, "tool_axe_stone", 1f / 60f);
                var palm = Object.Instantiate(Resources.Load<InteractableIslandObject>("IslandObjects/tree_palm"), new Vector3(0f, 0f, -8.5f), Quaternion.identity);
                palm.SetState(0, 0, "tree_palm", "drop_tree", IslandObject.CreateById(0));

                // One use on the palm should break the axe within 20 frames: it is unequipped, the
                // bare hand returns, the hand change is raised again, and the broken notice shows.
                player.GetComponent<CharacterAttacker>().SetUseInputs();
                World.Frames(20);

                var equipment = GameRig.Get<EquipmentModule>();
                Assert.False(equipment.IsWeaponEquiped("tool_axe_stone"));
                Assert.Equal("weapon_hand", equipment.GetWeaponInfo().Id);
                Assert.Equal(true, GameRig.Param(player.GetComponent<Animator>(), "IsRightChange"));
                Assert.Contains(GameLocalization.Localize("broken_key"), GameRig.Notice());
            }
        }

        [Fact]
        public void ABolt_FliesForwardAndFalls_ThenExpires()
        {
            using (new World())
            {
                var go = new GameObject("bolt");
                // Kept inactive while fields are set, so the bolt starts with speed 30, a life of
                // 0.5 s and gravity -3 on y.
                go.SetActive(false);
                var bolt = go.AddComponent<Bolt>();
                Fields.Set(bolt, "_speed", 30f);
                Fields.Set(bolt, "_lifeTime", 0.5f);
                Fields.Set(bolt, "_gravityForce", new Vector3(0f, -3f, 0f));
                go.SetActive(true);

                // At 30 frames a second (45 frames give the 1.5 s panel slide), 3 frames are 0.1
                // s, so z is about 3 at speed 30, checked to one decimal. Gravity has pulled y
                // below zero.
                World.Frames(3);
                Assert.Equal(3f, go.transform.position.z, 1);
                Assert.True(go.transform.position.y < 0f);

                // Eighteen frames in total, 0.6 s, is past the 0.5 s life, so the bolt is
                // destroyed.
                World.Frames(15);
                Assert.True(go == null);
            }
        }

        [Fact]
        public void AnNpc_GetsOneRandomWeaponShown_AndItsChangerArmsItAfterASecond()
        {
            using (new World())
            {
                var npc = new GameObject("pirate");
                // The NPC stays inactive while its components and private fields are assembled.
                npc.SetActive(false);
                npc.AddComponent<CharacterMover>();
                var attacker = npc.AddComponent<CharacterAttacker>();
                // The attacker gets an Attacking params object and fresh events before activation.
                Fields.Set(attacker, "_animatorParams", new Attacking());
                attacker.OnAttack = new UnityEvent();
                attacker.OnUse = new UnityEvent();
                npc.AddComponent<WeaponChanger>();
                // EnemyWeapon is given the wooden spear as its only weapon.
                Fields.Set(npc.AddComponent<EnemyWeapon>(), "_weapons", new[] { "weapon_spear_wood" });
                var rack = new GameObject("rack");
                rack.transform.SetParent(npc.transform);
                var sabres = Enumerable.Range(0, 3).Select(i => new GameObject("sabre" + i)).ToArray();
                // A child rack holds three sabres for the randomizer to choose from.
                Fields.Set(rack.AddComponent<WeaponRandomizer>(), "_weapons", sabres);
                npc.SetActive(true);

                World.Frames(1);
                // After one frame exactly one sabre is shown and no melee weapon exists yet. Forty
                // frames later, one spear is expected, not the player's and parented directly to
                // the NPC root.
                Assert.Single(sabres, s => s.activeSelf);
                Assert.Empty(npc.GetComponentsInChildren<MeleeWeapon>());

                World.Frames(40);
                var spear = npc.GetComponentsInChildren<MeleeWeapon>().Single();
                Assert.False(spear.IsPlayer);
                Assert.Same(npc.transform, spear.transform.parent);
            }
        }
    }
}
