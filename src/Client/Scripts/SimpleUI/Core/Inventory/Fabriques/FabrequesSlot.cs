/*
 * Slot roles in a fabrique: Result, Fire or Item; Result is 0.
 */
namespace SimpleUI.Inventory.Fabriques
{
    public enum FabriqueSlotType
    {
        Result,
        Fire,
        Item
    }
}
