using UnityEngine;

namespace Host
{
    /// <summary>
    /// The scene "HomeLocation", the home island of a new player (a flat ground, not generated): the main camera, the
    /// spawn points of the player and of the raft, the ground, the building site (the home raft, tagged "BuildingSite":
    /// an immortal foundation with a wall on it, held by the foundation under its support as a built piece is, an anchor
    /// for a floor on its -z side and one for furniture on top, the FurnSaver that keeps the furniture, the mark of the
    /// next foundation and the building effect, which build mode shows), the tutorial's scene side (its border and the
    /// targets its steps look up: the start chest, the enemy spawn place and the building places), and the spheres that
    /// spawn the start chest (chest_start, whose drop holds the spear) and the objects the first steps harvest. The
    /// tutorial's manager and the building UI are parts of the HUD.
    /// </summary>
    public sealed class HomeLocation
    {
        private static readonly string Json = $$"""
            { "name": "HomeLocation", "children": [
              { "name": "Main Camera", "tag": "MainCamera", "position": [0, 3, -6], "components": [ { "type": "UnityEngine.Camera" } ] },
              { "name": "PlayerSpawn", "tag": "PlayerSpawn" },
              { "name": "RaftSpawn", "tag": "RaftSpawn", "position": [0, 0, -30] },
              { "name": "Ground", "layer": "Island", "components": [
                { "type": "UnityEngine.BoxCollider", "fields": { "size": [200, 1, 200], "center": [0, -0.5, 0] } } ] },
              { "name": "Raft", "tag": "BuildingSite", "components": [ { "type": "Core.Building.Building" }, { "type": "Core.Building.FurnSaver" } ], "children": [
                { "name": "Foundation", "layer": "Building", "components": [ { "type": "UnityEngine.BoxCollider", "fields": { "size": [2, 0.2, 2] } },
                  { "type": "Core.Building.Stability", "fields": { "_anchorTrans": [], "_stabilityDirections": [], "_isImmortal": true, "_buildID": 1, "_stability": 100 } },
                  { "type": "Core.Building.BuildUnit", "fields": { "_level": 1 } },
                  { "type": "Core.Building.Destroying", "fields": { "_destroyPref": { "ref": "Raft/Templates/Debris" } } } ], "children": [
                  { "name": "Wall", "position": [0, 1, 0], "components": [
                    { "type": "Core.Building.Stability", "fields": { "_anchorTrans": [ { "ref": "Raft/Foundation/Wall/Support" } ],
                      "_stabilityDirections": [ [0, -1, 0] ], "_buildingLayers": ["Building"], "_buildID": 2, "_stability": 50, "_minStability": 15 } },
                    { "type": "Core.Building.BuildUnit", "fields": { "_level": 1 } },
                    { "type": "Core.Building.Destroying", "fields": { "_destroyPref": { "ref": "Raft/Templates/Debris" } } } ],
                    "children": [ { "name": "Support", "position": [0, -0.85, 0] } ] },
                  { "name": "Anchor", "tag": "Anchor", "layer": "Building", "position": [0, 0, -1], "rotation": [0, 180, 0],
                    "components": [ { "type": "UnityEngine.BoxCollider", "fields": { "isTrigger": true, "size": [0.5, 0.5, 0.5] } } ] },
                  { "name": "FurnAnchor", "layer": "FurnAnchor", "position": [0.5, 0.15, 0.5],
                    "components": [ { "type": "UnityEngine.BoxCollider", "fields": { "isTrigger": true, "size": [0.5, 0.1, 0.5] } },
                      { "type": "Core.Building.FurnAnchor" } ] } ] },
                { "name": "Templates", "active": false, "children": [ { "name": "Debris", "tag": "Debris" } ] },
                { "name": "PreFoundation", "tag": "AnchorFound", "position": [0, 0, -2],
                  "children": [ { "name": "Mesh", "components": [ { "type": "UnityEngine.MeshRenderer" } ] } ] },
                { "name": "BuildingVfx", "tag": "BuildingVfx" } ] },
              { "name": "Tutorial", "components": [
                  { "type": "Tutorial.BorderManager", "fields": { "_borderUnits": [ { "Step": "OpenShop", "_borderObj": { "ref": "Tutorial/ShopBorder" },
                    "_spawnPoint": { "ref": "Tutorial/Targets/StartChest" } } ] } },
                  { "type": "Tutorial.TargetManager", "fields": { "_tutTargetPref": { "ref": "Tutorial/Marks/Target" },
                    "_tutEffectPrefs": { "ref": "Tutorial/Marks/Effect" }, "_targetUnits": [
                      { "_name": "StartChest", "_targetObj": { "ref": "Tutorial/Targets/StartChest" } },
                      { "_name": "EnemySpawnPlace", "_targetObj": { "ref": "Tutorial/Targets/EnemySpawnPlace" } },
                      { "_name": "BuildingPlace_0", "_targetObj": { "ref": "Tutorial/Targets/BuildingPlace_0" } },
                      { "_name": "BuildingPlace_1", "_targetObj": { "ref": "Tutorial/Targets/BuildingPlace_1" } },
                      { "_name": "BuildingPlace_2", "_targetObj": { "ref": "Tutorial/Targets/BuildingPlace_2" } },
                      { "_name": "BuildingPlace_3", "_targetObj": { "ref": "Tutorial/Targets/BuildingPlace_3" } },
                      { "_name": "BuildingPlace_4", "_targetObj": { "ref": "Tutorial/Targets/BuildingPlace_4" } } ] } } ],
                "children": [
                  { "name": "ShopBorder", "active": false },
                  { "name": "Targets", "children": [ { "name": "StartChest", "position": [0, 0, 10] }, { "name": "EnemySpawnPlace", "position": [4, 0, 16] },
                    { "name": "BuildingPlace_0", "position": [0, 0, -6.5] }, { "name": "BuildingPlace_1", "position": [0, 0.155, -2] },
                    { "name": "BuildingPlace_2", "position": [0, 0, -3] }, { "name": "BuildingPlace_3", "position": [1, 0, -2] },
                    { "name": "BuildingPlace_4", "position": [-1, 0, -2] } ] },
                  { "name": "Marks", "active": false, "children": [
                    { "name": "Target", "tag": "TutorTarget", "components": [ { "type": "Tutorial.TargetMoverRotator" } ] },
                    { "name": "Effect" } ] } ] },
              { "name": "Objects", "children": [
                {{Scenes.Sphere("StartChest", 0, 0, 10, "chest_start", "drop_chest_start", 1, 1)}},
                {{Scenes.Sphere("Bushes", 1, -10, 6, "bush_grass", "drop_bush", 3, 4)}},
                {{Scenes.Sphere("Palms", 2, 12, 8, "tree_palm", "drop_tree", 3, 5)}},
                {{Scenes.Sphere("Rocks", 3, 10, -14, "rock_small", "drop_stone", 2, 4)}} ] } ] }
            """;

        /// <summary>The scene's root of the last build.</summary>
        public GameObject Root { get; private set; }

        public void Build()
        {
            Root = Engine.Build(Json);
        }
    }
}
