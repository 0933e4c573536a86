/*
 * Converts EnergyOld to and from a six-element MessagePack array in a fixed order: CurrentEnergy,
 * MaxEnergy, TimeToGetEnergy, StartEnergyRefreshTime, EnergyRewardTimerStart, EnergyRewardCount.
 * Serialize appends the elements at offset and returns the bytes written. Deserialize matches each
 * element by its array index and gathers the values in locals. It builds the EnergyOld only after
 * the whole array is read. Element positions are the contract between the two methods, so
 * reordering any field in one method requires the same change in the other.
 */
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData;

namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    public sealed class EnergyOldFormatter : IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.EnergyOld>
    {

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.EnergyOld value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // A null object becomes a single nil byte and returns 1.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The one-byte fixarray header declares 6 elements, one for each write below. Adding a
            // field means changing this count as well.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 6);
            // The two counts are written as 32-bit integers. Deserialize reads them back with
            // ReadInt32 at indices 0 and 1.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.CurrentEnergy);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.MaxEnergy);
            // The three time-related values are written as 64-bit integers at indices 2 to 4.
            // Deserialize must read them back with ReadInt64.
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.TimeToGetEnergy);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.StartEnergyRefreshTime);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.EnergyRewardTimerStart);
            // EnergyRewardCount is the last element, at index 5.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.EnergyRewardCount);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.EnergyOld Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // Nil input returns null after consuming its one byte.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // length is the element count taken from the header. It may differ from 6, and the
            // loop below handles both shorter and longer arrays.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // The locals start at their defaults, so any element the array lacks stays 0. For
            // example, a 4-element array leaves EnergyRewardTimerStart and EnergyRewardCount at 0.
            int __CurrentEnergy__ = default(int);
            int __MaxEnergy__ = default(int);
            long __TimeToGetEnergy__ = default(long);
            long __StartEnergyRefreshTime__ = default(long);
            long __EnergyRewardTimerStart__ = default(long);
            int __EnergyRewardCount__ = default(int);

            // The loop adds each element's readSize to offset, so every case must set readSize.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __CurrentEnergy__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 1:
                        __MaxEnergy__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 2:
                        __TimeToGetEnergy__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 3:
                        __StartEnergyRefreshTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 4:
                        __EnergyRewardTimerStart__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 5:
                        __EnergyRewardCount__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    default:
                        // Elements at index 6 or later are skipped with ReadNextBlock, which
                        // returns their full encoded size.
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The reported size covers the header and all elements, read or skipped.
            readSize = offset - startOffset;
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.EnergyOld();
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
