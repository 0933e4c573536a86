/*
 * Keeps the player's item storage as a fixed pocket of PocketSize slots plus bag slots whose
 * number follows the equipped bag's capacity. State.Items holds the stacks, and most methods pass
 * straight through to it. AfterSetState runs after state is set: it rebinds item definitions, pads
 * the stack list, links this module to the equipment module and the storage events, and then sizes
 * the storage for the current bag. OnBugChange re-sizes whenever the bag changes. Add and SetAt
 * also report gained items to StatisticModule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic;
using ConcreteSharedLogic.src.Items;
using JetBrains.Annotations;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;

namespace ConcreteSharedLogic.src.Modules
{
    public class PlayerInventoryModule : ModuleBase<PlayInventoryInfo>, IStorage
    {
        public const int PlayerInventoryId = 0;
        /// <summary>
        /// Slots 0 to PocketSize-1 are the pocket; any bag slots follow from index PocketSize
        /// upward.
        /// </summary>
        public const int PocketSize = 10;

        /// <summary>
        /// Assigned only in AfterSetState; OnBugChange, GetBagElements and CanRemoveBug dereference
        /// it, so they need AfterSetState to have run first.
        /// </summary>
        [CanBeNull] private EquipmentModule _equipModule;
        [CanBeNull] private StoragesModule _storageSmnodule;
        /// <summary>
        /// The three events start as no-op lambdas, so the forwarding handlers set up in
        /// AfterSetState can invoke them without a null check.
        /// </summary>
        [CanBeNull] public Action OnStorageChange = () => { };
        [CanBeNull] public Action<string, int> OnItemRemoved = (s, i) => { };
        [CanBeNull] public Action<string, int> OnItemAdd = (i, c) => { };

        public PlayerInventoryModule(SharedLogicCore sharedLogic) : base(sharedLogic) { }

        private StoragesModule StoragesModule => _storageSmnodule
                                                 ?? (_storageSmnodule = SharedLogic.Get<StoragesModule>());

        /// <summary>
        /// Resizes the storage to PocketSize with no bag, or to PocketSize plus the bag's Capacity;
        /// a bag of Capacity 20 gives 30 slots.
        /// </summary>
        public void OnBugChange()
        {
            var equip = _equipModule.GetInfo().GetEquip(EquipType.bag);
            if (equip.IsEmpty())
            {
                if (State.Items.MaxCapacity == PocketSize)
                {
                    return;
                }

                // Removes every stack past the pocket before Resize, so whatever sat in bag slots
                // is dropped from the list, not moved.
                for (var i = PocketSize; i < State.Items.MaxCapacity; i++)
                {
                    State.Items.Stacks.RemoveRange(PocketSize, State.Items.Stacks.Count - PocketSize);
                }

                State.Items.Resize(PocketSize);
            }
            else
            {
                State.Items.Resize(((BagDef)equip.Item).Capacity + PocketSize);
            }

            // Raises the storage's change event, which AfterSetState forwards to this module's
            // OnStorageChange.
            State.Items.OnStorageChange();
        }

        public List<GameItemsStack> GetPocketElements()
        {
            // GetRange builds a new list holding the same stack objects, so edits to a stack still
            // reach the state.
            return State.Items.Stacks.GetRange(0, PocketSize);
        }

        public List<GameItemsStack> GetAllElements()
        {
            // Returns the live list, not a copy.
            return State.Items.Stacks;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void SetAt(int index, string item, byte count, byte collectedCount, int durability = 0)
        {
            var itemDef = Definitions.Get<GameItem>(item);
            if(itemDef.StackSize < count)
                throw new ArgumentOutOfRangeException("item");
            if (collectedCount > count)
            {
                throw new ArgumentOutOfRangeException("collectedCount");
            }
            if (count - collectedCount > 0)
            {
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, item, count - collectedCount);
            }

            State.Items.SetAt(index, item, count, count, durability);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public GameItemsStack GetAt(int index)
        {
            return State.Items.GetAt(index);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetBugSize()
        {
            // 0 when no bag is equipped, because GetBagElements then returns null.
            return GetBagElements()?.Count ?? 0;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public List<GameItemsStack> GetBagElements()
        {
            if (_equipModule.GetInfo().GetEquip(EquipType.bag).IsEmpty())
            {
                return null;
            }

            // A bag is equipped but only the pocket exists, so the storage is resized before the
            // bag range is taken.
            if (State.Items.Stacks.Count == PocketSize)
            {
                OnBugChange();
            }

            // With MaxCapacity 30 this returns the stacks at indices 10 to 29.
            return State.Items.Stacks.GetRange(PocketSize, State.Items.MaxCapacity - PocketSize);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public bool CanRemoveBug()
        {
            // True only when every bag slot is empty; with no bag, GetBagElements returns null and
            // All throws ArgumentNullException.
            return GetBagElements().All(c => c.IsEmpty());
        }

        [SharedLogicCommand]
        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void RemoveAt(int index, bool silence = false)
        {
            State.Items.RemoveAt(index, silence);
        }

        [SharedLogicCommand]
        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void RemoveOneAt(int index)
        {
            State.Items.RemoveOneAt(index);
        }

        [SharedLogicCommand]
        public int Add(string item, int count, int collectedCount = 0, float durabilityMult = 1f)
        {
            if (collectedCount > count)
            {
                throw new ArgumentOutOfRangeException("collectedCount");
            }

            var res = State.Items.Add(item, count, count, durabilityMult);
            if (res - collectedCount > 0)
            {
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, item, res - collectedCount);
            }

            return res;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void AddListener(Action action)
        {
            OnStorageChange += action;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void RemoveListener(Action action)
        {
            OnStorageChange -= action;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void InvokeChange()
        {
            OnStorageChange();
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetFreeStacksCount()
        {
            return State.Items.GetFreeStacksCount();
        }

        protected override void AfterSetState()
        {
            // Looks up the GameItem definition for each non-empty stack by its ItemId.
            for (var i = 0; i < State.Items.Stacks.Count; i++)
            {
                var stack = State.Items.Stacks[i];
                if (!stack.IsEmpty())
                {
                    ((IGameItemStackInternal) stack).Item = Definitions.Get<GameItem>(stack.ItemId);
                }
            }

            // Pads the list up to MaxCapacity so later GetRange calls and index access stay in
            // range.
            while (State.Items.Stacks.Count < State.Items.MaxCapacity)
            {
                State.Items.Stacks.Add(new GameItemsStack());
            }

            // Must come before OnBugChange, which reads the bag from the equipment module.
            _equipModule = SharedLogic.Get<EquipmentModule>();
            _equipModule.OnBugChange += OnBugChange;
            // The storage events are forwarded through lambdas, so handlers added to this module's
            // events later are still reached.
            State.Items.OnStorageChange += () => OnStorageChange();
            State.Items.OnItemRemoved += (i, c) => OnItemRemoved(i, c);
            State.Items.OnItemAdd += (i, c) => OnItemAdd(i, c);
            OnBugChange();
            // Runs after the resize, so each remaining stack's CollectedCount equals its Count.
            for (var i = 0; i < State.Items.Stacks.Count; i++)
            {
                var stacks = State.Items.Stacks[i];
                ((IGameItemStackInternal) stacks).CollectedCount = stacks.Count;
            }
        }

        protected override void MakeDefaultStateProtected()
        {
            // A new state starts with the pocket only; bag slots appear once AfterSetState calls
            // OnBugChange.
            State = new PlayInventoryInfo()
            {
                Items = GameItemStorage.CreateByCapacity(PocketSize)
            };
        }

        [SharedLogicCommand]
        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void Separate(int index)
        {
            State.Items.Separate(index);
        }

        [SharedLogicCommand]
        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void Remove(string id, int count)
        {
            State.Items.Remove(id, count);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetMaxCapacity()
        {
            return State.Items.MaxCapacity;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int Count(string id)
        {
            return State.Items.Count(id);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetIndexOf(string id)
        {
            // Returns the first slot whose ItemId matches, or -1 when none does.
            var res = -1;
            for (var i = 0; i < State.Items.Stacks.Count; i++)
            {
                if (State.Items.Stacks[i].ItemId == id)
                {
                    res = i;
                    break;
                }
            }

            return res;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int FreeCountFor(string id)
        {
            return State.Items.FreeCountFor(id);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetFreeStackIndex()
        {
            return State.Items.GetFreeStackIndex();
        }
    }
}
