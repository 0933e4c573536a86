/*
 * Maps integer storage ids to IStorage objects and runs item operations on them: id 0 resolves to
 * the player inventory module, id 1 to the equipment module, and any other id to a GameItemStorage
 * in the state dictionary, where RegisterStorage allocates keys from 2 upward. Most methods
 * resolve the id through GetById and delegate. Swap, AddFrom and TakeAllFromToPlayerInventory move
 * stacks between two storages and then call InvokeChange, so listeners added through
 * SubscribeToChange can refresh. Contains, Resize and IsEmpty read only the dictionary, so ids 0
 * and 1 count as absent there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SharedLogic.Extensions;
using UnityEngine;
using UnityEngine.Assertions;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject(false)]
    public class StoragesModuleState
    {
        [Key(0)]
        public Dictionary<int, GameItemStorage> Storages;
    }

    public class StoragesModule : ModuleBase<StoragesModuleState>
    {
        /// <summary>
        /// Resolved once in the constructor and returned by GetById for storage id 0.
        /// </summary>
        private PlayerInventoryModule _playerInventoryModule;

        public StoragesModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
            _playerInventoryModule = sharedLogic.Get<PlayerInventoryModule>();
        }

        /// <summary>
        /// Picks the lowest unused key from 2 up, since ids 0 and 1 are served by other modules;
        /// with keys {2, 3, 5} it returns 4. It returns -1 only if every key up to int.MaxValue - 1
        /// is taken.
        /// </summary>
        internal int RegisterStorage(int capacity)
        {
            int outIndex = -1;
            for (int i = 2; i < int.MaxValue; i++)
            {
                if (!State.Storages.ContainsKey(i))
                {
                    State.Storages.Add(i, GameItemStorage.CreateByCapacity(capacity));
                    outIndex = i;
                    break;
                }
            }

            return outIndex;
        }

        public IStorage GetPlayerInventory()
        {
            return GetById(0);
        }

        /// <summary>
        /// Unknown ids are ignored; ids 0 and 1 are never in the dictionary, so they cannot be
        /// removed here.
        /// </summary>
        internal void UnRegisterStorage(int indx)
        {
            if (State.Storages.ContainsKey(indx))
            {
                State.Storages.Remove(indx);
            }
        }

        public List<GameItemsStack> GetAllElements(int storageIndex)
        {
            var sortage = GetById(storageIndex);
            return sortage.GetAllElements();
        }

        internal GameItemsStack GetAt(int storgaeIndex, int index)
        {
            var sortage = GetById(storgaeIndex);
            return sortage.GetAt(index);
        }

        [SharedLogicCommand]
        internal void RemoveAt(int storageIndex, int index, bool silence = false)
        {
            var sortage = GetById(storageIndex);
            sortage.RemoveAt(index, silence);
        }
        [SharedLogicCommand]
        internal void RemoveOneAt(int storageIndex, int index)
        {
            var sortage = GetById(storageIndex);
            sortage.RemoveOneAt(index);
        }

        [SharedLogicCommand]
        internal int Add(int storgeindex, string item, int count, byte collectedCount = 0, float durabilityMult = 1f)
        {
            var storage = GetById(storgeindex);
            return storage.Add(item, count, collectedCount, durabilityMult);
        }

        public int GetFreeStacksCount(int storageIndex)
        {
            var storage = GetById(storageIndex);
            return storage.GetFreeStacksCount();
        }

        /// <summary>
        /// Moves or merges the stack at slot from of one storage with slot to of another or the
        /// same storage, then fires change events on both.
        /// </summary>
        [SharedLogicCommand]
        internal void Swap(int storageindexFrom, int storageIndexTo, int from, int to)
        {
            var fromStorage = GetById(storageindexFrom);
            var toStorahe = GetById(storageIndexTo);

            var a = fromStorage.GetAt(from); // always exists
            var b = toStorahe.GetAt(to); // check empty

            var collected = a.CollectedCount;

            // Merge path: both slots hold the same item, so units flow into b instead of the slots
            // being exchanged.
            if (!b.IsEmpty() && a.ItemId == b.ItemId && !a.IsEmpty())
            {
                // Each pass moves one unit while b's Push accepts it. The flag passed is true for
                // the first CollectedCount pushes, because the counter drops each time, and false
                // after that. The loop ends when b refuses a unit or a runs out, and a is cleared
                // when it runs out.
                while (((IGameItemStackInternal)b).Push(collected-- > 0))
                {
                    ((IGameItemStackInternal)a).RemoveOne();

                    if (a.Count == 0)
                    {
                        ((IGameItemStackInternal)a).Clear();
                        break;
                    }
                }
            }
            else
            {
                // Exchange path: keep references to both original stacks, then put fresh cleared
                // stacks in the slots, so the writes below land in new objects and the cached
                // stacks stay readable.
                var aCache = fromStorage.GetAllElements()[from];
                var bCache = toStorahe.GetAllElements()[to];

                fromStorage.GetAllElements()[from] = new GameItemsStack();
                ((IGameItemStackInternal)fromStorage.GetAllElements()[from]).Clear();
                toStorahe.GetAllElements()[to] = new GameItemsStack();
                ((IGameItemStackInternal)toStorahe.GetAllElements()[to]).Clear();

                if (!bCache.IsEmpty())
                {
                    Debug.Log($"Adding from {bCache.CollectedCount}");
                    fromStorage.SetAt(from, bCache.ItemId, bCache.Count, bCache.CollectedCount, bCache.Durability);
                }
                else
                {
                    // An empty cached stack becomes an empty slot through RemoveAt instead of
                    // SetAt.
                    fromStorage.RemoveAt(from);
                }

                if (!aCache.IsEmpty())
                {
                    Debug.Log($"Adding to {aCache.CollectedCount}");
                    toStorahe.SetAt(to, aCache.ItemId, aCache.Count, aCache.CollectedCount, aCache.Durability);
                }
                else
                {
                    toStorahe.RemoveAt(to);
                }
            }


            // When both ids name the same storage, its listeners are notified twice.
            fromStorage.InvokeChange();
            toStorahe.InvokeChange();
        }

        internal void Resize(int storageIndex, int newSize)
        {
            if (!State.Storages.ContainsKey(storageIndex))
            {
                return;
            }

            State.Storages[storageIndex].Resize(newSize);
        }

        protected override void AfterSetState()
        {
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new StoragesModuleState
            {
                Storages = new Dictionary<int, GameItemStorage>()
            };
        }

        /// <summary>
        /// Ids 0 and 1 never touch the dictionary; any other id that was never registered makes the
        /// Dictionary indexer throw KeyNotFoundException.
        /// </summary>
        internal IStorage GetById(int id)
        {
            if (id == 0)
            {
                return _playerInventoryModule;
            }

            if (id == 1)
            {
                return SharedLogic.Get<EquipmentModule>();
            }

            return State.Storages[id];
        }

        [SharedLogicCommand]
        internal void Separate(int storageIndex, int index)
        {
            var sortage = GetById(storageIndex);
            sortage.Separate(index);
        }

        [SharedLogicCommand]
        internal void Remove(int storageIndex, string id, int count)
        {
            var sortage = GetById(storageIndex);
            sortage.Remove(id, count);
        }

        /// <summary>
        /// Moves every non-empty slot of a storage into the player inventory, as far as the
        /// inventory accepts.
        /// </summary>
        [SharedLogicCommand]
        internal void TakeAllFromToPlayerInventory(int storgaindex)
        {
            // Id 0 is the inventory itself, so there is nothing to move.
            if (storgaindex == 0)
            {
                return;
            }

            var storage = GetById(storgaindex);
            var playerStorage = GetById(0);

            // Both flags start true so the first pass always runs; later passes repeat only while
            // the previous pass saw a non-empty slot and moved something. The loop therefore ends
            // when the storage is empty or a pass moves nothing.
            bool somethingFound = true;
            bool notEmptyFound = true;

            while (somethingFound && notEmptyFound != false)
            {
                somethingFound = false;
                notEmptyFound = false;

                for (int i = 0; i < storage.GetMaxCapacity(); i++)
                {
                    var a = storage.GetAt(i);

                    if (a.IsEmpty())
                        continue;

                    notEmptyFound = true;

                    // An item with stack size 1 needs a whole free inventory slot and is copied
                    // there with count 1, keeping its collected count and durability; if no slot
                    // is free, the item stays where it is.
                    if (a.Item.StackSize == 1)
                    {                       
                        var freeStackInventory = playerStorage.GetFreeStackIndex();
                        if (freeStackInventory != -1)
                        {
                            playerStorage.SetAt(freeStackInventory, a.ItemId, 1, a.CollectedCount, a.Durability);
                            somethingFound = true;
                            ((IGameItemStackInternal)a).Clear();
                        }
                    }
                    else
                    {
                        // Stackable items go through Add, which returns how many units were taken,
                        // and only that many leave the source; e.g. offering 10 with 6 taken
                        // leaves 4.
                        var taken = playerStorage.Add(a.ItemId, a.Count, a.CollectedCount, 1);
                        if (taken > 0)
                        {
                            ((IGameItemStackInternal)a).RemoveCount((byte)taken);
                            
                            if (a.Count == 0)
                            {
                                ((IGameItemStackInternal)a).Clear();
                            }
                            
                            somethingFound = true;
                        }
                    }
                }
            }

            // Only the source storage's change event is fired here.
            storage.InvokeChange();
        }

        public int Count(int storageIndex, string id)
        {
            var sortage = GetById(storageIndex);
            return sortage.Count(id);
        }

        public void SubscribeToChange(Action onUpdate, int storageId)
        {
            GetById(storageId).AddListener(onUpdate);
        }

        public void UnsubscribeToChange(Action onUpdate, int storageId)
        {
            GetById(storageId).RemoveListener(onUpdate);
        }

        public bool Contains(int storageIndex)
        {
            return State.Storages.ContainsKey(storageIndex);
        }

        /// <summary>
        /// Moves one stack to another storage. Stackable items are added as far as the target
        /// accepts, and single-stack items are swapped into the target's first free slot.
        /// </summary>
        [SharedLogicCommand]
        internal void AddFrom(int fromIndex, int toIndex, int indexOfStack)
        {
            var fromStorage = GetById(fromIndex);
            var toStorage = GetById(toIndex);

            GameItemsStack gameItemsStack = fromStorage.GetAt(indexOfStack);
            int chanaged = 0;

            if (gameItemsStack.Item.StackSize > 1)
            {
                // chanaged holds how many units the target took; on a partial fit the rest stays
                // in the source slot.
                chanaged = toStorage.Add(gameItemsStack.ItemId, gameItemsStack.Count, gameItemsStack.CollectedCount, 1);
                ((IGameItemStackInternal)gameItemsStack).RemoveCount((byte)chanaged);

                if (gameItemsStack.Count == 0)
                {
                    // A fully moved stack frees its source slot.
                    fromStorage.RemoveAt(indexOfStack);
                }
            } 
            else
            {
                int freeStakIndex = toStorage.GetFreeStackIndex();

                if (freeStakIndex != -1)
                {
                    // Swap fires both storages' change events itself; setting chanaged to 1 only
                    // records that a move happened.
                    Swap(
                        fromIndex, toIndex, indexOfStack,
                        freeStakIndex);

                    chanaged = 1;
                }
            }

            // Nothing fires when nothing moved, for example when the target is full.
            if (chanaged != 0)
            {
                fromStorage.InvokeChange();
            }
        }

        /// <summary>
        /// Unregistered ids, including 0 and 1, report empty; a registered storage is empty only
        /// when every one of its stacks is empty.
        /// </summary>
        internal bool IsEmpty(int inventoryId)
        {
            if (!State.Storages.ContainsKey(inventoryId))
                return true;

            for (var i = 0; i < State.Storages[inventoryId].Stacks.Count; i++)
            {
                var gameItemStack = State.Storages[inventoryId].Stacks[i];

                if (!gameItemStack.IsEmpty())
                    return false;
            }

            return true;
        }
    }
}
