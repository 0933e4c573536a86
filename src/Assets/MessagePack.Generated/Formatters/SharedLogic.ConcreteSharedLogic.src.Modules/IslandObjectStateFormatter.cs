/*
 * Serializes IslandObjectState as a five-element MessagePack array holding, in order, Info (a map
 * from string to a map from int to SphereInfo), TimeStamps, CurrentIsland, DieInfo and
 * FirstIslandExited. Every member except the final boolean goes through a formatter fetched from
 * the resolver, so the encoding of the dictionaries, the string and PlayerDieInfo is decided
 * there. Deserialize reads the members back by position: it skips trailing elements it does not
 * know, leaves absent ones at their defaults, and only then builds the object.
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

    public sealed class IslandObjectStateFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectState>
    {
        public IslandObjectStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // A null state is written as one nil byte, and no members are written.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // The header count of 5 must stay equal to the number of member writes below, and it
            // must match the highest case index plus one in Deserialize.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 5);
            // The formatter for this nested generic dictionary type is looked up on every call.
            // GetFormatterWithVerify throws if the resolver cannot supply one.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.Dictionary<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.SphereInfo>>>(formatterResolver).Serialize(ref bytes, offset, value.Info, formatterResolver);
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<string, long>>(formatterResolver).Serialize(ref bytes, offset, value.TimeStamps, formatterResolver);
            // CurrentIsland goes through the resolver's string formatter instead of a direct
            // binary write.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref bytes, offset, value.CurrentIsland, formatterResolver);
            // DieInfo is a reference type, as its own formatter returns null for nil, so it can be
            // written here as nil.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.PlayerDieInfo>(formatterResolver).Serialize(ref bytes, offset, value.DieInfo, formatterResolver);
            // The only member written directly, as a single true or false byte.
            offset += global::MessagePack.MessagePackBinary.WriteBoolean(ref bytes, offset, value.FirstIslandExited);
            // The result is the sum of the header byte and each member's reported size.
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // readSize briefly holds only the header size, and it is added to offset so the loop
            // starts at element 0.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // Info, TimeStamps, CurrentIsland and DieInfo stay null, and FirstIslandExited stays
            // false, when the array is too short to contain them.
            global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.Dictionary<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.SphereInfo>> __Info__ = default(global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.Dictionary<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.SphereInfo>>);
            global::System.Collections.Generic.Dictionary<string, long> __TimeStamps__ = default(global::System.Collections.Generic.Dictionary<string, long>);
            string __CurrentIsland__ = default(string);
            global::SharedLogic.ConcreteSharedLogic.src.Modules.PlayerDieInfo __DieInfo__ = default(global::SharedLogic.ConcreteSharedLogic.src.Modules.PlayerDieInfo);
            bool __FirstIslandExited__ = default(bool);

            // The increment relies on each branch leaving the size of the element it just read in
            // readSize.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        // The inner dictionaries are rebuilt by the resolver's formatter, and the
                        // result is stored as returned.
                        __Info__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.Dictionary<int, global::SharedLogic.ConcreteSharedLogic.src.Modules.SphereInfo>>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __TimeStamps__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<string, long>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 2:
                        __CurrentIsland__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 3:
                        __DieInfo__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.PlayerDieInfo>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 4:
                        __FirstIslandExited__ = global::MessagePack.MessagePackBinary.ReadBoolean(bytes, offset, out readSize);
                        break;
                    default:
                        // Extra elements beyond index 4 are stepped over whole, so a longer array
                        // still decodes.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The total bytes consumed replace the last element's size before returning.
            readSize = offset - startOffset;

            // The object is assembled only after every element has been consumed, so a throw in
            // any formatter leaves no partly filled instance.
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectState();
            ____result.Info = __Info__;
            ____result.TimeStamps = __TimeStamps__;
            ____result.CurrentIsland = __CurrentIsland__;
            ____result.DieInfo = __DieInfo__;
            ____result.FirstIslandExited = __FirstIslandExited__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
