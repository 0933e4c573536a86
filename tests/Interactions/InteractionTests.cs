/*
 * Exercises the interaction layer inside a disposable World. A UseEventInteraction with a
 * collider, placed near the player, is expected to be registered under the Default type and
 * selected, and the HUD shows its icon. Switching the detector's mode clears that selection, and
 * calling Run hands the caller to the inspector event. The HUD's auto-harvest button toggles the
 * harvester. Tests step frames with World.Frames before asserting, so the scene has updated.
 */
using Core.Character.InputSpace;
using Core.Interactions;
using Core.Interactions.Concrete;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Interactions
{
    public class InteractionTests
    {
        [Fact]
        public void ASelectedInteraction_ShowsItsIconAndEmphasis_AndChangingTheModeDropsIt()
        {
            using (new World())
            {
                var player = GameRig.AtHome(new Vector3(0, 0, -10));
                // The BoxCollider is passed to the GameObject constructor, so it is in place
                // before UseEventInteraction is added.
                var crate = new GameObject("crate", typeof(BoxCollider)).AddComponent<UseEventInteraction>();
                // The player stands at z = -10 and the crate at z = -8, 1.7 up, which puts it 2
                // units ahead. The selection assertions below expect this distance to be within
                // reach.
                crate.transform.position = new Vector3(0, 1.7f, -8);
                var icon = Fields.Child<Image>(GameRig.Hud(), "Interact");
                World.Frames(2);

                // The registry is indexed first by the enum's int value and then keyed by the
                // interaction's transform.
                Assert.Same(crate, AbstractInteraction.Interactions[(int)InteractionType.Default][crate.transform]);
                var detector = player.GetComponent<InteractionDetector>();
                Assert.Same(crate, AbstractInteraction.CurrentSelected);
                Assert.Same(Resources.Load<Sprite>("Atlasses/interaction_use"), icon.sprite);
                var buttons = Object.FindObjectOfType<HUDCrutch>().transform;
                // The test expects the selection to make the second HUD button's Image a raycast
                // target, while the first stays non-interactive.
                Assert.True(buttons.GetChild(1).GetComponent<Image>().raycastTarget);
                Assert.False(buttons.GetChild(0).GetComponent<Image>().raycastTarget);

                // After the switch the crate still accepts Default but not Destroy, so the mode
                // mismatch alone drops the selection and resets the icon to the "none" sprite.
                detector.SetInteractionType(InteractionType.Destroy);
                World.Frames(1);
                Assert.Null(AbstractInteraction.CurrentSelected);
                Assert.Same(Resources.Load<Sprite>("Atlasses/interaction_none"), icon.sprite);
                Assert.True(crate.CanInteract(InteractionType.Default));
                Assert.False(crate.CanInteract(InteractionType.Destroy));

                // Deactivating removes the entry at once, with no frame in between.
                crate.gameObject.SetActive(false);
                Assert.False(AbstractInteraction.Interactions[(int)InteractionType.Default].ContainsKey(crate.transform));
            }
        }

        [Fact]
        public void UseEventInteraction_Run_PassesTheInteractorToTheInspectorAction()
        {
            using (new World())
            {
                var lever = new GameObject("lever").AddComponent<UseEventInteraction>();
                GameObject used = null;
                var action = new UseActionEvent();
                action.AddListener(go => used = go);
                // The listener is injected into the private field by reflection, because the
                // component is built in code rather than in the inspector.
                Fields.Set(lever, "_useAction", action);
                var player = new GameObject("player");

                lever.Run(player);

                Assert.Same(player, used);
            }
        }

        [Fact]
        public void TheAutoHarvestButton_TurnsTheHarvesterOnAndOff_AndSpinsWhileOn()
        {
            using (new World())
            {
                var player = GameRig.Player(Vector3.zero);
                World.Frames(1);
                // includeInactive is true because the harvester component starts disabled.
                var harvester = player.GetComponentInChildren<PlayerAutoHarvester>(true);
                var spinner = Object.FindObjectOfType<global::SimpleUI.AutoHarvestUI>().transform.GetChild(0);
                Assert.False(harvester.enabled);

                Controls.Hud.Tap("AutoHarvest");
                // The rotation is captured after the tap but before the frame, so the later
                // difference shows the spinner moved during one frame while on.
                var turned = spinner.localRotation;
                World.Frames(1);
                Assert.True(harvester.enabled);
                Assert.NotEqual(turned, spinner.localRotation);

                // A second tap disables the harvester immediately, without waiting a frame.
                Controls.Hud.Tap("AutoHarvest");
                Assert.False(harvester.enabled);
            }
        }
    }
}
