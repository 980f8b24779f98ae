using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using App.Overlays;
using App.Proofing;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;
using NorvoZo.Web.Server.Process.ProxyClasses.TXSpell;

namespace ClientDialogs
{
    /// <summary>
    /// defines a dialog for the spell checking process
    /// </summary>
    class SpellCheckDialog2 : NorvoZo.Web.Server.Process.Client.Dialogs.ClientDialog
    {
        /// <summary>
        /// provides the localized texts of the dialog
        /// </summary>
        private static readonly ResourceManager resources = new ResourceManager("NorvoZo.Proofing.TXSpell", SpellChecker.SpellAssembly);

        /// <summary>
        /// the editor that hosts the spell checking process
        /// </summary>
        private readonly EditorBridge editorBridge;

        /// <summary>
        /// Controls the state of the different button controls in the dialog window.
        /// </summary>
        private readonly SpellingCorrectionUIProviderProxy.CorrectionHandlerProxy correctionHandler;

        /// <summary>
        /// Controls the preview part of the dialog window.
        /// </summary>
        private readonly SpellingCorrectionUIProviderProxy.PreviewHandlerProxy previewHandler;

        /// <summary>
        /// Controls the state of an incorrectly written word and stores informations about the current word and its context.
        /// </summary>
        private readonly SpellingCorrectionUIProviderProxy.StateManagerProxy stateManager;

        /// <summary>
        /// Controls the dictionaries that provide suggestions.
        /// </summary>
        private readonly SpellingCorrectionUIProviderProxy.SuggestionDictionariesHandlerProxy dictionariesHandler;

        /// <summary>
        /// Controls the suggestions that are available to correct a word.
        /// </summary>
        private readonly SpellingCorrectionUIProviderProxy.SuggestionsHandlerProxy suggestionsHandler;

        /// <summary>
        /// the currently selected suggestion
        /// </summary>
        private string currentSuggestion;

        /// <summary>
        /// the state of the preview text area
        /// </summary>
        private HighlightState highlightState = new HighlightState();

        /// <summary>
        /// the word that has been edited by the user
        /// </summary>
        private string pendingWord = "";

        /// <summary>
        /// initializes a new instance of the <code>SpellCheckDialog2</code> class
        /// </summary>
        /// <param name="bridge">an <code>EditorBridge</code> object</param>
        /// <param name="spellChecker">the <code>SpellChecker</code> that performs the spell checking</param>
        public SpellCheckDialog2(EditorBridge bridge, SpellChecker spellChecker) :
            base(bridge, NorvoZo.Web.Server.HTMLDialogType.SpellCheckDialog)
        {
            // Constructing with a bridge and spell checker only caches references. Every handler
            // read below is a live view of the spell checker's state, not a snapshot.
            this.editorBridge = bridge;

            this.correctionHandler = spellChecker.SpellingCorrectionUIProvider.CorrectionHandling;
            this.previewHandler = spellChecker.SpellingCorrectionUIProvider.PreviewHandling;
            this.stateManager = spellChecker.SpellingCorrectionUIProvider.StateManaging;
            this.dictionariesHandler = spellChecker.SpellingCorrectionUIProvider.SuggestionDictionariesHandling;
            this.suggestionsHandler = spellChecker.SpellingCorrectionUIProvider.SuggestionsHandling;
        }

        /// <summary>
        /// handles the state of the dialog after each dialog interaction
        /// </summary>
        /// <param name="data">a <code>Dictionary</code> containing the updated state of the dialog</param>
        protected override void ApplyDialogState(Dictionary<string, object> data)
        {
            try
            {
                // A missing "dialogResult" key or a non-bool value throws here, and the catch
                // swallows it. DialogResult then keeps its previous value.
                this.DialogResult = (bool)data["dialogResult"];
            }
            catch (Exception) { }
        }

        /// <summary>
        /// invokes the client side dialog
        /// </summary>
        protected override void InvokeClientDialog()
        {
            // The first call sends every part. Later partial updates go through BuildDialogState
            // with a narrower mode.
            object state = BuildDialogState(DialogMode.All);
            InvokeClientDialog(state);
        }

        /// <summary>
        /// returns the state of the dialog parts that are defined by the passed mode
        /// </summary>
        /// <param name="mode">the parts of the dialog to include</param>
        public object BuildDialogState(DialogMode mode)
        {
            // Parts not requested stay null. The client receives them as null and is expected to
            // leave those controls unchanged.
            HighlightState textArea = null;
            SpellCheckOutcome outcome = null;
            object dictionaries = null;
            object suggestions = null;
            object dictionaryState = null;
            object buttons = null;

            if (mode.HasFlag(DialogMode.TextArea))
                textArea = CreateHighlightState();

