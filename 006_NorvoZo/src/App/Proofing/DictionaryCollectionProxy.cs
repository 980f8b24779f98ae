/*
 * Wraps a dictionary collection object from the spell-checking assembly, which is reached only
 * through reflection. The static constructor looks up the wrapped type and its Add, GetItem and
 * Remove methods once. The instance methods invoke those on Instance, passing each DictionaryProxy
 * argument's Instance and turning results back into proxies through
 * DictionaryProxy.CreateProxyFrom. Enumeration runs over the wrapped object's own IEnumerable, one
 * proxy per element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using NorvoZo.Web.Server.Process.ProxyClasses;
using NorvoZo.Web.Server.Process.ProxyClasses.TXSpell;

namespace App.Proofing
{
    class DictionaryCollectionProxy : CollectionProxy<DictionaryProxy>
    {
        public class DictionaryCollectionEnumerator : CollectionProxyEnumerator<DictionaryProxy>
        {
            public DictionaryCollectionEnumerator(IEnumerator p_enumerator) : base(p_enumerator) { }

            /// <summary>
            /// Each read builds a new proxy from the current element. An element whose runtime type
            /// CreateProxyFrom does not recognize comes back as null, the same as a null element.
            /// </summary>
            public override DictionaryProxy Current => m_enumerator.Current == null ? null : DictionaryProxy.CreateProxyFrom(m_enumerator.Current);
        }


        static readonly Type s_typeDictionaryCollection;
        static readonly MethodInfo s_miAdd;
        static readonly MethodInfo s_miGetItem;
        static readonly MethodInfo s_miRemove;


        static DictionaryCollectionProxy()
        {
            Assembly _asm = SpellChecker.SpellAssembly;
            // Without the spell assembly every cached member stays null, so a later Add,
            // GetDictionary or Remove call fails when it tries to invoke them.
            if (_asm == null) return;

            s_typeDictionaryCollection = _asm.GetType("NorvoZo.Proofing.DictionaryCollection");
            s_miAdd = s_typeDictionaryCollection.GetMethod("Add");
            s_miGetItem = s_typeDictionaryCollection.GetMethod("GetItem");
            s_miRemove = s_typeDictionaryCollection.GetMethod("Remove");
        }

        public DictionaryCollectionProxy(object instance) : base(instance) { }


        public DictionaryProxy GetDictionary(string p_sName)
            => DictionaryProxy.CreateProxyFrom(s_miGetItem.Invoke(Instance, new object[] { p_sName }));

        public void RemoveDictionary(DictionaryProxy p_dictionary) => s_miRemove.Invoke(Instance, new object[] { p_dictionary.Instance });

        public void Remove(DictionaryProxy p_dictionary) => RemoveDictionary(p_dictionary);
        public int Add(DictionaryProxy p_dictionary) => AddDictionary(p_dictionary);
        public int AddDictionary(DictionaryProxy p_dictionary) => (int)s_miAdd.Invoke(Instance, new object[] { p_dictionary.Instance });

        protected override IEnumerator<DictionaryProxy> GetEnumerator() => new DictionaryCollectionProxy.DictionaryCollectionEnumerator((this.Instance as IEnumerable).GetEnumerator());
    }
}
