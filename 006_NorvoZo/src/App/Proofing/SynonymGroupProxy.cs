/*
 * Exposes a synonym group object from the spell assembly through reflection. Its part of speech
 * comes back as a string and its synonyms as an array of SynonymProxy, and both are read from the
 * wrapped object on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using NorvoZo.Web.Server.Process.ProxyClasses;

namespace App.Proofing
{
    class SynonymGroupProxy : ProxyClass
    {
        static readonly PropertyInfo s_piPartOfSpeech;
        static readonly PropertyInfo s_piSynonyms;

        static readonly Type s_typeSynonymGroup;

        static SynonymGroupProxy()
        {
            Assembly _asm = SpellChecker.SpellAssembly;
            if (_asm == null) return;

            s_typeSynonymGroup = _asm.GetType("NorvoZo.Proofing.SynonymGroup");

            s_piPartOfSpeech = s_typeSynonymGroup.GetProperty("PartOfSpeech");
            s_piSynonyms = s_typeSynonymGroup.GetProperty("Synonyms");

        }

        public SynonymGroupProxy(object p_oSynonymGroup) : base() { Instance = p_oSynonymGroup; }

        public string PartOfSpeech => (string)s_piPartOfSpeech.GetValue(Instance);
        /// <summary>
        /// Every read builds a fresh array with a new SynonymProxy for each element. Null elements
        /// are wrapped too rather than skipped.
        /// </summary>
        public SynonymProxy[] Synonyms => ((System.Collections.Generic.IEnumerable<object>)s_piSynonyms.GetValue(Instance)).Select(o => new SynonymProxy(o)).ToArray();
    }
}
