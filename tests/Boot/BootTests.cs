using System.Reflection;
using ConcreteSharedLogic.src;
using Core;
using Host;
using ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Boot
{
    public class BootTests
    {
        private static void BootToNextScene()
        {
            // A new process starts with no scene asked for.
            typeof(SceneLoader).GetField("_sceneToLoad", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Program.Boot();
            for (var frame = 0; frame < 600 && SceneManager.GetActiveScene().name == SceneNames.LoadingScene; frame++)
            {
                World.Frames(1);
            }
        }

        [Fact]
        public void NewPlayer_BootsToHomeLocation_AndTheNextStartLoadsTheSave()
        {
            using (new World())
            {
                BootToNextScene();
                Assert.Equal(SceneNames.HomeScene, SceneManager.GetActiveScene().name);
                UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Add("res_wood", 7);
                Engine.Quit();

                BootToNextScene();
                Assert.Equal(SceneNames.HomeScene, SceneManager.GetActiveScene().name);
                Assert.Equal(7, UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count("res_wood"));
            }
        }
    }
}
