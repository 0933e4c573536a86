/*
 * Writes a PlayInventoryInfo as a MessagePack array whose single element is its Items storage, and
 * reads it back the same way. Items is handed to the resolver's GameItemStorage formatter, so the
 * storage's own layout of stacks and capacity sits nested inside this one element. Deserialize
 * tolerates extra elements by skipping them and leaves Items null if the array is empty.
 */
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Formatters.ConcreteSharedLogic.src.Modules
{
    using global::MessagePack;
    using global::ConcreteSharedLogic.src.Modules;

    public sealed class PlayInventoryInfoFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.src.Modules.PlayInventoryInfo>
    {
        public PlayInventoryInfoFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.src.Modules.PlayInventoryInfo value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // A null info is one nil byte.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // One element, Items, at index 0.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // The resolver's GameItemStorage formatter writes the nested storage. If that
            // formatter is GameItemStorageFormatter, a null Items is written as nil and read back
            // as null.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ConcreteSharedLogic.src.Items.GameItemStorage>(formatterResolver).Serialize(ref bytes, offset, value.Items, formatterResolver);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.src.Modules.PlayInventoryInfo Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // One-byte nil, read as null.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::ConcreteSharedLogic.src.Items.GameItemStorage __Items__ = default(global::ConcreteSharedLogic.src.Items.GameItemStorage);

            // Each pass adds the element's size, so the nested storage is passed over in one step.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __Items__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ConcreteSharedLogic.src.Items.GameItemStorage>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    // Anything after index 0 is stepped over; an empty array leaves Items null.
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Bytes of the entire info value.
            readSize = offset - startOffset;

            var ____result = new global::ConcreteSharedLogic.src.Modules.PlayInventoryInfo();
            ____result.Items = __Items__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
