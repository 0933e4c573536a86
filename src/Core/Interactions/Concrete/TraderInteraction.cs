/*
 * Opens the inventory view in trade mode on every interaction, whichever object interacted.
 */
using SimpleUI;
using SimpleUI.Inventory;
using UnityEngine;

namespace Core.Interactions.Concrete
{
public class TraderInteraction : AbstractInteraction
{
    public override void Run(GameObject interactor)
    {
        SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWithTrade();
    }
}
}
