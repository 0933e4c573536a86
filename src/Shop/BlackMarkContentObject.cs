/*
 * Fills one black-mark shop entry from a ShopResource and wires its buy button. The name,
 * description and counter texts come from localization keys built from the resource id, the ribbon
 * follows the resource's SpecialOffer, and the price label comes from StoreManager. The button
 * does one of two things. If the pack would push held marks past 99, it shows a warning dialog.
 * Otherwise it starts a ShopManagerUI purchase whose success callback adds the marks, reports them
 * and stores an ItemBought statistic.
 */
using System;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Store;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.YesNoDialog;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BlackMarkContentObject : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI _name;

    [SerializeField]
    TextMeshProUGUI _description;

    [SerializeField]
    TextMeshProUGUI _counter;

    [SerializeField]
    GameObject _ribbonObject;

    [SerializeField]
    TextMeshProUGUI _ribbonText;

    [SerializeField]
    Image _ribbonImage;

    [SerializeField]
    Image _itemImage;

    [SerializeField]
    Text _buttonTitle;

    [SerializeField]
    Button _button;

    /// <summary>
    /// Resolved again on each InitGoldResource call, and BuyItem relies on it. InitGoldResource
    /// must therefore run before a purchase can complete.
    /// </summary>
    private BlackMarkModule _markModule;

    public void InitGoldResource(ShopResource resource)
    {
        _markModule = UnitySharedLogic.Instance.SharedLogic.Get<BlackMarkModule>();
        _name.text = GameLocalization.Localize(string.Format("{0}_nameKey", resource.id));
        _description.text = GameLocalization.Localize(string.Format("{0}_descriptionKey", resource.id));
        _itemImage.sprite = GameItem.LoadShopSprite(string.Format("{0}", resource.ImageName));

        var counter = GameLocalization.Localize(string.Format("{0}_counterKey", resource.id));

        _counter.text = counter;

        // SpecialOffer must be the exact name of a ShopContentObject.SpecialOffer member, or
        // Enum.Parse throws. A parsed value outside the listed cases throws
        // ArgumentOutOfRangeException.
        var specialOffer = (ShopContentObject.SpecialOffer) Enum.Parse(typeof(ShopContentObject.SpecialOffer),resource.SpecialOffer);
        switch (specialOffer)
        {
            case ShopContentObject.SpecialOffer.Profit:
            case ShopContentObject.SpecialOffer.Hot:
            case ShopContentObject.SpecialOffer.Sale:
            case ShopContentObject.SpecialOffer.Limited:
                // The sprite name is the offer name plus "_ribbon", so a Hot offer loads
                // "Hot_ribbon".
                _ribbonImage.sprite = GameItem.LoadShopSprite(string.Format("{0}_ribbon",resource.SpecialOffer));
                break;
            case ShopContentObject.SpecialOffer.None:
                _ribbonObject.gameObject.SetActive(false);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        _ribbonText.text = GameLocalization.Localize(string.Format("{0}_key", specialOffer));


        _buttonTitle.text = StoreManager.Instance.GetLocalizedPriceString(resource.InappID.ToLower());

        // Cleared first because the same entry can be initialized again, and old handlers would
        // otherwise stack on the button.
        _button.onClick.RemoveAllListeners();
        var dropModule = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>();

        // The pack size is the sum of Count over every possible drop of the first DropId only; for
        // example, drops of 10 and 5 give 15.
        int counterAmount = 0;
        foreach (var drop in dropModule.GetAllPossibleDrop(resource.DropId[0]))
            counterAmount += drop.Count;

        // Checked once at setup. With 90 marks held and a 15-mark pack, 90 + 15 = 105 > 99, so the
        // button only opens the notice dialog and gets no purchase handler.
        if (_markModule.GetMarksAmount() + counterAmount > 99)
        {
            _button.onClick.AddListener(() =>
            {
                YesNoDialog.Show(GameLocalization.Localize("Too_Many_Black_Marks_Title_Key"),GameLocalization.Localize("Too_Many_Black_Marks_Descr_Key"), GameLocalization.Localize("Too_Many_BlackMarks_Ok_Key"));
            });
            return;
        }
        _button.onClick.AddListener(delegate
        {
            ShopManagerUI.Instance.Purchase(resource, () =>
            {
                BuyItem(resource);
                UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought,resource.id,1);
            });
        });
        _button.onClick.AddListener(PlayGUISound);
    }

    private void BuyItem(ShopResource shopResource)
    {
        int counter = 0;
        foreach (var drop in UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(shopResource.DropId[0]))
            counter += drop.Count;
        
        // The total is recomputed at purchase time from the same first DropId rather than captured
        // from the setup check.
        _markModule.AddMark((byte)counter);
        Anal.AnalManager.BlackMarkGet( "Shop",shopResource.InappID,counter, _markModule.GetMarksAmount(), UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
