using App.Proofing;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ClientDialogs
{
    /// <summary>
    /// Defines the thesaurus dialog.
    /// </summary>
    class ThesaurusDialog2 : NorvoZo.Web.Server.Process.Client.Dialogs.ClientDialog
    {
        #region fields

        /// <summary>
        /// defines the instance of the <code>TextViewGenerator</code>
        /// </summary>
        private NorvoZo.ServerVisualisation.TextViewGenerator textViewGenerator;
        /// <summary>
        /// defines an instance of the <code>SpellChecker</code>
        /// </summary>
        private SpellChecker spellCheckModel;

        /// <summary>
        /// defines a <code>Stack</code> containing the previously visited contexts
        /// </summary>
        private readonly Stack<HistoryEntry> stateStack = new Stack<HistoryEntry>();

        /// <summary>
        /// defines the current language item
        /// </summary>
        private LanguageOption languageItem;

        /// <summary>
        /// defines a list of available language items
        /// </summary>
        private LanguageOption[] languageItems;

        /// <summary>
        /// defines the current word
        /// </summary>
        private string word;

        /// <summary>
        /// defines the result of the dialog
        /// </summary>
        private string resultText;

        #endregion

        #region Constructor

        /// <summary>
        /// initializes an instance of the <code>ThesaurusDialog2</code>
        /// </summary>
        /// <param name="commandSender">a <code>CommandSender</code> instance</param>
        /// <param name="generator">a <code>TextViewGenerator</code> instance</param>
        /// <param name="model">a <code>SpellChecker</code> instance</param>
        public ThesaurusDialog2(NorvoZo.Web.Server.Process.CommandSender commandSender, TextViewGenerator generator, SpellChecker model) : base(commandSender, NorvoZo.Web.Server.HTMLDialogType.ThesaurusDialog) 
        {
            textViewGenerator = generator;
            spellCheckModel = model;
            // The word is captured from the selection once, at construction. Later selection
            // changes do not update it.
            word = CurrentWord;
        }

        #endregion

        #region custom methods
        /// <summary>
        /// gets or sets the dialog result
        /// </summary>
        public string ResultText
        {
            get
            {
                return resultText;
            }
            private set
            {
                resultText = value;
            }
        }

        /// <summary>
        /// handles the navigation to a word selected on the client
        /// </summary>
        /// <param name="data">a <code>Dictionary</code> containing the word to navigate to</param>
        public void NavigateToWord(Dictionary<string, object> data)
        {
            // The current word and language are pushed before being replaced, so GoBack restores
            // both together.
            stateStack.Push(new HistoryEntry(word, languageItem));

            word = (string)data["word"];

            // The language is not resent because navigation keeps the current language.
            InvokeClientDialog(ThesaurusParts.Word | ThesaurusParts.Entries | ThesaurusParts.BackButton);
        }

        /// <summary>
        /// handles the call to the <code>SelectLanguage</code> method
        /// </summary>
        /// <param name="data">a <code>Dictionary</code> containing the language information</param>
        public void SelectLanguage(Dictionary<string, object> data)
        {
            string languageName = (string)data["languageName"];

            // First throws when no label matches, and the exception is not caught here. Labels are
            // unique because LanguageList removes duplicates, so a matching label names exactly
            // one list.
            languageItem = languageItems.First (li => li.Label == languageName);

            InvokeClientDialog(ThesaurusParts.Entries);
        }

        /// <summary>
        /// handles the call to the <code>SetWordText</code> method
        /// </summary>
        /// <param name="data">a <code>Dictionary</code> containing the word to look up</param>
        public void SetWordText(Dictionary<string, object> data)
        {
            // This local shadows the field, so the comparison below uses this.word explicitly.
            string word = (string)data["text"];
            // A case-only change of the same word triggers no new lookup and no update.
            if (this.word.Equals(word, StringComparison.OrdinalIgnoreCase))
                return;

            this.word = word;

            InvokeClientDialog(ThesaurusParts.Entries);
        }

        /// <summary>
        /// handles the go back action from the client
        /// </summary>
        public void GoBack()
        {
            // With an empty history, going back does nothing.
            if (stateStack.Count == 0)
                return;

            HistoryEntry context = stateStack.Pop();

            word = context.Text;
            languageItem = context.LanguageItem;

            // The selected language is included because the restored entry may use a different
            // language than the current one.
            InvokeClientDialog(ThesaurusParts.Word | ThesaurusParts.Entries | ThesaurusParts.BackButton | ThesaurusParts.SelectedLanguage);
        }

        #endregion

        #region accessors

        /// <summary>
        /// returns the currently selected word
        /// </summary>
        private string CurrentWord
        {
            get
            {
                // An empty selection yields an empty word, which also makes the insert button read
                // "insert" rather than "replace".
                if (textViewGenerator.Selection.Length == 0)
                    return "";

                return textViewGenerator.Selection.Text.Trim();
            }
        }

        /// <summary>
        /// returns the current synonym groups
        /// </summary>
        private ThesaurusEntry[] SynonymGroups
        {
            get
            {
                // The first available list is the fallback when neither the culture match nor a
                // default list produced a language.
                if (languageItem == null)
                    languageItem = languageItems != null && languageItems.Length > 0 ?
                        languageItems[0] : null;
                
                if (languageItem == null)
                    return new ThesaurusEntry[] { };

                return spellCheckModel.CreateSynonyms(word, languageItem.Source).
                Select(sg => new ThesaurusEntry(sg)).ToArray();
            }
        }

        /// <summary>
        /// returns the list of available thesaurus languages
        /// </summary>
        private LanguageOption[] LanguageList
        {
            get
            {
                if (languageItems == null)
                {
                    languageItems = spellCheckModel.
                    SynonymLists.Select(sl => new LanguageOption(sl)).
                    DistinctBy(li => li.Label).ToArray();
                    // The list is built once. The selection culture is read only on this first
                    // access.
                    if (textViewGenerator.Selection.Culture != null)
                    {
                        // Lists are matched by LCID, so a list without a culture never matches
                        // here.
                        languageItem = languageItems.FirstOrDefault(a => a.Culture != null && a.Culture.LCID == textViewGenerator.Selection.Culture.LCID);
                    }
                    if (languageItem == null)
                    {
                        // Selects the list that is marked as default.
                        languageItem = languageItems.FirstOrDefault(li => li.IsDefault);
                    }
                }
                return languageItems;
            }
        }

        /// <summary>
        /// returns the state of the insert button
        /// </summary>
        private DialogItem InsertButtonState
        {
            get
            {
                // The button is always sent disabled. Its label depends only on whether text is
                // currently selected.
                return new DialogItem(CurrentWord.Length > 0 ?
                    NorvoZo.Web.Server.Process.Properties.Resources.THESAURUS_DLG_BTN_REPLACE : 
                    NorvoZo.Web.Server.Process.Properties.Resources.THESAURUS_DLG_BTN_INSERT, false);
            }
        }

        /// <summary>
        /// returns the state of the back button
        /// </summary>
        private DialogItem GoBackButtonState
        {
            get
            {
                return new DialogItem(null, stateStack.Count > 0);
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// returns an object containing the states of the single elements of the thesaurus dialog
        /// </summary>
        /// <returns>an object containing dialog element states</returns>
        private object CreateInternalState(ThesaurusParts itemsToInclude = ThesaurusParts.All)
        {
            string word = itemsToInclude.HasFlag(ThesaurusParts.Word) ? this.word : null;
            var languages = itemsToInclude.HasFlag(ThesaurusParts.Languages) ?
                LanguageList.Select(l => new { Value = l.Label, Checked = l.IsDefault }).ToArray() : null;
            // Languages is evaluated first, and on a full update that initializes languageItem.
            // Without that order, the first Topic could be null.
            string topic = itemsToInclude.HasFlag(ThesaurusParts.SelectedLanguage) && languageItem != null ? languageItem.Label : null;
            // Reading SynonymGroups can itself assign a fallback languageItem.
            ThesaurusEntry[] synonymsGroups = itemsToInclude.HasFlag(ThesaurusParts.Entries) ? SynonymGroups : null;
            DialogItem insertButton = itemsToInclude.HasFlag(ThesaurusParts.ReplaceButton) ? InsertButtonState : null;
            DialogItem goBackButton = itemsToInclude.HasFlag(ThesaurusParts.BackButton) ? GoBackButtonState : null;

            return new
            {
                Word = word,
                SynonymGroups = synonymsGroups,
                Languages = languages,
                Topic = topic,
                InsertButton = insertButton,
                GoBackButton = goBackButton
            };
        }

        /// <summary>
        /// sends the current dialog state to the client
        /// </summary>
        private void InvokeClientDialog(ThesaurusParts actionItems)
        {
            m_commandSender.SendHTMLDialogState(m_dialogType, CreateInternalState(actionItems));
        }

        /// <summary>
        /// applies the dialog state that has been sent by the client
        /// </summary>
        /// <param name="data">a <code>Dictionary</code> containing the dialog state</param>
        protected override void ApplyDialogState(Dictionary<string, object> data)
        {
            try
            {
                this.DialogResult = (bool)data["dialogResult"];

                if (this.DialogResult)
                {
                    // A missing "state" or "selectedElement" throws and is swallowed. DialogResult
                    // is already true by then, and the selection stays untouched.
                    Dictionary<string, object> item = (Dictionary<string, object>)((Dictionary<string, object>)data["state"])["selectedElement"];
                    if (item != null)
                    {
                        // A null word clears the selected text instead of leaving it.
                        textViewGenerator.Selection.Text =
                        item["word"] == null ? "" : (string)item["word"];
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// invokes the client dialog with the complete dialog state
        /// </summary>
        protected override void InvokeClientDialog()
        {
            // This calls the base overload with a prepared object, not the ThesaurusParts
            // overload.
            InvokeClientDialog(CreateInternalState(ThesaurusParts.All));
        }

        #endregion

        #region helper classes

        /// <summary>
        /// defines a class describing the state of the <code>SynonymGroupProxy</code> object
        /// </summary>
        private class ThesaurusEntry
        {
            /// <summary>
            /// defines the underlying <code>SynonymGroupProxy</code> object
            /// </summary>
            private readonly SynonymGroupProxy synonymGroup;

            /// <summary>
            /// initializes an instance of the <code>ThesaurusEntry</code> class
            /// </summary>
            /// <param name="sg">a <code>SynonymGroupProxy</code> instance</param>
            public ThesaurusEntry(SynonymGroupProxy sg)
            {
                synonymGroup = sg;
            }

            /// <summary>
            /// returns the meaning of the synonym group
            /// </summary>
            [System.Reflection.Obfuscation(Exclude = true)]
            public string text
            {
                get
                {
                    // "-" stands in for a missing part of speech. A group with no synonyms throws
                    // on index 0.
                    return (synonymGroup.PartOfSpeech == null ? "-" : synonymGroup.PartOfSpeech) + 
                        " " + synonymGroup.Synonyms[0].Text;
                }
            }

            /// <summary>
            /// returns an array of synonyms
            /// </summary>
            [System.Reflection.Obfuscation(Exclude = true)]
            public object[] items
            {
                get
                {
                    object[] synonyms = synonymGroup.Synonyms.Select(s =>
                        new { word = s.Text, text = s.Name }).ToArray();

                    return synonyms;
                }
            }
        }

        /// <summary>
        /// defines a class describing a previously visited context
        /// </summary>
        private class HistoryEntry
        {
            /// <summary>
            /// intializes an instance of the <code>HistoryEntry</code> class
            /// </summary>
            /// <param name="word">a <code>string</code> the word that has been visited</param>
            /// <param name="language">a <code>LanguageOption</code> instance</param>
            public HistoryEntry(string word, LanguageOption language)
            {
                LanguageItem = language;
                Text = word;
            }

            [System.Reflection.Obfuscation(Exclude = true)]
            public string Text { get; private set; }
            [System.Reflection.Obfuscation(Exclude = true)]
            public LanguageOption LanguageItem { get; private set; }
        }

        /// <summary>
        /// defines a class describing the state of the <code>SynonymListProxy</code> object
        /// </summary>
        private class LanguageOption
        {
            /// <summary>
            /// defines the underlying <code>SynonymListProxy</code> object
            /// </summary>
            private SynonymListProxy source;

            /// <summary>
            /// initializes an instance of the <code>LanguageOption</code> class
            /// </summary>
            /// <param name="sl">a <code>SynonymListProxy</code> instance</param>
            public LanguageOption(SynonymListProxy sl)
            {
                Source = sl;
            }

            /// <summary>
            /// returns or sets the defined <code>SynonymListProxy</code>
            /// </summary>
            public SynonymListProxy Source
            {
                get
                {
                    return source;
                }
                private set
                {
                    source = value;
                }

            }

            /// <summary>
            /// returns the <code>CultureInfo</code> of the defined <code>SynonymListProxy</code>
            /// </summary>
            public CultureInfo Culture
            {
                get
                {
                    // Culture may be null. Label and the LCID match both handle that case.
                    return Source.Language;
                }
            }

            /// <summary>
            /// returns the displayable name of the defined <code>SynonymListProxy</code>
            /// </summary>
            public string Label
            {
                get
                {
                    // Without a culture, the list's own name is used as the label.
                    if (Culture == null)
                        return Source.Name;

                    return Culture.DisplayName;
                }
            }

            /// <summary>
            /// returns whether the list is selected as default or not
            /// </summary>
            public bool IsDefault
            {
                get
                {
                    return Source.IsSelectedAsDefault;
                }
            }
        }

        /// <summary>
        /// defines the parts of the dialog state that are sent to the client
        /// </summary>
        [Flags]
        private enum ThesaurusParts
        {
            Word = 1,
            Languages = 2,
            Entries = 4,
            ReplaceButton = 8,
            BackButton = 16,
            SelectedLanguage = 32,
            /// <summary>
            /// All sets every low 16 bit, so every defined part tests true. Full is the same value.
            /// </summary>
            All = ushort.MaxValue,
            Full = ushort.MaxValue
        }

        #endregion
    }
}
