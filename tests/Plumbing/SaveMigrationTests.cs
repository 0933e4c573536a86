/*
 * Checks that CreateNewSharedLogic migrates saves built from old module states and refuses newer
 * ones. A save is a serialized dictionary that maps each module's type hash, looked up in
 * ConcretHashMaps, to that module's serialized state. The first test stores old states of four
 * modules, reads them back through the current modules, then saves and reloads once more. The
 * second stores only a migration state with a newer version.
 */
using System.Collections.Generic;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData;
using Xunit;
using static SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator;

namespace Tests.Plumbing
{
    /// <summary>Saves of older versions are migrated when the core is built; newer ones are refused.</summary>
    public class SaveMigrationTests
    {
        private static int Hash<TModule>()
        {
            // Gives the key under which a module's state sits in the save dictionary.
            return ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(TModule)];
        }

        private static WithDurabilitySerializedItem Item(string id, byte count, int durability)
        {
            var item = new WithDurabilitySerializedItem { Id = id, Durability = durability };
            item.Count = count;
            return item;
        }

        [Fact]
        public void VersionZeroSave_IsMigratedToTheCurrentStates()
        {
            using (new World())
            {
                UnitySharedLogic.UseLocalState = true;
                // The dictionary holds no SavesMigrationModule state, only the four old module
                // states.
                var saves = new Dictionary<int, byte[]>
                {
                    [Hash<EquipmentModule>()] = Serializer.Serialize(new EquipmentModuleStateOld
                    {
                        Equips = new Dictionary<EquipType, WithDurabilitySerializedItem>
                        {
                            [EquipType.helm] = Item("armor_helm_leather", 1, 40),
                            [EquipType.boots] = null
                        },
                        MainWeapon = Item("tool_axe_stone", 1, 33),
                        FastUsagSlot = Item("food_water", 3, 0),
                        BugSlot = "bag_leather"
                    }),
                    [Hash<SkillpointsModule>()] = Serializer.Serialize(new SkillpointsStateOld { Value = 7 }),
                    [Hash<EnergyModule>()] = Serializer.Serialize(new EnergyOld { CurrentEnergy = 5, MaxEnergy = 40 }),
                    [Hash<MailStorageModule>()] = Serializer.Serialize(new MailStorageObjectOld
                    {
                        MailObjects = new List<MailObjectOld> { new MailObjectOld { ItemId = "res_wood", Count = 12, lifeTime = -1, IsFromShop = true } }
                    })
                };

                var core = ConcreteSLCreater.CreateNewSharedLogic(Serializer.Serialize(saves));

                // The old fields map to equip slots: MainWeapon to weapon, FastUsagSlot to
                // fastslot with its count of 3, the BugSlot id to bag, and a null boots entry to
                // an empty slot. The durabilities 40 and 33 carry over.
                var equips = core.Get<EquipmentModule>().GetInfo();
                Assert.Equal("armor_helm_leather", equips.GetEquip(EquipType.helm).ItemId);
                Assert.Equal(40, equips.GetEquip(EquipType.helm).Durability);
                Assert.Equal("tool_axe_stone", equips.GetEquip(EquipType.weapon).ItemId);
                Assert.Equal(33, equips.GetEquip(EquipType.weapon).Durability);
                Assert.Equal(3, equips.GetEquip(EquipType.fastslot).Count);
                Assert.Equal("bag_leather", equips.GetEquip(EquipType.bag).ItemId);
                Assert.True(equips.GetEquip(EquipType.boots).IsEmpty());
                // The old skill points come back as the unsigned 7u. For energy, only the maximum
                // of 40 is checked.
                Assert.Equal(7u, core.Get<SkillpointsModule>().GetPoints());
                Assert.Equal(40, core.Get<EnergyModule>().GetMaxEnergy());
                // The mail object's 12 wood is counted by item id.
                Assert.Equal(12, core.Get<MailStorageModule>().GetItemCountByID("res_wood"));

                // UpdateSerializedState writes the migrated state in the current format, and
                // building from it again must keep the weapon.
                core.UpdateSerializedState();
                var reloaded = ConcreteSLCreater.CreateNewSharedLogic(core.SerialisedState);
                Assert.Equal("tool_axe_stone", reloaded.Get<EquipmentModule>().GetInfo().GetEquip(EquipType.weapon).ItemId);
            }
        }

        [Fact]
        public void SaveOfANewerVersion_IsRefused()
        {
            using (new World())
            {
                UnitySharedLogic.UseLocalState = true;
                var saves = new Dictionary<int, byte[]>
                {
                    [Hash<SavesMigrationModule>()] = Serializer.Serialize(new SavesMigrationModuleState { Version = 4 })
                };

                // The test treats version 4 as newer than this client accepts, so building throws
                // DeprecatedClientExcepton instead of loading.
                Assert.Throws<DeprecatedClientExcepton>(() => ConcreteSLCreater.CreateNewSharedLogic(Serializer.Serialize(saves)));
            }
        }
    }
}
