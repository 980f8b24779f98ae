/*
 * Keeps six spell-check options and translates them to and from the IgnoreWord and IgnoreCase bit
 * flags of a SpellChecker. LoadFromChecker resets the options and reads them from a checker's
 * flags; LoadFromDictionary overwrites them from a key/value map and sets settingsChanged when any
 * value differs. BindChecker (also reached through ᜁ) attaches a checker, and only when that mark
 * is set does ApplyToChecker write the flags back, clear the mark and raise Changed. Options
 * loaded from a map therefore reach a checker, and the Changed event, only at a later bind.
 */
using System;
using System.Collections.Generic;

using App.Proofing;

namespace App.Overlays
{
    internal class SpellCheckSettings
    {
        /// <summary>
        /// The checker last given to LoadFromChecker or BindChecker; BindChecker stores null too.
        /// </summary>
        private SpellChecker checker;
        /// <summary>
        /// Pending-write mark: set only by LoadFromDictionary when a value differs, cleared by
        /// ReadFromChecker and ApplyToChecker. It starts false, so a freshly built instance bound
        /// to a checker writes nothing.
        /// </summary>
        private bool settingsChanged;
        private EventHandler changed;

        private UpperCaseIgnoreMode ignoreUpperCaseWords;
        private bool ignoreContainingNumbers;
        private bool ignoreURLs;
        private bool ignoreEmailAddresses;
        private bool flagRepeatedWords;
        private IgnoreAllMode ignoreAll;

        public SpellCheckSettings()
        {
            SetDefaults();
        }

        /// <summary>
        /// Raised only at the end of ApplyToChecker, never when a property is set or options are
        /// loaded. The accessors use the same compare-exchange retry loop as
        /// DocumentExportSettings.
        /// </summary>
        public event EventHandler Changed
        {
            add
            {
                EventHandler handler = changed;
                EventHandler csharpLambdaTemp;
                do
                {
                    csharpLambdaTemp = handler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(csharpLambdaTemp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref changed, value2, csharpLambdaTemp);
                } while (handler != csharpLambdaTemp);
            }
            remove
            {
                EventHandler handler = changed;
                EventHandler csharpLambdaTemp;
                do
                {
                    csharpLambdaTemp = handler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(csharpLambdaTemp, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref changed, value2, csharpLambdaTemp);
                } while (handler != csharpLambdaTemp);
            }
        }

        /// <summary>
        /// Leaves checker and settingsChanged untouched; it only resets the six option values.
        /// </summary>
        void SetDefaults()
        {
            IgnoreUpperCaseWords = UpperCaseIgnoreMode.ON;
            IgnoreContainingNumbers = true;
            IgnoreURLs = true;
            IgnoreEmailAddresses = true;
            FlagRepeatedWords = true;
            IgnoreAll = IgnoreAllMode.WHEN_ATTEMPTED;
        }

        /// <returns>Returns one of the enumeration values that specifies how to ignore upper case words.</returns>
        /// <summary>
        /// Specifies whether to ignore words that contain entirely upper case letters.
        /// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
        public UpperCaseIgnoreMode IgnoreUpperCaseWords
        {
            get
            {
                return ignoreUpperCaseWords;
            }
            set
            {
                ignoreUpperCaseWords = value;
            }
        }

        /// <returns>Returns (<b>true</b>) if the spellchecker ignores words containing numbers; otherwise, (<b>false</b>).</returns>
        /// <summary>
        /// Specifies whether to ignore words that contain numbers.
        /// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
        public bool IgnoreContainingNumbers
        {
            get
            {
                return ignoreContainingNumbers;
            }
            set
            {
                ignoreContainingNumbers = value;
            }
        }

        /// <returns>Returns (<b>true</b>) if the spellchecker ignores URLs; otherwise, (<b>false</b>).</returns>
        /// <summary>
        /// Specifies whether to ignore words in URL format.
        /// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
        public bool IgnoreURLs
        {
            get
            {
                return ignoreURLs;
            }
            set
            {
                ignoreURLs = value;
            }
        }

        /// <returns>Returns (<b>true</b>) if the spellchecker ignores email address; otherwise, (<b>false</b>).</returns>
        /// <summary>
        /// Specifies whether to ignore words in email address format.
        /// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
        public bool IgnoreEmailAddresses
        {
            get
            {
                return ignoreEmailAddresses;
            }
            set
            {
                ignoreEmailAddresses = value;
            }
        }

        /// <returns>Returns (<b>true</b>) if the spellchecker flags repeated words; otherwise, (<b>false</b>).</returns>
        /// <summary>
        /// Specifies whether to flag repeated words. For example, with this property enabled, the
        /// sentence "he is is a student" would flag "is is".
        /// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
        public bool FlagRepeatedWords
        {
            get
            {
                return flagRepeatedWords;
            }
            set
            {
                flagRepeatedWords = value;
            }
        }

