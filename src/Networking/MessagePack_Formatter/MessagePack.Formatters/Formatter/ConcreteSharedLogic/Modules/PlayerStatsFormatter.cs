/*
 * Converts PlayerStats objects to and from MessagePack as a four-element array: Hunger, Thirst and
 * Health through the resolver's SafeFloat formatter, then Name as a string. Serialize writes them
 * in index order and returns the bytes written; Deserialize reads them by position into locals and
 * fills a new object. Since positions carry no names, the three SafeFloat slots are told apart
 * only by order, and swapping two writes would swap the values without any error.
 */
using MessagePack;
using ConcreteSharedLogic.Modules;
using SharedLogic;

namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using MessagePack;

    public sealed class PlayerStatsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.PlayerStats>
    {
        public PlayerStatsFormatter()
        {
        }

        /// <summary>
        /// Returns the bytes written from offset; bytes is passed by ref because the writer may
        /// grow the buffer.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.PlayerStats value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // There are four slots: 0 Hunger, 1 Thirst, 2 Health, 3 Name.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 4);
            offset += formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeFloat>().Serialize(ref bytes, offset, value.Hunger, formatterResolver);
            offset += formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeFloat>().Serialize(ref bytes, offset, value.Thirst, formatterResolver);
            offset += formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeFloat>().Serialize(ref bytes, offset, value.Health, formatterResolver);
            // Name goes through the resolver's string formatter, so a null name is handled there.
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.Name, formatterResolver);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.PlayerStats Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // One byte is consumed for nil.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::SharedLogic.SafeFloat __Hunger__ = default(global::SharedLogic.SafeFloat);
            global::SharedLogic.SafeFloat __Thirst__ = default(global::SharedLogic.SafeFloat);
            global::SharedLogic.SafeFloat __Health__ = default(global::SharedLogic.SafeFloat);
            string __Name__ = default(string);

            // Each read sets readSize, and the loop step adds it to offset. A two-element array
            // gives Hunger and Thirst, with Health at default(SafeFloat) and Name null.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __Hunger__ = formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeFloat>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    case 1:
                        __Thirst__ = formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeFloat>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    case 2:
                        __Health__ = formatterResolver.GetFormatterWithVerify<global::SharedLogic.SafeFloat>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    case 3:
                        __Name__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    default:
                        // Positions past 3 are skipped, so extra members in the data do not break
                        // the read.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // readSize covers the header and all elements.
            readSize = offset - startOffset;

            var ____result = new global::ConcreteSharedLogic.Modules.PlayerStats();
            ____result.Hunger = __Hunger__;
            ____result.Thirst = __Thirst__;
            ____result.Health = __Health__;
            ____result.Name = __Name__;
            return ____result;
        }
    }
}
