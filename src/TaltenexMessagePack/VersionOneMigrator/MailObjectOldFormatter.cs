/*
 * Converts MailObjectOld to and from a six-element MessagePack array in the order ItemId, Count,
 * StartTime, lifeTime, IsFromShop, IsLootBox. Serialize writes these at offset and returns the
 * byte count. Deserialize reads them by array index into locals, then copies them into a new
 * MailObjectOld. It reports the bytes consumed so that an enclosing formatter, such as one for a
 * list of these objects, can move on to the next item.
 */
using System;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData;

namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    public sealed class MailObjectOldFormatter : IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOld>
    {

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOld value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // Null becomes one nil byte, and the method returns 1.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The fixarray header holds 6 elements. This count must match the six writes below and
            // the cases in Deserialize.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 6);
            // ItemId goes through the resolver's string formatter, which also decides how a null
            // string is encoded.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.ItemId, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Count);
            // Both time values are written as 64-bit integers, at indices 2 and 3.
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.StartTime);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.lifeTime);
            // The two flags are MessagePack booleans at indices 4 and 5.
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsFromShop);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsLootBox);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOld Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // Nil returns null, and readSize is 1 for the single nil byte.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // Missing trailing elements leave these defaults. For example, a 4-element array gives
            // false for both flags.
            string __ItemId__ = default(string);
            int __Count__ = default(int);
            long __StartTime__ = default(long);
            long __lifeTime__ = default(long);
            bool __IsFromShop__ = default(bool);
            bool __IsLootBox__ = default(bool);

            // Each case sets readSize, and the increment adds it to offset to reach the next
            // element.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        // ItemId is null if the encoded string is nil, or if the array has no
                        // element 0.
                        __ItemId__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __Count__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 2:
                        __StartTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 3:
                        __lifeTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 4:
                        __IsFromShop__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    case 5:
                        __IsLootBox__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    default:
                        // Extra elements past index 5 are skipped whole.
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The size reported to the caller spans the header and every element.
            readSize = offset - startOffset;
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOld();
            ____result.ItemId = __ItemId__;
            ____result.Count = __Count__;
            ____result.StartTime = __StartTime__;
            ____result.lifeTime = __lifeTime__;
            ____result.IsFromShop = __IsFromShop__;
            ____result.IsLootBox = __IsLootBox__;
            return ____result;
        }
    }
}
