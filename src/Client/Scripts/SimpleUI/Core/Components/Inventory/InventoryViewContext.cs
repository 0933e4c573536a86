/*
 * Places where an inventory view can be shown; None is 0, the default.
 */
namespace SimpleUI.Inventory
{
    public enum InventoryViewContext
    {
        None,
        PlayerDoll,
        OtherStorage,
        Fabrique,
        TradingView,
    }
}
