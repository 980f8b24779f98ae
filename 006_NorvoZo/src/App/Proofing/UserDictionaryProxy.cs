/*
 * Extends the dictionary proxy with reflected access to an engine user dictionary: checking
 * IsEditable, adding and removing words, and reading the word list. The static constructor caches
 * these members once from the assembly that SpellChecker loaded. The three constructors create a
 * dictionary from a file name, create one with no arguments, or wrap an existing engine object.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using App.Proofing;

namespace App.Proofing
{
    internal class UserDictionaryProxy : NorvoZo.Web.Server.Process.ProxyClasses.TXSpell.DictionaryProxy
    {
        private static readonly System.Type userDictionaryType;

        private static readonly System.Reflection.PropertyInfo isEditableProperty;

        private static readonly System.Reflection.MethodInfo addWordMethod;

        private static readonly System.Reflection.MethodInfo removeWordMethod;

        private static readonly System.Reflection.MethodInfo toArrayMethod;

        static UserDictionaryProxy()
        {
            if (SpellChecker.SpellAssembly == null)
            {
                return;
            }
            userDictionaryType = SpellChecker.SpellAssembly.GetType("NorvoZo.Proofing.UserDictionary");
            isEditableProperty = userDictionaryType.GetProperty("IsEditable");
            addWordMethod = userDictionaryType.GetMethod("AddWord");
            removeWordMethod = userDictionaryType.GetMethod("RemoveWord");
            toArrayMethod = userDictionaryType.GetMethod("ToArray");
        }

        public bool IsEditable
        {
            get
            {
                return (bool)isEditableProperty.GetValue(base.Instance);
            }
        }

        /// <summary>
        /// This constructor and the parameterless one first run the base class's parameterless
        /// constructor and then set Instance. When the assembly is missing, they leave Instance
        /// unset here.
        /// </summary>
        public UserDictionaryProxy(string fileName)
        {
            if (userDictionaryType == null)
            {
                return;
            }
            base.Instance = Activator.CreateInstance(userDictionaryType, new object[1] { fileName });
        }

        public UserDictionaryProxy()
        {
            if (userDictionaryType == null)
            {
                return;
            }
            base.Instance = Activator.CreateInstance(userDictionaryType);
        }

        public UserDictionaryProxy(object instance)
            : base(instance)
        {
        }

        /// <summary>
        /// Invokes the engine method with a one-element argument array and returns its bool result
        /// unchanged.
        /// </summary>
        public bool AddWord(string word)
        {
            return (bool)addWordMethod.Invoke(base.Instance, new object[1] { word });
        }

        public bool RemoveWord(string word)
        {
            return (bool)removeWordMethod.Invoke(base.Instance, new object[1] { word });
        }

        /// <summary>
        /// Casts the engine's return value to string[], so a return of any other type throws
        /// InvalidCastException.
        /// </summary>
        public string[] ToArray()
        {
            return (string[])toArrayMethod.Invoke(base.Instance, null);
        }
    }
}
