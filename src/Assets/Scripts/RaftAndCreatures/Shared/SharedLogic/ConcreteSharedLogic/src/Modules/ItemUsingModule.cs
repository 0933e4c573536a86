/*
 * Applies the player's "use" action to an inventory slot by choosing a handler from the runtime
 * type of the item's definition: equipping tools, armor and bags, consuming food, or turning
 * coins, black marks and loot boxes into money, marks or mail. The module keeps no state of its
 * own, and CanUse tells callers which item ids are usable.
 */
using System;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.Modules;
using MessagePack;
using SharedLogic;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// Serializes to an object with no keys, for modules that need no saved data.
    /// </summary>
    [MessagePackObject]
    public class EmptyState
    {
    }

    public class ItemsUsingModule : ModuleBase<EmptyState>
    {
        public ItemsUsingModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        [SharedLogicCommand]
        internal void UseItem(int inventorySource, int slotId)
        {
            var inventory = SharedLogic.Get<StoragesModule>();
            var item = inventory.GetAt(inventorySource, slotId);
            var itemId = item.ItemId;
            var def = Definitions.Get<GameItem>(itemId);

            // Types are compared exactly with GetType, so a subclass of any of these definitions
            // matches no branch; a definition of an unlisted type does nothing.
            if (def.GetType() == typeof(ToolsGameItem))
            {
                SharedLogic.Get<EquipmentModule>().EquipWeapon(inventorySource, slotId);
            }
            else if (def.GetType() == typeof(ArmorDef))
            {
                SharedLogic.Get<EquipmentModule>().EquipArmor(inventorySource, slotId, ((ArmorDef) def).Type);
            }
            else if (def.GetType() == typeof(Consumables))
            {
                SharedLogic.Get<PlayerStatsModule>().UseConsumables(inventorySource, slotId);
            }
            else if (def.GetType() == typeof(BagDef))
            {
                SharedLogic.Get<EquipmentModule>().EquipBug(inventorySource, slotId);
            }
            else if (def.GetType() == typeof(CoinsDef))
            {
                // Each use converts one coin into 1 money and removes just one item from the
                // stack.
                SharedLogic.Get<MoneyModule>().AddMoney(1);
                SharedLogic.Get<StoragesModule>().RemoveOneAt(inventorySource, slotId);
            }
            else if (def.GetType() == typeof(BlackMarkDef))
            {
                SharedLogic.Get<BlackMarkModule>().AddMark(1);
                SharedLogic.Get<StoragesModule>().RemoveOneAt(inventorySource, slotId);
            }
            else if (def.GetType() == typeof(LootBoxItem))
            {
                // The loot box moves into mail storage, and one item is then taken from the slot
                // it came from.
                SharedLogic.Get<MailStorageModule>().AddLootbox(itemId, 1, "LootboxFromInventory", true, -1);
                SharedLogic.Get<StoragesModule>().RemoveOneAt(inventorySource, slotId);
            }
        }

        public bool CanUse(string itemId)
        {
            var def = Definitions.TryGet<GameItem>(itemId);
            if (def == null)
                return false;

            var type = def.GetType();
            // Only furniture and resource definitions, by exact type, are refused; every other
            // existing definition reports true.
            if (type == typeof(FurnituresItems) || type == typeof(ResourceGameItem))
            {
                return false;
            }

            return true;
        }
    }
}
