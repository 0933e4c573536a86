/*
 * Drives a rigged player's CharacterAttacker through one attack-and-use cycle and checks both
 * directions of its animator link: inputs written as animator parameters, and clip events raised
 * back as UnityEvents.
 */
using Core.Character;
using Tests.Interactions;
using UnityEngine;
using Xunit;

namespace Tests.Combat
{
    public class CharacterAttackerTests
    {
        [Fact]
        public void TheIkPass_WritesTheInputsToTheAnimator_AndTheClipsEventsRaiseAttackUseAndPickUp()
        {
            using (new World())
            {
                var player = GameRig.Player(Vector3.zero);
                var attacker = player.GetComponent<CharacterAttacker>();
                var animator = player.GetComponent<Animator>();
                // Each listener appends a word, so the final string also fixes the order: attack,
                // then use, then pickup.
                var raised = "";
                attacker.OnAttack.AddListener(() => raised += "attack ");
                attacker.OnUse.AddListener(() => raised += "use ");
                attacker.OnPickUp.AddListener(() => raised += "pickup");
                Assert.Equal("RightHandDot", attacker.GetRHDot().name);
                // The left-hand point is expected under the head bone.
                Assert.Same(animator.GetBoneTransform(HumanBodyBones.Head), attacker.GetLHDot().parent);

                // One frame after the inputs and ids are set, the animator holds them. Thirty more
                // frames let the clips raise their events and clear the flags.
                attacker.SetAttackInputs();
                attacker.SetAttackID(2);
                attacker.SetUseInputs();
                attacker.SetUseID(1);
                World.Frames(1);
                Assert.Equal(true, GameRig.Param(animator, "isAttack"));
                Assert.Equal(2, GameRig.Param(animator, "AttackID"));
                Assert.Equal(true, GameRig.Param(animator, "IsUse"));
                Assert.Equal(1, GameRig.Param(animator, "UseID"));

                World.Frames(30);
                attacker.PickUpInteraction();
                World.Frames(20);
                // GetImpact is expected to leave the Impact parameter true.
                attacker.GetImpact();

                Assert.Equal("attack use pickup", raised);
                Assert.Equal(false, GameRig.Param(animator, "isAttack"));
                Assert.Equal(false, GameRig.Param(animator, "IsUse"));
                Assert.Equal(false, GameRig.Param(animator, "PickUp"));
                Assert.Equal(true, GameRig.Param(animator, "Impact"));
            }
        }
    }
}
