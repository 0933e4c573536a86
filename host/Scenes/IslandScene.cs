using System.Collections;
using System.Linq;
using System.Threading;
using IslandGeneration;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// An island scene of Export.json: the main camera, the spawn points of the player and of the raft, the island
    /// itself (IslandGenerator with its heights, mesh and textures generators on layer "Island"; the form texture and
    /// the curves are blank placeholders, so the whole 256 × 256 square is land; its decorations generator), the spheres
    /// that spawn the island's objects, and the scene's own objects (the aggressive mobs' spawn points, the trader). The
    /// raft, the trader and the spawn points stand on the island's ground.
    /// </summary>
    public sealed class IslandScene
    {
        public static readonly IslandScene Forest = new IslandScene("ForestIsland", 11,
            Scenes.Sphere("Palms", 0, 30, 20, "tree_palm", "drop_tree", 8, 20),
            Scenes.Sphere("Bushes", 1, -30, 10, "bush_grass", "drop_bush", 6, 15),
            Scenes.Sphere("Boars", 2, 10, 60, "mob_boar", "drop_boar", 2, 10),
            Scenes.Sphere("Chest", 3, -20, 50, "chest_wood", "drop_chest_common", 1, 10),
            AggroMobPoint(-80, 80), AggroMobPoint(80, 80));

        public static readonly IslandScene Rocks = new IslandScene("RockIsland", 12,
            Scenes.Sphere("Rocks", 0, 20, 20, "rock_small", "drop_stone", 8, 20),
            Scenes.Sphere("Palms", 1, -30, 30, "tree_palm", "drop_tree", 4, 15),
            Scenes.Sphere("Chest", 2, 0, 60, "chest_rare", "drop_chest_rare", 1, 10),
            AggroMobPoint(-80, 80), AggroMobPoint(80, 80));

        public static readonly IslandScene Trader = new IslandScene("TraderIsland", 13, """
            { "name": "Trader", "position": [0, 0, -60], "rotation": [0, 180, 0], "components": [
              { "type": "UnityEngine.Animator", "fields": { "_parameterNames": ["Wave", "HipHop"] } },
              { "type": "UnityEngine.CapsuleCollider", "fields": { "center": [0, 0.9, 0], "radius": 0.3, "height": 1.8 } },
              { "type": "Core.Character.AI.TraderAI" }, { "type": "Core.Interactions.Concrete.TraderInteraction" } ] }
            """);

        public static readonly IslandScene Volcano = new IslandScene("VolcanoIsland", 14,
            Scenes.Sphere("Rocks", 0, 20, 20, "rock_small", "drop_stone", 10, 25),
            Scenes.Sphere("Chest", 1, -20, 50, "chest_rare", "drop_chest_rare", 1, 10));

        /// <summary>What the scene file stands on the island's ground: the raft, the trader, the aggressive mobs' spawn points.</summary>
        private static readonly string[] OnGround = { "RaftSpawn", "Trader", "AggroMobPoint" };

        public readonly string Name;
        private readonly string _json;

        private IslandScene(string name, int seed, params string[] objects)
        {
            Name = name;
            _json = $$"""
                { "name": "{{name}}", "children": [
                  { "name": "Main Camera", "tag": "MainCamera", "position": [0, 8, -116], "components": [ { "type": "UnityEngine.Camera" } ] },
                  { "name": "PlayerSpawn", "tag": "PlayerSpawn", "position": [0, 5, -110] },
                  { "name": "RaftSpawn", "tag": "RaftSpawn", "position": [0, 0, -125] },
                  { "name": "Island", "layer": "Island", "components": [
                    { "type": "UnityEngine.MeshFilter" }, { "type": "UnityEngine.MeshRenderer" }, { "type": "UnityEngine.MeshCollider" },
                    { "type": "IslandGeneration.IslandHeightsGenerator", "fields": { "_seed": {{seed}}, "_islandForm": { "asset": "Islands/{{name}}Form" } } },
                    { "type": "IslandGeneration.IslandMeshGenerator", "fields": { "_meshFilter": { "ref": "Island" },
                      "_meshRenderer": { "ref": "Island" }, "_meshCollider": { "ref": "Island" } } },
                    { "type": "IslandGeneration.IslandTexturesGenerator", "fields": { "_meshRenderer": { "ref": "Island" },
                      "_sandGrassCurve": {}, "_stoneCurve": {} } },
                    { "type": "IslandGeneration.IslandGenerator" } ], "children": [
                    { "name": "Decorations", "components": [ { "type": "IslandGeneration.IslandObjectsGenerator", "fields": {
                      "_parentName": "Grass", "_objects": [ { "asset": "Decorations/Grass" } ], "_islandLayer": ["Island"],
                      "_seed": {{seed}}, "_frequency": 4 } } ] } ] },
                  {{string.Join(",\n", objects)}} ] }
                """;
        }

        /// <summary>The scene's root of the last build.</summary>
        public GameObject Root { get; private set; }

        /// <summary>A spawn point of the island's aggressive mobs (AggroMobManager looks them up by tag).</summary>
        private static string AggroMobPoint(int x, int z)
        {
            return $$"""{ "name": "AggroMobPoint", "tag": "AggroMobPoint", "position": [{{x}}, 5, {{z}}] }""";
        }

        public void Build()
        {
            Root = Engine.Build(_json);
            Bake(Root.GetComponentInChildren<IslandHeightsGenerator>());
            foreach (var onGround in Root.GetComponentsInChildren<Transform>().Where(t => OnGround.Contains(t.name)))
            {
                Physics.Raycast(onGround.position + Vector3.up * 100f, Vector3.down, out var hit, 200f, LayerMask.GetMask("Island"),
                    QueryTriggerInteraction.Ignore);
                onGround.position = hit.point;
            }
        }

        /// <summary>
        /// The island's mesh as the scene file holds it: what its generators make from its seed, which IslandGenerator
        /// makes again once the scene runs. The spheres look for the ground in their Start, before that.
        /// </summary>
        private static void Bake(IslandHeightsGenerator heights)
        {
            Finish(heights.Calculating());
            Finish(heights.GetComponent<IslandMeshGenerator>().Generating(heights.GetHeights()));
        }

        private static void Finish(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                Thread.Sleep(1);
            }
        }
    }
}
