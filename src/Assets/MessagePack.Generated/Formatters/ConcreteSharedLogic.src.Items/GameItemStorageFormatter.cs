/*
 * Serializes a GameItemStorage as a two-element MessagePack array, with Stacks at index 0 and
 * MaxCapacity at index 1, and reads it back by those indices. The Stacks list goes through the
 * resolver's formatter for a list of GameItemsStack, so every stack is written inside that one
 * element. Deserialize skips extra elements and defaults missing ones. The byte count that both
 * methods report lets a containing value, such as a PlayInventoryInfo, continue past the storage.
 */
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Formatters.ConcreteSharedLogic.src.Items
{
    using global::MessagePack;
    using global::ConcreteSharedLogic.src.Items;

    public sealed class GameItemStorageFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.src.Items.GameItemStorage>
    {
        public GameItemStorageFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.src.Items.GameItemStorage value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // Null becomes one nil byte and reads back as null.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The header announces two elements, written in the order below.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            // GetFormatterWithVerify fails if the resolver cannot supply a formatter for the stack
            // list.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack>>(formatterResolver).Serialize(ref bytes, offset, value.Stacks, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.MaxCapacity);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.src.Items.GameItemStorage Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // A nil marker is one byte and gives null.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack> __Stacks__ = default(global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack>);
            int __MaxCapacity__ = default(int);

            // offset advances by the size of each element read, the whole list counting as one
            // element.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __Stacks__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __MaxCapacity__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    // Extra elements are skipped. An empty array yields Stacks null and
                    // MaxCapacity 0.
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Size of the full storage value, header included.
            readSize = offset - startOffset;

            var ____result = new global::ConcreteSharedLogic.src.Items.GameItemStorage();
            ____result.Stacks = __Stacks__;
            ____result.MaxCapacity = __MaxCapacity__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