        /// <returns>Returns one of the enumeration values that specifies how to ignore words.</returns>
        /// <summary>
        /// Specifies how words that have been ignored are treated.
        /// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
        public IgnoreAllMode IgnoreAll
        {
            get
            {
                return ignoreAll;
            }
            set
            {
                ignoreAll = value;
            }
        }

        internal void LoadFromChecker(SpellChecker sc)
        {
            // Defaults first, so with a null checker, or a read that throws part-way, every option
            // not yet read keeps its default.
            SetDefaults();

            checker = sc;

            try
            {
                ReadFromChecker();
            }
            catch
            {
                    
            }
        }

        void ReadFromChecker()
        {
            if (checker == null)
                return;

            // Word in IgnoreWord outranks Lower in IgnoreCase: both set gives ON, only Lower gives
            // ALL_CAPITALS_ONLY, neither leaves OFF.
            IgnoreUpperCaseWords = UpperCaseIgnoreMode.OFF;

            if ((checker.IgnoreWord).HasFlag(SpellChecker.IgnoreWordFlags.Word) ||
                (checker.IgnoreCase).HasFlag(SpellChecker.IgnoreCaseFlags.Lower))
            {
                if ((checker.IgnoreWord).HasFlag(SpellChecker.IgnoreWordFlags.Word))
                    IgnoreUpperCaseWords = UpperCaseIgnoreMode.ON;
                else
                    IgnoreUpperCaseWords = UpperCaseIgnoreMode.ALL_CAPITALS_ONLY;
            }

            // Each of these four bits maps to one option, the same bits ApplyToChecker sets.
            // Phrase is not read, so a checker holding only Phrase reads as the three ignores off
            // and repeated words flagged.
            IgnoreContainingNumbers = (checker.IgnoreWord).HasFlag(SpellChecker.IgnoreWordFlags.Prefix);
            IgnoreURLs              = (checker.IgnoreWord).HasFlag(SpellChecker.IgnoreWordFlags.Wildcard);
            IgnoreEmailAddresses    = (checker.IgnoreWord).HasFlag(SpellChecker.IgnoreWordFlags.Regex);
            // ApplyToChecker sets Suffix when repeated words are not flagged, so Suffix set reads
            // as "do not flag repeated words".
            FlagRepeatedWords       = !(checker.IgnoreWord).HasFlag(SpellChecker.IgnoreWordFlags.Suffix);

            // Title, Digit and Symbol are checked in that order and the first match wins; with
            // none of them set the mode stays OFF. Mixed and Capitalized are not consulted here.
            IgnoreAll = IgnoreAllMode.OFF;

            if ((checker.IgnoreCase).HasFlag(SpellChecker.IgnoreCaseFlags.Title))
                IgnoreAll = IgnoreAllMode.ON;
            else if ((checker.IgnoreCase).HasFlag(SpellChecker.IgnoreCaseFlags.Digit))
                IgnoreAll = IgnoreAllMode.WHEN_ATTEMPTED_AFTER_IGNORE_SELECTED;
            else if ((checker.IgnoreCase).HasFlag(SpellChecker.IgnoreCaseFlags.Symbol))
                IgnoreAll = IgnoreAllMode.WHEN_ATTEMPTED;

            // The options now mirror the checker, so nothing is pending to be written back.
            settingsChanged = false;
        }

