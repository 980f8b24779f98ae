using System.Collections.Generic;
using NorvoZo.Web.Server.Process.ProxyClasses.TXSpell;

namespace App.Proofing
{
    /// <summary>
    /// Collects the name and editability of the user dictionaries of a spell checker, as the
    /// client's user dictionary list shows them.
    /// </summary>
    internal class DictionaryInfoCollector
    {
        public object[] info;

        public void LoadSpellInfo(SpellChecker spellChecker)
        {
            var list = new List<object>();
            foreach (DictionaryProxy dictionary in spellChecker.Dictionaries)
            {
                var userDictionary = dictionary as UserDictionaryProxy;
                if (userDictionary != null)
                    list.Add(new { name = userDictionary.Name, isEditable = userDictionary.IsEditable });
            }
            info = list.ToArray();
        }
    }
}
