/*
 * Reads and writes SaveData as a MessagePack array whose single element is the _savedSates
 * dictionary of int keys to byte arrays. Serialize writes nil for a null value; otherwise it
 * writes a one-element array header followed by the dictionary and returns the number of bytes
 * written. Deserialize reverses this, taking element 0 as the dictionary and skipping any further
 * elements.
 */
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;
using SharedLogic.Core;
using System.Collections.Generic;
using UnityEngine;

namespace MessagePack.Formatters.SharedLogic.Core
{
    public sealed class SaveDataFormatter : IMessagePackFormatter<global::SharedLogic.Core.SaveData>
    {
        public SaveDataFormatter() { }
        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.Core.SaveData value, IFormatterResolver formatterResolver)
        {
            if (value == null) { return MessagePackBinary.WriteNil(ref bytes, offset); }
            var startOffset = offset;
            offset += MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            offset += formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<int, byte[]>>().Serialize(ref bytes, offset, value._savedSates, formatterResolver);
            return offset - startOffset;
        }
        public global::SharedLogic.Core.SaveData Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            // A nil marker takes one byte, so that is the read size reported for a null result.
            if (MessagePackBinary.IsNil(bytes, offset)) { readSize = 1; return null; }
            var startOffset = offset;
            var Count = MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            // Stays null when the array has no elements.
            System.Collections.Generic.Dictionary<int, byte[]> _savedSates = default(System.Collections.Generic.Dictionary<int, byte[]>);
            for (int i = 0; i < Count; i++, offset += readSize)
            {
                switch (i)
                {
                    case 0:
                        _savedSates = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<int, byte[]>>().Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        // Elements past index 0 are stepped over without being read, so data with
                        // more elements still loads.
                        readSize = MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }
            // Reports the whole span consumed, header included, not just the size of the last
            // element.
            readSize = offset - startOffset;
 
            var ____result = new global::SharedLogic.Core.SaveData();
            ____result._savedSates = _savedSates;
            return ____result;
        }
    }
}
