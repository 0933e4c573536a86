/*
 * Lets the player equip weapons, armor, a bag and a fast-usage slot, and works out movement speed,
 * attack, attack speed and armor from what is worn. Equip commands swap stacks between an
 * inventory storage and storage 1, which holds this module's equipment; each slot's index is the
 * EquipType value cast to byte. RecalcStats refreshes the cached stat fields after every change,
 * and the On* actions tell listeners what changed. ProccedDamage, ProccedAttack and
 * ProceedInteract lower item durability and remove items that reach zero. The IStorage members
 * pass calls straight to State.Equips, adding collected-item statistics when items are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.Items;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class EquipmentModule : ModuleBase<EquipmentModuleState>, IStorage
    {
        /// <summary>
        /// The events start as empty lambdas, so they can be invoked without checking for
        /// subscribers.
        /// </summary>
        public System.Action OnWeaponChange = () => { };
        public System.Action OnArmorChange = () => { };
        public System.Action OnBugChange = () => { };
        public System.Action OnFastUsageSlotChanged = () => { };
        public System.Action<string> OnSomethingBroken = (e) => { };
        public const int DefaultSpeed = 80;
        public const string EmptyWeapon = "weapon_hand";
        /// <summary>
        /// The storage index this module is registered under; the commands below that pass a
        /// literal 1 as the equipment storage use the same value.
        /// </summary>
        public const int EquipModuleStorageIndex = 1;

        private bool _cheatSpeed = false;

        /// <summary>
        /// Cached stats, rebuilt only by RecalcStats; the getters below return them without
        /// recomputing.
        /// </summary>
        private int _speed;
        private float _attack;
        private float _attackSpeed;
        private int _armor;
        private System.Random _rnd = new System.Random();

        /// <summary>
        /// Armor scaling factor used in ProccedDamage's reduction formula.
        /// </summary>
        public const float DamageReducer = 0.05f;

        public EquipmentModule(SharedLogicCore sharedLogic) : base(sharedLogic) { }

        public EquipType[] EquipKeys
        {
            // Builds a new array on every access, listing every EquipType value in declaration
            // order.
            get { return Enum.GetValues(typeof(EquipType)).Cast<EquipType>().ToArray(); }
        }

        public static ToolsGameItem DefaultWeapon => Definitions.Get<ToolsGameItem>(EmptyWeapon);

        public EquipmentModuleState GetInfo()
        {
            return State;
        }

        /// <summary>
        /// Current durability divided by the definition's maximum, e.g. 30 of 120 gives 0.25; an
        /// empty weapon slot reports 1.
        /// </summary>
        public float GetMainWeaponDurabilityNormalized()
        {
            var item = State.GetEquip(EquipType.weapon);
            if(!item.IsEmpty())
            {
                return (float)item.Durability / ((ToolsGameItem)item.Item).Durability;
            }

            return 1.0f;
        }

        /// <summary>
        /// For example, boots with MoveSpeed 10 give a speed of 90, and 90 / 80 = 1.125.
        /// </summary>
        public float NormalizedSpeed()
        {
            return GetPlayerSpeedStat() / (float)DefaultSpeed;
        }

        [SharedLogicCommand]
        internal void EquipWeapon(int inventorySource, int slotIndex)
        {
            var _storageModule = SharedLogic.Get<StoragesModule>();
            var weaponStack = _storageModule.GetAt(inventorySource, slotIndex);
            // A non-tool item is silently rejected, but an empty source slot is allowed, so the
            // swap then moves the equipped weapon back into the inventory.
            if (!weaponStack.IsEmpty() && Definitions.TryGet<ToolsGameItem>(weaponStack.ItemId) == null)
                return;
            // Stats are recalculated before the event fires, so listeners read the new values.
            _storageModule.Swap(inventorySource, 1, slotIndex, (byte)EquipType.weapon);
            RecalcStats();
            OnWeaponChange();
        }

        [SharedLogicCommand]
        internal void EquipArmor(int inventorySource, int slotIndex, EquipType type)
        {
            StoragesModule storageModule = SharedLogic.Get<StoragesModule>();
            var clothes = storageModule.GetAt(inventorySource, slotIndex);
            // The id is taken before the swap; a statistic is recorded only when the source slot
            // held an item, while an empty source just unequips.
            var id = !clothes.IsEmpty() ? clothes.ItemId : String.Empty;
            storageModule.Swap(inventorySource, 1, slotIndex, (byte)type);

            RecalcStats();
            if (id != string.Empty)
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Equip, clothes.ItemId, 1);
            OnArmorChange();
        }

        public void SetCheatingMovement()
        {

        }


        /// <summary>
        /// Starts from DefaultSpeed and zero armor and adds MoveSpeed and Armor from every equipped
        /// ArmorDef; other items, such as the weapon or bag, count for nothing.
        /// </summary>
        public void RecalcStats()
        {
            _speed = DefaultSpeed;
            _attack = 0f;
            _attackSpeed = 0f;
            _armor = 0;

            var keys = EquipKeys;
            foreach (var key in keys)
            {
                var armorStack = State.GetEquip(key);
                if (armorStack.IsEmpty() || !(armorStack.Item is ArmorDef)) { continue; }

                ArmorDef armorInfo = (ArmorDef)armorStack.Item;
                _speed += armorInfo.MoveSpeed;
                _armor += armorInfo.Armor;
            }

            {
                var weapon = GetWeaponInfo();
                // Attack speed is the inverse of the weapon's Ats, e.g. Ats 0.5 gives 2; with no
                // weapon equipped, the default hand weapon supplies these values.
                _attackSpeed = 1f / weapon.Ats;
                _attack = weapon.Damage;
            }
        }

        public ToolsGameItem GetWeaponInfo()
        {
            // Falls back to DefaultWeapon when the weapon slot is empty.
            return !State.GetEquip(EquipType.weapon).IsEmpty() ? State.GetEquip(EquipType.weapon).Item as ToolsGameItem : DefaultWeapon;
        }

        [SharedLogicCommand]
        internal void EquipBug(int inventorySource, int slotIndex)
        {
            // Source 0 with slot 10 or above is ignored.
            if (slotIndex >= 10 && inventorySource == 0)
                return;

            var _playaInventoryModule = SharedLogic.Get<PlayerInventoryModule>();
            var _storageModule = SharedLogic.Get<StoragesModule>();
            var bugStack = _storageModule.GetAt(inventorySource, slotIndex);
            var bugDef = Definitions.TryGet<BagDef>(bugStack.ItemId);

            // With a bag already worn, the swap goes ahead only if the current bag is empty and
            // the new bag holds more; an empty or non-bag source counts as more space.
            if (!State.GetEquip(EquipType.bag).IsEmpty())
            {
                var hasItems = _playaInventoryModule.GetBagElements().Any(c => !c.IsEmpty());
                var hasMoreSpace = bugDef == null || ((BagDef)State.GetEquip(EquipType.bag).Item).Capacity < bugDef.Capacity;
                if (hasItems || !hasMoreSpace)
                    return;
            }
            _storageModule.Swap(inventorySource, 1, slotIndex, (byte)EquipType.bag);
            OnBugChange();
        }

        [SharedLogicCommand]
        internal void DeleteSlotitem(EquipType type)
        {
            switch (type)
            {
                case EquipType.bag:
                    {
                        // A bag is removed only when all of its contents are empty; otherwise
                        // nothing happens.
                        if (SharedLogic.Get<PlayerInventoryModule>().GetBagElements().All(c => c.IsEmpty()))
                        {
                            State.Equips.RemoveAt((byte)type);
                            OnBugChange();
                        }
                        break;
                    }
                case EquipType.helm:
                case EquipType.shirt:
                case EquipType.pants:
                case EquipType.boots:
                    {
                        State.Equips.RemoveAt((byte)type);
                        RecalcStats();
                        OnArmorChange();
                        break;
                    }
                case EquipType.fastslot:
                    {
                        State.Equips.RemoveAt((byte)type);
                        OnFastUsageSlotChanged();
                        break;
                    }
                case EquipType.weapon:
                    {
                        State.Equips.RemoveAt((byte)type);
                        RecalcStats();
                        OnWeaponChange();
                        break;
                    }
                default:
                    // Any EquipType value without a case here causes a throw.
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// Returns the damage after armor reduction and wears down random armor pieces; with no
        /// armor worn, damage passes through unchanged and no durability is lost.
        /// </summary>
        internal float ProccedDamage(float damage)
        {
            int currentArmor = 0;
            bool hasArmor = false;
            var keys = EquipKeys;

            foreach (var key in keys)
            {
                var armorStack = State.GetEquip(key);
                if (armorStack.IsEmpty() || !(armorStack.Item is ArmorDef)) { continue; }
                currentArmor += ((ArmorDef)armorStack.Item).Armor;
                hasArmor = true;
            }

            if (!hasArmor)
                return damage;

            // The reduction is k*A/(1+k*A); with armor 10, 0.5/1.5 = 1/3 is removed, so 100 damage
            // becomes about 66.7.
            var targetDamage = damage * (1.0f - DamageReducer * currentArmor / (1.0f + DamageReducer * currentArmor));

            {
                // Each pass removes one durability point from a randomly chosen armor piece; a
                // fractional remainder still costs a whole point, so 12 damage (2.4) costs 3
                // points.
                var durabilityValue = damage / 5.0f;
                while (durabilityValue > 0f)
                {
                    var randomKey = EquipKeys[_rnd.Next(0, EquipKeys.Length)];

                    var armorStack = State.GetEquip(randomKey);
                    // Slots without armor are redrawn without counting; the loop ends because
                    // hasArmor guarantees at least one armor piece.
                    if (armorStack.IsEmpty() || !(armorStack.Item is ArmorDef)) { continue; }

                    ((IGameItemStackInternal)armorStack).Durability--;
                    durabilityValue--;
                }

                // Armor at or below zero durability is removed and reported by id, and stats are
                // rebuilt after each removal.
                for (int i = 0; i < keys.Length; i++)
                {
                    var key = keys[i];
                    var armorStack = State.GetEquip(key);
                    if (armorStack.IsEmpty() || !(armorStack.Item is ArmorDef)) { continue; }

                    if (armorStack.Durability <= 0)
                    {
                        var id = armorStack.ItemId;
                        State.Equips.RemoveAt((byte)key);
                        OnSomethingBroken(id);
                        RecalcStats();
                    }
                }

                OnArmorChange();

                return (float)targetDamage;
            }
        }

        [SharedLogicCommand]
        internal void UseFastUsageSlot()
        {
            // With an empty fast slot, the equipped weapon is moved into it, leaving the weapon
            // slot empty.
            if (State.GetEquip(EquipType.fastslot).IsEmpty())
            {
                if (!State.GetEquip(EquipType.weapon).IsEmpty())
                {
                    SharedLogic.Get<StoragesModule>().Swap(EquipModuleStorageIndex, EquipModuleStorageIndex, (byte)EquipType.weapon, (byte)EquipType.fastslot);
                    RecalcStats();
                    OnFastUsageSlotChanged();
                    OnWeaponChange();
                }
                return;
            }

            var stack = State.GetEquip(EquipType.fastslot);
            // A tool in the fast slot trades places with the current weapon.
            if (stack.Item is ToolsGameItem)
            {
                SharedLogic.Get<StoragesModule>().Swap(EquipModuleStorageIndex, EquipModuleStorageIndex, (byte)EquipType.weapon, (byte)EquipType.fastslot);
                RecalcStats();
                OnWeaponChange();
            }
            else if (stack.Item is Consumables)
            {
                // A consumable is applied, then one unit is removed; the slot is cleared once its
                // count reaches zero.
                SharedLogic.Get<global::ConcreteSharedLogic.Modules.PlayerStatsModule>().UseConsumableFromFastUsage(stack.ItemId);
                ((IGameItemStackInternal)State.GetEquip(EquipType.fastslot)).RemoveOne();
                if (State.GetEquip(EquipType.fastslot).Count <= 0)
                {
                    State.Equips.RemoveAt((byte)EquipType.fastslot);
                }
            }

            OnFastUsageSlotChanged();
        }

        [SharedLogicCommand]
        internal void EquipFastUsageSlot(int inventorySource, int slotIndex)
        {
            StoragesModule storageModule = SharedLogic.Get<StoragesModule>();
            var clothes = storageModule.GetAt(inventorySource, slotIndex);
            var def = Definitions.TryGet<GameItem>(clothes.ItemId);
            // The check compares exact types, so types derived from ToolsGameItem or Consumables
            // are rejected; an unknown or empty source (def null) is allowed through.
            if(def != null && def.GetType() != typeof(ToolsGameItem) && def.GetType() != typeof(Consumables))
            {
                throw new System.Exception("try to set incombatible to fast usage slot game item");
            }

            storageModule.Swap(inventorySource, 1, slotIndex, (byte)EquipType.fastslot);
            OnFastUsageSlotChanged();
        }

        [SharedLogicCommand]
        internal void SwapFastUsageSlot(int inventorySource, int slotIndex)
        {
            StoragesModule storageModule = SharedLogic.Get<StoragesModule>();
            var fastUsageStack = storageModule.GetAt(inventorySource, slotIndex);
            var def = Definitions.TryGet<GameItem>(fastUsageStack.ItemId);
            if (def != null && def.GetType() != typeof(ToolsGameItem) && def.GetType() != typeof(Consumables))
            {
                throw new System.Exception("try to set incombatible to fast usage slot game item");
            }

            // Unlike EquipFastUsageSlot, the equipment storage is passed as the first storage
            // here.
            storageModule.Swap(EquipModuleStorageIndex, inventorySource, (byte)EquipType.fastslot, slotIndex);
            OnFastUsageSlotChanged();
        }
        [SharedLogicCommand]
        internal void ProccedAttack()
        {
            if (State.GetEquip(EquipType.weapon).IsEmpty())
            {
                return;
            }
            else
            {
                ((IGameItemStackInternal)State.GetEquip(EquipType.weapon)).Durability--;
            }

            CheckMainWeaponForBroken();
        }

        /// <summary>
        /// After state is loaded, stats are rebuilt and every stack is marked as fully collected,
        /// matching how SetAt and Add store stacks.
        /// </summary>
        protected override void AfterSetState()
        {
            RecalcStats();
            for(int i = 0;i< State.Equips.Stacks.Count; i++)
            {
                var item = State.Equips.Stacks[i];
                ((IGameItemStackInternal)item).CollectedCount = item.Count;
            }
        }

        protected override void MakeDefaultStateProtected()
        {
            // One slot for each EquipType value, addressed by casting the EquipType to byte.
            State = new EquipmentModuleState()
            {
                Equips = GameItemStorage.CreateByCapacity(EquipKeys.Length)
            };
        }

        private void CheckMainWeaponForBroken()
        {
            // Called only after the weapon slot was found non-empty. The id is read for
            // OnSomethingBroken before RemoveAt clears the slot.
            if (State.GetEquip(EquipType.weapon).Durability <= 0)
            {
                OnSomethingBroken(State.GetEquip(EquipType.weapon).ItemId);
                State.Equips.RemoveAt((byte)EquipType.weapon);
                RecalcStats();
                OnWeaponChange();
            }
        }

        [SharedLogicCommand]
        internal void ProceedInteract(int durabilityCost)
        {
            if (State.GetEquip(EquipType.weapon).IsEmpty())
            {
                return;
            }
            else
            {
                ((IGameItemStackInternal)State.GetEquip(EquipType.weapon)).Durability -= durabilityCost;
            }

            CheckMainWeaponForBroken();
        }

        public float GetAttackSpeedStat()
        {
            return _attackSpeed;
        }

        public int GetPlayerSpeedStat()
        {
            return _speed;
        }

        public float GetAttackStat()
        {
            return _attack;
        }

        public int GetArmorStat()
        {
            return _armor;
        }

        /// <summary>
        /// With an empty fast slot, only the default hand weapon's id matches.
        /// </summary>
        public bool IsWeaponInFastSlot(string id)
        {
            if(!State.GetEquip(EquipType.fastslot).IsEmpty())
            {
                return State.GetEquip(EquipType.fastslot).ItemId == id;
            }
            else
            {
                return DefaultWeapon.Id == id;
            }
        }

        /// <summary>
        /// With no weapon equipped, only the default hand weapon's id matches.
        /// </summary>
        public bool IsWeaponEquiped(string id)
        {
            if (!State.GetEquip(EquipType.weapon).IsEmpty())
            {
                return State.GetEquip(EquipType.weapon).ItemId == id;
            }
            else
            {
                return DefaultWeapon.Id == id;
            }
        }

        public bool IsBugEquiped(string id)
        {
            return !State.GetEquip(EquipType.bag).IsEmpty() && State.GetEquip(EquipType.bag).ItemId == id;
        }

        /// <summary>
        /// Checks every slot, including the bag and fast slot, not just armor.
        /// </summary>
        public bool IsEquiped(string id)
        {
            var keys = EquipKeys;
            for (int i = 0; i < keys.Length; i++)
            {
                var key = keys[i];

                var weaponStack = State.GetEquip(key);
                if (!weaponStack.IsEmpty() && weaponStack.ItemId == id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Throws if count exceeds the item's StackSize or collectedCount exceeds count; count
        /// minus collectedCount is recorded as gathered (5 with 2 collected records 3), and the
        /// stack is stored as fully collected.
        /// </summary>
        void IStorage.SetAt(int index, string item, Byte count, Byte collectedCount = (byte)0, Int32 durability = 0)
        {
            var def = Definitions.Get<GameItem>(item);
            if(def.StackSize < count)
            {
                throw new ArgumentOutOfRangeException("item");
            }

            if (collectedCount > count)
            {
                throw new ArgumentOutOfRangeException("collectedCount");
            }

            if(count - collectedCount > 0)
            {
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, item, count - collectedCount);
            }

            State.Equips.SetAt(index, item, count, count, durability);
        }

        Int32 IStorage.Count(string id)
        {
            return State.Equips.Count(id);
        }

        List<GameItemsStack> IStorage.GetAllElements()
        {
            return State.Equips.Stacks;
        }

        GameItemsStack IStorage.GetAt(Int32 index)
        {
            return State.Equips.GetAt(index);
        }

        void IStorage.RemoveAt(Int32 index, bool silence = false)
        {
            State.Equips.RemoveAt(index, silence);
        }

        void IStorage.RemoveOneAt(Int32 index)
        {
            State.Equips.RemoveOneAt(index);
        }

        Int32 IStorage.GetFreeStacksCount()
        {
            return State.Equips.GetFreeStacksCount();
        }

        /// <summary>
        /// Statistics use the count that was actually added: asking for 10 with 4 collected when
        /// only 6 fit records 2.
        /// </summary>
        Int32 IStorage.Add(String item, Int32 count, Int32 collectedCount = 0, Single durabilityMult = 1f)
        {
            if (collectedCount > count)
            {
                throw new ArgumentOutOfRangeException("collectedCount");
            }

            var addedCount = State.Equips.Add(item, count, count, durabilityMult);
            if (addedCount - collectedCount > 0)
            {
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, item, addedCount - collectedCount);
            }


            return addedCount;
        }

        void IStorage.AddListener(System.Action action)
        {
            State.Equips.AddListener(action);
        }

        void IStorage.RemoveListener(System.Action action)
        {
            State.Equips.RemoveListener(action);
        }

        void IStorage.InvokeChange()
        {
            State.Equips.OnStorageChange();
        }

        void IStorage.Separate(int index)
        {
            State.Equips.Separate(index);
        }

        void IStorage.Remove(string id, Int32 count)
        {
            State.Equips.Remove(id, count);
        }

        Int32 IStorage.GetMaxCapacity()
        {
            return State.Equips.MaxCapacity;
        }

        Int32 IStorage.GetFreeStackIndex()
        {
            return State.Equips.GetFreeStackIndex();
        }

        Int32 IStorage.FreeCountFor(string id)
        {
            return State.Equips.FreeCountFor(id);
        }
    }
}
