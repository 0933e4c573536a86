/*
 * Converts ExampleState objects to and from MessagePack as a one-element array whose only slot
 * holds CalculatedSums, a List<int> handled by the resolver's list formatter. Serialize and
 * Deserialize share that layout by position, and a null object is written and read as a single
 * nil.
 */
using System.Collections.Generic;
using MessagePack;
using ConcreteSharedLogic.Modules;

namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using MessagePack;

    public sealed class ExampleStateFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.ExampleState>
    {

        public ExampleStateFormatter()
        {
        }

        /// <summary>
        /// Returns the bytes written; the writer may grow the buffer and replace it, which is why
        /// bytes is passed by ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.ExampleState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // The list is passed on unchanged, so how a null or empty list is encoded is decided
            // by the resolver's formatter for List<int>.
            offset += formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<int>>().Serialize(ref bytes, offset, value.CalculatedSums, formatterResolver);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.ExampleState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::System.Collections.Generic.List<int> __CalculatedSums__ = default(global::System.Collections.Generic.List<int>);

            // Position 0 is the only known key; with an empty array, CalculatedSums stays null.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __CalculatedSums__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<int>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    default:
                        // Any further elements are skipped, so data carrying more members still
                        // reads.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // readSize is the total consumed, from the array header through the last element.
            readSize = offset - startOffset;

            var ____result = new global::ConcreteSharedLogic.Modules.ExampleState();
            ____result.CalculatedSums = __CalculatedSums__;
            return ____result;
        }
    }
}
