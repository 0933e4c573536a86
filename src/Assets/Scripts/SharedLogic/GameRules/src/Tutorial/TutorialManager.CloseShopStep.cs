/*
 * Tutorial step that waits for the shop window to close and then moves the tutorial to Build.
 * Enter shows the prompt and the modal blocker with a hole over the shop's close button. Execute
 * only checks whether the shop object is still active in the hierarchy. Exit returns all managed
 * buttons to their starting state and hides the prompt.
 */
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// State of tutorial, where player closes shop
    /// </summary>
    public class CloseShopStep : FSMState<TutorialManager, TutorialStep>
    {
        #region Public Methods

        public override TutorialStep StateID => TutorialStep.CloseShop;

        public override void Enter()
        {
            _entity.GetTutMessageManager().Show(GameLocalization.Localize("tutorial_shop_close"),new Vector3(Screen.width * 0.5f,Screen.height * 0.3f, 0.0f));
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<ModalBlockerUI>();
            ShopManagerUI shopManager = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ShopManagerUI>();
            var closeBtn = shopManager.BtnClose.GetComponent<RectTransform>();
            // Unlike the other close steps, the hole is set once here and is not set again in
            // Execute.
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<ModalBlockerUI>().ActivateHole(closeBtn, 1f);
        }

        public override void Execute()
        {
            ShopManagerUI shopManager = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ShopManagerUI>();
            if (!shopManager.gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(TutorialStep.Build);
            }
        }

        public override void Exit()
        {
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetTutMessageManager().Hide();
        }

        #endregion
    }
}
