using System.Collections.Generic;
using CustomInput;
using Host;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Tests.Controls
{
    /// <summary>What the island scenes hold for the player's controls: the main camera, the HUD and the player.</summary>
    internal static class Hud
    {
        public static HUDView Show()
        {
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
            if (!Scenes.Home.Root)
            {
                Scenes.Register();
                SceneManager.LoadScene(SceneNames.HomeScene);
                World.Frames(1);
            }

            return Scenes.Home.Root;
        }

        public static GameObject Player(Vector3 position)
        {
            var player = Object.Instantiate(Resources.Load<GameObject>("Player/Character"));
            player.transform.position = position;
            player.SetActive(true);
            return player;
        }

        public static PointerEventData Pointer(float x = 0, float y = 0)
        {
            return new PointerEventData(EventSystem.current) { position = new Vector2(x, y) };
        }

        /// <summary>A tap on a HUD button: down in one frame, up in the next.</summary>
        public static void Tap(string button)
        {
            CustomButton.AllButtons1[button].OnPointerDown(Pointer());
            World.Frames(1);
            CustomButton.AllButtons1[button].OnPointerUp(Pointer());
            World.Frames(1);
        }
    }

    /// <summary>The errors and exceptions the engine logs while it is open.</summary>
    internal sealed class ErrorLog : System.IDisposable
    {
        public readonly List<string> Errors = new List<string>();

        public ErrorLog()
        {
            Application.logMessageReceivedThreaded += Add;
        }

        public void Dispose()
        {
            Application.logMessageReceivedThreaded -= Add;
        }

        private void Add(string message, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                Errors.Add(message);
            }
        }
    }
}