            if (mode.HasFlag(DialogMode.Dictionaries))
                dictionaries = CreateDictionaryList();

            if (mode.HasFlag(DialogMode.Suggestions))
                suggestions = CreateSuggestionList();

            if (mode.HasFlag(DialogMode.DictionaryState))
                dictionaryState = CreateDictionaryState();

            if (mode.HasFlag(DialogMode.Status))
                outcome = CreateOutcome();

            if (mode.HasFlag(DialogMode.Buttons))
                buttons = CreateButtonStates();

            return new
            {
                TextArea = textArea,
                Dictionaries = dictionaries,
                Suggestions = suggestions,
                Buttons = buttons,
                DictionaryState = dictionaryState,
                Outcome = outcome
            };
        }

        /// <summary>
        /// returns the state of the preview text area
        /// </summary>
        private HighlightState CreateHighlightState()
        {
            // A fresh instance on every call drops the previous word's text and emphasis. Without
            // it, a stale highlight would survive when no sentence is available.
            highlightState = new HighlightState();

            // Correction mode is the finished state (CreateOutcome reports completion for it). In
            // that mode, or without sentence bounds, the preview stays empty with no emphasis.
            if (stateManager.Mode != SpellChecker.SpellOperation.Correction && previewHandler.PreviewSentenceBounds != null)
            {
                NorvoZo.MisspelledWord misspelledWord = stateManager.CurrentWordToCorrect;
                // PreviewSentenceBounds holds the start at index 0 and the length at index 1.
                var bounds = new { Start = previewHandler.PreviewSentenceBounds[0], Length = previewHandler.PreviewSentenceBounds[1] };
                // The offset is the word's position inside the sentence text. For example, word
                // Start 15 and sentence Start 10 give 15 - 10 - 1 = 4.
                int offset = misspelledWord.Start - bounds.Start - 1;
                NorvoZo.IFormattedText formattedText = stateManager.CurrentIFormattedText;

                highlightState.Text = GetSentenceText(formattedText, misspelledWord.Start, bounds);
                // The emphasis end is exclusive: start plus the word length. A 5-letter word at
                // offset 4 covers 4 to 9.
                highlightState.SetEmphasizedArea(offset, offset + misspelledWord.Length);
            }

            // This is set even when no text was produced, so the client can disable the area
            // independently of its content.
            highlightState.AreaEnabled = previewHandler.IsPreviewSentenceBoundsEnabled;
            return highlightState;
        }

        /// <summary>
        /// returns the text of the sentence that contains the misspelled word
        /// </summary>
        /// <param name="formattedText">the text part that contains the word</param>
        /// <param name="position">the position of the misspelled word</param>
        /// <param name="bounds">the start and the length of the sentence</param>
        private string GetSentenceText(NorvoZo.IFormattedText formattedText, int position, dynamic bounds)
        {
            NorvoZo.Paragraph paragraph = formattedText.Paragraphs.GetItem(position);
            // Subtracting paragraph.Start - 1 turns the sentence start into an index within the
            // paragraph text. For example, paragraph Start 101 and sentence Start 110 give index
            // 10. Substring throws if the sentence runs past the paragraph end.
            return paragraph.Text.Substring(bounds.Start - (paragraph.Start - 1), bounds.Length);
        }

        /// <summary>
        /// returns the names of the available dictionaries and the selected one
        /// </summary>
        private object CreateDictionaryList()
        {
            List<string> names = new List<string>();
            string selectedName = null;
            DictionaryProxy[] dictionaries = dictionariesHandler.SuggestionDictionaries;

            // The localized "all" entry is offered only when there is more than one dictionary.
            // SelectDictionary recognises it by the same text.
            if (dictionaries.Length > 1)
                names.Add(GetResourceText("ID_SPELL_ITM_ALL"));

            names.AddRange(dictionaries.Select(dict => dict.Name));

            // With zero or several dictionaries selected, SelectedItem is null. The client then
            // shows no single selection, which matches the "all" state.
            if (dictionariesHandler.SelectedSuggestionDictionaries.Length == 1)
                selectedName = dictionariesHandler.SelectedSuggestionDictionaries[0].Name;

            return new { Items = names.ToArray(), SelectedItem = selectedName };
        }

        /// <summary>
        /// returns the suggestions for the current word
        /// </summary>
        private object CreateSuggestionList()
        {
            string[] suggestions = suggestionsHandler.Suggestions.Select(sug => sug.ToString()).ToArray();
            var suggestionList = new { Suggestions = suggestions, DictionaryMode = stateManager.Mode == SpellChecker.SpellOperation.Dictionary };

            // Each rebuild resets the change target to the first suggestion, or to an empty string
            // when there are none. A suggestion chosen earlier is therefore lost.
            this.currentSuggestion = suggestions.Length != 0 ? suggestionList.Suggestions[0] : "";
            return suggestionList;
        }

