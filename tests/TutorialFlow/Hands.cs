using System;
using System.Linq;
using System.Threading;
using Core.Character.InputSpace;
using Tests.Controls;
using UI.PlayerControls;
using UnityEngine;

namespace Tests.TutorialFlow
{
    /// <summary>
    /// The player's fingers on the HUD of the host's home island: drags on the touchpad to turn the view, the joystick to
    /// walk, taps and drags on the controls and windows. They only read where things stand to know where to touch.
    /// </summary>
    internal static class Hands
    {
        /// <summary>
        /// Found by tag on every access, so it always reads whichever player object is in the scene
        /// now.
        /// </summary>
        public static Transform Player => GameObject.FindWithTag("Player").transform;

        /// <summary>The HUD's object of that name.</summary>
        public static Transform Control(string name)
        {
            // Inactive children are searched too, so hidden controls can be found; First throws if
            // no object has that name.
            return SimpleUI.SimpleUI.Instance.Get<HUDView>().GetComponentsInChildren<Transform>(true).First(t => t.name == name);
        }

        /// <summary>A tap on a control, once the frame that shows it is past.</summary>
        public static void Tap(Component control)
        {
            // One frame is let pass first, so the control is on screen before it is tapped.
            World.Frames(1);
            Hud.Tap(control.gameObject);
        }

        /// <summary>How far a point lies to the right of where the player faces, in degrees.</summary>
        public static float Bearing(Vector3 point)
        {
            var local = Player.InverseTransformPoint(point);
            // Zero is straight ahead, positive to the right, within -180 to 180; a point one unit
            // right and one unit ahead gives 45.
            return Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
        }

        /// <summary>How far a point lies below where the view looks, in degrees.</summary>
        public static float Pitch(Vector3 point)
        {
            var view = Camera.main.transform;
            return Dip(point - view.position) - Dip(view.forward);
        }

        private static float Dip(Vector3 direction)
        {
            // Degrees below the horizontal, so Pitch is how far the point dips below where the
            // view dips.
            return Mathf.Atan2(-direction.y, new Vector2(direction.x, direction.z).magnitude) * Mathf.Rad2Deg;
        }

        /// <summary>A finger dragged across the touchpad, and up or down, until the view is turned to the point.</summary>
        public static void Look(Vector3 point)
        {
            // The finger starts at this screen point, in pixels, on the touchpad.
            var at = new Vector2(1300, 700);
            Hud.Finger(at);
            // Stops within 2 degrees of bearing and 1 of pitch, or after 300 frames, without
            // failing; callers check the result.
            for (var frame = 0; frame < 300 && (Mathf.Abs(Bearing(point)) > 2f || Mathf.Abs(Pitch(point)) > 1f); frame++)
            {
                // Each frame moves twice the remaining angle in pixels, capped at 40; 10 degrees
                // off gives 20 px. Pitch is negated so a point below drags the finger down.
                at += new Vector2(Mathf.Clamp(Bearing(point) * 2f, -40f, 40f), -Mathf.Clamp(Pitch(point) * 2f, -40f, 40f));
                Hud.Finger(at, TouchPhase.Moved);
            }

            Hud.Finger(at, TouchPhase.Ended);
        }

        /// <summary>The joystick pushed towards the point (a thumb never quite still) until the player is that near.</summary>
        public static void WalkTo(Vector3 point, float within)
        {
            var stick = Hud.Centre(SimpleUI.SimpleUI.Instance.Get<HUDView>().Joystick.transform);
            Hud.Finger(stick);
            for (var frame = 0; frame < 2000 && Vector3.Distance(Player.position, point) > within; frame++)
            {
                var local = Player.InverseTransformPoint(point);
                // A fixed 80 px push towards the point, plus a 1 px sideways shift on odd frames,
                // so the finger's position changes every frame.
                Hud.Finger(stick + new Vector2(local.x, local.z).normalized * 80 + new Vector2(frame % 2, 0), TouchPhase.Moved);
            }

            Hud.Finger(stick, TouchPhase.Ended);
        }

        /// <summary>A finger pressing on one object, dragged onto the other and lifted there.</summary>
        public static void Drag(Component from, Component to)
        {
            Hud.Finger(Hud.Centre(from));
            // A move to the halfway point comes first, so the finger passes between the two
            // objects before it reaches the second.
            Hud.Finger(Vector2.Lerp(Hud.Centre(from), Hud.Centre(to), 0.5f), TouchPhase.Moved);
            Hud.Finger(Hud.Centre(to), TouchPhase.Moved);
            Hud.Finger(Hud.Centre(to), TouchPhase.Ended);
        }

        /// <summary>A finger held on a control while the condition does not hold.</summary>
        public static void Hold(Component control, Func<bool> done)
        {
            Hud.Finger(Hud.Centre(control));
            Until(done);
            Hud.Finger(Hud.Centre(control), TouchPhase.Ended);
        }

        /// <summary>Frames, each a thirtieth of a second, until the condition holds; with realTime, the player also waits
        /// that long by the clock (a craft takes its seconds of the clock).</summary>
        public static void Until(Func<bool> done, bool realTime = false)
        {
            // At most 300 frames, ten seconds at 30 a second; it returns without failing when the
            // condition never holds.
            for (var frame = 0; frame < 300 && !done(); frame++)
            {
                if (realTime)
                {
                    // 33 ms is about one thirtieth of a second, matching one frame.
                    Thread.Sleep(33);
                }

                World.Frames(1);
            }
        }

        /// <summary>A frame for the tutorial to lead the view, and frames until the view has turned to its target and come
        /// to rest.</summary>
        public static void UntilLookingAtTheTarget()
        {
            World.Frames(1);
            var view = Camera.main.transform.forward;
            var still = 0;
            Until(() =>
            {
                var target = Player.GetComponent<PlayerInput>().GetLookTarget();
                // The forward from the last check is compared with the current one, then replaced
                // by it; any movement resets the count.
                still = Vector3.Angle(view, view = Camera.main.transform.forward) < 0.01f ? still + 1 : 0;
                // The view has to be still on two checks in a row, with the look target straight
                // ahead within half a degree.
                return target != null && Mathf.Abs(Bearing(target.position)) < 0.5f && still > 1;
            });
        }
    }
}
