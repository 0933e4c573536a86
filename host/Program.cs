using System;
using Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The start: the part the Unity player plays. It builds each scene whenever that scene loads (see Scenes), boots
    /// the game and runs frames until the loader has made the next scene active, printing the log and the loading texts
    /// as they change; then it runs a few more frames, prints where the player and the raft stand, and quits, as the
    /// player does, and the game saves.
    /// </summary>
    public static class Program
    {
        public const float FrameTime = 1f / 30f;
        private const int MaxFrames = 3000;
        private const int SettlingFrames = 30;

        public static int Main()
        {
            Console.WriteLine("Save and settings: " + Application.persistentDataPath);
            var scene = Boot();
            var shown = new string[3];
            for (var frame = 0; frame < MaxFrames && !Application.QuitRequested; frame++)
            {
                Engine.RunFrame(FrameTime);
                PrintTexts(scene.Texts, shown);
                if (SceneManager.GetActiveScene().name != SceneNames.LoadingScene)
                {
                    for (var settling = 0; settling < SettlingFrames && !Application.QuitRequested; settling++)
                    {
                        Engine.RunFrame(FrameTime);
                    }

                    Console.WriteLine("Active scene: " + SceneManager.GetActiveScene().name);
                    PrintPlaces();
                    Engine.Quit();
                    return 0;
                }
            }

            Console.WriteLine("The loader did not leave the loading scene.");
            Engine.Quit();
            return 1;
        }

        /// <summary>Registers the scenes and boots the game into the loading scene.</summary>
        public static LoadingScene Boot()
        {
            Scenes.Register();
            Engine.Boot(SceneNames.LoadingScene, typeof(SceneLoader).Assembly);
            return Scenes.Loading;
        }

        private static void PrintTexts(Text[] texts, string[] shown)
        {
            for (var i = 0; i < texts.Length; i++)
            {
                if (texts[i] && texts[i].text != shown[i])
                {
                    shown[i] = texts[i].text;
                    Console.WriteLine($"[{texts[i].name}] {shown[i]}");
                }
            }
        }

        /// <summary>Where the player stands (on an island) and the raft: the island's raft, or the raft on the world map.</summary>
        private static void PrintPlaces()
        {
            var player = GameObject.FindWithTag("Player");
            if (player)
            {
                Console.WriteLine("Player at " + player.transform.position);
            }

            var raft = (Component)UnityEngine.Object.FindObjectOfType<IlsandRaft>() ?? UnityEngine.Object.FindObjectOfType<RaftMover>();
            if (raft)
            {
                Console.WriteLine("Raft at " + raft.transform.position);
            }
        }
    }
}
