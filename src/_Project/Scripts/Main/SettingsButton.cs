/*
 * A settings button. Start asks the store manager to restore purchases, then wires the click to
 * open the settings window, report the open with the player level and current scene, and play a
 * click sound, in that order.
 */
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using DarkTonic.MasterAudio;
using Store;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class SettingsButton : MonoBehaviour
    {
        [SerializeField] private Button _button;

        private void Start()
        {
            SingletonMonoBehaviour<StoreManager>.Instance.RestorePurchase();
            // Clears code-added listeners, so each click runs only these three handlers besides
            // any set in the inspector.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() => { SingletonMonoBehaviour<SimpleUI>.Instance.Show<SettingsUI>(); });
            _button.onClick.AddListener(OnSettingsOpenSendAnalitick);
            _button.onClick.AddListener(PlayGUISound);
        }

        private void OnSettingsOpenSendAnalitick()
        {
            AnalManager.OnSettingsOpen(
                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(),
                SceneNames.CurrentScene);
        }

        private void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
