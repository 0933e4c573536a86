using System.Linq;
using SimpleUI;
using Tests.Controls;
using UnityEngine;

namespace Tests.Building
{
    /// <summary>
    /// What the home island holds for building: the raft (a Building tagged "BuildingSite": an immortal foundation
    /// with a wall on it, an anchor for a floor on its -z side and one for furniture on top) and the FurnSaver that keeps
    /// the furniture, beside the HUD (with its building UI) and the player. Pieces and their anchors are on the layer
    /// "Building", furniture anchors on "FurnAnchor".
    /// </summary>
    internal sealed class Site
    {
        private const string RaftJson = """
            { "name": "Raft", "tag": "BuildingSite", "components": [ { "type": "Core.Building.Building" }, { "type": "Core.Building.FurnSaver" } ], "children": [
              { "name": "Foundation", "layer": "Building", "components": [ { "type": "UnityEngine.BoxCollider", "fields": { "size": [2, 0.2, 2] } },
                { "type": "Core.Building.Stability", "fields": { "_anchorTrans": [], "_stabilityDirections": [], "_isImmortal": true, "_buildID": 1, "_stability": 100 } },
                { "type": "Core.Building.BuildUnit", "fields": { "_level": 1 } },
                { "type": "Core.Building.Destroying", "fields": { "_destroyPref": { "ref": "Templates/Debris" } } },
                { "type": "Core.Interactions.Concrete.BuildUpgradeInteraction", "fields": { "_buildType": "floor" } } ], "children": [
                { "name": "Wall", "position": [0, 1, 0], "components": [
                  { "type": "Core.Building.Stability", "fields": { "_anchorTrans": [], "_stabilityDirections": [], "_buildID": 2, "_stability": 50, "_minStability": 15 } },
                  { "type": "Core.Building.BuildUnit", "fields": { "_level": 1 } },
                  { "type": "Core.Building.Destroying", "fields": { "_destroyPref": { "ref": "Templates/Debris" } } },
                  { "type": "Core.Interactions.Concrete.BuildRemoveInteraction", "fields": { "_buildType": "wall" } } ] },
                { "name": "Anchor", "tag": "Anchor", "layer": "Building", "position": [0, 0, -1], "rotation": [0, 180, 0],
                  "components": [ { "type": "UnityEngine.BoxCollider", "fields": { "isTrigger": true, "size": [0.5, 0.5, 0.5] } } ] },
                { "name": "FurnAnchor", "layer": "FurnAnchor", "position": [0.5, 0.15, 0.5],
                  "components": [ { "type": "UnityEngine.BoxCollider", "fields": { "isTrigger": true, "size": [0.5, 0.1, 0.5] } },
                    { "type": "Core.Building.FurnAnchor" } ] } ] },
              { "name": "Templates", "active": false, "children": [ { "name": "Debris", "tag": "Debris" } ] } ] }
            """;

        public readonly BuildingShower Shower;
        public readonly GameObject Raft;
        public readonly GameObject Player;

        public Site(Vector3 playerPosition)
        {
            Shower = Hud.Show().GetComponentInChildren<BuildingShower>();
            Raft = Hud.Build(RaftJson);
            Player = Hud.Player(playerPosition);
            World.Frames(2);
        }

        public Transform Foundation => Raft.transform.GetChild(0);

        public Transform Wall => Foundation.GetChild(0);

        /// <summary>The building UI's object of that name.</summary>
        public GameObject Child(string name)
        {
            return Shower.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
        }

        /// <summary>A tap on the HUD's build button, and the 1.5 s the building panels take to slide in or out.</summary>
        public void ClickBuildButton()
        {
            Hud.Tap(Child("Open"));
            World.Frames(45);
        }
    }
}
