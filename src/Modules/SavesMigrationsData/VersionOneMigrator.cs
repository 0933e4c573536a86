/*
 * Upgrades serialized save blobs in place to newer layouts. The save dictionary maps each module's
 * type hash, taken from ConcreteSLCreater.ConcretHashMaps.TypeToHashMap, to that module's
 * MessagePack bytes. Each Migrate method checks for a module's key, reads the bytes with one of
 * the legacy state classes here, builds the current state type and copies fields across, then
 * writes the re-serialized bytes back under the same key. VersionOneMigrator rebuilds the
 * equipment slots, and VersionTwoMigrator moves skill points, energy and mail into layouts that
 * hold counts in SafeInt. Modules whose key is absent are left untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Items;
using MessagePack;

namespace SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    #region state old versions

    /// <summary>
    /// Holds the old equipment layout and the step that turns it into the current EquipmentModule
    /// state.
    /// </summary>
    public class VersionOneMigrator
    {
        public VersionOneMigrator() { }

        /// <summary>
        /// Legacy item record whose Key numbers must stay as they are so old bytes read back
        /// correctly. Only Id, Durability and SafeCount are serialized, so the ignored members come
        /// back at default values, and Count reads and writes through SafeCount.
        /// </summary>
        [MessagePackObject]
        public class WithDurabilitySerializedItem : global::ConcreteSharedLogic.src.Items.IDurabityble
        {
            [Key(0)]
            public string Id;

            [IgnoreMember]
            public byte Count { get => SafeCount.Value; set => SafeCount.Value = value; }

            [Key(1)]
            public int Durability;

            [IgnoreMember]
            public float TotalDurability;

            [Key(2)]
            public SafeByte SafeCount = new SafeByte();

            [IgnoreMember]
            public int Armor;

            public int GetDurability() => Durability;
        }

        /// <summary>
        /// Old equipment layout, with separate fields for the main weapon, the fast-use slot and
        /// the bag alongside the dictionary of other slots.
        /// </summary>
        [MessagePackObject]
        public class EquipmentModuleStateOld
        {
            [Key(0)]
            public Dictionary<EquipType, WithDurabilitySerializedItem> Equips;

            [Key(1)]
            public WithDurabilitySerializedItem MainWeapon;

            [Key(2)]
            public WithDurabilitySerializedItem FastUsagSlot;

            /// <summary>
            /// Only the bag's item id was stored, so it carries no count or durability.
            /// </summary>
            [Key(3)]
            public string BugSlot;

        }

        /// <summary>
        /// A fresh shared logic instance supplies EquipmentModule's default info as the new state,
        /// which is then filled slot by slot from the old record. The serialized result replaces
        /// the old bytes under the same hash key.
        /// </summary>
        public static void Migrate(Dictionary<int, byte[]> saves)
        {
            var currState = ConcreteSLCreater.CreateNewSharedLogic(null);
            currState.UpdateSerializedState();

            if (saves.ContainsKey(ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(EquipmentModule)]))
            {
                int hashKey = ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(EquipmentModule)];
                byte[] oldArray = saves[hashKey];
                var oldState = Serializer.Deserialize<EquipmentModuleStateOld>(oldArray);


                var newState = currState.Get<EquipmentModule>().GetInfo();

                if(oldState.FastUsagSlot != null && !string.IsNullOrEmpty(oldState.FastUsagSlot.Id))
                {
                    // The fast slot is the only slot that keeps its stored Count, which is passed
                    // for both count arguments.
                    newState.Equips.SetAt((int)EquipType.fastslot, oldState.FastUsagSlot.Id, oldState.FastUsagSlot.Count, oldState.FastUsagSlot.Count, oldState.FastUsagSlot.Durability);
                }

                // An id of weapon_hand is not carried over, so in that case the weapon slot keeps
                // its default.
                if (oldState.MainWeapon != null && !string.IsNullOrEmpty(oldState.MainWeapon.Id) && oldState.MainWeapon.Id != "weapon_hand")
                {
                    newState.Equips.SetAt((int)EquipType.weapon, oldState.MainWeapon.Id, 1, 1, oldState.MainWeapon.Durability);
                }

                if (!string.IsNullOrEmpty(oldState.BugSlot))
                {
                    // Durability is passed as 0 because the old bag held no durability.
                    newState.Equips.SetAt((int)EquipType.bag, oldState.BugSlot, 1, 1, 0);
                }

                // This loop runs after the three dedicated slots. Each EquipType key is cast to
                // byte to give the slot index, and null entries are skipped.
                foreach (var kvp in oldState.Equips)
                {
                    if (kvp.Value == null)
                        continue;

                    newState.Equips.SetAt((byte)kvp.Key, kvp.Value.Id, 1, 1, kvp.Value.Durability);
                }
                saves[hashKey] = Serializer.Serialize(newState);
            }
        }
    }




    /// <summary>
    /// Old skill point record, holding a plain uint at key 0.
    /// </summary>
    [MessagePackObject]
    public sealed class SkillpointsStateOld
    {
        [Key(0)]
        public uint Value;
    }

    /// <summary>
    /// Old energy record. VersionTwoMigrator copies all six of its fields and wraps CurrentEnergy
    /// in a SafeInt.
    /// </summary>
    [MessagePackObject]
    public class EnergyOld
    {
        [Key(0)]
        public int CurrentEnergy;

        [Key(1)]
        public int MaxEnergy;

        [Key(2)]
        public long TimeToGetEnergy;

        [Key(3)]
        public long StartEnergyRefreshTime;

        [Key(4)]
        public long EnergyRewardTimerStart;

        [Key(5)]
        public int EnergyRewardCount;
    }

    /// <summary>
    /// Old mail entry, whose Count was a plain int.
    /// </summary>
    [MessagePackObject]
    public class MailObjectOld
    {
        [Key(0)] public string ItemId;
        [Key(1)] public int Count;
        [Key(2)] public long StartTime;
        [Key(3)] public long lifeTime;
        [Key(4)] public bool IsFromShop;

        [Key(5)] public bool IsLootBox;
    }

    [MessagePackObject]
    public class MailStorageObjectOld
    {
        [Key(0)] public List<MailObjectOld> MailObjects;
    }


    public class VersionTwoMigrator
    {
        /// <summary>
        /// Each of the three modules is handled on its own, so a save holding only some of them is
        /// migrated for those alone.
        /// </summary>
        public static void Migrate(Dictionary<int, byte[]> saves)
        {

            var currState = ConcreteSLCreater.CreateNewSharedLogic(null);
            currState.UpdateSerializedState();


            if (saves.ContainsKey(ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(SkillpointsModule)]))
            {
                int hashKey = ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(SkillpointsModule)];

                byte[] oldArray = saves[hashKey];
                var oldState = Serializer.Deserialize<SkillpointsStateOld>(oldArray);


                var newState = new SkillpointsState { Value = new SafeInt()};

                int val = 0;
                // Values of 999 or more are reset to 0 rather than clamped: an old 500 stays 500,
                // and an old 1200 becomes 0.
                if (oldState.Value < 999)
                    val = (int)oldState.Value;
                newState.Value.Value = val;
              

                saves[hashKey] = Serializer.Serialize(newState);
            }

            if (saves.ContainsKey(ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(global::ConcreteSharedLogic.Modules.EnergyModule)]))
            {
                int hashKey = ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(global::ConcreteSharedLogic.Modules.EnergyModule)];
                byte[] oldArray = saves[hashKey];
                var oldState = Serializer.Deserialize<EnergyOld>(oldArray);

                // The SafeInt must be created before its Value is assigned below.
                var newState = new global::ConcreteSharedLogic.Modules.Energy()
                {
                    CurrentEnergy = new SafeInt()
                };
                newState.EnergyRewardCount = oldState.EnergyRewardCount;
                newState.CurrentEnergy.Value = oldState.CurrentEnergy;
                newState.EnergyRewardTimerStart = oldState.EnergyRewardTimerStart;
                newState.MaxEnergy = oldState.MaxEnergy;
                newState.StartEnergyRefreshTime = oldState.StartEnergyRefreshTime;
                newState.TimeToGetEnergy = oldState.TimeToGetEnergy;

                saves[hashKey] = Serializer.Serialize(newState);
            }

            if (saves.ContainsKey(ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(global::ConcreteSharedLogic.Modules.MailStorageModule)]))
            {
                int hashKey = ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(global::ConcreteSharedLogic.Modules.MailStorageModule)];
                byte[] oldArray = saves[hashKey];
                var oldState = Serializer.Deserialize<MailStorageObjectOld>(oldArray);

                var newState = new global::ConcreteSharedLogic.Modules.MailStorageObject();
                newState.MailObjects = new List<global::ConcreteSharedLogic.Modules.MailObject>();
                // Mail entries keep their order, and each one gets its own SafeInt for Count.
                for (int i = 0; i < oldState.MailObjects.Count; i++)
                {
                    var oldMail = oldState.MailObjects[i];

                    var newMail = new global::ConcreteSharedLogic.Modules.MailObject { Count = new SafeInt() };
                    newMail.Count.Value = oldMail.Count;
                    newMail.ItemId = oldMail.ItemId;
                    newMail.IsFromShop = oldMail.IsFromShop;
                    newMail.IsLootBox = oldMail.IsLootBox;
                    newMail.lifeTime = oldMail.lifeTime;
                    newMail.StartTime = oldMail.StartTime;

                    newState.MailObjects.Add(newMail);
                }

                saves[hashKey] = Serializer.Serialize(newState);
            }


        }
    }

    #endregion
}
