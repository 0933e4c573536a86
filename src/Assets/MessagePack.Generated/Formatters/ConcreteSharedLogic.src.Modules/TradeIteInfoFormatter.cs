/*
 * Encodes a TradeIteInfo as a two-element MessagePack array of bytes, Needed at index 0 and Added
 * at index 1, and decodes it by the same indices. Both fields are bytes, so each holds 0 to 255;
 * for example Needed 5 and Added 3 travel as the array [5, 3]. Serialize reports the bytes
 * written. Deserialize reports the bytes read, skips extra elements and leaves absent ones at 0.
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

    public sealed class TradeIteInfoFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.src.Modules.TradeIteInfo>
    {
        public TradeIteInfoFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.src.Modules.TradeIteInfo value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // A null value is written as nil.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The header declares two elements, matching the two writes below.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            offset += global::MessagePack.MessagePackBinary.WriteByte(ref bytes, offset, value.Needed);
            offset += global::MessagePack.MessagePackBinary.WriteByte(ref bytes, offset, value.Added);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.src.Modules.TradeIteInfo Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // The nil marker is one byte, and the result is null.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            byte __Needed__ = default(byte);
            byte __Added__ = default(byte);

            // offset advances by the size each ReadByte reports.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __Needed__ = global::MessagePack.MessagePackBinary.ReadByte(bytes, offset, out readSize);
                        break;
                    case 1:
                        __Added__ = global::MessagePack.MessagePackBinary.ReadByte(bytes, offset, out readSize);
                        break;
                    // Extra elements are skipped. A one-element array gives Added 0.
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Total size, header included.
            readSize = offset - startOffset;

            var ____result = new global::ConcreteSharedLogic.src.Modules.TradeIteInfo();
            ____result.Needed = __Needed__;
            ____result.Added = __Added__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