        /// <summary>
        /// returns the states of the dialog buttons
        /// </summary>
        private object CreateButtonStates()
        {
            var buttons = new
            {
                BtnIgnore = new DialogItem(),
                BtnIgnoreAll = new DialogItem(),
                BtnAddToDict = new DialogItem(),
                BtnChange = new DialogItem(),
                BtnChangeAll = new DialogItem()
            };

            // While the word is being edited the ignore button is relabelled as undo edit and
            // follows the undo state instead.
            if (!stateManager.IsWordToCorrectEditing)
            {
                buttons.BtnIgnore.Text = GetResourceText("ID_SPELL_BTN_IGNORE_ONCE");
                buttons.BtnIgnore.Enabled = correctionHandler.IsIgnoreEnabled;
            }
            else
            {
                buttons.BtnIgnore.Text = GetResourceText("ID_SPELL_BTN_UNDO_EDIT");
                buttons.BtnIgnore.Enabled = correctionHandler.IsUndoEditEnabled;
            }

            buttons.BtnIgnoreAll.Enabled = correctionHandler.IsIgnoreAllEnabled;
            buttons.BtnAddToDict.Enabled = correctionHandler.IsAddToDictionaryEnabled;

            // In synonym mode the change button becomes a delete button. ChangeWord branches on
            // the same mode.
            if (stateManager.Mode == SpellChecker.SpellOperation.Synonym)
            {
                buttons.BtnChange.Text = GetResourceText("BTN_DELETE_WORD");
                buttons.BtnChange.Enabled = correctionHandler.IsDeleteEnabled;
            }
            else
            {
                buttons.BtnChange.Text = GetResourceText("ID_SPELL_BTN_CHANGE");
                buttons.BtnChange.Enabled = correctionHandler.IsChangeEnabled;
            }

            buttons.BtnChangeAll.Enabled = correctionHandler.IsChangeAllEnabled;
            return buttons;
        }

        /// <summary>
        /// returns whether the dictionary selection is enabled
        /// </summary>
        private object CreateDictionaryState()
        {
            return new { Enabled = dictionariesHandler.IsSuggestionDictionariesEnabled };
        }

        /// <summary>
        /// returns the outcome of the current spell checking step
        /// </summary>
        private SpellCheckOutcome CreateOutcome()
        {
            SpellCheckOutcome outcome = new SpellCheckOutcome();

            if (stateManager.Mode != SpellChecker.SpellOperation.Correction)
            {
                if (stateManager.CurrentWordToCorrect != null)
                {
                    NorvoZo.MisspelledWord misspelledWord = stateManager.CurrentWordToCorrect;
                    outcome.LblLangText = misspelledWord.Culture != null ? misspelledWord.Culture.EnglishName : GetResourceText("ID_SPELL_LBL_NEUTRAL_LANGUAGE");

                    // The word's text part is activated before selecting, so the selection lands
                    // in the part that contains the word. Building the status therefore moves the
                    // editor selection as a side effect.
                    editorBridge.TextParts.Activate(stateManager.CurrentIFormattedText);
                    misspelledWord.Select();
                }
            }
            else
            {
                // CloseDialog tells the client to close after showing the completion message.
                outcome.MessageBoxText = GetResourceText("MSG_SPELL_CHECKING_COMPLETE");
                outcome.CloseDialog = true;
            }

            return outcome;
        }

        #region Commands

        /// <summary>
        /// sets the suggestion that is used to change the current word
        /// </summary>
        /// <param name="suggestion">the selected suggestion</param>
        internal void SetCurrentSuggestion(string suggestion)
        {
            this.currentSuggestion = suggestion;
        }

        /// <summary>
        /// selects the dictionary that provides the suggestions
        /// </summary>
        /// <param name="name">the name of the dictionary</param>
        internal void SelectDictionary(string name)
        {
            string dictName = name;
            // Picking a dictionary discards any pending manual edit of the word, so later commands
            // use suggestions again.
            stateManager.IsWordToCorrectEditing = false;

            // The match uses the localized text. A dictionary whose name equals that text is never
            // selected individually.
            if (dictName == GetResourceText("ID_SPELL_ITM_ALL"))
            {
                dictionariesHandler.SelectedSuggestionDictionaries = dictionariesHandler.SuggestionDictionaries;
                return;
            }

            DictionaryProxy dictionary = dictionariesHandler.SuggestionDictionaries.FirstOrDefault(d => d.Name == dictName);

            // An unknown name leaves the current selection unchanged.
            if (dictionary != null)
                dictionariesHandler.SelectedSuggestionDictionaries = new DictionaryProxy[] { dictionary };
        }

