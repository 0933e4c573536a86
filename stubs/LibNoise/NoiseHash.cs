// Replacement for LibNoise.Unity (not served by any registry): own integer hashing shared by the noise generators.
namespace LibNoise.Unity
{
    internal static class NoiseHash
    {
        // Mixes a lattice point and a seed into 32 well-scrambled bits.
        public static uint Hash(int x, int y, int z, int seed)
        {
            unchecked
            {
                uint h = (uint)seed * 0x9E3779B9u;
                h ^= (uint)x * 0x85EBCA6Bu;
                h = (h << 13) | (h >> 19);
                h ^= (uint)y * 0xC2B2AE35u;
                h = (h << 11) | (h >> 21);
                h ^= (uint)z * 0x27D4EB2Fu;
                h ^= h >> 16;
                h *= 0x7FEB352Du;
                h ^= h >> 15;
                h *= 0x846CA68Bu;
                h ^= h >> 16;
                return h;
            }
        }

        // Maps 10 bits of a hash (starting at bit shift) to [-1, 1].
        public static double Signed(uint hash, int shift)
        {
            return ((hash >> shift) & 0x3FF) / 511.5 - 1.0;
        }

        public static int Floor(double value)
        {
            return value >= 0.0 ? (int)value : (int)value - 1;
        }
    }
}
