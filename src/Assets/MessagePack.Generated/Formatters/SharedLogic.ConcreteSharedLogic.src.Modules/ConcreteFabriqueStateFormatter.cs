/*
 * Converts a ConcreteFabriqueState to and from an eleven-element MessagePack array. Serialize
 * writes the fields in a fixed index order: the recipe string, the inventory id, the start, end
 * and ms-to-end longs, the factory id string, three more longs for fuel start, fuel end and last
 * check, the fuel string, and the stopped flag. Deserialize reads any number of elements into
 * locals by index and ignores indexes past 10. It then builds the object, and elements missing
 * from a short array keep their type defaults. Only position ties a value to a field, so the
 * writes and the switch cases must change together.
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

    public sealed class ConcreteFabriqueStateFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ConcreteFabriqueState>
    {
        public ConcreteFabriqueStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.ConcreteFabriqueState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // Eleven still fits the one-byte fixed-array header, which cannot express a count
            // above 15.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 11);
            // Strings go through the resolver's string formatter, so a null recipe, factory id or
            // fuel is written as nil.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.CurrentReciepeInProgress, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.InventoryId);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.StartTimeStamp);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.EndTimeStamp);
            // MsToEnd is stored as its own value beside the two timestamps. The decoded object
            // gets the saved number, not a recomputed difference.
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.MsToEnd);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.FactoryId, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.StartFuelTime);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.EndFuelTime);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.LastCheckedTime);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.CurrentFuel, formatterResolver);
            // The boolean is the last element, at index 10.
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsProgressStoped);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.ConcreteFabriqueState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // A ten-element array leaves IsProgressStoped false, and a twelve-element array has
            // its extra element skipped.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // Locals hold the decoded values so the object is created only once, after reading
            // finishes, with any absent element left at its default.
            string __CurrentReciepeInProgress__ = default(string);
            int __InventoryId__ = default(int);
            long __StartTimeStamp__ = default(long);
            long __EndTimeStamp__ = default(long);
            long __MsToEnd__ = default(long);
            string __FactoryId__ = default(string);
            long __StartFuelTime__ = default(long);
            long __EndFuelTime__ = default(long);
            long __LastCheckedTime__ = default(long);
            string __CurrentFuel__ = default(string);
            bool __IsProgressStoped__ = default(bool);

            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __CurrentReciepeInProgress__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __InventoryId__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 2:
                        // Indexes 2 through 4 and 6 through 8 are all longs. The switch position
                        // alone tells them apart, so a changed write order would silently swap the
                        // times.
                        __StartTimeStamp__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 3:
                        __EndTimeStamp__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 4:
                        __MsToEnd__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 5:
                        __FactoryId__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 6:
                        __StartFuelTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 7:
                        __EndFuelTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 8:
                        __LastCheckedTime__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 9:
                        // Index 9 is the fuel string, read separately from the fuel times at
                        // indexes 6 and 7.
                        __CurrentFuel__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 10:
                        __IsProgressStoped__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Total span from the array header through the last element.
            readSize = offset - startOffset;

            // Properties are assigned one by one after construction, so the type needs a
            // parameterless constructor and settable properties.
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.ConcreteFabriqueState();
            ____result.CurrentReciepeInProgress = __CurrentReciepeInProgress__;
            ____result.InventoryId = __InventoryId__;
            ____result.StartTimeStamp = __StartTimeStamp__;
            ____result.EndTimeStamp = __EndTimeStamp__;
            ____result.MsToEnd = __MsToEnd__;
            ____result.FactoryId = __FactoryId__;
            ____result.StartFuelTime = __StartFuelTime__;
            ____result.EndFuelTime = __EndFuelTime__;
            ____result.LastCheckedTime = __LastCheckedTime__;
            ____result.CurrentFuel = __CurrentFuel__;
            ____result.IsProgressStoped = __IsProgressStoped__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
