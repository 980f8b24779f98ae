// Stand-in for TXSpell (see TXSpell.cs): what a spell check dialog runs on. A run goes through the
// misspelled words the engine marked in a formatted text (its MisspelledWords), from the start:
// the current word gets suggestions, and is changed, deleted, ignored (once or everywhere) or
// added to the user dictionary; then the next one is current, until none is left.
extern alias core;

using System;
using System.Collections.Generic;
using System.Linq;
using core::NorvoZo;

namespace NorvoZo.Proofing
{
    public class SpellingCorrectionUIProvider
    {
        private const int MaxSuggestions = 10;

        private readonly TXSpell m_spell;
        private IFormattedText m_text;
        private MisspelledWord m_word;
        private SpellOperation m_mode;
        private bool m_editing, m_metBefore;
        private int m_edits;
        private Dictionary[] m_selected;
        private string[] m_suggestions;
        private readonly HashSet<string> m_met = new HashSet<string>(), m_ignoredOnce = new HashSet<string>();

        internal SpellingCorrectionUIProvider(TXSpell spell)
        {
            m_spell = spell;
            CorrectionHandling = new CorrectionHandler(this);
            PreviewHandling = new PreviewHandler(this);
            StateManaging = new StateManager(this);
            SuggestionDictionariesHandling = new SuggestionDictionariesHandler(this);
            SuggestionsHandling = new SuggestionsHandler(this);
        }

        public CorrectionHandler CorrectionHandling { get; private set; }

        public PreviewHandler PreviewHandling { get; private set; }

        public StateManager StateManaging { get; private set; }

        public SuggestionDictionariesHandler SuggestionDictionariesHandling { get; private set; }

        public SuggestionsHandler SuggestionsHandling { get; private set; }

        /// <summary>
        /// Makes the first misspelled word not ignored from the 0-based position on current; with
        /// none left the run is complete.
        /// </summary>
        private void MoveTo(int position)
        {
            m_editing = false;
            m_suggestions = null;
            m_word = null;
            foreach (MisspelledWord word in m_text.MisspelledWords)
                if (!word.IsIgnored && word.Start - 1 >= position)
                {
                    m_word = word;
                    break;
                }
            m_mode = m_word != null ? SpellOperation.Spelling : SpellOperation.Correction;
            if (m_word != null)
                m_metBefore = !m_met.Add(m_word.Text);
        }

        /// <summary>After the current word, as long as it is now.</summary>
        private void MoveOn(int start, int length)
        {
            MoveTo(start + length);
        }

        private string[] Suggestions
        {
            get
            {
                if (m_word == null)
                    return new string[0];
                if (m_suggestions == null)
                {
                    string word = m_word.Text;
                    Dictionary[] dictionaries = m_selected ?? SuggestionDictionariesHandling.SuggestionDictionaries;
                    m_suggestions = SpellingSuggestions.Nearest(word, dictionaries.Select(d => d.SuggestionWords), MaxSuggestions)
                        .Select(s => CaseOf(word, s)).Distinct().ToArray();
                }
                return m_suggestions;
            }
        }

        /// <summary>A suggestion in the capitals of the word it replaces.</summary>
        private static string CaseOf(string word, string suggestion)
        {
            if (word.Length > 1 && !word.Any(char.IsLower))
                return suggestion.ToUpperInvariant();
            if (word.Length > 0 && char.IsUpper(word[0]))
                return char.ToUpperInvariant(suggestion[0]) + suggestion.Substring(1);
            return suggestion;
        }

        public class CorrectionHandler
        {
            private readonly SpellingCorrectionUIProvider p;

            internal CorrectionHandler(SpellingCorrectionUIProvider provider)
            {
                p = provider;
            }

            public bool IsIgnoreEnabled { get { return p.m_word != null; } }

