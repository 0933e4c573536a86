/*
 * Converts a BlackMarkModuleState to and from a one-element MessagePack array whose element is
 * AmountOfMarks, encoded by the resolver's SafeByte formatter. A null state becomes nil and
 * decodes back to null. Otherwise the object is created after the array is read and given the
 * decoded amount, or the SafeByte default if the array is empty.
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

    public sealed class BlackMarkModuleStateFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.BlackMarkModuleState>
    {
        public BlackMarkModuleStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.BlackMarkModuleState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The header count of 1 matches the single write on the next line.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.SafeByte>(formatterResolver).Serialize(ref bytes, offset, value.AmountOfMarks, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.BlackMarkModuleState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // The loop below runs as many times as this count says, which may differ from one.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // Stays at the SafeByte default unless index 0 is present.
            global::SharedLogic.SafeByte __AmountOfMarks__ = default(global::SharedLogic.SafeByte);

            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __AmountOfMarks__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.SafeByte>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Any extra element is skipped whole, which keeps offset on element
                        // boundaries.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Total bytes from the header to the end, which the caller uses to move on.
            readSize = offset - startOffset;

            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.BlackMarkModuleState();
            ____result.AmountOfMarks = __AmountOfMarks__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
