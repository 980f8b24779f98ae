/*
 * Lets callers create an OpenOffice dictionary object from the spell assembly by name, or wrap an
 * existing one. The static constructor resolves the type once, and the name constructor
 * instantiates it by reflection.
 */
using System;
using System.Reflection;

using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.ProxyClasses;
using NorvoZo.Web.Server.Process.ProxyClasses.TXSpell;

namespace App.Proofing
{
    class OpenOfficeDictionaryProxy : DictionaryProxy
    {
        static readonly Type s_typeOpenOfficeDictionary;


        static OpenOfficeDictionaryProxy()
        {
            Assembly _asm = SpellChecker.SpellAssembly;
            if (_asm == null) return;

            s_typeOpenOfficeDictionary = _asm.GetType("NorvoZo.Proofing.OpenOfficeDictionary");
        }

        public OpenOfficeDictionaryProxy(string p_sName)
        {
            // If the type could not be resolved, Instance stays null, as set by the parameterless
            // base constructor.
            if (s_typeOpenOfficeDictionary == null) return;

            Instance = Activator.CreateInstance(s_typeOpenOfficeDictionary, new object[] { p_sName });
        }

        public OpenOfficeDictionaryProxy(object p_instance) : base(p_instance) { }
    }
}
