/*
 * Keeps a map from random uids to element hash codes so that elements can be referred to by uid.
 * Elements are matched only by GetHashCode, so two elements with equal hash codes cannot be told
 * apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class IDManager<T> where T : class
    {
        protected Dictionary<int, int> m_ids = new Dictionary<int, int>();
        protected Random m_rand = new Random();

        public void Register(IEnumerable<T> collection)
        {
            foreach (var elem in collection)
                Register(elem);
        }

        public void Register(T element)
        {
            int hashcode = element.GetHashCode();

            int uid;

            // Random.Next returns a non-negative int, so every uid is at least 0.
            do
                uid = this.m_rand.Next();
            while (this.m_ids.ContainsValue(uid));

            // Registering the same element twice stores two uids for one hash code.
            this.m_ids.Add(uid, hashcode);
        }

        public bool Contains(int uid)
        {
            return this.m_ids.ContainsKey(uid);
        }

        public void Unregister(T element)
        {
            int? uid = GetRegisteredUID(element);

            if (!uid.HasValue)
                return;

            this.m_ids.Remove(uid.Value);
        }

        public int? GetRegisteredUID(T element)
        {
            int hashcode = element.GetHashCode();

            if (!this.m_ids.ContainsValue(hashcode))
                return null;

            // This is a linear scan. With duplicates, the first entry in enumeration order wins,
            // and Unregister removes only that one.
            return m_ids.First(kv => kv.Value == hashcode).Key;
        }

        private int? GetRegisteredHashCode(int uid)
        {
            if (m_ids.ContainsKey(uid))
                return m_ids[uid];

            return null;
        }
    }
}
