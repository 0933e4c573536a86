using CustomInput;
using SimpleUI;
using Tests.Controls;
using UnityEngine;

namespace Tests.Building
{
    /// <summary>
    /// The home island (the host's HomeLocation: the raft tagged "BuildingSite", with a wall on its foundation, and the
    /// FurnSaver) with the building UI (BuildingShower, its open/close button, the build and furniture managers, the
    /// building list, the furniture tab and list, the upgrade and delete panels, the floor's ghost) in the HUD, up before
    /// the island loads, as its pieces look the UI up when they wake; and the player.
    /// </summary>
    internal sealed class Site
    {
        private const string UiJson = """
            { "name": "BuildingUI", "rect": true, "active": false,
              "components": [ { "type": "SimpleUI.BuildingShower", "fields": {
                "_closeButton": { "ref": "Open" }, "_buildButton": { "ref": "Open" }, "_state": "Hide",
                "_buildTrans": { "ref": "Panel" }, "_buttonsTrans": { "ref": "Panel" }, "_bottomButtonsTrans": { "ref": "Panel" },
                "_buildingManagerObj": { "ref": "Builds" }, "_upgradingManagerObj": { "ref": "Upgrades" },
                "_furnituringManagerObj": { "ref": "Furnitures" }, "_destroyingManagerObj": { "ref": "Removals" },
                "UpgradeUI": { "ref": "Panel/Upgrade" }, "DeleteUI": { "ref": "Panel/Delete" } } } ],
              "children": [
                { "name": "Open", "rect": true, "components": [ { "type": "UnityEngine.UI.Image" }, { "type": "UnityEngine.UI.Button" },
                  { "type": "ShowHideBuildButton", "fields": { "_buildingShower": { "ref": "" }, "_buildManager": { "ref": "Builds" },
                    "_furnManager": { "ref": "Furnitures" } } } ] },
                { "name": "Panel", "rect": true, "children": [
                  { "name": "Upgrade", "rect": true, "components": [ { "type": "SimpleUI.UpgradeUnitUI", "fields": {
                    "_mainIcon": { "ref": "Panel/Upgrade/Icon" }, "_textLabel": { "ref": "Panel/Upgrade/Label" } } } ], "children": [
                    { "name": "Icon", "rect": true, "components": [ { "type": "UnityEngine.UI.Image" } ] },
                    { "name": "Label", "rect": true, "components": [ { "type": "TMPro.TextMeshProUGUI" } ] } ] },
                  { "name": "Delete", "rect": true, "components": [ { "type": "SimpleUI.DeleteUnitUI", "fields": {
                    "_mainIcon": { "ref": "Panel/Delete/Icon" }, "_textLabel": { "ref": "Panel/Delete/Label" } } } ], "children": [
                    { "name": "Icon", "rect": true, "components": [ { "type": "UnityEngine.UI.Image" } ] },
                    { "name": "Label", "rect": true, "components": [ { "type": "TMPro.TextMeshProUGUI" } ] } ] } ] },
                { "name": "BuildList", "rect": true, "children": [ { "name": "Viewport", "rect": true, "children": [ { "name": "Content", "rect": true } ] } ] },
                { "name": "FurnTab", "rect": true, "components": [ { "type": "UnityEngine.UI.Toggle", "fields": { "_isOn": false } } ] },
                { "name": "FurnList", "rect": true, "children": [ { "name": "Scrollbar", "rect": true }, { "name": "Viewport", "rect": true, "children": [
                  { "name": "Content", "rect": true, "children": [ { "name": "Campfire", "rect": true },
                    { "name": "Box", "rect": true, "components": [ { "type": "UnityEngine.UI.Toggle", "fields": { "_isOn": false } } ] } ] } ] } ] },
                { "name": "Build", "rect": true, "components": [ { "type": "CustomInput.CustomButton", "fields": { "_name": "Build" } } ] },
                { "name": "Rotate", "rect": true, "components": [ { "type": "CustomInput.CustomButton", "fields": { "_name": "Rotate" } } ] },
                { "name": "Delete", "rect": true, "components": [ { "type": "CustomInput.CustomButton", "fields": { "_name": "Delete" } } ] },
                { "name": "Builds", "components": [ { "type": "Core.Building.BuildManager", "enabled": false,
                  "fields": { "_startPreBuilding": { "ref": "Templates/Ghost" } } } ] },
                { "name": "Upgrades", "active": false },
                { "name": "Furnitures", "components": [ { "type": "Core.Building.FurnManager", "enabled": false } ] },
                { "name": "Removals", "active": false },
                { "name": "Templates", "active": false, "children": [
                  { "name": "Ghost", "components": [ { "type": "UnityEngine.BoxCollider", "fields": { "enabled": false, "size": [1.4, 0.1, 1.4] } },
                    { "type": "Core.Building.Stability", "fields": { "_anchorTrans": [ { "ref": "Templates/Ghost/Support" } ],
                      "_stabilityDirections": [ [0, 0, -1] ], "_buildingLayers": ["Building"], "_isPrebuild": true } },
                    { "type": "Core.Building.PreBuilding", "fields": { "_nextBuildingLevel": { "ref": "Templates/Floor" }, "_buildingLayers": ["Building"],
                      "_builds": [ { "_checkLayers": ["Building"], "_offsetPos": [0, 0, 1], "_colliders": [ { "ref": "Templates/Ghost" } ] } ] } } ],
                    "children": [ { "name": "Support", "position": [0, 0, -0.9] } ] },
                  { "name": "Floor", "layer": "Building", "components": [ { "type": "UnityEngine.BoxCollider", "fields": { "size": [2, 0.2, 2] } },
                    { "type": "Core.Building.Stability", "fields": { "_anchorTrans": [ { "ref": "Templates/Floor/Support" } ],
                      "_stabilityDirections": [ [0, 0, -1] ], "_buildingLayers": ["Building"], "_buildID": 3 } },
                    { "type": "Core.Building.BuildUnit" }, { "type": "Core.Building.Destroying", "fields": { "_destroyPref": { "ref": "Templates" } } } ],
                    "children": [ { "name": "Support", "position": [0, 0, -0.9] } ] } ] } ] }
            """;

        public readonly BuildingShower Shower;
        public readonly GameObject Raft;
        public readonly GameObject Player;

        public Site(Vector3 playerPosition)
        {
            var hud = Hud.Show();
            var ui = Hud.Build(UiJson);
            ui.transform.SetParent(hud.transform, false);
            Shower = ui.GetComponent<BuildingShower>();
            Fields.Set(Shower, "_joystick", hud.Joystick.GetComponent<CustomJoyStick>());
            ui.SetActive(true);
            Hud.Home();
            Raft = GameObject.FindWithTag("BuildingSite");
            Player = Hud.Player(playerPosition);
            World.Frames(2);
        }

        public Transform Foundation => Raft.transform.GetChild(0);

        public Transform Wall => Foundation.GetChild(0);

        public GameObject Child(string name)
        {
            for (var i = 0; i < Shower.transform.childCount; i++)
            {
                if (Shower.transform.GetChild(i).name == name)
                {
                    return Shower.transform.GetChild(i).gameObject;
                }
            }

            return null;
        }

        public void ClickBuildButton()
        {
            Child("Open").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
    }
}
