/*
 * Base for proxies over the spell assembly's Dictionary type. The static constructor resolves the
 * type and its properties once, and the instance properties read or write them on Instance.
 * CreateProxyFrom picks the concrete proxy class for a wrapped object.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace NorvoZo.Web.Server.Process.ProxyClasses.TXSpell
{
    abstract class DictionaryProxy : ProxyClass
    {
        static readonly PropertyInfo s_piName;
        static readonly PropertyInfo s_piLanguage;
        static readonly PropertyInfo s_piIsGetSuggestionsEnabled;
        static readonly PropertyInfo s_piIsSelectedAsDefault;
        static readonly PropertyInfo s_piIsSpellCheckingEnabled;



        static DictionaryProxy()
        {
            Assembly _asm = App.Proofing.SpellChecker.SpellAssembly;
            // With no spell assembly, WrappedType and every PropertyInfo stay null.
            if (_asm == null) return;

            WrappedType = _asm.GetType("NorvoZo.Proofing.Dictionary");

            s_piName = WrappedType.GetProperty("Name");
            s_piIsGetSuggestionsEnabled = WrappedType.GetProperty("IsGetSuggestionsEnabled");
            s_piIsSelectedAsDefault = WrappedType.GetProperty("IsSelectedAsDefault");
            s_piIsSpellCheckingEnabled = WrappedType.GetProperty("IsSpellCheckingEnabled");
            s_piLanguage = WrappedType.GetProperty("Language");

        }

        public DictionaryProxy() : base() { }
        public DictionaryProxy(object instance) : base(instance) { }


        public string Name { get => (string)s_piName.GetValue(Instance); set => s_piName.SetValue(Instance, value); }
        public CultureInfo Language { get => (CultureInfo)s_piLanguage.GetValue(Instance); set => s_piLanguage.SetValue(Instance, value); }
        public bool IsGetSuggestionsEnabled => (bool)s_piIsGetSuggestionsEnabled.GetValue(Instance);
        public bool IsSelectedAsDefault => (bool)s_piIsSelectedAsDefault.GetValue(Instance);
        public bool IsSpellCheckingEnabled => (bool)s_piIsSpellCheckingEnabled.GetValue(Instance);

        /// <summary>
        /// Set only in the static constructor. SuggestionDictionariesHandlerProxy uses it as the
        /// element type for arrays it hands to the wrapped side.
        /// </summary>
        public static Type WrappedType { get; }

        public static DictionaryProxy CreateProxyFrom(object instance)
        {
            if (instance == null) return null;

            // Matches on the short type name, not the namespace. An object whose type is named
            // UserDictionary gets a UserDictionaryProxy, and any other name, including a derived
            // type with a name of its own, yields null.
            switch (instance.GetType().Name)
            {
                case "OpenOfficeDictionary": return new App.Proofing.OpenOfficeDictionaryProxy(instance);
                case "UserDictionary": return new App.Proofing.UserDictionaryProxy(instance);
                default: return null;
            }
        }
    }
}
