// Stand-in for TXSpell, the maker's spell checker assembly (a separate product that can't be had),
// which the worker (006) loads at run time and reaches by reflection: only the types and members
// it reflects on, and CheckText, by which the engine stand-in finds the misspelled words of a
// text. Words are checked against OpenOffice (Hunspell) dictionaries read from their files
// (Debian's hunspell-en-us) and against user dictionaries; synonyms come from OpenOffice (MyThes)
// thesaurus files (Debian's mythes-en-us).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

[assembly: AssemblyVersion("10.0.900.500")]
[assembly: AssemblyFileVersion("10.0.900.500")]
[assembly: AssemblyTitle("TXSpell")]

namespace NorvoZo.Proofing
{
    /// <summary>
    /// What the checker ignores (the worker sets them by these values): Word, words with capitals
    /// after the first letter (all capitals or mixed); Prefix, words with digits; Regex, e-mail
    /// addresses; Wildcard, URLs; Suffix, a word repeating the word before it (else reported as a
    /// duplicate); Phrase, nothing.
    /// </summary>
    [Flags]
    internal enum IgnoreWordFlags
    {
        Word = 1,
        Phrase = 2,
        Prefix = 8,
        Suffix = 0x10,
        Regex = 0x20,
        Wildcard = 0x40
    }

    /// <summary>
    /// Lower: words in all capitals are ignored. Title, Digit, Symbol and Mixed (in this order)
    /// decide when the dialog offers Ignore All: always, for a word ignored once before in the
    /// run, for a word met before in the run, never; with none of them, always.
    /// </summary>
    [Flags]
    internal enum IgnoreCaseFlags
    {
        Upper = 1,
        Lower = 2,
        Capitalized = 4,
        Mixed = 8,
        Title = 0x10,
        Digit = 0x20,
        Symbol = 0x40
    }

    /// <summary>The state of a spell check dialog run.</summary>
    public enum SpellOperation
    {
        None,
        Spelling,
        Thesaurus,
        Dictionary,
        Language,
        Synonym,
        Ignore,
        Correction,
        Suggestion
    }

    public class TXSpell
    {
        /// <summary>Where Debian installs the OpenOffice dictionaries and thesauri.</summary>
        internal const string DictionaryFolder = "/usr/share/hunspell";
        internal const string ThesaurusFolder = "/usr/share/mythes";

        /// <summary>The words ignored with Ignore All.</summary>
        internal readonly HashSet<string> m_ignored = new HashSet<string>(StringComparer.Ordinal);

        public TXSpell()
        {
            Dictionaries = new DictionaryCollection();
            SynonymLists = new SynonymListCollection();
            SpellingCorrectionUIProvider = new SpellingCorrectionUIProvider(this);
            IgnoreWord = IgnoreWordFlags.Word | IgnoreWordFlags.Prefix | IgnoreWordFlags.Regex | IgnoreWordFlags.Wildcard;
            IgnoreCase = IgnoreCaseFlags.Symbol;
            Language = "(none)";
        }

        public DictionaryCollection Dictionaries { get; private set; }

        public SynonymListCollection SynonymLists { get; private set; }

        public SpellingCorrectionUIProvider SpellingCorrectionUIProvider { get; private set; }

        /// <summary>
        /// The culture name whose dictionaries check the text; any other value ("(none)") lets the
        /// dictionaries of every language check it.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// The ignore rules, as IgnoreWordFlags values. Typed Enum: the worker sets them as flags of
        /// an enum type of its own, which Mono's reflection does not convert to another enum type.
        /// </summary>
        public Enum IgnoreWord { get; set; }

        /// <summary>The case rules, as IgnoreCaseFlags values (typed Enum, as IgnoreWord).</summary>
        public Enum IgnoreCase { get; set; }

        internal IgnoreWordFlags WordRules
        {
            get { return (IgnoreWordFlags)Convert.ToInt32(IgnoreWord); }
        }

        internal IgnoreCaseFlags CaseRules
        {
            get { return (IgnoreCaseFlags)Convert.ToInt32(IgnoreCase); }
        }

        /// <summary>The OpenOffice dictionaries of the machine: the .dic files with an .aff beside them.</summary>
        public string[] AvailableDictionaries
        {
            get { return FilesWith(DictionaryFolder, "*.dic", ".aff"); }
        }

        /// <summary>The OpenOffice thesauri of the machine: the .dat files with an .idx beside them.</summary>
        public string[] AvailableSynonymLists
        {
            get { return FilesWith(ThesaurusFolder, "*.dat", ".idx"); }
        }

