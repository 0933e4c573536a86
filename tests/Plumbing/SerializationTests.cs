/*
 * Checks persistence at the byte level. One test asks the core for every available module type and
 * takes the state type from the module's generic base class. It round-trips each serialized state
 * through Serializer and requires identical bytes. The other tests check that SafeInt, SafeLong,
 * SafeFloat and SafeByte keep their values, also through serialization. Last, altering a SafeInt's
 * stored bytes must call CryptoData.OnCheatDetect and throw on each access.
 */
using System;
using System.Linq;
using System.Reflection;
using ConcreteSharedLogic.src;
using SharedLogic;
using SharedLogic.Core;
using Xunit;

namespace Tests.Plumbing
{
    /// <summary>Module states through the generated formatters, and numbers kept against memory cheats.</summary>
    public class SerializationTests
    {
        /// <summary>
        /// Deserialize needs the state type as a type argument, so this is generic and is reached
        /// by reflection through MakeGenericMethod.
        /// </summary>
        private static byte[] RoundTrip<T>(byte[] bytes)
        {
            return Serializer.Serialize(Serializer.Deserialize<T>(bytes));
        }

        [Fact]
        public void EveryModuleState_SurvivesItsFormatterByteForByte()
        {
            using (new World())
            {
                var core = UnitySharedLogic.Instance.SharedLogic;
                var roundTrip = typeof(SerializationTests).GetMethod(nameof(RoundTrip), BindingFlags.NonPublic | BindingFlags.Static);
                foreach (var type in core.AvailableTypes())
                {
                    var bytes = core.Get(type).GetSerializedState();
                    // Uses the first generic argument of the module's direct base type as its
                    // state type, so each module's base must carry the state type there.
                    var stateType = type.BaseType.GetGenericArguments()[0];
                    // The target is null because RoundTrip is static.
                    var again = (byte[])roundTrip.MakeGenericMethod(stateType).Invoke(null, new object[] { bytes });
                    Assert.True(bytes.SequenceEqual(again), type.Name);
                }
            }
        }

        [Theory]
        [InlineData(int.MinValue)]
        [InlineData(-5)]
        [InlineData(0)]
        [InlineData(70000)]
        [InlineData(int.MaxValue)]
        public void SafeNumbers_KeepTheirValues_ThroughASave(int value)
        {
            var safeInt = new SafeInt { Value = value };
            // Multiplying by 3L is done in long, so int.MaxValue gives 6442450941 without
            // overflow.
            var safeLong = new SafeLong { Value = value * 3L };
            var safeFloat = new SafeFloat { Value = value / 7f };
            // The cast wraps: 70000 gives 112, -5 gives 251, int.MaxValue 255 and int.MinValue 0,
            // so SafeByte is tested on the truncated byte.
            var safeByte = new SafeByte { Value = (byte)value };

            Assert.Equal(value, safeInt.Value);
            Assert.Equal(value * 3L, safeLong.Value);
            Assert.Equal(value / 7f, safeFloat.Value);
            Assert.Equal((byte)value, safeByte.Value);

            var loaded = Serializer.Deserialize<SafeInt>(Serializer.Serialize(safeInt));
            Assert.Equal(value, loaded.Value);
            // A deserialized SafeInt must still accept a new value and read it back.
            loaded.Value = value - 1;
            Assert.Equal(value - 1, loaded.Value);
            Assert.Equal(value * 3L, Serializer.Deserialize<SafeLong>(Serializer.Serialize(safeLong)).Value);
        }

        [Fact]
        public void TamperedSafeNumber_ReportsTheCheatAndThrows()
        {
            var detected = 0;
            // OnCheatDetect is a shared static, so it is saved here and restored in finally even
            // when an assert fails.
            var handler = CryptoData.OnCheatDetect;
            CryptoData.OnCheatDetect = () => detected++;
            try
            {
                var money = new SafeInt { Value = 10 };
                for (var i = 0; i < money.Crypto.Data.Length; i++)
                {
                    // XOR with 0x40 flips one bit in every stored byte, so the data no longer
                    // matches what was written for 10.
                    money.Crypto.Data[i] ^= 0x40;
                }

                Assert.Throws<Exception>(() => money.Value);
                Assert.Throws<Exception>(() => money.Value = 11);
                // One detection for the read and one for the write: each access checks the data
                // and reports before throwing.
                Assert.Equal(2, detected);
            }
            finally
            {
                CryptoData.OnCheatDetect = handler;
            }
        }
    }
}
