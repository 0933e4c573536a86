using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tutorial;
using UI.PlayerControls;
using UnityEngine;

namespace Tests.TutorialFlow
{
    /// <summary>
    /// The home island for the tutorial's guidance: the host's HomeLocation (Scene is its object with the borders and the
    /// targets: the start chest, the enemy spawn place, the building places) with the HUD, whose tutorial part
    /// (TutorialManager, TutorialButtonsManager, GestureManager) leads the steps, the tutorial at the given step.
    /// </summary>
    internal sealed class Tutor
    {
        public readonly HUDView Hud;
        public readonly TutorialManager Manager;
        public readonly GameObject Scene;

        public Tutor(TutorialStep step)
        {
            // The step is set before the home island and the HUD are shown, so the tutorial part
            // finds it already in place.
            UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().SetStep(step);
            Scene = Controls.Hud.Home().GetComponentInChildren<TargetManager>().gameObject;
            SceneNames.CurrentScene = SceneNames.HomeScene;
            Hud = Controls.Hud.Show();
            Manager = Hud.GetComponentInChildren<TutorialManager>();
            // Two frames for the shown HUD and its tutorial part to start.
            World.Frames(2);
        }

        public GameObject Find(string path)
        {
            var current = Hud.transform;
            // Each name is looked up among the direct children only. A name with no match leaves
            // the search where it was, so it never fails.
            foreach (var name in path.Split('/'))
            {
                for (var i = 0; i < current.childCount; i++)
                {
                    if (current.GetChild(i).name == name)
                    {
                        current = current.GetChild(i);
                        // With duplicate names, the first child wins.
                        break;
                    }
                }
            }

            return current.gameObject;
        }
    }
}
