/*
 * Gives other code access to the HUD's touch controls and buttons through read-only properties,
 * opens the inventory from its button, and turns game events into on-screen notifications. Awake
 * subscribes to the equipment module's break event and the experience module's level-up event,
 * then attaches three click handlers to the inventory button. A click opens the inventory view
 * with the player doll, reports the player's level and current scene to analytics, and plays a GUI
 * sound, in that order, since UnityEvent listeners run in the order they were added. Notify is
 * static, so any code can post a small notification without holding this view.
 */
using System;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DarkTonic.MasterAudio;
using SimpleUI;
using SimpleUI.Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace UI.PlayerControls
{
    public class HUDView : MonoBehaviour
    {
        [SerializeField] private GameObject _touchpad;
        [SerializeField] private GameObject _joystick;
        [SerializeField] private GameObject _maincActionButtonsContainer;
        [SerializeField] private GameObject _actionButton;
        [SerializeField] private GameObject _interactionButton;
        [SerializeField] private NotificationViewData _notificationSettings;
        [SerializeField] private Button _inventoryButton;
        [SerializeField] public GameObject TutorMoveHole;
        [SerializeField] public GameObject TutorEyeHole;

        public GameObject Touchpad
        {
            get { return _touchpad; }
        }

        public GameObject Joystick
        {
            get { return _joystick; }
        }

        public GameObject MainActionButtonsContainer
        {
            get { return _maincActionButtonsContainer; }
        }

        public GameObject ActionButton
        {
            get { return _actionButton; }
        }

        public GameObject InteractionButton
        {
            get { return _interactionButton; }
        }

        private void Awake()
        {
            SetupNotifications();
            
            _inventoryButton.onClick.AddListener(() =>
            {
                SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWtihPlayerDoll();
            });
            
            _inventoryButton.onClick.AddListener(OnInventoryOpenSendAnalitick);
            
            _inventoryButton.onClick.AddListener(PlayGUISound);
        }

        private void OnInventoryOpenSendAnalitick()
        {
            Anal.AnalManager.OnInventoryOpen(UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(),
                SceneNames.CurrentScene);
        }

        private void SetupNotifications()
        {
            // The event hands over an item identifier, and Definitions resolves it to the GameItem
            // whose name key and icon build the message: the localized name followed by the
            // localized broken text.
            UnitySharedLogic.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.EquipmentModule>().OnSomethingBroken += item =>
            {
                var gameItem = Definitions.Get<GameItem>(item);
                Notify($"{GameLocalization.Localize(gameItem.GetNameKey())} {GameLocalization.Localize("broken_key")} ", gameItem.LoadIcon());
            };
            
            UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().OnLevelUp += () =>
            {
                // Level-up posts a Big notification with text only, while Notify always posts
                // Small ones.
                Notifications.Add(new NotifSettings(GameLocalization.Localize("new_level"), type: NotifType.Big));
            };
        }

        public static void Notify(string text, Sprite icon = null)
        {
            Notifications.Add(new NotifSettings(text,icon: icon,type: NotifType.Small));
        }

        void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }

    /// <summary>
    /// Serializable lets Unity edit and save these values as part of the HUD's notification
    /// settings field.
    /// </summary>
    [Serializable]
    public class NotificationViewData
    {
        public float ShowTime;
        public float DelayTime;
        public float HideTime;
        public float MovementTime;
        public Vector3 MovementStartPos;
    }
}
