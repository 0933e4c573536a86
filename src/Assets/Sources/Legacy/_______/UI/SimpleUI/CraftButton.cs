/*
 * Opens the craft view from a button and shows a badge with the player's unspent skill points.
 * Start wires the click to open CraftView, report the event and play a sound. It then caches the
 * point count and keeps it current through OnPointsUpdate, so Update only reads that cached value.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class CraftButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _countOfNotif;
        [SerializeField] private GameObject _notifyGameObject;
        [SerializeField] private Button _button;
        private SkillpointsModule _skillPoints;
        private CraftModule _craftModule;
        private int _skillPointsCount;

        private void Start()
        {
            _button.onClick.AddListener(SingletonMonoBehaviour<global::SimpleUI.SimpleUI>.Instance.Show<global::SimpleUI.Craft.CraftView>);
            _button.onClick.AddListener(OnCraftOpenSendAnalitick);
            _button.onClick.AddListener(PlayGUISound);
            _craftModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<CraftModule>();
            _skillPoints = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<SkillpointsModule>();
            // The cast to int drops any fractional part of GetPoints.
            _skillPointsCount = (int) _skillPoints.GetPoints();
            _skillPoints.OnPointsUpdate += () => _skillPointsCount = (int)_skillPoints.GetPoints();
        }

        private void OnCraftOpenSendAnalitick()
        {
            // Reports the current experience level and scene name.
            Anal.AnalManager.OnCraftOpen(SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(),SceneNames.CurrentScene);
        }

        private void Update()
        {
            // A count of zero hides the badge; any other value, including a negative one, shows it
            // with the number.
            if (_skillPointsCount == 0)
            {
                _notifyGameObject.SetActive(false);
                return;
            }
            _notifyGameObject.SetActive(true);
            _countOfNotif.text = IntToStringCacher.GetString(_skillPointsCount);
        }

        private void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
