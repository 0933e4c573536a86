/*
 * Converts a SafeByte to and from MessagePack bytes as a one-element array that holds its Crypto
 * field. The CryptoData inside is written and read by whatever formatter the resolver returns for
 * CryptoData. If that is CryptoDataFormatter, its before- and after-hooks run as part of this
 * call. A null SafeByte becomes nil and back.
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

    public sealed class SafeByteFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.SafeByte>
    {
        public SafeByteFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.SafeByte value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // A null SafeByte is a single nil byte; a non-null SafeByte with null Crypto is
                // left to the CryptoData formatter.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // One element fits the one-byte fixed-array header.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.CryptoData>(formatterResolver).Serialize(ref bytes, offset, value.Crypto, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.SafeByte Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // Nil is exactly one byte.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::SharedLogic.CryptoData __Crypto__ = default(global::SharedLogic.CryptoData);

            // Position 0 is Crypto. Any further elements fall to the default branch and are
            // skipped.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __Crypto__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.CryptoData>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Reports the whole span read, from the array header to the last element.
            readSize = offset - startOffset;

            var ____result = new global::SharedLogic.SafeByte();
            // Crypto stays null when the array is empty.
            ____result.Crypto = __Crypto__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
