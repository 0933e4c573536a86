/*
 * Tutorial step shown after the wooden box is crafted. It keeps the craft view open, lets taps
 * through only at its close button, and waits for the player to close it before moving to
 * BuildChest. Enter shows the craft view before asking it for the close-button rect, then shows
 * the prompt, disables the Raft button and locks movement. Exit hides the blocker and prompt and
 * unlocks movement.
 */
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft;
using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// State of tutorial, where player closes craft window after crafting box
    /// </summary>
    public class CloseCraftAfterBox : FSMState<TutorialManager, TutorialStep>
    {
        #region Public Methods

        public override TutorialStep StateID => TutorialStep.CloseCraftAfterBox;

        public override void Enter()
        {
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<CraftView>();
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>().GetCloseButtonRect(), 1f);
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<ModalBlockerUI>();
            _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_craft_box_wood_close"), new Vector3(Screen.width * 0.33f ,Screen.height * 0.3f, 0.0f));
            _entity.GetButtonsManager().DisableButton("Raft");
            Core.Character.InputSpace.PlayerInput.IsLockMove = true;
        }

        public override void Execute()
        {
            // The hole is applied again on each call, so it matches the close button's rect at
            // that moment.
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>().GetCloseButtonRect(), 1f);
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<ModalBlockerUI>();
            // activeInHierarchy turns false when the craft view's object or any parent is
            // deactivated, and that is taken as the window being closed.
            if (!SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>().gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(TutorialStep.BuildChest);
            }
        }

        public override void Exit()
        {
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Hide<ModalBlockerUI>();
            _entity.GetTutMessageManager().Hide();
            Core.Character.InputSpace.PlayerInput.IsLockMove = false;
        }

        #endregion
    }
}
