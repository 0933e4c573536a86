/*
 * Keeps a fixed row of item stacks, with the stack count held equal to MaxCapacity by
 * CreateByCapacity and Resize, where an empty stack marks a free slot. Add looks up the item
 * definition and pours units into matching stacks that are not full, then into empty ones. Remove
 * and Count total the item across all stacks. Most changes end by firing OnStorageChange, and Add
 * and the single-slot removals also report the item id and count through OnItemAdd or
 * OnItemRemoved. Only Stacks and MaxCapacity are serialized with MessagePack, and the events are
 * rebuilt as no-op delegates.
 */
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using System;
using System.Collections.Generic;

namespace ConcreteSharedLogic.src.Items
{
    //storage by default inits with empty stacks of item
    [MessagePackObject]
    public class GameItemStorage : IStorage
    {
        /// <summary>
        /// Slot order matters: Add fills stacks from index 0 upward, and GetFreeStackIndex returns
        /// the lowest empty index.
        /// </summary>
        [Key(0)]
        public List<GameItemsStack> Stacks = new List<GameItemsStack>();
        [Key(1)]
        public int MaxCapacity;

        /// <summary>
        /// The events start as empty lambdas so they can be invoked with no null check, even when
        /// no listener is attached.
        /// </summary>
        [IgnoreMember]
        public Action OnStorageChange = () => { };
        [IgnoreMember]
        public  Action<string, int> OnItemRemoved = (s, i) => { };
        [IgnoreMember]
        public Action<string, int> OnItemAdd = (i, c) => { };

        /// <summary>
        /// A capacity of zero or less gives an empty list, because the while loop never runs.
        /// </summary>
        public static GameItemStorage CreateByCapacity(int capacity)
        {
            GameItemStorage storage = new GameItemStorage();
            storage.Stacks = new List<GameItemsStack>();
            storage.MaxCapacity = capacity;
            while (storage.Stacks.Count < storage.MaxCapacity)
            {
                storage.Stacks.Add(new GameItemsStack());
            }
            return storage;
        }

        /// <summary>
        /// Shrinking drops the stacks at the tail, along with any items in them. Growing appends
        /// empty stacks, so a resize from 3 to 5 adds 2.
        /// </summary>
        public void Resize(int newSize)
        {
            MaxCapacity = newSize;
            if(Stacks.Count > newSize)
            {
                Stacks.RemoveRange(newSize, Stacks.Count - newSize);
            }
            while (Stacks.Count < MaxCapacity)
            {
                Stacks.Add(new GameItemsStack());
            }
        }

        internal void ClearAt(int index)
        {
            Stacks[index] = new GameItemsStack();
        }

        /// <summary>
        /// Returns the live list rather than a copy, so a caller that edits it changes the storage
        /// and no event fires.
        /// </summary>
        public List<GameItemsStack> GetAllElements()
        {
            return Stacks;
        }



        /// <summary>
        /// Overwrites the slot's item, id and durability, then adds the counts onto the stack. It
        /// does not check that the slot is empty or that the counts fit the stack size.
        /// </summary>
        public void SetAt(int index, string item, byte count, byte collectedCount = 0, int durability = 0)
        {
            var stack = (IGameItemStackInternal)Stacks[index];
            stack.Item = Definitions.Get<GameItem>(item);
            stack.ItemId = item;
            stack.Durability = durability;
            stack.Add(count, collectedCount);
            OnStorageChange();
        }

        public GameItemsStack GetAt(int index)
        {
            return Stacks[index];
        }

        /// <summary>
        /// Keeps a reference to the old stack before ClearAt puts a fresh one in the slot, so the
        /// event can still report the removed id and count. With silence set, the slot is cleared
        /// and no event fires.
        /// </summary>
        public void RemoveAt(int index, bool silence = false)
        {
            var stack = (IGameItemStackInternal)Stacks[index];
            ClearAt(index);
            if (!silence)
            {
                OnItemRemoved(stack.ItemId, stack.Count);
                OnStorageChange();
            }
        }

        /// <summary>
        /// Throws on an empty slot. Otherwise it takes one unit and reports 1 removed, leaving the
        /// stack in place even when its count reaches zero.
        /// </summary>
        public void RemoveOneAt(int index)
        {
            var stack = (IGameItemStackInternal)Stacks[index];
            if (stack.Count < 1)
                throw new ArgumentOutOfRangeException("index");
            stack.RemoveOne();
            OnItemRemoved(stack.ItemId, 1);
            OnStorageChange();
        }

