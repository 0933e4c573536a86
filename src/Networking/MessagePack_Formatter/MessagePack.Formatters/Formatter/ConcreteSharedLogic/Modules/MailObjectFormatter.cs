/*
 * Converts MailObject objects to and from MessagePack as a six-element array. The slots are, in
 * order: ItemId as a string, Count through the resolver's SafeInt formatter, StartTime and
 * lifeTime as 64-bit integers, then IsFromShop and IsLootBox as booleans. Serialize writes them in
 * that index order and returns the bytes written. Deserialize reads them back by position into
 * locals, then sets them on a new MailObject. A null object is stored as nil and read back as
 * null.
 */
using System;
using MessagePack;
using ConcreteSharedLogic.Modules;
using SharedLogic;

namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using System;
    using MessagePack;

    public sealed class MailObjectFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.MailObject>
    {
        

        public MailObjectFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.MailObject value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // There are six slots, indices 0 to 5; keep this count equal to the number of writes
            // below.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 6);
            // ItemId goes through the resolver's string formatter, so a null string is handled
            // there rather than here.
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.ItemId, formatterResolver);
            offset += formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeInt>().Serialize(ref bytes, offset, value.Count, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.StartTime);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.lifeTime);
            // The booleans take the last two positions. New members belong after index 5, because
            // readers of this layout skip extra positions and a shorter array leaves the missing
            // members at their defaults.
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsFromShop);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsLootBox);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.MailObject Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // One byte of nil is consumed.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            string __ItemId__ = default(string);
            global::SharedLogic.SafeInt __Count__ = default(global::SharedLogic.SafeInt);
            long __StartTime__ = default(long);
            long __lifeTime__ = default(long);
            bool __IsFromShop__ = default(bool);
            bool __IsLootBox__ = default(bool);

            // Case numbers are array positions. A three-element array sets ItemId, Count and
            // StartTime, leaving lifeTime at 0 and both flags false.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __ItemId__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    case 1:
                        __Count__ = formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeInt>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    case 2:
                        __StartTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        continue;
                    case 3:
                        __lifeTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        continue;
                    case 4:
                        __IsFromShop__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        continue;
                    case 5:
                        __IsLootBox__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        continue;
                    default:
                        // Positions beyond 5 are skipped.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // readSize is the span from the header to the end of the last element.
            readSize = offset - startOffset;

            // MailObject needs a public parameterless constructor and settable members, lifeTime
            // included, for these assignments.
            var ____result = new global::ConcreteSharedLogic.Modules.MailObject();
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
