/*
 * Converts a set of game-state and build-data objects to and from MessagePack bytes, using the
 * positional array layout of the byte-array based API. Each formatter's Serialize writes an array
 * header with its member count, then the members in a set order, and returns how many bytes it
 * added. Each Deserialize reads the header, walks the elements by index through a switch into
 * locals, and builds the result object only after the loop. Members that are collections or other
 * custom types are passed to whatever formatter the given resolver supplies, so that resolver must
 * know those types. Element order is the wire contract: Serialize's write order and Deserialize's
 * case numbers must stay in step, and bytes written earlier depend on both.
 */
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;
using System;
using System.Collections.Generic;
using System.Linq;
using SharedLogic;

namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// Writes a SavesMigrationModuleState as a one-element array whose only element, index 0, is
    /// Version.
    /// </summary>
    public sealed class SavesMigrationModuleStateFormatter : MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleState>
    {
        /// <summary>
        /// The formatter has no fields and keeps nothing between calls, so one instance can serve
        /// every call.
        /// </summary>
        public SavesMigrationModuleStateFormatter()
        {
        }
        
        /// <summary>
        /// Returns the number of bytes written from offset onward. bytes is passed by ref because
        /// the MessagePackBinary write helpers may swap in a larger array when the current one is
        /// too short, so callers must keep using the reference they get back.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            // A null object is written as a single nil marker instead of an array. Deserialize
            // recognises that marker and returns null.
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            // startOffset is kept so the return value covers the whole span, header included,
            // however many bytes each write took.
            var startOffset = offset;
            // The count here must equal the number of writes that follow, or a reader will
            // misalign. The Unsafe header call writes the one-byte fixarray form with no range
            // check, and that form holds at most 15 elements.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // Version always sits at index 0, and Deserialize maps index 0 back to Version.
            // Reordering this write would give saved bytes a different meaning.
            offset += global::MessagePack.MessagePackBinary.WriteUInt16(ref bytes, offset, value.Version);
            return offset - startOffset;
        }        
        
        /// <summary>
        /// Reads one SavesMigrationModuleState starting at offset. readSize reports how many bytes
        /// were consumed, so a caller reading a larger structure can step past this object.
        /// </summary>
        public global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            // The nil marker is one byte, which is why readSize is set to 1 for a null result.
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            
            var startOffset = offset;
            // length is the element count the writer recorded. It can be smaller or larger than
            // the single member this type knows, and the loop copes with both.
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // Starts at 0, so an empty array yields an object whose Version is 0.
            System.UInt16 __Version__ = default(System.UInt16);
            
            // Each case sets readSize for the element it consumed, and the loop increment then
            // moves offset past it. A case that left readSize unchanged would make the next
            // element be read from the wrong position.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                // The key is just the array position. In this layout the index alone identifies
                // which member an element belongs to.
                var key = i;
                
                switch (key)
                {
                    case 0:
                        __Version__ = global::MessagePack.MessagePackBinary.ReadUInt16(bytes, offset, out readSize);
                        break;
                    default:
                        // Unknown elements are skipped whole through ReadNextBlock. For example,
                        // with length 2, index 0 fills Version and index 1 is stepped over, so
                        // arrays with extra trailing members still load.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }
            
            // Inside the loop readSize held one element's size at a time. Here it is overwritten
            // with the full span, from the array header to the end of the last element.
            readSize = offset - startOffset;
            
            // The object is created only after every element has been read. This needs a public
            // parameterless constructor and a settable Version.
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleState();
            ____result.Version = __Version__;
            return ____result;
        }

    }
    /// <summary>
    /// Stores a ShopElement as a three-element array: StartRefresh at 0, PurchaseTimes at 1, Id at
    /// 2.
    /// </summary>
    public sealed class ShopElementFormatter : MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement>
    {
        public ShopElementFormatter()
        {
        }
        
        /// <summary>
        /// Same contract as the other Serialize methods: null becomes nil, otherwise the return
        /// value is the byte count of the header plus the three integers.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            // Three elements follow. StartRefresh goes through the 64-bit writer, and the other
            // two go through the 32-bit writer.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 3);
            offset += global::MessagePack.MessagePackBinary.WriteInt64(ref bytes, offset, value.StartRefresh);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.PurchaseTimes);
            // Id is written last. Adding a member after it would give it index 3, which older
            // readers skip through their default case.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Id);
            return offset - startOffset;
        }        
        
        /// <summary>
        /// Reads back the three integers by position and reports the total bytes consumed through
        /// readSize.
        /// </summary>
        public global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // All three locals start at 0, and that is the value a member keeps when the incoming
            // array is too short to contain it.
            System.Int64 __StartRefresh__ = default(System.Int64);System.Int32 __PurchaseTimes__ = default(System.Int32);System.Int32 __Id__ = default(System.Int32);
            
            // Trace for a short array: with length 2, index 0 sets StartRefresh and index 1 sets
            // PurchaseTimes. The loop never reaches case 2, so Id stays 0.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;
                
                switch (key)
                {
                    case 0:
                        // ReadInt64 pairs with WriteInt64 in Serialize. The reader's type has to
                        // hold every value the writer can emit for this index.
                        __StartRefresh__ = global::MessagePack.MessagePackBinary.ReadInt64(bytes, offset, out readSize);
                        break;
                    case 1:
                        __PurchaseTimes__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 2:
                        __Id__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    default:
                        // Any index from 3 upward belongs to no member here and is skipped,
                        // keeping offset aligned for whatever follows the array.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }
            
            // Replaces the last element's size with the span of the whole ShopElement array.
            readSize = offset - startOffset;
            
            // The values are copied onto a new instance only after reading, so a failure partway
            // through never leaves a half-filled object behind.
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement();
            ____result.StartRefresh = __StartRefresh__;
            ____result.PurchaseTimes = __PurchaseTimes__;
            ____result.Id = __Id__;
            return ____result;
        }

    }
    /// <summary>
    /// Wraps AllShopElements' single AllElements list as element 0 of a one-element array, leaving
    /// the list's own encoding to the resolver.
    /// </summary>
    public sealed class AllShopElementsFormatter : MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElements>
    {
        public AllShopElementsFormatter()
        {
        }
        
        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElements value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // GetFormatterWithVerify looks up the List<ShopElement> formatter on every call and
            // throws if the resolver has none. The nested formatter writes at the current offset
            // and returns its byte count, which is added like any primitive write.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement>>(formatterResolver).Serialize(ref bytes, offset, value.AllElements, formatterResolver);
            return offset - startOffset;
        }        
        
        /// <summary>
        /// Reads the array and hands element 0 to the resolver's list formatter, which reads the
        /// list's elements in turn.
        /// </summary>
        public global::SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElements Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // Stays null when the incoming array has no element 0.
            System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement> __AllElements__ = default(System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement>);
            
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;
                
                switch (key)
                {
                    case 0:
                        // The nested formatter reports its consumed bytes through the same
                        // readSize, which the loop adds to offset, so a list of any length is
                        // stepped over correctly.
                        __AllElements__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<System.Collections.Generic.List<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }
            
            readSize = offset - startOffset;
            
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElements();
            // The list produced by the nested formatter is assigned as is, with no copy.
            ____result.AllElements = __AllElements__;
            return ____result;
        }

    }
    /// <summary>
    /// Stores SkillpointsState's Value as the sole array element, encoded by the resolver's SafeInt
    /// formatter.
    /// </summary>
    public sealed class SkillpointsStateFormatter : MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsState>
    {
        public SkillpointsStateFormatter()
        {
        }
        
        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // SafeInt is not written with a MessagePackBinary primitive, so the resolver must
            // supply a formatter for it or this call throws.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.SafeInt>(formatterResolver).Serialize(ref bytes, offset, value.Value, formatterResolver);
            return offset - startOffset;
        }        
        
        /// <summary>
        /// Mirrors Serialize: an array header, then element 0 is decoded by the resolver's SafeInt
        /// formatter.
        /// </summary>
        public global::SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // Value keeps default(SafeInt) when the array carries no element 0. What that default
            // holds depends on how SafeInt is declared.
            global::SharedLogic.SafeInt __Value__ = default(global::SharedLogic.SafeInt);
            
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;
                
                switch (key)
                {
                    case 0:
                        // The SafeInt formatter sets readSize to the bytes it consumed, which the
                        // loop then uses to advance offset.
                        __Value__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.SafeInt>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }
            
            readSize = offset - startOffset;
            
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsState();
            ____result.Value = __Value__;
            return ____result;
        }

    }
    /// <summary>
    /// Stores StatisticElement's StaticticItem, a dictionary from int to int, as the only array
    /// element.
    /// </summary>
    public sealed class StatisticElementFormatter : MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement>
    {
        public StatisticElementFormatter()
        {
        }
        
        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // This method only decides where the dictionary goes, at index 0. Its entry layout
            // belongs to the resolver's dictionary formatter.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<System.Collections.Generic.Dictionary<System.Int32, System.Int32>>(formatterResolver).Serialize(ref bytes, offset, value.StaticticItem, formatterResolver);
            return offset - startOffset;
        }        
        
        /// <summary>
        /// Reads the one-element array back and rebuilds the dictionary through the resolver.
        /// </summary>
        public global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // Stays null unless the incoming array has an element 0.
            System.Collections.Generic.Dictionary<System.Int32, System.Int32> __StaticticItem__ = default(System.Collections.Generic.Dictionary<System.Int32, System.Int32>);
            
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;
                
                switch (key)
                {
                    case 0:
                        __StaticticItem__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<System.Collections.Generic.Dictionary<System.Int32, System.Int32>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }
            
            readSize = offset - startOffset;
            
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement();
            // The dictionary instance from the nested formatter becomes StaticticItem directly.
            ____result.StaticticItem = __StaticticItem__;
            return ____result;
        }

    }
    /// <summary>
    /// Two-element array: index 0 is the dictionary from ActionType to StatisticElement, and index
    /// 1 is the dictionary from TemporaryStats to int.
    /// </summary>
    public sealed class StatisticFormatter : MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.Statistic>
    {
        public StatisticFormatter()
        {
        }
        
        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.Statistic value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            // The count of 2 must match the two dictionary writes below.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            // The values are StatisticElement, so writing this dictionary calls back into the
            // resolver for each value. If the resolver maps that type to
            // StatisticElementFormatter, each value becomes its own nested one-element array.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType, global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement>>(formatterResolver).Serialize(ref bytes, offset, value.StatisticDictionary, formatterResolver);
            // Written immediately after the first dictionary. Its start position comes from the
            // byte count the previous call returned, so the two writes cannot swap without also
            // swapping cases 0 and 1.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats, System.Int32>>(formatterResolver).Serialize(ref bytes, offset, value.TemporaryStats, formatterResolver);
            return offset - startOffset;
        }        
        
        /// <summary>
        /// Reads both dictionaries by position. Nested StatisticElement values are decoded by
        /// whatever formatter the resolver supplies.
        /// </summary>
        public global::SharedLogic.ConcreteSharedLogic.src.Modules.Statistic Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // Both dictionaries start null. An array of length 1 fills StatisticDictionary and
            // leaves TemporaryStats null.
            System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType, global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement> __StatisticDictionary__ = default(System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType, global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement>);System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats, System.Int32> __TemporaryStats__ = default(System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats, System.Int32>);
            
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;
                
                switch (key)
                {
                    case 0:
                        // The resolver must handle ActionType as a key type and StatisticElement
                        // as a value type, or GetFormatterWithVerify throws.
                        __StatisticDictionary__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType, global::SharedLogic.ConcreteSharedLogic.src.Modules.StatisticElement>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        // Case 1 likewise needs TemporaryStats to be a key type the resolver can
                        // format.
                        __TemporaryStats__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TemporaryStats, System.Int32>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }
            
            // Covers both nested dictionaries, however large, because each nested read added its
            // size to offset.
            readSize = offset - startOffset;
            
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.Statistic();
            ____result.StatisticDictionary = __StatisticDictionary__;
            ____result.TemporaryStats = __TemporaryStats__;
            return ____result;
        }

    }
    /// <summary>
    /// One-element array holding Storages, a dictionary from int to GameItemStorage, a type from
    /// the ConcreteSharedLogic.src.Items namespace.
    /// </summary>
    public sealed class StoragesModuleStateFormatter : MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModuleState>
    {
        public StoragesModuleStateFormatter()
        {
        }
        
        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModuleState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // GameItemStorage values are serialized by whatever formatter the resolver returns for
            // them. Nothing in this class touches their members.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<System.Collections.Generic.Dictionary<System.Int32, global::ConcreteSharedLogic.src.Items.GameItemStorage>>(formatterResolver).Serialize(ref bytes, offset, value.Storages, formatterResolver);
            return offset - startOffset;
        }        
        
        /// <summary>
        /// Reads the array header and passes element 0 to the resolver's dictionary formatter.
        /// </summary>
        public global::SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModuleState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // Stays null when no element 0 is present.
            System.Collections.Generic.Dictionary<System.Int32, global::ConcreteSharedLogic.src.Items.GameItemStorage> __Storages__ = default(System.Collections.Generic.Dictionary<System.Int32, global::ConcreteSharedLogic.src.Items.GameItemStorage>);
            
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;
                
                switch (key)
                {
                    case 0:
                        // The resolver needs formatters for both the dictionary and
                        // GameItemStorage here, the same ones used when writing.
                        __Storages__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<System.Collections.Generic.Dictionary<System.Int32, global::ConcreteSharedLogic.src.Items.GameItemStorage>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }
            
            readSize = offset - startOffset;
            
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModuleState();
            // Assigned only after the loop, like every member in this group of formatters.
            ____result.Storages = __Storages__;
            return ____result;
        }

    }
    /// <summary>
    /// Three-element array: LastTradeIdHashName at 0, LastTradeId at 1, and the Rewards dictionary
    /// from int to int at 2.
    /// </summary>
    public sealed class TradeIslandModuleStateFormatter : MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.TradeIslandModuleState>
    {
        public TradeIslandModuleStateFormatter()
        {
        }
        
        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.TradeIslandModuleState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            // Because the two integers come first, their indexes stay 0 and 1 no matter how large
            // Rewards grows.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 3);
            // LastTradeIdHashName is written as a plain Int32, and ReadInt32 in case 0 reads it
            // back.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.LastTradeIdHashName);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.LastTradeId);
            // Rewards is the only variable-length member, and it is placed last.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<System.Collections.Generic.Dictionary<System.Int32, System.Int32>>(formatterResolver).Serialize(ref bytes, offset, value.Rewards, formatterResolver);
            return offset - startOffset;
        }        
        
        /// <summary>
        /// Reads the two integers and the dictionary by position and returns the total span in
        /// readSize.
        /// </summary>
        public global::SharedLogic.ConcreteSharedLogic.src.Modules.TradeIslandModuleState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // Integers default to 0 and Rewards to null for any index the array does not reach.
            System.Int32 __LastTradeIdHashName__ = default(System.Int32);System.Int32 __LastTradeId__ = default(System.Int32);System.Collections.Generic.Dictionary<System.Int32, System.Int32> __Rewards__ = default(System.Collections.Generic.Dictionary<System.Int32, System.Int32>);
            
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;
                
                switch (key)
                {
                    case 0:
                        __LastTradeIdHashName__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 1:
                        __LastTradeId__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 2:
                        // With a length-2 array the loop ends before this case, so
                        // LastTradeIdHashName and LastTradeId are set and Rewards stays null.
                        __Rewards__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<System.Collections.Generic.Dictionary<System.Int32, System.Int32>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }
            
            // Total bytes from the header through the end of Rewards, or through the last element
            // actually present.
            readSize = offset - startOffset;
            
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.TradeIslandModuleState();
            ____result.LastTradeIdHashName = __LastTradeIdHashName__;
            ____result.LastTradeId = __LastTradeId__;
            ____result.Rewards = __Rewards__;
            return ____result;
        }

    }
    /// <summary>
    /// Two-element array: CurrentStep at index 0, then ExtentedStepData, a dictionary from
    /// TutorialStep to Int16, at index 1.
    /// </summary>
    public sealed class TutorialStateFormatter : MessagePack.Formatters.IMessagePackFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialState>
    {
        public TutorialStateFormatter()
        {
        }
        
        public int Serialize(ref byte[] bytes, int offset, global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialState value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }
            
            var startOffset = offset;
            // The count of 2 must stay equal to the number of writes that follow.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 2);
            // CurrentStep goes through the resolver rather than a primitive writer, so its bytes
            // are whatever the resolver's TutorialStep formatter produces.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep>(formatterResolver).Serialize(ref bytes, offset, value.CurrentStep, formatterResolver);
            // Int16 values and TutorialStep keys are both encoded by formatters the resolver
            // supplies through the dictionary formatter.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep, System.Int16>>(formatterResolver).Serialize(ref bytes, offset, value.ExtentedStepData, formatterResolver);
            return offset - startOffset;
        }        
        
        /// <summary>
        /// Reads CurrentStep and the step dictionary back by position.
        /// </summary>
        public global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialState Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;
            
            // CurrentStep starts as default(TutorialStep) and ExtentedStepData as null. Each keeps
            // that value when the array is too short to hold it.
            global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep __CurrentStep__ = default(global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep);System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep, System.Int16> __ExtentedStepData__ = default(System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep, System.Int16>);
            
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;
                
                switch (key)
                {
                    case 0:
                        // Uses the same resolver lookup as Serialize, so writing and reading agree
                        // as long as the same resolver is passed to both.
                        __CurrentStep__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    case 1:
                        // The dictionary formatter also needs the resolver to handle TutorialStep
                        // as a key type.
                        __ExtentedStepData__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<System.Collections.Generic.Dictionary<global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep, System.Int16>>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }
            
            readSize = offset - startOffset;
            
            // CurrentStep and ExtentedStepData are set on the new object only after both reads
            // succeed.
            var ____result = new global::SharedLogic.ConcreteSharedLogic.src.Modules.TutorialState();
            ____result.CurrentStep = __CurrentStep__;
            ____result.ExtentedStepData = __ExtentedStepData__;
            return ____result;
        }

    }
}
namespace MessagePack.Formatters.ConcreteSharedLogic.Modules
{
    /// <summary>
    /// Stores one BuildContainer as an eleven-element array. Indexes 0 to 2 are LocalPositionX/Y/Z,
    /// 3 is Stability, 4 is BuildPath, 5 is BuildID, 6 is BuildParentID, 7 to 9 are
    /// LocalRotationX/Y/Z, and 10 is Level.
    /// </summary>
    public sealed class BuildContainerFormatter : MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.BuildContainer>
    {
        public BuildContainerFormatter()
        {
        }

