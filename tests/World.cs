using System;
using System.IO;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// A fresh world for one test: its own persistentDataPath (save and PlayerPrefs), and at the end the player quits,
    /// which destroys every object, singletons included.
    /// </summary>
    public sealed class World : IDisposable
    {
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "raft-tests", Guid.NewGuid().ToString("N"));

        public World()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        }

        public static void Frames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                Engine.RunFrame(1f / 30f);
            }
        }

        public void Dispose()
        {
            Engine.Quit();
            // The next world starts with no finger on the screen and no scene loaded.
            Input.SetTouches();
            SceneNames.CurrentScene = null;
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
        }
    }
}
