// Replacement for BsDiff.BinaryPatchUtility (not served by any registry): own block-matching COPY/INSERT patch format, written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BsDiff
{
    /// <summary>
    /// Patches use this class's own layout, not the BsDiff library's bzip2-compressed BSDIFF40
    /// format, so a patch from one cannot be applied by the other.
    /// </summary>
    public static class BinaryPatchUtility
    {
        // Patch layout: magic "SPATCH01", old length and new length (7-bit encoded), then operations,
        // each an opcode byte: COPY (old offset, length), INSERT (length, bytes) or END.
        private static readonly byte[] _magic = Encoding.ASCII.GetBytes("SPATCH01");
        private const byte OpEnd = 0;
        private const byte OpCopy = 1;
        private const byte OpInsert = 2;
        private const int KeySize = 8;
        private const int MinMatch = 12;

        public static void Create(byte[] oldData, byte[] newData, Stream output)
        {
            // Null old or new data is treated as empty here, whereas the library throws
            // ArgumentNullException.
            oldData ??= Array.Empty<byte>();
            newData ??= Array.Empty<byte>();
            // The output stream need not be seekable here; the library rejects an output stream it
            // cannot seek.
            if (output == null)
            {
                throw new ArgumentNullException(nameof(output));
            }

            var writer = new BinaryWriter(output, Encoding.UTF8, leaveOpen: true);
            writer.Write(_magic);
            writer.Write7BitEncodedInt64(oldData.Length);
            writer.Write7BitEncodedInt64(newData.Length);

            // Index every 8-byte run of the old data by its first occurrence.
            var index = new Dictionary<ulong, int>();
            for (int i = 0; i + KeySize <= oldData.Length; i++)
            {
                index.TryAdd(BitConverter.ToUInt64(oldData, i), i);
            }

            int pos = 0;
            int insertStart = 0;
            int lastOldEnd = 0;
            while (pos < newData.Length)
            {
                int pending = pos - insertStart;
                int bestOffset = -1;
                int bestLength = 0;

                // Candidates: continuing after the previous copy (edit in place or inserted bytes), then the index.
                Consider(oldData, newData, pos, lastOldEnd + pending, ref bestOffset, ref bestLength);
                Consider(oldData, newData, pos, lastOldEnd, ref bestOffset, ref bestLength);
                if (pos + KeySize <= newData.Length && index.TryGetValue(BitConverter.ToUInt64(newData, pos), out int found))
                {
                    Consider(oldData, newData, pos, found, ref bestOffset, ref bestLength);
                }

                if (bestLength < MinMatch)
                {
                    pos++;
                    continue;
                }

                // Grow the match backwards into the bytes waiting to be inserted.
                while (pos > insertStart && bestOffset > 0 && oldData[bestOffset - 1] == newData[pos - 1])
                {
                    pos--;
                    bestOffset--;
                    bestLength++;
                }

                WriteInsert(writer, newData, insertStart, pos - insertStart);
                writer.Write(OpCopy);
                writer.Write7BitEncodedInt64(bestOffset);
                writer.Write7BitEncodedInt64(bestLength);
                pos += bestLength;
                insertStart = pos;
                lastOldEnd = bestOffset + bestLength;
            }

            WriteInsert(writer, newData, insertStart, newData.Length - insertStart);
            writer.Write(OpEnd);
            writer.Flush();
        }

        public static void Apply(Stream input, Func<Stream> openPatchStream, Stream output)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }
            if (openPatchStream == null)
            {
                throw new ArgumentNullException(nameof(openPatchStream));
            }
            if (output == null)
            {
                throw new ArgumentNullException(nameof(output));
            }

            var oldBuffer = new MemoryStream();
            input.CopyTo(oldBuffer);
            byte[] oldData = oldBuffer.ToArray();

            using Stream patch = openPatchStream() ?? throw new InvalidDataException("No patch stream.");
            byte[] result;
            try
            {
                result = ReadPatch(oldData, new BinaryReader(patch, Encoding.UTF8, leaveOpen: true));
            }
            catch (Exception e) when (e is EndOfStreamException || e is FormatException || e is OverflowException)
            {
                throw new InvalidDataException("Corrupt patch.", e);
            }
            output.Write(result, 0, result.Length);
        }

        private static byte[] ReadPatch(byte[] oldData, BinaryReader reader)
        {
            byte[] magic = reader.ReadBytes(_magic.Length);
            if (!magic.AsSpan().SequenceEqual(_magic))
            {
                throw new InvalidDataException("Not a patch.");
            }
            long oldLength = reader.Read7BitEncodedInt64();
            long newLength = reader.Read7BitEncodedInt64();
            if (oldLength != oldData.Length)
            {
                throw new InvalidDataException("Patch was made for different old data.");
            }
            if (newLength < 0 || newLength > Array.MaxLength)
            {
                throw new InvalidDataException("Bad new length in patch.");
            }

            var result = new byte[newLength];
            long written = 0;
            while (true)
            {
                byte op = reader.ReadByte();
                if (op == OpEnd)
                {
                    break;
                }
                if (op == OpCopy)
                {
                    long offset = reader.Read7BitEncodedInt64();
                    long length = reader.Read7BitEncodedInt64();
                    if (offset < 0 || length < 0 || offset + length > oldData.Length || written + length > newLength)
                    {
                        throw new InvalidDataException("COPY out of range.");
                    }
                    Array.Copy(oldData, offset, result, written, length);
                    written += length;
                }
                else if (op == OpInsert)
                {
                    long length = reader.Read7BitEncodedInt64();
                    if (length < 0 || written + length > newLength)
                    {
                        throw new InvalidDataException("INSERT out of range.");
                    }
                    reader.BaseStream.ReadExactly(result, (int)written, (int)length);
                    written += length;
                }
                else
                {
                    throw new InvalidDataException("Unknown patch operation " + op + ".");
                }
            }
            if (written != newLength)
            {
                throw new InvalidDataException("Patch produced the wrong length.");
            }
            return result;
        }

        private static void Consider(byte[] oldData, byte[] newData, int newPos, int oldPos, ref int bestOffset, ref int bestLength)
        {
            if (oldPos < 0 || oldPos >= oldData.Length)
            {
                return;
            }
            int length = 0;
            int max = Math.Min(oldData.Length - oldPos, newData.Length - newPos);
            while (length < max && oldData[oldPos + length] == newData[newPos + length])
            {
                length++;
            }
            if (length > bestLength)
            {
                bestOffset = oldPos;
                bestLength = length;
            }
        }

        private static void WriteInsert(BinaryWriter writer, byte[] data, int start, int length)
        {
            if (length == 0)
            {
                return;
            }
            writer.Write(OpInsert);
            writer.Write7BitEncodedInt64(length);
            writer.Write(data, start, length);
        }
    }
}
