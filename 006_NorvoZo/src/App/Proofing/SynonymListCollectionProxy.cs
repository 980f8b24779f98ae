/*
 * Wraps a synonym list collection object from the spell assembly. Add is resolved once by
 * reflection and is passed the list's Instance. Enumeration runs over the wrapped object's own
 * IEnumerable, turning each element into a new SynonymListProxy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using NorvoZo.Web.Server.Process.ProxyClasses;

namespace App.Proofing
{
    class SynonymListCollectionProxy : CollectionProxy<SynonymListProxy>
    {
        public class SynonymListEnumerator: CollectionProxyEnumerator<SynonymListProxy>
        {
            public SynonymListEnumerator(IEnumerator p_enumerator) : base(p_enumerator) { }

            /// <summary>
            /// A null element stays null, and any other element gets a new proxy on every read of
            /// Current.
            /// </summary>
            public override SynonymListProxy Current => m_enumerator.Current == null ? null : new SynonymListProxy(m_enumerator.Current);
        }
        static readonly Type s_typeSynonymListCollection;
        static readonly MethodInfo s_miAdd;

        static SynonymListCollectionProxy()
        {
            Assembly _asm = SpellChecker.SpellAssembly;
            if (_asm == null) return;

            s_typeSynonymListCollection = _asm.GetType("NorvoZo.Proofing.SynonymListCollection");

            s_miAdd = s_typeSynonymListCollection.GetMethod("Add");

        }


        public SynonymListCollectionProxy(object p_oSynonymListCollection) : base(p_oSynonymListCollection) { }

        public int Add(SynonymListProxy p_synonymList) => AddSynonymList(p_synonymList);
        public int AddSynonymList(SynonymListProxy p_synonymList) => (int)s_miAdd.Invoke(Instance, new object[] { p_synonymList.Instance });

        /// <summary>
        /// The wrapped object is cast with as, so it must implement IEnumerable for GetEnumerator
        /// to be called on a non-null value.
        /// </summary>
        protected override System.Collections.Generic.IEnumerator<SynonymListProxy> GetEnumerator() => new SynonymListCollectionProxy.SynonymListEnumerator((this.Instance as IEnumerable).GetEnumerator());
    }
}
