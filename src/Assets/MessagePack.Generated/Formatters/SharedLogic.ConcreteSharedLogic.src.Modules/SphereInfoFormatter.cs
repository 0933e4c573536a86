/*
 * Converts a SphereInfo to and from MessagePack bytes as a two-element array, with Seed at
 * position 0 and IslandObjects at position 1. Serialize writes into the caller's buffer starting
 * at offset and returns the number of bytes it added. Deserialize reads from offset and reports
 * the bytes it consumed through readSize. The island object array goes through whichever formatter
 * the resolver supplies for IslandObject[]. Fields are matched by position, not by name, so
 * reordering them on either side breaks existing data.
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

    public sealed class SphereInfoFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SphereInfo>
    {
        public SphereInfoFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.SphereInfo value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // A null SphereInfo is written as the single nil byte and returns 1, which Deserialize
            // turns back into null.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The fixed-array header form holds counts up to 15 in one byte; 2 fits.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Seed);
            // How a null or empty IslandObjects array is encoded is left to the resolver's
            // formatter for IslandObject[].
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject[]>(formatterResolver).Serialize(ref bytes, offset, value.IslandObjects, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.SphereInfo Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // Nil takes exactly one byte, so the caller advances by 1.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            int __Seed__ = default(int);
            global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject[] __IslandObjects__ = default(global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject[]);

            // The loop adds each branch's readSize to offset, so every branch must set readSize to
            // the length of the element it read.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __Seed__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 1:
                        __IslandObjects__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject[]>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    // Elements past index 1 are skipped whole: a 3-element array yields Seed and
                    // IslandObjects and ignores the third. A shorter array leaves the missing
                    // fields at 0 or null.
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Replaces the last element's size with the total span from the array header to the
            // end, which is what the caller adds to its own offset.
            readSize = offset - startOffset;

            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.SphereInfo();
            ____result.Seed = __Seed__;
            ____result.IslandObjects = __IslandObjects__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
