/*
 * Fills one shop entry that sells marks: it shows how many marks the entry grants, its localized
 * store price and its icon, then wires the buy button. The mark count is the sum of the counts of
 * every possible drop of the entry's first drop id. That sum is computed once here for display and
 * again in BuyItem when the purchase completes. A completed purchase adds the marks, runs the end
 * action the caller passed in, records the sale in the shop and statistic modules, and reports to
 * Anal.AnalManager.
 */
using System;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Store;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BlackMarkObject : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _counter;
    [SerializeField] private Text _cost;
    [SerializeField] private Image _itemIcon;
    [SerializeField] private Button _buyButton;
    
    private Action _endAction;

    public void InitMarkObject(ShopResource markResource, Action endAction)
    {
        _endAction = endAction;
        
        // Example: drops with counts 5 and 10 give addCount 15, shown as "15".
        int addCount = 0;
        foreach (var item in SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(markResource.DropId[0]))
        {
            addCount += item.Count;
        }
        _counter.text = addCount.ToString();
        
        _cost.text = SingletonMonoBehaviour<StoreManager>.Instance.GetLocalizedPriceString(markResource.InappID.ToLower());
        _itemIcon.sprite = GameItem.LoadShopSprite($"{markResource.ImageName}");

        var shopManager = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ShopManagerUI>();
        
        // Clearing first keeps a reinitialized entry from stacking a second handler on the button.
        _buyButton.onClick.RemoveAllListeners();

        // The cap is checked once here, against the marks held now. With 90 held, 90 plus 15 is
        // 105, so the button only shows the dialog; with 84 held, 84 plus 15 is exactly 99, so the
        // entry can be bought.
        if (SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<BlackMarkModule>().GetMarksAmount() + addCount > 99)
        {
            _buyButton.onClick.AddListener(delegate
            {
                SimpleUI.YesNoDialog.YesNoDialog.Show(GameLocalization.Localize("To_Many_Coins_Title_Key"), GameLocalization.Localize("To_Many_Coins_Descr_Key"), GameLocalization.Localize("To_Many_Coins_Ok_Key"));
            });
        }
        else
        {
            _buyButton.onClick.AddListener(delegate ()
            {
                // BuyItem runs only inside the purchase callback, and before the shop and
                // statistic modules record the sale.
                shopManager.Purchase(markResource, () =>
                {
                    BuyItem(markResource);
                    SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ShopModule>() 
                        .PurchaseElement(markResource);
                    SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StatisticModule>()
                        .StoreStatitic(ActionType.ItemBought, markResource.id, 1);
                });
            });
        }
    }

    private void BuyItem(ShopResource shopResource)
    {
        int addCount = 0;
        foreach (var item in SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(shopResource.DropId[0]))
        {
            addCount += item.Count;
        }
        
        // AddMark takes a byte, so the sum is cast here.
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<BlackMarkModule>().AddMark((byte)addCount);
        _endAction?.Invoke();
        
        // Reported after AddMark, so the balance passed already includes the new marks.
        Anal.AnalManager.BlackMarkGet("DeadPopUp", shopResource.InappID, addCount, SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<BlackMarkModule>().GetMarksAmount(), 
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ConcreteSharedLogic.Modules.ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
    }
}
