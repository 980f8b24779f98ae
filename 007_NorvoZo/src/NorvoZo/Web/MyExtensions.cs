/*
 * Helpers for ConcurrentDictionary: a remove that discards the removed value, and a picker of a
 * random non-negative int key not yet present in the dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

namespace NorvoZo.Web
{
    internal static class MyExtensions
    {
        static readonly RandomNumberGenerator s_rnd = RandomNumberGenerator.Create();

        public static void Remove<TKey, TValue>(
          this ConcurrentDictionary<TKey, TValue> dict, TKey key)
        {
            TValue dummy;
            dict.TryRemove(key, out dummy);
        }
        public static int GetNextFreeRandomKey<TValue>(this ConcurrentDictionary<int, TValue> dict)
        {
            int randomKey = NextRandomKey();
            while (dict.ContainsKey(randomKey))
                randomKey = NextRandomKey();

            return randomKey;
        }
        private static int NextRandomKey()
        {
            byte[] bytes = new byte[4];
            s_rnd.GetBytes(bytes);
            // Masking with int.MaxValue clears the sign bit, so keys range from 0 to 2147483647.
            // Bytes reading as -1 become 2147483647.
            return BitConverter.ToInt32(bytes, 0) & int.MaxValue;
        }
    }
}
