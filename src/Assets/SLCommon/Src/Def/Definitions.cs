/*
 * Loads every game definition once, from the Def/Export text asset in Unity Resources, and indexes
 * it for lookup. The static constructor deserialises a list of typed collections and turns each
 * entry into an object of the named type. Every object is filed under its exact type. Game items
 * are also indexed by Id, items and recipe products by the hash of their id, and island spawnables
 * by spawn id. Strict lookups throw on an unknown id, while the Try and selector forms return
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SharedLogic.Extensions;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;

namespace ConcreteSharedLogic.src.Items
{
    public static class Definitions
    {
        public const string RESOURCES_DEF_PATH = "Def";

        /// <summary>
        /// Keyed by GameItem Id; Add throws if the same Id appears twice anywhere in the export.
        /// </summary>
        private static readonly Dictionary<string, GameItem> _gameItemsDictionary = new Dictionary<string, GameItem>();
        /// <summary>
        /// Keyed by the exact runtime type, so subclasses are not listed under their base type.
        /// </summary>
        public static readonly Dictionary<Type, List<object>> AllDefinitionsByType = new Dictionary<Type, List<object>>();
        private static Dictionary<string, IIslandSpawnable> _inIslandSpawnable = new Dictionary<string, IIslandSpawnable>();

        /// <summary>
        /// These maps turn the hash of an item Id or a recipe ProductId back into the string, so
        /// callers can refer to definitions by an int.
        /// </summary>
        public static Dictionary<int, string> ItemsHashMap;
        public static Dictionary<int, string> CraftRecipesHashMap;

        static Definitions()
        {
            // If the asset is missing, the cast yields null and reading text throws, which fails
            // the type initialiser.
            var exportedJsonText = (Resources.Load(RESOURCES_DEF_PATH + "/" + "Export") as TextAsset).text;
            CalcMaps(exportedJsonText);
        }

        static void CalcMaps(string rawData)
        {
            ItemsHashMap = new Dictionary<int, string>();
            CraftRecipesHashMap = new Dictionary<int, string>();
            var jObjects = JsonConvert.DeserializeObject<ConcreteDefinitionCollection[]>(rawData);
            foreach (var jObject in jObjects)
            {
                // Passing true makes an unknown type name throw instead of returning null.
                var type = System.Type.GetType(jObject.TypeName, true);
                var implementsSpawnableInterface = type.GetInterfaces().Contains(typeof(IIslandSpawnable));
                var isGameItem = type.IsSubclassOf(typeof(GameItem)) || type == typeof(GameItem);
                var isRecipe = type.IsSubclassOf(typeof(CraftRecipe)) || type == typeof(CraftRecipe);
                var data = new List<object>();
                foreach (var j in jObject.Data)
                {
                    // Each JSON element is turned back into text and deserialised as the named
                    // type.
                    data.Add(JsonConvert.DeserializeObject(j.ToString(), type));
                }

                if (isGameItem)
                {
                    foreach (var item in data)
                    {
                        var gameItem = item as GameItem;
                        _gameItemsDictionary.Add(gameItem.Id, gameItem);
                        // Two Ids with the same hash make this Add throw.
                        ItemsHashMap.Add(HashHelper.ComputeHash(gameItem.Id), gameItem.Id);
                    }
                }
                if (isRecipe)
                {
                    foreach (var item in data)
                    {
                        var recipe = item as CraftRecipe;
                        // Recipes that share a ProductId, or whose ProductId hashes collide, make
                        // this Add throw.
                        CraftRecipesHashMap.Add(HashHelper.ComputeHash(recipe.ProductId), recipe.ProductId);
                    }
                }

                // Several collections naming the same type are appended to one list.
                if (!AllDefinitionsByType.ContainsKey(type))
                {
                    AllDefinitionsByType.Add(type, new List<object>());
                }
                
                foreach (var d in data)
                {
                    AllDefinitionsByType[type].Add(d);
                    if (implementsSpawnableInterface)
                    {
                        var islandSpawnable = (IIslandSpawnable) d;
                        // Spawn ids must be unique across all types.
                        _inIslandSpawnable.Add(islandSpawnable.GetId(), islandSpawnable);
                    }
                }
            }
        }

        public static string[] GetAllGameitemsNames()
        {
            return _gameItemsDictionary.Keys.ToArray();
        }

        public static T Get<T>(string id) where T : GameItem
        {
            if (!_gameItemsDictionary.ContainsKey(id))
                throw new System.Exception("item not found " + id);

            // The as cast returns null when the item exists but is not a T.
            return _gameItemsDictionary[id] as T;
        }

        public static T Get<T>(int id) where T : GameItem
        {
            if (!ItemsHashMap.ContainsKey(id))
                throw new System.Exception("item not found " + id);

            // The dictionary entry is added before the hash entry, so any hash found here
            // resolves.
            return _gameItemsDictionary[ItemsHashMap[id]] as T;
        }

        public static IIslandSpawnable GetIIslandSpawnable(string id)
        {
            if (!_inIslandSpawnable.ContainsKey(id))
                throw new System.Exception("iisalndspawnable not found " + id);

            return _inIslandSpawnable[id];
        }

        public static T TryGet<T>(string id) where T : GameItem
        {
            if (id == null)
                return null;

            if (!_gameItemsDictionary.ContainsKey(id))
                return null;

            return _gameItemsDictionary[id] as T;
        }

        public static List<T> GetAll<T>()
        {
            // Throws KeyNotFoundException when no collection of exactly type T was exported, and
            // returns a new list on each call.
            return AllDefinitionsByType[typeof(T)].Cast<T>().ToList();
        }

        public static T GetClone<T>(string id) where T : GameItem
        {
            if (!_gameItemsDictionary.ContainsKey(id))
                throw new System.Exception("item not found " + id);
            return _gameItemsDictionary[id].Clone() as T;
        }

        public static T TryGetClone<T>(string id) where T : GameItem
        {
            if (!_gameItemsDictionary.ContainsKey(id))
                return null;
            return _gameItemsDictionary[id].Clone() as T;
        }

        /// <summary>
        /// Scans in export order and returns the first match, or null if nothing matches or the
        /// type is absent.
        /// </summary>
        public static T Get<T>(Func<T, bool> selector) where T : class
        {
            if (!AllDefinitionsByType.ContainsKey(typeof(T)))
                return null;

            for (var i = 0; i < AllDefinitionsByType[typeof(T)].Count; i++)
            {
                var data = AllDefinitionsByType[typeof(T)][i];
                if (selector((data as T)))
                    return (data as T);
            }
            return default(T);
        }

        public static List<string> GetAllLocalizeKeys()
        {
            var result = new List<string>();
            foreach (var container in Definitions.AllDefinitionsByType)
            {
                // IsSubclassOf leaves out Localizable itself; each derived item adds its name key
                // and then its description key.
                var isLocalizable = container.Key.IsSubclassOf(typeof(Localizable));
                if (isLocalizable)
                {
                    foreach (var item in container.Value)
                    {
                        var localizable = item as Localizable;
                        result.Add(localizable.GetNameKey());
                        result.Add(localizable.GetDescriptionKey());
                    }
                }
            }

            return result;
        }
    }
}
