/*
 * Converts a DropState, an int Seed and an unsigned 64-bit Step, to and from a two-element
 * MessagePack array. A null value maps to nil and back. Otherwise Serialize writes Seed then Step,
 * and Deserialize reads them by index into locals before creating the object.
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

    public sealed class DropStateFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.DropState>
    {
        public DropStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.DropState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Seed);
            // Step is written as unsigned 64-bit and read back with the matching ReadUInt64, so
            // its full range is kept.
            offset += global::MessagePack.MessagePackBinary.WriteUInt64(ref bytes, offset, value.Step);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.DropState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // The count decides how many elements are read. For example, a one-element array
            // leaves Step at 0.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // Both start at zero, which is also the result for any element the data lacks.
            int __Seed__ = default(int);
            ulong __Step__ = default(ulong);

            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __Seed__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 1:
                        __Step__ = global::MessagePack.MessagePackBinary.ReadUInt64(bytes, offset, out readSize);
                        break;
                    default:
                        // Indexes past 1 are skipped.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Total bytes from the header through the last element.
            readSize = offset - startOffset;

            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.DropState();
            ____result.Seed = __Seed__;
            ____result.Step = __Step__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
