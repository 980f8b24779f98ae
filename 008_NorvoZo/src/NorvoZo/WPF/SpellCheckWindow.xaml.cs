/*
 * Runs an interactive spell-check dialog over an ObteZo document. It walks the misspelled words of
 * each text part, shows the sentence around the current word in an embedded preview control, and
 * lets the user change, delete, ignore or add that word. Most button actions end in
 * fillDataControls, which takes the next word from the active collection, or rescans every text
 * part through newSpellingCheckStart once the last word is reached, and then calls
 * prepareSuggestionControl to rebuild the preview and suggestion list. Suggestions and dictionary
 * checked states go through a ProxyTXSpell wrapper; the checked states are recorded when the
 * dictionary list is built and written back on Options and on closing. The handlers tell normal
 * mode from edit mode (after the user types in the preview) by lbxSuggestions.IsEnabled.
 */
using System;
using System.Collections;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Resources;
using System.Windows.Input; 
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace NorvoZo.WPF
{
    public partial class SpellCheckWindow : Window
    {
        #region Internal structure

        /// <summary>
        /// Builds the preview control and localized labels, then ties the dialog to the parent
        /// document. No word is loaded here; the first one is fetched in txSpelling_Loaded.
        /// </summary>
        internal SpellCheckWindow(ObteZo p_norvoZo, object p_oProxyTXSpell, object p_oSuggestionDictionary)
        {
            InitializeComponent();

            this.rmResourceManager = 
                new System.Resources.ResourceManager(typeof(NorvoZo.ObteZoCore));

            // Separate ObteZo instance used only as the sentence preview; undo is off so its edits
            // are plain text changes read back in txControl_KeyUp.
            txControl = new ObteZo();
            txControl.ViewMode = ViewMode.DraftView;
            txControl.BorderThickness = new Thickness(1);
            txControl.IsUndoEnabled = false;

            this.grdTXControl.Children.Add(txControl);

            Grid.SetColumn(txControl, 0);
            Grid.SetRow(txControl, 1);

            // Every caption goes through getResourceString, so '&' access-key markers in the
            // resources become WPF underscores.
            Title = this.getResourceString(rmResourceManager, "ID_SPELL_CHECK_DIALOG");
            this.cmdAddToDictionary.Content =

                this.getResourceString(rmResourceManager, "ID_SPELL_BTN_ADD_TO_DICTIONARY");
            this.cmdCancel.Content = this.getResourceString(rmResourceManager, "ID_SPELL_BTN_CANCEL");
            this.cmdChange.Content = this.getResourceString(rmResourceManager, "ID_SPELL_BTN_CHANGE");
            this.cmdChangeAll.Content = this.getResourceString(rmResourceManager, "ID_SPELL_BTN_CHANGE_ALL");
            this.cmdIgnoreAll.Content = this.getResourceString(rmResourceManager, "ID_SPELL_BTN_IGNORE_ALL");
            this.cmdIgnoreOnce.Content = this.getResourceString(rmResourceManager, "ID_SPELL_BTN_IGNORE_ONCE");
            this.cmdOptions.Content = this.getResourceString(rmResourceManager, "ID_SPELL_BTN_OPTIONS");
            this.lblExcludedWords.Content =
                this.getResourceString(rmResourceManager, "ID_SPELL_LBL_NOT_IN_DICTIONARIES");
            this.lblSuggestions.Content = this.getResourceString(rmResourceManager, "ID_SPELL_LBL_SUGGESTIONS");
            this.lblSuggestionDictionaries.Content =
                this.getResourceString(rmResourceManager, "ID_SPELL_LBL_SUGGESTIONS_DICTIONARY");

            // All dictionary and suggestion calls below go through this wrapper of the object
            // passed in.
            CallingAssembly = new ProxyTXSpell(p_oProxyTXSpell);

            // The parent's HideSelection is saved for txSpelling_Closing and forced off so the
            // selected misspelled word stays visible in the parent while the dialog has focus.
            this.hideSelection = p_norvoZo.HideSelection;
            this.txParentControl = p_norvoZo;
            // Checking begins in the main text part, activated and with its selection at the
            // start.
            this.ftfSearchScope = this.txParentControl.TextParts.GetMainText();
            this.txParentControl.TextParts.Activate(this.ftfSearchScope); 
            this.txParentControl.HideSelection = false;
            this.txParentControl.Selection.Start = 0;

            // Fills the dictionary combo and checked states before any word exists;
            // lastSuggestionDictionary is set at its end, which enables
            // cmbSourceDictionaries_SelectionChanged from then on.
            this.setSuggestionDictionary(p_oSuggestionDictionary);
            // The parent's collection is the first one walked; newSpellingCheckStart later
            // replaces it with the collection of whichever text part still has words.
            this.mwcMisspelledWords = this.txParentControl.MisspelledWords;

            // Handlers are attached after the initial setup, so nothing above reaches
            // txControl_Changed.
            this.txControl.Changed += new System.EventHandler(this.txControl_Changed);
            this.txControl.GotFocus += new RoutedEventHandler(txControl_GotFocus);
            this.txControl.LostFocus += new RoutedEventHandler(txControl_LostFocus);
            this.txControl.KeyUp += new System.Windows.Input.KeyEventHandler(this.txControl_KeyUp);
            this.txControl.KeyDown += new System.Windows.Input.KeyEventHandler(this.txControl_KeyDown);
        }

        /// <summary>
        /// Rebuilds the preview and buttons for mwMisspelledWord; does nothing once
        /// isCompletelyChecked is set, so calls after the final message change nothing.
        /// </summary>
        private void prepareSuggestionControl()
        { 
            if (!this.isCompletelyChecked)
            {
                txControl.ResetContents();
                txControl.Text = this.getCurrentParagraph();
                this.appendWordTextFields();

                // A duplicated word can only be deleted: the Change button is relabelled Delete,
                // and cmdChange_Click compares its caption with the same resource text to pick the
                // delete path, so both must use ID_SPELL_BTN_DELETE.
                if (this.mwMisspelledWord.IsDuplicate == true)
                {
                    this.isDuplicateCursor = true;
                    this.cmdAddToDictionary.IsEnabled = false;
                    this.cmdIgnoreAll.IsEnabled = false;
                    this.cmdChangeAll.IsEnabled = false;
                    this.cmdChange.IsEnabled = true;
                    this.cmbSourceDictionaries.IsEnabled = false;
                    this.cmdChange.Content = 
                        this.getResourceString(rmResourceManager, "ID_SPELL_BTN_DELETE");
                    this.lbxSuggestions.Items.Clear();
                }
                else
                {
                    this.isDuplicateCursor = false;
                    // Add to dictionary is offered only when setSuggestionDictionary found an
                    // editable UserDictionary.
                    this.cmdAddToDictionary.IsEnabled = this.hasEditableDictionary;
                    this.cmdIgnoreAll.IsEnabled = true;
                    this.cmdChangeAll.IsEnabled = true;
                    this.cmbSourceDictionaries.IsEnabled = true;
                    this.cmdChange.Content =
                        this.getResourceString(rmResourceManager, "ID_SPELL_BTN_CHANGE");

                    // Also sets the Change buttons according to whether any suggestion came back.
                    this.fillSuggestionList();
                }
            }
        }

        /// <summary>
        /// Returns the sentence that contains the misspelled word and stores its document range in
        /// textblockStart and textblockEnd for appendWordTextFields. Returns an empty string when
        /// there is no word, its text is empty, or no block covers its start.
        /// </summary>
        private string getCurrentParagraph()
        {
            if (this.mwMisspelledWord != null)
            {
                if (this.mwMisspelledWord.Text != "")
                {
                    // The paragraph is looked up at the word's Start minus one; the word's Start
                    // and pCurrentParagraph.Start are then compared in the same units.
                    this.pCurrentParagraph = this.ftfSearchScope.Paragraphs.GetItem(
                        this.mwMisspelledWord.Start - 1);
                    string strSearchScope = this.pCurrentParagraph.Text;

                    // Splits the paragraph into blocks: text up to '.', '!' or '?' followed by
                    // whitespace and a word not starting with a digit or punctuation, or a
                    // terminator at the end, or the remaining text.
                    Regex regSearchTextBlock = new Regex(
                        @"(.*?[.!?](?=(\s+[^\d\s\p{P}]+))(\s+))|" + 
                        @"(.*?[.!?](?=(\s*$))(\s*))|(.*$)");
                    // Matches any character that is not whitespace and not one of the listed
                    // vowels, plain or accented, so a run of two or more of them before a period
                    // reads as a vowel-free abbreviation.
                    string charSet =
                        @"[^AEIOUYaeiouyÀ-ÆÈ-ÏÒ-ÖØ-Ýà-æè-ïò-öø-ýÿ-ąĒ-ěĨ-ĳŌ-œŨ-ųŶ-ŸƆƎ-ƐƖƗƟ-ƣƯ-ƱƳƴǍ-ǣǪ-ǭ" +
                        @"Ǻ-ȏȔ-ȗȢȣȦ-ȳȺɁɄɆɇɎɏ\s]";

                    // Vowel-free abbreviations at the start of the block or after whitespace,
                    // followed either by another word or by trailing whitespace at the block's
                    // end.
                    Regex regStartSentenceAbbr1 = new Regex(
                        @"((?<=^)" + charSet + @"{2,}\.(?=(\s\w)))");
                    Regex regStartSentenceAbbr2 = new Regex(
                        @"((?<=\s)" + charSet + @"{2,}\.(?=(\s\w)))");
                    Regex regEndSentenceAbbr1 = new Regex(
                        @"((?<=^)" + charSet + @"{2,}\.(?=(\s$)))"); 
                    Regex regEndSentenceAbbr2 = new Regex(
                        @"((?<=\s)" + charSet + @"{2,}\.(?=(\s$)))");
                    // Single letters followed by a period, as in initials, in the same four
                    // positions.
                    Regex regSingleCharAbbrEnd1 =
                        new Regex(@"(?<=^)[^\d\s\p{P}]\.(?=(\s$))");
                    Regex regSingleCharAbbrEnd2 =
                        new Regex(@"(?<=^)[^\d\s\p{P}]\.(?=(\s\w))");
                    Regex regSingleCharAbbrStart1 =
                        new Regex(@"(?<=\s)[^\d\s\p{P}]\.(?=(\s$))");
                    Regex regSingleCharAbbrStart2 =
                        new Regex(@"(?<=\s)[^\d\s\p{P}]\.(?=(\s\w))");

                    // Numbers followed by a period, in the same four positions; any of these
                    // patterns means the split point was not a real sentence end.
                    Regex regNumberAbbrEnd1 = new Regex(@"(?<=^)\d+\.(?=(\s$))");
                    Regex regNumberAbbrEnd2 = new Regex(@"(?<=^)\d+\.(?=(\s\w))");
                    Regex regNumberAbbrStart1 = new Regex(@"(?<=\s)\d+\.(?=(\s$))");
                    Regex regNumberAbbrStart2 = new Regex(@"(?<=\s)\d+\.(?=(\s\w))");

                    System.Text.RegularExpressions.MatchCollection mcMatches =
                        regSearchTextBlock.Matches(strSearchScope.Replace("\r\n", " "));
                    // textblockStart keeps the paragraph start if the loop below finds no block.
                    this.textblockStart = this.pCurrentParagraph.Start;
                    for (int i = 0; i < mcMatches.Count; i++)
                    {
                        System.Text.RegularExpressions.Match mMatch = mcMatches[i];
                        // textblockEnd is the inclusive last position of the block in document
                        // coordinates.
                        this.textblockStart = mMatch.Index + this.pCurrentParagraph.Start;
                        this.textblockEnd = this.textblockStart + mMatch.Length - 1;

                        string strMatch = mMatch.Value;
                        string strFullMatch = mMatch.Value;

                        // While the latest piece ends in an abbreviation, the next block is glued
                        // on. For "See Dr. Who now. Bye" the blocks are "See Dr. ", "Who now. "
                        // and "Bye"; "Dr." matches regEndSentenceAbbr2, so the result becomes "See
                        // Dr. Who now. ", and "now" has vowels so merging stops there.
                        while (regStartSentenceAbbr1.IsMatch(strMatch) ||
                            regStartSentenceAbbr2.IsMatch(strMatch) ||
                            regEndSentenceAbbr1.IsMatch(strMatch) ||
                            regEndSentenceAbbr2.IsMatch(strMatch) ||
                            regSingleCharAbbrEnd1.IsMatch(strMatch) ||
                            regSingleCharAbbrEnd2.IsMatch(strMatch) ||
                            regSingleCharAbbrStart1.IsMatch(strMatch) ||
                            regSingleCharAbbrStart2.IsMatch(strMatch) ||
                            regNumberAbbrEnd1.IsMatch(strMatch) ||
                            regNumberAbbrEnd2.IsMatch(strMatch) ||
                            regNumberAbbrStart1.IsMatch(strMatch) ||
                            regNumberAbbrStart2.IsMatch(strMatch))
                        {
                            // Advancing i consumes the merged block, so the outer loop resumes
                            // after it instead of testing it again.
                            i++;
                            if (i >= mcMatches.Count)
                            {
                                break;
                            } 

                            this.textblockEnd += mcMatches[i].Length;
                            strMatch = mcMatches[i].Value;

                            strFullMatch += mcMatches[i].Value;
                        }
                        // The word's start must fall in [textblockStart, textblockEnd); otherwise
                        // the next block is tried.
                        if (this.mwMisspelledWord.Start >= this.textblockStart && 
                            this.mwMisspelledWord.Start < this.textblockEnd)
                        {
                            return strFullMatch;
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Splits the preview text into a read-only field before the word, the word itself in bold
        /// red, and a read-only field after it, so only the word stays editable. Relies on
        /// textblockStart from the getCurrentParagraph call just before it.
        /// </summary>
        private void appendWordTextFields()
        {
            if (this.mwMisspelledWord != null)
            {
                this.tfStart = null;
                this.tfEnd = null;

                // The difference is the word's offset inside the sentence; with the block at 40
                // and the word at 45 the first 5 characters become tfStart, and a word at offset 0
                // gets no prefix field.
                if (this.mwMisspelledWord.Start - this.textblockStart > 0)
                {
                    this.txControl.Selection = new NorvoZo.Selection(0,
                        this.mwMisspelledWord.Start - this.textblockStart);

                    this.tfStart = new NorvoZo.TextField(txControl.Selection.Text);
                    this.tfStart.Editable = false;
                    this.tfStart.DoubledInputPosition = true;
                    this.txControl.Selection.Text = "";
                    this.txControl.TextFields.Add(tfStart);
                }

                // The word is highlighted at the same offset, so the prefix field occupies the
                // positions of the text it replaced.
                this.txControl.Selection = new NorvoZo.Selection(
                    this.mwMisspelledWord.Start - this.textblockStart, 
                    this.mwMisspelledWord.Length);
                this.txControl.Selection.ForeColor = System.Drawing.Color.Red;
                this.txControl.Selection.Bold = true;
                // Collapsing the selection keeps the caret from sitting on the highlighted word.
                this.txControl.Selection = new NorvoZo.Selection(0, 0);

                // For a word of length 3 at offset 5 in a 20-character sentence, the suffix field
                // takes positions 8 to 19 (length 12); a word ending the sentence gets no suffix
                // field.
                int iNextTextStart = this.mwMisspelledWord.Start - this.textblockStart +
                    this.mwMisspelledWord.Length;
                int iNextTextLength = txControl.Text.Length - iNextTextStart;

                if (iNextTextLength > 0)
                {
                    this.txControl.Selection = new NorvoZo.Selection(
                        iNextTextStart, iNextTextLength);

                    this.tfEnd = new NorvoZo.TextField(txControl.Selection.Text);
                    this.tfEnd.Editable = false;
                    this.tfEnd.DoubledInputPosition = true;
                    this.txControl.Selection.Text = "";
                    this.txControl.TextFields.Add(tfEnd);
                }
            }
        }

        /// <summary>
        /// Refreshes the suggestion list for the current word from the checked dictionary.
        /// </summary>
        private void fillSuggestionList()
        {
            string misspelledWordText = this.mwMisspelledWord.Text;
            if (misspelledWordText != null)
            {
                this.lbxSuggestions.Items.Clear();
                // The word and the count 10 are passed to the proxy before the list is read back.
                this.CallingAssembly.AddDictionaryWordCount(misspelledWordText, 10);
                foreach(object objSuggestion in this.CallingAssembly.GetSuggestionList())
                {
                    this.lbxSuggestions.Items.Add(objSuggestion);
                }

                // The first suggestion is preselected so the Change handlers find a SelectedItem;
                // an empty list disables both Change buttons instead.
                if (this.lbxSuggestions.Items.Count > 0)
                {
                    this.cmdChangeAll.IsEnabled = true;
                    this.cmdChange.IsEnabled = true;
                    this.lbxSuggestions.SelectedIndex = 0;
                }
                else
                {
                    this.cmdChangeAll.IsEnabled = false;
                    this.cmdChange.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Hands only the current word and its replacement to the collection's Remove, then moves
        /// on to the next word.
        /// </summary>
        private void replaceWholeDocument(string strNewText)
        {
            if (this.mwMisspelledWord != null)
            {
                this.mwcMisspelledWords.Remove(this.mwMisspelledWord, strNewText);
            }
            this.fillDataControls();
        }

        /// <summary>
        /// With an empty text the word is ignored once and its duplicate flag is cleared; otherwise
        /// the collection's Ignore gets the word together with the text.
        /// </summary>
        private void replaceAll(string strNewText)
        {
            if (this.mwMisspelledWord != null)
            {
                if (strNewText == "")
                {
                    this.mwMisspelledWord.IsIgnored = true;
                    this.mwMisspelledWord.IsDuplicate = false;
                }
                else
                {
                    this.mwcMisspelledWords.Ignore(this.mwMisspelledWord, strNewText);
                }
            }
            this.fillDataControls();
        }

        /// <summary>
        /// Applies setDocumentWordsAllFixed to every text part of the parent, for all words spelled
        /// like the current one.
        /// </summary>
        private void ignoreAllInDocument(string strFixedWord)
        {
            // Captured before the loop because the helpers compare each word against this field,
            // not against mwMisspelledWord.
            this.misspelledWordText = this.mwMisspelledWord.Text;
            TextPartCollection textContainers = this.txParentControl.TextParts;
            IFormattedText activeTextContainer = this.ftfSearchScope;

            foreach (IFormattedText textContainer in textContainers)
            {
                this.setDocumentWordsAllFixed(textContainer.MisspelledWords, strFixedWord);
            }

            this.ftfSearchScope = activeTextContainer;
            this.fillDataControls();
        }

        /// <summary>
        /// Same walk as ignoreAllInDocument, but through setDocumentWordsFixed, which removes every
        /// matching word with the given replacement.
        /// </summary>
        private void replaceAllInDocument(string strFixedWord)
        {
            this.misspelledWordText = this.mwMisspelledWord.Text;
            TextPartCollection textContainers = this.txParentControl.TextParts;
            IFormattedText activeTextContainer = this.ftfSearchScope;

            foreach (IFormattedText textContainer in textContainers)
            {
                this.setDocumentWordsFixed(textContainer.MisspelledWords, strFixedWord);
            }

            this.ftfSearchScope = activeTextContainer;
            this.fillDataControls();
        }

        /// <summary>
        /// Moves to the next misspelled word and refreshes the dialog; when none are left anywhere
        /// it shows the completion message once and closes the window.
        /// </summary>
        private void fillDataControls()
        {
            // The previous word's selection is collapsed before the next one is selected.
            this.ftfSearchScope.Selection.Length = 0;

            // Only words of the Misspelled or NegativeWord kinds are visited; the same mask is
            // used in newSpellingCheckStart and cmdOptions_Click.
            this.mwMisspelledWord = 
                this.mwcMisspelledWords.GetItem(
                    MisspelledWordKind.Misspelled | 
                    MisspelledWordKind.NegativeWord);

            // notCompletedButChecked is cleared after the last word of a collection is shown, so
            // the next call rescans all text parts from the beginning instead of trusting the
            // current collection.
            if (this.mwMisspelledWord == null || this.notCompletedButChecked == false)
            {
                this.newSpellingCheckStart();

                if (this.mwcMisspelledWords == null)
                {
                    // isCompletelyChecked keeps the message and Close from repeating, for example
                    // when Close itself triggers further calls.
                    if (this.isCompletelyChecked == false)
                    {
                        this.isCompletelyChecked = true;

                        MessageBox.Show(
                            rmResourceManager.GetString("MSG_SPELL_CHECKING_COMPLETE"), "", 
                            MessageBoxButton.OK, MessageBoxImage.Information);

                        this.mwMisspelledWord = null;

                        this.Close();
                    }
                    return;
                }
                else
                {
                    this.mwMisspelledWord.Select();
                }
            }
            else
            {
                // Number equal to Count marks the collection's last word, which arms the rescan
                // above for the following call.
                if (this.mwMisspelledWord.Number == this.mwcMisspelledWords.Count)
                {
                    this.notCompletedButChecked = false;
                }
                this.mwMisspelledWord.Select();
            }
            this.prepareSuggestionControl();
        }

        /// <summary>
        /// Finds the first text part that still has words of the checked kinds, makes it the active
        /// scope and takes its first word. Leaves mwcMisspelledWords null when none has any, which
        /// fillDataControls treats as the end.
        /// </summary>
        private void newSpellingCheckStart()
        {
            this.mwcMisspelledWords = null;
            this.notCompletedButChecked = true;

            this.mwMisspelledWord = null;

            foreach (IFormattedText textContainer in this.txParentControl.TextParts)
            {
                // Every part's selection start is reset, including parts skipped before a match.
                textContainer.Selection.Start = 0;
                if (textContainer.MisspelledWords.GetCount(
                    MisspelledWordKind.Misspelled | 
                    MisspelledWordKind.NegativeWord) > 0)
                {
                    this.mwMisspelledWord = textContainer.MisspelledWords.GetItem(
                        MisspelledWordKind.Misspelled | 
                        MisspelledWordKind.NegativeWord);

                    this.ftfSearchScope = textContainer;

                    // The found part is activated in the parent so that selecting the word there
                    // shows it.
                    this.txParentControl.TextParts.Activate(textContainer);
                    this.mwcMisspelledWords = textContainer.MisspelledWords;
                    break;
                }
            }
        }

        /// <summary>
        /// The window handle exists once SourceInitialized fires, which RemoveIcon needs.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            NativeMethods.RemoveIcon(this);
        }

        /// <summary>
        /// Removes every word in the collection whose text equals misspelledWordText, passing
        /// strFixedWord as the replacement.
        /// </summary>
        private void setDocumentWordsFixed(MisspelledWordCollection mwcMisspelledWordCollection, 
            string strFixedWord)
        {
            MisspelledWordCollection.MisspelledWordEnumerator enumerator =
                mwcMisspelledWordCollection.GetEnumerator();
            // The loop runs exactly the count taken before any removal.
            int mwcMisspelledWordCollectionLength = mwcMisspelledWordCollection.Count;
            // The first MoveNext places the enumerator on the first word.
            enumerator.MoveNext();

            for (int i = 0; i < mwcMisspelledWordCollectionLength; i++)
            {
                MisspelledWord mwCurrent = (MisspelledWord)enumerator.Current;
                // After a removal the enumerator is not advanced, so the next pass reads Current
                // again; only a non-matching word moves it on.
                if (mwCurrent.Text == this.misspelledWordText)
                {
                    mwcMisspelledWordCollection.Remove(mwCurrent, strFixedWord);
                }
                else
                {
                    enumerator.MoveNext();
                }
            }
        }
        /// <summary>
        /// For each matching word, marks it ignored when strFixedWord is empty, or passes it and
        /// the text to the collection's Ignore.
        /// </summary>
        private void setDocumentWordsAllFixed(
            MisspelledWordCollection mwcMisspelledWordCollection, string strFixedWord)
        {
            if (strFixedWord == "")
            {
                foreach (MisspelledWord mwItem in mwcMisspelledWordCollection)
                {
                    if (mwItem.Text == this.misspelledWordText)
                    {
                        mwItem.IsIgnored = true;
                    }
                }
            }
            else
            {
                foreach (MisspelledWord mwItem in mwcMisspelledWordCollection)
                {
                    if (mwItem.Text == this.misspelledWordText)
                    {
                        mwcMisspelledWordCollection.Ignore(mwItem, strFixedWord);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first dictionary that is both internal and visible, or null when there is
        /// none; used as the fallback choice below.
        /// </summary>
        private object setSuggestionDictionary()
        {
            foreach (object objSourceDictionary in this.CallingAssembly.getDictionaries())
            {
                if (
                  this.CallingAssembly.isInternal(objSourceDictionary) && 
                  this.CallingAssembly.isVisible(objSourceDictionary))
                {
                    return objSourceDictionary;
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the dictionary combo, decides whether Add to dictionary is possible, and leaves
        /// only the chosen dictionary checked so suggestions come from it alone.
        /// </summary>
        private void setSuggestionDictionary(object objSelectedItem)
        {
            // While this is null, SelectionChanged events raised by clearing and reselecting the
            // combo are ignored.
            this.lastSuggestionDictionary = null;
            this.cmbSourceDictionaries.Items.Clear();
            CollectionBase cdcTempList = this.CallingAssembly.getDictionaries();
            // Visibility is recorded before the loop below unchecks every dictionary, so
            // restoreVisibilityStatus can put it back.
            this.storeVisibilityStatus(cdcTempList);

            // Both flags start false and become true only if an editable UserDictionary is found.
            this.hasEditableDictionary = this.cmdAddToDictionary.IsEnabled = false;

            foreach (object objSourceDictionary in cdcTempList)
            {
                if (this.CallingAssembly.isInternal(objSourceDictionary) && 
                    this.CallingAssembly.isVisible(objSourceDictionary))
                {
                    this.cmbSourceDictionaries.Items.Add(objSourceDictionary);
                }

                // The dictionary kind is recognized by its runtime type name.
                if (objSourceDictionary.GetType().Name == "UserDictionary" && 
                    this.CallingAssembly.isEditable(objSourceDictionary))
                {
                    this.hasEditableDictionary = 
                        this.cmdAddToDictionary.IsEnabled = true;
                }
            }

            if (this.CallingAssembly.getDictionaryCount(cdcTempList) > 0)
            {
                // A passed item is kept only if it is still internal and visible; otherwise the
                // first such dictionary is chosen.
                objSelectedItem = objSelectedItem != null && 
                    this.CallingAssembly.isInternal(objSelectedItem) &&
                    this.CallingAssembly.isVisible(objSelectedItem) ? 
                    objSelectedItem : this.setSuggestionDictionary(); 

                int iDictionaryIndex = this.cmbSourceDictionaries.Items.IndexOf(objSelectedItem);
                // An item not in the combo, including null, falls back to index 0.
                iDictionaryIndex = iDictionaryIndex != -1 ? iDictionaryIndex : 0;
                this.cmbSourceDictionaries.SelectedIndex = iDictionaryIndex;
            }
            else 
            {
                this.lbxSuggestions.Items.Clear();
                this.cmdChange.IsEnabled = false;
                this.cmdChangeAll.IsEnabled = false;
            }

            // All dictionaries are unchecked and then only the selected one is checked.
            foreach (object objDictionary in cdcTempList)
            {
                this.CallingAssembly.setDictionaryChecked(objDictionary, false);
            }

            if (objSelectedItem != null)
            {
                this.CallingAssembly.setDictionaryChecked(objSelectedItem, true);
            }

            this.lastSuggestionDictionary = objSelectedItem;
        }

        /// <summary>
        /// Records which dictionaries are visible right now, replacing any earlier record.
        /// </summary>
        private void storeVisibilityStatus(CollectionBase cdcTempList)
        {
            this.vsdDictionaryVisibilities.Clear();

            foreach (object objVisibilityDictionary in cdcTempList)
            {
                if (this.CallingAssembly.isVisible(objVisibilityDictionary))
                {
                    this.vsdDictionaryVisibilities.Add(objVisibilityDictionary);
                }
            }
        }

        /// <summary>
        /// Unchecks every dictionary, then rechecks exactly those recorded by
        /// storeVisibilityStatus.
        /// </summary>
        private void restoreVisibilityStatus(CollectionBase cdcTempList)
        {
            foreach (object vsdEntryToBeSet in cdcTempList)
            {
                this.CallingAssembly.setDictionaryChecked(vsdEntryToBeSet, false);
            }

            foreach (object vsdEntryPosition in this.vsdDictionaryVisibilities)
            {
                this.CallingAssembly.setDictionaryChecked(vsdEntryPosition, true);
            }
        }

        /// <summary>
        /// WPF marks access keys with '_' instead of '&amp;', so resource captions are converted
        /// before use.
        /// </summary>
        private string getResourceString(System.Resources.ResourceManager rmResourceManager, string strKey)
        {
            string strResourceKeyValue = rmResourceManager.GetString(strKey);                
            return strResourceKeyValue.Replace('&', '_');
        }

        #region Control events

        /// <summary>
        /// Acts as Delete for duplicates, Change with the selected suggestion in normal mode, or
        /// Change with the typed word in edit mode.
        /// </summary>
        private void cmdChange_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The caption is the mode flag set in prepareSuggestionControl.
            if (this.cmdChange.Content.ToString() ==
                this.getResourceString(rmResourceManager, "ID_SPELL_BTN_DELETE"))
            {
                int iTempStart = this.mwMisspelledWord.Start;
                int iTempLength = this.mwMisspelledWord.Length; 

                this.mwcMisspelledWords.Remove(this.mwMisspelledWord);
                // The removed range starts two positions before the word's Start and is one longer
                // than the word, so one character ahead of the duplicate is deleted with it.
                this.ftfSearchScope.Selection = new Selection(iTempStart - 2, iTempLength + 1);
                this.ftfSearchScope.Selection.Text = "";

                this.fillDataControls();
            }
            else if (this.lbxSuggestions.IsEnabled == true)
            {
                // Normal mode: the selected suggestion replaces this one occurrence.
                this.replaceWholeDocument(this.lbxSuggestions.SelectedItem.ToString());
            }
            else 
            {
                // Edit mode: the text typed in the preview is checked before use.
                this.CallingAssembly.setWordToCheck(this.sWrittenWord);  

                // An empty result from checkWords takes the typed word directly; any entries make
                // the user confirm it first.
                if (this.CallingAssembly.checkWords().Count == 0) 
                {
                    this.replaceWholeDocument(this.sWrittenWord);
                }
                else
                {
                    // On Yes the word is kept through replaceAll; on No the current word is shown
                    // again unchanged.
                    if (System.Windows.MessageBox.Show(
                        this.rmResourceManager.GetString("MSG_USE_EDITED_WORD"), "", 
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        this.replaceAll(this.sWrittenWord);
                    }
                    else
                    {
                        this.fillDataControls();
                    }
                }

                // After either outcome the dialog goes back to normal mode.
                this.lbxSuggestions.IsEnabled = true;
                this.cmdIgnoreAll.IsEnabled = true;
                this.cmdIgnoreOnce.Content = this.getResourceString(
                    rmResourceManager, "ID_SPELL_BTN_IGNORE_ONCE");
            }
        }

        /// <summary>
        /// Like cmdChange_Click, but the replacement or ignore applies to every equal word in all
        /// text parts.
        /// </summary>
        private void cmdChangeAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.lbxSuggestions.IsEnabled == true)
            {
                this.replaceAllInDocument(this.lbxSuggestions.SelectedItem.ToString());
            }
            else
            {
                this.CallingAssembly.setWordToCheck(this.sWrittenWord);

                if (this.CallingAssembly.checkWords().Count == 0) 
                { 
                    // An accepted typed word replaces every equal word in every text part.
                    this.replaceAllInDocument(this.sWrittenWord);
                }
                else
                {
                    if (System.Windows.MessageBox.Show(
                        this.rmResourceManager.GetString("MSG_USE_EDITED_WORD"), "",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // A confirmed word that failed the check is passed to ignoreAllInDocument
                        // instead of being removed.
                        this.ignoreAllInDocument(this.sWrittenWord);
                    }
                    else
                    { 
                        this.fillDataControls();
                    }
                }

                this.lbxSuggestions.IsEnabled = true;
                this.cmdIgnoreAll.IsEnabled = true;
                this.cmdIgnoreOnce.Content =
                    this.getResourceString(rmResourceManager, "ID_SPELL_BTN_IGNORE_ONCE");
            }
        }

        /// <summary>
        /// In normal mode this ignores the current word once; in edit mode the button reads Undo
        /// edit and throws the typed text away.
        /// </summary>
        private void cmdIgnoreOnce_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.lbxSuggestions.IsEnabled == true)
            {
                this.replaceAll("");
            }
            else
            {
                // Back to normal mode; fillDataControls rebuilds the preview from the document,
                // which discards the edit.
                this.lbxSuggestions.IsEnabled = true;
                this.cmdIgnoreAll.IsEnabled = true;
                this.cmdIgnoreOnce.Content = 
                    this.getResourceString(rmResourceManager, "ID_SPELL_BTN_IGNORE_ONCE");
                this.fillDataControls();
            }
        }

        private void cmdIgnoreAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ignoreAllInDocument("");
        }

        /// <summary>
        /// Adds the word to every editable UserDictionary, then clears it from the document.
        /// </summary>
        private void cmdAddToDictionary_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (object objDictionary in this.CallingAssembly.getDictionaries())
            {
                if (objDictionary.GetType().Name == "UserDictionary" && 
                    this.CallingAssembly.isEditable(objDictionary))
                {
                    this.CallingAssembly.AddDictionaryWord(
                        objDictionary, this.mwMisspelledWord.Text);
                }
            }

            // A normal word is ignored everywhere; a duplicate is passed to replaceAll with the
            // typed word, which an empty typed word turns into an ignore once.
            if (!this.isDuplicateCursor)
            {
                this.ignoreAllInDocument("");
            }
            else
            {
                this.replaceAll(this.sWrittenWord);
            }
        }

        /// <summary>
        /// Reapplies the dictionary setup and restarts checking from the beginning of the document.
        /// </summary>
        private void cmdOptions_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The user's own checked states are put back before the parent rechecks the text.
            this.restoreVisibilityStatus(this.CallingAssembly.getDictionaries());
            object objSelectedItem = this.cmbSourceDictionaries.SelectedItem;

            this.CallingAssembly.checkWords();

            // Spell checking is switched off and on to make the parent recheck; when it is off the
            // dialog just closes.
            if (this.txParentControl.IsSpellCheckingEnabled)
            {
                this.txParentControl.IsSpellCheckingEnabled = false;
                this.txParentControl.IsSpellCheckingEnabled = true;
            }
            else
            {
                this.Close();
                return;
            }

            this.txParentControl.Selection.Start = 0;
            this.fillDataControls();

            // fillDataControls has already closed the window when no words were found.
            if (this.mwcMisspelledWords == null)
            {
                return;
            }

            if (this.mwcMisspelledWords.GetCount(MisspelledWordKind.Misspelled | 
                MisspelledWordKind.NegativeWord) > 0)
            {
                // A string item is not kept, so null makes setSuggestionDictionary pick the first
                // internal visible dictionary.
                object objSaveItem = objSelectedItem is string ? null : objSelectedItem;
                this.setSuggestionDictionary(objSaveItem);
                this.prepareSuggestionControl();
            }
            else
            {
                System.Windows.MessageBox.Show(
                    this.rmResourceManager.GetString("MSG_SPELL_CHECKING_COMPLETE"), "", 
                    MessageBoxButton.OK, MessageBoxImage.Information);
                this.Close();
            }
        }

        /// <summary>
        /// Loads the first word when the window appears; fillDataControls may close the dialog here
        /// if nothing is misspelled.
        /// </summary>
        private void txSpelling_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.fillDataControls();

            if (this.isCompletelyChecked == false)
            {
                this.mwMisspelledWord.Select();
            }
        }

        /// <summary>
        /// Restores the dictionaries' checked states, reactivates the parent's main text, collapses
        /// its selection and restores the saved HideSelection.
        /// </summary>
        private void txSpelling_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.restoreVisibilityStatus(this.CallingAssembly.getDictionaries());
            this.txParentControl.TextParts.Activate(this.txParentControl);
            this.txParentControl.Select(0, 0);
            this.txParentControl.HideSelection = this.hideSelection;
        }

        /// <summary>
        /// Warns when a key that would type or delete is pressed while the preview returns a text
        /// field, because the text around the word is read-only.
        /// </summary>
        private void txControl_KeyDown(
            object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (this.txControl.TextFields.GetItem() != null)
            {
                if (e.Key != Key.LeftShift && e.Key != Key.RightShift &&
                    e.Key != Key.LeftAlt && e.Key != Key.RightAlt &&
                    e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl &&
                    e.Key != Key.Left && e.Key != Key.Right &&
                    e.Key != Key.Up && e.Key != Key.Down &&
                    e.Key != Key.End && e.Key != Key.Home)
                {
                    System.Windows.MessageBox.Show(
                        this.rmResourceManager.GetString("MSG_UNEDITABLE"), "", 
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            } 
        }

        /// <summary>
        /// Reads the typed word from between the two fields. With a 5-character prefix and
        /// tfEnd.Start at 9 the length is 9-5-1 = 3, so Substring(5, 3); without a suffix field the
        /// word runs to the end of the text.
        /// </summary>
        private void txControl_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            int iMisspelledWordStart = this.tfStart != null ? this.tfStart.Length : 0;
            int iMisspelledWordEnd = this.tfEnd != null ? 
                this.tfEnd.Start - iMisspelledWordStart - 1 : 
                this.txControl.Text.Length - iMisspelledWordStart;
            this.sWrittenWord = this.txControl.Text.Substring(iMisspelledWordStart, iMisspelledWordEnd);

            // An empty word disables both Change buttons; Change all stays off for duplicates,
            // which can only be deleted.
            if (this.sWrittenWord.Length == 0)
            {
                this.cmdChangeAll.IsEnabled = false;
                this.cmdChange.IsEnabled = false;
            }
            else
            {
                if (!this.isDuplicateCursor)
                {
                    this.cmdChangeAll.IsEnabled = true;
                }
                this.cmdChange.IsEnabled = true;
            }
        }
        /// <summary>
        /// Enters edit mode on the first change the user makes: suggestions are disabled, Ignore
        /// once becomes Undo edit, and Change uses the typed word.
        /// </summary>
        private void txControl_Changed(object sender, EventArgs e)
        {
            // hasFocus follows the preview's focus events, so changes made while the preview has
            // no focus leave the buttons alone.
            if (this.hasFocus)
            {
                this.cmdIgnoreOnce.Content = 
                    this.getResourceString(rmResourceManager, "ID_SPELL_BTN_UNDO_EDIT");
                this.cmdChange.Content = 
                    this.getResourceString(rmResourceManager, "ID_SPELL_BTN_CHANGE");
                this.lbxSuggestions.IsEnabled = false;
                this.cmdIgnoreAll.IsEnabled = false;

                if (this.hasEditableDictionary)
                {
                    this.cmdAddToDictionary.IsEnabled = true;
                }
            }
        }

        private void txControl_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            this.hasFocus = false;
        }

        private void txControl_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            this.hasFocus = true;
        }

        /// <summary>
        /// Moves the single checked state to the newly chosen dictionary and reloads suggestions;
        /// skipped while setSuggestionDictionary is rebuilding the combo.
        /// </summary>
        private void cmbSourceDictionaries_SelectionChanged(
            object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if(this.lastSuggestionDictionary != null)
            {
                this.CallingAssembly.setDictionaryChecked(this.lastSuggestionDictionary, false);
                this.lastSuggestionDictionary = this.cmbSourceDictionaries.SelectedItem;
                this.CallingAssembly.setDictionaryChecked(this.lastSuggestionDictionary, true);
                this.fillSuggestionList();
            }
        }
        #endregion

        #endregion

        #region Internal data

        /// <summary>
        /// Cleared when the last word of the current collection is shown, and set again by
        /// newSpellingCheckStart.
        /// </summary>
        private bool notCompletedButChecked = true;
        /// <summary>
        /// Set once the completion message has been shown; stops further preview rebuilds.
        /// </summary>
        private bool isCompletelyChecked;
        private bool hasEditableDictionary;
        private bool hideSelection;
        private bool hasFocus;
        /// <summary>
        /// True while the shown word is a duplicate, which switches Change to Delete and alters Add
        /// to dictionary.
        /// </summary>
        private bool isDuplicateCursor;
        /// <summary>
        /// Document range of the sentence shown in the preview, set by getCurrentParagraph.
        /// </summary>
        private int textblockEnd;
        private int textblockStart;
        /// <summary>
        /// The dictionary currently checked for suggestions; null suppresses the combo's
        /// SelectionChanged handler.
        /// </summary>
        private object lastSuggestionDictionary;

        /// <summary>
        /// Text of the word being replaced or ignored across all text parts, captured before the
        /// walk.
        /// </summary>
        private string misspelledWordText = "";
        /// <summary>
        /// Word typed in the preview, updated on every key release.
        /// </summary>
        private string sWrittenWord = "";
        private Paragraph pCurrentParagraph;
        /// <summary>
        /// Read-only fields holding the text before and after the word; null when that side is
        /// empty.
        /// </summary>
        private TextField tfStart;
        private TextField tfEnd;
        /// <summary>
        /// Text part being checked; fillDataControls and cmdChange_Click work on its selection.
        /// </summary>
        private IFormattedText ftfSearchScope;

        /// <summary>
        /// Dictionaries that were visible when the combo was last built, written back by
        /// restoreVisibilityStatus.
        /// </summary>
        private System.Collections.Generic.List<object> vsdDictionaryVisibilities = 
            new System.Collections.Generic.List<object>();
        private MisspelledWord mwMisspelledWord;
        private System.Resources.ResourceManager rmResourceManager;
        private MisspelledWordCollection mwcMisspelledWords;
        private ObteZo txControl;
        private ObteZo txParentControl;
        private ProxyTXSpell CallingAssembly;

        #endregion

        /// <summary>
        /// Win32 calls that give the dialog a modal frame.
        /// </summary>
        internal static class NativeMethods
        {
            private const int GWL_EXSTYLE = -20;
            private const int WS_EX_DLGMODALFRAME = 0x0001;
            private const uint SWP_NOSIZE = 0x0001;
            private const uint SWP_NOMOVE = 0x0002;
            private const uint SWP_NOZORDER = 0x0004;
            private const uint SWP_FRAMECHANGED = 0x0020;

            [DllImport("user32.dll")]
            private static extern int GetWindowLong(IntPtr hwnd, int index);

            [DllImport("user32.dll")]
            private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

            [DllImport("user32.dll")]
            private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter,
                int x, int y, int width, int height, uint flags);

            /// <summary>
            /// Adds WS_EX_DLGMODALFRAME to the window's extended style; SWP_FRAMECHANGED makes the
            /// frame redraw without moving, resizing or reordering the window.
            /// </summary>
            public static void RemoveIcon(Window window)
            {
                IntPtr hwnd = new WindowInteropHelper(window).Handle;
                int extendedStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
                SetWindowLong(hwnd, GWL_EXSTYLE, extendedStyle | WS_EX_DLGMODALFRAME);
                SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0,
                    SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
            }
        }
    }
}
