using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests.Interactions
{
    /// <summary>
    /// What a scene holds for the island, interaction, combat and mob tests: the HUD, the player, serialized fields.
    /// </summary>
    internal static class GameRig
    {
        /// <summary>
        /// global:: makes the name resolve from the root namespace rather than from inside Tests.
        /// </summary>
        public static T Get<T>() where T : class, global::SharedLogic.Core.ISharedModule
        {
            return UnitySharedLogic.Instance.SharedLogic.Get<T>();
        }

        /// <summary>The island as InSphereGenerator leaves it: entered, with sphere 0 holding objects 0..2, and the HUD.</summary>
        public static void Island()
        {
            SceneManager.LoadScene("ForestIsland");
            // Unity finishes SceneManager.LoadScene only in the next frame, so one frame runs
            // before the island is used.
            World.Frames(1);
            var islands = Get<IslandObjectsModule>();
            islands.EnterIsland("ForestIsland");
            // Sphere 0 holds objects 0, 1 and 2 only. The harvest tests spawn and check only those
            // indices.
            islands.RegisterSphereInfo("ForestIsland", 0, 0, Enumerable.Range(0, 3).Select(IslandObject.CreateById).ToArray());
            Hud();
        }

        /// <summary>The HUD with its buttons (Attack, Interact, Aiming, Sit, AutoHarvest) and the minimap.</summary>
        public static HUDView Hud()
        {
            global::SimpleUI.SimpleUI.Instance.Show<HUDView>();
            return global::SimpleUI.SimpleUI.Instance.Get<HUDView>();
        }

        /// <summary>The player as SceneLoader spawns it, over the HUD.</summary>
        public static GameObject Player(Vector3 position)
        {
            Controls.Hud.Show();
            var player = Controls.Hud.Player(position);
            World.Frames(1);
            return player;
        }

        /// <summary>The point of the island's ground under the point.</summary>
        public static Vector3 Ground(Vector3 point)
        {
            // The ray starts 100 above the point and reaches 200, so ground within 100 above or
            // below is found. It hits only the Island layer and skips triggers. On a miss,
            // hit.point is the default zero vector.
            Physics.Raycast(point + Vector3.up * 100f, Vector3.down, out var hit, 200f, LayerMask.GetMask("Island"), QueryTriggerInteraction.Ignore);
            return hit.point;
        }

        /// <summary>The player standing on the host's home island, past the tutorial.</summary>
        public static GameObject AtHome(Vector3 position)
        {
            CompleteTutorial();
            Controls.Hud.Home();
            return Player(position);
        }

        /// <summary>The text the HUD's small notification shows.</summary>
        public static string Notice()
        {
            // First throws if no small notification view exists.
            var view = global::UnityEngine.Object.FindObjectsOfType<global::SimpleUI.Craft.CraftNotifications.NotificationView>()
                .First(v => v.NotifType == global::UI.NotifType.Small);
            return ((global::TMPro.TMP_Text)Fields.Get<object>(view, "_text")).text;
        }

        public static void CompleteTutorial()
        {
            Get<TutorialModule>().SetStep(TutorialStep.Completed);
        }

        /// <summary>The value an animator parameter was given, or null.</summary>
        public static object Param(Animator animator, string name)
        {
            // The test animator keeps its set values keyed by the hash of the parameter name. A
            // parameter that was never set gives null.
            var values = (Dictionary<int, object>)Fields.Get<object>(animator, "_values");
            return values.TryGetValue(Animator.StringToHash(name), out var value) ? value : null;
        }
    }
}
