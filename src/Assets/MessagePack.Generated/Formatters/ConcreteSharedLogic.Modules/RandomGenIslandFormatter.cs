/*
 * Turns a RandomGenIsland into a six-element MessagePack array and back, matching fields to slots
 * by position: Name, LifeTime, StartTime, IsActive, RefreshTimer, ForceDeactivate. Deserialize
 * accepts arrays of any length. It fills the slots it knows, skips extra ones and leaves absent
 * ones at their defaults, so stored data keeps loading as long as the existing order is kept and
 * new fields go at the end. Each method reports its total byte count so that an outer formatter,
 * such as one for a dictionary of these islands, can move on.
 */
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using global::MessagePack;
    using global::ConcreteSharedLogic.Modules;

    public sealed class RandomGenIslandFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.RandomGenIsland>
    {
        public RandomGenIslandFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.RandomGenIsland value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // Null is stored as nil and comes back as null.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The count 6 must match the number of writes below. Their order fixes the indices
            // that the switch in Deserialize uses.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 6);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.Name, formatterResolver);
            // LifeTime is written as an int, while StartTime and RefreshTimer are written as
            // longs. Each case in Deserialize must use the reader that matches its slot.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.LifeTime);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.StartTime);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsActive);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.RefreshTimer);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.ForceDeactivate);
            // Bytes written from startOffset, header included.
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.RandomGenIsland Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // The nil marker is one byte long.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            string __Name__ = default(string);
            int __LifeTime__ = default(int);
            long __StartTime__ = default(long);
            bool __IsActive__ = default(bool);
            long __RefreshTimer__ = default(long);
            bool __ForceDeactivate__ = default(bool);

            // The increment adds the size the current case stored in readSize, which moves offset
            // to the next slot.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __Name__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __LifeTime__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 2:
                        __StartTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 3:
                        __IsActive__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    case 4:
                        __RefreshTimer__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 5:
                        __ForceDeactivate__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    // Slots past 5 are stepped over with ReadNextBlock. An array holding only the
                    // first four slots gives RefreshTimer 0 and ForceDeactivate false.
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Replaces the last element's size with the size of the whole array.
            readSize = offset - startOffset;

            var ____result = new global::ConcreteSharedLogic.Modules.RandomGenIsland();
            ____result.Name = __Name__;
            ____result.LifeTime = __LifeTime__;
            ____result.StartTime = __StartTime__;
            ____result.IsActive = __IsActive__;
            ____result.RefreshTimer = __RefreshTimer__;
            ____result.ForceDeactivate = __ForceDeactivate__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
