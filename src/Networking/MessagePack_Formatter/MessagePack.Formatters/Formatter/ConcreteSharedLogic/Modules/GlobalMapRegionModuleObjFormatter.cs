/*
 * Converts GlobalMapRegionModuleObj objects to and from MessagePack as a one-element array whose
 * slot holds AllRegions, a List<Region>. The list and each Region go through formatters the
 * resolver supplies, RegionFormatter among them if registered, so each Region's own array is
 * nested inside this one. Null maps to nil in both directions.
 */
using System.Collections.Generic;
using MessagePack;
using ConcreteSharedLogic.Modules;

namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    using MessagePack;

    public sealed class GlobalMapRegionModuleObjFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.GlobalMapRegionModuleObj>
    {
        public GlobalMapRegionModuleObjFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.GlobalMapRegionModuleObj value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // There is one slot, and this count must stay equal to the single write after it.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // The list formatter returns the size of the whole nested list, every Region included,
            // so offset lands just past it.
            offset += formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.Region>>().Serialize(ref bytes, offset, value.AllRegions, formatterResolver);
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.Modules.GlobalMapRegionModuleObj Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // A nil is one byte.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.Region> __AllRegions__ = default(global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.Region>);

            // Position 0 is AllRegions; if the array is empty, AllRegions stays null rather than
            // becoming an empty list.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __AllRegions__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::ConcreteSharedLogic.Modules.Region>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        continue;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        // Later positions are skipped as whole values.
                        break;
                }
            }

            readSize = offset - startOffset;

            // The new object receives AllRegions only after reading has finished.
            var ____result = new global::ConcreteSharedLogic.Modules.GlobalMapRegionModuleObj();
            ____result.AllRegions = __AllRegions__;
            return ____result;
        }
    }
}
