/*
 * Final tutorial state. On entry it marks the start quest as tracked and restores the buttons with
 * Quest enabled. It clears gestures, targets and the prompt, and calls DestroyThis on the manager.
 * In the pro build it then shows a one-button gift dialog when GetStartGift returns true, and last
 * it fires the shop's first tab toggle.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.YesNoDialog;
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial
{
    /// <summary>
    /// State of tutorial where player completed tutorial
    /// </summary>
    public class CompletedStep : FSMState<TutorialManager, TutorialStep>
    {
        #region Public Methods

        public override TutorialStep StateID => TutorialStep.Completed;

        public override void Enter()
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<QuestModule>().SetQuestState(QuestModule.QuestParameterType.IsTracked, "start_quest", true);
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().EnableButton("Quest");
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetTargetManager().DeleteAllTargets();
            _entity.GetTutMessageManager().Hide();
            _entity.DestroyThis();

            // GetStartGift is called only when IsProVersion is true, because && short-circuits.
            if (Constants.IsProVersion && SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ProVersionModule>().GetStartGift())
                YesNoDialog.Show(GameLocalization.Localize("start_gift_title"),
                    GameLocalization.Localize("start_gift_description"), GameLocalization.Localize("ok_key"));

            // Passing true lets GetComponentInChildren find the first Toggle even on inactive
            // children. Invoke runs its listeners without changing isOn, and ?. skips the call
            // when no Toggle exists.
            var storeTab = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ShopManagerUI>().transform
                .GetComponentInChildren<Toggle>(true);
            storeTab?.onValueChanged.Invoke(true);
        }

        #endregion
    }
}
