/*
 * Removes duplicates from a sequence by comparing a key taken from each element rather than the
 * elements themselves. DistinctBy passes the key function to By, which wraps it in a comparer, and
 * then hands that comparer to LINQ Distinct, which keeps the first element seen for each key.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

namespace NorvoZo.Web.Server.Process
{
    internal static class Compare
    {
        public static IEnumerable<T> DistinctBy<T, TIdentity>(this IEnumerable<T> source, Func<T, TIdentity> identitySelector)
        {
            return source.Distinct(By<T, TIdentity>(identitySelector));
        }

        public static IEqualityComparer<TSource> By<TSource, TIdentity>(Func<TSource, TIdentity> identitySelector)
        {
            return new IdentityComparer<TSource, TIdentity>(identitySelector);
        }

        private class IdentityComparer<T, TIdentity> : IEqualityComparer<T>
        {
            [Obfuscation(Exclude = true)]
            private readonly Func<T, TIdentity> m_identitySelector;

            public IdentityComparer(Func<T, TIdentity> identitySelector)
            {
                this.m_identitySelector = identitySelector;
            }

            public bool Equals(T x, T y)
            {
                // This resolves to the static object.Equals on the two keys, so two null keys
                // count as equal and a null key never matches a non-null one.
                return Equals(this.m_identitySelector(x), this.m_identitySelector(y));
            }

            public int GetHashCode(T obj)
            {
                TIdentity identity = this.m_identitySelector(obj);
                // A null key hashes to 0, which matches Equals treating two null keys as equal.
                return identity == null ? 0 : identity.GetHashCode();
            }
        }
    }
}
