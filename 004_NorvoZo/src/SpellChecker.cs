using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace NorvoZo
{
    /// <summary>
    /// A spell checker a host gives the control (ObteZo.SpellCheckGBB). While one is set, the
    /// control asks it for the misspelled words, grammar mistakes and hyphenation of its text
    /// instead of raising SpellCheckText; the words and mistakes are items of its collections,
    /// read through its Get methods.
    /// </summary>
    public abstract class SpellChecker
    {
        public abstract string Text { get; set; }

        public abstract CultureInfo Language { get; set; }

        /// <summary>
        /// The misspelled words of Text.
        /// </summary>
        public abstract CollectionBase MisspelledWords { get; }

        public abstract int GetStart(object misspelledWord);

        public abstract int GetLength(object misspelledWord);

        public abstract bool IsDuplicate(object misspelledWord);

        /// <summary>
        /// Checks the grammar of the text; the mistakes are then in GrammarMistakes.
        /// </summary>
        public abstract void GetGrammarMistakes(string text);

        public abstract CollectionBase GrammarMistakes { get; }

        public abstract int GetGrammarStart(object grammarMistake);

        public abstract int GetGrammarLength(object grammarMistake);

        public abstract CultureInfo GetGrammarLanguage(object grammarMistake);

        /// <summary>
        /// The position, at most maxDividePos, the word may be divided at; 0 for nowhere.
        /// </summary>
        public abstract int Hyphenate(string word, ushort maxDividePos, CultureInfo language);
    }

    public partial class ObteZo
    {
        /// <summary>
        /// The spell checker the control asks; null (the default) raises SpellCheckText and
        /// HyphenateWord instead.
        /// </summary>
        [Browsable(false)]
        public SpellChecker SpellCheckGBB { get; set; }
    }
}
