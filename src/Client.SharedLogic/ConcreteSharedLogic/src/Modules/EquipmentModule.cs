/*
 * Holds the equipped items as one MessagePack-serialized storage whose stacks are indexed by
 * equipment type.
 */
using MessagePack;
using ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject()]
    public class EquipmentModuleState
    {
        public EquipmentModuleState() { }

        [Key(0)]
        public GameItemStorage Equips;

        /// <summary>
        /// Uses the byte value of the type as the index into Stacks.
        /// </summary>
        public GameItemsStack GetEquip(EquipType type)
        {
            return Equips.Stacks[(byte)type];
        }
    }
}
