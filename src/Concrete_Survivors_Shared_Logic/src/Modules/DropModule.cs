/*
 * Holds a serialized seed and step counter for drops, plus read-only results that pair the dropped
 * items with their seed and step.
 */
using MessagePack;
using System.Collections.Generic;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject(false)]
    public sealed class DropState
    {
        [Key(0)]
        public int Seed;
        [Key(1)] 
        public ulong Step;
    }

    public sealed class DropResultItem
    {
        public readonly string ID;
        public readonly int Count;
        public readonly float DurabilityMult;

        public DropResultItem(string id, int count, float durabilityMult)
        {
            ID = id;
            Count = count;
            DurabilityMult = durabilityMult;
        }
    }

    public sealed class DropResult
    {
        public readonly List<DropResultItem> Items;

        public readonly int Seed;
        public readonly ulong Step;

        /// <summary>
        /// Takes step before seed, the reverse of the field order, and keeps the given list itself
        /// rather than a copy.
        /// </summary>
        public DropResult(ulong step, int seed, List<DropResultItem> items)
        {
            Step = step;
            Seed = seed;
            Items = items;
        }
    }
}
