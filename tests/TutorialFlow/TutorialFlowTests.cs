/*
 * Boots games from saves made at chosen tutorial steps and checks what the tutorial does when
 * started again. The checks cover the player at the step's spawn point with its border, blocker
 * and message, and the last step's tap completing the tutorial. They also cover built floors kept
 * across a quit, and the tutorial removing itself once completed or away from home. BootAt is the
 * shared setup: boot, set the step, optionally leave the home island, quit, then boot again.
 */
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using Tests.Controls;
using Tutorial;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.TutorialFlow
{
    /// <summary>The tutorial resumes at the step saved when the player quit, and removes itself once done or
    /// away from home.</summary>
    public class TutorialFlowTests
    {
        /// <summary>
        /// Expression-bodied, so it is read afresh on every use and points at the shared logic of
        /// the latest boot, not the one before Engine.Quit.
        /// </summary>
        private static TutorialModule Tutorial => UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>();

        /// <summary>A new player's game, quit with the tutorial at the step (and, if so, the home island left), and started
        /// again from that save.</summary>
        internal static void BootAt(TutorialStep step, bool homeLeft = false)
        {
            World.Boot();
            // The step is set before the quit so that the quit's save holds it.
            Tutorial.SetStep(step);
            if (homeLeft)
            {
                // Only for the case that tests being away from home.
                UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().ExitIsland(SceneNames.HomeScene);
            }

            Engine.Quit();
            World.Boot();
        }

        [Fact]
        public void ASavedStep_IsWhereTheTutorialResumes_AtItsSpawnPoint_WithItsBorderAndGuidance()
        {
            using (new World())
            {
                BootAt(TutorialStep.OpenShop);
                // Two frames let the restored scene place the player and show the guidance before
                // the checks.
                World.Frames(2);

                var borders = Object.FindObjectOfType<BorderManager>();
                Assert.Equal(TutorialStep.OpenShop, Tutorial.GetStep());
                // The player must stand within 1 mm of the spawn point of OpenShop.
                Assert.True(Vector3.Distance(borders.GetSpawnPoint(TutorialStep.OpenShop).position, Hands.Player.position) < 0.001f);
                Assert.True(borders.transform.GetChild(0).gameObject.activeSelf);
                Assert.True(SimpleUI.SimpleUI.Instance.Get<ModalBlockerUI>().gameObject.activeSelf);
                // The joystick is hidden while this step's guidance is up.
                Assert.False(Hands.Control("Joystick").gameObject.activeSelf);
                Assert.Equal(GameLocalization.Localize("tutorial_open_shop"), Object.FindObjectOfType<TutorialManager>()
                    .GetTutMessageManager().GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text);
            }
        }

        [Fact]
        public void AutoHarvestTurnedOn_AtTheSavedLastStep_CompletesTheTutorial_ThoughTheShopWasNeverOpened()
        {
            using (new World())
            using (var log = new ErrorLog())
            {
                BootAt(TutorialStep.AutoHarvest);

                // A single tap on AutoHarvest at this step is all it takes to finish.
                Hands.Tap(Hands.Control("AutoHarvest"));

                Assert.True(Tutorial.IsTutorialCompleted());
                Assert.Null(Object.FindObjectOfType<TutorialManager>());
                // The Craft button's image is shown again once the tutorial is gone.
                Assert.True(Hands.Control("Craft").GetComponent<Image>().enabled);
                Assert.Empty(log.Errors);
            }
        }

        /// <summary>Floors built in the build step where the tutorial turns the view, by the building UI's Build.</summary>
        private static void BuildFloors(int count)
        {
            // Gets within 0.9 of the first building place before opening the building UI.
            Hands.WalkTo(Object.FindObjectOfType<TargetManager>().GetTargetObj("BuildingPlace_0").transform.position, 0.9f);
            Hands.Tap(Hands.Control("Open"));
            // 45 frames at a thirtieth of a second each are the 1.5 s the panels take to slide.
            World.Frames(45);
            Hands.Tap(Hands.Control("Foundation"));
            for (var i = 0; i < count; i++)
            {
                // Each Build waits until the view has turned to the tutorial's target and stopped
                // moving.
                Hands.UntilLookingAtTheTarget();
                Hands.Tap(Hands.Control("Build"));
            }

            Hands.Tap(Hands.Control("Open"));
            World.Frames(45);
        }

        [Fact]
        public void TheBuildStep_ResumedWithTwoFloorsBuilt_HasThemBack_AndItsLastTwoFloorsEndIt()
        {
            using (new World())
            {
                BootAt(TutorialStep.Build);
                BuildFloors(2);
                Engine.Quit();
                // Quitting and booting again in the middle of the step tests that its progress is
                // saved.
                World.Boot();
                // Two floors built must leave the site with two more BuildUnits than two, both
                // restored from the save.
                Assert.Equal(2, GameObject.FindWithTag("BuildingSite").GetComponentsInChildren<Core.Building.BuildUnit>().Length - 2);

                BuildFloors(2);

                // The two floors before the quit and these two make four, which ends the step.
                Assert.Equal(TutorialStep.OpenCraftForBox, Tutorial.GetStep());
                Assert.Equal(4, GameObject.FindWithTag("BuildingSite").GetComponentsInChildren<Core.Building.BuildUnit>().Length - 2);
            }
        }

        [Theory]
        [InlineData(TutorialStep.Completed, "HomeLocation")]
        [InlineData(TutorialStep.EyeСontrol, "ForestIsland")]
        public void Tutorial_WhenCompletedOrAwayFromHome_RemovesItself(TutorialStep step, string scene)
        {
            using (new World())
            {
                // Home is left only for the ForestIsland case, since its scene differs from
                // HomeScene.
                BootAt(step, scene != SceneNames.HomeScene);
                World.Load(scene);

                Assert.Null(Object.FindObjectOfType<TutorialManager>());
                // Removing itself leaves the saved step as it was.
                Assert.Equal(step, Tutorial.GetStep());
                Assert.False(SimpleUI.SimpleUI.Instance.Get<HUDView>().TutorEyeHole.activeSelf);
            }
        }
    }
}
