/*
 * Stores small numeric values scattered inside a larger byte buffer so they are not held as plain
 * bytes. CryptoData puts each value byte in a randomly chosen free slot of Data, records the slot
 * in Order, and keeps a checksum in Hash that reads and writes verify first. SafeByte, SafeFloat,
 * SafeInt and SafeLong each own one CryptoData sized for their type. They split the value into
 * bytes for Set, rebuild it from Get, and zero their scratch array afterwards. Data, Order and
 * Hash are serialized with MessagePack; the slot bitmap is not, and is rebuilt empty after
 * deserialization.
 */
using System;
using MessagePack;
using SharedLogic.Extensions;

namespace SharedLogic
{
    [MessagePackObject(false)]
    public class CryptoData : IMessagePackSerializationCallbackReceiver
    {
        [Key(0)]
        public byte[] Data;

        /// <summary>
        /// One bit per Data slot, set while that slot holds a live value byte; slot k is bit k % 8
        /// of bitmap byte k / 8.
        /// </summary>
        byte[] _map;

        [Key(1)]
        public byte[] Order;
        [Key(2)]
        public int Hash;

        readonly Random _r = new Random();

        public CryptoData()
        {
        }

        /// <summary>
        /// size is the buffer length and targetLength the number of value bytes; Create needs at
        /// least as many slots as value bytes, or its search for a free slot could not finish.
        /// </summary>
        public CryptoData(byte size, byte targetLength)
        {
            if (size < targetLength)
            {
                throw new ArgumentException("size must be great or equal targetLength");
            }

            Data = new byte[size];
            // The bitmap needs one byte per eight slots, rounded up: size 12 gives 12 / 8 = 1,
            // plus 1 for the remainder, so 2 bytes.
            int len = size / 8;
            if (size % 8 > 0)
            {
                len++;
            }

            _map = new byte[len];
            Order = new byte[targetLength];
            // Hash starts as the checksum of the all-zero buffer, so the first Get or Set passes
            // CheckHash.
            Hash = Data.ComputeHash();
        }

        /// <summary>
        /// Invoked by CheckHash just before it throws; the default does nothing and callers may
        /// assign their own handler.
        /// </summary>
        public static Action OnCheatDetect = () =>
        {
        };

        /// <summary>
        /// Overwrites the first buffer byte without refreshing Hash, so the next Get or Set fails
        /// CheckHash.
        /// </summary>
        public void MakeFuck()
        {
            Data[0] = 255;
        }

        /// <summary>
        /// Copies array[0..Order.Length) into random unused slots, one byte per slot, then
        /// recomputes Hash over the whole buffer; array must hold at least Order.Length bytes.
        /// </summary>
        public void Create(ref byte[] array, bool check = true)
        {
            if (check)
            {
                CheckHash();
            }

            byte targetLength = (byte) Order.Length;
            for (short t = 0; t < targetLength; t++)
            {
                bool done = false;
                while (!done)
                {
                    // Draws slots until one has a clear bit, so a free slot must exist. Example: k
                    // = 10 is bit 2 (mask 4) of bitmap byte 1.
                    int k = _r.Next(0, Data.Length);
                    int idRowInMap = k / 8;
                    int indexByteInMapByte = k % 8;

                    if (!GetBit(_map[idRowInMap], GetMask(indexByteInMapByte)))
                    {
                        Order[t] = (byte) k;

                        WriteBit(ref _map[idRowInMap], GetMask(indexByteInMapByte));
                        // Bytes left at slots freed by Clear are not erased and stay in Data next
                        // to the new ones.
                        Data[k] = array[t];
                        done = true;
                    }
                }
            }

            // The new checksum covers the bytes just written, so later CheckHash calls compare
            // against it.
            Hash = Data.ComputeHash();
        }

        /// <summary>
        /// Verifies Hash, then reads each value byte back through Order; array.Length must not
        /// exceed Order.Length.
        /// </summary>
        public void Get(ref byte[] array)
        {
            CheckHash();
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = Data[Order[i]];
            }
        }

        public void Set(ref byte[] array)
        {
            // Frees the previous slots first so Create can reuse them; without this each Set would
            // use up slots until the free-slot search could no longer finish.
            Clear();
            Create(ref array);
        }

        /// <summary>
        /// Clears only the bitmap bits named in Order; Data keeps its bytes. Right after
        /// deserialization the bitmap is already all clear, so this changes nothing.
        /// </summary>
        private void Clear()
        {
            for (short t = 0; t < Order.Length; t++)
            {
                int k = Order[t];
                int idRowInMap = k / 8;
                int indexByteInMapByte = k % 8;
                ClearBit(ref _map[idRowInMap], GetMask(indexByteInMapByte));
            }
        }


        private byte GetMask(int bitInByteIndex)
        {
            // Example: index 3 gives mask 8.
            return (byte) (1 << bitInByteIndex);
        }

        private bool GetBit(byte b, byte mask)
        {
            return (b & mask) != 0;
        }

        private void WriteBit(ref byte b, byte mask)
        {
            b = (byte) (b | mask);
        }

        private void ClearBit(ref byte b, byte mask)
        {
            b = (byte) (b & ~mask);
        }

