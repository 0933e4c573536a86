/*
 * Fills one shop row from a ShopResource and wires its button to one of two payment paths.
 * Resources flagged for ads use a rewarded ad; all others use an in-app purchase priced by the
 * store. Both paths end in BuyItem, which mails the first entry of the resource's first drop to
 * the player. The in-app path also records the purchase, refreshes the shop once no purchases
 * remain, and logs statistics. The click sound is attached after either path.
 */
using System;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Store;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class ShopResourceItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _nameKey;
    [SerializeField] private TextMeshProUGUI _descriptionKey;
    [SerializeField] private Image _resImage;
    [SerializeField] private TextMeshProUGUI _counter;
    [SerializeField] private Text _buttonTitle;
    [SerializeField] private Button _button;
    [SerializeField] private GameObject _notifObject;

    public void InitShop(ShopResource resource)
    {
        _nameKey.text = GameLocalization.Localize($"{resource.id}_nameKey");
        _descriptionKey.text = GameLocalization.Localize($"{resource.id}_descriptionKey");
        _resImage.sprite = GameItem.LoadIcon($"{resource.ImageName}_icon");
        // Only the first drop id and its first possible drop are shown, so an empty DropId or an
        // empty drop result throws here.
        var possibleDrop  = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(resource.DropId[0]);
        _counter.text = $"{possibleDrop[0].Count}";
        UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();
        if (resource.Ads)
        {
            _notifObject.SetActive(true);
            _buttonTitle.text = GameLocalization.Localize("Watch_ad");
            _button.onClick.AddListener(delegate
            {
                // Granting the item and logging the ad view with the player's level both sit
                // inside the callback passed to ShowRewardedAd, so they happen when that callback
                // runs, not on the click itself.
                AdsManager.Instance.ShowRewardedAd(AdsManager.VideoReward.Shop, "shop",  () =>
                {
                    BuyItem(resource);
                    AnalManager.AdShowFroShop(
                        UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(),
                        resource.id
                    );
                });
            });
        }
        else
        {
            _notifObject.SetActive(false);
            _buttonTitle.text = StoreManager.Instance.GetLocalizedPriceString(resource.InappID.ToLower());

            _button.onClick.AddListener(delegate
            {
                ShopManagerUI.Instance.Purchase(resource, () =>
                {
                    BuyItem(resource);
                    // The purchase is recorded after the item is mailed. BuyCounterLeft is then
                    // read, so a sold-out resource triggers a full shop refresh.
                    UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().PurchaseElement(resource);
                    if (UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().BuyCounterLeft(resource) <= 0)
                    {
                        ShopManagerUI.Instance.UpdateShop();
                    }

                    UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(
                        ActionType.ItemBought,
                        resource.id,
                        1
                    );
                   
                });
            });
        }

        // This is added after the branch, so the sound plays on every click, before any ad or
        // purchase completes.
        _button.onClick.AddListener(PlayGUISound);
    }

    public void BuyItem(ShopResource resource)
    {
        var mail = UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();
        var possibleDrop = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(resource.DropId[0]);
        // Grants the count of the first possible drop, with the resource id as the source. It
        // repeats the lookup InitShop used for the counter, so the shown and granted amounts come
        // from the same entry.
        mail.AddItem(possibleDrop[0].Id, possibleDrop[0].Count, resource.id, false, -1);
    }
    
    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
