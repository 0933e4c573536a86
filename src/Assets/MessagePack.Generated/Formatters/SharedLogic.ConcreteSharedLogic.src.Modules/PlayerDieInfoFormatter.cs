/*
 * Writes a PlayerDieInfo as a five-element MessagePack array in the order IslandName, DieCoords,
 * InventoryId, TimeStamp, NotFinished, and rebuilds it from the same positions. IslandName and
 * DieCoords are passed to formatters from the resolver, and the integers and the boolean are
 * written directly in compact MessagePack form. The write order in Serialize and the case numbers
 * in Deserialize together define the layout and must change together.
 */
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules
{
    using global::MessagePack;
    using global::SharedLogic.ConcreteSharedLogic.src.Modules;

    public sealed class PlayerDieInfoFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.PlayerDieInfo>
    {
        public PlayerDieInfoFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.PlayerDieInfo value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // A null PlayerDieInfo costs one nil byte.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The header count must match the five writes that follow. Counts above 15 would not
            // fit this one-byte header.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 5);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.IslandName, formatterResolver);
            // DieCoords is written inline as a nested value through the resolver's SharedVector3
            // formatter, and a null vector becomes nil.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3>(formatterResolver).Serialize(ref bytes, offset, value.DieCoords, formatterResolver);
            // The shortest integer form is used, so an InventoryId of 3 takes one byte and 70000
            // takes five.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.InventoryId);
            // WriteInt64 is also compact: a TimeStamp of 0 takes one byte, and a value above the
            // 32-bit unsigned range takes nine.
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.TimeStamp);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.NotFinished);
            // The result is the header byte plus the size each field reported.
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.PlayerDieInfo Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // length may be smaller or larger than 5. The loop below handles both cases.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // These defaults survive for positions the array does not reach: a null IslandName and
            // DieCoords, 0 for both integers and false for NotFinished.
            string __IslandName__ = default(string);
            global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3 __DieCoords__ = default(global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3);
            int __InventoryId__ = default(int);
            long __TimeStamp__ = default(long);
            bool __NotFinished__ = default(bool);

            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                // Fields are matched purely by position, so element 3 is always read as the 64-bit
                // TimeStamp.
                switch (key)
                {
                    case 0:
                        __IslandName__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __DieCoords__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 2:
                        __InventoryId__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 3:
                        // ReadInt64 reports the actual encoded size in readSize, whichever integer
                        // form was written.
                        __TimeStamp__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 4:
                        __NotFinished__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    default:
                        // Trailing unknown elements are skipped whole.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // readSize ends as the total bytes consumed, so the caller can continue after this
            // value.
            readSize = offset - startOffset;

            // The object is built only after the loop, and its setters receive the collected
            // values.
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.PlayerDieInfo();
            ____result.IslandName = __IslandName__;
            ____result.DieCoords = __DieCoords__;
            ____result.InventoryId = __InventoryId__;
            ____result.TimeStamp = __TimeStamp__;
            ____result.NotFinished = __NotFinished__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
