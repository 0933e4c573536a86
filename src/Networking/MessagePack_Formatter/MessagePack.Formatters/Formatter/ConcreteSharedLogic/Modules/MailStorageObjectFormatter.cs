/*
 * Converts MailStorageObject objects to and from MessagePack as a one-element array holding
 * MailObjects, a List<MailObject>. Each MailObject inside the list is written by the formatter the
 * resolver returns for that type, which MailObjectFormatter supplies if registered, so each nested
 * entry follows that formatter's six-slot order.
 */
using System.Collections.Generic;
using MessagePack;
using ConcreteSharedLogic.Modules;

namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using MessagePack;

    public sealed class MailStorageObjectFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.MailStorageObject>
    {

        public MailStorageObjectFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.MailStorageObject value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // There is one slot, at index 0, matching case 0 below.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // The list's size, nested mail entries included, comes back from its formatter and
            // moves offset past the whole list.
            offset += formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.MailObject>>().Serialize(ref bytes, offset, value.MailObjects, formatterResolver);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.MailStorageObject Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // A nil is one byte, and the result is null.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.MailObject> __MailObjects__ = default(global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.MailObject>);

            // If the array is empty, MailObjects is left null.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __MailObjects__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.MailObject>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        // Skips any position past 0 as a whole value.
                        break;
                }
            }

            // readSize is the total bytes from the header through the last element.
            readSize = offset - startOffset;

            // The list is set on the new object only after the loop ends.
            var ____result = new global::ConcreteSharedLogic.Modules.MailStorageObject();
            ____result.MailObjects = __MailObjects__;
            return ____result;
        }
    }
}
