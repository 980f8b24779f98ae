// Stand-in for TXSpell (see TXSpell.cs): the synonym lists. A synonym list is an OpenOffice (MyThes)
// thesaurus: its index (.idx: the encoding, the number of entries, then "word|offset" lines) gives
// where a word's entry starts in the data file (.dat: "word|meanings", then per meaning
// "(part of speech)|synonym|synonym…").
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
    public class Synonym
    {
        internal Synonym(string name)
        {
            Name = name;
            Text = Regex.Replace(name, @"\s*\([^)]*\)\s*$", string.Empty);
        }

        /// <summary>The synonym as the thesaurus lists it, with its note ("city (generic term)").</summary>
        public string Name { get; private set; }

        /// <summary>The synonym alone ("city").</summary>
        public string Text { get; private set; }
    }

    /// <summary>One meaning of a word: its part of speech and its synonyms.</summary>
    public class SynonymGroup
    {
        internal SynonymGroup(string partOfSpeech, Synonym[] synonyms)
        {
            PartOfSpeech = partOfSpeech;
            Synonyms = synonyms;
        }

        public string PartOfSpeech { get; private set; }

        public Synonym[] Synonyms { get; private set; }
    }

    public class SynonymList
    {
        /// <summary>The index of each thesaurus read, by the data file's full path.</summary>
        private static readonly Dictionary<string, Dictionary<string, long>> s_indexes = new Dictionary<string, Dictionary<string, long>>();

        private readonly string m_path;

        /// <summary>
        /// A thesaurus: a data file name in the machine's thesaurus folder, or a path. The language
        /// is the one its name tells (th_en_US_v2.dat: en-US).
        /// </summary>
        public SynonymList(string name)
        {
            Name = name;
            m_path = Path.GetFullPath(Path.IsPathRooted(name) ? name : Path.Combine(TXSpell.ThesaurusFolder, name));
            Match language = Regex.Match(Path.GetFileNameWithoutExtension(m_path), @"(?:^|_)([a-z]{2,3})_([A-Z]{2})(?:_|$)");
            if (language.Success)
                Language = CultureInfo.GetCultureInfo(language.Groups[1].Value + "-" + language.Groups[2].Value);
        }

        public string Name { get; set; }

        public CultureInfo Language { get; private set; }

        /// <summary>The first synonym list the checker got.</summary>
        public bool IsSelectedAsDefault { get; internal set; }

        private Dictionary<string, long> Index
        {
            get
            {
                lock (s_indexes)
                {
                    Dictionary<string, long> index;
                    if (!s_indexes.TryGetValue(m_path, out index))
                    {
                        index = new Dictionary<string, long>(StringComparer.Ordinal);
                        foreach (string line in File.ReadLines(Path.ChangeExtension(m_path, ".idx"), Encoding.UTF8).Skip(2))
                        {
                            int bar = line.LastIndexOf('|');
                            long offset;
                            if (bar > 0 && long.TryParse(line.Substring(bar + 1), NumberStyles.None, CultureInfo.InvariantCulture, out offset))
                                index[line.Substring(0, bar)] = offset;
                        }
                        s_indexes[m_path] = index;
                    }
                    return index;
                }
            }
        }

        /// <summary>The meanings of the word (in small letters); none when the thesaurus lacks it.</summary>
        internal SynonymGroup[] Lookup(string word)
        {
            long offset;
            if (string.IsNullOrEmpty(word) || !Index.TryGetValue(word.Trim().ToLowerInvariant(), out offset))
                return new SynonymGroup[0];
            List<SynonymGroup> groups = new List<SynonymGroup>();
            using (FileStream stream = File.OpenRead(m_path))
            {
                stream.Seek(offset, SeekOrigin.Begin);
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    string[] head = (reader.ReadLine() ?? string.Empty).Split('|');
                    int meanings;
                    if (head.Length < 2 || !int.TryParse(head[1], out meanings))
                        return new SynonymGroup[0];
                    for (int i = 0; i < meanings; i++)
                    {
                        string[] fields = (reader.ReadLine() ?? string.Empty).Split('|');
                        if (fields.Length < 2)
                            continue;
                        groups.Add(new SynonymGroup(fields[0].Trim('(', ')'), fields.Skip(1).Select(f => new Synonym(f)).ToArray()));
                    }
                }
            }
            return groups.ToArray();
        }
    }

    public class SynonymListCollection : IEnumerable
    {
        private readonly List<SynonymList> m_list = new List<SynonymList>();

        public int Add(SynonymList synonymList)
        {
            synonymList.IsSelectedAsDefault = m_list.Count == 0;
            m_list.Add(synonymList);
            return m_list.Count - 1;
        }

        public IEnumerator GetEnumerator()
        {
            return m_list.GetEnumerator();
        }
    }
}
