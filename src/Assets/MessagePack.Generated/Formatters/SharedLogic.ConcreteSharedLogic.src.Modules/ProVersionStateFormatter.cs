/*
 * Serializes ProVersionState as a one-element MessagePack array holding the StartGiftSended flag,
 * and reads it back by position. A non-null value is always two bytes, a header and a boolean.
 * Extra elements are skipped, and an empty array yields false.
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

    public sealed class ProVersionStateFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionState>
    {
        public ProVersionStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // Null becomes a single nil byte, which Deserialize turns back into null.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The one-byte header with count 1 is followed by one boolean byte, so this path
            // always returns 2.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.StartGiftSended);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // This stays false if the array has no elements.
            bool __StartGiftSended__ = default(bool);

            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        // A boolean occupies one byte, so readSize becomes 1 here.
                        __StartGiftSended__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    default:
                        // Any element after index 0 is stepped over.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The reported size covers the header and every element, including skipped ones.
            readSize = offset - startOffset;

            // The object is created after reading, and the flag is then assigned through its
            // setter.
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionState();
            ____result.StartGiftSended = __StartGiftSended__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
