/*
 * Encodes a SharedVector3 as a three-element MessagePack array of 32-bit floats X, Y and Z, and
 * decodes it by position. Serialize returns a nil byte for null, and Deserialize returns null for
 * a nil byte. Because of that null result, SharedVector3 is a reference type. A non-null vector
 * always takes the same number of bytes, since every component uses the fixed-size float form.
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

    public sealed class SharedVector3Formatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3>
    {
        public SharedVector3Formatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3 value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                // A null vector is one nil byte.
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The count 3 fits the one-byte fixed header, and it must match the three component
            // writes.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 3);
            // WriteSingle always writes the 5-byte float32 form, so a vector such as (1, 2, 3) is
            // 1 + 3 × 5 = 16 bytes.
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.X);
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.Y);
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.Z);
            // For any non-null vector this returns 16.
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3 Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // length comes from the data and may be other than 3.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // A component missing from a shorter array stays 0.
            float __X__ = default(float);
            float __Y__ = default(float);
            float __Z__ = default(float);

            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                // The array position decides the component, in the order X, Y, Z that Serialize
                // writes.
                switch (key)
                {
                    case 0:
                        // ReadSingle sets readSize to the encoded size, and the loop increment
                        // uses it to reach the next component.
                        __X__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 1:
                        __Y__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 2:
                        __Z__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    default:
                        // A fourth or later element is skipped rather than treated as an error.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The reported size covers the whole array, header included.
            readSize = offset - startOffset;

            // The vector is created after all components have been read, and each component is
            // then set on it.
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3();
            ____result.X = __X__;
            ____result.Y = __Y__;
            ____result.Z = __Z__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