        private static string[] FilesWith(string folder, string pattern, string companion)
        {
            if (!Directory.Exists(folder))
                return new string[0];
            return Directory.GetFiles(folder, pattern).Where(f => File.Exists(Path.ChangeExtension(f, companion)))
                .Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        private CultureInfo LanguageCulture
        {
            get
            {
                try
                {
                    return string.IsNullOrEmpty(Language) ? null : CultureInfo.GetCultureInfo(Language);
                }
                catch (CultureNotFoundException)
                {
                    return null;
                }
            }
        }

        private bool OfLanguage(CultureInfo culture)
        {
            CultureInfo language = LanguageCulture;
            return language == null || culture == null || culture.Name == language.Name;
        }

        /// <summary>
        /// Loads the dictionaries and thesauri of the machine in the checker's language (all of
        /// them without one) and an empty user dictionary for the words added to it.
        /// </summary>
        public void Create()
        {
            foreach (string name in AvailableDictionaries)
            {
                OpenOfficeDictionary dictionary = new OpenOfficeDictionary(name);
                if (OfLanguage(dictionary.Language))
                    Dictionaries.Add(dictionary);
            }
            Dictionaries.Add(new UserDictionary() { Name = "User", Language = LanguageCulture });
            foreach (string name in AvailableSynonymLists)
            {
                SynonymList list = new SynonymList(name);
                if (OfLanguage(list.Language))
                    SynonymLists.Add(list);
            }
        }

        public SynonymGroup[] CreateSynonyms(string text, SynonymList synonymList)
        {
            return synonymList.Lookup(text);
        }

        /// <summary>The dictionaries that check the text: those of the checker's language.</summary>
        internal Dictionary[] CheckingDictionaries
        {
            get { return Dictionaries.Cast<Dictionary>().Where(d => d.IsSpellCheckingEnabled && OfLanguage(d.Language)).ToArray(); }
        }

        internal UserDictionary EditableUserDictionary
        {
            get { return CheckingDictionaries.OfType<UserDictionary>().FirstOrDefault(d => d.IsEditable); }
        }

        internal bool IsKnown(string word)
        {
            word = word.Replace('\u2019', '\'');
            return m_ignored.Contains(word) || CheckingDictionaries.Any(d => d.Contains(word));
        }

        /// <summary>Whether the ignore rules skip the word (words without letters are skipped).</summary>
        private bool IsIgnored(string word)
        {
            if (!word.Any(char.IsLetter))
                return true;
            if ((WordRules & IgnoreWordFlags.Prefix) != 0 && word.Any(char.IsDigit))
                return true;
            bool allCapitals = word.Length > 1 && !word.Any(char.IsLower);
            if ((WordRules & IgnoreWordFlags.Word) != 0 && word.Skip(1).Any(char.IsUpper))
                return true;
            return (CaseRules & IgnoreCaseFlags.Lower) != 0 && allCapitals;
        }

        /// <summary>
        /// The misspelled words of a text, by the ignore rules: each word's 0-based start, its
        /// length, whether it only repeats the word before it, and the language of the dictionaries
        /// it was checked against.
        /// </summary>
        public Tuple<int, int, bool, CultureInfo>[] CheckText(string text)
        {
            List<Match> skipped = new List<Match>();
            if ((WordRules & IgnoreWordFlags.Wildcard) != 0)
                skipped.AddRange(Regex.Matches(text, @"\b(?:[A-Za-z][A-Za-z0-9+.-]*://|www\.)\S+").Cast<Match>());
            if ((WordRules & IgnoreWordFlags.Regex) != 0)
                skipped.AddRange(Regex.Matches(text, @"[\w.+-]+@[\w-]+(?:\.[\w-]+)+").Cast<Match>());
            CultureInfo language = CheckingDictionaries.Select(d => d.Language).FirstOrDefault(c => c != null);
            List<Tuple<int, int, bool, CultureInfo>> found = new List<Tuple<int, int, bool, CultureInfo>>();
            Match previous = null;
            foreach (Match m in Regex.Matches(text, @"[\p{L}\p{N}]+(?:['\u2019][\p{L}\p{N}]+)*"))
            {
                bool repeated = previous != null && string.Equals(previous.Value, m.Value, StringComparison.OrdinalIgnoreCase) &&
                    text.Substring(previous.Index + previous.Length, m.Index - previous.Index - previous.Length).Trim(' ', '\t').Length == 0;
                previous = m;
                if (skipped.Any(s => m.Index >= s.Index && m.Index < s.Index + s.Length))
                    continue;
                if (repeated && (WordRules & IgnoreWordFlags.Suffix) == 0 && m.Value.Any(char.IsLetter))
                    found.Add(Tuple.Create(m.Index, m.Length, true, language));
                else if (!IsIgnored(m.Value) && !IsKnown(m.Value))
                    found.Add(Tuple.Create(m.Index, m.Length, false, language));
            }
            return found.ToArray();
        }
    }
}
