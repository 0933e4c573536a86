/*
 * Tutorial step that waits for the player to close the inventory view, then moves the tutorial to
 * ResourceCollection. Enter shows the chest-close prompt and locks movement. Each Execute call
 * masks the screen except over the inventory close button. Exit returns every managed button to
 * its starting state, hides the prompt and blocker, and unlocks movement.
 */
using Core.Character.InputSpace;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Inventory;
using UnityEngine;

namespace Tutorial
{
    public class CloseInventoryStep : FSMState<TutorialManager, TutorialStep>
    {
        #region Public Methods

        public override TutorialStep StateID => TutorialStep.CloseInventory;

        public override void Enter()
        {
            _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_chest_close"), new Vector3(Screen.width * 0.5f,Screen.height * 0.3f, 0.0f));   
            PlayerInput.IsLockMove = true;
        }

        public override void Execute()
        {
            // GetOrCreate gives a view for the rect query even if it was never opened, and an
            // inactive view ends the step on that same call.
            var inv = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>();
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(inv.GetCloseBtnRect(), 1f);
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<ModalBlockerUI>();
            
            if (!inv.gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(TutorialStep.ResourceCollection);
            }
        }

        public override void Exit()
        {
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetTutMessageManager().Hide();
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Hide<ModalBlockerUI>();
            PlayerInput.IsLockMove = false;
        }

        #endregion
    }
}
