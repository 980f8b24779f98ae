// Stand-in for TXSpell (see TXSpell.cs): the dictionaries. An OpenOffice dictionary is a Hunspell
// word list (.dic: a count, then one word a line with its affix flags after "/") and its affix
// file (.aff: the prefix and suffix rules, PFX/SFX, each flag's strip, add and condition); its
// words are the list's words with their affixes applied. A user dictionary is a plain word list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NorvoZo.Proofing
{
    public abstract class Dictionary
    {
        internal HashSet<string> m_words = new HashSet<string>(StringComparer.Ordinal);

        public string Name { get; set; }

        public CultureInfo Language { get; set; }

        /// <summary>The dictionaries of this stand-in always check and always suggest.</summary>
        public bool IsSpellCheckingEnabled { get { return true; } }

        public bool IsGetSuggestionsEnabled { get { return true; } }

        /// <summary>The first dictionary of its kind and language the checker got.</summary>
        public bool IsSelectedAsDefault { get; internal set; }

        /// <summary>The words offered as suggestions.</summary>
        internal virtual IEnumerable<string> SuggestionWords
        {
            get { return m_words; }
        }

        /// <summary>
        /// The word as written; a word capitalized or in capitals also in small letters, and one
        /// in capitals also capitalized.
        /// </summary>
        internal bool Contains(string word)
        {
            if (m_words.Contains(word))
                return true;
            if (word.Length == 0 || !char.IsUpper(word[0]))
                return false;
            string rest = word.Substring(1);
            bool capitals = !word.Any(char.IsLower);
            if (!capitals && rest.Any(char.IsUpper))
                return false;
            string lower = word.ToLowerInvariant();
            return m_words.Contains(lower) || (capitals && m_words.Contains(word[0] + lower.Substring(1)));
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class OpenOfficeDictionary : Dictionary
    {
        private sealed class Words
        {
            internal readonly HashSet<string> All = new HashSet<string>(StringComparer.Ordinal);
            internal readonly List<string> Suggestible = new List<string>();
        }

        private sealed class AffixRule
        {
            internal bool Prefix, Cross;
            internal string Strip, Add;
            internal string[] Condition;
        }

        /// <summary>The words of each file read, by its full path (a process reads a file once).</summary>
        private static readonly Dictionary<string, Words> s_read = new Dictionary<string, Words>();

        private readonly Words m_read;

        /// <summary>
        /// Reads the dictionary: a file name in the machine's dictionary folder, or a path. The
        /// language is the one its name tells (en_US.dic: en-US).
        /// </summary>
        public OpenOfficeDictionary(string name)
        {
            Name = name;
            string path = Path.GetFullPath(Path.IsPathRooted(name) ? name : Path.Combine(TXSpell.DictionaryFolder, name));
            Match language = Regex.Match(Path.GetFileNameWithoutExtension(path), @"^([a-z]{2,3})_([A-Z]{2})$");
            if (language.Success)
                Language = CultureInfo.GetCultureInfo(language.Groups[1].Value + "-" + language.Groups[2].Value);
            lock (s_read)
            {
                if (!s_read.TryGetValue(path, out m_read))
                    s_read[path] = m_read = Read(path);
            }
            m_words = m_read.All;
        }

        internal override IEnumerable<string> SuggestionWords
        {
            get { return m_read.Suggestible; }
        }

        private static Words Read(string path)
        {
            Dictionary<char, List<AffixRule>> rules = new Dictionary<char, List<AffixRule>>();
            Dictionary<char, bool> cross = new Dictionary<char, bool>();
            char noSuggest = '\0', onlyInCompound = '\0';
            Encoding encoding = Encoding.UTF8;
            string affixes = Path.ChangeExtension(path, ".aff");
            foreach (string line in File.Exists(affixes) ? File.ReadLines(affixes, Encoding.UTF8) : new string[0])
            {
                string[] f = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 2 && f[0] == "SET" && f[1] != "UTF-8")
                    encoding = Encoding.GetEncoding(f[1]);
                else if (f.Length == 2 && f[0] == "NOSUGGEST")
                    noSuggest = f[1][0];
                else if (f.Length == 2 && f[0] == "ONLYINCOMPOUND")
                    onlyInCompound = f[1][0];
                else if (f.Length == 4 && (f[0] == "PFX" || f[0] == "SFX"))
                    // the header of a flag's rules: whether they combine with the other kind
                    cross[f[1][0]] = f[2] == "Y";
                else if (f.Length >= 5 && (f[0] == "PFX" || f[0] == "SFX"))
                {
                    List<AffixRule> list;
                    if (!rules.TryGetValue(f[1][0], out list))
                        rules[f[1][0]] = list = new List<AffixRule>();
                    bool crosses;
                    list.Add(new AffixRule
                    {
                        Prefix = f[0] == "PFX",
                        Cross = cross.TryGetValue(f[1][0], out crosses) && crosses,
                        Strip = f[2] == "0" ? string.Empty : f[2],
                        Add = f[3] == "0" ? string.Empty : f[3].Split('/')[0],
                        Condition = Regex.Matches(f[4], @"\[\^?[^\]]*\]|.").Cast<Match>().Select(m => m.Value).ToArray()
                    });
                }
            }
            Words words = new Words();
            bool first = true;
            foreach (string line in File.ReadLines(path, encoding))
            {
                if (first)
                {
                    // the first line is the number of words
                    first = false;
                    continue;
                }
                string entry = line.Split('\t')[0].Trim();
                int slash = entry.IndexOf('/');
                string word = slash < 0 ? entry : entry.Substring(0, slash);
                string flags = slash < 0 ? string.Empty : entry.Substring(slash + 1);
                if (word.Length == 0 || flags.IndexOf(onlyInCompound) >= 0)
                    continue;
                List<string> forms = new List<string> { word };
                List<AffixRule> applied = flags.Where(rules.ContainsKey).SelectMany(c => rules[c]).ToList();
                foreach (AffixRule rule in applied)
                {
                    string form = Apply(rule, word);
                    if (form == null)
                        continue;
                    forms.Add(form);
                    // a suffix and a prefix that both cross combine
                    if (!rule.Prefix && rule.Cross)
                        foreach (AffixRule prefix in applied.Where(r => r.Prefix && r.Cross))
                            if (Apply(prefix, word) != null)
                                forms.Add(Apply(prefix, form));
                }
                bool suggestible = flags.IndexOf(noSuggest) < 0;
                foreach (string form in forms)
                    if (form != null && words.All.Add(form) && suggestible)
                        words.Suggestible.Add(form);
            }
            return words;
        }

        private static string Apply(AffixRule rule, string word)
        {
            if (word.Length < rule.Condition.Length || word.Length < rule.Strip.Length)
                return null;
            int at = rule.Prefix ? 0 : word.Length - rule.Condition.Length;
            for (int i = 0; i < rule.Condition.Length; i++)
                if (!Matches(rule.Condition[i], word[at + i]))
                    return null;
            if (rule.Prefix)
                return word.StartsWith(rule.Strip, StringComparison.Ordinal) ? rule.Add + word.Substring(rule.Strip.Length) : null;
            return word.EndsWith(rule.Strip, StringComparison.Ordinal) ? word.Substring(0, word.Length - rule.Strip.Length) + rule.Add : null;
        }

        private static bool Matches(string condition, char c)
        {
            if (condition == ".")
                return true;
            if (condition.Length == 1 || condition[0] != '[')
                return condition[0] == c;
            bool negated = condition[1] == '^';
            string set = condition.Substring(negated ? 2 : 1, condition.Length - (negated ? 3 : 2));
            return set.IndexOf(c) >= 0 != negated;
        }
    }

    /// <summary>A word list the user adds words to; read from a file (a word a line) when one is named.</summary>
    public class UserDictionary : Dictionary
    {
        private readonly List<string> m_list = new List<string>();

        public UserDictionary()
        {
        }

        public UserDictionary(string fileName)
        {
            Name = Path.GetFileName(fileName);
            if (File.Exists(fileName))
                foreach (string line in File.ReadAllLines(fileName))
                    AddWord(line.Trim());
        }

        /// <summary>A user dictionary always takes words.</summary>
        public bool IsEditable { get { return true; } }

        /// <summary>False when the word is empty or already there.</summary>
        public bool AddWord(string word)
        {
            if (string.IsNullOrEmpty(word) || !m_words.Add(word))
                return false;
            m_list.Add(word);
            return true;
        }

        public bool RemoveWord(string word)
        {
            m_list.Remove(word);
            return word != null && m_words.Remove(word);
        }

        /// <summary>The words in the order they were added.</summary>
        public string[] ToArray()
        {
            return m_list.ToArray();
        }
    }

    public class DictionaryCollection : IEnumerable
    {
        private readonly List<Dictionary> m_list = new List<Dictionary>();

        public int Add(Dictionary dictionary)
        {
            dictionary.IsSelectedAsDefault = !m_list.Any(d => d.GetType() == dictionary.GetType() && Equals(d.Language, dictionary.Language));
            m_list.Add(dictionary);
            return m_list.Count - 1;
        }

        /// <summary>The dictionary of the name, or null.</summary>
        public Dictionary GetItem(string name)
        {
            return m_list.FirstOrDefault(d => d.Name == name);
        }

        public bool Remove(Dictionary dictionary)
        {
            return m_list.Remove(dictionary);
        }

        public IEnumerator GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
    }
}
