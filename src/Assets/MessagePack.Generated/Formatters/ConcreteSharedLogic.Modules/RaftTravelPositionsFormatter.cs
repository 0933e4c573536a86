/*
 * Writes a RaftTravelPositions as a MessagePack array of four elements and reads it back by
 * position, not by field name. Index 0 is From, 1 is To, 2 is StartTime and 3 is IsFastTravel.
 * Serialize and Deserialize must keep this order, because moving or inserting a field shifts every
 * later index and misreads data already stored. Both methods give the number of bytes the value
 * covers, and an enclosing formatter uses that count to step to its next value.
 */
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using global::MessagePack;
    using global::ConcreteSharedLogic.Modules;

    public sealed class RaftTravelPositionsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.RaftTravelPositions>
    {
        public RaftTravelPositionsFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.RaftTravelPositions value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // A null value becomes a single nil byte, which Deserialize turns back into null.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The header declares four elements, so exactly four writes must follow, in the order
            // Deserialize reads them.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 4);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.From, formatterResolver);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.To, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.StartTime);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsFastTravel);
            // The result counts the header and all four elements, not only the last write.
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.RaftTravelPositions Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // A nil value takes one byte, so readSize is 1.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            string __From__ = default(string);
            string __To__ = default(string);
            long __StartTime__ = default(long);
            bool __IsFastTravel__ = default(bool);

            // Each step reads element i at the current offset, and then the increment adds the
            // readSize that read set. Every case must set readSize, or the next element is read
            // from the wrong place.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __From__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __To__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 2:
                        __StartTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 3:
                        __IsFastTravel__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    // An index past 3 is skipped whole. A shorter array leaves the missing fields
                    // at their defaults: a two-element array gives StartTime 0 and IsFastTravel
                    // false.
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // readSize now reports the bytes of the whole value rather than of its last element.
            readSize = offset - startOffset;

            var ____result = new global::ConcreteSharedLogic.Modules.RaftTravelPositions();
            ____result.From = __From__;
            ____result.To = __To__;
            ____result.StartTime = __StartTime__;
            ____result.IsFastTravel = __IsFastTravel__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
