/*
 * Fills a shop card for a gold pack from a ShopResource, setting localized texts keyed by the
 * resource id, sprites, an offer ribbon and a store-localized price. Clicking hands the resource
 * to ShopManagerUI.Instance.Purchase, and gold is credited through MoneyModule and a statistic
 * stored only when that call runs its callback. InitGoldResource wires the click handlers, so it
 * must run before the button is used.
 */
using System;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Store;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GoldContentObject : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _name;
    [SerializeField] private TextMeshProUGUI _description;
    [SerializeField] private TextMeshProUGUI _counter;
    [SerializeField] private GameObject _ribbonObject;
    [SerializeField] private TextMeshProUGUI _ribbonText;
    [SerializeField] private Image _ribbonImage;
    [SerializeField] private Image _itemImage;

    [SerializeField] private TextMeshProUGUI _timer;
    [SerializeField] private GameObject _timerGameObject;

    [SerializeField] private Text _buttonTitle;
    [SerializeField] private Button _button;

    public void InitGoldResource(ShopResource resource)
    {
        _name.text = GameLocalization.Localize($"{resource.id}_nameKey");
        _description.text = GameLocalization.Localize($"{resource.id}_descriptionKey");
        _itemImage.sprite = GameItem.LoadShopSprite($"{resource.ImageName}");

        var counter = GameLocalization.Localize($"{resource.id}_counterKey");

        _counter.text = counter;

        // Enum.Parse throws if the string names no member, and the default branch throws for any
        // parsed value outside the five listed cases.
        ShopContentObject.SpecialOffer specialOffer =
            (ShopContentObject.SpecialOffer) Enum.Parse(typeof(ShopContentObject.SpecialOffer), resource.SpecialOffer);
        switch (specialOffer)
        {
            case ShopContentObject.SpecialOffer.Profit:
            case ShopContentObject.SpecialOffer.Limited:
            case ShopContentObject.SpecialOffer.Sale:
            case ShopContentObject.SpecialOffer.Hot:
                _ribbonImage.sprite = GameItem.LoadShopSprite($"{resource.SpecialOffer}_ribbon");
                break;
            case ShopContentObject.SpecialOffer.None:
                _ribbonObject.gameObject.SetActive(false);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // This runs for None too, so the ribbon text is set even while the ribbon is hidden.
        _ribbonText.text = GameLocalization.Localize($"{specialOffer}_key");
        _buttonTitle.text = StoreManager.Instance.GetLocalizedPriceString($"{resource.InappID.ToLower()}");

        // Clearing first stops a re-initialized card from stacking handlers, which would make one
        // click start several purchases.
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(() =>
        {
            ShopManagerUI.Instance.Purchase(resource, () =>
            {
                BuyItem(resource);
                UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, resource.id, 1);
            });
        });
        _button.onClick.AddListener(PlayGUISound);

        _timerGameObject.SetActive(false);
    }

    /// <summary>
    /// Credits the sum of Count over every possible drop of the first drop id, so drops of 100 and
    /// 50 add 150 gold. DropId needs at least one entry.
    /// </summary>
    private void BuyItem(ShopResource shopResource)
    {
        var gold = 0;
        var dropObjects =
            UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(shopResource.DropId[0]);
        foreach (DropModule.DropObject dropObject in dropObjects)
        {
            gold += dropObject.Count;
        }

        UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().AddMoney((uint)gold);
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