        /// <summary>
        /// Writes only primitives through MessagePackBinary, so this Serialize never consults the
        /// resolver.
        /// </summary>
        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.BuildContainer value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            // Eleven is within the 15-element limit of this one-byte header form, which leaves
            // room for four more members before a different header call is needed.
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 11);
            // The three position components take indexes 0, 1 and 2, in that order.
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.LocalPositionX);
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.LocalPositionY);
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.LocalPositionZ);
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.Stability);
            // BuildPath is a single byte, written with the byte writer and read back with ReadByte
            // in case 4.
            offset += global::MessagePack.MessagePackBinary.WriteByte(ref bytes, offset, value.BuildPath);
            // BuildID and BuildParentID sit at 5 and 6, between Stability and the rotation.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.BuildID);
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.BuildParentID);
            // Rotation starts at index 7, after the ids rather than next to the position. Indexes
            // follow this write order, not how the members are grouped in the type.
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.LocalRotationX);
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.LocalRotationY);
            offset += global::MessagePack.MessagePackBinary.WriteSingle(ref bytes, offset, value.LocalRotationZ);
            // Level is index 10, the last. Existing bytes place it there, so new members belong
            // after it.
            offset += global::MessagePack.MessagePackBinary.WriteInt32(ref bytes, offset, value.Level);
            return offset - startOffset;
        }        

        /// <summary>
        /// Reads up to eleven primitives by position and ignores any further elements.
        /// </summary>
        public global::ConcreteSharedLogic.Modules.BuildContainer Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }

            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // Every local starts at 0, whether integer, byte or float, and that is what a member
            // keeps when its index is absent.
            System.Single __LocalPositionX__ = default(System.Single); System.Single __LocalPositionY__ = default(System.Single); System.Single __LocalPositionZ__ = default(System.Single); System.Single __Stability__ = default(System.Single); System.Byte __BuildPath__ = default(System.Byte); System.Int32 __BuildID__ = default(System.Int32); System.Int32 __BuildParentID__ = default(System.Int32); System.Single __LocalRotationX__ = default(System.Single); System.Single __LocalRotationY__ = default(System.Single); System.Single __LocalRotationZ__ = default(System.Single); System.Int32 __Level__ = default(System.Int32);

            // Trace for a length-7 array: indexes 0 to 6 fill position, Stability, BuildPath,
            // BuildID and BuildParentID. The three rotation components and Level stay 0.
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        // ReadSingle pairs with WriteSingle for each float member at indexes 0 to
                        // 3 and 7 to 9.
                        __LocalPositionX__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 1:
                        __LocalPositionY__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 2:
                        __LocalPositionZ__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 3:
                        __Stability__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 4:
                        __BuildPath__ = global::MessagePack.MessagePackBinary.ReadByte(bytes, offset, out readSize);
                        break;
                    case 5:
                        __BuildID__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 6:
                        __BuildParentID__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    case 7:
                        __LocalRotationX__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 8:
                        __LocalRotationY__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 9:
                        __LocalRotationZ__ = global::MessagePack.MessagePackBinary.ReadSingle(bytes, offset, out readSize);
                        break;
                    case 10:
                        // Case 10 reads Level, the final member. Index 11 or higher falls through
                        // to the skip below.
                        __Level__ = global::MessagePack.MessagePackBinary.ReadInt32(bytes, offset, out readSize);
                        break;
                    default:
                        // Skipping whole blocks keeps offset aligned when a writer recorded more
                        // than eleven elements.
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }

            // The span of the entire BuildContainer array, which a containing array formatter
            // needs to find the next container.
            readSize = offset - startOffset;

            // The parameterless constructor runs first, then the eleven values overwrite whatever
            // it set.
            var ____result = new global::ConcreteSharedLogic.Modules.BuildContainer();
            
            ____result.LocalPositionX = __LocalPositionX__;
            ____result.LocalPositionY = __LocalPositionY__;
            ____result.LocalPositionZ = __LocalPositionZ__;
            ____result.Stability = __Stability__;
            ____result.BuildPath = __BuildPath__;
            ____result.BuildID = __BuildID__;
            ____result.BuildParentID = __BuildParentID__;
            ____result.LocalRotationX = __LocalRotationX__;
            ____result.LocalRotationY = __LocalRotationY__;
            ____result.LocalRotationZ = __LocalRotationZ__;
            ____result.Level = __Level__;
            
            return ____result;
        }
    }
    /// <summary>
    /// Wraps BuildContainers' Containers array as the sole element of a one-element array.
    /// </summary>
    public sealed class BuildContainersFormatter : MessagePack.Formatters.IMessagePackFormatter<global::ConcreteSharedLogic.Modules.BuildContainers>
    {
        public BuildContainersFormatter()
        {
        }

        public int Serialize(ref byte[] bytes, int offset, global::ConcreteSharedLogic.Modules.BuildContainers value, global::MessagePack.IFormatterResolver formatterResolver)
        {
            if (value == null)
            {
                return global::MessagePack.MessagePackBinary.WriteNil(ref bytes, offset);
            }

            var startOffset = offset;
            offset += global::MessagePack.MessagePackBinary.WriteFixedArrayHeaderUnsafe(ref bytes, offset, 1);
            // The BuildContainer[] formatter comes from the resolver, and each container is then
            // written by whatever formatter the resolver gives for BuildContainer, such as
            // BuildContainerFormatter if it is registered.
            offset += global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ConcreteSharedLogic.Modules.BuildContainer[]>(formatterResolver).Serialize(ref bytes, offset, value.Containers, formatterResolver);
            return offset - startOffset;
        }        

        /// <summary>
        /// Reads element 0 as a BuildContainer array through the resolver and reports the total
        /// bytes consumed.
        /// </summary>
        public global::ConcreteSharedLogic.Modules.BuildContainers Deserialize(byte[] bytes, int offset, global::MessagePack.IFormatterResolver formatterResolver, out int readSize)
        {
            if (global::MessagePack.MessagePackBinary.IsNil(bytes, offset))
            {
                readSize = 1;
                return null;
            }
            
            var startOffset = offset;
            var length = global::MessagePack.MessagePackBinary.ReadArrayHeader(bytes, offset, out readSize);
            offset += readSize;

            // Stays null when the incoming array has no element 0.
            global::ConcreteSharedLogic.Modules.BuildContainer[] __Containers__ = default(global::ConcreteSharedLogic.Modules.BuildContainer[]);
            
            for (int i = 0; i < length; i++, offset += readSize)
            {
                var key = i;
                
                switch (key)
                {
                    case 0:
                        // The array formatter reports through readSize the bytes used by all
                        // containers together, so the loop steps past the whole array in one move.
                        __Containers__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ConcreteSharedLogic.Modules.BuildContainer[]>(formatterResolver).Deserialize(bytes, offset, formatterResolver, out readSize);
                        break;
                    default:
                        readSize = global::MessagePack.MessagePackBinary.ReadNextBlock(bytes, offset);
                        break;
                }
            }
            
            readSize = offset - startOffset;

            var ____result = new global::ConcreteSharedLogic.Modules.BuildContainers();

            // The array instance produced by the nested formatter becomes Containers directly.
            ____result.Containers = __Containers__;
            
            return ____result;
        }
    }
}
