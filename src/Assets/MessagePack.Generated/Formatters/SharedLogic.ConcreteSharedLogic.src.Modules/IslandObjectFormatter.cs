/*
 * Writes an IslandObject as a five-element MessagePack array in the fixed order Id, IsAlive,
 * InventoryId, DieCoords, AlreadyInteracted, and reads it back by array position rather than by
 * name. DieCoords is handed to the SharedVector3 formatter that the resolver supplies, so the
 * nested vector is written inline as its own value. Reordering the writes in Serialize or the case
 * numbers in Deserialize changes the layout, and existing data would then decode into the wrong
 * fields.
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

    public sealed class IslandObjectFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject>
    {
        public IslandObjectFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // A null object becomes the single nil byte, and Deserialize turns that byte back into
            // null with a readSize of 1.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The count 5 must equal the number of writes below. The one-byte fixed header only
            // holds counts up to 15.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 5);
            // WriteInt32 picks the shortest MessagePack integer form, so an Id of 7 takes one byte
            // and an Id of 100000 takes five.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Id);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsAlive);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.InventoryId);
            // GetFormatterWithVerify throws when the resolver has no formatter for SharedVector3.
            // Otherwise the size it returns is added like any other field.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3>(formatterResolver).Serialize(ref bytes, offset, value.DieCoords, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.AlreadyInteracted);
            // For example, Id 7, IsAlive true, InventoryId 3, a null DieCoords and
            // AlreadyInteracted false give 1 header byte plus five 1-byte fields, so 6 is
            // returned.
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // length is the number of elements actually present, which can differ from 5.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // The locals start at their defaults, so fields missing from a shorter array end up as
            // 0, false or null, and DieCoords is null in that case.
            int __Id__ = default(int);
            bool __IsAlive__ = default(bool);
            int __InventoryId__ = default(int);
            global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3 __DieCoords__ = default(global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3);
            bool __AlreadyInteracted__ = default(bool);

            for (int i = 0; i < length; i++, offset += readSize)
            {
                // The key is simply the element's position, and it matches the order in which
                // Serialize writes the fields.
                var key = i;

                switch (key)
                {
                    case 0:
                        __Id__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 1:
                        __IsAlive__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    case 2:
                        __InventoryId__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 3:
                        // The nested formatter reports how far it read through readSize, and the
                        // loop's increment uses that to reach element 4.
                        __DieCoords__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 4:
                        __AlreadyInteracted__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    default:
                        // Elements past index 4 are skipped rather than rejected.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Callers get the total span from the array header to the last element, not the size
            // of the last element read.
            readSize = offset - startOffset;

            // The object is created only after the whole array has been read, and its fields are
            // filled through its setters.
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject();
            ____result.Id = __Id__;
            ____result.IsAlive = __IsAlive__;
            ____result.InventoryId = __InventoryId__;
            ____result.DieCoords = __DieCoords__;
            ____result.AlreadyInteracted = __AlreadyInteracted__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
