/*
 * Converts a CryptoData to and from MessagePack bytes as a three-element array: Data, Order, then
 * Hash. Both byte arrays go through the resolver's byte[] formatter, and Hash is a plain Int32.
 * The object's own hooks bracket the conversion. OnBeforeSerialize runs before any bytes are
 * written, and OnAfterDeserialize runs once all three fields have been assigned. Unknown trailing
 * elements are skipped, and missing ones stay null or 0.
 */
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Formatters.SharedLogic
{
    using global::MessagePack;
    using global::SharedLogic;

    public sealed class CryptoDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.CryptoData>
    {
        public CryptoDataFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.CryptoData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // For null the hook is never called; only the one nil byte is written.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            // Runs before any field is read, so the values written are the ones this hook leaves
            // behind.
            value.OnBeforeSerialize();
            var startOffset = offset;
            // Three elements fit the one-byte fixed-array header. The order below must match the
            // case numbers in Deserialize.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 3);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<byte[]>(formatterResolver).Serialize(ref bytes, offset, value.Data, formatterResolver);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<byte[]>(formatterResolver).Serialize(ref bytes, offset, value.Order, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Hash);
            return offset - startOffset;
        }

        public global::SharedLogic.CryptoData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // Nil is one byte, and no CryptoData is created, so OnAfterDeserialize does not
                // run.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            byte[] __Data__ = default(byte[]);
            byte[] __Order__ = default(byte[]);
            int __Hash__ = default(int);

            // Each case sets readSize to the size of the element it consumed, and the loop adds it
            // to offset.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __Data__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<byte[]>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __Order__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<byte[]>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 2:
                        __Hash__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    default:
                        // An array longer than three has its extra elements skipped whole.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Turns readSize into the total bytes consumed, counting the array header.
            readSize = offset - startOffset;

            var ____result = new global::SharedLogic.CryptoData();
            ____result.Data = __Data__;
            ____result.Order = __Order__;
            ____result.Hash = __Hash__;
            // Called only after Data, Order and Hash are all set, so the hook sees the final
            // decoded values.
            ____result.OnAfterDeserialize();
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
