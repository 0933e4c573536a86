/*
 * Calls the tutorial's parts one at a time, outside a playthrough. It covers TutorialModule's
 * step, its event and per-step counters through a save and reload, and TutorialButtonsManager
 * dimming, hiding and highlighting HUD buttons over the modal blocker. It also covers
 * GestureManager, TargetManager and the message manager making and removing their objects. The UI
 * tests build a Tutor at Completed and call each part directly.
 */
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.TutorialFlow
{
    public class TutorialGuidanceTests
    {
        [Fact]
        public void TutorialModule_StartsAtLookingAround_AndKeepsItsStepAndCountersInTheSave()
        {
            using (new World())
            {
                // Shared logic made with no save, so the module starts at its first step.
                var core = ConcreteSharedLogic.ConcreteSLCreater.CreateNewSharedLogic();
                var module = core.Get<TutorialModule>();
                Assert.Equal(TutorialStep.EyeСontrol, module.GetStep());
                var announced = TutorialStep.EyeСontrol;
                // Records the last step the module announces.
                module.OnSetStep += step => announced = step;

                module.SetStep(TutorialStep.Completed);
                // Two calls for Build must load as a count of 2.
                module.IncreaseTutorialStepCounter(TutorialStep.Build);
                module.IncreaseTutorialStepCounter(TutorialStep.Build);
                // Called before SerialisedState is read; the reloaded module must then see the
                // Completed step and both increments.
                core.UpdateSerializedState();
                var loaded = ConcreteSharedLogic.ConcreteSLCreater.CreateNewSharedLogic(core.SerialisedState).Get<TutorialModule>();

                Assert.Equal(TutorialStep.Completed, announced);
                Assert.True(loaded.IsTutorialCompleted());
                Assert.Equal(2, loaded.GetTutorialStepCounter(TutorialStep.Build));
                // A step never counted loads as 0.
                Assert.Equal(0, loaded.GetTutorialStepCounter(TutorialStep.Chop));
            }
        }

        [Fact]
        public void ButtonsManager_DimsAndRestoresButtons_AndHighlightsOneThroughTheBlocker()
        {
            using (new World())
            {
                var tutor = new Tutor(TutorialStep.Completed);
                var buttons = tutor.Hud.GetComponentInChildren<TutorialButtonsManager>();
                var craft = tutor.Find("Craft").GetComponent<Image>();

                // Disabling hides the image and stops it taking touches.
                buttons.DisableButton("Craft");
                Assert.False(craft.enabled);
                Assert.False(craft.raycastTarget);
                // Restores every button, the Craft image and its raycast target included.
                buttons.SetToStartingStateAllButtons();
                Assert.True(craft.enabled);
                Assert.True(craft.raycastTarget);

                // The name "Joystick" reaches the HUD's Joystick object.
                buttons.SetActiveOfButton("Joystick", false);
                Assert.False(tutor.Hud.Joystick.activeSelf);
                // An unknown name gives null rather than throwing.
                Assert.Null(buttons.GetButtonObj("Nowhere"));

                // Highlighting a button turns on the modal blocker and its first child.
                buttons.ActiveButtonOn("Shop");
                var blocker = SimpleUI.SimpleUI.Instance.Get<ModalBlockerUI>();
                Assert.True(blocker.gameObject.activeSelf);
                Assert.True(blocker.transform.GetChild(0).gameObject.activeSelf);
                buttons.ActiveButtonOff();
                Assert.False(blocker.gameObject.activeSelf);
            }
        }

        [Fact]
        public void Gestures_TargetsAndMessage_AppearAndGo()
        {
            using (new World())
            {
                var tutor = new Tutor(TutorialStep.Completed);
                var gestures = tutor.Hud.GetComponentInChildren<GestureManager>();
                gestures.CreateGesture(GestureManager.GestureType.Move, new Vector3(5, 6, 0));
                Assert.True(gestures.IsGestureOnScene());
                gestures.DeleteGesture();
                // Removal is checked only after a frame has run.
                World.Frames(1);
                Assert.False(gestures.IsGestureOnScene());

                var targets = tutor.Scene.GetComponent<TargetManager>();
                var chest = targets.GetTargetObj("StartChest").transform;
                Assert.Null(targets.GetTargetObj("Nowhere"));
                // A null parent leaves the mark unparented at the given world position.
                targets.CreateTarget(new Vector3(1, 2, 3), null);
                // Parented to the chest, 2 up from it, so its local position must be (0, 2, 0).
                targets.CreateTarget(chest.position + Vector3.up * 2, chest);
                var marks = GameObject.FindGameObjectsWithTag("TutorTarget");
                Assert.Equal(2, marks.Length);
                Assert.Contains(marks, m => m.transform.parent == chest && m.transform.localPosition == new Vector3(0, 2, 0));
                Assert.Equal(2, chest.childCount);
                targets.DeleteAllTargets();
                // As with the gesture, a frame is run before checking that the marks are gone.
                World.Frames(1);
                Assert.Empty(GameObject.FindGameObjectsWithTag("TutorTarget"));

                var message = tutor.Manager.GetTutMessageManager();
                // Text and a screen position; Hide then turns the text off in the hierarchy.
                message.Show("Look around", new Vector3(100, 200, 0));
                var text = message.GetComponentInChildren<TMPro.TextMeshProUGUI>();
                Assert.Equal("Look around", text.text);
                Assert.True(text.gameObject.activeInHierarchy);
                message.Hide();
                Assert.False(text.gameObject.activeInHierarchy);
            }
        }
    }
}
