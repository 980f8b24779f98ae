/*
 * Reflection proxy for the engine's synonym list type, built on the assembly that SpellChecker
 * loaded. The static constructor caches the type and three of its properties. An instance either
 * creates a new list from a name or wraps an existing engine list, such as one from
 * SpellChecker.SynonymLists. SpellChecker.CreateSynonyms unwraps Instance to pass the real list to
 * the engine.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using App.Proofing;

namespace App.Proofing
{
    internal class SynonymListProxy : NorvoZo.Web.Server.Process.ProxyClasses.ProxyClass
    {
        private static readonly System.Type synonymListType;

        private static readonly System.Reflection.PropertyInfo nameProperty;

        private static readonly System.Reflection.PropertyInfo languageProperty;

        private static readonly System.Reflection.PropertyInfo isSelectedAsDefaultProperty;

        static SynonymListProxy()
        {
            // Reading SpellChecker.SpellAssembly runs SpellChecker's static constructor first, so
            // the lookups below see the assembly it loaded.
            if (SpellChecker.SpellAssembly == null)
            {
                return;
            }
            synonymListType = SpellChecker.SpellAssembly.GetType("NorvoZo.Proofing.SynonymList");
            isSelectedAsDefaultProperty = synonymListType.GetProperty("IsSelectedAsDefault");
            languageProperty = synonymListType.GetProperty("Language");
            nameProperty = synonymListType.GetProperty("Name");
        }

        public SynonymListProxy(string name)
            : base(null)
        {
            if (synonymListType == null)
            {
                return;
            }
            // Calls the list constructor that takes one argument, the name. Without the assembly,
            // no object is created.
            base.Instance = Activator.CreateInstance(synonymListType, new object[1] { name });
        }

        public SynonymListProxy(object instance)
            : base(instance)
        {
        }

        public string Name
        {
            get
            {
                return (string)nameProperty.GetValue(base.Instance);
            }
            set
            {
                nameProperty.SetValue(base.Instance, value);
            }
        }

        public System.Globalization.CultureInfo Language
        {
            get
            {
                // Returned as a CultureInfo, whereas SpellChecker.Language is a string.
                return (System.Globalization.CultureInfo)languageProperty.GetValue(base.Instance);
            }
        }

        public bool IsSelectedAsDefault
        {
            get
            {
                return (bool)isSelectedAsDefaultProperty.GetValue(base.Instance);
            }
        }
    }
}
