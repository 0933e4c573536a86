/*
 * Checks the on-screen controls that feed CustomButton and CustomAxis: HUD buttons pressed by
 * simulated touches, the joystick driven by pointer events or by fingers, and the touchpad that
 * writes the look axes. Each test opens a World and shows the HUD through Hud.Show. It then
 * alternates Hud.Finger calls or direct pointer calls with World.Frames, so the engine's per-frame
 * updates see the input. Results are read back from the static AllButtons1 and AllAxis
 * dictionaries.
 */
using CustomInput;
using UnityEngine;
using Xunit;

namespace Tests.Controls
{
    public class CustomInputTests
    {
        [Fact]
        public void HudButton_PressAndRelease_AreEachSeenDuringTheNextFrameOnly()
        {
            using (new World())
            {
                Hud.Show();
                // The HUD gets one frame to run before the button is looked up and touched.
                World.Frames(1);
                var attack = CustomButton.AllButtons1["Attack"];

                // Hud.Finger has already run the Began frame and left a Stationary touch, so the
                // held state shows at once. The down edge is asserted only after one more frame,
                // and it is gone after the frame after that while the still finger keeps the
                // button held.
                Hud.Finger(Hud.Centre(attack));
                Assert.True(attack.GetButton());
                World.Frames(1);
                Assert.True(attack.GetButtonDown());
                World.Frames(1);
                Assert.False(attack.GetButtonDown());
                Assert.True(attack.GetButton());

                // The release mirrors the press: the Ended frame leaves no touches, so the held
                // state is false at once, the up edge reads true one frame later, and it reads
                // false the frame after.
                Hud.Finger(Hud.Centre(attack), TouchPhase.Ended);
                Assert.False(attack.GetButton());
                World.Frames(1);
                Assert.True(attack.GetButtonUp());
                World.Frames(1);
                Assert.False(attack.GetButtonUp());
            }
        }

        [Fact]
        public void HiddenButton_IsReleasedWithoutAnUpEdge()
        {
            using (new World())
            {
                Hud.Show();
                var attack = CustomButton.AllButtons1["Attack"];
                Hud.Finger(Hud.Centre(attack));

                // The button is hidden while the Stationary touch still rests on it; after one
                // frame it reports neither held nor an up edge.
                attack.gameObject.SetActive(false);
                World.Frames(1);

                Assert.False(attack.GetButton());
                Assert.False(attack.GetButtonUp());
            }
        }

        [Fact]
        public void Axis_AddsTheEngineAxisToTheValueTheStickWrote()
        {
            using (new World())
            {
                Hud.Show();
                var horizontal = CustomAxis.AllAxis["Horizontal"];
                // Value stands in for what the stick wrote, and GetAxisValue adds the engine axis
                // to it: 0.25 + 0.5 = 0.75.
                horizontal.Value = 0.25f;
                UnityEngine.Input.SetAxis("Horizontal", 0.5f);
                try
                {
                    Assert.Equal(0.75f, horizontal.GetAxisValue(), 3);
                }
                finally
                {
                    // Reset in finally, so a failing assertion still leaves the engine's
                    // Horizontal axis at 0 for whatever runs next.
                    UnityEngine.Input.SetAxis("Horizontal", 0f);
                }
            }
        }

