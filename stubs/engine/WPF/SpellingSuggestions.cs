// Engine stand-in: the spelling suggestions of the WPF control's spell checker (TXSpellChecker),
// also compiled into the stand-in of the spell checker assembly (stubs/txspell, linked): the words
// of word lists nearest to a word, fewest letters added, removed, changed or swapped first.
using System;
using System.Collections.Generic;

namespace NorvoZo.Proofing
{
    internal static class SpellingSuggestions
    {
        /// <summary>
        /// Up to max words of the lists within a third of the word's length (at least one edit)
        /// of it, nearest first, then in alphabetical order; letter case is not counted.
        /// </summary>
        internal static List<string> Nearest(string word, IEnumerable<IEnumerable<string>> wordLists, int max)
        {
            string lower = word.ToLowerInvariant();
            int limit = Math.Max(1, word.Length / 3);
            List<KeyValuePair<int, string>> found = new List<KeyValuePair<int, string>>();
            foreach (IEnumerable<string> list in wordLists)
                foreach (string w in list)
                {
                    // Each edit changes the length by one at most.
                    if (Math.Abs(w.Length - word.Length) > limit)
                        continue;
                    int distance = Distance(lower, w.ToLowerInvariant());
                    if (distance <= limit)
                        found.Add(new KeyValuePair<int, string>(distance, w));
                }
            found.Sort(delegate (KeyValuePair<int, string> a, KeyValuePair<int, string> b)
            {
                if (a.Key != b.Key)
                    return a.Key.CompareTo(b.Key);
                int order = string.Compare(a.Value, b.Value, StringComparison.OrdinalIgnoreCase);
                return order != 0 ? order : string.CompareOrdinal(a.Value, b.Value);
            });
            List<string> nearest = new List<string>();
            for (int i = 0; i < found.Count && nearest.Count < max; i++)
                if (!nearest.Contains(found[i].Value))
                    nearest.Add(found[i].Value);
            return nearest;
        }

        internal static int Distance(string a, string b)
        {
            int[,] d = new int[a.Length + 1, b.Length + 1];
            for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
            for (int j = 0; j <= b.Length; j++) d[0, j] = j;
            for (int i = 1; i <= a.Length; i++)
                for (int j = 1; j <= b.Length; j++)
                {
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
                    // Two letters swapped count as one edit.
                    if (i > 1 && j > 1 && a[i - 1] == b[j - 2] && a[i - 2] == b[j - 1])
                        d[i, j] = Math.Min(d[i, j], d[i - 2, j - 2] + 1);
                }
            return d[a.Length, b.Length];
        }
    }
}
