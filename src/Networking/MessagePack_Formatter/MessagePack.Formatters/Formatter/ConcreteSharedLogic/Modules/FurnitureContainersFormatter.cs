/*
 * Converts FurnitureContainers objects to and from MessagePack as a one-element array holding
 * Containers, a FurnitureContainer array written and read through the resolver's array formatter.
 * Each element is handled by whatever formatter the resolver returns for FurnitureContainer, such
 * as FurnitureContainerFormatter when it is registered.
 */
using MessagePack;
using ConcreteSharedLogic.Modules;

namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using MessagePack;

    public sealed class FurnitureContainersFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.FurnitureContainers>
    {

        public FurnitureContainersFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.FurnitureContainers value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The single slot must stay at index 0 to match case 0 in Deserialize.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // GetFormatterWithVerify throws if the resolver has no formatter for
            // FurnitureContainer[]. The nested formatter reports its own size, elements included,
            // and that size is added to offset.
            offset += formatterResolver.GetFormatterWithVerify<global::ConcreteSharedLogic.Modules.FurnitureContainer[]>().Serialize(ref bytes, offset, value.Containers, formatterResolver);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.FurnitureContainers Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::ConcreteSharedLogic.Modules.FurnitureContainer[] __Containers__ = default(global::ConcreteSharedLogic.Modules.FurnitureContainer[]);

            // With an empty array, Containers stays null; the loop step adds each readSize to
            // offset.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __Containers__ = formatterResolver.GetFormatterWithVerify<global::ConcreteSharedLogic.Modules.FurnitureContainer[]>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    default:
                        // Extra elements past index 0 are skipped.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // readSize becomes everything consumed since the array header, nested elements
            // included.
            readSize = offset - startOffset;

            var ____result = new global::ConcreteSharedLogic.Modules.FurnitureContainers();
            ____result.Containers = __Containers__;
            return ____result;
        }
    }
}
