using System;
using System.IO;
using System.Reflection;
using Core;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests
{
    /// <summary>
    /// A fresh world for one test: its own persistentDataPath (save and PlayerPrefs), and at the end the player quits,
    /// which destroys every object, singletons included.
    /// </summary>
    public sealed class World : IDisposable
    {
        /// <summary>
        /// A folder of its own under the temp path for each world, so no save or PlayerPrefs of one
        /// test reaches the next; Dispose deletes it.
        /// </summary>
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "raft-tests", Guid.NewGuid().ToString("N"));

        public World()
        {
            // Set in the constructor, before any Boot or load in the test can read the data path.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        }

        public static void Frames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                // Each frame steps a fixed 1/30 s, so Frames(30) is one second of game time and
                // Frames(90) is three.
                Engine.RunFrame(1f / 30f);
            }
        }

        /// <summary>Starts the game as the host does, as a new process (no scene asked for yet), and runs frames while
        /// the loader loads the next scene.</summary>
        public static void Boot()
        {
            // A new process: the player free to move, and no tutorial step of the last run listening to the static events.
            typeof(SceneLoader).GetField("_sceneToLoad", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Core.Character.InputSpace.PlayerInput.IsLockMove = false;
            Core.Building.BuildUnit.OnTutorBuild = () => { };
            Core.Building.FurnUnit.OnTutorBuild = () => { };
            Core.Interactions.Concrete.ChopInteraction.OnTutorChop = () => { };
            Program.Boot();
            WhileLoading();
        }

        /// <summary>Travels to a scene of the host's through the loader, as the game does.</summary>
        public static void Load(string scene)
        {
            Scenes.Register();
            SceneLoader.Load(scene);
            WhileLoading();
        }

        /// <summary>Runs frames while the loading scene is up, as the loader loads the next scene.</summary>
        public static void WhileLoading()
        {
            // One frame always runs first, so a load just asked for gets a frame to put up the
            // loading scene before the check below.
            Frames(1);
            // At most 600 frames (20 s of game time), so a load that never leaves the loading
            // scene ends the wait instead of hanging the run.
            for (var frame = 0; frame < 600 && SceneManager.GetActiveScene().name == SceneNames.LoadingScene; frame++)
            {
                Frames(1);
            }
        }

        public void Dispose()
        {
            Engine.Quit();
            // The next world starts with no finger on the screen, no scene loaded and the player free to move (a step of
            // the tutorial that a boot into the home island starts locks it).
            Input.SetTouches();
            SceneNames.CurrentScene = null;
            Core.Character.InputSpace.PlayerInput.IsLockMove = false;
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
        }
    }
}
