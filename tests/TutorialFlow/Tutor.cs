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
    /// The home island as its scene holds it for the tutorial: the borders, the targets (the start chest, the enemy
    /// spawn place, the building places) and the building site, with the HUD, whose tutorial part (TutorialManager,
    /// TutorialButtonsManager, GestureManager) leads the steps, and the player standing at the given place.
    /// </summary>
    internal sealed class Tutor : IDisposable
    {
        private const string SceneJson = """
            { "name": "Home", "components": [
                { "type": "Tutorial.BorderManager", "fields": { "_borderUnits": [ { "Step": "OpenShop", "_borderObj": { "ref": "ShopBorder" },
                  "_spawnPoint": { "ref": "Targets/StartChest" } } ] } },
                { "type": "Tutorial.TargetManager", "fields": { "_tutTargetPref": { "ref": "Marks/Target" }, "_tutEffectPrefs": { "ref": "Marks/Effect" },
                  "_targetUnits": [ { "_name": "StartChest", "_targetObj": { "ref": "Targets/StartChest" } },
                    { "_name": "EnemySpawnPlace", "_targetObj": { "ref": "Targets/EnemySpawnPlace" } },
                    { "_name": "BuildingPlace_0", "_targetObj": { "ref": "Targets/BuildingPlace_0" } },
                    { "_name": "BuildingPlace_1", "_targetObj": { "ref": "Targets/BuildingPlace_1" } } ] } } ],
              "children": [
                { "name": "ShopBorder", "active": false },
                { "name": "Targets", "children": [ { "name": "StartChest", "position": [0, 0, 10] }, { "name": "EnemySpawnPlace", "position": [5, 0, 0] },
                  { "name": "BuildingPlace_0", "position": [0, 0, -20] }, { "name": "BuildingPlace_1", "position": [2, 0, -20] } ] },
                { "name": "Marks", "active": false, "children": [ { "name": "Target", "tag": "TutorTarget", "components": [ { "type": "Tutorial.TargetMoverRotator" } ] },
                  { "name": "Effect" } ] } ] }
            """;

        public readonly HUDView Hud;
        public readonly TutorialManager Manager;
        public readonly GameObject Scene;
        public readonly Building.Site Site;

        public Tutor(TutorialStep step, Vector3 playerPosition, string scene = "HomeLocation")
        {
            SceneNames.CurrentScene = scene;
            Module.SetStep(step);
            Scene = Controls.Hud.Build(SceneJson);
            Hud = Controls.Hud.Show();
            Manager = Hud.GetComponentInChildren<TutorialManager>();
            Site = new Building.Site(playerPosition);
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
