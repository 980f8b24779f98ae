/*
 * Forwards changes in the current input formatting through SendObteZoEventCommand, and
 * unsubscribes editor event handlers by name. Each On...Changed handler ignores its sender and
 * event arguments. It reads the current value from InputFormatting when it runs, wraps that value
 * in a ValueArgs of the matching type, and sends it with the matching InputFormatEvent member. A
 * few handlers convert the value first: colors become HTML strings, font size goes through
 * TwipsToPoints, and the inner frame line flags become plain bools. DetachEvent takes an event
 * name string, reads the text view from viewport, and removes the single handler for that name
 * from either the view or a ServerObteZo-typed reference to it.
 */
using NorvoZo;
using System;
using System.Web.Script.Serialization;
using System.ComponentModel;
using NorvoZo.DataVisualization;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server.Process;
using DialogViewers;


namespace App.Overlays
{
    internal partial class EditorBridge : CommandSender, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// The value is taken from InputFormatting at call time, not from the event arguments.
        /// Because it is wrapped as int?, a null indent reaches SendObteZoEventCommand as null
        /// rather than as zero.
        /// </summary>
        private void OnLeftIndentChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.LeftIndentChanged,
                new ValueArgs<int?>(this.InputFormatting.LeftIndent));
        }

        /// <summary>
        /// LeftFrameLine is wrapped in ValueArgs&lt;bool&gt;, so this event always carries true or
        /// false and never null.
        /// </summary>
        private void OnLeftFrameLineChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.LeftFrameLineChanged,
                new ValueArgs<bool>(this.InputFormatting.LeftFrameLine));
        }

        /// <summary>
        /// ValueArgs&lt;bool?&gt; keeps a null LeftAligned as null, so three states can be sent:
        /// true, false or null.
        /// </summary>
        private void OnLeftAlignedChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.LeftAlignedChanged,
                new ValueArgs<bool?>(this.InputFormatting.LeftAligned));
        }

        /// <summary>
        /// Uses the same pattern as left alignment: the nullable Justified value is forwarded
        /// unchanged, including null.
        /// </summary>
        private void OnJustifiedChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.JustifiedChanged,
                new ValueArgs<bool?>(this.InputFormatting.Justified));
        }

        /// <summary>
        /// Italic is forwarded as a bool? read when the handler runs. Nothing from sender or e
        /// affects the value sent.
        /// </summary>
        private void OnItalicChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.ItalicChanged,
                new ValueArgs<bool?>(this.InputFormatting.Italic));
        }

        /// <summary>
        /// The comparison with true yields a plain bool for ValueArgs&lt;bool&gt;. A true value
        /// gives true, and anything else gives false, including null if the property allows it. So
        /// this event cannot carry a null state.
        /// </summary>
        private void OnInnerVerticalFrameLinesChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.InnerVerticalFrameLinesChanged,
                new ValueArgs<bool>(this.InputFormatting.InnerVerticalFrameLines == true));
        }

        /// <summary>
        /// Uses the same conversion as the vertical handler above: only a value equal to true is
        /// sent as true, and every other value is sent as false.
        /// </summary>
        private void OnInnerHorizontalFrameLinesChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.InnerHorizontalFrameLinesChanged,
                new ValueArgs<bool>(this.InputFormatting.InnerHorizontalFrameLines == true));
        }

        /// <summary>
        /// HangingIndent is forwarded as int? with no conversion, so null stays null.
        /// </summary>
        private void OnHangingIndentChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.HangingIndentChanged,
                new ValueArgs<int?>(this.InputFormatting.HangingIndent));
        }

        /// <summary>
        /// FrameLineWidth is sent as the stored int? with no unit conversion, unlike the font size
        /// handler below, which converts its value before sending.
        /// </summary>
        private void OnFrameLineWidthChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.FrameLineWidthChanged,
                new ValueArgs<int?>(this.InputFormatting.FrameLineWidth));
        }

        /// <summary>
        /// The HasValue check guards the .Value access, which would throw InvalidOperationException
        /// on an empty nullable. An unset line color is sent as a null string, and a set color as
        /// the text returned by HtmlColorTranslator.ToHtml.
        /// </summary>
        private void OnFrameLineColorChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.FrameLineColorChanged,
                new ValueArgs<string>(this.InputFormatting.FrameLineColor.HasValue ? 
                    HtmlColorTranslator.ToHtml(this.InputFormatting.FrameLineColor.Value) : null));
        }

        /// <summary>
        /// Uses the same guard as the frame line color handler: when no fill color is set, null is
        /// sent; otherwise the HTML color string is sent.
        /// </summary>
        private void OnFrameFillColorChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.FrameFillColorChanged,
                new ValueArgs<string>(this.InputFormatting.FrameFillColor.HasValue ? 
                    HtmlColorTranslator.ToHtml(this.InputFormatting.FrameFillColor.Value) : null));
        }

        /// <summary>
        /// A set FontSize goes through TwipsToPoints before sending, so the event carries the
        /// converted double rather than the stored number. The expression new double?() is an empty
        /// nullable, so an unset size is sent as null instead of being converted.
        /// </summary>
        private void OnFontSizeChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.FontSizeChanged,
                new ValueArgs<double?>(this.InputFormatting.FontSize.HasValue ? TwipsToPoints(this.InputFormatting.FontSize.Value) : new double?()));
        }

        /// <summary>
        /// FontFamily is already a string and is forwarded as it is, null included; no HTML or unit
        /// translation applies here.
        /// </summary>
        private void OnFontFamilyChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.FontFamilyChanged,
                new ValueArgs<string>(this.InputFormatting.FontFamily));
        }

        /// <summary>
        /// Centered is forwarded as bool?, so an unset alignment is sent as null rather than false.
        /// </summary>
        private void OnCenteredChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.CenteredChanged,
                new ValueArgs<bool?>(this.InputFormatting.Centered));
        }

        /// <summary>
        /// BulletedList is sent as bool?, and null passes through unchanged, as with the other
        /// nullable paragraph flags.
        /// </summary>
        private void OnBulletedListChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.BulletedListChanged,
                new ValueArgs<bool?>(this.InputFormatting.BulletedList));
        }

        /// <summary>
        /// Wrapping as char? means a missing bullet character arrives as null rather than as a
        /// default character value.
        /// </summary>
        private void OnBulletCharacterChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.BulletCharacterChanged,
                new ValueArgs<char?>(this.InputFormatting.BulletCharacter));
        }

        /// <summary>
        /// BoxFrame is wrapped as a non-nullable bool, so this event always carries true or false.
        /// </summary>
        private void OnBoxFrameChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.BoxFrameChanged,
                new ValueArgs<bool>(this.InputFormatting.BoxFrame));
        }

        /// <summary>
        /// BottomFrameLine is sent as a plain bool, in the same way as the left frame line.
        /// </summary>
        private void OnBottomFrameLineChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.BottomFrameLineChanged,
                new ValueArgs<bool>(this.InputFormatting.BottomFrameLine));
        }

        /// <summary>
        /// BottomDistance is forwarded as int? with no conversion, in the same way as the indent
        /// handlers.
        /// </summary>
        private void OnBottomDistanceChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.BottomDistanceChanged,
                new ValueArgs<int?>(this.InputFormatting.BottomDistance));
        }

        /// <summary>
        /// BottomAligned is forwarded as bool?, so null reaches the receiver unchanged.
        /// </summary>
        private void OnBottomAlignedChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.BottomAlignedChanged,
                new ValueArgs<bool?>(this.InputFormatting.BottomAligned));
        }

        /// <summary>
        /// Bold is forwarded as bool?, read from InputFormatting at the moment the change event
        /// fires.
        /// </summary>
        private void OnBoldChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.BoldChanged,
                new ValueArgs<bool?>(this.InputFormatting.Bold));
        }

        /// <summary>
        /// AllFrameLines is wrapped directly as bool, unlike the inner frame line handlers, which
        /// go through a comparison with true.
        /// </summary>
        private void OnAllFrameLinesChanged(object sender, EventArgs e)
        {
            SendObteZoEventCommand(
                NorvoZo.Web.Server.InputFormatEvent.AllFrameLinesChanged,
                new ValueArgs<bool>(this.InputFormatting.AllFrameLines));
        }

        /// <summary>
        /// Removes one handler chosen by eventName. A switch on a string uses exact, case-sensitive
        /// comparison, so the name must match a label character for character. Any other string,
        /// including null, matches no case, and the method returns without changing anything. Each
        /// call detaches at most one handler.
        /// </summary>
        private void DetachEvent(string eventName)
        {
            // The view is read from viewport on every call, so removal acts on whatever view
            // viewport holds now. If that view has been replaced since the handler was attached,
            // the removal targets the new view.
            TextViewGenerator textView = viewport.TextView;
            // Creation and deletion events (barcode, chart, comment, drawing, table and similar)
            // are removed through this ServerObteZo-typed reference. Selection, entering,
            // leaving and click events go through textView. Moving a case to the other reference
            // may target a different event declaration, and the handler would then stay attached.
            ServerObteZo serverControl = textView;

            // Each label is the event's name with a lowercase first letter. Each case removes
            // exactly one handler and then breaks, so there is no fall-through between names.
            switch (eventName)
            {
                case "barcodeCreated":
                    // Barcode creation is raised on the ServerObteZo reference, while
                    // selection and deselection use textView.
                    serverControl.BarcodeCreated -= OnBarcodeCreated;
                        break;
                case "barcodeDeleted":
                    serverControl.BarcodeDeleted -= OnBarcodeDeleted;
                        break;
                case "barcodeDeselected":
                    textView.BarcodeDeselected -= OnBarcodeDeselected;
                        break;
                case "barcodeSelected":
                    textView.BarcodeSelected -= OnBarcodeSelected;
                        break;
                case "cannotTrackChange":
                    textView.CannotTrackChange -= OnCannotTrackChange;
                        break;
                case "changed":
                    textView.Changed -= OnChanged;
                        break;
                case "charFormatChanged":
                    textView.CharFormatChanged -= OnCharFormatChanged;
                        break;
                case "chartCreated":
                    serverControl.ChartCreated -= OnChartCreated;
                        break;
                case "chartDeleted":
                    serverControl.ChartDeleted -= OnChartDeleted;
                        break;
                case "chartDeselected":
                    textView.ChartDeselected -= OnChartDeselected;
                        break;
                case "chartSelected":
                    textView.ChartSelected -= OnChartSelected;
                        break;
                // Comment changes and entering or leaving commented text go through textView. Only
                // comment creation and deletion use serverControl.
                case "commentChanged":
                    textView.CommentChanged -= OnCommentChanged;
                        break;
                case "commentCreated":
                    serverControl.CommentCreated -= OnCommentCreated;
                        break;
                case "commentDeleted":
                    serverControl.CommentDeleted -= OnCommentDeleted;
                        break;
                case "commentedTextEntered":
                    textView.CommentedTextEntered -= OnCommentedTextEntered;
                        break;
                case "commentedTextLeft":
                    textView.CommentedTextLeft -= OnCommentedTextLeft;
                        break;
                case "commentStateChanged":
                    textView.CommentStateChanged -= OnCommentStateChanged;
                        break;
                case "contentsReset":
                    // This name removes OnContentsReset2, not a method named after the event, so
                    // the removed handler must be the same method that was subscribed to
                    // ContentsReset.
                    serverControl.ContentsReset -= OnContentsReset2;
                        break;
                case "documentLinkClicked":
                    textView.DocumentLinkClicked -= OnDocumentLinkClicked;
                        break;
                case "documentSizeChanged":
                    textView.DocumentSizeChanged -= OnDocumentSizeChanged;
                        break;
                case "drawingActivated":
                    textView.DrawingActivated -= OnDrawingActivated;
                        break;
                case "drawingCreated":
                    serverControl.DrawingCreated -= OnDrawingCreated;
                        break;
                case "drawingDeactivated":
                    textView.DrawingDeactivated -= OnDrawingDeactivated;
                        break;
                case "drawingDeleted":
                    serverControl.DrawingDeleted -= OnDrawingDeleted;
                        break;
                case "drawingDeselected":
                    textView.DrawingDeselected -= OnDrawingDeselected;
                        break;
                case "drawingSelected":
                    textView.DrawingSelected -= OnDrawingSelected;
                        break;
                case "editableRegionCreated":
                    serverControl.EditableRegionCreated -= OnEditableRegionCreated;
                        break;
                case "editableRegionDeleted":
                    serverControl.EditableRegionDeleted -= OnEditableRegionDeleted;
                        break;
                case "editableRegionEntered":
                    textView.EditableRegionEntered -= OnEditableRegionEntered;
                        break;
                case "editableRegionLeft":
                    textView.EditableRegionLeft -= OnEditableRegionLeft;
                        break;
                case "footnoteCreated":
                    serverControl.FootnoteCreated -= OnFootnoteCreated;
                        break;
                case "footnoteDeleted":
                    serverControl.FootnoteDeleted -= OnFootnoteDeleted;
                        break;
                case "footnoteReferenceMarkEntered":
                    textView.FootnoteReferenceMarkEntered -= OnFootnoteReferenceMarkEntered;
                        break;
                case "footnoteReferenceMarkLeft":
                    textView.FootnoteReferenceMarkLeft -= OnFootnoteReferenceMarkLeft;
                        break;
                case "footnoteSectionActivated":
                    textView.FootnoteSectionActivated -= OnFootnoteSectionActivated;
                        break;
                case "footnoteSectionDeactivated":
                    textView.FootnoteSectionDeactivated -= OnFootnoteSectionDeactivated;
                        break;
                // All four form field change events are removed from textView, and none have a
                // creation or deletion counterpart in this switch.
                case "formFieldCheckChanged":
                    textView.FormFieldCheckChanged -= OnFormFieldCheckChanged;
                        break;
                case "formFieldDateChanged":
                    textView.FormFieldDateChanged -= OnFormFieldDateChanged;
                        break;
                case "formFieldSelectionChanged":
                    textView.FormFieldSelectionChanged -= OnFormFieldSelectionChanged;
                        break;
                case "formFieldTextChanged":
                    textView.FormFieldTextChanged -= OnFormFieldTextChanged;
                        break;
                // The frame cases cover only selection, moving and sizing, all on textView;
                // creation and deletion exist here only for text frames.
                case "frameDeselected":
                    textView.FrameDeselected -= OnFrameDeselected;
                        break;
                case "frameMoved":
                    textView.FrameMoved -= OnFrameMoved;
                        break;
                case "frameSelected":
                    textView.FrameSelected -= OnFrameSelected;
                        break;
                case "frameSized":
                    textView.FrameSized -= OnFrameSized;
                        break;
                case "headerFooterActivated":
                    textView.HeaderFooterActivated -= OnHeaderFooterActivated;
                        break;
                case "headerFooterDeactivated":
                    textView.HeaderFooterDeactivated -= OnHeaderFooterDeactivated;
                        break;
                case "hypertextLinkClicked":
                    textView.HypertextLinkClicked -= OnHypertextLinkClicked;
                        break;
                // hyphenateWord is neither a creation nor a deletion event, yet it is removed
                // through serverControl. Changing it to textView may target a different event
                // declaration.
                case "hyphenateWord":
                    serverControl.HyphenateWord -= OnHyphenateWord;
                        break;
                case "imageCreated":
                    serverControl.ImageCreated -= OnImageCreated;
                        break;
                case "imageDeleted":
                    serverControl.ImageDeleted -= OnImageDeleted;
                        break;
                case "imageDeselected":
                    textView.ImageDeselected -= OnImageDeselected;
                        break;
                case "imageSelected":
                    textView.ImageSelected -= OnImageSelected;
                        break;
                case "inputParagraphChanged":
                    textView.InputParagraphChanged -= OnInputParagraphChanged;
                        break;
                case "mainTextActivated":
                    textView.MainTextActivated -= OnMainTextActivated;
                        break;
                case "pageFormatChanged":
                    textView.PageFormatChanged -= OnPageFormatChanged;
                        break;
                case "paragraphFormatChanged":
                    textView.ParagraphFormatChanged -= OnParagraphFormatChanged;
                        break;
                // removeCombobox is detached from textView, like the other view-level interaction
                // events.
                case "removeCombobox":
                    textView.RemoveCombobox -= OnRemoveCombobox;
                        break;
                case "signatureFieldCreated":
                    serverControl.SignatureFieldCreated -= OnSignatureFieldCreated;
                        break;
                case "signatureFieldDeleted":
                    serverControl.SignatureFieldDeleted -= OnSignatureFieldDeleted;
                        break;
                case "signatureFieldDeselected":
                    textView.SignatureFieldDeselected -= OnSignatureFieldDeselected;
                        break;
                case "signatureFieldSelected":
                    textView.SignatureFieldSelected -= OnSignatureFieldSelected;
                        break;
                // spellCheckText also goes through serverControl, like hyphenateWord. Keep both on
                // that reference.
                case "spellCheckText":
                    serverControl.SpellCheckText -= OnSpellCheckText;
                        break;
                case "subTextPartCreated":
                    serverControl.SubTextPartCreated -= OnSubTextPartCreated;
                        break;
                case "subTextPartDeleted":
                    serverControl.SubTextPartDeleted -= OnSubTextPartDeleted;
                        break;
                case "subTextPartClicked":
                    textView.SubTextPartClicked -= OnSubTextPartClicked;
                        break;
                case "subTextPartDoubleClicked":
                    textView.SubTextPartDoubleClicked -= OnSubTextPartDoubleClicked;
                        break;
                case "subTextPartEntered":
                    textView.SubTextPartEntered -= OnSubTextPartEntered;
                        break;
                case "subTextPartLeft":
                    textView.SubTextPartLeft -= OnSubTextPartLeft;
                        break;
                // Table creation and deletion use serverControl. The table of contents follows the
                // same split: creation and deletion on serverControl, entering and leaving on
                // textView.
                case "tableCreated":
                    serverControl.TableCreated -= OnTableCreated;
                        break;
                case "tableDeleted":
                    serverControl.TableDeleted -= OnTableDeleted;
                        break;
                case "tableOfContentsCreated":
                    serverControl.TableOfContentsCreated -= OnTableOfContentsCreated;
                        break;
                case "tableOfContentsDeleted":
                    serverControl.TableOfContentsDeleted -= OnTableOfContentsDeleted;
                        break;
                case "tableOfContentsEntered":
                    textView.TableOfContentsEntered -= OnTableOfContentsEntered;
                        break;
                case "tableOfContentsLeft":
                    textView.TableOfContentsLeft -= OnTableOfContentsLeft;
                        break;
                case "textFieldCreated":
                    serverControl.TextFieldCreated -= OnTextFieldCreated;
                        break;
                case "textFieldDeleted":
                    serverControl.TextFieldDeleted -= OnTextFieldDeleted;
                        break;
                // Text field clicks, entering and leaving are removed from textView, while
                // creation and deletion use serverControl.
                case "textFieldClicked":
                    textView.TextFieldClicked -= OnTextFieldClicked;
                        break;
                case "textFieldEntered":
                    textView.TextFieldEntered -= OnTextFieldEntered;
                        break;
                case "textFieldLeft":
                    textView.TextFieldLeft -= OnTextFieldLeft;
                        break;
                // Text frames use both references: activation, deactivation and selection go
                // through textView, while creation and deletion go through serverControl.
                case "textFrameActivated":
                    textView.TextFrameActivated -= OnTextFrameActivated;
                        break;
                case "textFrameCreated":
                    serverControl.TextFrameCreated -= OnTextFrameCreated;
                        break;
                case "textFrameDeactivated":
                    textView.TextFrameDeactivated -= OnTextFrameDeactivated;
                        break;
                case "textFrameDeleted":
                    serverControl.TextFrameDeleted -= OnTextFrameDeleted;
                        break;
                case "textFrameDeselected":
                    textView.TextFrameDeselected -= OnTextFrameDeselected;
                        break;
                case "textFrameSelected":
                    textView.TextFrameSelected -= OnTextFrameSelected; 
                        break;
                // The tracked change cases follow the same split: change and state change on
                // textView, creation and deletion on serverControl.
                case "trackedChangeChanged":
                    textView.TrackedChangeChanged -= OnTrackedChangeChanged;
                        break;
                case "trackedChangeCreated":
                    serverControl.TrackedChangeCreated -= OnTrackedChangeCreated;
                        break;
                case "trackedChangeDeleted":
                    serverControl.TrackedChangeDeleted -= OnTrackedChangeDeleted;
                        break;
                // This is the last label, and there is no default, so an unmatched name leaves
                // every subscription in place.
                case "trackedChangeStateChanged":
                    textView.TrackedChangeStateChanged -= OnTrackedChangeStateChanged;
                        break;
            }
        }
    }
}
