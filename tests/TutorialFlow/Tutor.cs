using System;
using System.Reflection;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tutorial;
using UI.PlayerControls;
using UnityEngine;

namespace Tests.TutorialFlow
{
    /// <summary>
    /// The home island for the tutorial: the host's HomeLocation (Scene is its object with the borders and the targets:
    /// the start chest, the enemy spawn place, the building places) and its building site, with the HUD, whose tutorial
    /// part (TutorialManager, TutorialButtonsManager, GestureManager) leads the steps, and the player standing at the
    /// given place. The scene stands for the given one, as far as the tutorial asks.
    /// </summary>
    internal sealed class Tutor : IDisposable
    {
        public readonly HUDView Hud;
        public readonly TutorialManager Manager;
        public readonly GameObject Scene;
        public readonly Building.Site Site;

        public Tutor(TutorialStep step, Vector3 playerPosition, string scene = "HomeLocation")
        {
            Module.SetStep(step);
            Scene = Controls.Hud.Home().GetComponentInChildren<TargetManager>().gameObject;
            SceneNames.CurrentScene = scene;
            Hud = Controls.Hud.Show();
            Manager = Hud.GetComponentInChildren<TutorialManager>();
            Site = new Building.Site(playerPosition, step);
        }

        public GameObject Player => Site.Player;

        public static TutorialModule Module => UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>();

        public static TutorialStep Step => Module.GetStep();

        /// <summary>The step the tutorial's state machine is in.</summary>
        public TutorialStep State => ((FSM.FiniteStateMachine<TutorialManager, TutorialStep>)typeof(TutorialManager)
            .GetField("FSM", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Manager)).GetCurrentState().StateID;

        public GameObject Find(string path)
        {
            var current = Hud.transform;
            foreach (var name in path.Split('/'))
            {
                for (var i = 0; i < current.childCount; i++)
                {
                    if (current.GetChild(i).name == name)
                    {
                        current = current.GetChild(i);
                        break;
                    }
                }
            }

            return current.gameObject;
        }

        public void Dispose()
        {
            // The steps hook these static events and unhook them only on leaving the step.
            Core.Character.InputSpace.PlayerInput.IsLockMove = false;
            Core.Building.BuildUnit.OnTutorBuild = () => { };
            Core.Building.FurnUnit.OnTutorBuild = () => { };
            Core.Interactions.Concrete.ChopInteraction.OnTutorChop = () => { };
            Core.Interactions.Concrete.PickupInteraction.OnTutorPickup = () => { };
        }
    }
}
