/*
 * A shop button with a badge counting pending shop items: mail items, available ads once the
 * tutorial is done, and active special offers marked for the shop. The badge is recomputed when
 * the button is enabled and whenever mail storage changes, an Ads element is purchased or the
 * tutorial reaches Completed. The subscriptions are added in OnEnable and removed in OnDisable, so
 * a disabled button receives no updates.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class ShopButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _countOfNotif;
        [SerializeField] private GameObject _notifyGameObject;
        [SerializeField] private Button _button;

        private void OnEnable()
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<MailStorageModule>().onMailStorageUpdate += UpdateNotifier;
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ShopModule>().OnPurchaseElement += PurchaseElementHandler;
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TutorialModule>().OnSetStep += SetTutorialStepHandler;
            // Refreshes at once, so the badge is right after re-enabling even if events were
            // missed while disabled.
            UpdateNotifier();
        }

        private void OnDisable()
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<MailStorageModule>().onMailStorageUpdate -= UpdateNotifier;
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ShopModule>().OnPurchaseElement -= PurchaseElementHandler;
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TutorialModule>().OnSetStep -= SetTutorialStepHandler;
        }

        private void Start()
        {
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() => { SingletonMonoBehaviour<SimpleUI>.Instance.Show<ShopManagerUI>(); });
            _button.onClick.AddListener(PlayGUISound);
        }

        private void PurchaseElementHandler(ShopResource shopResource)
        {
            // Refreshes only for purchases whose resource has Ads set.
            if (shopResource.Ads) UpdateNotifier();
        }

        private void SetTutorialStepHandler(TutorialStep step)
        {
            if (step == TutorialStep.Completed) UpdateNotifier();
        }

        /// <summary>
        /// Example: 2 mail items, a completed tutorial with 3 available ads and one active offer
        /// with InShop give a badge of 6. Before the tutorial is completed, ads are not counted,
        /// giving 3.
        /// </summary>
        private void UpdateNotifier()
        {
            var count = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<MailStorageModule>().GetAllItems().Count;
            var tutorialModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<TutorialModule>();
            var specialOffers = Definitions.GetAll<SpecialOfferConfig>();
            if (tutorialModule.IsTutorialCompleted())
                count += SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ShopModule>().GetAvailableAdsCount();

            var activeOffers = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<SpecialOfferModule>().GetActveOffersIds();
            foreach (var specialOffer in activeOffers)
                if (specialOffers.First(x => x.Id == specialOffer).InShop)
                    count++;

            _notifyGameObject.SetActive(count > 0);
            _countOfNotif.text = $"{count}";
        }

        private void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
