/*
 * Tracks the player's hunger, thirst, health and name as a serializable state, and changes them
 * through commands, consumable use and damage, raising an event after each relevant change.
 * Consumables come from a storage slot or by id, adjust the three stats capped at 100, and a water
 * item leaves an empty flask behind. Damage first passes through the equipment module, and at zero
 * health the state is reset to defaults, keeping the name, before OnDie fires.
 */
using ConcreteSharedLogic.src.Items;
using JetBrains.Annotations;
using MessagePack;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using System;
using ConcreteSharedLogic.src.Modules;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject()]
    public class PlayerStats
    {
        [Key(0)] public SafeFloat Hunger;

        [Key(1)] public SafeFloat Thirst;
        [Key(2)] public SafeFloat Health;
        [Key(3)] public string Name;
    }

    public class PlayerStatsModule : ModuleBase<PlayerStats>
    {
        /// <summary>
        /// Each event starts as an empty delegate, so it can be invoked before anything subscribes.
        /// </summary>
        [CanBeNull] public Action OnStarved = () => { };
        [CanBeNull] public Action OnDehydrated = () => { };
        [CanBeNull] public Action OnDie = () => { };
        [CanBeNull] public Action OnNameChanged = () => { };
        [CanBeNull] public Action OnHealthChanged = () => { };
        private readonly Random _r = new Random();

        /// <summary>
        /// Assigned only in AfterSetState, so ProceedDamage depends on that having run first.
        /// </summary>
        private EquipmentModule _equipmentModule;

        public PlayerStatsModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        [SharedLogicCommand]
        internal void AddHunger(float value)
        {
            State.Hunger.Value += value;
            
            // Only the lower bound is enforced here, so IsStarved can compare exactly against
            // zero; e.g. 5 plus -8 becomes 0 and OnStarved fires.
            if (State.Hunger.Value <= 0)
            {
                State.Hunger.Value = 0;
                OnStarved();
            }
        }

        [SharedLogicCommand]
        internal void AddThirst(float value)
        {
            State.Thirst.Value += value;

            // Same floor as hunger: going to or below zero stores exactly 0 and raises
            // OnDehydrated.
            if (State.Thirst.Value <= 0)
            {
                State.Thirst.Value = 0;
                OnDehydrated();
            }
        }

        [SharedLogicCommand]
        internal void ChangeName(string name)
        {
            State.Name = name;
            OnNameChanged();
        }

        internal void UseConsumables(int inventorySource, int slotIndex)
        {
            var storages = SharedLogic.Get<StoragesModule>();
            var stack = storages.GetAt(inventorySource, slotIndex);
            // The id is read before the removal below, so it does not depend on what the slot
            // holds afterwards.
            var item = stack.ItemId;
            // A statistic is stored only for sources other than the player inventory and source 1,
            // and only when the stack's CollectedCount is zero.
            if (inventorySource != PlayerInventoryModule.PlayerInventoryId
                && inventorySource != 1
                && stack.CollectedCount == 0)
            {
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, stack.ItemId, 1);
            }

            storages.RemoveOneAt(inventorySource, slotIndex);
            UseConsumables(item);

            CheckBottle(item, inventorySource);
        }

        public string GetName()
        {
            return State.Name;
        }
        public bool IsDehydrated()
        {
            // Exact equality works because AddThirst stores exactly 0 whenever thirst reaches zero
            // or less.
            return State.Thirst.Value == 0.0f;
        }
        public bool IsStarved()
        {
            return State.Hunger.Value == 0.0f;
        }

        private void CheckBottle(string id, int inventorySource)
        {
            // Only this one id returns a container, added to the same storage the item came from.
            if (id == "food_water")
            {
                SharedLogic.Get<StoragesModule>().Add(inventorySource, "res_empty_flask", 1);
            }
        }

        internal void UseConsumableFromFastUsage(string id)
        {
           UseConsumables(id);
           CheckBottle(id, PlayerInventoryModule.PlayerInventoryId);
        }

        private void UseConsumables(string item)
        {
            // Each stat is raised by the definition's value and capped at 100, e.g. health 90 plus
            // 25 becomes 100; no lower bound is applied here.
            var def = Definitions.Get<Consumables>(item);

            State.Health.Value += def.Health;
            if (State.Health.Value > 100)
            {
                State.Health.Value = 100;
            }

            OnHealthChanged();

            State.Hunger.Value += def.Hunger;
            if (State.Hunger.Value > 100)
            {
                State.Hunger.Value = 100;
            }
            
            State.Thirst.Value += def.Thirst;
            if (State.Thirst.Value > 100)
            {
                State.Thirst.Value = 100;
            }

            SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Use, item);
        }

        [SharedLogicCommand]
        internal bool ProceedDamage(float dmg)
        {
            // Equipment adjusts the damage before it is subtracted.
            dmg = _equipmentModule.ProccedDamage(dmg);
            
            var health = State.Health.Value - dmg;

            // Until the tutorial is complete, health cannot drop below 20: at 30 health, 15 damage
            // gives 15, which is raised to 20.
            if (health < 20f && !SharedLogic.Get<TutorialModule>().IsTutorialCompleted())
            {
                health = 20f;
            }
            
            State.Health.Value = health;
            OnHealthChanged();
            if (State.Health.Value <= 0)
            {
                State.Health.Value = 0;
                // Reset restores full defaults, so OnDie listeners see the fresh state, not zero
                // health.
                this.Reset();
                OnDie();
                return true;
            }

            return false;
        }

        [SharedLogicCommand]
        internal bool ProceedCrystalDamage(float dmg)
        {
            State.Health.Value -= dmg;
            OnHealthChanged();
            if (State.Health.Value <= 0)
            {
                State.Health.Value = 0;
                Reset();
                OnDie();
                return true;
            }

            return false;
        }

        [SharedLogicCommand]
        internal void Reset()
        {
            // The name survives the reset because MakeDefaultStateProtected overwrites it with the
            // default.
            var name = State.Name;
            MakeDefaultStateProtected();
            State.Name = name;
        }

        public float GetHunger()
        {
            return State.Hunger.Value;
        }

        public float GetThirst()
        {
            return State.Thirst.Value;
        }

        public float GetHealth()
        {
            return State.Health.Value;
        }

        protected override void AfterSetState()
        {
            // A state loaded with zero or less health is reset to defaults.
            if (State.Health.Value <= 0)
            {
                this.Reset();
            }
            _equipmentModule = SharedLogic.Get<EquipmentModule>();
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new PlayerStats()
            {
                Hunger = new SafeFloat(),
                Thirst = new SafeFloat(),
                Health = new SafeFloat(),

            };
            State.Hunger.Value = 100;
            State.Thirst.Value = 100;
            State.Health.Value = 100;
            State.Name = "User";
            // Fires on every default or reset, so health listeners are notified of the restored
            // 100.
            OnHealthChanged();
        }
    }
}
