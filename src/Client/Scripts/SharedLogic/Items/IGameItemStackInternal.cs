/*
 * Mutable contract for one stack of items, visible only inside its own assembly. Count and
 * CollectedCount are bytes, so each stays within 0 to 255.
 */
using ConcreteSharedLogic.src.Items;

namespace SharedLogic.ConcreteSharedLogic.Items
{
    internal interface IGameItemStackInternal
    {
        string ItemId { get; set; }
        byte Count { get; set; }
        byte CollectedCount { get; set; }
        int Durability { get; set; }
        GameItem Item { get; set; }
        
        bool Push(bool collected);
        void Add(byte count, byte collectedCount);
        void RemoveOne();
        void RemoveCount(byte count);
        void Clear();
    }
}
