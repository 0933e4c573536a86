/*
 * Pop-up offering a gold pack when spending money fails. It opens itself through MoneyModule's
 * failed-spend event and picks a Gold shop resource sized to the required amount. It shows current
 * and offered money and the store price, and ties the buy button to a ShopManagerUI purchase. On
 * success the window closes, the pack's money is added, and the purchase is recorded with
 * ShopModule and StatisticModule.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using Store;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using MoneyModule = SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModule;

public class CoinsShopUI : PopUp
{
    [SerializeField] private TextMeshProUGUI _windowDescription;
    [SerializeField] private TextMeshProUGUI _buyButtonText;
    [SerializeField] private Button _buyButton;

    /// <summary>
    /// Subscribes to MoneyModule's failed-spend event so the window opens with the amount the event
    /// passes. OnDestroy removes the handler so the module stops calling a destroyed object.
    /// </summary>
    private void Awake()
    {
        var moneyModule = UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>();
        moneyModule.OnSpendMoneyFalse += Show;
    }

    private void OnDestroy()
    {
        var moneyModule = UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>();
        moneyModule.OnSpendMoneyFalse -= Show;
    }

    public void InitWindow(uint neededMoney)
    {
        var moneyAmount = UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().GetMoneyAmount();
        var goldShopResource = new List<ShopResource>();
        var allShopResource = Definitions.GetAll<ShopResource>();
        for (var i = 0; i < allShopResource.Count; i++)
        {
            var shopType = allShopResource[i].ShopType;
            // Each ShopType string must name a ShopManagerUI.ShopType member, or Enum.Parse
            // throws. Only Gold entries become candidates.
            if ((ShopManagerUI.ShopType) Enum.Parse(typeof(ShopManagerUI.ShopType), shopType) == ShopManagerUI.ShopType.Gold)
                goldShopResource.Add(allShopResource[i]);
        }

        var dropModule = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>();
        ShopResource actualRes = null;

        int actualMoney = 0;
        // The first pass picks the largest pack as a fallback, and the second pass replaces it
        // with the smallest pack that still covers neededMoney. Example: with packs of 100, 500
        // and 1200 and 300 needed, the result is 500. With 2000 needed none qualifies, so 1200
        // stays.
        float max = float.MinValue;
        for (int i = 0; i < goldShopResource.Count; i++)
        {
            int moneyCounter = 0;	
            foreach (var drop in dropModule.GetAllPossibleDrop(goldShopResource[i].DropId[0]))
                moneyCounter += drop.Count;
            
            if (moneyCounter > max)
            {
                max = moneyCounter;
                actualRes = goldShopResource[i];
                actualMoney = moneyCounter;
            }
        }

        // The comparison is strict, so packs of equal size keep the earlier one.
        var min = float.MaxValue; 
        for (var i = 0; i < goldShopResource.Count; i++)
        {
            int moneyCounter = 0;	
            foreach (var drop in dropModule.GetAllPossibleDrop(goldShopResource[i].DropId[0]))
                moneyCounter += drop.Count;

            if (moneyCounter < min &&  moneyCounter >= neededMoney)
            {
                min = moneyCounter;
                actualRes = goldShopResource[i];
                actualMoney = moneyCounter;
            }
        }

        // Any literal backslash-n sequence in the localized text is turned into a real line break.
        _windowDescription.text = string.Format(GameLocalization.Localize("you_have_key"), moneyAmount, actualMoney)
            .Replace("\\n", "\n");
        // actualRes stays null when no Gold resource is defined, and this line then throws. At
        // least one Gold resource must therefore exist.
        _buyButtonText.text = string
            .Format(GameLocalization.Localize("buy_for_key"),
                StoreManager.Instance.GetLocalizedPriceString(actualRes.InappID.ToLower())).Replace("\\n", "\n");
        

        var shopManager = SimpleUI.SimpleUI.Instance.GetOrCreate<ShopManagerUI>();
        _buyButton.onClick.RemoveAllListeners();
        
        _buyButton.onClick.AddListener(delegate
        {
            shopManager.Purchase(actualRes, () =>
            {
                BuyItem(actualRes);
                UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().PurchaseElement(actualRes);
                UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, actualRes.id, 1);
            });
        });

        ShowWindow();
        SimpleUI.SimpleUI.Instance.Show<CoinsShopUI>();
    }

    private void BuyItem(ShopResource shopResource)
    {
        // Closes the window first, then credits as money the summed Count of the first DropId's
        // possible drops.
        DisableWindow();
        
        int counter = 0;
        foreach (var drop in UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(shopResource.DropId[0]))
            counter += drop.Count;
        
        UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().AddMoney((uint)counter);
    }

    public void Show(uint neededMoney)
    {
        InitWindow(neededMoney);
    }
}
