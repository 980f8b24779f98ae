// Engine stand-in: the spell checker (TXSpellChecker) the WPF control uses. It knows the words of its dictionaries (a
// built-in word list and a user dictionary the user adds to), marks the words of a text that no
// checked dictionary holds, and suggests the dictionary words nearest to a word (fewest letters
// added, removed or changed: SpellingSuggestions.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace NorvoZo.Proofing
{
    /// <summary>
    /// A word list the checker reads.
    /// </summary>
    public class Dictionary
    {
        internal readonly HashSet<string> m_words = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public Dictionary(string name, IEnumerable<string> words)
        {
            Name = name;
            foreach (string w in words)
                if (w.Length > 0)
                    m_words.Add(w);
            IsInternal = true;
            IsVisible = true;
            IsChecked = true;
        }

        public string Name { get; private set; }
        public bool IsInternal { get; set; }
        public bool IsVisible { get; set; }
        public bool IsChecked { get; set; }
        public virtual bool IsEditable { get { return false; } }

        public bool Contains(string word)
        {
            return m_words.Contains(word);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The dictionary the user adds words to.
    /// </summary>
    public class UserDictionary : Dictionary
    {
        public UserDictionary(string name) : base(name, new string[0])
        {
        }

        public override bool IsEditable { get { return true; } }

        public void AddWord(string word)
        {
            m_words.Add(word);
        }
    }

    public class DictionaryCollection : CollectionBase
    {
        public void Add(Dictionary dictionary)
        {
            List.Add(dictionary);
        }
    }

    public partial class TXSpellChecker
    {
        private const string BuiltInWords =
            "a about after again all also an and another any are as at back be because been before being " +
            "between both but by came can come could day did do does down each even first for from get give " +
            "go good great had has have he her here him his how i if in into is it its just know last like " +
            "little long look make man many may me more most much must my never new no not now number of off " +
            "old on one only or other our out over own people place right said same saw say see she should " +
            "show since so some still such take than that the their them then there these they thing think " +
            "this those through time to too two under up us use very want was water way we well went were " +
            "what when where which while who why will with word work world would write year you your " +
            "text document page line paragraph table image frame field comment change letter spelling check " +
            "dictionary word words name date number control editor format style font color read write open " +
            "save print file insert delete select copy paste find replace view edit help tool tools window";

        private readonly DictionaryCollection m_dictionaries = new DictionaryCollection();
        private readonly HashSet<string> m_ignored = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> m_suggestions = new List<string>();
        private string m_wordToCheck = string.Empty;

        public TXSpellChecker()
        {
            m_dictionaries.Add(new Dictionary("English", BuiltInWords.Split(' ')));
            m_dictionaries.Add(new UserDictionary("User"));
            Language = "en-US";
        }

        public string Language { get; set; }

        public DictionaryCollection Dictionaries
        {
            get { return m_dictionaries; }
        }

        /// <summary>
        /// True when a checked dictionary holds the word (or it is ignored, or not a word).
        /// </summary>
        public bool IsKnown(string word)
        {
            if (m_ignored.Contains(word) || !Regex.IsMatch(word, @"^\p{L}+$"))
                return true;
            foreach (Dictionary d in m_dictionaries)
                if (d.IsChecked && d.Contains(word))
                    return true;
            return false;
        }

        public void Ignore(string word)
        {
            m_ignored.Add(word);
        }

        /// <summary>
        /// Marks the words of the core's text that no checked dictionary holds: the core's
        /// misspelled words are made anew.
        /// </summary>
        internal void Check(ObteZoCore tx)
        {
            foreach (MisspelledWord old in tx.Items<MisspelledWord>().ToArray())
                tx.RemoveItem(old, false);
            foreach (Match m in Regex.Matches(tx.Text, @"\p{L}+"))
                if (!IsKnown(m.Value))
                    tx.AddItemRange(new MisspelledWord(m.Index + 1, m.Length, MisspelledWordKind.Misspelled, CultureInfo.CurrentCulture), m.Index, m.Length);
        }

        /// <summary>
        /// The word the next CheckWords call checks.
        /// </summary>
        public void SetWordToCheck(string text)
        {
            m_wordToCheck = text ?? string.Empty;
        }

        /// <summary>
        /// The words of the text to check that are not known.
        /// </summary>
        public ICollection CheckWords()
        {
            List<string> unknown = new List<string>();
            foreach (Match m in Regex.Matches(m_wordToCheck, @"\p{L}+"))
                if (!IsKnown(m.Value))
                    unknown.Add(m.Value);
            return unknown;
        }

        /// <summary>
        /// Finds up to max words of the checked dictionaries nearest to word; read them with
        /// Suggestions.
        /// </summary>
        public void CreateSuggestions(string word, int max)
        {
            List<IEnumerable<string>> lists = new List<IEnumerable<string>>();
            foreach (Dictionary d in m_dictionaries)
                if (d.IsChecked)
                    lists.Add(d.m_words);
            m_suggestions.Clear();
            m_suggestions.AddRange(SpellingSuggestions.Nearest(word, lists, max));
        }

        public IList<string> Suggestions
        {
            get { return m_suggestions; }
        }

        /// <summary>
        /// Adds the words of a word list file (one per line) as a dictionary.
        /// </summary>
        public void AddDictionary(string language, string fileName)
        {
            m_dictionaries.Add(new Dictionary(Path.GetFileNameWithoutExtension(fileName), File.ReadAllLines(fileName)));
        }

        public string GetLanguage()
        {
            return Language;
        }

        /// <summary>
        /// The checker has no thesaurus; a thesaurus file is not read.
        /// </summary>
        public void AddThesaurus(string language, string fileName)
        {
        }

        public string GetThesaurusLanguage()
        {
            return Language;
        }

        public string GetSpellContentDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public string GetThesaurusContentDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public int GetSpellingDllVersionNumber()
        {
            return 1;
        }

        /// <summary>
        /// The checker has no options to set; the options dialog opens nothing.
        /// </summary>
        public void LoadOptionsDialog(object owner)
        {
        }
    }
}

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        private Proofing.TXSpellChecker m_spellChecker;

        /// <summary>
        /// The spell checker that marks the text's misspelled words after each change; null for
        /// none (the marks are removed).
        /// </summary>
        internal Proofing.TXSpellChecker SpellChecker
        {
            get { return m_spellChecker; }
            set
            {
                if (m_spellChecker == null && value != null)
                    Changed += CheckSpelling;
                else if (m_spellChecker != null && value == null)
                    Changed -= CheckSpelling;
                m_spellChecker = value;
                if (value != null)
                    CheckSpelling(this, EventArgs.Empty);
                else
                    foreach (MisspelledWord old in Items<MisspelledWord>().ToArray())
                        RemoveItem(old, false);
            }
        }

        private bool m_checkingSpelling;

        /// <summary>
        /// Marking the words changes the document's objects, which raises Changed again; that
        /// one is not checked.
        /// </summary>
        private void CheckSpelling(object sender, EventArgs e)
        {
            if (m_spellChecker == null || m_checkingSpelling)
                return;
            m_checkingSpelling = true;
            try
            {
                m_spellChecker.Check(this);
            }
            finally
            {
                m_checkingSpelling = false;
            }
        }
    }
}
