/*
 * Converts Region objects to and from MessagePack as a two-element array, with RegionName as a
 * string at index 0 and IsActive as a boolean at index 1. Deserialize reads by position and builds
 * the Region after the loop; null and nil map to each other.
 */
using MessagePack;
using ConcreteSharedLogic.Modules;

namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using MessagePack;

    public sealed class RegionFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.Region>
    {

        public RegionFormatter()
        {
        }

        /// <summary>
        /// Returns the bytes written; bytes may be replaced by a larger buffer, hence the ref.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.Region value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // There are two slots; keep this count equal to the writes below.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            // RegionName goes through the resolver's string formatter, which deals with a null
            // name.
            offset += formatterResolver.GetFormatterWithVerify<string>().Serialize(ref bytes, offset, value.RegionName, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsActive);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.Region Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // A nil takes one byte.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            string __RegionName__ = default(string);
            bool __IsActive__ = default(bool);

            // A one-element array yields the name with IsActive false; an empty one also leaves
            // RegionName null.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __RegionName__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    case 1:
                        __IsActive__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        continue;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        // Extra positions after 1 are skipped as whole values.
                        break;
                }
            }

            // readSize is the total from the header onward, so a caller reading Regions in
            // sequence can step past each one.
            readSize = offset - startOffset;

            var ____result = new global::ConcreteSharedLogic.Modules.Region();
            ____result.RegionName = __RegionName__;
            ____result.IsActive = __IsActive__;
            return ____result;
        }
    }
}
