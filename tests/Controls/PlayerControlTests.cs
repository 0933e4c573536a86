using System.Reflection;
using Core.Character;
using Core.Character.InputSpace;
using CustomInput;
using UnityEngine;
using Xunit;

namespace Tests.Controls
{
    public class PlayerControlTests
    {
        private static float AnimatorValue(GameObject player, int hash)
        {
            return player.GetComponent<Animator>().GetFloat(hash);
        }

        [Fact]
        public void TheJoystick_WalksTheCharacterByRootMotion_UnlessMovementIsLocked()
        {
            using (new World())
            {
                var stick = Hud.Show().Joystick.GetComponent<CustomJoyStick>();
                var player = Hud.Player(Vector3.zero);
                World.Frames(1);
                Hud.Finger(Hud.Centre(stick));
                Hud.Finger(Hud.Centre(stick) + new Vector2(-40, 60), TouchPhase.Moved);
                try
                {
                    World.Frames(30);
                    Assert.Equal(0.75f, AnimatorValue(player, AnimatorHashes.Vert), 3);
                    Assert.Equal(-0.5f, AnimatorValue(player, AnimatorHashes.Hor), 3);
                    Assert.Equal(2.25f, player.transform.position.z, 0.05f);
                    Assert.Equal(-1.25f, player.transform.position.x, 0.05f);

                    PlayerInput.IsLockMove = true;
                    World.Frames(2);
                    Assert.Equal(0f, AnimatorValue(player, AnimatorHashes.Vert));
                    Assert.Equal(0f, AnimatorValue(player, AnimatorHashes.Hor));
                    var stopped = player.transform.position;
                    World.Frames(2);
                    Assert.Equal(stopped, player.transform.position);
                }
                finally
                {
                    PlayerInput.IsLockMove = false;
                }
            }
        }

        [Fact]
        public void AttackButton_StartsTheCharactersAttack()
        {
            using (new World())
            {
                Hud.Show();
                var player = Hud.Player(Vector3.zero);
                World.Frames(1);
                var attacker = player.GetComponent<CharacterAttacker>();
                var isAttack = typeof(CharacterAttacker).GetField("_isAttack", BindingFlags.Instance | BindingFlags.NonPublic);
                Assert.False((bool)isAttack.GetValue(attacker));

                Hud.Finger(Hud.Centre(CustomButton.AllButtons1["Attack"]));
                World.Frames(1);

                Assert.True((bool)isAttack.GetValue(attacker));
            }
        }

        [Theory]
        [InlineData(-50f, 80f)]
        [InlineData(50f, -10f)]
        public void LookPitch_IsClampedBetweenMinus10And80Degrees(float mouseY, float pitch)
        {
            using (new World())
            {
                Hud.Show();
                var player = Hud.Player(Vector3.zero);
                World.Frames(1);
                CustomAxis.AllAxis["Mouse Y"].Value = mouseY;

                World.Frames(60);

                // The look target lies 10 m from the head, pitched down by the clamped angle.
                var target = player.GetComponent<CharacterMover>().GetTargetPos();
                Assert.Equal(-10f * Mathf.Sin(pitch * Mathf.Deg2Rad), target.y, 2);
            }
        }

        [Fact]
        public void LookAtTarget_TurnsTheViewToIt_AndOnceClearedATouchpadDragTurnsIt()
        {
            using (new World())
            {
                Hud.Show();
                var player = Hud.Player(Vector3.zero);
                var chest = new GameObject("Chest").transform;
                chest.position = new Vector3(10, 0, 0);
                World.Frames(1);

                // As the tutorial does: the aim finder is off while the view is led.
                player.GetComponent<PlayerTargetFinder>().enabled = false;
                player.GetComponent<PlayerInput>().SetLookAtTarget(chest);
                World.Frames(90);
                var target = player.GetComponent<CharacterMover>().GetTargetPos();
                Assert.Equal(10f, target.x, 1);
                Assert.Equal(0f, target.z, 1);

                player.GetComponent<PlayerInput>().SetLookAtTarget(null);
                var onThePad = new Vector2(1800, 700);
                Hud.Finger(onThePad);
                for (var i = 1; i <= 4; i++)
                {
                    Hud.Finger(onThePad - new Vector2(200 * i, 0), TouchPhase.Moved);
                }

                World.Frames(3);
                // Each frame the finger moves 200 pixels to the left, and the two after the last, turn the view 9 degrees.
                Assert.Equal(10f * Mathf.Sin(54 * Mathf.Deg2Rad), player.GetComponent<CharacterMover>().GetTargetPos().z, 1);
            }
        }

        [Fact]
        public void IsPlayerComponent_AsksWhetherTheRootIsTaggedPlayer()
        {
            using (new World())
            {
                var player = Hud.Player(Vector3.zero);
                var child = new GameObject("Hand");
                child.transform.SetParent(player.transform);
                var other = new GameObject("Boar");

                Assert.True(child.transform.IsPlayerComponent());
                Assert.False(other.transform.IsPlayerComponent());
            }
        }

        [Fact]
        public void SitButton_TogglesRunAndCrouch_WithItsIconAndTheAnimatorSneak()
        {
            using (new World())
            {
                Hud.Show();
                var player = Hud.Player(Vector3.zero);
                var styles = player.GetComponent<MoveStyleManager>();
                var sit = CustomButton.AllButtons1["Sit"].transform;
                var sitIcon = sit.GetChild(0).gameObject;
                var standIcon = sit.GetChild(1).gameObject;
                World.Frames(2);

                Hud.Tap("Sit");
                World.Frames(1);
                Assert.Equal(MoveStyle.Run, styles.GetMoveStyle());
                Assert.True(sitIcon.activeSelf);
                Assert.Equal(1f, AnimatorValue(player, AnimatorHashes.Sneak));

                Hud.Tap("Sit");
                World.Frames(1);
                Assert.Equal(MoveStyle.Crouch, styles.GetMoveStyle());
                Assert.True(standIcon.activeSelf);
                Assert.False(sitIcon.activeSelf);
                Assert.Equal(-1f, AnimatorValue(player, AnimatorHashes.Sneak));
            }
        }

        [Fact]
        public void SetStyleToRun_StandsUpThroughTheSitButton()
        {
            using (new World())
            {
                Hud.Show();
                var styles = Hud.Player(Vector3.zero).GetComponent<MoveStyleManager>();
                World.Frames(2);
                styles.SetMoveStyle(MoveStyle.Crouch);

                styles.SetStyleToRun();
                World.Frames(1);

                Assert.Equal(MoveStyle.Run, styles.GetMoveStyle());
            }
        }

        [Fact]
        public void Camera_FollowsTheHeadWithItsOffset_WithoutRoll()
        {
            using (new World())
            {
                Hud.Show();
                var player = Hud.Player(new Vector3(1, 2, 3));
                player.transform.eulerAngles = new Vector3(0, 90, 30);
                World.Frames(1);

                var camera = Camera.main;
                var expected = player.transform.position + player.transform.TransformDirection(new Vector3(0, 0.1f, 0.15f));
                Assert.Equal(expected.x, camera.transform.position.x, 3);
                Assert.Equal(expected.y, camera.transform.position.y, 3);
                Assert.Equal(expected.z, camera.transform.position.z, 3);
                Assert.Equal(90f, camera.transform.eulerAngles.y, 2);
                Assert.Equal(0f, camera.transform.eulerAngles.z, 2);
                Assert.Equal(0, camera.cullingMask);
            }
        }
    }
}
