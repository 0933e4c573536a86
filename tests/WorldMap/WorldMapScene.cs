using System.Linq;
using System.Reflection;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Tests.WorldMap
{
    /// <summary>
    /// Paths into a scene's objects, and the saved state of a module, which a test sets to stand for time gone by.
    /// </summary>
    internal static class Scene
    {
        public static Transform Find(GameObject root, string path)
        {
            var t = root.transform;
            foreach (var part in path.Split('/'))
            {
                // Only direct children are searched, by exact name. First throws if a part is
                // missing, which fails the test there.
                t = Enumerable.Range(0, t.childCount).Select(t.GetChild).First(c => c.name == part);
            }

            return t;
        }

        public static string Text(GameObject root, string path)
        {
            return Find(root, path).GetComponent<TextMeshProUGUI>().text;
        }

        public static void Click(GameObject root, string path)
        {
            // This calls the button's handler directly and skips the input module, so overlays
            // cannot block it, unlike Tap.
            Find(root, path).GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>A player's tap on the control, through the input module.</summary>
        public static void Tap(GameObject root, string path)
        {
            Tests.Controls.Hud.Tap(Find(root, path).gameObject);
        }

        public static T State<T>(object module)
        {
            // State is a non-public instance property. Tests change fields on the returned object
            // (StartTime), so it must be a class.
            return (T)module.GetType().GetProperty("State", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(module);
        }
    }

    /// <summary>The host's world map scene "globalMap_1".</summary>
    internal static class WorldMapScene
    {
        /// <summary>Loads the scene as the loader does, runs a few frames, and gives the scene's root.</summary>
        public static GameObject Load()
        {
            // Scenes are registered before loading, as the loader does.
            Scenes.Register();
            SceneManager.LoadScene(SceneNames.WorldMap);
            // Three frames let the scene's objects start up before tests read them.
            World.Frames(3);
            return Scenes.Map.Root;
        }
    }
}
