/*
 * Read-only view of a slot: its stack, item, storage index and stack index.
 */
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.Items;

namespace SimpleUI.Inventory
{
    public interface IStoragableSlot
    {
        GameItemsStack StorageStack { get; }

        int StorageIndex { get; }
        int IndexOfStack { get; }
        GameItem Item { get; }
    }
}
