/*
 * Converts a CommandsCodes enum value to and from a single MessagePack unsigned-integer byte, and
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

    public sealed class CommandsCodesFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Networking.CommandsCodes>
    {

        public int Serialize(ref byte[] bytes, int offset, global::Networking.CommandsCodes value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // The cast keeps only the low eight bits, so only underlying values from 0 to 255
            // survive a round trip. The call may replace bytes with a larger array and returns the
            // number of bytes written.
            return global::MessagePack.MessagePackBinary.WriteByte(ref bytes, offset, (byte)value);
        }

        public global::Networking.CommandsCodes Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {            
            // readSize reports the bytes consumed so the caller can move its offset past them. The
            // byte is cast back without checking that it names a defined member.
            return (global::Networking.CommandsCodes)global::MessagePack.MessagePackBinary.ReadByte(bytes, offset, out readSize);
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
