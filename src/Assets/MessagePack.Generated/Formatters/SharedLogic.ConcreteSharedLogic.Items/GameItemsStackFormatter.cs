/*
 * Converts a GameItemsStack to and from a four-element MessagePack array holding ItemHash,
 * SafeCount, DurabilityValue and CollectedCount in that order. OnBeforeSerialize is called before
 * any byte is written, and OnAfterDeserialize is called once every decoded field has been
 * assigned, so the object can prepare or rebuild its own state around the stored fields. Element
 * order is the contract between the two methods: index 0 must be ItemHash on both sides.
 */
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.Items
{
    using global::MessagePack;
    using global::SharedLogic.ConcreteSharedLogic.Items;

    public sealed class GameItemsStackFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack>
    {
        public GameItemsStackFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            // Runs before the start offset is taken and before the header is written, so the four
            // values written below are whatever this hook leaves in the object.
            value.OnBeforeSerialize();
            var startOffset = offset;
            // The count must match the number of writes that follow. A fixed-array header holds
            // only counts up to 15.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 4);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.ItemHash);
            // SafeCount goes through the resolver's SafeByte formatter rather than a raw byte
            // write, so its encoding is whatever that formatter defines.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.SafeByte>(formatterResolver).Serialize(ref bytes, offset, value.SafeCount, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.DurabilityValue);
            offset += global::MessagePack.MessagePackBinary.WriteByte(ref bytes, offset, value.CollectedCount);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            int __ItemHash__ = default(int);
            global::SharedLogic.SafeByte __SafeCount__ = default(global::SharedLogic.SafeByte);
            int __DurabilityValue__ = default(int);
            byte __CollectedCount__ = default(byte);

            // The index selects the field. For example, a three-element array leaves
            // CollectedCount at 0. Each branch must set readSize for the loop step.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __ItemHash__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 1:
                        __SafeCount__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.SafeByte>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 2:
                        __DurabilityValue__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 3:
                        __CollectedCount__ = global::MessagePack.MessagePackBinary.ReadByte(bytes, offset, out readSize);
                        break;
                    default:
                        // Any index from 4 upward is skipped without error.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            readSize = offset - startOffset;

            var ____result = new global::SharedLogic.ConcreteSharedLogic.Items.GameItemsStack();
            ____result.ItemHash = __ItemHash__;
            ____result.SafeCount = __SafeCount__;
            ____result.DurabilityValue = __DurabilityValue__;
            ____result.CollectedCount = __CollectedCount__;
            // Called last, after all four properties are set, so the hook sees the complete
            // decoded values, including defaults for missing elements.
            ____result.OnAfterDeserialize();
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
