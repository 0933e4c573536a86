/*
 * Converts MoneyModuleState to a one-element MessagePack array whose only entry is AmountOfMoney,
 * encoded by the SafeLong formatter that the resolver provides. On reading, element 0 becomes
 * AmountOfMoney, any later elements are skipped, and an empty array leaves AmountOfMoney at
 * default(SafeLong).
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

    public sealed class MoneyModuleStateFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleState>
    {
        public MoneyModuleStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // Null is written as one nil byte, and Deserialize maps that byte back to null.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // A count of 1 fits the one-byte fixed header, so the total is 1 plus whatever the
            // SafeLong formatter writes.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // GetFormatterWithVerify throws if the resolver has no SafeLong formatter. In that
            // case the header has already been written into the buffer.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.SafeLong>(formatterResolver).Serialize(ref bytes, offset, value.AmountOfMoney, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // This value remains when the array has no element 0.
            global::SharedLogic.SafeLong __AmountOfMoney__ = default(global::SharedLogic.SafeLong);

            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        // The SafeLong formatter sets readSize, and the loop increment uses it to
                        // move to the next element.
                        __AmountOfMoney__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.SafeLong>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Skipping unknown elements lets data with more entries than this type
                        // still decode.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The caller receives the full span read, from the header through the last element.
            readSize = offset - startOffset;

            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleState();
            ____result.AmountOfMoney = __AmountOfMoney__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
