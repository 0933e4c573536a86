/*
 * Converts a CraftState, a list of RecipeState values plus an ActiveCraft, to and from a
 * two-element MessagePack array. Neither element is encoded here. Both are handed to formatters
 * the resolver supplies, and the same resolver is passed down so nested values use the same set of
 * formatters. Each nested call reports the bytes it used, which lets this formatter keep its
 * offset on element boundaries.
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

    public sealed class CraftStateFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.CraftState>
    {
        public CraftStateFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.CraftState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            // Element 0 is the whole list, written as one nested value by the resolver's formatter
            // for List of RecipeState.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState>>(formatterResolver).Serialize(ref bytes, offset, value.RecipeStates, formatterResolver);
            // Element 1 is the ActiveCraft, encoded by whichever formatter the resolver returns
            // for that type.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActiveCraft>(formatterResolver).Serialize(ref bytes, offset, value.ActiveProcess, formatterResolver);
            return offset - startOffset;
        }

        public global::SharedLogic.ConcreteSharedLogic.src.Modules.CraftState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            // A one-element array leaves ActiveProcess null, because the loop never reaches index
            // 1.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState> __RecipeStates__ = default(global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState>);
            global::SharedLogic.ConcreteSharedLogic.src.Modules.ActiveCraft __ActiveProcess__ = default(global::SharedLogic.ConcreteSharedLogic.src.Modules.ActiveCraft);

            // offset advances by the size each nested formatter reports, so a wrong size from
            // either one would misplace every later read.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        // The nested formatter receives the current offset and reports its own
                        // consumed size in readSize.
                        __RecipeStates__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        __ActiveProcess__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActiveCraft>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // readSize is rewritten from the per-element size to the full span, so the caller
            // skips the whole CraftState.
            readSize = offset - startOffset;

            // Assigned after reading, so both references are the objects the nested formatters
            // returned.
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.CraftState();
            ____result.RecipeStates = __RecipeStates__;
            ____result.ActiveProcess = __ActiveProcess__;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
