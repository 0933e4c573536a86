using System;
using ConcreteSharedLogic.src.Items;
using UnityEngine;

/// <summary>
/// Окно покупки товара магазина (BuyWindowUI, LootboxBuyWindowUI), которое открывает ShopContentObject.
/// </summary>
public interface BuyWindowUIBase
{
    void Reset();

    void Show(ShopResource resource, Sprite ribbon, string ribbonText);

    void SetEndAction(Action endAction);
}