            public bool IsIgnoreAllEnabled
            {
                get
                {
                    if (p.m_word == null)
                        return false;
                    IgnoreCaseFlags flags = p.m_spell.CaseRules;
                    if ((flags & IgnoreCaseFlags.Title) != 0)
                        return true;
                    if ((flags & IgnoreCaseFlags.Digit) != 0)
                        return p.m_ignoredOnce.Contains(p.m_word.Text);
                    if ((flags & IgnoreCaseFlags.Symbol) != 0)
                        return p.m_metBefore;
                    return (flags & IgnoreCaseFlags.Mixed) == 0;
                }
            }

            public bool IsAddToDictionaryEnabled { get { return p.m_word != null && p.m_spell.EditableUserDictionary != null; } }

            public bool IsChangeEnabled { get { return p.m_word != null && (p.m_editing || p.Suggestions.Length > 0); } }

            public bool IsChangeAllEnabled { get { return IsChangeEnabled; } }

            public bool IsDeleteEnabled { get { return p.m_word != null; } }

            /// <summary>Whether a word of the run was changed or deleted.</summary>
            public bool IsUndoEditEnabled { get { return p.m_edits > 0; } }

            public void Ignore()
            {
                if (p.m_word == null)
                    return;
                p.m_ignoredOnce.Add(p.m_word.Text);
                p.m_word.IsIgnored = true;
                p.MoveOn(p.m_word.Start - 1, p.m_word.Length);
            }

            /// <summary>The word is ignored everywhere, from now on.</summary>
            public void IgnoreAll()
            {
                if (p.m_word == null)
                    return;
                int start = p.m_word.Start - 1, length = p.m_word.Length;
                p.m_spell.m_ignored.Add(p.m_word.Text);
                p.m_text.MisspelledWords.Ignore(p.m_word, p.m_word.Text);
                p.MoveOn(start, length);
            }

            /// <summary>The word goes into the user dictionary, and is no longer marked.</summary>
            public void AddToDictionary()
            {
                UserDictionary dictionary = p.m_spell.EditableUserDictionary;
                if (p.m_word == null || dictionary == null)
                    return;
                int start = p.m_word.Start - 1, length = p.m_word.Length;
                dictionary.AddWord(p.m_word.Text);
                p.m_text.MisspelledWords.Ignore(p.m_word, p.m_word.Text);
                p.MoveOn(start, length);
            }

            /// <summary>Whether the word the user wrote is spelled right; the word without the space around it.</summary>
            public bool CheckCorrectedWord(string wordStrng, out string unformattedWord)
            {
                unformattedWord = (wordStrng ?? string.Empty).Trim();
                return unformattedWord.Length > 0 && p.m_spell.CheckText(unformattedWord).Length == 0;
            }

            public void Change(string correctionStrng)
            {
                if (p.m_word == null)
                    return;
                int start = p.m_word.Start - 1;
                p.m_text.MisspelledWords.Remove(p.m_word, correctionStrng ?? string.Empty);
                p.m_edits++;
                p.MoveOn(start, (correctionStrng ?? string.Empty).Length);
            }

            /// <summary>Changes the word and every other marked word of the same text.</summary>
            public void ChangeAll(string correctionStrng)
            {
                if (p.m_word == null)
                    return;
                string text = p.m_word.Text;
                int start = p.m_word.Start - 1, shift = 0;
                for (MisspelledWord word = p.m_word; word != null;
                     word = p.m_text.MisspelledWords.Cast<MisspelledWord>().FirstOrDefault(w => w.Text == text))
                {
                    if (word.Start - 1 < start)
                        shift += (correctionStrng ?? string.Empty).Length - word.Length;
                    p.m_text.MisspelledWords.Remove(word, correctionStrng ?? string.Empty);
                    p.m_edits++;
                }
                p.MoveOn(start + shift, (correctionStrng ?? string.Empty).Length);
            }

            /// <summary>Deletes the word from the text.</summary>
            public void Delete()
            {
                if (p.m_word == null)
                    return;
                int start = p.m_word.Start - 1;
                p.m_text.MisspelledWords.Remove(p.m_word, string.Empty);
                p.m_edits++;
                p.MoveOn(start, 0);
            }
        }

