/*
 * Converts a TradeStateModule to and from a one-element MessagePack array whose only element is
 * Trades, an int-keyed dictionary of int-keyed dictionaries of TradeIteInfo. Serialize and
 * Deserialize mirror each other by element position. Each reports how many bytes it used so an
 * enclosing formatter can move its own offset past this value.
 */
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Formatters.ConcreteSharedLogic.src.Modules
{
    using global::MessagePack;
    using global::ConcreteSharedLogic.src.Modules;

    public sealed class TradeStateModuleFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.src.Modules.TradeStateModule>
    {
        public TradeStateModuleFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.src.Modules.TradeStateModule value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // The nested dictionary is written by the formatter the resolver returns for its exact
            // type. GetFormatterWithVerify throws if the resolver has none, so a missing
            // registration fails here before anything is written.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Modules.TradeIteInfo>>>(formatterResolver).Serialize(ref bytes, offset, value.Trades, formatterResolver);
            // Count of bytes written, measured from the start offset because each helper returns
            // only the size it appended.
            return offset - startOffset;
        }

        public global::ConcreteSharedLogic.src.Modules.TradeStateModule Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                // A nil marker takes one byte, so the caller advances by exactly one.
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Modules.TradeIteInfo>> __Trades__ = default(global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Modules.TradeIteInfo>>);

            // The step adds readSize after every element, so each branch below must leave readSize
            // set to the bytes that element used; otherwise the next read would start in the
            // middle of a value.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __Trades__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.Dictionary<int, global::ConcreteSharedLogic.src.Modules.TradeIteInfo>>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Elements past index 0 are skipped whole and ignored.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // Replaces the last element's size with the total consumed, header included. An empty
            // array leaves Trades null.
            readSize = offset - startOffset;

            var ____result = new global::ConcreteSharedLogic.src.Modules.TradeStateModule();
            ____result.Trades = __Trades__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
