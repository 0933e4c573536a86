/*
 * Maps a SpecialOffer to a seven-element MessagePack array and back by index: OfferId, StartTime,
 * lifeTime, IsActiveOffer, BuyCounter, IsOfferShowed, StartDelayTime. The slot order in Serialize
 * and the case numbers in Deserialize form one layout, and changing either alone misreads stored
 * offers. Deserialize accepts shorter or longer arrays, filling what is present and defaulting the
 * rest. Both methods report byte counts so a caller can chain this value with others in one
 * buffer.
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

    public sealed class SpecialOfferFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.SpecialOffer>
    {
        public SpecialOfferFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.SpecialOffer value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // Null is written as a single nil byte.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // Seven elements follow; the count and the order of writes below must agree.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 7);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.OfferId, formatterResolver);
            // StartTime, lifeTime and StartDelayTime are written as longs, BuyCounter as an int
            // and the flags as booleans. Deserialize reads each slot with the same kind.
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.StartTime);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.lifeTime);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsActiveOffer);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.BuyCounter);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsOfferShowed);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.StartDelayTime);
            // The size includes the array header.
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.SpecialOffer Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // A nil marker is one byte and gives a null offer.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            string __OfferId__ = default(string);
            long __StartTime__ = default(long);
            long __lifeTime__ = default(long);
            bool __IsActiveOffer__ = default(bool);
            int __BuyCounter__ = default(int);
            bool __IsOfferShowed__ = default(bool);
            long __StartDelayTime__ = default(long);

            // After each case, offset moves forward by the readSize that case set.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __OfferId__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __StartTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 2:
                        __lifeTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 3:
                        __IsActiveOffer__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    // BuyCounter is read as an int into slot 4; reading it as a long or a byte
                    // would not match how Serialize wrote it.
                    case 4:
                        __BuyCounter__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 5:
                        __IsOfferShowed__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    case 6:
                        __StartDelayTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    // Indices beyond 6 are skipped. An array of five elements leaves IsOfferShowed
                    // false and StartDelayTime 0.
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Reports the whole array's size, not only its last element's.
            readSize = offset - startOffset;

            var ____result = new global::ConcreteSharedLogic.Modules.SpecialOffer();
            ____result.OfferId = __OfferId__;
            ____result.StartTime = __StartTime__;
            ____result.lifeTime = __lifeTime__;
            ____result.IsActiveOffer = __IsActiveOffer__;
            ____result.BuyCounter = __BuyCounter__;
            ____result.IsOfferShowed = __IsOfferShowed__;
            ____result.StartDelayTime = __StartDelayTime__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
