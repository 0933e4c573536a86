/*
 * Tutorial step that waits for the player to close the inventory view, then moves the tutorial to
 * OpenInvetory. Enter disables the Raft button, shows the chest-close prompt and locks movement.
 * Each Execute call masks the screen except over the inventory close button. Exit hides the prompt
 * and blocker, turns off the joystick's tutorial state and unlocks movement.
 */
using Core.Character.InputSpace;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Inventory;
using UnityEngine;

namespace Tutorial
{
    public class CloseContainerStep : FSMState<TutorialManager, TutorialStep>
    {
        #region Public Methods

        public override TutorialStep StateID => TutorialStep.CloseContainer;

        public override void Enter()
        {
            _entity.GetButtonsManager().DisableButton("Raft");
            // The prompt sits at half the screen width and 30% of its height, for example (960,
            // 324) on a 1920x1080 screen.
            _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_chest_close"), new Vector3(Screen.width * 0.5f,Screen.height * 0.3f, 0.0f));   
            PlayerInput.IsLockMove = true;
        }

        public override void Execute()
        {
            var inv = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>();
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(inv.GetCloseBtnRect(), 1f);
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<ModalBlockerUI>();
            
            // activeInHierarchy is false once the view's object or any parent is deactivated, and
            // that counts as closed.
            if (!inv.gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(TutorialStep.OpenInvetory);
            }
        }

        public override void Exit()
        {
            _entity.GetTutMessageManager().Hide();
            var joystickBtn = _entity.GetButtonsManager().GetButtonObj("Joystick").transform.GetComponentInChildren<CnControls.SimpleJoystick>();
            joystickBtn.SetTutorState(false);
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Hide<ModalBlockerUI>();
            PlayerInput.IsLockMove = false;
        }

        #endregion
    }
}
