/*
 * Shows the main weapon's icon and a circular durability gauge, both read from the shared
 * EquipmentModule fetched once in Awake. The icon and the gauge's visibility refresh on enable and
 * on each OnWeaponChange event, while the fill amount is re-read every frame.
 */
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class MainWeaponView:MonoBehaviour
    {
        [SerializeField] private Image _imageCircle;
        [SerializeField] private Image _weaponImage;

        private EquipmentModule _equipModule;

        private void Awake()
        {
            _equipModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.
                Instance.SharedLogic.Get<EquipmentModule>();
        }

        private void OnEnable()
        {
            // Refreshing before subscribing keeps the view correct even if no change event fires
            // while it is enabled.
            UpdateWeaponImage();
            _equipModule.OnWeaponChange += UpdateWeaponImage;
        }

        private void UpdateWeaponImage()
        {
            // The gauge is hidden while the weapon slot is empty.
            _imageCircle.enabled = !_equipModule.GetInfo().GetEquip(SharedLogic.ConcreteSharedLogic.src.Modules.EquipType.weapon).IsEmpty();
            _weaponImage.sprite = _equipModule.GetWeaponInfo().LoadIcon();
            
        }

        private void OnDisable()
        {
            // Unsubscribing here matches the subscription in OnEnable.
            _equipModule.OnWeaponChange -= UpdateWeaponImage;
        }

        private void Update()
        {
            _imageCircle.fillAmount = _equipModule.GetMainWeaponDurabilityNormalized();
        }
    }
}
