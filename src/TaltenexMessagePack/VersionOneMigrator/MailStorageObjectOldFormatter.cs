/*
 * Converts MailStorageObjectOld to and from a one-element MessagePack array whose single element
 * is its MailObjects list. The list and its items are encoded by formatters the resolver supplies,
 * so each MailObjectOld is written and read by whatever formatter the resolver returns for that
 * type. Deserialize reports the bytes it consumed, nested list included.
 */
using MessagePack;
using SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData;

namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    public sealed class MailStorageObjectOldFormatter : IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailStorageObjectOld>
    {

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailStorageObjectOld value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // A null storage object becomes one nil byte, and the method returns 1.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // A one-byte fixarray header for a single element.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // The whole list is delegated to the resolver's List formatter. The bytes it returns
            // cover the list header and all the mail items.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOld>>(formatterResolver).Serialize(ref bytes, offset, value.MailObjects, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailStorageObjectOld Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // This stays null if the array is empty or the encoded list is nil.
            global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOld> __MailObjects__ = default(global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOld>);

            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        // readSize gets the full size of the nested list, so the loop increment
                        // skips past every item in it.
                        __MailObjects__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailObjectOld>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Elements after index 0 are skipped with ReadNextBlock.
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The total covers the outer header, the list and any skipped elements.
            readSize = offset - startOffset;
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData.MailStorageObjectOld();
            ____result.MailObjects = __MailObjects__;
            return ____result;
        }
    }
}
