/*
 * Converts SaveDeltaStruct to and from a three-element MessagePack array holding OwnHash,
 * HashAppliedTo and Data, in that order. Serialize writes from offset into a buffer that it may
 * replace through the ref parameter, and returns the number of bytes written. Deserialize reads
 * the same layout back and reports the bytes it consumed through readSize. The element index is
 * the only key, so both methods must keep the same field order.
 */
using MessagePack;
using ConcreteSharedLogic.src;

namespace MessagePack.Formatters.ConcreteSharedLogic.src
{
    public sealed class SaveDeltaStructFormatter : IMessagePackFormatter<global::ConcreteSharedLogic.src.SaveDeltaStruct>
    {
        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.src.SaveDeltaStruct value, IFormatterResolver formatterResolver)
        {
            // A null value becomes a single nil byte, so the method returns 1.
            if (value == null) return MessagePackBinary.WriteNil(ref bytes, offset);

            var startOffset = offset;
            // This fixarray header takes one byte and can hold counts only up to 15. The count of
            // 3 must match the number of element writes that follow.
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 3);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.OwnHash);
            offset += MessagePackBinary.WriteInt32(ref bytes, offset, value.HashAppliedTo);
            // Data is encoded by the byte[] formatter the resolver returns, so that formatter
            // decides how a null array is written.
            offset += FormatterResolverExtensions.GetFormatterWithVerify<byte[]>(formatterResolver).Serialize(ref bytes, offset, value.Data, formatterResolver);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.src.SaveDeltaStruct Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            // A nil marker is one byte long, so readSize is 1 and no object is built.
            if (MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }

            var startOffset = offset;
            var length = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            int ____OwnHash__ = default;
            int ____HashAppliedTo__ = default;
            byte[] ____Data__ = default;

            // Each pass adds the readSize set by the case that just ran, which moves offset to the
            // start of the next element.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                int key = i;
                switch (key)
                {
                    case 0:
                        ____OwnHash__ = MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 1:
                        ____HashAppliedTo__ = MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 2:
                        ____Data__ = FormatterResolverExtensions.GetFormatterWithVerify<byte[]>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Elements beyond index 2 are skipped whole. A 4-element array fills the
                        // three fields and skips index 3. A shorter array leaves the missing
                        // fields at their defaults.
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The total consumed is the header plus every element, skipped ones included.
            readSize = offset - startOffset;
            var ____result = new global::ConcreteSharedLogic.src.SaveDeltaStruct();
            ____result.OwnHash = ____OwnHash__;
            ____result.HashAppliedTo = ____HashAppliedTo__;
            ____result.Data = ____Data__;

            return ____result;
        }
    }
}
