/*
 * Contract for reading a storage's stacks, swapping stacks between two storages by index, removing
 * or splitting a stack, and receiving updates through an assignable OnUpdate delegate.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic;
using SharedLogic.ConcreteSharedLogic.Items;

namespace SimpleUI.Inventory
{
    public interface IInventoryStorage
    {
        int GetStorageStacksCount();

        List<GameItemsStack> GetAllStorageStacksItems();

        void Swap(IInventoryStorage from, int fromIndex, IInventoryStorage to, int toIndex);

        Action OnUpdate { get; set; }

        int ElementsOffset { get; }

        int StorageId { get; }

        void RemoveAt(int index);

        int GetFreeStacksCount();

        void Separate(int index);
    }
}
