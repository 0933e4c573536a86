/*
 * Turns bytes, strings, types and methods into 32-bit hashes used as identifiers; every overload
 * ends in the byte-array one, and string results are memoized in a static dictionary, so repeated
 * sort comparisons cost only a lookup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace SharedLogic.Extensions
{
    public static class HashHelper
    {
        private static readonly Dictionary<string, int> CalculatedHashses = new Dictionary<string, int>();

        /// <summary>
        /// Создает хэш Fowler Noll Vo 1a с конечным сжатием.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static int ComputeHash(this byte[] data)
        {
            // unchecked lets the multiply wrap and the large offset constant cast to int.
            unchecked
            {
                const int p = 16777619;
                var hash = (int) 2166136261;

                for (var i = 0; i < data.Length; i++)
                    hash = (hash ^ data[i]) * p;

                // Extra shift-xor rounds mix the last bytes into all bits.
                hash += hash << 13;
                hash ^= hash >> 7;
                hash += hash << 3;
                hash ^= hash >> 17;
                hash += hash << 5;
                return hash;
            }
        }

        public static int ComputeHash(this Type type)
        {
            return type.ToString().ComputeHash();
        }

        public static int ComputeHash(this MethodInfo mtd)
        {
            // Only the declaring type and the name are hashed, so overloads of one method get the
            // same value.
            return (mtd.DeclaringType + "." + mtd.Name).ComputeHash();
        }

        public static int ComputeHash(this string str)
        {
            if (!CalculatedHashses.ContainsKey(str))
            {
                CalculatedHashses[str] = Encoding.BigEndianUnicode.GetBytes(str).ComputeHash();
            }

            return CalculatedHashses[str];
        }
    }
}
