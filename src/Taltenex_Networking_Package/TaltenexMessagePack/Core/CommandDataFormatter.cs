/*
 * Converts CommandData to and from a four-element MessagePack array in the order PlayerId,
 * CommandId, CommandNumber, Params. Unlike the save-data formatters, it has no nil form. Serialize
 * always writes the full array, and Deserialize throws on a nil marker instead of returning null.
 * Fields are matched by array index, and readSize reports the total bytes consumed.
 */
using System;
using MessagePack;
using SharedLogic.Core;

namespace MessagePack.Formatters.SharedLogic.Core
{
    public sealed class CommandDataFormatter : IMessagePackFormatter<global::SharedLogic.Core.CommandData>
    {

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.Core.CommandData value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // There is no nil branch, so the output is always a header followed by four elements.
            var startOffset = offset;
            // The one-byte fixarray header for 4 elements must match the writes below.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 4);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.PlayerId);
            // CommandId is written as an unsigned 16-bit integer. Deserialize reads it back with
            // ReadUInt16 at index 1.
            offset += global::MessagePack.MessagePackBinary.WriteUInt16(ref bytes, offset, value.CommandId);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.CommandNumber);
            // Params is an opaque byte array, encoded by the resolver's byte[] formatter. Its
            // contents are not interpreted here.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<byte[]>(formatterResolver).Serialize(ref bytes, offset, value.Params, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.Core.CommandData Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // A nil marker cannot become a CommandData here, so this throws
            // InvalidOperationException instead of returning a value.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            long __PlayerId__ = default(long);
            UInt16 __CommandId__ = default(UInt16);
            long __CommandNumber__ = default(long);
            byte[] __Params__ = default(byte[]);

            // Each case sets readSize, and the increment moves offset to the next element.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __PlayerId__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 1:
                        // The value must fit in 16 bits for ReadUInt16 to accept it.
                        __CommandId__ = global::MessagePack.MessagePackBinary.ReadUInt16(bytes, offset, out readSize);
                        break;
                    case 2:
                        __CommandNumber__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 3:
                        __Params__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<byte[]>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Elements past index 3 are skipped. Missing ones leave 0 or null.
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The total covers the header and all elements.
            readSize = offset - startOffset;
            var ____result = new global::SharedLogic.Core.CommandData();
            ____result.PlayerId = __PlayerId__;
            ____result.CommandId = __CommandId__;
            ____result.CommandNumber = __CommandNumber__;
            ____result.Params = __Params__;
            return ____result;
        }
    }
}