        /// <summary>
        /// Each value is compared with the current one before it is assigned; any difference sets
        /// the mark, and an identical map leaves the mark as it was rather than clearing it. All
        /// six keys are required: a missing key, or a value not boxed as the exact bool or enum
        /// type, throws at that key, and the catch keeps the fields and mark already updated.
        /// </summary>
        internal void LoadFromDictionary(Dictionary<string, object> sc)
        {
            try
            {
                UpperCaseIgnoreMode ignoreUpperCaseWords = (UpperCaseIgnoreMode)sc["ignoreUpperCaseWords"];

                if (IgnoreUpperCaseWords != ignoreUpperCaseWords)
                    settingsChanged = true;

                IgnoreUpperCaseWords    = ignoreUpperCaseWords;
           
                bool ignoreContNums     = (bool)sc["ignoreContNums"];
                if (IgnoreContainingNumbers != ignoreContNums)
                    settingsChanged = true;

                IgnoreContainingNumbers = ignoreContNums;

                bool ignoreURLs         = (bool)sc["ignoreURLs"];

                if (IgnoreURLs != ignoreURLs)
                    settingsChanged = true;

                IgnoreURLs              = ignoreURLs;

                bool ignoreEmails       = (bool)sc["ignoreEmails"];

                if (IgnoreEmailAddresses != ignoreEmails)
                    settingsChanged = true;

                IgnoreEmailAddresses    = ignoreEmails;

                bool flagRepeated       = (bool)sc["flagRepeated"];

                if (FlagRepeatedWords != flagRepeated)
                    settingsChanged = true;

                FlagRepeatedWords       = flagRepeated;

                IgnoreAllMode ignoreAll         = (IgnoreAllMode)sc["ignoreAll"];

                if (IgnoreAll != ignoreAll)
                    settingsChanged = true;

                IgnoreAll = ignoreAll;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Forwards unchanged to BindChecker.
        /// </summary>
        internal void ᜁ(SpellChecker sc) => BindChecker(sc);

        internal void BindChecker(SpellChecker sc)
        {
            // Stored even when null, so passing null detaches the current checker and writes
            // nothing.
            checker = sc;

            if (sc == null)
                return;

            try
            {
                // Exceptions thrown while writing flags are absorbed; the caller is not told
                // whether the checker was updated.
                ApplyToChecker();
            }
            catch
            {
            }
        }

        void ApplyToChecker()
        {
            // With nothing pending, a rebind leaves the checker's flags as they are and raises no
            // Changed.
            if (!settingsChanged)
                return;

            // The mark is cleared before any write, so if a write throws part-way the options are
            // not written again until another differing dictionary load.
            settingsChanged = false;

            // Both upper-case bits are cleared first so only the chosen mode's bit remains; OFF
            // has no case below and leaves both cleared.
            checker.IgnoreWord &= ~SpellChecker.IgnoreWordFlags.Word;
            checker.IgnoreCase &= ~SpellChecker.IgnoreCaseFlags.Lower;

            switch (IgnoreUpperCaseWords)
            {
                case UpperCaseIgnoreMode.ON:
                    if ((checker.IgnoreWord).HasFlag(SpellChecker.IgnoreWordFlags.Phrase))
                        checker.IgnoreWord = SpellChecker.IgnoreWordFlags.Word;
                    else
                        checker.IgnoreWord |= SpellChecker.IgnoreWordFlags.Word;

                    break;

                case UpperCaseIgnoreMode.ALL_CAPITALS_ONLY:
                    checker.IgnoreCase |= SpellChecker.IgnoreCaseFlags.Lower;
                    break;
            }

            // Only the Word bit carries over from the checker; every other IgnoreWord bit, Phrase
            // included, is rebuilt from the properties below.
            SpellChecker.IgnoreWordFlags flags = checker.IgnoreWord & SpellChecker.IgnoreWordFlags.Word;      // preserve ignore upper case flag

            if (IgnoreContainingNumbers)
                flags |= SpellChecker.IgnoreWordFlags.Prefix;              // ignore words containing numbers

            if (IgnoreURLs)
                flags |= SpellChecker.IgnoreWordFlags.Wildcard;              // ignore URLs

            if (IgnoreEmailAddresses)
                flags |= SpellChecker.IgnoreWordFlags.Regex;              // ignore email addresses

            if (!FlagRepeatedWords)
                flags |= SpellChecker.IgnoreWordFlags.Suffix;              // ignore repeated words

            // An empty set is written as Phrase. Example: upper case OFF, the three ignores false
            // and FlagRepeatedWords true give flags 0, so IgnoreWord becomes Phrase; with only
            // IgnoreURLs true it becomes Wildcard.
            checker.IgnoreWord = flags != 0 ? flags : SpellChecker.IgnoreWordFlags.Phrase;

            // The bits set by the other modes are cleared first, then each mode clears one case
            // bit before setting its own flag.
            checker.IgnoreCase &= ~(SpellChecker.IgnoreCaseFlags.Title | SpellChecker.IgnoreCaseFlags.Digit | SpellChecker.IgnoreCaseFlags.Symbol);
            switch (IgnoreAll)
            {
                // OFF swaps Capitalized for Mixed and ON swaps Mixed for Title; the two
                // WHEN_ATTEMPTED modes leave Mixed and Capitalized as they were.
                case IgnoreAllMode.OFF:
                    checker.IgnoreCase &= ~SpellChecker.IgnoreCaseFlags.Capitalized;
                    checker.IgnoreCase |= SpellChecker.IgnoreCaseFlags.Mixed;
                    break;

                case IgnoreAllMode.ON:
                    checker.IgnoreCase &= ~SpellChecker.IgnoreCaseFlags.Mixed;
                    checker.IgnoreCase |= SpellChecker.IgnoreCaseFlags.Title;
                    break;

                case IgnoreAllMode.WHEN_ATTEMPTED_AFTER_IGNORE_SELECTED:
                    checker.IgnoreCase &= ~SpellChecker.IgnoreCaseFlags.Symbol;
                    checker.IgnoreCase |= SpellChecker.IgnoreCaseFlags.Digit;
                    break;

                case IgnoreAllMode.WHEN_ATTEMPTED:
                    checker.IgnoreCase &= ~SpellChecker.IgnoreCaseFlags.Digit;
                    checker.IgnoreCase |= SpellChecker.IgnoreCaseFlags.Symbol;
                    break;
            }


            // Raised after every flag is written, so DocumentExportSettings forwards
            // SpellCheckSettingsChanged only once the checker holds the new options.
            OnChanged();
        }

        /// <summary>
        /// Protected virtual so a subclass can intercept the notification; nothing is raised when
        /// there are no subscribers.
        /// </summary>
        protected virtual void OnChanged()
        {
            changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
