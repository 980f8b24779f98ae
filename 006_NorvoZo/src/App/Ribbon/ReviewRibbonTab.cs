/*
 * Drives the review tab of the ribbon: spell checking, hyphenation, language, comments and tracked
 * changes. GetControlInstances looks up the groups, buttons and popup menus by name. When m_tx is
 * set, the constructor attaches click and menu handlers and document events, and registers the
 * five groups as can-edit dependent. Proofing toggles flip their own state and raise one of three
 * request events for outside listeners, while dialog buttons hand a dialog type to the base class.
 * The comment and markup menus hold one check-mark item per reviewer, matched by Parameter;
 * checking one sets Active on that reviewer's comments or changes, and document create, change and
 * delete events add or remove these items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using App.Overlays;
using NorvoZo;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

#nullable enable

namespace App.Ribbon
{
    /// <summary>
    /// This class represents an implementation of the review tab
    /// </summary>
    internal class ReviewRibbonTab : NorvoZo.Web.Server.Process.Ribbon.RibbonTab
    {
        /// <summary>
        /// Parameter of the "All Reviewers" item in both reviewer menus and the message it sends.
        /// Reviewer items carry a user name as Parameter, so this value marks the one item that
        /// drives all the others.
        /// </summary>
        private const string ALL_REVIEWERS_ID = "__ALL_REVIEWERS__";

        /// <summary>
        /// Backing delegates for the three public request events. The custom add and remove
        /// accessors combine handlers into these fields, and the Raise methods invoke them; each
        /// stays null while nothing is subscribed.
        /// </summary>
        private EventHandler<GenericEventArgs<bool>>? RequestEnableSpellCheckingField;
        private EventHandler<GenericEventArgs<bool>>? RequestEnableLanguageDetectionField;
        private EventHandler<GenericEventArgs<bool>>? RequestEnableHyphenationField;

        /// <summary>
        /// This field and the control fields below are assigned by name in GetControlInstances and
        /// stay null until it has run.
        /// </summary>
        private RibbonGroup2? ribbonGroupProofing;

        private RibbonButton? btnEnableSpellCheck;
        private RibbonButton? btnEnableHyphenation;

        private RibbonButton? btnThesaurus;
        private RibbonButton? btnSpelling;

        private RibbonGroup2? ribbonGroupSettings;

        private RibbonButton? btnLoadDictionary;
        private RibbonButton? btnLoadThesaurus;

        private RibbonGroup2? ribbonGroupComments;

        private RibbonButton? btnAddComment;
        private RibbonButton? btnDeleteComment;
        /// <summary>
        /// Popup whose "ThisComment" and "AllComments" messages are handled by
        /// MnuDeleteComment_ItemSelected.
        /// </summary>
        private RibbonMenu? mnuDeleteComment;

        private RibbonButton? btnPreviousComment;
        private RibbonButton? btnNextComment;
        private RibbonButton? btnEditComment;

        /// <summary>
        /// Toggle that switches the comment highlight mode in BtnCommentsViewMode_Clicked.
        /// </summary>
        private RibbonButton? btnCommentsViewMode;

        private RibbonButton? btnShowComments;
        /// <summary>
        /// Reviewer filter menu for comments; CheckAndAddReviewer adds items and
        /// RemoveCommentReviewer removes them.
        /// </summary>
        private RibbonMenu? mnuShowComments;
        /// <summary>
        /// Mirrors the comments sidebar; OnSideBarClosed clears it when that sidebar closes.
        /// </summary>
        private RibbonButton? tglBtnComments;

        private RibbonGroup2? ribbonGroupTrackedChanges;

        /// <summary>
        /// Its toggle is set only in ObteZo_PropertyChanged, from the wrapper's track-changes flag.
        /// </summary>
        private RibbonButton? btnTrackChanges;
        private RibbonButton? btnAcceptTrackedChange;
        private RibbonMenu? mnuAcceptTrackedChange;
        private RibbonMenuItem? mnuItemAcceptTrackedChange_AcceptAndMoveToNext;
        private RibbonMenuItem? mnuItemAcceptTrackedChange_AcceptThisChange;
        private RibbonMenuItem? mnuItemAcceptTrackedChange_AcceptAllChanges;
        private RibbonMenuItem? mnuItemAcceptTrackedChange_AcceptAllChangesAndStopTracking;

        private RibbonButton? btnRejectTrackedChange;
        private RibbonMenu? mnuRejectTrackedChange;
        private RibbonMenuItem? mnuItmRejectTrackedChange_RejectAndMoveToNext;
        private RibbonMenuItem? mnuItmRejectTrackedChange_RejectThisChange;
        private RibbonMenuItem? mnuItmRejectTrackedChange_RejectAllChanges;
        private RibbonMenuItem? mnuItmRejectTrackedChange_RejectAllChangesAndStopTracking;

        private RibbonButton? tglBtnTrackedChanges;
        private RibbonButton? btnPreviousTrackedChange;
        private RibbonButton? btnNextTrackedChange;
        private RibbonButton? btnShowMarkup;
        /// <summary>
        /// Reviewer filter menu for tracked changes, kept in line with the document's authors by
        /// UpdateTrackedChangeReviewers.
        /// </summary>
        private RibbonMenu? mnuShowMarkup;

        private RibbonGroup2? ribbonGroupLanguage;
        private RibbonButton? btnEnableLangDetect;
        private RibbonButton? btnSetLanguage;

        /// <summary>
        /// The localized text for an unknown user in the comments.
        /// </summary>
        private readonly string unknownUserCommentText =
            ResourceExtensions.ToLocalizedTXString("ID_COMMENTS_UNKNOWNUSER");

        public ReviewRibbonTab(
            System.Collections.Generic.Dictionary<string, object> commandSender,
            EditorBridge client,
            int? viewId)
            : base(commandSender, client, viewId)
        {

            // Without a obtezo no handlers are wired and no groups are registered for the
            // can-edit logic. The button fields may then stay null, and the bang-dereferencing
            // members below would throw if called.
            if (m_tx == null)
                return;

            // Both calls use the control fields with the null-forgiving operator, so they depend
            // on those fields already being set when the constructor body runs.
            SubscribeToObteZoEvents();
            // Adds the five groups to the base class's m_canEditDependentControls list.
            AddCanEditDependentControls();
        }

        /// <summary>
        /// Gets the spelling button
        /// </summary>
        public RibbonButton SpellingButton
        {
            // This getter and the four below return their field as non-null. Before
            // GetControlInstances has assigned it, a caller still receives null.
            get { return btnSpelling!; }
        }

        /// <summary>
        /// Gets the load dictionary button
        /// </summary>
        public RibbonButton LoadDictionaryButton
        {
            get { return btnLoadDictionary!; }
        }

        /// <summary>
        /// Gets the button that enables the spell checking
        /// </summary>
        public RibbonButton EnableSpellCheckButton
        {
            get { return btnEnableSpellCheck!; }
        }

        /// <summary>
        /// Gets the button that enables the language detection
        /// </summary>
        public RibbonButton EnableLangDetectButton
        {
            get { return btnEnableLangDetect!; }
        }

        /// <summary>
        /// Gets the button that enables the hyphenation
        /// </summary>
        public RibbonButton EnableHyphenationButton
        {
            get { return btnEnableHyphenation!; }
        }

        /// <summary>
        /// Gets or sets a flag whether the tracked changes sidebar is shown.
        /// </summary>
        public bool TrackedChangesVisible
        {
            // Reading or writing this property touches only the toggle state. The sidebar request
            // itself is sent from MnuItemShowMarkup_Clicked.
            get { return tglBtnTrackedChanges!.IsToggled; }
            set { tglBtnTrackedChanges!.IsToggled = value; }
        }

        /// <summary>
        /// Gets or sets a flag whether the comments sidebar is shown.
        /// </summary>
        public bool CommentsVisible
        {
            // Touches only the toggle; the sidebar request is sent from
            // MnuItemShowSidebarComments_Clicked.
            get { return tglBtnComments!.IsToggled; }
            set { tglBtnComments!.IsToggled = value; }
        }

        /// <summary>
        /// Enables the proofing buttons.
        /// </summary>
        public void UpdateProofingButtons()
        {
            // A chained assignment sets all five controls to true. btnSpelling and
            // btnLoadDictionary are left alone, because their state follows the spell-check toggle
            // in OnBtnEnableSpellCheckClicked.
            btnEnableSpellCheck!.Enabled = btnEnableLangDetect!.Enabled = btnEnableHyphenation!.Enabled =
                btnThesaurus!.Enabled = btnLoadThesaurus!.Enabled = true;
        }

        /// <summary>
        /// Clears the three proofing toggles and disables spelling and dictionary loading, which is
        /// the same state a spell-check toggle set to off produces. None of the request events is
        /// raised.
        /// </summary>
        internal void ResetProofingButtons()
        {
            btnEnableSpellCheck!.IsToggled = btnEnableHyphenation!.IsToggled = btnEnableLangDetect!.IsToggled = false;
            btnSpelling!.Enabled = btnLoadDictionary!.Enabled = false;
        }

        /// <summary>
        /// Each of the three events exposes its private delegate field through explicit accessors,
        /// so handlers are stored in the fields that the Raise methods invoke.
        /// </summary>
        public event EventHandler<GenericEventArgs<bool>> RequestEnableSpellChecking
        {
            add { RequestEnableSpellCheckingField += value; }
            remove { RequestEnableSpellCheckingField -= value; }
        }

        public event EventHandler<GenericEventArgs<bool>> RequestEnableLanguageDetection
        {
            add { RequestEnableLanguageDetectionField += value; }
            remove { RequestEnableLanguageDetectionField -= value; }
        }

        public event EventHandler<GenericEventArgs<bool>> RequestEnableHyphenation
        {
            add { RequestEnableHyphenationField += value; }
            remove { RequestEnableHyphenationField -= value; }
        }

        #region EventHandler

        /// <summary>
        /// This handler and the dialog handlers below only pass a dialog type to the base class's
        /// ShowHTMLDialog or ShowTXDialog.
        /// </summary>
        private void OnBtnShowSpellCheckDialogClicked(object? sender, EventArgs e)
        {
            ShowHTMLDialog(NorvoZo.Web.Server.HTMLDialogType.SpellCheckDialog);
        }

        /// <summary>
        /// Computes the new state once, stores it on the button and raises the request before
        /// reading SpellChecker. Listeners therefore run before the check. Spelling and dictionary
        /// loading are enabled only when the new state is on and the server object's SpellChecker
        /// is not null. For example, switching on while SpellChecker is null leaves both buttons
        /// disabled.
        /// </summary>
        private void OnBtnEnableSpellCheckClicked(object? sender, EventArgs e)
        {
            bool bNewState = !btnEnableSpellCheck!.IsToggled;
            btnEnableSpellCheck.IsToggled = bNewState;

            RaiseSpellCheckRequested(bNewState);

            btnSpelling!.Enabled = btnLoadDictionary!.Enabled =
                bNewState && (((ServerObteZo)m_txWrapper.obteZo).SpellChecker != null);
        }

        /// <summary>
        /// Flips the toggle first, so the request carries the button's new state.
        /// </summary>
        private void OnBtnEnableHyphenationClicked(object? sender, EventArgs e)
        {
            btnEnableHyphenation!.IsToggled = !btnEnableHyphenation.IsToggled;
            RaiseHyphenationRequested(btnEnableHyphenation.IsToggled);
        }

        private void OnBtnThesaurusClicked(object? sender, EventArgs? e)
        {
            ShowHTMLDialog(NorvoZo.Web.Server.HTMLDialogType.ThesaurusDialog);
        }

        private void OnBtnLoadDictionaryClicked(object? sender, EventArgs e)
        {
            ShowHTMLDialog(NorvoZo.Web.Server.HTMLDialogType.LoadDictionaryDialog);
        }

        private void OnBtnLoadThesaurusClicked(object? sender, EventArgs e)
        {
            ShowHTMLDialog(NorvoZo.Web.Server.HTMLDialogType.LoadThesaurusDialog);
        }

        /// <summary>
        /// Same flip-then-raise order as hyphenation, here for language detection.
        /// </summary>
        private void OnBtnEnableLangDetectClicked(object? sender, EventArgs e)
        {
            btnEnableLangDetect!.IsToggled = !btnEnableLangDetect.IsToggled;
            RaiseLangDetectionRequested(btnEnableLangDetect.IsToggled);
        }

        private void OnBtnSetLanguageClicked(object? sender, EventArgs e)
        {
            // Opens the language dialog through the base class, passing 0 as its second argument.
            ShowTXDialog(NorvoZo.Web.Server.TXDialogType.LanguageDialog, 0);
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        private void BtnTrackChanges_Clicked(object? sender, EventArgs e)
        {
            if (m_txWrapper != null)
            {
                // Only the wrapper flag is inverted here. The button's toggle follows through the
                // "IsTrackChangesEnabled" property change handled in ObteZo_PropertyChanged,
                // so the button reflects the wrapper's actual state.
                m_txWrapper.TrackChangesEnabled = !btnTrackChanges!.IsToggled;
            }
        }

        /// <summary>
        /// Maps the menu message to an action, with true meaning accept. "AcceptAndStopTracking"
        /// removes all changes before switching tracking off. Turning tracking off changes the
        /// wrapper flag, and ObteZo_PropertyChanged then clears btnTrackChanges. Any other message
        /// does nothing.
        /// </summary>
        private void MnuItemAcceptTrackedChange_ItemSelected(object? sender, SourceEventArgs args)
        {
            switch (args.Message)
            {
                case "Next": RemoveTrackedChangeAndSelectNext(true); break;
                case "AcceptThis": RemoveTrackedChange(true); break;
                case "AcceptAll": RemoveAllTrackedChanges(true); break;
                case "AcceptAndStopTracking":
                    {
                        RemoveAllTrackedChanges(true);
                        m_txWrapper.TrackChangesEnabled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Mirror of the accept menu with false meaning reject. Its message strings differ from the
        /// accept menu's, so the two handlers cannot be swapped.
        /// </summary>
        private void MnuItemRejectTrackedChange_ItemSelected(object? sender, SourceEventArgs args)
        {
            switch (args.Message)
            {
                case "RejectAndMoveToNext": RemoveTrackedChangeAndSelectNext(false); break;
                case "RejectThis": RemoveTrackedChange(false); break;
                case "RejectAll": RemoveAllTrackedChanges(false); break;
                case "RejectAllAndStopTracking":
                    {
                        RemoveAllTrackedChanges(false);
                        m_txWrapper.TrackChangesEnabled = false;
                        break;
                    }
            }
        }

        private void BtnPreviousTrackedChange_Clicked(object? sender, EventArgs e)
        {
            // GetItem(false) backs the previous button and GetItem(true) the next button. When no
            // item is found, the null-conditional call leaves the selection unchanged.
            m_txWrapper.TrackedChanges.GetItem(false)?.Select();
        }

        private void BtnNextTrackedChange_Clicked(object? sender, EventArgs e)
        {
            m_txWrapper.TrackedChanges.GetItem(true)?.Select();
        }

        /// <summary>
        /// Keeps the two sidebar toggles in step when a sidebar is closed outside this tab. Any
        /// other sidebar type is ignored.
        /// </summary>
        private void OnSideBarClosed(object? sender, NorvoZo.Web.Server.Process.GenericEventArgs<NorvoZo.Web.Server.SideBarType> e)
        {
            switch (e.Value)
            {
                case NorvoZo.Web.Server.SideBarType.TrackChanges:
                    {
                        tglBtnTrackedChanges!.IsToggled = false;
                        break;
                    }
                case NorvoZo.Web.Server.SideBarType.Comments:
                    {
                        tglBtnComments!.IsToggled = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Flips the toggle and then sends the sidebar request with the new state, so the request
        /// and the button agree.
        /// </summary>
        private void MnuItemShowMarkup_Clicked(object? sender, EventArgs e)
        {
            tglBtnTrackedChanges!.IsToggled = !tglBtnTrackedChanges.IsToggled;
            OnRequestShowSidebar(NorvoZo.Web.Server.SideBarType.TrackChanges, tglBtnTrackedChanges.IsToggled);
        }

        /// <summary>
        /// The "All Reviewers" branch flips that item and then pushes its new state to every
        /// tracked change and to every other reviewer item. Any other message is a reviewer name
        /// and is handed to FilterByReviewer.
        /// </summary>
        private void MnuShowMarkup_ItemSelected(object? sender, SourceEventArgs args)
        {
            if (args.Message == ALL_REVIEWERS_ID)
            {
                // Info carries the menu item that was selected.
                RibbonMenuItem mnuItmAll = args.Info;
                mnuItmAll.IsChecked = !mnuItmAll.IsChecked;

                // Applies the setting to all reviewers
                if (m_txWrapper.obteZo != null)
                {
                    // The tracked changes are updated only when the document object exists, but
                    // the menu items below are updated in either case.
                    foreach (TrackedChange change in m_txWrapper.TrackedChanges)
                        change.Active = mnuItmAll.IsChecked;
                }

                // Updates all menu items to the state of all
                foreach (RibbonMenuItem itm in mnuShowMarkup!.ItemsByName.Values)
                {
                    // Skips the "All Reviewers" menu item
                    if (itm.Parameter != ALL_REVIEWERS_ID)
                        itm.IsChecked = mnuItmAll.IsChecked;
                }
            }
            else
            {
                FilterByReviewer(args.Message, args.Info);
            }
        }

        /// <summary>
        /// The item is toggled first, even when there is no document object and the method returns
        /// early. reviewerName comes from the menu message, while the unknown-user test uses the
        /// item's Parameter. With the unknown-user item selected, every change whose UserName is
        /// null or empty follows its new check state. A change by "Guest" follows only an item
        /// whose message is "Guest".
        /// </summary>
        private void FilterByReviewer(string reviewerName, RibbonMenuItem menuItem)
        {
            menuItem.IsChecked = !menuItem.IsChecked;

            if (m_txWrapper.obteZo == null)
                return;

            bool checkIfUnknownUser = menuItem.Parameter == unknownUserCommentText;

            foreach (TrackedChange change in m_txWrapper.TrackedChanges)
            {
                // Changes with a null or empty user name follow the unknown-user item, since it
                // carries the localized unknown-user text instead.
                if (string.IsNullOrEmpty(change.UserName) && checkIfUnknownUser)
                    change.Active = menuItem.IsChecked;
                else if (change.UserName == reviewerName)
                    change.Active = menuItem.IsChecked;
            }

            // Refreshes the comments state after a tracked-change filter as well.
            m_txWrapper.RefreshCommentsState();
        }

        /// <summary>
        /// All three Raise methods are protected virtual, so a subclass can intercept them. The
        /// null-conditional invoke makes a raise without subscribers a no-op.
        /// </summary>
        protected virtual void RaiseSpellCheckRequested(bool value)
        {
            RequestEnableSpellCheckingField?.Invoke(this, new GenericEventArgs<bool>(value));
        }

        protected virtual void RaiseLangDetectionRequested(bool value)
        {
            RequestEnableLanguageDetectionField?.Invoke(this, new GenericEventArgs<bool>(value));
        }

        protected virtual void RaiseHyphenationRequested(bool value)
        {
            RequestEnableHyphenationField?.Invoke(this, new GenericEventArgs<bool>(value));
        }

        /// <summary>
        /// Accepts or rejects the change that GetItem() returns, rejecting by default. Nothing
        /// happens when there is none.
        /// </summary>
        private void RemoveTrackedChange(bool accept = false)
        {
            NorvoZo.TrackedChange? change = m_txWrapper.TrackedChanges.GetItem();

            if (change != null)
                m_txWrapper.TrackedChanges.Remove(change, accept);
        }

        /// <summary>
        /// Removes the change GetItem() returns, then asks GetItem() again. If the position now
        /// lies in another change, that change is selected; otherwise GetItem(true), the same
        /// lookup the next button uses, is selected. When neither finds a change, the selection
        /// stays as it is.
        /// </summary>
        private void RemoveTrackedChangeAndSelectNext(bool accept = false)
        {
            var trackedChanges = m_txWrapper.TrackedChanges;
            NorvoZo.TrackedChange? change = trackedChanges.GetItem();

            if (change != null)
                trackedChanges.Remove(change, accept);

            change = trackedChanges.GetItem();

            if (change == null)
                change = trackedChanges.GetItem(true);

            change?.Select();
        }

        /// <summary>
        /// Each pass removes the current item and then calls Reset. The next MoveNext therefore
        /// starts a fresh enumeration over the shrunken collection, and the loop ends once MoveNext
        /// finds nothing.
        /// </summary>
        private void RemoveAllTrackedChanges(bool accept = false)
        {
            NorvoZo.TrackedChangeCollection.TrackedChangeEnumerator changes = ((ServerObteZo)m_txWrapper.obteZo).TrackedChanges.GetEnumerator();

            while (changes.MoveNext())
            {
                ((ServerObteZo)m_txWrapper.obteZo).TrackedChanges.Remove(changes.Current as NorvoZo.TrackedChange, accept);
                changes.Reset();
            }
        }

        /// <summary>
        /// Deletes the comment at the current input position.
        /// </summary>
        private void DeleteComment()
        {
            NorvoZo.CommentedText? comment = ((ServerObteZo)m_txWrapper.obteZo).Comments.GetItem();

            // When no comment is found, nothing is removed.
            if (comment != null)
                ((ServerObteZo)m_txWrapper.obteZo).Comments.Remove(comment);
        }

        /// <summary>
        /// Deletes all comments.
        /// </summary>
        private void DeleteAllComments()
        {
            // Uses the same remove-then-Reset loop as RemoveAllTrackedChanges, so every pass
            // starts again from the first remaining comment.
            NorvoZo.CommentCollection.CommentedTextEnumerator comments = ((ServerObteZo)m_txWrapper.obteZo).Comments.GetEnumerator();

            while (comments.MoveNext())
            {
                ((ServerObteZo)m_txWrapper.obteZo).Comments.Remove(comments.Current as NorvoZo.CommentedText);
                comments.Reset();
            }
        }

        /// <summary>
        /// Shared entry point used after a document load and after a contents reset.
        /// </summary>
        private void OnDocumentModified()
        {
            UpdateCommentActions();
        }

        /// <summary>
        /// Updates the enable state of all comment related actions.
        /// </summary>
        private void UpdateCommentActions()
        {
            // Edit and delete are enabled only when GetItem() returns a comment. Next and previous
            // are enabled when GetActiveComments yields at least one item, which can differ from
            // the plain comment count.
            bool hasSelectedComment = ((ServerObteZo)m_txWrapper.obteZo).Comments.GetItem() != null;
            btnEditComment!.Enabled = btnDeleteComment!.Enabled = hasSelectedComment;

            bool hasComments = NorvoZo.Web.Server.Process.Extensions.GetActiveComments(m_txWrapper.obteZo).Count() > 0;
            btnNextComment!.Enabled = btnPreviousComment!.Enabled = hasComments;
        }

        /// <summary>
        /// Base handling runs first, then the comment buttons are recalculated for the loaded
        /// document.
        /// </summary>
        protected override void TX_DocumentLoaded(object? sender, EventArgs e)
        {
            base.TX_DocumentLoaded(sender, e);

            OnDocumentModified();
        }

        /// <summary>
        /// Recalculates the comment buttons after the contents are reset.
        /// </summary>
        protected override void TX_ContentsReset(object? sender, EventArgs? e)
        {
            base.TX_ContentsReset(sender, e);
            OnDocumentModified();
        }

        protected override void TX_FootnoteSectionDeactivated(object? sender, EventArgs? e)
        {
            base.TX_FootnoteSectionDeactivated(sender, e);
            // Leaving a footnote section re-enables spell checking only when SpellAssembly is
            // loaded and the document is editable.
            btnEnableSpellCheck!.Enabled = App.Proofing.SpellChecker.SpellAssembly != null && m_txWrapper.obteZo.CanEdit;
        }

        protected override void TX_FootnoteSectionActivated(object? sender, EventArgs? e)
        {
            base.TX_FootnoteSectionActivated(sender, e);
            // Spell checking stays disabled while a footnote section is active.
            btnEnableSpellCheck!.Enabled = false;
        }

        /// <summary>
        /// Works like MnuShowMarkup_ItemSelected, but for comments, and also refreshes the comments
        /// state and the comment buttons.
        /// </summary>
        private void MnuItemShowComments_ItemSelected(object? sender, SourceEventArgs args)
        {
            if (args.Message == ALL_REVIEWERS_ID)
            {
                RibbonMenuItem mnuItmAll = args.Info;
                mnuItmAll.IsChecked = !mnuItmAll.IsChecked;

                // Applies the setting to all reviewers
                if (m_txWrapper.obteZo != null)
                {
                    foreach (NorvoZo.CommentedText change in ((ServerObteZo)m_txWrapper.obteZo).Comments)
                        change.Active = mnuItmAll.IsChecked;
                }

                // Updates all menu items to the state of all
                foreach (RibbonMenuItem itm in mnuShowComments!.ItemsByName.Values)
                {
                    // Skips the "All Reviewers" menu item
                    if (itm.Parameter != ALL_REVIEWERS_ID)
                        itm.IsChecked = mnuItmAll.IsChecked;
                }

                // The refresh comes before UpdateCommentActions, so next and previous are judged
                // against the newly active set.
                m_txWrapper.RefreshCommentsState();
                UpdateCommentActions();
            }
            else
            {
                FilterCommentByReviewer(args.Message, args.Info);
                // After a single reviewer changes, the All item is checked again only when every
                // other item is checked. For example, with three reviewers, unchecking one
                // unchecks All, and checking it again checks All.
                UpdateAllMenuItemState();
            }
        }

        /// <summary>
        /// Same matching rules as FilterByReviewer, applied to comments and followed by a refresh
        /// of the comment buttons.
        /// </summary>
        private void FilterCommentByReviewer(string reviewerName, RibbonMenuItem menuItem)
        {
            menuItem.IsChecked = !menuItem.IsChecked;

            if (m_txWrapper.obteZo == null)
                return;

            // "Unknown User" is stored as a null value or empty string.
            bool checkIfUnknownUser = menuItem.Parameter == unknownUserCommentText;

            foreach (NorvoZo.CommentedText comment in ((ServerObteZo)m_txWrapper.obteZo).Comments)
            {
                if (string.IsNullOrEmpty(comment.UserName) && checkIfUnknownUser)
                    comment.Active = menuItem.IsChecked;
                else if (comment.UserName == reviewerName)
                    comment.Active = menuItem.IsChecked;
            }

            m_txWrapper.RefreshCommentsState();
            UpdateCommentActions();
        }

        /// <summary>
        /// Clicked handler of tglBtnComments: flips it and requests the comments sidebar with the
        /// new state.
        /// </summary>
        private void MnuItemShowSidebarComments_Clicked(object? sender, EventArgs e)
        {
            tglBtnComments!.IsToggled = !tglBtnComments.IsToggled;
            OnRequestShowSidebar(NorvoZo.Web.Server.SideBarType.Comments, tglBtnComments.IsToggled);
        }

        /// <summary>
        /// The toggled state sets CommentHighlightMode to the value cast from 3, and the untoggled
        /// state sets it to the value cast from 1.
        /// </summary>
        private void BtnCommentsViewMode_Clicked(object? sender, EventArgs e)
        {
            btnCommentsViewMode!.IsToggled = !btnCommentsViewMode.IsToggled;
            m_txWrapper.obteZo.CommentHighlightMode =
                btnCommentsViewMode.IsToggled ?
                    (NorvoZo.HighlightMode)3 : (NorvoZo.HighlightMode)1;
        }

        /// <summary>
        /// Opens the current comment for editing, or does nothing when there is none.
        /// </summary>
        private void BtnEditComment_Clicked(object? sender, EventArgs e)
        {
            ((ServerObteZo)m_txWrapper.obteZo).Comments.GetItem()?.EditComment();
        }

        /// <summary>
        /// The view is set to Activated even when no next comment was found and nothing was
        /// selected.
        /// </summary>
        private void BtnNextComment_Clicked(object? sender, EventArgs e)
        {
            ((ServerObteZo)m_txWrapper.obteZo).Comments.GetItem(true)?
                .Select();
            m_txWrapper.ViewActivation = NorvoZo.ServerVisualisation.ActivationState.Activated;
        }

        private void BtnPreviousComment_Clicked(object? sender, EventArgs e)
        {
            ((ServerObteZo)m_txWrapper.obteZo).Comments.GetItem(false)?
                .Select();
            m_txWrapper.ViewActivation = NorvoZo.ServerVisualisation.ActivationState.Activated;
        }

        /// <summary>
        /// Add is attempted only with a non-empty selection. Without one, the same no-selection
        /// texts are shown that HandleAddCommentResult uses for InvalidSelection.
        /// </summary>
        private void BtnAddComment_Clicked(object? sender, EventArgs e)
        {
            if (m_txWrapper.CurrentSelection.Length > 0)
            {
                var result = ((ServerObteZo)m_txWrapper.obteZo).Comments.Add();
                HandleAddCommentResult(result);
            }
            else
            {
                OnRequestShowClientMessageBox(
                    ResourceExtensions.ToLocalizedTXString("MSG_COMMENTS_NO_SELECTION_CAPTION"),
                    ResourceExtensions.ToLocalizedTXString("MSG_COMMENTS_NO_SELECTION_TEXT"));
            }
        }

        /// <summary>
        /// Handles the comment add errors.
        /// </summary>
        /// <param name="result">The add result.</param>
        private void HandleAddCommentResult(NorvoZo.CommentCollection.AddResult result)
        {
            // Both ids start out null. A result missing from the switch leaves captionId null, so
            // no message box is shown.
            string? captionId = null;
            string? id = null;

            if (result == NorvoZo.CommentCollection.AddResult.Success)
                return;

            switch(result)
            {
                case NorvoZo.CommentCollection.AddResult.UnknownError:
                    captionId = "MSG_COMMENTS_UNKNOWN_ERROR_CAPTION";
                    id = "MSG_COMMENTS_UNKNOWN_ERROR_TEXT";
                    break;
                case NorvoZo.CommentCollection.AddResult.InvalidSelection:
                    captionId = "MSG_COMMENTS_NO_SELECTION_CAPTION";
                    id = "MSG_COMMENTS_NO_SELECTION_TEXT";
                    break;
                case NorvoZo.CommentCollection.AddResult.InvalidSelectionPosition:
                    captionId = "MSG_COMMENTS_POSITION_INVALID_CAPTION";
                    id = "MSG_COMMENTS_POSITION_INVALID_TEXT";
                    break;
                case NorvoZo.CommentCollection.AddResult.SelectionTooComplex:
                    captionId = "MSG_COMMENTS_TOO_COMPLEX_CAPTION";
                    id = "MSG_COMMENTS_TOO_COMPLEX_TEXT";
                    break;
            }

            // Every case sets both ids, so id is non-null whenever captionId is.
            if (captionId != null)
                OnRequestShowClientMessageBox(ResourceExtensions.ToLocalizedTXString(captionId), ResourceExtensions.ToLocalizedTXString(id));
        }

        private void MnuDeleteComment_ItemSelected(object? sender, SourceEventArgs args)
        {
            // The delete button is disabled before acting. It is enabled again by
            // ObteZo_CommentedTextEntered or by UpdateCommentActions.
            btnDeleteComment!.Enabled = false;
            switch (args.Message)
            {
                case "ThisComment":
                    {
                        DeleteComment();
                        break;
                    }
                case "AllComments":
                    {
                        DeleteAllComments();
                        break;
                    }
            }
        }

        /// <summary>
        /// Finds the markup item whose Parameter equals the name and removes it; nothing happens
        /// when no item matches.
        /// </summary>
        private void RemoveTrackedChangeReviewer(string reviewerName)
        {
            RibbonMenuItem? mnuItmReviewer = GetReviewer(reviewerName, mnuShowMarkup!);

            if (mnuItmReviewer != null)
                mnuShowMarkup!.RemoveItem(mnuItmReviewer);
        }

        private void RemoveCommentReviewer(string reviewerName)
        {
            RibbonMenuItem? mnuItmReviewer = GetReviewer(reviewerName, mnuShowComments!);

            if (mnuItmReviewer != null)
                mnuShowComments!.RemoveItem(mnuItmReviewer);
        }

        /// <summary>
        /// Rebuilds the markup menu from the document's authors, mapping null or empty names to the
        /// unknown-user text. knownAuthors is a deferred query, so each Contains in the filter
        /// below runs it again. For example, with changes by A, B and an unnamed author, and a menu
        /// holding All, A and C, items for B and the unknown user are added and C is removed.
        /// </summary>
        private void UpdateTrackedChangeReviewers()
        {
            IEnumerable<string> knownAuthors = NorvoZo.Web.Server.Process.Extensions
                .GetTrackedChanges(m_txWrapper.obteZo)
                .Select(c => string.IsNullOrEmpty(c.UserName) ? unknownUserCommentText : c.UserName)
                .Distinct();

            foreach (string author in knownAuthors)
                CheckAndAddReviewer(author, mnuShowMarkup!);

            IEnumerable<RibbonMenuItem> obsoleteItems = mnuShowMarkup!.ItemsByName.Values
                .Where(itm => itm.Parameter != ALL_REVIEWERS_ID && !knownAuthors.Contains(itm.Parameter));

            mnuShowMarkup.RemoveItems(obsoleteItems);
        }

        /// <summary>
        /// This lookup and GetReviewer compare the item's Parameter, not its name or displayed
        /// text.
        /// </summary>
        private static bool ContainsReviewer(string reviewerName, RibbonMenu menu)
        {
            return menu.ItemsByName.Values.Any(itm => itm.Parameter == reviewerName);
        }

        private static RibbonMenuItem? GetReviewer(string reviewerName, RibbonMenu menu)
        {
            return menu.ItemsByName.Values.FirstOrDefault(itm => itm.Parameter == reviewerName);
        }

        /// <summary>
        /// An empty name becomes the unknown-user text, and a name already present is skipped. A
        /// new item is named after the menu name and the reviewer name with spaces replaced by
        /// underscores. For example, menu "mnuShowMarkup" and reviewer "Guest User" give
        /// "mnuShowMarkup_Guest_User". It starts checked, and its Parameter holds the reviewer name
        /// that the filters and lookups match on.
        /// </summary>
        private void CheckAndAddReviewer(string reviewerName, RibbonMenu menu)
        {
            if (string.IsNullOrEmpty(reviewerName))
                reviewerName = unknownUserCommentText;

            if (ContainsReviewer(reviewerName, menu))
                return;

            menu.AddItem(new RibbonMenuItem(
                (menu.Name + "_" + reviewerName).Replace(" ", "_"),
                reviewerName,
                m_commandSender,
                this,
                null)
            {
                IsChecked = true,
                ItemType = RibbonMenuItemType.CheckMark,
                Parameter = reviewerName
            });
        }

        /// <summary>
        /// Checks the "All Reviewers" item when all other reviewers are checked.
        /// </summary>
        private void UpdateAllMenuItemState()
        {
            // The All item is found by its Parameter. It ends up checked only if every other item
            // is checked; with no other items, All() over an empty sequence gives true.
            RibbonMenuItem mnuItmAll = mnuShowComments!.ItemsByName.Values
                .FirstOrDefault(i => i.Parameter == ALL_REVIEWERS_ID);

            mnuItmAll.IsChecked = mnuShowComments.ItemsByName.Values
                .Where(i => i != mnuItmAll)
                .All(i => i.IsChecked);
        }

        /// <summary>
        /// The null-forgiving operators assume that GetControlInstances found all five groups.
        /// </summary>
        private void AddCanEditDependentControls()
        {
            m_canEditDependentControls.AddRange(new RibbonGroup2[]
            {
                ribbonGroupProofing!,
                ribbonGroupSettings!,
                ribbonGroupComments!,
                ribbonGroupTrackedChanges!,
                ribbonGroupLanguage!
            });
        }

        /// <summary>
        /// Only "IsTrackChangesEnabled" is handled. Copying the wrapper flag onto the button
        /// completes the round trip started in BtnTrackChanges_Clicked.
        /// </summary>
        private void ObteZo_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsTrackChangesEnabled")
                btnTrackChanges!.IsToggled = m_txWrapper.TrackChangesEnabled;
        }

        private void ObteZo_CommentedTextLeft(object? sender, NorvoZo.CommentEventArgs e)
        {
            // Leaving commented text disables edit and delete.
            btnEditComment!.Enabled = btnDeleteComment!.Enabled = false;
        }

        private void ObteZo_CommentedTextEntered(object? sender, NorvoZo.CommentEventArgs e)
        {
            // Entering commented text enables edit and delete only when a comment is supplied and
            // it is Active, so comments hidden by a reviewer filter keep them disabled.
            btnEditComment!.Enabled = btnDeleteComment!.Enabled = e.CommentedText == null ? false : e.CommentedText.Active;
        }

        private void ObteZo_CommentStateChanged(object? sender, NorvoZo.CommentEventArgs e)
        {
            // Any comment state change triggers a refresh of the wrapper's comments state.
            m_txWrapper.RefreshCommentsState();
        }

        private void ObteZo_CommentDeleted(object? sender, NorvoZo.CommentEventArgs e)
        {
            // The reviewer item is removed only when no remaining comment has that UserName. The
            // lookup uses the raw UserName, so it matches only an item whose Parameter equals that
            // exact name.
            if (!NorvoZo.Web.Server.Process.Ribbon.Extensions.ContainUserName(((ServerObteZo)m_txWrapper.obteZo).Comments, e.CommentedText.UserName))
            {
                RemoveCommentReviewer(e.CommentedText.UserName);
            }
            UpdateCommentActions();
        }

        private void ObteZo_CommentCreated(object? sender, NorvoZo.CommentEventArgs e)
        {
            // Adds a reviewer item for a new author and then recalculates the comment buttons.
            CheckAndAddReviewer(e.CommentedText.UserName, mnuShowComments!);
            UpdateCommentActions();
        }

        /// <summary>
        /// Subscribes to the ribbon events.
        /// </summary>
        private void SubscribeToObteZoEvents()
        {
            // The wrapper's property changes keep the track-changes toggle in step with its flag.
            m_txWrapper.PropertyChanged += ObteZo_PropertyChanged;

            // subscribe to ribbon events
            SubscribeToSpellCheckingRibbonEvents();
            SubscribeToTrackChangeRibbonEvents();
            SubscribeToCommentsRibbonEvents();
        }

        private void SubscribeToSpellCheckingRibbonEvents()
        {
            // Proofing, settings and language controls, plus the footnote section events that
            // switch spell checking off and on.
            btnSpelling!.Clicked += OnBtnShowSpellCheckDialogClicked;
            btnEnableSpellCheck!.Clicked += OnBtnEnableSpellCheckClicked;
            btnEnableHyphenation!.Clicked += OnBtnEnableHyphenationClicked;

            btnThesaurus!.Clicked += OnBtnThesaurusClicked;
            btnLoadDictionary!.Clicked += OnBtnLoadDictionaryClicked;
            btnLoadThesaurus!.Clicked += OnBtnLoadThesaurusClicked;

            btnEnableLangDetect!.Clicked += OnBtnEnableLangDetectClicked;
            btnSetLanguage!.Clicked += OnBtnSetLanguageClicked;

            m_txWrapper.obteZo.FootnoteSectionActivated += TX_FootnoteSectionActivated;
            m_txWrapper.obteZo.FootnoteSectionDeactivated += TX_FootnoteSectionDeactivated;
        }

        private void SubscribeToCommentsRibbonEvents()
        {
            // Comment buttons and menus. The comment document events are attached in
            // SubscribeToTrackChangeRibbonEvents.
            mnuShowComments!.ItemSelected += MnuItemShowComments_ItemSelected;
            mnuDeleteComment!.ItemSelected += MnuDeleteComment_ItemSelected;

            btnAddComment!.Clicked += BtnAddComment_Clicked;
            btnPreviousComment!.Clicked += BtnPreviousComment_Clicked;
            btnNextComment!.Clicked += BtnNextComment_Clicked;
            btnEditComment!.Clicked += BtnEditComment_Clicked;
            btnCommentsViewMode!.Clicked += BtnCommentsViewMode_Clicked;
            tglBtnComments!.Clicked += MnuItemShowSidebarComments_Clicked;
        }

        private void SubscribeToTrackChangeRibbonEvents()
        {
            // Tracked-change buttons and menus, sidebar closing, and the document events for both
            // tracked changes and comments.
            btnTrackChanges!.Clicked += BtnTrackChanges_Clicked;
            btnNextTrackedChange!.Clicked += BtnNextTrackedChange_Clicked;
            btnPreviousTrackedChange!.Clicked += BtnPreviousTrackedChange_Clicked;

            mnuAcceptTrackedChange!.ItemSelected += MnuItemAcceptTrackedChange_ItemSelected;
            mnuRejectTrackedChange!.ItemSelected += MnuItemRejectTrackedChange_ItemSelected;


            m_txWrapper.SideBarClosed += OnSideBarClosed;
            tglBtnTrackedChanges!.Clicked += MnuItemShowMarkup_Clicked;
            mnuShowMarkup!.ItemSelected += MnuShowMarkup_ItemSelected;

            ((ServerObteZo)m_txWrapper.obteZo).TrackedChangeCreated += (a, b) =>
            {
                // The created handler is an anonymous lambda with no stored reference, so it
                // cannot be detached with -=.
                CheckAndAddReviewer(b.TrackedChange.UserName, mnuShowMarkup!);
            };
            ((ServerObteZo)m_txWrapper.obteZo).TrackedChangeDeleted += ObteZo_TrackedChangeDeleted;

            m_txWrapper.obteZo.TrackedChangeChanged += ObteZo_TrackedChangeChanged;
            ((ServerObteZo)m_txWrapper.obteZo).CommentCreated += ObteZo_CommentCreated;
            ((ServerObteZo)m_txWrapper.obteZo).CommentDeleted += ObteZo_CommentDeleted;
            m_txWrapper.obteZo.CommentStateChanged += ObteZo_CommentStateChanged;
            m_txWrapper.obteZo.CommentedTextEntered += ObteZo_CommentedTextEntered;
            m_txWrapper.obteZo.CommentedTextLeft += ObteZo_CommentedTextLeft;
        }

        private void ObteZo_TrackedChangeChanged(object? sender, TrackedChangeEventArgs e)
        {
            // Any change to a tracked change rebuilds the markup reviewer menu from the current
            // authors.
            UpdateTrackedChangeReviewers();
        }

        private void ObteZo_TrackedChangeDeleted(object? sender, TrackedChangeEventArgs args)
        {
            // The markup item is removed only when no remaining tracked change has that UserName,
            // matched against Parameter as the raw name.
            if (!NorvoZo.Web.Server.Process.Ribbon.Extensions.ContainUserName(m_txWrapper.TrackedChanges, args.TrackedChange.UserName))
            {
                RemoveTrackedChangeReviewer(args.TrackedChange.UserName);
            }
        }
        #endregion

        protected override void GetControlInstances()
        {
            // Each group is fetched first and its controls are then looked up by key within it.
            // Every key must exist, because the fields are later dereferenced without null checks.
            ribbonGroupProofing = Groups["ribbonGroupProofing"];
            btnEnableSpellCheck = ribbonGroupProofing.Sections["btnEnableSpellCheck"];
            btnEnableHyphenation = ribbonGroupProofing.Sections["btnEnableHyphenation"];
            btnThesaurus = ribbonGroupProofing.Sections["btnThesaurus"];
            btnSpelling = ribbonGroupProofing.Sections["btnSpelling"];

            ribbonGroupSettings = Groups["ribbonGroupSettings"];
            btnLoadDictionary = ribbonGroupSettings.Sections["btnLoadDictionary"];
            btnLoadThesaurus = ribbonGroupSettings.Sections["btnLoadThesaurus"];

            ribbonGroupComments = Groups["ribbonGroupComments"];
            btnAddComment = ribbonGroupComments.Sections["btnAddComment"];
            btnDeleteComment = ribbonGroupComments.Sections["btnDeleteComment"];
            mnuDeleteComment = ribbonGroupComments.Popups["mnuDeleteComment"];
            btnPreviousComment = ribbonGroupComments.Sections["btnPreviousComment"];
            btnNextComment = ribbonGroupComments.Sections["btnNextComment"];
            btnEditComment = ribbonGroupComments.Sections["btnEditComment"];
            btnCommentsViewMode = ribbonGroupComments.Sections["btnCommentsViewMode"];
            btnShowComments = ribbonGroupComments.Sections["btnShowComments"];
            mnuShowComments = ribbonGroupComments.Popups["mnuShowComments"];
            tglBtnComments = ribbonGroupComments.Sections["tglBtnComments"];

            ribbonGroupTrackedChanges = Groups["ribbonGroupTrackedChanges"];
            btnTrackChanges = ribbonGroupTrackedChanges.Sections["btnTrackChanges"];
            btnAcceptTrackedChange = ribbonGroupTrackedChanges.Sections["btnAcceptTrackedChange"];
            mnuAcceptTrackedChange = ribbonGroupTrackedChanges.Popups["mnuAcceptTrackedChange"];
            // Menu items are fetched by key from their own popup menu, not from the group.
            mnuItemAcceptTrackedChange_AcceptAndMoveToNext = mnuAcceptTrackedChange["mnuItemAcceptTrackedChange_AcceptAndMoveToNext"];
            mnuItemAcceptTrackedChange_AcceptThisChange = mnuAcceptTrackedChange["mnuItemAcceptTrackedChange_AcceptThisChange"];
            mnuItemAcceptTrackedChange_AcceptAllChanges = mnuAcceptTrackedChange["mnuItemAcceptTrackedChange_AcceptAllChanges"];
            mnuItemAcceptTrackedChange_AcceptAllChangesAndStopTracking = mnuAcceptTrackedChange["mnuItemAcceptTrackedChange_AcceptAllChangesAndStopTracking"];
            btnRejectTrackedChange = ribbonGroupTrackedChanges.Sections["btnRejectTrackedChange"];
            mnuRejectTrackedChange = ribbonGroupTrackedChanges.Popups["mnuRejectTrackedChange"];
            mnuItmRejectTrackedChange_RejectAndMoveToNext = mnuRejectTrackedChange["mnuItmRejectTrackedChange_RejectAndMoveToNext"];
            mnuItmRejectTrackedChange_RejectThisChange = mnuRejectTrackedChange["mnuItmRejectTrackedChange_RejectThisChange"];
            mnuItmRejectTrackedChange_RejectAllChanges = mnuRejectTrackedChange["mnuItmRejectTrackedChange_RejectAllChanges"];
            mnuItmRejectTrackedChange_RejectAllChangesAndStopTracking = mnuRejectTrackedChange["mnuItmRejectTrackedChange_RejectAllChangesAndStopTracking"];
            tglBtnTrackedChanges = ribbonGroupTrackedChanges.Sections["tglBtnTrackedChanges"];
            btnPreviousTrackedChange = ribbonGroupTrackedChanges.Sections["btnPreviousTrackedChange"];
            btnNextTrackedChange = ribbonGroupTrackedChanges.Sections["btnNextTrackedChange"];
            btnShowMarkup = ribbonGroupTrackedChanges.Sections["btnShowMarkup"];
            mnuShowMarkup = ribbonGroupTrackedChanges.Popups["mnuShowMarkup"];

            ribbonGroupLanguage = Groups["ribbonGroupLanguage"];
            btnEnableLangDetect = ribbonGroupLanguage.Sections["btnEnableLangDetect"];
            btnSetLanguage = ribbonGroupLanguage.Sections["btnSetLanguage"];
        }
    }
}
