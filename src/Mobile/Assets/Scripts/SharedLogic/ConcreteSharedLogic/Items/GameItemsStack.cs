/*
 * Serializable inventory slot that holds one item type by hash, a byte count, a collected subcount
 * and a durability. Anyone can read it, but changes go through the explicit IGameItemStackInternal
 * members, which forward to private setters. Durability is kept twice, as a serialized int and an
 * unserialized SafeByte. Every durability read or write compares the two and calls
 * CryptoData.OnCheatDetect on a mismatch, and OnAfterDeserialize rebuilds the SafeByte so loaded
 * stacks pass that check.
 */
using System;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic.Extensions;

namespace SharedLogic.ConcreteSharedLogic.Items
{
    [MessagePackObject]
    public class GameItemsStack : IGameItemStackInternal, IMessagePackSerializationCallbackReceiver
    {
        /// <summary>
        /// Identifies the item by hash, where 0 means empty; ItemId maps it back through
        /// Definitions.ItemsHashMap.
        /// </summary>
        [Key(0)] public int ItemHash;
        [Key(1)] public SafeByte SafeCount = new SafeByte();
        [Key(2)] public int DurabilityValue;
        /// <summary>
        /// Not serialized, so it must be rebuilt from DurabilityValue after loading.
        /// </summary>
        [IgnoreMember] private SafeByte _safeDurability = new SafeByte();

        string IGameItemStackInternal.ItemId
        {
            get { return ItemId; }
            set { ItemId = value; }
        }

        [IgnoreMember]
        internal string ItemId
        {
            get
            {
                // A hash of 0 returns null right away, so an empty stack never consults the hash
                // map.
                return ItemHash == 0 ? null : (string)Definitions.ItemsHashMap[ItemHash];
            }
            private set
            {
                // Null writes hash 0; any other id is hashed, and the getter can only read it back
                // if ItemsHashMap holds that hash.
                ItemHash = value == null ? 0 : value.ComputeHash();
            }
        }

        byte IGameItemStackInternal.Count
        {
            get { return Count; }
            set { Count = value; }
        }

        [IgnoreMember]
        public byte Count
        {
            get { return SafeCount.Value; }
            private set { SafeCount.Value = value; }
        }

        int IGameItemStackInternal.Durability
        {
            get { return Durability; }
            set { Durability = value; }
        }

        [IgnoreMember]
        public int Durability
        {
            get
            {
                // A mismatch is reported, but the serialized value is still returned.
                if (_safeDurability.Value != DurabilityValue)
                {
                    CryptoData.OnCheatDetect();
                }
                return DurabilityValue;
            }
            set
            {
                if (_safeDurability.Value != DurabilityValue)
                {
                    CryptoData.OnCheatDetect();
                }

                // Clamps to 0..255 so the value fits the byte copy: 300 is stored as 255 and -5 as
                // 0, in both copies.
                if (value <= 255) { }
                else
                {
                    value = 255;
                }

                if (value >= 0)
                {
                    //ok
                }
                else
                {
                    value = 0;
                }
                _safeDurability.Value = (byte)value;
                DurabilityValue = value;
            }
        }

        /// <summary>
        /// Serialized directly as key 3; it counts how many of Count were marked collected when
        /// added.
        /// </summary>
        [Key(3)]
        public byte CollectedCount { get; set; }

        byte IGameItemStackInternal.CollectedCount
        {
            get { return CollectedCount; }
            set { CollectedCount = value; }
        }

        [IgnoreMember]
        private GameItem _item;

        [IgnoreMember]
        public GameItem Item
        {
            // Resolved from ItemId on first read and cached. Clear nulls the cache so the next
            // read resolves again, and Create presets it to skip the lookup.
            get { return this._item ?? (this._item = Definitions.Get<GameItem>(ItemId)); }

            private set { this._item = value; }
        }

        [IgnoreMember]
        GameItem IGameItemStackInternal.Item
        {
            get { return this.Item; }
            set { this.Item = value; }
        }

        public static GameItemsStack Create(GameItem item, byte startSize)
        {
            GameItemsStack stack = new GameItemsStack();
            stack.ItemId = item.Id;
            stack.Count = startSize;
            stack.Item = item;
            // Durable items may only start as single stacks: a start size of 0 or 1 is accepted
            // and anything larger throws. Durability is copied from the definition.
            if (item is IDurabityble durability)
            {
                if (startSize > 1)
                {
                    throw new Exception("durability stack must be 1");
                }
                stack.Durability = durability.GetDurability();
            }
            return stack;
        }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(ItemId) || Count <= 0;
        }

        public bool IsFilled()
        {
            // Relies on Item, so ItemId must resolve to a definition.
            return Count >= Item.StackSize;
        }

        void IGameItemStackInternal.Add(byte count, byte collectedCount)
        {
            int startCount = Count;
            var c = count;
            // Pushes one item at a time until Count has risen by count or the stack is full.
            // Example: Add(3, 1) into an empty stack with StackSize 5 gives Count 3 and
            // CollectedCount 1, while with StackSize 2 it stops at Count 2.
            while (Count - startCount != c)
            {
                // The first collectedCount pushes are marked collected, and the decrement runs
                // only while collectedCount is positive, so the byte never wraps.
                if (!((IGameItemStackInternal)this).Push(collectedCount > 0 && collectedCount-- > 0))
                {
                    break;
                }
            }
        }

        bool IGameItemStackInternal.Push(bool collected)
        {
            if (!IsFilled())
            {
                Count++;
                if (collected)
                {
                    CollectedCount++;
                }
                return true;
            }
            return false;
        }
        void IGameItemStackInternal.RemoveOne()
        {
            // CollectedCount drops with each removal while above zero, so collected items are
            // removed first.
            Count--;
            if (CollectedCount > 0)
            {
                CollectedCount--;
            }
            // Reaching zero clears the whole slot, including the item and durability.
            if (Count <= 0)
            {
                ((IGameItemStackInternal)this).Clear();
            }
        }

        void IGameItemStackInternal.Clear()
        {
            // Null writes hash 0. Durability goes through its setter, so the mismatch check runs
            // here too.
            ItemId = null;
            Item = null;
            Durability = 0;
            Count = 0;
            CollectedCount = 0;
        }

        void IGameItemStackInternal.RemoveCount(byte count)
        {
            // Checked up front so that a request that is too large removes nothing. The last
            // RemoveOne then clears the slot.
            if (Count < count)
                throw new ArgumentOutOfRangeException("count");
            while (count-- > 0)
                ((IGameItemStackInternal)this).RemoveOne();
        }

        public void OnBeforeSerialize()
        {

        }

        public void OnAfterDeserialize()
        {
            // Replaces the SafeByte made at construction and sets it to the clamped
            // DurabilityValue: 255 or more becomes 255, and negatives become 0.
            _safeDurability = new SafeByte();
            if (DurabilityValue < 255) { }
            else
            {
                DurabilityValue = 255;
            }

            if (DurabilityValue >= 0)
            {
                //ok
            }
            else
            {
                DurabilityValue = 0;
            }
            _safeDurability.Value = (byte)this.DurabilityValue;
        }
    }
}
