/*
 * A quest button that either opens the quest manager window or, when _takeRewardOnTap is set,
 * collects the tracked quest's reward if that quest is completed. It also keeps a badge with the
 * number of unseen active quests. Start wires the click listeners, caches the quest module and
 * starts a once-per-second badge refresh, which also asks the module to check each active quest
 * for completion.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class QuestButton : MonoBehaviour
    {
        [SerializeField] private bool _takeRewardOnTap;
        [SerializeField] private TextMeshProUGUI _countOfNotif;
        [SerializeField] private GameObject _notifyGameObject;
        [SerializeField] private Button _button;
        private QuestModule _questModule;

        private void Start()
        {
            // Clears listeners added from code before adding this button's own. The chosen action
            // is added first, so it runs before the sound.
            _button.onClick.RemoveAllListeners();
            if (_takeRewardOnTap)
                _button.onClick.AddListener(ButtonClickHandler);
            else
                _button.onClick.AddListener(ShowQuestManagerUI);

            _button.onClick.AddListener(PlayGUISound);

            _questModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<QuestModule>();

            // The first run is immediate, then once per second.
            InvokeRepeating(nameof(UpdateNotifCounter), 0f, 1);
        }

        private void SendAnal()
        {
            var activeQuestsCount = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<QuestModule>()
                .GetActiveQuests().Count;
            var expModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ExperienceModule>();
            Anal.AnalManager.OnQuestOpen(activeQuestsCount, expModule.GetLvl(), SceneNames.CurrentScene);
        }

        /// <summary>
        /// Falls back to opening the quest window when there is no tracked quest or it is not
        /// completed yet.
        /// </summary>
        private void ButtonClickHandler()
        {
            var trackedQuest = _questModule.GetTrackedQuest();
            if (trackedQuest != null &&
                _questModule.GetQuestState(QuestModule.QuestParameterType.IsCompleted, trackedQuest.QuestId))
            {
                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<QuestModule>()
                    .CollectReward(trackedQuest.QuestId);
                return;
            }

            ShowQuestManagerUI();
        }

        private void ShowQuestManagerUI()
        {
            SingletonMonoBehaviour<SimpleUI>.Instance.Show<QuestManagerUI>();
            SendAnal();
        }

        private void UpdateNotifCounter()
        {
            var count = 0;
            foreach (var quest in _questModule.GetActiveQuests())
            {
                // Counts quests whose IsSeen state is false. CheckQuestCompleted is called for
                // every active quest regardless of that state.
                count = !_questModule.GetQuestState(QuestModule.QuestParameterType.IsSeen, quest.QuestId)
                    ? count + 1
                    : count;
                _questModule.CheckQuestCompleted(quest);
            }

            // The badge is left untouched if either reference is unassigned.
            if (_countOfNotif != null && _notifyGameObject != null)
            {
                _countOfNotif.text = $"{count}";
                _notifyGameObject.SetActive(count > 0);
            }
        }

        private void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
