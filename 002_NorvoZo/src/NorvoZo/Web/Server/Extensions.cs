using System.Collections.Concurrent;

namespace NorvoZo.Web.Server
{
    static class Extensions
    {
        public static bool TryRemove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dict, TKey key)
        {
            TValue _;

            return dict.TryRemove(key, out _);
        }
    }
}