        public class PreviewHandler
        {
            private readonly SpellingCorrectionUIProvider p;

            internal PreviewHandler(SpellingCorrectionUIProvider provider)
            {
                p = provider;
            }

            /// <summary>
            /// The sentence of the current word in its paragraph: its 0-based start in the text
            /// and its length; null without a current word.
            /// </summary>
            public int[] PreviewSentenceBounds
            {
                get
                {
                    if (p.m_word == null)
                        return null;
                    Paragraph paragraph = p.m_text.Paragraphs.GetItem(p.m_word.Start);
                    string text = paragraph.Text.TrimEnd('\r', '\n');
                    int word = Math.Max(0, Math.Min(p.m_word.Start - paragraph.Start, text.Length));
                    int end = Math.Min(text.Length, word + p.m_word.Length);
                    int start = text.LastIndexOfAny(new[] { '.', '!', '?' }, Math.Max(0, word - 1), word) + 1;
                    while (start < word && char.IsWhiteSpace(text[start]))
                        start++;
                    int stop = end < text.Length ? text.IndexOfAny(new[] { '.', '!', '?' }, end) : -1;
                    end = stop < 0 ? text.Length : stop + 1;
                    return new[] { paragraph.Start - 1 + start, end - start };
                }
            }

            public bool IsPreviewSentenceBoundsEnabled { get { return p.m_word != null; } }
        }

        public class StateManager
        {
            private readonly SpellingCorrectionUIProvider p;

            internal StateManager(SpellingCorrectionUIProvider provider)
            {
                p = provider;
            }

            public SpellOperation Mode { get { return p.m_mode; } }

            public MisspelledWord CurrentWordToCorrect { get { return p.m_word; } }

            public IFormattedText CurrentIFormattedText { get { return p.m_text; } }

            /// <summary>Whether the user is writing the correction himself.</summary>
            public bool IsWordToCorrectEditing
            {
                get { return p.m_editing; }
                set { p.m_editing = value; }
            }

            /// <summary>
            /// Starts a run on a formatted text at its first misspelled word; without one, there
            /// is nothing to run (None).
            /// </summary>
            public void SetCurrent(object formattedText)
            {
                p.m_text = (IFormattedText)formattedText;
                p.m_met.Clear();
                p.m_ignoredOnce.Clear();
                p.m_edits = 0;
                p.MoveTo(0);
                if (p.m_word == null)
                    p.m_mode = SpellOperation.None;
            }

            public void Cancel()
            {
                p.m_text = null;
                p.m_word = null;
                p.m_suggestions = null;
                p.m_editing = false;
                p.m_mode = SpellOperation.None;
            }
        }

        public class SuggestionDictionariesHandler
        {
            private readonly SpellingCorrectionUIProvider p;

            internal SuggestionDictionariesHandler(SpellingCorrectionUIProvider provider)
            {
                p = provider;
            }

            /// <summary>The dictionaries that check the text and suggest.</summary>
            public Dictionary[] SuggestionDictionaries
            {
                get { return p.m_spell.CheckingDictionaries.Where(d => d.IsGetSuggestionsEnabled).ToArray(); }
            }

            /// <summary>The dictionaries the suggestions come from: all of them unless some were chosen.</summary>
            public Dictionary[] SelectedSuggestionDictionaries
            {
                get { return p.m_selected ?? SuggestionDictionaries; }
                set
                {
                    p.m_selected = value;
                    p.m_suggestions = null;
                }
            }

            public bool IsSuggestionDictionariesEnabled { get { return SuggestionDictionaries.Length > 1; } }
        }

        public class SuggestionsHandler
        {
            private readonly SpellingCorrectionUIProvider p;

            internal SuggestionsHandler(SpellingCorrectionUIProvider provider)
            {
                p = provider;
            }

            /// <summary>The words nearest to the current word, nearest first.</summary>
            public object[] Suggestions { get { return p.Suggestions; } }
        }
    }
}
