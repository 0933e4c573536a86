/*
 * Quick-use button for whatever sits in the equipment fast slot. Awake fetches EquipmentModule and
 * binds clicks to UseFastUsageSlot plus a sound. OnEnable runs after Awake and subscribes Redraw
 * to slot changes. OnDisable unsubscribes, so a hidden button is not refreshed.
 */
using System;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class FastUsageButton : MonoBehaviour
    {
        [SerializeField] private Sprite _defaultIcon;
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _countText;
        [SerializeField] private Button _button;

        private EquipmentModule _equipmentModule;

        private void Awake()
        {
            _equipmentModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>();

            _button.onClick.AddListener(_equipmentModule.UseFastUsageSlot);
            _button.onClick.AddListener(PlayGUISound);
        }

        private void OnEnable()
        {
            _equipmentModule.OnFastUsageSlotChanged += Redraw;
            // Redrawing on enable covers slot changes made while the button was disabled.
            Redraw();
        }

        private void OnDisable()
        {
            _equipmentModule.OnFastUsageSlotChanged -= Redraw;
        }

        private void Redraw()
        {
            var stack = _equipmentModule.GetInfo().GetEquip(EquipType.fastslot);
            if (stack.IsEmpty())
            {
                _icon.sprite = _defaultIcon;
                _countText.gameObject.SetActive(false);
                // Turning off the Button component stops it from handling clicks while the slot is
                // empty.
                _button.enabled = false;
            }
            else
            {
                var item = stack.Item;
                _icon.sprite = item.LoadIcon();
                _button.enabled = true;

                // The count shows only when the item's runtime type is exactly Consumables;
                // derived types and all other items hide it.
                if (item.GetType() == typeof(Consumables))
                {
                    _countText.gameObject.SetActive(true);
                    _countText.text = IntToStringCacher.GetString((int) stack.Count);
                }
                else
                {
                    _countText.gameObject.SetActive(false);
                }
            }
        }

        private void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
