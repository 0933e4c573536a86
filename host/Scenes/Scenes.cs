using UnityEngine;

namespace Host
{
    /// <summary>
    /// The scenes the game loads. Scene files are engine data and are not written: the host plays the engine's part
    /// and builds, whenever a scene loads, the objects that scene holds (in the prefab JSON form of README.md).
    /// </summary>
    public static class Scenes
    {
        public static readonly LoadingScene Loading = new LoadingScene();
        public static readonly HomeLocation Home = new HomeLocation();
        public static readonly GlobalMap Map = new GlobalMap();

        /// <summary>The islands of Export.json that have a scene.</summary>
        public static readonly IslandScene[] Islands =
        {
            IslandScene.Forest, IslandScene.Rocks, IslandScene.Trader, IslandScene.Volcano
        };

        /// <summary>A sphere that spawns an island object of the given id (and drop) count times on the ground (layer
        /// "Island") within the radius: centred at sea level, it finds the ground under the points of its upper half,
        /// a flat ground at height 0 too. Its index keys its record in the island's save.</summary>
        internal static string Sphere(string name, int index, int x, int z, string id, string drop, int count, int radius)
        {
            return $$"""
                { "name": "{{name}}", "position": [{{x}}, 0, {{z}}], "components": [
                  { "type": "IslandObjectsConfig", "fields": { "_keys": ["{{id}}"], "_values": ["{{drop}}"] } },
                  { "type": "IslandGeneration.InSphereGenerator", "fields": { "IndexOfSphere": {{index}}, "_spawnCount": {{count}},
                    "_spawnRadius": {{radius}}, "_spawnLayer": ["Island"], "_minHeight": -1, "_onlyVertical": true } } ] }
                """;
        }

        /// <summary>Tells the stand-in what to build when each scene loads.</summary>
        public static void Register()
        {
            Engine.AddScene(SceneNames.LoadingScene, Loading.Build);
            Engine.AddScene(SceneNames.HomeScene, Home.Build);
            Engine.AddScene(SceneNames.WorldMap, Map.Build);
            foreach (var island in Islands)
            {
                Engine.AddScene(island.Name, island.Build);
            }
        }
    }
}