        /// <summary>
        /// The rows imply full deflection at 80 pixels per unit of canvas scale, clamped to ±1:
        /// 40/80 = 0.5; -200/80 = -2.5, clamped to -1; at scale 2, 40/160 = 0.25 and 80/160 = 0.5.
        /// </summary>
        [Theory]
        [InlineData(1f, 40f, 0f, 0.5f, 0f)]
        [InlineData(1f, 0f, -200f, 0f, -1f)]
        [InlineData(2f, 40f, 80f, 0.25f, 0.5f)]
        public void JoystickDrag_GivesTheOffsetOverItsRange_ClampedAndScaledByTheCanvas(float canvasScale, float dx, float dy,
            float horizontal, float vertical)
        {
            using (new World())
            {
                var stick = Hud.Show().Joystick.GetComponent<CustomJoyStick>();
                SimpleUI.SimpleUI.Instance.GetCanvas().scaleFactor = canvasScale;

                // The drag offset is measured from this press point, which is why each row adds dx
                // and dy to the same 300, 200.
                stick.OnPointerDown(Hud.Pointer(300, 200));
                stick.OnDrag(Hud.Pointer(300 + dx, 200 + dy));

                Assert.Equal(horizontal, CustomAxis.AllAxis["Horizontal"].GetAxisValue(), 3);
                Assert.Equal(vertical, CustomAxis.AllAxis["Vertical"].GetAxisValue(), 3);
                // Releasing the pointer zeroes both axes exactly, whatever the drag gave.
                stick.OnPointerUp(Hud.Pointer());
                Assert.Equal(0f, CustomAxis.AllAxis["Horizontal"].GetAxisValue());
                Assert.Equal(0f, CustomAxis.AllAxis["Vertical"].GetAxisValue());
            }
        }

        [Fact]
        public void Joystick_DraggedByAFinger_HeldWhileItIsDown_ReleasedWhenNoneIs()
        {
            using (new World())
            {
                var stick = Hud.Show().Joystick.GetComponent<CustomJoyStick>();
                World.Frames(1);
                Hud.Finger(Hud.Centre(stick));
                // An 80-pixel upward drag from the stick's centre gives the full Vertical value of
                // 1, as in the first row of the theory above.
                Hud.Finger(Hud.Centre(stick) + new Vector2(0, 80), TouchPhase.Moved);
                World.Frames(1);
                Assert.Equal(1f, CustomAxis.AllAxis["Vertical"].GetAxisValue(), 3);

                // With no arguments SetTouches leaves no finger on the screen; one frame later the
                // stick lets go and Vertical is 0.
                UnityEngine.Input.SetTouches();
                World.Frames(1);
                Assert.Equal(0f, CustomAxis.AllAxis["Vertical"].GetAxisValue());
            }
        }

        [Fact]
        public void JoystickDraggedOntoItsCentre_GivesNoMovement()
        {
            using (new World())
            {
                var stick = Hud.Show().Joystick.GetComponent<CustomJoyStick>();
                stick.OnPointerDown(Hud.Pointer(300, 200));
                // A drag back onto the press point is a zero-length offset, and it yields exactly
                // 0 on both axes rather than any direction.
                stick.OnDrag(Hud.Pointer(300, 200));

                Assert.Equal(0f, CustomAxis.AllAxis["Horizontal"].GetAxisValue());
                Assert.Equal(0f, CustomAxis.AllAxis["Vertical"].GetAxisValue());
            }
        }

        [Fact]
        public void TouchpadDrag_GivesTheLookAxes_AndTwoIdleFramesZeroThem()
        {
            using (new World())
            {
                Hud.Show();
                World.Frames(1);
                var onThePad = new Vector2(1300, 700);

                Hud.Finger(onThePad);
                Hud.Finger(onThePad + new Vector2(20, -8), TouchPhase.Moved);

                // delta × 0.15 × the sensitivity setting (5 by default) / 5
                Assert.Equal(3f, CustomAxis.AllAxis["Mouse X"].GetAxisValue(), 3);
                // With the default setting the factor is 0.15, so a delta of 20 gives 3 and a
                // delta of -8 gives -1.2.
                Assert.Equal(-1.2f, CustomAxis.AllAxis["Mouse Y"].GetAxisValue(), 3);
                // The value survives the next two frames with the finger held still, and the third
                // idle frame clears both look axes.
                World.Frames(2);
                Assert.Equal(3f, CustomAxis.AllAxis["Mouse X"].GetAxisValue(), 3);
                World.Frames(1);
                Assert.Equal(0f, CustomAxis.AllAxis["Mouse X"].GetAxisValue());
                Assert.Equal(0f, CustomAxis.AllAxis["Mouse Y"].GetAxisValue());
            }
        }
    }
}
