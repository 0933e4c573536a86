using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Boot
{
    public class BootTests
    {
        [Fact]
        public void NewPlayer_BootsToHomeLocation_AndTheNextStartLoadsTheSave()
        {
            using (new World())
            {
                World.Boot();
                Assert.Equal(SceneNames.HomeScene, SceneManager.GetActiveScene().name);
                UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Add("res_wood", 7);
                Engine.Quit();

                World.Boot();
                Assert.Equal(SceneNames.HomeScene, SceneManager.GetActiveScene().name);
                Assert.Equal(7, UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count("res_wood"));
            }
        }
    }
}
