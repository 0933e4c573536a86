/*
 * Converts an ActiveCraft, a result id plus start and end timestamps, to and from a three-element
 * MessagePack array. Serialize writes the values in that order after a fixed header. Deserialize
 * reads them back by index into locals, then creates the object with its parameterless constructor
 * and assigns the properties. CraftState's formatter requests an ActiveCraft formatter from the
 * resolver for its ActiveProcess element.
 */
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules
{
    using global::MessagePack;
    using global::SharedLogic.ConcreteSharedLogic.src.Modules;

    public sealed class ActiveCraftFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActiveCraft>
    {
        public ActiveCraftFormatter()
        {
        }

        /// <summary>
        /// Returns the number of bytes appended. bytes is passed by ref because the write helpers
        /// may replace it with a larger array.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.ActiveCraft value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 3);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.ResultId, formatterResolver);
            // Both timestamps are 64-bit and are written with the same call, so they decode with
            // the matching ReadInt64 below.
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.StartTimestamp);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.EndTimestamp);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.ActiveCraft Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // A nil marker is one byte, so a null ActiveProcess inside CraftState advances
                // that formatter by one.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // The header size is reported through readSize and added to offset before the first
            // element is read.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            string __ResultId__ = default(string);
            long __StartTimestamp__ = default(long);
            long __EndTimestamp__ = default(long);

            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __ResultId__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        // Index 1 is always the start and index 2 the end. Swapping these cases
                        // without swapping the writes would exchange the two times.
                        __StartTimestamp__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 2:
                        __EndTimestamp__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Total consumed from the header through the last element, which the caller adds to
            // its own offset.
            readSize = offset - startOffset;

            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.ActiveCraft();
            ____result.ResultId = __ResultId__;
            ____result.StartTimestamp = __StartTimestamp__;
            ____result.EndTimestamp = __EndTimestamp__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
