/*
 * Converts CmdResponse to and from a six-element MessagePack array in the order Time, Token,
 * Version, Command, Status, Data. Serialize always writes all six elements, with no nil form, and
 * returns the byte count. Deserialize throws on a nil marker, reads the elements by array index,
 * and reports the bytes consumed. The two enums, the token string and the data bytes are encoded
 * by formatters from the resolver, so their wire form depends on that resolver.
 */
using System;
using MessagePack;
using Networking;

namespace MessagePack.Formatters.Networking
{
    public sealed class CmdResponseFormatter : IMessagePackFormatter<global::Networking.CmdResponse>
    {

        public int Serialize(ref byte[] bytes, int offset, global::Networking.CmdResponse value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // No null check is made, so every call writes a header plus six elements.
            var startOffset = offset;
            // The one-byte fixarray header declares 6 elements. Adding a field means changing this
            // count and Deserialize together.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 6);
            // Time is written as a 64-bit integer at index 0.
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.Time);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.Token, formatterResolver);
            // Version is a signed 16-bit integer at index 2. Deserialize reads it back with
            // ReadInt16.
            offset += global::MessagePack.MessagePackBinary.WriteInt16(ref bytes, offset, value.Version);
            // Command and Status are enums, so the resolver's enum formatters choose how they are
            // encoded.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Networking.CommandsCodes>(formatterResolver).Serialize(ref bytes, offset, value.Command, formatterResolver);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Networking.ResponseStatus>(formatterResolver).Serialize(ref bytes, offset, value.Status, formatterResolver);
            // Data is the payload byte array at index 5. It is passed through without being
            // interpreted.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<byte[]>(formatterResolver).Serialize(ref bytes, offset, value.Data, formatterResolver);
            return offset - startOffset;
        }

        public global::Networking.CmdResponse Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // A nil marker is rejected with InvalidOperationException, so a response is never
            // returned for nil input.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            long __Time__ = default(long);
            string __Token__ = default(string);
            Int16 __Version__ = default(Int16);
            global::Networking.CommandsCodes __Command__ = default(global::Networking.CommandsCodes);
            global::Networking.ResponseStatus __Status__ = default(global::Networking.ResponseStatus);
            byte[] __Data__ = default(byte[]);

            // The loop increment adds each element's readSize, keeping offset on element
            // boundaries.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __Time__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 1:
                        __Token__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 2:
                        // The encoded integer must fit in 16 bits for ReadInt16 to accept it.
                        __Version__ = global::MessagePack.MessagePackBinary.ReadInt16(bytes, offset, out readSize);
                        break;
                    case 3:
                        // A missing element leaves Command at the enum's default value.
                        __Command__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Networking.CommandsCodes>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 4:
                        __Status__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Networking.ResponseStatus>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 5:
                        __Data__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<byte[]>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Elements past index 5 are skipped whole.
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The total consumed covers the header and every element, skipped ones included.
            readSize = offset - startOffset;
            var ____result = new global::Networking.CmdResponse();
            ____result.Time = __Time__;
            ____result.Token = __Token__;
            ____result.Version = __Version__;
            ____result.Command = __Command__;
            ____result.Status = __Status__;
            ____result.Data = __Data__;
            return ____result;
        }
    }
}
