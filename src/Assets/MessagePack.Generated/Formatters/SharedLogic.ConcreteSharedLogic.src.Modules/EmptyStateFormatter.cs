/*
 * Encodes an EmptyState as a MessagePack array with no elements and decodes it by skipping
 * whatever elements the array holds. A non-null value takes one byte for the header, and a null
 * value takes one nil byte. Because the reader accepts an array of any length, it can also read
 * data that carries fields this type does not have.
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

    public sealed class EmptyStateFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.EmptyState>
    {
        public EmptyStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.EmptyState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // A fixed-array header with count 0 is a single byte, so a non-null value always
            // reports 1 byte written.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 0);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.EmptyState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // Each pass moves offset forward by the readSize set inside the switch, so every
            // branch must set it or the loop would read the same bytes again.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    default:
                        // Skips one whole value, including any nested arrays or maps, and returns
                        // how many bytes it took.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Replaces the header size with the total bytes consumed, which the caller uses to
            // step past this value.
            readSize = offset - startOffset;

            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.EmptyState();
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
