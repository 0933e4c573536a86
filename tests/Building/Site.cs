using System.Linq;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using Tests.Controls;
using UI.PlayerControls;
using UnityEngine;

namespace Tests.Building
{
    /// <summary>
    /// The home island (the host's HomeLocation, with the raft tagged "BuildingSite": an immortal foundation with a wall
    /// on it, an anchor for a floor and one for furniture, the FurnSaver and the mark of the next foundation), the HUD
    /// with its building UI, shown once the island is up, as the loader shows it, and the player, whose tutorial is at
    /// the given step (done, unless a tutorial test says otherwise).
    /// </summary>
    internal sealed class Site
    {
        public readonly BuildingShower Shower;
        public readonly GameObject Raft;
        public readonly GameObject Player;

        public Site(Vector3 playerPosition, TutorialStep tutorial = TutorialStep.Completed)
        {
            // The tutorial step is set before the HUD and island load, so whatever reads it at
            // startup sees the requested step.
            UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().SetStep(tutorial);
            Hud.Home();
            Shower = Hud.Show().GetComponentInChildren<BuildingShower>();
            // Looked up only after Show, since the raft is looked up once the island is up.
            Raft = GameObject.FindWithTag("BuildingSite");
            Player = Hud.Player(playerPosition);
            World.Frames(2);
        }

        /// <summary>
        /// Relies on the raft's child order: the foundation first, and the wall first under it.
        /// </summary>
        public Transform Foundation => Raft.transform.GetChild(0);

        public Transform Wall => Foundation.GetChild(0);

        /// <summary>A floor piece on the foundation, as the build mode places it.</summary>
        public Transform Floor()
        {
            var floor = Object.Instantiate(Resources.Load<GameObject>("Building/Floor"), Foundation).transform;
            World.Frames(1);
            return floor;
        }

        /// <summary>The building UI's object of that name.</summary>
        public GameObject Child(string name)
        {
            // Inactive objects are included, because tabs and panels are hidden until the panels
            // open.
            return Shower.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
        }

        /// <summary>A tap on the HUD's build button, and the 1.5 s the building panels take to slide in or out.</summary>
        public void ClickBuildButton()
        {
            Hud.Tap(Child("Open"));
            // At the 1/30 s step the bolt test implies, 45 frames cover the 1.5 s slide.
            World.Frames(45);
        }
    }
}