        /// <summary>
        /// stores the word that has been edited by the user
        /// </summary>
        /// <param name="word">the edited word</param>
        internal void SetPendingWord(string word)
        {
            // The editing flag makes ChangeWord and ChangeAll use this text instead of the
            // selected suggestion.
            stateManager.IsWordToCorrectEditing = true;
            this.pendingWord = word;
        }

        /// <summary>
        /// ignores the current word once
        /// </summary>
        internal void IgnoreCurrent()
        {
            // While the word is being edited, ignore only cancels the edit. The misspelled word
            // stays current.
            if (stateManager.IsWordToCorrectEditing)
            {
                stateManager.IsWordToCorrectEditing = false;
                return;
            }

            correctionHandler.Ignore();
        }

        /// <summary>
        /// ignores all occurrences of the current word
        /// </summary>
        internal void IgnoreAll()
        {
            correctionHandler.IgnoreAll();
        }

        /// <summary>
        /// adds the current word to the dictionary
        /// </summary>
        internal void AddToDictionary()
        {
            correctionHandler.AddToDictionary();
        }

        /// <summary>
        /// changes the current word
        /// </summary>
        internal void ChangeWord()
        {
            if (stateManager.IsWordToCorrectEditing)
            {
                string correctedWord;
                // The checked result is not used. The change applies the text exactly as the user
                // typed it.
                correctionHandler.CheckCorrectedWord(this.pendingWord, out correctedWord);
                correctionHandler.Change(this.pendingWord);
                return;
            }

            // In synonym mode the change button acts as delete, matching its label from
            // CreateButtonStates.
            if (stateManager.Mode == SpellChecker.SpellOperation.Synonym)
            {
                correctionHandler.Delete();
                return;
            }

            if (this.currentSuggestion != null)
                correctionHandler.Change(this.currentSuggestion);
        }

        /// <summary>
        /// changes all occurrences of the current word
        /// </summary>
        internal void ChangeAll()
        {
            // The order matches ChangeWord: a pending edit takes priority over the selected
            // suggestion.
            if (stateManager.IsWordToCorrectEditing)
            {
                string correctedWord;
                correctionHandler.CheckCorrectedWord(this.pendingWord, out correctedWord);
                correctionHandler.ChangeAll(this.pendingWord);
                return;
            }

            correctionHandler.ChangeAll(this.currentSuggestion);
        }

        #endregion

        /// <summary>
        /// returns the localized text of the passed resource without accelerators
        /// </summary>
        /// <param name="key">the name of the resource</param>
        internal static string GetResourceText(string key)
        {
            // Resource keys must exist in the TXSpell resources, and accelerator markers are
            // removed before the text is shown.
            return ResourceExtensions.StripAccelerators(resources.GetString(key));
        }

        #region helper classes

        /// <summary>
        /// defines the outcome of a spell checking step
        /// </summary>
        internal class SpellCheckOutcome
        {
            /// <summary>
            /// initializes a new instance of the <code>SpellCheckOutcome</code> class
            /// </summary>
            public SpellCheckOutcome()
            {
                // All fields start empty, so a serialized outcome carries only what CreateOutcome
                // explicitly sets.
                LblLangText = null;
                MessageBoxText = null;
                CloseDialog = false;
            }

            [System.Reflection.Obfuscation(Exclude = true)]
            public string LblLangText { get; set; }

            [System.Reflection.Obfuscation(Exclude = true)]
            public string MessageBoxText { get; set; }

            [System.Reflection.Obfuscation(Exclude = true)]
            public bool CloseDialog { get; set; }
        }

        /// <summary>
        /// defines the state of the preview text area
        /// </summary>
        private class HighlightState
        {
            /// <summary>
            /// initializes a new instance of the <code>HighlightState</code> class
            /// </summary>
            public HighlightState()
            {
                // The area defaults to enabled with empty text and no emphasis.
                // CreateHighlightState overwrites AreaEnabled on every call.
                AreaEnabled = true;
                Text = "";
                EmphasizedAreaEnd = null;
                EmphasizedAreaStart = null;
            }

            [System.Reflection.Obfuscation(Exclude = true)]
            public bool AreaEnabled { get; set; }

            [System.Reflection.Obfuscation(Exclude = true)]
            public string Text { get; set; }

            [System.Reflection.Obfuscation(Exclude = true)]
            public int? EmphasizedAreaStart { get; set; }

            [System.Reflection.Obfuscation(Exclude = true)]
            public int? EmphasizedAreaEnd { get; set; }

            /// <summary>
            /// sets the area of the text that is emphasized
            /// </summary>
            /// <param name="start">the start of the area</param>
            /// <param name="end">the end of the area</param>
            internal void SetEmphasizedArea(int start, int end)
            {
                EmphasizedAreaStart = start;
                EmphasizedAreaEnd = end;
            }
        }

        #endregion
    }
}
