/*
 * Converts a ResponseStatus enum value to and from a single MessagePack unsigned-integer byte, and
 * is one of the formatters the generated resolver hands out.
 */
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Formatters.Networking
{
    using global::MessagePack;
    using global::Networking;

    public sealed class ResponseStatusFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Networking.ResponseStatus>
    {

        public int Serialize(ref byte[] bytes, int offset, global::Networking.ResponseStatus value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // Only underlying values from 0 to 255 survive the cast to byte. The call may swap
            // bytes for a larger array and returns how many bytes it wrote at offset.
            return global::MessagePack.MessagePackBinary.WriteByte(ref bytes, offset, (byte)value);
        }

        public global::Networking.ResponseStatus Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {            
            // The read byte is cast straight back to ResponseStatus, so an undefined number yields
            // an unnamed enum value. readSize tells the caller how far to advance.
            return (global::Networking.ResponseStatus)global::MessagePack.MessagePackBinary.ReadByte(bytes, offset, out readSize);
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
