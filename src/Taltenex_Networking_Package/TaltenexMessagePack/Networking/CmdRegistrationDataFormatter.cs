/*
 * Converts CmdRegistrationData to and from a three-element MessagePack array holding UserDataType,
 * UserGuid and UserDataString. Serialize has no nil form and always writes all three elements.
 * Deserialize rejects a nil marker with an exception, reads the elements by position into locals,
 * and reports the total bytes consumed.
 */
using System;
using MessagePack;
using Networking;

namespace MessagePack.Formatters.Networking
{
    public sealed class CmdRegistrationDataFormatter : IMessagePackFormatter<global::Networking.CmdRegistrationData>
    {

        public int Serialize(ref byte[] bytes, int offset, global::Networking.CmdRegistrationData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // No null check is made, so the output is always the header plus three elements.
            var startOffset = offset;
            // The one-byte fixarray header for 3 elements must match the writes below and the
            // cases in Deserialize.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 3);
            // UserDataType is a single byte value. Deserialize reads it back with ReadByte at
            // index 0.
            offset += global::MessagePack.MessagePackBinary.WriteByte(ref bytes, offset, value.UserDataType);
            // Both strings go through the resolver's string formatter, which decides how a null
            // string is encoded.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.UserGuid, formatterResolver);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.UserDataString, formatterResolver);
            return offset - startOffset;
        }

        public global::Networking.CmdRegistrationData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // A nil marker is rejected with InvalidOperationException rather than mapped to a
            // default object.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            byte __UserDataType__ = default(byte);
            string __UserGuid__ = default(string);
            string __UserDataString__ = default(string);

            // Each case sets readSize, and the increment adds it to offset.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        // The encoded integer must fit in a byte for ReadByte to accept it.
                        __UserDataType__ = global::MessagePack.MessagePackBinary.ReadByte(bytes, offset, out readSize);
                        break;
                    case 1:
                        __UserGuid__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 2:
                        __UserDataString__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Extra elements past index 2 are skipped. A short array leaves the
                        // missing strings null.
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The reported size spans the header and every element.
            readSize = offset - startOffset;
            var ____result = new global::Networking.CmdRegistrationData();
            ____result.UserDataType = __UserDataType__;
            ____result.UserGuid = __UserGuid__;
            ____result.UserDataString = __UserDataString__;
            return ____result;
        }
    }
}
