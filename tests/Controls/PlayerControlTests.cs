/*
 * Drives the player character through the HUD controls and shared input state, and checks the
 * results in its Animator, its transform, the main camera and its MoveStyleManager. Characters are
 * placed with Interactions.GameRig.AtHome or Hud.Player, and frames are run with World.Frames so
 * the character's components read the input and animate. Some tests write CustomAxis values or the
 * static PlayerInput.IsLockMove directly, and one reads a private CharacterAttacker field by
 * reflection. The static lock is restored in finally so it does not carry into other tests.
 */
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
        /// <summary>
        /// Reads a float parameter of the character's Animator by hash, taken from AnimatorHashes.
        /// </summary>
        private static float AnimatorValue(GameObject player, int hash)
        {
            return player.GetComponent<Animator>().GetFloat(hash);
        }

        /// <summary>
        /// The humanoid head bone, which the camera and look-target checks measure from.
        /// </summary>
        private static Transform Head(GameObject player)
        {
            return player.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
        }

        [Fact]
        public void TheJoystick_WalksTheCharacterByRootMotion_UnlessMovementIsLocked()
        {
            using (new World())
            {
                var player = Interactions.GameRig.AtHome(Vector3.zero);
                var stick = Hud.Show().Joystick.GetComponent<CustomJoyStick>();
                // The character starts 0.1 above zero; the end of the walk checks that it has come
                // down to 0.
                Assert.Equal(0.1f, player.transform.position.y, 3);
                Hud.Finger(Hud.Centre(stick));
                // A drag of (-40, 60) at 80 pixels per full deflection gives Horizontal -0.5 and
                // Vertical 0.75, which the Animator's Hor and Vert parameters then mirror.
                Hud.Finger(Hud.Centre(stick) + new Vector2(-40, 60), TouchPhase.Moved);
                try
                {
                    World.Frames(30);
                    Assert.Equal(0.75f, AnimatorValue(player, AnimatorHashes.Vert), 3);
                    Assert.Equal(-0.5f, AnimatorValue(player, AnimatorHashes.Hor), 3);
                    Assert.Equal(2.25f, player.transform.position.z, 0.05f);
                    Assert.Equal(-1.25f, player.transform.position.x, 0.05f);
                    // Off the raft's foundation, down onto the ground.
                    Assert.Equal(0f, player.transform.position.y, 3);

                    // Movement is locked while the finger is still held. Within two frames both
                    // Animator parameters read 0, and two more frames leave the position exactly
                    // unchanged.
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
                    // IsLockMove is static, so it is cleared here even when an assertion above has
                    // failed.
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
                // _isAttack is private and is read by reflection. It is false before any touch,
                // and true one frame after the press frame on the Attack button.
                var isAttack = typeof(CharacterAttacker).GetField("_isAttack", BindingFlags.Instance | BindingFlags.NonPublic);
                Assert.False((bool)isAttack.GetValue(attacker));

                Hud.Finger(Hud.Centre(CustomButton.AllButtons1["Attack"]));
                World.Frames(1);

                Assert.True((bool)isAttack.GetValue(attacker));
            }
        }

        /// <summary>
        /// Each row lies beyond a limit and the sign is inverted: Mouse Y -50 pitches to 80, and 50
        /// pitches to -10.
        /// </summary>
        [Theory]
        [InlineData(-50f, 80f)]
        [InlineData(50f, -10f)]
        public void LookPitch_IsClampedBetweenMinus10And80Degrees(float mouseY, float pitch)
        {
            using (new World())
            {
                Interactions.GameRig.AtHome(Vector3.zero);
                // The axis is written directly, with no touch involved.
                CustomAxis.AllAxis["Mouse Y"].Value = mouseY;

                // Sixty frames let the look settle. Mathf.DeltaAngle maps eulerAngles.x from
                // 0..360 to -180..180, so a pitch of -10 is compared as -10 and not as 350.
                World.Frames(60);

                // The head turns to the look target, and the view with it, pitched by the clamped angle.
                Assert.Equal(pitch, Mathf.DeltaAngle(0f, Camera.main.transform.eulerAngles.x), 1);
            }
        }

        [Fact]
        public void LookAtTarget_TurnsTheViewToIt_AndOnceClearedATouchpadDragTurnsIt()
        {
            using (new World())
            {
                // The chest lies 10 units along +x from the player, so a view turned to it has a
                // yaw of 90 degrees.
                var player = Interactions.GameRig.AtHome(new Vector3(0, 0, -10));
                var chest = new GameObject("Chest").transform;
                chest.position = new Vector3(10, 0, -10);

                // As the tutorial does: the aim finder is off while the view is led.
                player.GetComponent<PlayerTargetFinder>().enabled = false;
                // After 90 frames the mover's target must lie 10 units from the head along the
                // line to the chest, within 0.1.
                player.GetComponent<PlayerInput>().SetLookAtTarget(chest);
                World.Frames(90);
                var head = Head(player).position;
                var target = player.GetComponent<CharacterMover>().GetTargetPos();
                Assert.True(Vector3.Distance(head + (chest.position - head).normalized * 10f, target) < 0.1f);

                // Clearing the target with null hands the view back to the touchpad.
                player.GetComponent<PlayerInput>().SetLookAtTarget(null);
                var onThePad = new Vector2(1800, 700);
                Hud.Finger(onThePad);
                // Four Moved frames, each putting the finger 200 pixels further left of the
                // starting point.
                for (var i = 1; i <= 4; i++)
                {
                    Hud.Finger(onThePad - new Vector2(200 * i, 0), TouchPhase.Moved);
                }

                World.Frames(3);
                // Each frame the finger moves 200 pixels to the left, and the two after the last, turn the view 9 degrees.
                var look = player.GetComponent<CharacterMover>().GetTargetPos() - Head(player).position;
                // The yaw is atan2(x, z) of the look, so it starts at 90. Six turning frames of 9
                // degrees each take off 54, which leaves 36, checked to whole degrees.
                Assert.Equal(90f - 54f, Mathf.Atan2(look.x, look.z) * Mathf.Rad2Deg, 0);
            }
        }

        [Fact]
        public void IsPlayerComponent_AsksWhetherTheRootIsTaggedPlayer()
        {
            using (new World())
            {
                // A child of the instantiated player prefab answers true; a standalone object
                // answers false.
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
                // The Sit button's first child is the sit icon and its second is the stand icon;
                // only their activeSelf is checked.
                var sit = CustomButton.AllButtons1["Sit"].transform;
                var sitIcon = sit.GetChild(0).gameObject;
                var standIcon = sit.GetChild(1).gameObject;
                World.Frames(2);

                // The first tap gives Run, with the sit icon shown and Sneak at 1. The second
                // gives Crouch, with the stand icon shown, the sit icon hidden and Sneak at -1.
                // Each tap is followed by one more frame before checking.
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
                // The style is set to Crouch directly, so SetStyleToRun has something to change;
                // after one frame the style is Run.
                styles.SetMoveStyle(MoveStyle.Crouch);

                styles.SetStyleToRun();
                World.Frames(1);

                Assert.Equal(MoveStyle.Run, styles.GetMoveStyle());
            }
        }

        [Fact]
        public void Camera_StandsAtTheEyesOfTheHead_AndSeesTheWorldsLayers()
        {
            using (new World())
            {
                var player = Interactions.GameRig.AtHome(new Vector3(1, 0, 3));
                World.Frames(30);

                var camera = Camera.main;
                var head = Head(player);
                // The head bone sits 1.6 above the character's root. The camera must stand at the
                // head plus (0, 0.1, 0.15) in the head's local axes, within a millimetre. The
                // camera shares the character's yaw, and its culling mask is exactly the six
                // listed layers, so any other layer is left unseen.
                Assert.Equal(1.6f, head.position.y - player.transform.position.y, 3);
                Assert.True(Vector3.Distance(head.position + head.TransformDirection(new Vector3(0, 0.1f, 0.15f)), camera.transform.position) < 0.001f);
                Assert.Equal(player.transform.eulerAngles.y, camera.transform.eulerAngles.y, 1);
                Assert.Equal(LayerMask.GetMask("Default", "TransparentFX", "Water", "Island", "Building", "Enemy"), camera.cullingMask);
            }
        }
    }
}
