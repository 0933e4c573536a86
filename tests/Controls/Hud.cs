using System.Collections.Generic;
using CustomInput;
using Host;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Controls
{
    /// <summary>What the island scenes hold for the player's controls: the main camera, the HUD and the player.</summary>
    internal static class Hud
    {
        public static HUDView Show()
        {
            // This adds a camera tagged MainCamera when the scene has none, so Camera.main is not
            // null when the HUD comes up.
            if (Camera.main == null)
            {
                new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            }

            SimpleUI.SimpleUI.Instance.Show<HUDView>();
            return SimpleUI.SimpleUI.Instance.Get<HUDView>();
        }

        /// <summary>Builds scene objects written in the prefab form of README.md, as a scene file would hold them.</summary>
        public static GameObject Build(string json)
        {
            return Engine.Build(json);
        }

        /// <summary>The host's home island, loaded as the loader loads it (unless it is up already).</summary>
        public static GameObject Home()
        {
            // A destroyed root also tests false here, so a home scene that was unloaded is loaded
            // again.
            if (!Scenes.Home.Root)
            {
                Scenes.Register();
                SceneManager.LoadScene(SceneNames.HomeScene);
                // SceneManager.LoadScene completes in the following frame, so one frame passes
                // before the root is read.
                World.Frames(1);
            }

            return Scenes.Home.Root;
        }

        public static GameObject Player(Vector3 position)
        {
            var player = Object.Instantiate(Resources.Load<GameObject>("Player/Character"));
            player.transform.position = position;
            // The player is activated explicitly, so the prefab's own active flag does not matter.
            player.SetActive(true);
            return player;
        }

        public static PointerEventData Pointer(float x = 0, float y = 0)
        {
            // With no arguments, the pointer is at the screen origin.
            return new PointerEventData(EventSystem.current) { position = new Vector2(x, y) };
        }

        /// <summary>The centre of a UI object's rect on the screen.</summary>
        public static Vector2 Centre(Component ui)
        {
            var corners = new Vector3[4];
            ((RectTransform)ui.transform).GetWorldCorners(corners);
            // World corners 0 and 2 are the bottom-left and top-right corners, so their midpoint
            // is the rect's centre.
            return (corners[0] + corners[2]) / 2;
        }

        /// <summary>One finger on the screen for a frame (Began presses there, Moved drags it there, Ended lifts it),
        /// then held still there until the next.</summary>
        public static void Finger(Vector2 at, TouchPhase phase = TouchPhase.Began)
        {
            Input.SetTouches(new Touch { position = at, phase = phase });
            World.Frames(1);
            // After the frame, the finger stays as Stationary, so the next frame does not see the
            // Began or Moved phase again. An Ended touch leaves the screen empty.
            Input.SetTouches(phase == TouchPhase.Ended ? new Touch[0] : new[] { new Touch { position = at, phase = TouchPhase.Stationary } });
        }

        /// <summary>A tap on a HUD control: a finger down on its centre (which must be on the screen) in one frame, up in
        /// the next, and a frame that sees the release.</summary>
        public static void Tap(GameObject control)
        {
            // A touch off the screen reaches no control, so the tap fails here with the control's
            // name rather than later.
            Assert.True(new Rect(0, 0, Screen.width, Screen.height).Contains(Centre(control.transform)), control.name + " is off the screen");
            Finger(Centre(control.transform));
            Finger(Centre(control.transform), TouchPhase.Ended);
            // The up edge is seen one frame after the release, so this extra frame lets the tap's
            // effect happen.
            World.Frames(1);
        }

        public static void Tap(string button)
        {
            Tap(CustomButton.AllButtons1[button].gameObject);
        }
    }

    /// <summary>The errors and exceptions the engine logs while it is open.</summary>
    internal sealed class ErrorLog : System.IDisposable
    {
        public readonly List<string> Errors = new List<string>();

        public ErrorLog()
        {
            // The threaded event also carries messages logged off the main thread.
            Application.logMessageReceivedThreaded += Add;
        }

        public void Dispose()
        {
            // After disposal, nothing more is added to Errors.
            Application.logMessageReceivedThreaded -= Add;
        }

        private void Add(string message, string stackTrace, LogType type)
        {
            // Only Error and Exception are kept; Log, Warning and Assert messages are ignored.
            if (type == LogType.Error || type == LogType.Exception)
            {
                Errors.Add(message);
            }
        }
    }
}
