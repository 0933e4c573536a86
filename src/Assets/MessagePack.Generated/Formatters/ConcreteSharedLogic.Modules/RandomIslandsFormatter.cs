/*
 * Packs a RandomIslands into a MessagePack array with one element, its AllRandomIslands dictionary
 * of int keys to RandomGenIsland values. The dictionary is written and read by whatever formatter
 * the resolver supplies for that dictionary type, and that formatter handles each island value in
 * turn. This type's own layer adds only the array header and the byte counting around it.
 */
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using global::MessagePack;
    using global::ConcreteSharedLogic.Modules;

    public sealed class RandomIslandsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.RandomIslands>
    {
        public RandomIslandsFormatter()
        {
        }

        /// <summary>
        /// Null is written as one nil byte.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.RandomIslands value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // A one-element header, so the dictionary sits at index 0.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // GetFormatterWithVerify fails if the resolver has no formatter for this dictionary
            // type, so the resolver must cover both the dictionary and RandomGenIsland.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.Modules.RandomGenIsland>>(formatterResolver).Serialize(ref bytes, offset, value.AllRandomIslands, formatterResolver);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.RandomIslands Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // A nil value is one byte and yields null.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.Modules.RandomGenIsland> __AllRandomIslands__ = default(global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.Modules.RandomGenIsland>);

            // Each pass moves offset by the readSize of the element just read, which covers the
            // whole dictionary in one step.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __AllRandomIslands__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.Modules.RandomGenIsland>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    // Any element after index 0 is skipped. An empty array leaves AllRandomIslands
                    // null, not an empty dictionary.
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Total bytes taken by this value, header included.
            readSize = offset - startOffset;

            var ____result = new global::ConcreteSharedLogic.Modules.RandomIslands();
            ____result.AllRandomIslands = __AllRandomIslands__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
