/*
 * Turns editor commands and property reads and writes into calls on textViewGenerator and
 * TextView, casting both to ServerObteZo to reach the document model. Most editing methods first
 * check CanEdit and return quietly when editing is off. They then insert or remove fields, links,
 * breaks, images, signature fields and headers or footers in the current section or at the input
 * position. Most property wrappers return null, false or a default when textViewGenerator is null,
 * and their setters write straight through and raise PropertyChanged or a dedicated event. Server
 * commands toggle spell checking, language detection and hyphenation, then update review-tab
 * buttons on a background task once reviewTab exists.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using NorvoZo;
using NorvoZo.ServerVisualisation;
using static NorvoZo.ServerVisualisation.UserInput;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Properties;
using NorvoZo.Web.Server.Process.Viewers;

using Frames;
using HasUI = DialogViewers.HasUI;
using ZoomOption = NorvoZo.ServerVisualisation.ZoomOption;

namespace App.Overlays
{
    #region Internal Classes
    internal partial class EditorBridge
        : CommandSender
        , IDisposable
        , INotifyPropertyChanged
    {
        #region Event handlers
        /// <summary>
        /// Builds a selection that starts one position before textField.Start and spans
        /// textField.Length, then moves the input position just past the field. For Start 5 and
        /// Length 3, the selection begins at 4 and nOffset is 7. The input position is set twice at
        /// the same offset, and the second assignment (OutsideTextField) is the one left in effect.
        /// </summary>
        private void HighlightTextField(TextField textField)
        {
            // Underline the text field and color it blue.
            NorvoZo.Selection selection = new
                NorvoZo.Selection(textField.Start - 1, textField.Length);

            selection.Underline = FontUnderlineStyle.Single;
            selection.ForeColor = System.Drawing.Color.Blue;

            ((ServerObteZo)textViewGenerator).Selection = selection;

            // This is the first position after the field, counted the same way as the selection:
            // Start - 1 + Length.
            int nOffset = textField.Start + textField.Length - 1;

            ((ServerObteZo)textViewGenerator).InputPosition = new InputPosition(nOffset,
                TextFieldPosition.InsideTextField);

            ((ServerObteZo)textViewGenerator).InputPosition = new InputPosition(nOffset,
                TextFieldPosition.OutsideTextField);
        }
        #endregion

        #region Internal ServerObteZo methods
        /// <summary>
        /// Adds a page number field to the header or footer that holds the input position. Nothing
        /// happens when editing is off or the current text part is not a HeaderFooter.
        /// </summary>
        internal void InsertPageNumberField()
        {
            // Check if editable!
            if (textViewGenerator.CanEdit == false)
            {
                return;
            }

            // GetItem returns the text part at the input position. The as cast yields null for the
            // main text or any other part type, which ends the method at the next check.
            NorvoZo.HeaderFooter headerFooterItem = 
                ((ServerObteZo)TextView).TextParts.GetItem() as NorvoZo.HeaderFooter;

            if (headerFooterItem == null)
                return;
        
            try
            {
                // The field is fully configured before Add, so it enters the collection with its
                // final settings. Any exception from creating or adding it is shown in an error
                // message box instead of propagating.
                PageNumberField oPageNumberField = new PageNumberField();

                oPageNumberField.StartNumber = 1;
                oPageNumberField.Editable = false;
                oPageNumberField.DoubledInputPosition = true;
                oPageNumberField.HighlightMode = 
                    HighlightMode.Always;

                headerFooterItem.PageNumberFields.Add(oPageNumberField);
            }
            catch (Exception exception)
            {
                this.MessageBox(Resources.MSG_BOX_CAPTION_ERR_MSG,
                    exception.Message);
            }
        }

        /// <summary>
        /// Removes one link at the input position. Hypertext links are checked first, and document
        /// links only when no hypertext link is found, so a position carrying both loses only the
        /// hypertext link per call.
        /// </summary>
        internal void RemoveLinkAtCursor()
        {
            if (textViewGenerator.CanEdit)
            {
                NorvoZo.HypertextLink hyperlink = ((ServerObteZo)TextView)
                    .HypertextLinks.GetItem();

                if (hyperlink != null)
                {
                    ((ServerObteZo)TextView).HypertextLinks.Remove(hyperlink);
                }
                else
                {
                    NorvoZo.DocumentLink documentLink = ((ServerObteZo)TextView)
                        .DocumentLinks.GetItem();

                    if (documentLink != null)
                    {
                        ((ServerObteZo)TextView).DocumentLinks.Remove(documentLink);
                    }
                }

                // Runs whenever editing is allowed, whether or not a link was found and removed.
                documentState.DocumentDirty = true;
            }
        }

        /// <summary>
        /// When Param2 equals 32911, this calls ClearPageNumberFields for the current section. For
        /// any Param2, the document is then marked dirty.
        /// </summary>
        private void OnPageNumberCommand(DataContainer container)
        {
            if (container.Param2 == 32911)
            {
                ClearPageNumberFields();
            }

            documentState.DocumentDirty = true;
        }

        /// <summary>
        /// Inserts the embedded placeholder picture at the cursor, but only when editing is
        /// allowed.
        /// </summary>
        internal void InsertPlaceholderImage()
        {
            if (textViewGenerator.CanEdit == false)
            {
                return;
            }
            
            // The stream built from these bytes is read-only (writable false) and exposes its
            // buffer (publiclyVisible true).
            byte[] rgbImageData = GetProcessResourceBytes("Images.placeholder.emf");
            
            // The stream is disposed when the using block ends, so the image is created and
            // inserted while it is still open.
            using (MemoryStream streamImage = new MemoryStream(
                rgbImageData, 0, rgbImageData.Length, false, true))
            {
                NorvoZo.Image image = new NorvoZo.Image(streamImage);

                this.InsertImageAtCursor(image);
            }
        }

        /// <summary>
        /// Writes form feed text through the selection, so any selected text is replaced by the
        /// break.
        /// </summary>
        internal void InsertPageBreak()
        {
            if (this.textViewGenerator.CanEdit == false)
            {
                return;
            }

            // At the very end of the text (TextPosition equal to TextChars.Count), one form feed
            // is written; anywhere else, two are written. With 120 characters, a caret at 120
            // inserts one character and a caret at 40 inserts two.
            if (((ServerObteZo)TextView).InputPosition.TextPosition ==
                ((ServerObteZo)TextView).TextChars.Count)
            {
                ((ServerObteZo)TextView).Selection.Text = "\f";
            }
            else
            {
                ((ServerObteZo)TextView).Selection.Text = "\f\f";
            }
        }

        /// <summary>
        /// Creates a SignatureField from the line size, signer and image handle, and adds it to the
        /// document's signature fields. It returns early when there is no generator or editing is
        /// off.
        /// </summary>
        internal void InsertSignatureField(Size signatureLineSize,
            string signer, int signerImageWhandle, 
            FrameInsertionMode frameInsertionMode)
        {
            // Check if editable!
            if (textViewGenerator == null || textViewGenerator.CanEdit == false)
            {
                return;
            }

            // In a FootnoteSection the caller's insertion mode is replaced by -1; everywhere else
            // frameInsertionMode is passed through unchanged.
            SignatureField signatureField = new SignatureField(signatureLineSize, 
                signer, signerImageWhandle);

            // Check if inserting into footnotes area.
            if (((ServerObteZo)textViewGenerator).TextParts.GetItem() is FootnoteSection)
            {
                ((ServerObteZo)textViewGenerator).SignatureFields.Add(signatureField, -1);
            }
            else
            {
                ((ServerObteZo)textViewGenerator).SignatureFields.Add(signatureField, frameInsertionMode);
            }
        }

        /// <summary>
        /// Clears the page number fields of every header and footer in the section at the input
        /// position. It returns early when editing is off or no section is found.
        /// </summary>
        internal void ClearPageNumberFields()
        {
            if (textViewGenerator.CanEdit == false)
            {
                return;
            }

            NorvoZo.Section section = 
                ((ServerObteZo)TextView).Sections.GetItem();

            if(section == null)
            {
                return;
            }

            foreach (NorvoZo.HeaderFooter headerFooter in 
                section.HeadersAndFooters)
            {
                headerFooter.PageNumberFields.Clear(false);
            }
        }

        /// <summary>
        /// Makes the header or footer of the given type current in the section at the input
        /// position, adding it first if the section lacks one. Sections.GetItem() is evaluated anew
        /// for each step. Any exception, including one from a missing section, is swallowed without
        /// a message.
        /// </summary>
        private void ActivateHeaderFooter(HeaderFooterType pTypeOnActivate)
        {
            try
            {
                if (((ServerObteZo)this.TextView).Sections.GetItem().HeadersAndFooters
                    .GetItem(pTypeOnActivate) == null)
                {
                    ((ServerObteZo)this.TextView).Sections.GetItem().HeadersAndFooters
                        .Add(pTypeOnActivate);
                }

                ((ServerObteZo)this.TextView).Sections.GetItem().HeadersAndFooters
                    .GetItem(pTypeOnActivate).Activate();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Switches editing into the current section's header or footer. Only Header and Footer are
        /// accepted: each maps to its first-page counterpart, and any other value throws. If the
        /// section starts on the input position's page and the first-page variant exists, that
        /// variant is activated; otherwise ActivateHeaderFooter activates the general type,
        /// creating it if needed.
        /// </summary>
        internal void ToggleHeaderFooter(HeaderFooterType type)
        {
            if (textViewGenerator.CanEdit == false)
            {
                return;
            }

            HeaderFooterType typeOnActivate;

            switch (type)
            {
                case HeaderFooterType.Header:
                    typeOnActivate = HeaderFooterType.FirstPageHeader;
                    break;
                case HeaderFooterType.Footer:
                    typeOnActivate = HeaderFooterType.FirstPageFooter;
                    break;
                default:
                    throw new Exception("Use only NorvoZo.HeaderFooterType.Header or NorvoZo.HeaderFooterType.Footer.");
            }

            // An error while checking the first-page case is reported in a message box and ends
            // the method, so ActivateHeaderFooter is not reached.
            try
            {
                // Example: for a section starting on page 3 that has a first-page header, a caret
                // on page 3 activates the first-page header, while a caret on page 4 falls through
                // to the general header.
                if (((ServerObteZo)this.TextView).Sections.GetItem().Start == 
                    ((ServerObteZo)this.TextView).InputPosition.Page && 
                    ((ServerObteZo)this.TextView).Sections.GetItem().HeadersAndFooters
                    .GetItem(typeOnActivate) != null)
                {
                    ((ServerObteZo)this.TextView).Sections.GetItem().HeadersAndFooters
                        .GetItem(typeOnActivate).Activate();

                    return;
                }
            }
            catch (Exception exception)
            {
                this.MessageBox(Resources.MSG_BOX_CAPTION_HDR_FTR, exception.Message);
                return;
            }

            this.ActivateHeaderFooter(type);
        }

        /// <summary>
        /// Uses the same first-page test as ToggleHeaderFooter. On the section's first page, with a
        /// first-page variant present, only that variant is removed; otherwise the general type is
        /// removed. Invalid types throw before the try, and exceptions inside it are swallowed.
        /// </summary>
        internal void RemoveHeaderFooter(HeaderFooterType type)
        {
            if(textViewGenerator.CanEdit == false)
            {
                return;
            }

            HeaderFooterType typeOnActivate;

            switch (type)
            {
                case HeaderFooterType.Header:
                    typeOnActivate = HeaderFooterType.FirstPageHeader;
                    break;
                case HeaderFooterType.Footer:
                    typeOnActivate = HeaderFooterType.FirstPageFooter;
                    break;
                default:
                    throw new Exception("Use only NorvoZo.HeaderFooterType.Header or NorvoZo.HeaderFooterType.Footer.");
            }

            try
            {
                if (((ServerObteZo)this.TextView).Sections.GetItem().Start == 
                    ((ServerObteZo)this.TextView).InputPosition.Page && 
                    ((ServerObteZo)this.TextView).Sections.GetItem().HeadersAndFooters
                    .GetItem(typeOnActivate) != null)
                {
                    // Remove first page type ...
                    ((ServerObteZo)this.TextView).Sections.GetItem().HeadersAndFooters.Remove(
                        typeOnActivate);
                    return;
                }

                // ... or remove general type
                ((ServerObteZo)this.TextView).Sections.GetItem().HeadersAndFooters.Remove(type);
            }
            catch
            {
            }
        }
        #endregion

        #region Private ServerObteZo methods
        /// <summary>
        /// Reports whether the section at the input position has a header of either kind. It
        /// returns false when there is no view and when any lookup throws, for example when no
        /// section is found.
        /// </summary>
        private bool HasPrimaryHeadersFooters()
        {
            if(TextView == null)
            {
                return false;
            }

            // Only should return true, 
            // if a header or a first page header exists in this section.
            try
            {
                return ((ServerObteZo)this.TextView).Sections.GetItem().HeadersAndFooters
                    .GetItem(NorvoZo.HeaderFooterType.Header) != null || 
                    ((ServerObteZo)this.TextView).Sections.GetItem().HeadersAndFooters
                    .GetItem(NorvoZo.HeaderFooterType.FirstPageHeader) != null;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Same test as HasPrimaryHeadersFooters, but for Footer and FirstPageFooter.
        /// </summary>
        private bool HasSecondaryHeadersFooters()
        {
            if (TextView == null)
            {
                return false;
            }

            // Only should return true, 
            // if a footer or a first page footer exists in this section.
            try
            {
                return ((ServerObteZo)this.TextView).Sections.GetItem().HeadersAndFooters
                    .GetItem(HeaderFooterType.Footer) != null ||
                    ((ServerObteZo)this.TextView).Sections.GetItem().HeadersAndFooters
                    .GetItem(HeaderFooterType.FirstPageFooter) != null;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Applies the spell checking state sent by the server, where any nonzero Param1 means on,
        /// and then refreshes the proofing buttons.
        /// </summary>
        private void OnStatusCommand(DataContainer container)
        {
            bool value = container.Param1 != 0;

            SetSpellChecking(value);

            // A thread-pool task polls every 200 ms until reviewTab is assigned, then updates the
            // buttons from that thread. If reviewTab never gets assigned, the loop keeps running.
            Task.Run(() =>
            {
                while (reviewTab == null) Thread.Sleep(200);

                UpdateProofingButtons();
            });
        }

        /// <summary>
        /// Sets language detection from Param1 (nonzero means on) at once. The value is copied into
        /// the review tab's button once that tab exists, polling as in OnStatusCommand.
        /// </summary>
        private void OnLanguageDetectionCommand(DataContainer container)
        {
            bool value = container.Param1 != 0;

            ((ServerObteZo)textViewGenerator).IsLanguageDetectionEnabled = value;

            Task.Run(() =>
            {
                while (reviewTab == null) Thread.Sleep(200);

                reviewTab.EnableLangDetectButton.Checked = value;
            });
        }

        /// <summary>
        /// Same pattern for hyphenation: the generator is updated immediately, and the button's
        /// Checked state is set after reviewTab is assigned.
        /// </summary>
        private void OnHyphenationCommand(DataContainer container)
        {
            bool value = container.Param1 != 0;

            ((ServerObteZo)textViewGenerator).IsHyphenationEnabled = value;

            Task.Run(() =>
            {
                while (reviewTab == null) Thread.Sleep(200);

                reviewTab.EnableHyphenationButton.Checked = value;
            });
        }

        /// <summary>
        /// Positive values are zoom percentages. Zero and negative values are cast to
        /// SpecialZoomFactor and handled as fit modes.
        /// </summary>
        private void SetZoomFactor(int factor)
        {
            if (factor > 0)
            {
                ZoomToFactor(factor);
                return;
            }

            ApplySpecialZoomFactor((SpecialZoomFactor)factor);
        }

        /// <summary>
        /// Maps each special factor to a ZoomOption. An unrecognised value is only written to the
        /// console and leaves the zoom unchanged.
        /// </summary>
        private void ApplySpecialZoomFactor(SpecialZoomFactor factor)
        {
            switch (factor)
            {
                case SpecialZoomFactor.PageWidth:
                    TextView.Zoom(ZoomOption.PageSize);

                    break;

                case SpecialZoomFactor.WholePage:
                    TextView.Zoom(ZoomOption.WholePage);

                    break;

                case SpecialZoomFactor.TextWidth:
                    TextView.Zoom(ZoomOption.TextSize);

                    break;

                default:
                    Console.WriteLine("SetSpecialZoomFactor(): Unknown special factor \"" + factor.ToString() + "\".");
                    break;
            }
        }

        /// <summary>
        /// Changes the zoom percentage while keeping the document point at the view center fixed.
        /// The old view size is converted to twips at the old factor to find the center, then the
        /// size at the new factor is centered on that same point.
        /// </summary>
        private void ZoomToFactor(int factor)
        {
            if (factor == TextView.View.ZoomFactor)
                return;

            // Clamps to 10 through 65535; for example, 5 becomes 10 and 70000 becomes 65535.
            factor = Math.Max(10, Math.Min(UInt16.MaxValue, factor));

            Point oldLocation = TextView.View.Location;
            var oldViewSize = ConvertSizeToTwips(TextView.View.Size,
                TextView.View.ZoomFactor);

            // Example: location (1000, 2000) with a view of 4000 by 3000 twips gives a center of
            // (3000, 3500). If the new factor halves the visible size to 2000 by 1500, the new
            // location is (2000, 2750).
            var oldCenter = new Point(oldLocation.X + oldViewSize.Width / 2,
                oldLocation.Y + oldViewSize.Height / 2);

            // Rendering is paused across the factor and location changes, and RenderCurrentView
            // draws once after resuming.
            viewport.IsPaused = true;

            TextView.View.ZoomFactor = factor;

            oldViewSize = ConvertSizeToTwips(TextView.View.Size, factor);
            oldLocation = new Point(oldCenter.X - oldViewSize.Width / 2,
                oldCenter.Y - oldViewSize.Height / 2);

            TextView.View.Location = oldLocation;

            viewport.IsPaused = false;
            viewport.RenderCurrentView();
        }

        /// <summary>
        /// Maps each show or hide command to one panel's IsVisible. Horizontal ruler commands drive
        /// horRulerViewer, vertical ruler commands drive bookmarksPanel, and status bar commands
        /// drive navigationPanel. Any other command is ignored.
        /// </summary>
        private void ApplyBarVisibility(ServerCommand command)
        {
            switch (command)
            {
                case ServerCommand.ShowHorizontalRulerBar:
                    horRulerViewer.IsVisible = true;
                    break;
                case ServerCommand.HideHorizontalRulerBar:
                    horRulerViewer.IsVisible = false;
                    break;
                case ServerCommand.ShowVerticalRulerBar:
                    bookmarksPanel.IsVisible = true;
                    break;
                case ServerCommand.HideVerticalRulerBar:
                    bookmarksPanel.IsVisible = false;
                    break;
                case ServerCommand.ShowStatusBar:
                    navigationPanel.IsVisible = true;
                    break;
                case ServerCommand.HideStatusBar:
                    navigationPanel.IsVisible = false;
                    break;
            }
        }
        #endregion

        #region Internal member properties
        /// <summary>
        /// The setter stores the flag and always raises HasReadOnlyDataRelationsChanged, even when
        /// the value is unchanged.
        /// </summary>
        internal bool HasReadOnlyDataRelations
        {
            get { return this.hasReadOnlyDataRelations; }
            set { this.hasReadOnlyDataRelations = value; this.OnHasReadOnlyDataRelationsChanged(); }
        }

        /// <summary>
        /// The setter leaves storage to SetHighlightMergeFields, then raises
        /// HighlightMergeFieldsChanged.
        /// </summary>
        internal bool HighlightMergeFields
        {
            get { return highlightMergeFields; }
            set { SetHighlightMergeFields(value); this.OnHighlightMergeFieldsChanged(); }
        }

        /// <summary>
        /// After SetHighlightMergeBlocks, the setter calls RaiseTextChanged.
        /// </summary>
        internal bool HighlightMergeBlocks
        {
            get { return highlightMergeBlocks; }
            set { SetHighlightMergeBlocks(value); this.RaiseTextChanged(); }
        }

        /// <summary>
        /// Exposes documentState, the same object the editing methods mark as dirty.
        /// </summary>
        internal DocumentExportSettings DocumentState
        {
            get { return documentState; }
        }

        /// <summary>
        /// Index of the record shown during mail merge preview; null in every other application
        /// mode.
        /// </summary>
        internal System.Nullable<int> CurrentRecordIndex
        {
            get
            {
                if (this.ApplicationMode != NorvoZo.Web.Server.ApplicationMode.MailMergePreview)
                {
                    return null;
                }

                return currentRecord;
            }
        }

        /// <summary>
        /// Number of entries in imageBuffers; null outside mail merge preview or while imageBuffers
        /// is null.
        /// </summary>
        internal System.Nullable<int> RecordCount
        {
            get
            {
                if (imageBuffers == null || 
                    this.ApplicationMode != NorvoZo.Web.Server.ApplicationMode.MailMergePreview)
                {
                    return null;
                }

                return imageBuffers.Count;
            }
        }

        /// <summary>
        /// Reads and writes pass straight through to the viewport.
        /// </summary>
        internal ComponentRenderMode RenderMode
        {
            get
            {
                return viewport.RenderMode;
            }
            set
            {
                viewport.RenderMode = value;
            }
        }

        internal NorvoZo.DocumentServer.DataSources.DataSourceManager DataSources
        {
            get
            {
                return dataSourceManager;
            }
        }

        internal ApplicationFieldCollection ApplicationFields
        {
            get
            {
                return ((ServerObteZo)this.textViewGenerator).ApplicationFields;
            }
        }

        /// <summary>
        /// Queries the document for its supported paper sizes on every read.
        /// </summary>
        internal PaperSize[] SupportedPaperSizes
        {
            get
            {
                return ((ServerObteZo)this.textViewGenerator).GetSupportedPaperSizes();
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged with the name BackColor, not PageBackColor, so
        /// listeners must watch that name.
        /// </summary>
        internal System.Drawing.Color PageBackColor
        {
            get
            {
                return ((ServerObteZo)textViewGenerator).BackColor;
            }
            set
            {
                ((ServerObteZo)textViewGenerator).BackColor = value;
                this.RaisePropertyChanged(@"BackColor");
            }
        }

        /// <summary>
        /// Returns null when there is no generator; otherwise it queries the generator's formats on
        /// every read.
        /// </summary>
        internal ClipboardFormat[] ClipboardFormats
        {
            get
            {
                if (textViewGenerator == null)
                    return null;

                return textViewGenerator.GetClipboardFormats();
            }
        }

        /// <summary>
        /// Both accessors need textViewGenerator to be set. The setter raises PropertyChanged and
        /// then PermanentControlCharsChanged, in that order.
        /// </summary>
        internal PermanentControlChar PermanentControlChars
        {
            get
            {
                return textViewGenerator.PermanentControlChars;
            }
            set
            {
                textViewGenerator.PermanentControlChars = value;
                this.RaisePropertyChanged(@"PermanentControlChars");
                this.OnPermanentControlCharsChanged();
            }
        }

        internal NorvoZo.SectionCollection Sections
        {
            get
            {
                if (textViewGenerator == null)
                    return null;

                return ((ServerObteZo)textViewGenerator).Sections;
            }
        }

        /// <summary>
        /// The getter falls back to false without a generator. The setter needs one and raises
        /// PropertyChanged after writing; DrawingMarkerLines and DocumentTargetMarkers follow the
        /// same pattern.
        /// </summary>
        internal bool TextFrameMarkerLines
        {
            get
            {
                if (textViewGenerator == null)
                    return false;

                return textViewGenerator.TextFrameMarkerLines;
            }
            set
            {
                textViewGenerator.TextFrameMarkerLines = value;
                this.RaisePropertyChanged(@"TextFrameMarkerLines");
            }
        }

        internal bool DrawingMarkerLines
        {
            get
            {
                if (textViewGenerator == null)
                    return false;

                return textViewGenerator.DrawingMarkerLines;
            }
            set
            {
                textViewGenerator.DrawingMarkerLines = value;
                this.RaisePropertyChanged(@"DrawingMarkerLines");
            }
        }

        /// <summary>
        /// This and the following Can* properties report false, rather than reading the generator,
        /// when no generator exists.
        /// </summary>
        internal bool CanUndo
        {
            get
            {
                if (textViewGenerator == null)
                    return false;

                return textViewGenerator.CanUndo;
            }
        }

        public bool CanRedo
        {
            get
            {
                if (textViewGenerator == null)
                    return false;

                return textViewGenerator.CanRedo;
            }
        }

        internal bool CanCopy
        {
            get
            {
                if (textViewGenerator == null)
                    return false;

                return textViewGenerator.CanCopy;
            }
        }

        internal bool CanPaste
        {
            get
            {
                if (textViewGenerator == null)
                    return false;

                return textViewGenerator.CanPaste;
            }
        }

        internal bool CanEdit
        {
            get
            {
                if (textViewGenerator == null)
                    return false;

                return textViewGenerator.CanEdit;
            }
        }

        internal bool ControlChars
        {
            get
            {
                if (textViewGenerator == null)
                    return false;

                return textViewGenerator.ControlChars;
            }
            set
            {
                textViewGenerator.ControlChars = value;
                this.RaisePropertyChanged(@"ControlChars");
            }
        }

        internal DocumentTargetCollection DocumentTargets
        {
            get
            {
                if (textViewGenerator == null)
                    return null;

                return ((ServerObteZo)textViewGenerator).DocumentTargets;
            }
        }

        internal NorvoZo.DocumentPermissions DocumentPermissions
        {
            get
            {
                if (textViewGenerator == null)
                    return null;

                return textViewGenerator.DocumentPermissions;
            }
        }

        internal bool DocumentTargetMarkers
        {
            get
            {
                if (textViewGenerator == null)
                    return false;

                return textViewGenerator.DocumentTargetMarkers;
            }
            set
            {
                textViewGenerator.DocumentTargetMarkers = value;
                this.RaisePropertyChanged(@"DocumentTargetMarkers");
            }
        }

        internal HypertextLinkCollection HypertextLinks
        {
            get
            {
                if (textViewGenerator == null)
                    return null;

                return ((ServerObteZo)textViewGenerator).HypertextLinks;
            }
        }

        internal DocumentLinkCollection DocumentLinks
        {
            get
            {
                if (textViewGenerator == null)
                    return null;

                return ((ServerObteZo)textViewGenerator).DocumentLinks;
            }
        }

        /// <summary>
        /// Both accessors need a generator. The setter raises PropertyChanged for ViewMode.
        /// </summary>
        internal NorvoZo.ViewMode ViewMode
        {
            get
            {
                return textViewGenerator.ViewMode;
            }
            set
            {
                textViewGenerator.ViewMode = value;
                this.RaisePropertyChanged(@"ViewMode");
            }
        }

        /// <summary>
        /// True only when a generator exists, its table collection allows adding, and editing is
        /// allowed.
        /// </summary>
        internal bool CanAddTables
        {
            get
            {
                if (textViewGenerator == null || ((ServerObteZo)textViewGenerator).Tables.CanAdd == false)
                    return false;

                return textViewGenerator.CanEdit;
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged under the name IsFormFieldValidationEnabled, and only
        /// when the value actually changed.
        /// </summary>
        internal bool FormFieldValidationEnabled
        {
            get
            {
                if (textViewGenerator == null)
                    return false;

                return textViewGenerator.IsFormFieldValidationEnabled;
            }
            set
            {
                bool oldValue = textViewGenerator.IsFormFieldValidationEnabled;

                textViewGenerator.IsFormFieldValidationEnabled = value;

                if (value != oldValue)
                {
                    this.RaisePropertyChanged(@"IsFormFieldValidationEnabled");
                }
            }
        }

        /// <summary>
        /// When the value changes, the server is sent TrackChangesEnabledState with 1 for on or 0
        /// for off, then PropertyChanged is raised as IsTrackChangesEnabled. Writing the same value
        /// sends and raises nothing.
        /// </summary>
        internal bool TrackChangesEnabled
        {
            get
            {
                if (textViewGenerator == null)
                    return false;

                return textViewGenerator.IsTrackChangesEnabled;
            }
            set
            {
                bool oldValue = textViewGenerator.IsTrackChangesEnabled;
                textViewGenerator.IsTrackChangesEnabled = value;

                if (value != oldValue)
                {
                    this.SendCommand(ServerCommand.TrackChangesEnabledState, value ? 1 : 0);

                    this.RaisePropertyChanged(@"IsTrackChangesEnabled");
                }
            }
        }

        internal HeaderFooterCollection HeadersAndFooters
        {
            get
            {
                if (textViewGenerator == null)
                    return null;

                return ((ServerObteZo)textViewGenerator).HeadersAndFooters;
            }
        }

        internal TrackedChangeCollection TrackedChanges
        {
            get
            {
                if (textViewGenerator == null)
                    return null;

                return ((ServerObteZo)textViewGenerator).TrackedChanges;
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged and then EditModeChanged, in that order.
        /// </summary>
        internal NorvoZo.EditMode EditMode
        {
            get 
            {
                return textViewGenerator.EditMode;
            }
            set
            {
                textViewGenerator.EditMode = value;

                this.RaisePropertyChanged(@"EditMode");
                this.OnEditModeChanged();
            }
        }

        internal TableCollection Tables
        {
            get
            {
                if (textViewGenerator == null)
                    return null;

                return ((ServerObteZo)textViewGenerator).Tables;
            }
        }

        /// <summary>
        /// The getter yields null without a generator through the null-conditional operator. The
        /// setter needs a generator.
        /// </summary>
        internal string[] UserNames
        {
            get
            {
                return textViewGenerator?.UserNames;
            }
            set
            {
                textViewGenerator.UserNames = value;

                this.RaisePropertyChanged(@"UserNames");
            }
        }

        /// <summary>
        /// Changing the formatting printer rebuilds the page layout tab's paper size menu and
        /// refreshes the home tab's font controls, skipping whichever tab is null, then raises
        /// PropertyChanged.
        /// </summary>
        internal string FormattingPrinter
        {
            get
            {
                if (textViewGenerator == null)
                {
                    return null;
                }

                return ((ServerObteZo)textViewGenerator).FormattingPrinter;
            }

            set
            {
                ((ServerObteZo)this.textViewGenerator).FormattingPrinter = value;

                if(pageLayoutTab != null)
                {
                    pageLayoutTab.BuildPaperSizeMenu();
                }

                if(homeTab != null)
                {
                    homeTab.RefreshFontControls();
                }

                this.RaisePropertyChanged(@"FormattingPrinter");
            }
        }

        internal TextPartCollection TextParts
        {
            get
            {
                if (textViewGenerator == null)
                    return null;

                return ((ServerObteZo)textViewGenerator).TextParts;
            }
        }

        /// <summary>
        /// Reports 100 when there is no generator.
        /// </summary>
        internal int ViewZoomFactor
        {
            get
            {
                if (textViewGenerator == null)
                    return 100;

                return textViewGenerator.View.ZoomFactor;
            }
        }

        /// <summary>
        /// The setter does nothing when the value is unchanged. Otherwise it writes, raises
        /// PropertyChanged, then raises SelectObjectsChanged.
        /// </summary>
        internal bool SelectObjects
        {
            get 
            {
                if (textViewGenerator == null)
                    return false;

                return textViewGenerator.SelectObjects;
            }
            set
            {
                if(value != textViewGenerator.SelectObjects)
                {
                    textViewGenerator.SelectObjects = value;

                    this.RaisePropertyChanged(@"SelectObjects");
                    this.OnSelectObjectsChanged();
                }
            }
        }

        /// <summary>
        /// Reads and writes the grid line setting on the table collection. The setter raises
        /// PropertyChanged as TableGridLines.
        /// </summary>
        internal bool TableGridLines
        {
            get
            {
                if (textViewGenerator == null)
                    return false;

                return ((ServerObteZo)textViewGenerator).Tables.GridLines;
            }
            set
            {
                ((ServerObteZo)textViewGenerator).Tables.GridLines = value;

                this.RaisePropertyChanged(@"TableGridLines");
            }
        }

        internal InputFormat InputFormatting
        {
            get
            {
                if (textViewGenerator == null)
                    return null;

                return textViewGenerator.InputFormat;
            }
        }

        internal ParagraphFormat ParagraphStyle
        {
            get
            {
                if (textViewGenerator == null)
                    return null;

                return ((ServerObteZo)textViewGenerator).ParagraphFormat;
            }
        }

        internal NorvoZo.Selection CurrentSelection
        {
            get
            {
                if (textViewGenerator == null)
                    return null;

                return ((ServerObteZo)textViewGenerator).Selection;
            }
        }

        internal bool CanFormatTables
        {
            get
            {
                if (textViewGenerator == null)
                    return false;

                return textViewGenerator.CanTableFormat;
            }
        }

        /// <summary>
        /// The getter reports Deactivated without a generator. The setter skips the write when the
        /// state already matches.
        /// </summary>
        internal ActivationState ViewActivation
        {
            get
            {
                if (textViewGenerator == null)
                    return ActivationState.Deactivated;

                return textViewGenerator.ActivationState;
            }
            set
            {
                if (textViewGenerator.ActivationState == value)
                    return;

                textViewGenerator.ActivationState = value;
            }
        }

        /// <summary>
        /// A plain flag with no change notification.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                isLoading = value;
            }
        }
        #endregion

        #region Internal ServerObteZo methods
        /// <summary>
        /// Selects the whole document; needs a generator.
        /// </summary>
        internal void SelectAllText()
        {
            ((ServerObteZo)textViewGenerator).SelectAll();
        }

        /// <summary>
        /// Both ZoomTo overloads zoom through the generator and then raise the zoomed notification.
        /// ZoomToFactor, by contrast, keeps the center fixed and renders through the viewport.
        /// </summary>
        internal void ZoomTo(int zoomFactor)
        {
            textViewGenerator.Zoom(zoomFactor);

            RaiseZoomed();
        }

        internal void ZoomTo(ZoomOption zoomOption)
        {
            textViewGenerator.Zoom(zoomOption);

            RaiseZoomed();
        }

        /// <summary>
        /// Undoes through the generator, then raises the undo notification. RedoEdit2 does the same
        /// for redo.
        /// </summary>
        internal void UndoEdit2()
        {
            textViewGenerator.Undo();
            this.RaiseUndoExecuted();
        }

        internal void RedoEdit2()
        {
            textViewGenerator.Redo();
            this.RaiseRedoExecuted();
        }

        /// <summary>
        /// Applies one color to all four border lines and stores it as
        /// PageBorderSettings.LastUserColor.
        /// </summary>
        internal static void ApplyPageBorderColor(PageBorder border, Color color)
        {
            border.RightLineColor = border.BottomLineColor =
             border.TopLineColor = border.LeftLineColor = color;

            PageBorderSettings.LastUserColor = color;
        }

        /// <summary>
        /// Collapses the selection to its start with length 0, so the break goes before any
        /// selected text and replaces nothing. It then inserts a line, column or page break
        /// character or a new section, and finally scrolls the input position into view.
        /// </summary>
        internal void InsertBreak2(BreakInfo type)
        {
            if (textViewGenerator.CanEdit == false)
            {
                return;
            }

            ((ServerObteZo)this.TextView).Select(((ServerObteZo)this.TextView).Selection.Start, 0);

            // Character breaks go through TextChars.Add; section breaks go through Sections.Add
            // with a new-page or new-line start. An unknown type is written to the console and
            // inserts nothing, but the scroll still runs.
            switch (type)
            {
                case BreakInfo.Line:
                    ((ServerObteZo)this.TextView).TextChars.Add(NorvoZo.ControlChars.LineBreak);
                    break;
                case BreakInfo.Column:
                    ((ServerObteZo)this.TextView).TextChars.Add(NorvoZo.ControlChars.ColumnBreak);
                    break;
                case BreakInfo.Page:
                    ((ServerObteZo)this.TextView).TextChars.Add(NorvoZo.ControlChars.PageBreak);
                    break;
                case BreakInfo.SectionNextPage:
                    ((ServerObteZo)this.TextView).Sections.Add(SectionBreakKind.BeginAtNewPage);
                    break;
                case BreakInfo.SectionContinuous:
                    ((ServerObteZo)this.TextView).Sections.Add(SectionBreakKind.BeginAtNewLine);
                    break;
                default:
                    Console.WriteLine(string.Format("InsertBreak(): Unknown break type \"{0}\"." , type));
                    break;
            }

            ((ServerObteZo)this.TextView).InputPosition.ScrollTo();
        }

        /// <summary>
        /// Each Show*Dialog method raises a dialog request of its type, with 0 as the second
        /// argument.
        /// </summary>
        internal void ShowFindDialog()
        {
            this.RaiseDialog(TXDialogType.FindDialog, 0);
        }

        internal void ShowReplaceDialog()
        {
            this.RaiseDialog(TXDialogType.ReplaceDialog, 0);
        }

        internal void ShowParagraphFormatDialog()
        {
            this.RaiseDialog(TXDialogType.ParagraphFormatDialog, 0);
        }

        internal void ShowListFormatDialog()
        {
            this.RaiseDialog(TXDialogType.ListFormatDialog, 0);
        }

        internal void ShowTabDialog()
        {
            this.RaiseDialog(TXDialogType.TabDialog, 0);
        }

        /// <summary>
        /// Activates the view first, then dispatches the character as a KeyPress with no modifiers.
        /// The character's UTF-16 code is the key value and the viewport is the target.
        /// </summary>
        internal void SendCharacterInput(char keyChar)
        {
            this.ViewActivation = ActivationState.Activated;
            DispatchKey(InputEventKind.KeyPress, ModifierKeys.None, (int)keyChar, (HasUI)viewport);
        }

        #endregion

        #region Events
        /// <summary>
        /// The custom accessors keep handlers in focusHandler. OnSelectObjectsChanged invokes them
        /// with EventArgs.Empty when any are attached.
        /// </summary>
        internal event EventHandler SelectObjectsChanged
        {
            add { focusHandler += value; }
            remove { focusHandler -= value; }
        }

        private void OnSelectObjectsChanged()
        {
            focusHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handlers are kept in blurHandler and invoked by OnPermanentControlCharsChanged from the
        /// PermanentControlChars setter.
        /// </summary>
        internal event EventHandler PermanentControlCharsChanged
        {
            add { blurHandler += value; }
            remove { blurHandler -= value; }
        }

        private void OnPermanentControlCharsChanged()
        {
            blurHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Attaches one handler to all seven alignment events of the generator's InputFormat, so it
        /// fires on any alignment change. Add and remove each look up textViewGenerator.InputFormat
        /// when called, so both need the generator, and remove reaches only the InputFormat current
        /// at that moment.
        /// </summary>
        internal event EventHandler AlignmentChanged
        {
            add
            {
                textViewGenerator.InputFormat.BottomAlignedChanged += value;
                textViewGenerator.InputFormat.VerticallyCenteredChanged += value;
                textViewGenerator.InputFormat.TopAlignedChanged += value;
                textViewGenerator.InputFormat.CenteredChanged += value;
                textViewGenerator.InputFormat.JustifiedChanged += value;
                textViewGenerator.InputFormat.LeftAlignedChanged += value;
                textViewGenerator.InputFormat.RightAlignedChanged += value;
            }
            remove
            {
                textViewGenerator.InputFormat.BottomAlignedChanged -= value;
                textViewGenerator.InputFormat.VerticallyCenteredChanged -= value;
                textViewGenerator.InputFormat.TopAlignedChanged -= value;
                textViewGenerator.InputFormat.CenteredChanged -= value;
                textViewGenerator.InputFormat.JustifiedChanged -= value;
                textViewGenerator.InputFormat.LeftAlignedChanged -= value;
                textViewGenerator.InputFormat.RightAlignedChanged -= value;
            }
        }

        /// <summary>
        /// Handlers are kept in editModeHandlers and raised by the EditMode setter through
        /// OnEditModeChanged.
        /// </summary>
        internal event EventHandler EditModeChanged
        {
            add { editModeHandlers += value; }
            remove { editModeHandlers -= value; }
        }

        private void OnEditModeChanged()
        {
            editModeHandlers?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handlers are kept in keyUpHandler. OnRecordLoaded raises them with EventArgs.Empty.
        /// </summary>
        internal event EventHandler RecordLoaded
        {
            add { keyUpHandler += value; }
            remove { keyUpHandler -= value; }
        }

        private void OnRecordLoaded(int recordIndex)
        {
            keyUpHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handlers are kept in mouseDownHandler and raised on every HasReadOnlyDataRelations
        /// assignment.
        /// </summary>
        internal event EventHandler HasReadOnlyDataRelationsChanged
        {
            add { mouseDownHandler += value; }
            remove { mouseDownHandler -= value; }
        }

        private void OnHasReadOnlyDataRelationsChanged()
        {
            mouseDownHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handlers are kept in highlightMergeFieldsHandlers and raised by the HighlightMergeFields
        /// setter.
        /// </summary>
        internal event EventHandler HighlightMergeFieldsChanged
        {
            add { highlightMergeFieldsHandlers += value; }
            remove { highlightMergeFieldsHandlers -= value; }
        }

        private void OnHighlightMergeFieldsChanged()
        {
            highlightMergeFieldsHandlers?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handlers are stored in highlightMergeBlocksHandlers.
        /// </summary>
        internal event EventHandler HighlightMergeBlocksChanged
        {
            add { highlightMergeBlocksHandlers += value; }
            remove { highlightMergeBlocksHandlers -= value; }
        }
        #endregion
    } 
    #endregion
}
