/*
 * Converts QuestContainerObj objects to and from MessagePack as a seven-element array. The slots
 * hold QuestId as an int, five booleans (IsCompleted, IsRewardTaken, IsTracked, IsTaken, IsSeen),
 * and StartCounters, a Dictionary<int, int> written through the resolver's formatter. Serialize
 * writes them in index order; Deserialize reads them back by position and sets them on a new
 * object after the loop. The five flags sit in consecutive unnamed positions, so their order in
 * both methods is the only thing that tells them apart.
 */
using System.Collections.Generic;
using MessagePack;
using ConcreteSharedLogic.Modules;

namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using MessagePack;

    public sealed class QuestContainerObjFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.QuestContainerObj>
    {
        public QuestContainerObjFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.QuestContainerObj value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // There are seven slots, indices 0 to 6. The fixed header form fits counts up to 15,
            // so the count must stay in that range and equal the number of writes below.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 7);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.QuestId);
            // The flags occupy indices 1 to 5 in this exact order, matched by cases 1 to 5 in
            // Deserialize.
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsCompleted);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsRewardTaken);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsTracked);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsTaken);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsSeen);
            // The dictionary goes last, at index 6, and its formatter returns the size of all its
            // entries.
            offset += formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<int, int>>().Serialize(ref bytes, offset, value.StartCounters, formatterResolver);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.QuestContainerObj Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // A nil is one byte.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            int __QuestId__ = default(int);
            bool __IsCompleted__ = default(bool);
            bool __IsRewardTaken__ = default(bool);
            bool __IsTracked__ = default(bool);
            bool __IsTaken__ = default(bool);
            bool __IsSeen__ = default(bool);
            global::System.Collections.Generic.Dictionary<int, int> __StartCounters__ = default(global::System.Collections.Generic.Dictionary<int, int>);

            // Position selects the member. A two-element array sets QuestId and IsCompleted,
            // leaving the other four flags false and StartCounters null.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __QuestId__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        continue;
                    case 1:
                        __IsCompleted__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        continue;
                    case 2:
                        __IsRewardTaken__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        continue;
                    case 3:
                        __IsTracked__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        continue;
                    case 4:
                        __IsTaken__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        continue;
                    case 5:
                        __IsSeen__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        continue;
                    case 6:
                        __StartCounters__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<int, int>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        // Positions past 6 are skipped as whole values.
                        break;
                }
            }

            // readSize spans from the header through the last element read or skipped.
            readSize = offset - startOffset;

            // This requires QuestContainerObj to have a public parameterless constructor and
            // settable members.
            var ____result = new global::ConcreteSharedLogic.Modules.QuestContainerObj();
            ____result.QuestId = __QuestId__;
            ____result.IsCompleted = __IsCompleted__;
            ____result.IsRewardTaken = __IsRewardTaken__;
            ____result.IsTracked = __IsTracked__;
            ____result.IsTaken = __IsTaken__;
            ____result.IsSeen = __IsSeen__;
            ____result.StartCounters = __StartCounters__;
            return ____result;
        }
    }
}
