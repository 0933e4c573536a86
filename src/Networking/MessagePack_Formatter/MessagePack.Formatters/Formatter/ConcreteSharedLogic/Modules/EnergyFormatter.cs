/*
 * Converts Energy objects to and from MessagePack as a six-element array with one slot per member
 * in a fixed index order. Serialize writes nil for a null object. Otherwise it writes the header,
 * then each member at the running offset, and returns the number of bytes written. Deserialize
 * reads the slots back by position into locals and only then builds the Energy. The order of
 * writes in Serialize must therefore match the case numbers in Deserialize.
 */
using MessagePack;
using ConcreteSharedLogic.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic;

namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using MessagePack;

    public sealed class EnergyFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.Energy>
    {
        

        public EnergyFormatter()
        {
        }

        /// <summary>
        /// Returns the bytes written from offset; bytes is passed by ref because the writer may
        /// replace it with a larger buffer.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.Energy value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The one-byte fixed array header holds counts from 0 to 15, and the 6 here must equal
            // the number of writes below or readers will misalign.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 6);
            // Index 0 goes through the resolver's SafeInt formatter, and GetFormatterWithVerify
            // throws if the resolver has none.
            offset += formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeInt>().Serialize(ref bytes, offset, value.CurrentEnergy, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.MaxEnergy);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.TimeToGetEnergy);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.StartEnergyRefreshTime);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.EnergyRewardTimerStart);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.EnergyRewardCount);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.Energy Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // A nil is a single byte, so one byte is reported as consumed and null is
                // returned.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::SharedLogic.SafeInt __CurrentEnergy__ = default(global::SharedLogic.SafeInt);
            int __MaxEnergy__ = default(int);
            long __TimeToGetEnergy__ = default(long);
            long __StartEnergyRefreshTime__ = default(long);
            long __EnergyRewardTimerStart__ = default(long);
            int __EnergyRewardCount__ = default(int);

            // The array position is the key: each case sets readSize and the loop step adds it to
            // offset. A four-element array leaves EnergyRewardTimerStart and EnergyRewardCount at
            // 0.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __CurrentEnergy__ = formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeInt>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    case 1:
                        __MaxEnergy__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        continue;
                    case 2:
                        __TimeToGetEnergy__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        continue;
                    case 3:
                        __StartEnergyRefreshTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        continue;
                    case 4:
                        __EnergyRewardTimerStart__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        continue;
                    case 5:
                        __EnergyRewardCount__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        continue;
                    default:
                        // Positions past 5 are skipped as whole values, so an eight-element array
                        // still yields its first six; this break leaves only the switch, not the
                        // loop.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // readSize now covers the header and every element that was read or skipped.
            readSize = offset - startOffset;

            var ____result = new global::ConcreteSharedLogic.Modules.Energy();
            ____result.CurrentEnergy = __CurrentEnergy__;
            ____result.MaxEnergy = __MaxEnergy__;
            ____result.TimeToGetEnergy = __TimeToGetEnergy__;
            ____result.StartEnergyRefreshTime = __StartEnergyRefreshTime__;
            ____result.EnergyRewardTimerStart = __EnergyRewardTimerStart__;
            ____result.EnergyRewardCount = __EnergyRewardCount__;
            return ____result;
        }
    }
}
