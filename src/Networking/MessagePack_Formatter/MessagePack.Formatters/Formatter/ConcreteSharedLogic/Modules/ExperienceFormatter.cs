/*
 * Converts Experience objects to and from MessagePack as a one-element array holding XP, which is
 * written and read through the resolver's SafeFloat formatter. A null object becomes nil and nil
 * becomes null; any other object is rebuilt by position after the array has been read.
 */
using MessagePack;
using ConcreteSharedLogic.Modules;
using SharedLogic;

namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using MessagePack;

    public sealed class ExperienceFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.Experience>
    {
        public ExperienceFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.Experience value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The count of 1 must match the single write that follows.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            offset += formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeFloat>().Serialize(ref bytes, offset, value.XP, formatterResolver);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.Experience Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // A nil takes one byte, so readSize is 1.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::SharedLogic.SafeFloat __XP__ = default(global::SharedLogic.SafeFloat);

            // An empty array leaves XP at default(SafeFloat), and extra elements fall through to
            // the default case.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __XP__ = formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeFloat>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // readSize covers the header and all elements, whether read or skipped.
            readSize = offset - startOffset;

            // This construction requires Experience to have a public parameterless constructor and
            // a settable XP.
            var ____result = new global::ConcreteSharedLogic.Modules.Experience();
            ____result.XP = __XP__;
            return ____result;
        }
    }
}
