/*
 * Converts the VersionOneMigrator EquipmentModuleStateOld to and from a four-element MessagePack
 * array in the order Equips, MainWeapon, FastUsagSlot, BugSlot. Apart from the outer header, every
 * element is delegated to a formatter from the resolver: a Dictionary formatter keyed by
 * EquipType, a WithDurabilitySerializedItem formatter used twice, and a string formatter.
 * Serialize sums the byte counts those formatters return. Deserialize adds each element's readSize
 * to its offset, so the nested formatters must report exact sizes for the following elements to be
 * read at the right place.
 */
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using System.Collections.Generic;

namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    public sealed class VersionOneMigrator_EquipmentModuleStateOldFormatter : IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.EquipmentModuleStateOld>
    {

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.EquipmentModuleStateOld value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // A null state becomes one nil byte, and the method returns 1.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The fixarray header holds 4 elements. This count must match the four writes below
            // and the four cases in Deserialize.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 4);
            // Equips is a dictionary from EquipType to item. The resolver's Dictionary formatter
            // writes it as one element, map entries included.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.EquipType, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem>>(formatterResolver).Serialize(ref bytes, offset, value.Equips, formatterResolver);
            // MainWeapon and FastUsagSlot use the same item formatter, and they are told apart
            // only by their positions, 1 and 2.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem>(formatterResolver).Serialize(ref bytes, offset, value.MainWeapon, formatterResolver);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem>(formatterResolver).Serialize(ref bytes, offset, value.FastUsagSlot, formatterResolver);
            // BugSlot is a string at index 3, encoded by the resolver's string formatter.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.BugSlot, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.EquipmentModuleStateOld Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // Nil input returns null and consumes its one byte.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // Each local starts as null, so a missing element leaves the matching property null in
            // the result.
            global::System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.EquipType, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem> __Equips__ = default(global::System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.EquipType, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem>);
            global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem __MainWeapon__ = default(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem);
            global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem __FastUsagSlot__ = default(global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem);
            string __BugSlot__ = default(string);

            // offset advances by each element's readSize. A wrong size from a nested formatter
            // would misplace every later element.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        // The Dictionary formatter reports the size of the whole map through
                        // readSize.
                        __Equips__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.EquipType, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        // The item formatter is fetched from the resolver for each element, and it
                        // may return null for a nil item.
                        __MainWeapon__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 2:
                        __FastUsagSlot__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 3:
                        // The string formatter reads BugSlot, and a nil string gives null.
                        __BugSlot__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Elements past index 3 are skipped without being decoded.
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The reported size spans the header and every element, including nested structures.
            readSize = offset - startOffset;
            // The result is built only after the loop, so a failure partway through the array
            // returns no partial object.
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.EquipmentModuleStateOld();
            ____result.Equips = __Equips__;
            ____result.MainWeapon = __MainWeapon__;
            ____result.FastUsagSlot = __FastUsagSlot__;
            ____result.BugSlot = __BugSlot__;
            return ____result;
        }
    }
}
