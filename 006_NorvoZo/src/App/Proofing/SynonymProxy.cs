/*
 * Read-only reflection proxy over one engine synonym, exposing its Text and Name. It has no
 * constructor that creates an engine object, so it can only wrap objects the engine hands back.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using App.Proofing;

namespace App.Proofing
{
    internal class SynonymProxy : NorvoZo.Web.Server.Process.ProxyClasses.ProxyClass
    {
        private static readonly System.Type synonymType;

        private static readonly System.Reflection.PropertyInfo textProperty;

        private static readonly System.Reflection.PropertyInfo nameProperty;

        static SynonymProxy()
        {
            if (SpellChecker.SpellAssembly == null)
            {
                return;
            }
            // Stays null when SpellChecker found no assembly, and both properties then cannot be
            // used.
            synonymType = SpellChecker.SpellAssembly.GetType("NorvoZo.Proofing.Synonym");
            nameProperty = synonymType.GetProperty("Name");
            textProperty = synonymType.GetProperty("Text");
        }

        public SynonymProxy(object instance)
            : base(instance)
        {
        }

        public string Text
        {
            get
            {
                return (string)textProperty.GetValue(base.Instance);
            }
        }

        public string Name
        {
            get
            {
                return (string)nameProperty.GetValue(base.Instance);
            }
        }
    }
}
