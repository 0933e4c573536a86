// Engine stand-in: UnityEngine.Resources reads the Resources/ folder beside the build output (or the folder that the
// environment variable UNITY_RESOURCES sets). A .json, .txt or .bytes file is a TextAsset; a .prefab file is a prefab in
// the stand-in's JSON form (see README.md); a .atlas file lists the sprite names of an atlas for LoadAll<Sprite>.
// Art that isn't there (a sprite, texture, material, clip, ...) is a blank placeholder, never null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".json", ".txt", ".bytes" };
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        internal static string Root => Environment.GetEnvironmentVariable("UNITY_RESOURCES")
            ?? Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return LoadPrefab(path) ?? (Object)LoadText(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject))
            {
                return LoadPrefab(path);
            }

            if (type == typeof(TextAsset))
            {
                return LoadText(path);
            }

            if (typeof(Component).IsAssignableFrom(type))
            {
                return LoadPrefab(path)?.GetComponent(type);
            }

            if (type == typeof(Object))
            {
                return Load(path);
            }

            return Placeholder(path, type);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var file = Path.Combine(Root, path + ".atlas");
            if (typeof(T) == typeof(Sprite) && File.Exists(file))
            {
                return File.ReadAllLines(file).Where(n => n.Trim().Length > 0)
                    .Select(n => (T)Placeholder(path + "/" + n.Trim(), typeof(T))).ToArray();
            }

            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder))
            {
                return new T[0];
            }

            return Directory.GetFiles(folder)
                .Select(f => Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/'))
                .Distinct()
                .Select(p => Load(p, typeof(T)) as T)
                .Where(o => o != null)
                .ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded and the operation comes back already finished, at progress 1.
            // Unity frees assets that nothing references and completes the operation later.
            return new AsyncOperation { isDone = true, progress = 1f };
        }

        private static GameObject LoadPrefab(string path)
        {
            var key = "prefab:" + path;
            if (_cache.TryGetValue(key, out var cached) && cached)
            {
                return (GameObject)cached;
            }

            var file = Path.Combine(Root, path + ".prefab");
            if (!File.Exists(file))
            {
                return null;
            }

            var prefab = PrefabLoader.Load(File.ReadAllText(file), Path.GetFileName(path));
            _cache[key] = prefab;
            return prefab;
        }

        private static TextAsset LoadText(string path)
        {
            foreach (var extension in TextExtensions)
            {
                var file = Path.Combine(Root, path + extension);
                if (File.Exists(file))
                {
                    return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                }
            }

            return null;
        }

        private static Object Placeholder(string path, Type type)
        {
            var key = type.FullName + ":" + path;
            if (!_cache.TryGetValue(key, out var placeholder) || !placeholder)
            {
                placeholder = (Object)Activator.CreateInstance(type, true);
                placeholder.name = Path.GetFileName(path);
                _cache[key] = placeholder;
            }

            return placeholder;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this(new byte[0])
        {
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text => new StreamReader(new MemoryStream(_bytes)).ReadToEnd();

        public byte[] bytes => _bytes;
    }
}
