/*
 * Stores a RecipeState as a three-element MessagePack array of RecipeHash, IsOpened and IsWatched,
 * and reads it back by position. The hash uses the shortest integer form and each flag takes one
 * byte. The reader skips extra elements and leaves missing ones at 0 or false.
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

    public sealed class RecipeStateFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState>
    {
        public RecipeStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // A null value is written as one nil byte.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The count of 3 must equal the number of writes below and the number of cases handled
            // in Deserialize.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 3);
            // The integer form depends on the value: a hash of 42 or -1 takes one byte and 1000000
            // takes five. A recipe with hash 42 is therefore 4 bytes in total, and one with hash
            // 1000000 is 8.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.RecipeHash);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsOpened);
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.IsWatched);
            // The result is the header byte plus the three field sizes.
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // The element count in the header drives the loop. It is not checked against 3.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // Fields not present in a short array keep these defaults.
            int __RecipeHash__ = default(int);
            bool __IsOpened__ = default(bool);
            bool __IsWatched__ = default(bool);

            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                // Position alone identifies the field, so swapping IsOpened and IsWatched in
                // Serialize would silently swap them on read.
                switch (key)
                {
                    case 0:
                        __RecipeHash__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 1:
                        __IsOpened__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    case 2:
                        __IsWatched__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    default:
                        // Elements beyond index 2 are skipped.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The total bytes consumed are reported, not the size of the last element.
            readSize = offset - startOffset;

            // The result is created only after all elements have been read.
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState();
            ____result.RecipeHash = __RecipeHash__;
            ____result.IsOpened = __IsOpened__;
            ____result.IsWatched = __IsWatched__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
