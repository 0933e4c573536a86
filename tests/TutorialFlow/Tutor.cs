using System;
using System.Reflection;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tests.Controls;
using Tutorial;
using UI.PlayerControls;
using UnityEngine;

namespace Tests.TutorialFlow
{
    /// <summary>
    /// The home island for the tutorial: the HUD with the tutorial's manager over its buttons (TutorialManager,
    /// TutorialButtonsManager, GestureManager), the host's HomeLocation (Scene is its object holding the borders and the
    /// targets) and the player standing at the given place.
    /// </summary>
    internal sealed class Tutor : IDisposable
    {
        private const string ManagerJson = """
            { "name": "Tutorial", "rect": true, "active": false, "components": [
                { "type": "Tutorial.TutorialManager", "fields": { "_tutButtonsManager": { "ref": "" }, "_tutGestureManager": { "ref": "" } } },
                { "type": "Tutorial.TutorialButtonsManager" },
                { "type": "Tutorial.GestureManager", "fields": { "_swipeGesturePref": { "ref": "Gestures/Swipe" },
                  "_moveGesturePref": { "ref": "Gestures/Move" }, "_buttonGesturePref": { "ref": "Gestures/Button" } } } ],
              "children": [ { "name": "Gestures", "active": false, "children": [ { "name": "Swipe" }, { "name": "Move" }, { "name": "Button" } ] } ] }
            """;

        private static readonly (string Name, string Path)[] Buttons =
        {
            ("Sneak", "Sit"), ("Auto", "AutoHarvest"), ("AutoBody", "AutoHarvest"), ("Inventory", "Inventory"), ("Craft", "Craft"),
            ("Shop", "Shop"), ("Aiming", "MainActionButtons/Aiming"), ("Interaction", "MainActionButtons/Interact"),
            ("Raft", "Raft"), ("Joystick", "Joystick"), ("Touchpad", "Touchpad")
        };

        public readonly HUDView Hud;
        public readonly TutorialManager Manager;
        public readonly GameObject Scene;
        public readonly GameObject Player;

        public Tutor(TutorialStep step, Vector3 playerPosition, string scene = "HomeLocation", Action<TutorialManager> beforeStart = null)
        {
            Module.SetStep(step);
            Hud = Controls.Hud.Show();
            Scene = Controls.Hud.Home().GetComponentInChildren<TargetManager>().gameObject;
            SceneNames.CurrentScene = scene;
            Player = Controls.Hud.Player(playerPosition);
            var tutorial = Controls.Hud.Build(ManagerJson);
            tutorial.transform.SetParent(Hud.transform, false);
            Manager = tutorial.GetComponent<TutorialManager>();
            Manager.AttackButtonRect = Find("MainActionButtons/Attack").GetComponent<RectTransform>();
            var unitType = typeof(TutorialButtonsManager).GetNestedType("ButtonUnit", BindingFlags.NonPublic);
            var units = Array.CreateInstance(unitType, Buttons.Length);
            for (var i = 0; i < Buttons.Length; i++)
            {
                var unit = Activator.CreateInstance(unitType);
                Fields.Set(unit, "_name", Buttons[i].Name);
                Fields.Set(unit, "_mainButtonContainer", Find(Buttons[i].Path));
                units.SetValue(unit, i);
            }

            Fields.Set(tutorial.GetComponent<TutorialButtonsManager>(), "_buttonUnits", units);
            beforeStart?.Invoke(Manager);
            tutorial.SetActive(true);
            World.Frames(1);
        }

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
            SceneNames.CurrentScene = null;
            Core.Character.InputSpace.PlayerInput.IsLockMove = false;
            Core.Building.BuildUnit.OnTutorBuild = () => { };
            Core.Building.FurnUnit.OnTutorBuild = () => { };
            Core.Interactions.Concrete.ChopInteraction.OnTutorChop = () => { };
            Core.Interactions.Concrete.PickupInteraction.OnTutorPickup = () => { };
        }
    }
}
