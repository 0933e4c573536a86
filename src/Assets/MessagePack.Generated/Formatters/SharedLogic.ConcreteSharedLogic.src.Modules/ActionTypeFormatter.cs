/*
 * Converts an ActionType enum value to and from one MessagePack unsigned-integer byte. The
 * generated resolver returns it for ActionType itself and, through the dictionary formatter it
 * builds for Dictionary<ActionType, StatisticElement>, for that dictionary's keys.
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

    public sealed class ActionTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType>
    {

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // Values above 255 lose their high bits in the cast to byte, so the wire form only
            // round-trips 0 to 255. The return value is the count of bytes written, and bytes may
            // be reallocated.
            return global::MessagePack.MessagePackBinary.WriteByte(ref bytes, offset, (byte)value);
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {            
            // The byte is cast back unchecked, so any number read becomes an ActionType even if no
            // member has it. readSize lets the caller step past the value.
            return (global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType)global::MessagePack.MessagePackBinary.ReadByte(bytes, offset, out readSize);
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
