/*
 * Maps each CLR type that has a generated or library-built MessagePack formatter to a new instance
 * of that formatter. A static dictionary assigns every supported type a number from 0 to 99, and
 * GetFormatter turns that number into a formatter through a switch. Numbers 0 to 25 are generic
 * collection formatters, 26 to 31 are single-byte enum formatters, and 32 to 99 are per-type
 * object formatters. Each number in the dictionary must have a matching case, or the type silently
 * gets no formatter.
 */
using System;
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Resolvers
{
    using System;
    using global::Networking;
    using global::SharedLogic;
    using global::MessagePack;

    /// <summary>
    /// Holds the type-to-index table and the factory switch. Both are static, so every caller in
    /// the process shares the one table, which is built on first use of the class.
    /// </summary>
    internal static class GeneratedResolverGetFormatterHelper
    {
        /// <summary>
        /// Keys are exact Type objects and values are the case numbers used in GetFormatter. The
        /// table is only read after the static constructor finishes, so concurrent lookups do not
        /// race with writes.
        /// </summary>
        static readonly global::System.Collections.Generic.Dictionary<Type, int> lookup;

        /// <summary>
        /// The runtime runs this once, before the first call to GetFormatter, and the runtime's
        /// type-initialization lock keeps other threads waiting until the table is full.
        /// </summary>
        static GeneratedResolverGetFormatterHelper()
        {
            // The capacity of 100 equals the number of entries, 0 through 99, so filling the table
            // never forces a resize. The initializer calls Add for each pair, so a type listed
            // twice would throw and make the whole class unusable. A new type needs a fresh number
            // here and a case with the same number below.
            lookup = new global::System.Collections.Generic.Dictionary<Type, int>(100)
            {
                {typeof(global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack>), 0 },
                {typeof(global::ConcreteSharedLogic.Modules.BuildContainer[]), 1 },
                {typeof(global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState>), 2 },
                {typeof(global::System.Collections.Generic.List<int>), 3 },
                {typeof(global::System.Collections.Generic.Dictionary<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.ConcreteFabriqueState>), 4 },
                {typeof(global::ConcreteSharedLogic.Modules.FurnitureContainer[]), 5 },
                {typeof(global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.Region>), 6 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject[]), 7 },
                {typeof(global::System.Collections.Generic.Dictionary<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.SphereInfo>), 8 },
                {typeof(global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.Dictionary<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.SphereInfo>>), 9 },
                {typeof(global::System.Collections.Generic.Dictionary<string, long>), 10 },
                {typeof(global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Modules.TradeIteInfo>), 11 },
                {typeof(global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Modules.TradeIteInfo>>), 12 },
                {typeof(global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.MailObject>), 13 },
                {typeof(global::System.Collections.Generic.Dictionary<int, int>), 14 },
                {typeof(global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.QuestContainerObj>), 15 },
                {typeof(global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.Modules.RandomGenIsland>), 16 },
                {typeof(global::System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.EquipType,global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem>), 17 },
                {typeof(global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOld>), 18 },
                {typeof(global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement>), 19 },
                {typeof(global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.SpecialOffer>), 20 },
                {typeof(global::System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType, global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement>), 21 },
                {typeof(global::System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats, int>), 22 },
                {typeof(global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Items.GameItemStorage>), 23 },
                {typeof(global::System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep, short>), 24 },
                {typeof(global::System.Collections.Generic.Dictionary<int, byte[]>), 25 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.EquipType), 26 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType), 27 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats), 28 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep), 29 },
                {typeof(global::Networking.CommandsCodes), 30 },
                {typeof(global::Networking.ResponseStatus), 31 },
                {typeof(global::SharedLogic.CryptoData), 32 },
                {typeof(global::SharedLogic.SafeByte), 33 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack), 34 },
                {typeof(global::ConcreteSharedLogic.src.Items.GameItemStorage), 35 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.BlackMarkModuleState), 36 },
                {typeof(global::ConcreteSharedLogic.Modules.BuildContainer), 37 },
                {typeof(global::ConcreteSharedLogic.Modules.BuildContainers), 38 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState), 39 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.ActiveCraft), 40 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.CraftState), 41 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.DebugState), 42 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.DropState), 43 },
                {typeof(global::SharedLogic.SafeInt), 44 },
                {typeof(global::ConcreteSharedLogic.Modules.Energy), 45 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.EquipmentModuleState), 46 },
                {typeof(global::ConcreteSharedLogic.Modules.ExampleState), 47 },
                {typeof(global::SharedLogic.SafeFloat), 48 },
                {typeof(global::ConcreteSharedLogic.Modules.Experience), 49 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.ConcreteFabriqueState), 50 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.FabriquesState), 51 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3), 52 },
                {typeof(global::ConcreteSharedLogic.Modules.FurnitureContainer), 53 },
                {typeof(global::ConcreteSharedLogic.Modules.FurnitureContainers), 54 },
                {typeof(global::ConcreteSharedLogic.Modules.Region), 55 },
                {typeof(global::ConcreteSharedLogic.Modules.GlobalMapRegionModuleObj), 56 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject), 57 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SphereInfo), 58 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.PlayerDieInfo), 59 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectState), 60 },
                {typeof(global::ConcreteSharedLogic.src.Modules.TradeIteInfo), 61 },
                {typeof(global::ConcreteSharedLogic.src.Modules.TradeStateModule), 62 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.EmptyState), 63 },
                {typeof(global::ConcreteSharedLogic.Modules.MailObject), 64 },
                {typeof(global::ConcreteSharedLogic.Modules.MailStorageObject), 65 },
                {typeof(global::SharedLogic.SafeLong), 66 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleState), 67 },
                {typeof(global::ConcreteSharedLogic.src.Modules.PlayInventoryInfo), 68 },
                {typeof(global::ConcreteSharedLogic.Modules.PlayerStats), 69 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionState), 70 },
                {typeof(global::ConcreteSharedLogic.Modules.QuestContainerObj), 71 },
                {typeof(global::ConcreteSharedLogic.Modules.QuestContainer), 72 },
                {typeof(global::ConcreteSharedLogic.Modules.RaftTravelPositions), 73 },
                {typeof(global::ConcreteSharedLogic.Modules.RandomGenIsland), 74 },
                {typeof(global::ConcreteSharedLogic.Modules.RandomIslands), 75 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleState), 76 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem), 77 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.EquipmentModuleStateOld), 78 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.SkillpointsStateOld), 79 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.EnergyOld), 80 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOld), 81 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailStorageObjectOld), 82 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement), 83 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElements), 84 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsState), 85 },
                {typeof(global::ConcreteSharedLogic.Modules.SpecialOffer), 86 },
                {typeof(global::ConcreteSharedLogic.Modules.SpecialOfferObject), 87 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement), 88 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.Statistic), 89 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModuleState), 90 },
                {typeof(global::ConcreteSharedLogic.Modules.TimeStorage), 91 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.TradeIslandModuleState), 92 },
                {typeof(global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialState), 93 },
                {typeof(global::Networking.CmdRegistrationData), 94 },
                {typeof(global::Networking.CmdRequest), 95 },
                {typeof(global::Networking.CmdResponse), 96 },
                {typeof(global::ConcreteSharedLogic.src.SaveDeltaStruct), 97 },
                {typeof(global::SharedLogic.Core.CommandData), 98 },
                {typeof(global::SharedLogic.Core.SaveData), 99 },
            };
        }

        /// <summary>
        /// Returns a new formatter for t as object, or null when t is not one of the 100 listed
        /// types. The caller must cast the result to the matching IMessagePackFormatter&lt;T&gt;.
        /// Nothing here caches the instance, so every call allocates a fresh formatter.
        /// </summary>
        internal static object GetFormatter(Type t)
        {
            int key;
            // Matching is on exact type identity. For example, List<long> or a subclass of a
            // listed type finds no entry and yields null, even though List<int> (3) is listed.
            if (!lookup.TryGetValue(t, out key)) return null;

            // The case number picks the concrete formatter. If a number had no case, default would
            // return null. If two numbers were swapped, a formatter for a different type would
            // come back.
            switch (key)
            {
                // Cases 0 to 25 use the library's generic ListFormatter, ArrayFormatter and
                // DictionaryFormatter. These get the formatters for their elements, keys and
                // values from the resolver passed in at serialization time, so element types such
                // as GameItemsStack (34) are served by their own entries in this table.
                case 0: return new global::MessagePack.Formatters.ListFormatter<global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack>();
                // An array type has its own key (1, 5, 7), separate from any list of the same
                // element type. A field declared as BuildContainer[] therefore matches here, while
                // a List<BuildContainer> would not.
                case 1: return new global::MessagePack.Formatters.ArrayFormatter<global::ConcreteSharedLogic.Modules.BuildContainer>();
                case 2: return new global::MessagePack.Formatters.ListFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState>();
                // The element int is not in this table, so this resolver returns null for int
                // itself. Its formatter has to come from whatever else the resolver passed to the
                // list formatter provides.
                case 3: return new global::MessagePack.Formatters.ListFormatter<int>();
                case 4: return new global::MessagePack.Formatters.DictionaryFormatter<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.ConcreteFabriqueState>();
                case 5: return new global::MessagePack.Formatters.ArrayFormatter<global::ConcreteSharedLogic.Modules.FurnitureContainer>();
                case 6: return new global::MessagePack.Formatters.ListFormatter<global::ConcreteSharedLogic.Modules.Region>();
                case 7: return new global::MessagePack.Formatters.ArrayFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject>();
                case 8: return new global::MessagePack.Formatters.DictionaryFormatter<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.SphereInfo>();
                // This nests dictionaries. The outer formatter needs a formatter for
                // Dictionary<int, SphereInfo>, which is entry 8 here, and that one in turn needs
                // SphereInfo, entry 58. All three entries must stay registered for the outer type
                // to serialize.
                case 9: return new global::MessagePack.Formatters.DictionaryFormatter<string, global::System.Collections.Generic.Dictionary<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.SphereInfo>>();
                case 10: return new global::MessagePack.Formatters.DictionaryFormatter<string, long>();
                case 11: return new global::MessagePack.Formatters.DictionaryFormatter<int, global::ConcreteSharedLogic.src.Modules.TradeIteInfo>();
                // Same nesting as case 9. The inner Dictionary<int, TradeIteInfo> is entry 11 and
                // TradeIteInfo is entry 61.
                case 12: return new global::MessagePack.Formatters.DictionaryFormatter<int, global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Modules.TradeIteInfo>>();
                case 13: return new global::MessagePack.Formatters.ListFormatter<global::ConcreteSharedLogic.Modules.MailObject>();
                case 14: return new global::MessagePack.Formatters.DictionaryFormatter<int, int>();
                case 15: return new global::MessagePack.Formatters.ListFormatter<global::ConcreteSharedLogic.Modules.QuestContainerObj>();
                case 16: return new global::MessagePack.Formatters.DictionaryFormatter<int, global::ConcreteSharedLogic.Modules.RandomGenIsland>();
                // The key type EquipType is served by case 26 and the value type by case 77, so
                // this dictionary depends on both of those entries.
                case 17: return new global::MessagePack.Formatters.DictionaryFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.EquipType, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem>();
                // MailObjectOld elements come from case 81, the formatter for that type further
                // down.
                case 18: return new global::MessagePack.Formatters.ListFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOld>();
                case 19: return new global::MessagePack.Formatters.ListFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement>();
                case 20: return new global::MessagePack.Formatters.ListFormatter<global::ConcreteSharedLogic.Modules.SpecialOffer>();
                // Keys are written through ActionTypeFormatter (27), one byte each, and values
                // through StatisticElementFormatter (88).
                case 21: return new global::MessagePack.Formatters.DictionaryFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType, global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement>();
                case 22: return new global::MessagePack.Formatters.DictionaryFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats, int>();
                case 23: return new global::MessagePack.Formatters.DictionaryFormatter<int, global::ConcreteSharedLogic.src.Items.GameItemStorage>();
                case 24: return new global::MessagePack.Formatters.DictionaryFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep, short>();
                // byte[] has no entry in this table, so GetFormatter returns null for it. The
                // value formatter must come from another source the passed-in resolver consults.
                case 25: return new global::MessagePack.Formatters.DictionaryFormatter<int, byte[]>();
                // Cases 26 to 31 return enum formatters. The ones for ActionType, CommandsCodes
                // and ResponseStatus each write the enum as a single byte, and several of these
                // enums also serve as dictionary keys in cases 17, 21, 22 and 24.
                case 26: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.EquipTypeFormatter();
                case 27: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.ActionTypeFormatter();
                case 28: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStatsFormatter();
                case 29: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStepFormatter();
                // Returns the single-byte formatter for CommandsCodes.
                case 30: return new MessagePack.Formatters.Networking.CommandsCodesFormatter();
                case 31: return new MessagePack.Formatters.Networking.ResponseStatusFormatter();
                // From here to case 99 each case creates the formatter generated for one concrete
                // type. These are referenced by name, so that formatter class must exist in the
                // namespace given or this file will not compile.
                case 32: return new MessagePack.Formatters.SharedLogic.CryptoDataFormatter();
                case 33: return new MessagePack.Formatters.SharedLogic.SafeByteFormatter();
                // This is the element formatter that the list formatter in case 0 receives for
                // GameItemsStack.
                case 34: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.Items.GameItemsStackFormatter();
                case 35: return new MessagePack.Formatters.ConcreteSharedLogic.src.Items.GameItemStorageFormatter();
                case 36: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.BlackMarkModuleStateFormatter();
                case 37: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.BuildContainerFormatter();
                case 38: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.BuildContainersFormatter();
                case 39: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.RecipeStateFormatter();
                case 40: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.ActiveCraftFormatter();
                case 41: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.CraftStateFormatter();
                case 42: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.DebugStateFormatter();
                case 43: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.DropStateFormatter();
                // SafeInt, SafeByte (33), SafeFloat (48) and SafeLong (66) each have their own
                // entry, so fields of those types are written by their own formatters rather than
                // by a library primitive formatter.
                case 44: return new MessagePack.Formatters.SharedLogic.SafeIntFormatter();
                case 45: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.EnergyFormatter();
                case 46: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.EquipmentModuleStateFormatter();
                case 47: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.ExampleStateFormatter();
                case 48: return new MessagePack.Formatters.SharedLogic.SafeFloatFormatter();
                case 49: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.ExperienceFormatter();
                case 50: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.ConcreteFabriqueStateFormatter();
                case 51: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.FabriquesStateFormatter();
                case 52: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3Formatter();
                case 53: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.FurnitureContainerFormatter();
                case 54: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.FurnitureContainersFormatter();
                case 55: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.RegionFormatter();
                case 56: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.GlobalMapRegionModuleObjFormatter();
                case 57: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectFormatter();
                case 58: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SphereInfoFormatter();
                case 59: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.PlayerDieInfoFormatter();
                case 60: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectStateFormatter();
                case 61: return new MessagePack.Formatters.ConcreteSharedLogic.src.Modules.TradeIteInfoFormatter();
                case 62: return new MessagePack.Formatters.ConcreteSharedLogic.src.Modules.TradeStateModuleFormatter();
                case 63: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.EmptyStateFormatter();
                case 64: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.MailObjectFormatter();
                case 65: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.MailStorageObjectFormatter();
                case 66: return new MessagePack.Formatters.SharedLogic.SafeLongFormatter();
                case 67: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleStateFormatter();
                case 68: return new MessagePack.Formatters.ConcreteSharedLogic.src.Modules.PlayInventoryInfoFormatter();
                case 69: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.PlayerStatsFormatter();
                case 70: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionStateFormatter();
                case 71: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.QuestContainerObjFormatter();
                case 72: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.QuestContainerFormatter();
                case 73: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.RaftTravelPositionsFormatter();
                case 74: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.RandomGenIslandFormatter();
                case 75: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.RandomIslandsFormatter();
                case 76: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleStateFormatter();
                // The types in cases 77 to 82 come from the SavesMigrationsData namespace. Case 77
                // is the value formatter that case 17 depends on, and case 81 is the element
                // formatter for case 18.
                case 77: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator_WithDurabilitySerializedItemFormatter();
                case 78: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator_EquipmentModuleStateOldFormatter();
                case 79: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.SkillpointsStateOldFormatter();
                case 80: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.EnergyOldFormatter();
                case 81: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOldFormatter();
                case 82: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailStorageObjectOldFormatter();
                case 83: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.ShopElementFormatter();
                case 84: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElementsFormatter();
                case 85: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsStateFormatter();
                case 86: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.SpecialOfferFormatter();
                case 87: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.SpecialOfferObjectFormatter();
                case 88: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElementFormatter();
                case 89: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.StatisticFormatter();
                case 90: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModuleStateFormatter();
                case 91: return new MessagePack.Formatters.ConcreteSharedLogic.Modules.TimeStorageFormatter();
                case 92: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.TradeIslandModuleStateFormatter();
                case 93: return new MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStateFormatter();
                case 94: return new MessagePack.Formatters.Networking.CmdRegistrationDataFormatter();
                case 95: return new MessagePack.Formatters.Networking.CmdRequestFormatter();
                // Cases 94 to 96 cover the Networking types CmdRegistrationData, CmdRequest and
                // CmdResponse, alongside the two Networking enums at 30 and 31.
                case 96: return new MessagePack.Formatters.Networking.CmdResponseFormatter();
                case 97: return new MessagePack.Formatters.ConcreteSharedLogic.src.SaveDeltaStructFormatter();
                case 98: return new MessagePack.Formatters.SharedLogic.Core.CommandDataFormatter();
                // Case 99 is the last entry, matching the table's final number and its capacity of
                // 100. A new type would take 100 and need both a table entry and a case here.
                case 99: return new MessagePack.Formatters.SharedLogic.Core.SaveDataFormatter();
                // This is reached only if the table held a number with no case. Every key from 0
                // to 99 has one, so under the current table the default never runs.
                default: return null;
            }
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