        /// <summary>
        /// Calls OnCheatDetect and throws when Data no longer matches the stored Hash, for instance
        /// after a direct write to Data.
        /// </summary>
        void CheckHash()
        {
            if (Hash != Data.ComputeHash())
            {
                OnCheatDetect();
                throw new Exception("try to cheating");
            }
        }

        public void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// Rebuilds the unserialized bitmap as all clear bits, with the same rounding as the
        /// constructor; Order from the payload still locates the stored bytes.
        /// </summary>
        public void OnAfterDeserialize()
        {
            int len = Data.Length / 8;
            if (Data.Length % 8 > 0)
            {
                len++;
            }

            _map = new byte[len];
        }
    }

    [MessagePackObject(false)]
    public class SafeByte
    {
        /// <summary>
        /// Three slots hold the single value byte.
        /// </summary>
        [Key(0)]
        public CryptoData Crypto = new CryptoData(3, 1);

        byte[] _array = new byte[1];

        /// <summary>
        /// The getter verifies and copies the byte out; the setter stores it and then zeroes the
        /// scratch array so the plain value is not left there.
        /// </summary>
        [IgnoreMember]
        public byte Value
        {
            get
            {
                Crypto.Get(ref _array);
                return _array[0];
            }
            set
            {
                _array[0] = value;
                Crypto.Set(ref _array);
                _array[0] = 0;
            }
        }
    }

    [MessagePackObject(false)]
    public partial class SafeFloat
    {
        /// <summary>
        /// Nine slots hold the four bytes of the float's bit pattern.
        /// </summary>
        [Key(0)]
        public CryptoData Crypto = new CryptoData(9, 4);

        byte[] _array = new byte[4];

        [IgnoreMember]
        public float Value
        {
            get
            {
                Crypto.Get(ref _array);
                return ToSingle(_array);
            }
            set
            {
                // Takes the float's raw bits as an unsigned int and splits them lowest byte first:
                // 1.0f has bits 0x3F800000, giving 00 00 80 3F.
                var bits = (uint)BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
                _array[0] = (byte)(bits);
                _array[1] = (byte)(bits >> 8);
                _array[2] = (byte)(bits >> 16);
                _array[3] = (byte)(bits >> 24);

                Crypto.Set(ref _array);

                _array[0] = 0;
                _array[1] = 0;
                _array[2] = 0;
                _array[3] = 0;
            }
        }

        /// <summary>
        /// Reassembles the bytes lowest first, matching the setter's layout.
        /// </summary>
        static uint ToUInt32(byte[] value)
        {
            return (uint)(value[0] << 0) | (uint)(value[1] << 8) | (uint)(value[2] << 16) | (uint)(value[3] << 24);
        }

        static float ToSingle(byte[] value)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(ToUInt32(value)), 0);
        }
    }

    [MessagePackObject(false)]
    public class SafeInt
    {
        [Key(0)]
        public CryptoData Crypto = new CryptoData(9, sizeof(int));

        byte[] _array = new byte[sizeof(int)];

        [IgnoreMember]
        public int Value
        {
            get
            {
                Crypto.Get(ref _array);
                // Bytes are kept most significant first, the reverse of SafeFloat: 258 is stored
                // as 0 0 1 2 and rebuilt as 2 | 1 << 8. A leading byte of 255 shifts into the sign
                // bit, so negative values come back intact.
                int val = _array[3];
                val |= _array[2] << 8;
                val |= _array[1] << 16;
                val |= _array[0] << 24;

                return val;
            }
            set
            {
                _array[0] = (byte)(value >> 24);
                _array[1] = (byte)(value >> 16);
                _array[2] = (byte)(value >> 8);
                _array[3] = (byte)(value);

                Crypto.Set(ref _array);

                _array[0] = 0;
                _array[1] = 0;
                _array[2] = 0;
                _array[3] = 0;
            }
        }
    }

    [MessagePackObject(false)]
    public class SafeLong
    {
        /// <summary>
        /// Twelve slots hold the eight value bytes.
        /// </summary>
        [Key(0)]
        public CryptoData Crypto = new CryptoData(12, 8);

        byte[] _array = new byte[8];

        [IgnoreMember]
        public long Value
        {
            get
            {
                Crypto.Get(ref _array);
                return BytesToLong(_array);
            }
            set
            {
                SetBytes(value);
                Crypto.Set(ref _array);
                _array[0] = 0;
                _array[1] = 0;
                _array[2] = 0;
                _array[3] = 0;
                _array[4] = 0;
                _array[5] = 0;
                _array[6] = 0;
                _array[7] = 0;
            }
        }


        private void SetBytes(long l)
        {
            // Writes from the last index down, so the array is most significant byte first: 0x0102
            // ends with [6] = 1 and [7] = 2.
            for (int i = sizeof(long) - 1; i >= 0; i--)
            {
                _array[i] = (byte)(l & byte.MaxValue);
                l >>= 8;
            }
        }

        /// <summary>
        /// This function converts an array of bytes to a long value
        /// </summary>
        long BytesToLong(byte[] b)
        {
            // Reads index 0 first and shifts it up as each later byte arrives, which undoes
            // SetBytes.
            long result = 0;
            for (int i = 0; i < 8; i++)
            {
                //Shift a byte
                result <<= 8;
                //Take a byte
                result |= (b[i] & 0xFF);
            }

            return result;
        }
    }

    public class SafeShort
    {
    }
}