        /// <summary>
        /// Returns how many units were placed, which can be fewer than count when space runs out.
        /// The first collectedCount pushes are flagged as collected. An unknown item id throws
        /// before any change. Events fire only when at least one unit went in.
        /// </summary>
        public int Add(string item, int count, int collectedCount, float durabilityMult = 1)
        {
            var gameItem = Definitions.TryGetClone<GameItem>(item);
            if (gameItem == null)
                throw new ArgumentException("item " + item);
            int collectedCounter = collectedCount;
            var durable = gameItem as IDurabityble;
            var uncollectedCounter = count;
            // An item with a StackSize of 1 or less skips the top-up pass and goes straight to the
            // pass over empty slots.
            bool stackable = gameItem.StackSize > 1;
            if (stackable)
            {
                for (int i = 0; i < Stacks.Count; i++)
                {
                    var stack = Stacks[i];
                    if (
                        stack.ItemId == item &&  //стаки с таким предметом
                            !stack.IsFilled())           //и не заполненные
                    {
                        // A stack can still carry this item id while empty, so it is reset and
                        // given fresh durability before filling. For example, a definition
                        // durability of 100 with a multiplier of 0.75 gives 75.
                        if (stack.IsEmpty())
                        {
                            ((IGameItemStackInternal)stack).Clear();
                            ((IGameItemStackInternal)stack).ItemId = item;
                            ((IGameItemStackInternal)stack).Item = gameItem;
                            ((IGameItemStackInternal)stack).Durability = (int)(((durable?.GetDurability()) ?? 0) * durabilityMult);
                        }
                        // Push returning false stops filling this stack, and the scan moves on to
                        // the next slot.
                        while (uncollectedCounter > 0)
                        {
                            if (((IGameItemStackInternal)stack).Push(collectedCounter-- > 0))  // пока не заполнится
                            {
                                uncollectedCounter--;
                            }
                            else
                                break;
                        }
                        if (uncollectedCounter == 0)
                            break;

                    }
                }
            }
            // The second pass takes empty slots as well as any partial stacks of the same item
            // that are still open, for example after a non-stackable item skipped the first pass.
            if (uncollectedCounter > 0)
            {
                for (int i = 0; i < Stacks.Count; i++)
                {
                    var stack = Stacks[i];
                    if (
                        stack.IsEmpty() ||                          //пустые стаки
                        (stack.ItemId == item &&
                            !stack.IsFilled()))          //не пустые и незаполненные
                    {
                        if (stack.IsEmpty())
                        {
                            ((IGameItemStackInternal)stack).Clear();
                            ((IGameItemStackInternal)stack).ItemId = item;
                            ((IGameItemStackInternal)stack).Item = gameItem;
                            ((IGameItemStackInternal)stack).Durability = (int)(((durable?.GetDurability()) ?? 0) * durabilityMult);
                        }
                        while (uncollectedCounter > 0)
                        {
                            if (((IGameItemStackInternal)stack).Push(collectedCounter-- > 0))  // пока не заполнится (каждый push сюда)
                            {
                                uncollectedCounter--;
                            }
                            else
                                break;
                        }

                        if (uncollectedCounter == 0)
                            break;
                    }
                }
            }
            // The added amount is count minus what was left over. Adding 10 with 3 left over
            // reports and returns 7.
            if (uncollectedCounter != count)
            {
                OnItemAdd(item, count - uncollectedCounter);
                OnStorageChange();
            }
            return count - uncollectedCounter;
        }



        public void AddListener(Action action)
        {
            OnStorageChange += action;
        }

        public void RemoveListener(Action action)
        {
            OnStorageChange -= action;
        }

        public void InvokeChange()
        {
            OnStorageChange();
        }

        /// <summary>
        /// Counts only stacks that are fully empty; stacks that are partly filled are not counted.
        /// </summary>
        public int GetFreeStacksCount()
        {
            int freeStacks = 0;

            for (int i = 0; i < Stacks.Count; i++)
            {
                var stack = Stacks[i];
                if (stack.IsEmpty())
                {
                    freeStacks++;
                }
            }

            return freeStacks;
        }

