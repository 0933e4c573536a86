/*
 * Converts SkillpointsStateOld to and from a one-element MessagePack array that holds its unsigned
 * Value. Serialize returns the number of bytes written at offset. Deserialize reads by element
 * position, skips any extra elements, and reports the total bytes consumed through readSize, so a
 * caller can continue reading right after the object.
 */
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData;

namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    public sealed class SkillpointsStateOldFormatter : IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.SkillpointsStateOld>
    {

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.SkillpointsStateOld value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // Null becomes one nil byte, and the method returns 1.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // This is a one-byte fixarray header. Its count of 1 must match the single write
            // below.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // Value is written as an unsigned 32-bit MessagePack integer. Deserialize reads it
            // back with ReadUInt32 at index 0.
            offset += global::MessagePack.MessagePackBinary.WriteUInt32(ref bytes, offset, value.Value);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.SkillpointsStateOld Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // Nil input yields null, and the one nil byte is consumed.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // readSize first holds only the header length, so the offset advances past the header
            // before any element is read.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            uint __Value__ = default(uint);

            // The loop increment adds the size of the element just read, so the offset stays
            // aligned on element boundaries.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __Value__ = global::MessagePack.MessagePackBinary.ReadUInt32(bytes, offset, out readSize);
                        break;
                    default:
                        // Indices from 1 upward are skipped. An empty array leaves Value at 0.
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The reported size covers the header plus all elements, including skipped ones.
            readSize = offset - startOffset;
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.SkillpointsStateOld();
            ____result.Value = __Value__;
            return ____result;
        }
    }
}
