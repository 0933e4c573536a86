/*
 * Converts FurnitureContainer objects to and from MessagePack as a four-element array.
 * LocalPosition and LocalRotation go through the resolver's SharedVector3 formatter, ID is stored
 * as a byte and IntID as an int. Serialize writes them in index order and returns the bytes
 * written; Deserialize reads them back by position into locals and sets them on a new object. Both
 * methods must agree on the order, because no member names are stored.
 */
using MessagePack;
using ConcreteSharedLogic.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using MessagePack;

    public sealed class FurnitureContainerFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.FurnitureContainer>
    {
        

        public FurnitureContainerFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.FurnitureContainer value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // There are four slots: 0 LocalPosition, 1 ID, 2 LocalRotation, 3 IntID. Changing this
            // count without changing the writes breaks the layout.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 4);
            offset += formatterResolver.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3>().Serialize(ref bytes, offset, value.LocalPosition, formatterResolver);
            // ID is written with the byte writer and read back with ReadByte, so the value stored
            // here is limited to 0 through 255.
            offset += global::MessagePack.MessagePackBinary.WriteByte(ref bytes, offset, value.ID);
            // Rotation uses the same SharedVector3 formatter as position but sits at index 2,
            // after ID.
            offset += formatterResolver.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3>().Serialize(ref bytes, offset, value.LocalRotation, formatterResolver);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.IntID);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.FurnitureContainer Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // A nil in the stream yields null with one byte consumed.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3 __LocalPosition__ = default(global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3);
            byte __ID__ = default(byte);
            global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3 __LocalRotation__ = default(global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3);
            int __IntID__ = default(int);

            // Each case reads at offset and sets readSize, and the loop step moves offset past
            // that value. A two-element array gives LocalPosition and ID, leaving LocalRotation at
            // its default and IntID at 0.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __LocalPosition__ = formatterResolver.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    case 1:
                        __ID__ = global::MessagePack.MessagePackBinary.ReadByte(bytes, offset, out readSize);
                        continue;
                    case 2:
                        __LocalRotation__ = formatterResolver.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    case 3:
                        __IntID__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        continue;
                    default:
                        // Unknown positions beyond 3 are skipped as whole values.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            readSize = offset - startOffset;

            // Members are assigned only after the loop, so no object is created if a read throws
            // partway.
            var ____result = new global::ConcreteSharedLogic.Modules.FurnitureContainer();
            ____result.LocalPosition = __LocalPosition__;
            ____result.ID = __ID__;
            ____result.LocalRotation = __LocalRotation__;
            ____result.IntID = __IntID__;
            return ____result;
        }
    }
}