        public int GetMaxCapacity()
        {
            return MaxCapacity;
        }
        public int GetFreeStackIndex()
        {
            for (int i = 0; i < Stacks.Count; i++)
            {
                var stack = Stacks[i];
                if (stack.IsEmpty())
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Checks the total first, so the method throws before removing anything when the storage
        /// holds fewer than count. It fires only OnStorageChange, not OnItemRemoved.
        /// </summary>
        public void Remove(string id, int count)
        {
            int itemCount = Count(id);
            if (itemCount < count)
            {
                throw new ArgumentOutOfRangeException("id");
            }

            bool isDurable = Definitions.Get<GameItem>(id) as IDurabityble != null;
            // For a durable item with more than one unit held, each unit is taken from the stack
            // with the lowest durability at that moment. Stacks tied on durability keep the first
            // index found, because the comparison is strict.
            bool durable = isDurable && itemCount > 1;
            int counter = count;
            if (durable)
            {
                for (int i = 0; i < counter; i++)
                {
                    int worst = int.MaxValue;
                    int index = -1;
                    for (int j = 0; j < Stacks.Count; j++)
                    {
                        var stack = Stacks[j];
                        if (stack.IsEmpty())
                            continue;
                        if (stack.ItemId != id)
                            continue;
                        if (stack.Durability >= worst)
                        {
                            continue;
                        }
                        worst = stack.Durability;
                        index = j;
                    }
                    if (index > -1)
                    {
                        ((IGameItemStackInternal)Stacks[index]).RemoveOne();
                        if (((IGameItemStackInternal)Stacks[index]).Count == 0)
                        {
                            ((IGameItemStackInternal)Stacks[index]).Clear();
                        }
                    }
                }
            }
            else
            {
                // Drains matching stacks in slot order, clears each stack that reaches zero, and
                // stops once the requested count has been removed.
                for (int i = 0; i < Stacks.Count; i++)
                {
                    var stack = Stacks[i];
                    if (stack.IsEmpty())
                        continue;
                    if (stack.ItemId.Equals(id))
                    {
                        while (stack.Count > 0 && counter > 0)
                        {
                            ((IGameItemStackInternal)stack).RemoveOne();
                            counter--;
                        }
                        if (stack.Count == 0)
                        {
                            ((IGameItemStackInternal)stack).Clear();
                        }
                        if (counter == 0)
                        {
                            break;
                        }
                    }
                }
            }

            OnStorageChange();
        }

        /// <summary>
        /// Needs at least one empty slot and at least 2 units in the source stack. For a count of
        /// 5, half is 2, so the new stack gets 2 and the source keeps 3. Collected units moved over
        /// are capped at half. The new stack copies the source's id, item and durability.
        /// </summary>
        public void Separate(int index)
        {
            if (GetFreeStacksCount() == 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            var stack = ((IGameItemStackInternal)GetAt(index));
            if (stack.Count < 2)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            var half = stack.Count / 2;
            var collected = stack.CollectedCount <= half ? stack.CollectedCount : half;
            for (int i = 0; i < Stacks.Count; i++)
            {
                if (i == index)
                {
                    continue;
                }

                var splitStack = (IGameItemStackInternal)Stacks[i];
                if (Stacks[i].IsEmpty())
                {
                    splitStack.ItemId = stack.ItemId;
                    splitStack.Item = stack.Item;
                    splitStack.Durability = stack.Durability;
                    splitStack.Add((byte)half, (byte)collected);
                    stack.RemoveCount((byte)half);
                    break;
                }
            }

            OnStorageChange();
        }

        public int Count(string id)
        {
            var count = 0;
            for (int i = 0; i < Stacks.Count; i++)
            {
                var stack = Stacks[i];
                if (stack.IsEmpty())
                    continue;
                if (stack.ItemId.Equals(id))
                {
                    count += stack.Count;
                }
            }
            return count;
        }

        /// <summary>
        /// Each empty slot counts as a full StackSize of room, and each stack of the same item
        /// counts as StackSize minus its count. With StackSize 10, one empty slot and one stack of
        /// 7 gives 10 + 3 = 13.
        /// </summary>
        public int FreeCountFor(string id)
        {
            GameItem item = Definitions.Get<GameItem>(id);
            int count = 0;
            for (int i = 0; i < Stacks.Count; i++)
            {
                var stack = Stacks[i];
                if (stack.IsEmpty())
                {
                    count += item.StackSize;
                    continue;
                }
                else if (stack.ItemId.Equals(id))
                {
                    count += item.StackSize - stack.Count;
                }
            }
            return count;
        }
    }
}
