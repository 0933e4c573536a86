using System;
using System.Reflection;
using ConcreteSharedLogic.src;
using Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The start: the part the Unity player plays. It builds the loading scene "SceneLoader" whenever that scene
    /// loads, boots the game and runs frames until the loader has made the next scene active, printing the log and
    /// the loading texts as they change; then it quits, as the player does, and the game saves.
    /// </summary>
    public static class Program
    {
        public const float FrameTime = 1f / 30f;
        private const int MaxFrames = 3000;

        public static int Main()
        {
            Console.WriteLine("Save and settings: " + Application.persistentDataPath);
            var scene = Boot();
            var shown = new string[3];
            for (var frame = 0; frame < MaxFrames && !Application.QuitRequested; frame++)
            {
                Engine.RunFrame(FrameTime);
                PrintTexts(scene, shown);
                if (SceneManager.GetActiveScene().name != SceneNames.LoadingScene)
                {
                    Engine.RunFrame(FrameTime);
                    Console.WriteLine("Active scene: " + SceneManager.GetActiveScene().name);
                    Engine.Quit();
                    return 0;
                }
            }

            Console.WriteLine("The loader did not leave the loading scene.");
            Engine.Quit();
            return 1;
        }

        /// <summary>Registers the loading scene and boots the game into it.</summary>
        public static LoadingScene Boot()
        {
            var scene = new LoadingScene();
            Engine.AddScene(SceneNames.LoadingScene, scene.Build);
            Engine.Boot(SceneNames.LoadingScene, typeof(SceneLoader).Assembly);
            return scene;
        }

        private static void PrintTexts(LoadingScene scene, string[] shown)
        {
            var texts = new[] { scene.Version, scene.Title, scene.Information };
            for (var i = 0; i < texts.Length; i++)
            {
                if (texts[i] && texts[i].text != shown[i])
                {
                    shown[i] = texts[i].text;
                    Console.WriteLine($"[{texts[i].name}] {shown[i]}");
                }
            }
        }
    }

    /// <summary>The objects of the scene "SceneLoader": the loader with its texts and indicator, and the SharedLogic.</summary>
    public sealed class LoadingScene
    {
        public Text Version;
        public Text Title;
        public Text Information;
        public Image Indicator;

        public void Build()
        {
            var canvas = new GameObject("Canvas", typeof(Canvas));
            Version = AddUI<Text>(canvas, "Version");
            Title = AddUI<Text>(canvas, "Title");
            Information = AddUI<Text>(canvas, "Information");
            Indicator = AddUI<Image>(canvas, "LoadingIndicator");

            var loader = new GameObject("SceneLoader");
            loader.SetActive(false);
            var component = loader.AddComponent<SceneLoader>();
            Set(component, "_versionText", Version);
            Set(component, "_titleText", Title);
            Set(component, "_informationText", Information);
            Set(component, "_loadingindicator", Indicator);
            new GameObject("UnitySharedLogic").AddComponent<UnitySharedLogic>();
            loader.SetActive(true);
        }

        private static T AddUI<T>(GameObject canvas, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(canvas.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>What the scene file holds for a serialized field.</summary>
        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
