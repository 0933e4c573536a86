/*
 * Converts VersionOneMigrator.WithDurabilitySerializedItem, an item record with Id, Durability and
 * SafeCount, to and from a three-element MessagePack array. Serialize writes nil for null, or the
 * header followed by the three values in index order. Deserialize reads an array of any length,
 * mapping index 0 to Id, 1 to Durability and 2 to SafeCount, and skips anything beyond. It builds
 * the object only after the whole array is read. Previously written bytes depend on this index
 * order, so reordering or inserting fields would misread them.
 */
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    using global::MessagePack;
    using global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData;

    public sealed class VersionOneMigrator_WithDurabilitySerializedItemFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem>
    {
        public VersionOneMigrator_WithDurabilitySerializedItemFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 3);
            // Id is written through the resolver's string formatter, so a null Id is stored as
            // nil.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.Id, formatterResolver);
            // Durability always occupies element 1, even when it is 0.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Durability);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.SafeByte>(formatterResolver).Serialize(ref bytes, offset, value.SafeCount, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // The element count comes from the data, not from the expected three, so both shorter
            // and longer arrays decode.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            string __Id__ = default(string);
            int __Durability__ = default(int);
            global::SharedLogic.SafeByte __SafeCount__ = default(global::SharedLogic.SafeByte);

            // For example, a two-element array sets Id and Durability and leaves SafeCount at its
            // default, while a four-element array has element 3 skipped.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        // A nil string decodes back to a null Id.
                        __Id__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __Durability__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 2:
                        __SafeCount__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.SafeByte>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // readSize becomes the total span from the array header to the end of the last
            // element.
            readSize = offset - startOffset;

            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.VersionOneMigrator.WithDurabilitySerializedItem();
            ____result.Id = __Id__;
            ____result.Durability = __Durability__;
            ____result.SafeCount = __SafeCount__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
