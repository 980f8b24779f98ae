using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using NorvoZo.DataVisualization;
using ᜀ;

namespace NorvoZo.WPF
{
    // instances of ObteZo must be bound to a license
    // parts
    [TemplatePart(Name = "TXPART_Border", Type = typeof(Border))]
    [TemplatePart(Name = "TXPART_ScrollViewer", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "TXPART_Document", Type = typeof(ObteZoDocument))]
    // public class
    public partial class ObteZo : Control, IFormattedText, IObteZo, INotifyPropertyChanged, IViewport
    {
        #region ' Assets events '

        /// <summary>
        /// Raises the DrawingActivated event.
        /// </summary>
        /// <param name="e">A DrawingEventArgs that contains the event data.</param>
        protected virtual void OnDrawingActivated(DrawingEventArgs e)
        {
            if (drawingActivated != null)
                drawingActivated(this, e);
        }

        /// <summary>
        /// Occurs when a drawing has been deactivated.
        /// </summary>
        [CategoryName("CAT_DRAWINGS")]
        public event DrawingEventHandler DrawingDeactivated
        {
            add { drawingDeactivated += value; }
            remove { drawingDeactivated -= value; }
        }

        /// <summary>
        /// Raises the DrawingDeactivated event.
        /// </summary>
        /// <param name="e">A DrawingEventArgs that contains the event data.</param>
        protected virtual void OnDrawingDeactivated(DrawingEventArgs e)
        {
            if (drawingDeactivated != null)
                drawingDeactivated(this, e);
        }

        #endregion

        #region ' Signature field events '

        /// <summary>
        /// Occurs when a signature field is clicked.
        /// </summary>
        [CategoryName("CAT_SF")]
        public event SignatureFieldEventHandler SignatureFieldClicked
        {
            add { signatureFieldClicked += value; }
            remove { signatureFieldClicked -= value; }
        }

        /// <summary>
        /// Raises the SignatureFieldClicked event.
        /// </summary>
        /// <param name="e">A SignatureFieldEventArgs that contains the event data.</param>
        protected virtual void OnSignatureFieldClicked(SignatureFieldEventArgs e)
        {
            if (signatureFieldClicked != null)
                signatureFieldClicked(this, e);
        }

        /// <summary>
        /// Occurs when a signature field is created.
        /// </summary>
        [CategoryName("CAT_SF")]
        public event SignatureFieldEventHandler SignatureFieldCreated
        {
            add { signatureFieldCreated += value; }
            remove { signatureFieldCreated -= value; }
        }

        /// <summary>
        /// Raises the SignatureFieldCreated event.
        /// </summary>
        /// <param name="e">A SignatureFieldEventArgs that contains the event data.</param>
        protected virtual void OnSignatureFieldCreated(SignatureFieldEventArgs e)
        {
            if (signatureFieldCreated != null)
                signatureFieldCreated(this, e);
        }

        /// <summary>
        /// Occurs when a signature field is deleted.
        /// </summary>
        [CategoryName("CAT_SF")]
        public event SignatureFieldEventHandler SignatureFieldDeleted
        {
            add { signatureFieldDeleted += value; }
            remove { signatureFieldDeleted -= value; }
        }

        /// <summary>
        /// Raises the SignatureFieldDeleted event.
        /// </summary>
        /// <param name="e">A SignatureFieldEventArgs that contains the event data.</param>
        protected virtual void OnSignatureFieldDeleted(SignatureFieldEventArgs e)
        {
            if (signatureFieldDeleted != null)
                signatureFieldDeleted(this, e);
        }

        /// <summary>
        /// Occurs when a signature field is selected. 
        /// </summary>
        [CategoryName("CAT_SF")]
        public event SignatureFieldEventHandler SignatureFieldSelected
        {
            add { signatureFieldSelected += value; }
            remove { signatureFieldSelected -= value; }
        }

        /// <summary>
        /// Raises the SignatureFieldSelected event.
        /// </summary>
        /// <param name="e">A SignatureFieldEventArgs that contains the event data.</param>
        protected virtual void OnSignatureFieldSelected(SignatureFieldEventArgs e)
        {
            if (signatureFieldSelected != null)
                signatureFieldSelected(this, e);
        }

        /// <summary>
        /// Occurs when a signature field is no longer selected.
        /// </summary>
        [CategoryName("CAT_SF")]
        public event SignatureFieldEventHandler SignatureFieldDeselected
        {
            add { signatureFieldDeselected += value; }
            remove { signatureFieldDeselected -= value; }
        }

        /// <summary>
        /// Raises the SignatureFieldDeselected event.
        /// </summary>
        /// <param name="e">A SignatureFieldEventArgs that contains the event data.</param>
        protected virtual void OnSignatureFieldDeselected(SignatureFieldEventArgs e)
        {
            if (signatureFieldDeselected != null)
                signatureFieldDeselected(this, e);
        }

        #endregion

        #region ' Header/footer events '

        /// <summary>
        /// Occurs when a header or a footer has been set active.
        /// </summary>
        [CategoryName("CAT_HF")]
        public event HeaderFooterEventHandler HeaderFooterActivated
        {
            add { headerFooterActivated += value; }
            remove { headerFooterActivated -= value; }
        }

        /// <summary>
        /// Raises the HeaderFooterActivated event.
        /// </summary>
        /// <param name="e">A HeaderFooterEventArgs that contains the event data.</param>
        protected virtual void OnHeaderFooterActivated(HeaderFooterEventArgs e)
        {
            if (headerFooterActivated != null)
                headerFooterActivated(this, e);
        }

        /// <summary>
        /// Occurs when a header or a footer has been set inactive.
        /// </summary>
        [CategoryName("CAT_HF")]
        public event HeaderFooterEventHandler HeaderFooterDeactivated
        {
            add { headerFooterDeactivated += value; }
            remove { headerFooterDeactivated -= value; }
        }

        /// <summary>
        /// Raises the HeaderFooterDeactivated event.
        /// </summary>
        /// <param name="e">A HeaderFooterEventArgs that contains the event data.</param>
        protected virtual void OnHeaderFooterDeactivated(HeaderFooterEventArgs e)
        {
            if (headerFooterDeactivated != null)
                headerFooterDeactivated(this, e);
        }

        #endregion

        #region ' Table events '

        /// <summary>
        /// Occurs when a table is created.
        /// </summary>
        [CategoryName("CAT_TABLE")]
        public event TableEventHandler TableCreated
        {
            add { tableCreated += value; }
            remove { tableCreated -= value; }
        }

        /// <summary>
        /// Raises the TableCreated event.
        /// </summary>
        /// <param name="e">A TableEventArgs that contains the event data.</param>
        protected virtual void OnTableCreated(TableEventArgs e)
        {
            if (tableCreated != null)
                tableCreated(this, e);
        }

        /// <summary>
        /// Occurs when a table is deleted.
        /// </summary>
        [CategoryName("CAT_TABLE")]
        public event TableEventHandler TableDeleted
        {
            add { tableDeleted += value; }
            remove { tableDeleted -= value; }
        }

        /// <summary>
        /// Raises the TableDeleted event.
        /// </summary>
        /// <param name="e">A TableEventArgs that contains the event data.</param>
        protected virtual void OnTableDeleted(TableEventArgs e)
        {
            if (tableDeleted != null)
                tableDeleted(this, e);
        }

        /// <summary>
        /// Occurs when a tables' format has been changed.
        /// </summary>
        [CategoryName("CAT_TABLE")]
        public event TableEventHandler TableFormatChanged
        {
            add { tableFormatChanged += value; }
            remove { tableFormatChanged -= value; }
        }

        /// <summary>
        /// Raises the TableFormatChanged event.
        /// </summary>
        /// <param name="e">A TableEventArgs that contains the event data.</param>
        protected virtual void OnTableFormatChanged(TableEventArgs e)
        {
            if (tableFormatChanged != null)
                tableFormatChanged(this, e);
        }

        #endregion

        #region ' Behavior events '

        /// <summary>
        /// Occurs when the Font property should be changed.
        /// </summary>
        [CategoryName("Behavior")]
        public event AdaptFontEventHandler AdaptFont
        {
            add { adaptFont += value; }
            remove { adaptFont -= value; }
        }

        /// <summary>
        /// Raises the AdaptFont event.
        /// </summary>
        /// <param name="e">A AdaptFontEventArgs that contains the event data.</param>
        protected virtual void OnAdaptFont(AdaptFontEventArgs e)
        {
            if (adaptFont != null)
                adaptFont(this, e);
        }

        /// <summary>
        /// Occurs when text should be spellchecked.
        /// </summary>
        [CategoryName("Behavior")]
        public event SpellCheckTextEventHandler SpellCheckText
        {
            add { spellCheckText += value; }
            remove { spellCheckText -= value; }
        }

        /// <summary>
        /// Raises the SpellCheckText event.
        /// </summary>
        /// <param name="e">A SpellCheckTextEventArgs that contains the event data.</param>
        protected virtual void OnSpellCheckText(SpellCheckTextEventArgs e)
        {
            if (spellCheckText != null)
                spellCheckText(this, e);
        }

        /// <summary>
        /// Occurs when a word should be hyphenated.
        /// </summary>
        [CategoryName("Behavior")]
        public event HyphenateWordEventHandler HyphenateWord
        {
            add { hyphenateWord += value; }
            remove { hyphenateWord -= value; }
        }

        /// <summary>
        /// Raises the HyphenateWord event.
        /// </summary>
        /// <param name="e">A HyphenateWordEventArgs that contains the event data.</param>
        protected virtual void OnHyphenateWord(HyphenateWordEventArgs e)
        {
            if (hyphenateWord != null)
                hyphenateWord(this, e);
        }

        #endregion

        #region ' XML events '
        /// <summary>
        /// Occurs when a string contains no well-formed XML.
        /// </summary>
        [CategoryName("CAT_XML")]
        public event XmlErrorEventHandler XmlNotWellFormed
        {
            add { xmlNotWellFormed += value; }
            remove { xmlNotWellFormed -= value; }
        }

        /// <summary>
        /// Raises the XmlNotWellFormed event.
        /// </summary>
        /// <param name="e">A XmlErrorEventArgs that contains the event data.</param>
        protected virtual void OnXmlNotWellFormed(XmlErrorEventArgs e)
        {
            if (xmlNotWellFormed != null)
                xmlNotWellFormed(this, e);
        }

        /// <summary>
        /// Occurs when XML markup is invalid.
        /// </summary>
        [CategoryName("CAT_XML")]
        public event XmlErrorEventHandler XmlInvalid
        {
            add { xmlInvalid += value; }
            remove { xmlInvalid -= value; }
        }

        /// <summary>
        /// Raises the XmlInvalid event.
        /// </summary>
        /// <param name="e">A XmlErrorEventArgs that contains the event data.</param>
        protected virtual void OnXmlInvalid(XmlErrorEventArgs e)
        {
            if (xmlInvalid != null)
                xmlInvalid(this, e);
        }

        #endregion

        #region ' Context and Mini toolbar '
        #region ' Text context menu '

        [Category("Misc")]
        public event TextContextMenuEventHandler TextContextMenuOpening
        {
            add { textContextMenuOpening += value; }
            remove { textContextMenuOpening -= value; }
        }

        protected virtual void OnTextContextMenuOpening(TextContextMenuEventArgs e)
        {
            // close any open context menus
            if (openContextMenu != null)
                openContextMenu.IsOpen = false;

            // first call USER event
            if (textContextMenuOpening != null)
                textContextMenuOpening(this, e);

            // check if user canceled menu and hook up native context menu
            if (!e.Cancel)
            {
                // The handler may swap in its own menu or set it to null; a null menu leaves
                // e.Cancel unchanged, so the caller's default handling still applies.
                ContextMenu cntxMenu = e.TextContextMenu;

                if (cntxMenu != null)
                {
                    // Absolute placement puts the menu at screen coordinates, so the offsets from
                    // the event args are treated as a screen position rather than one relative to
                    // the control.
                    cntxMenu.Placement = PlacementMode.Absolute;
                    cntxMenu.HorizontalOffset = e.HorizontalOffset;
                    cntxMenu.VerticalOffset = e.VerticalOffset;

                    // Hooked before opening so a menu that closes straight away still runs the
                    // cleanup; the handler removes itself, so reusing the same menu does not stack
                    // handlers.
                    cntxMenu.Closed += OnContextMenuClosed;
                    cntxMenu.IsOpen = true;

                    // Remembered so the next opening closes this menu first and the mini toolbar
                    // can anchor to it.
                    openContextMenu = cntxMenu;
                    // Cancel is set after the menu is shown, to tell the caller the menu has
                    // already been opened and must not be shown a second time.
                    e.Cancel = true;
                }
            }
        }

        private void OnContextMenuClosed(object sender, RoutedEventArgs e)
        {
            // Unhooking here keeps a reused ContextMenu from calling this handler once for each
            // time it was opened.
            if (sender is ContextMenu)
                ((ContextMenu)sender).Closed -= OnContextMenuClosed;

            // Only the menu currently tracked clears state; a late Closed from an older menu must
            // not reset the menu or toolbar opened after it.
            if (sender.Equals(openContextMenu))
            {
                // While the user is working the toolbar it holds mouse capture, and that capture
                // is what closed the menu, so the toolbar stays open; otherwise it closes together
                // with the menu.
                if ((openMiniToolbar != null) && (!miniToolbarMouseCaptured))
                    openMiniToolbar.IsOpen = false;

                openContextMenu = null;
            }
        }
        #endregion
        #region ' Mini toolbar '

        internal MiniToolbar TextMiniToolbar { get => textMiniToolbar; set => textMiniToolbar = value; }

        public event MiniToolbarInitializedEventHandler TextMiniToolbarInitalized
        {
            add { textMiniToolbarInitialized += value; }
            remove { textMiniToolbarInitialized -= value; }
        }

        protected virtual void OnTextMiniToolbarInitalized(MiniToolbarInitializedEventArgs e)
        {
            if (textMiniToolbarInitialized != null)
                textMiniToolbarInitialized(this, e);
        }

        internal MiniToolbar ObjectMiniToolbar { get => objectMiniToolbar; set => objectMiniToolbar = value; }

        public event MiniToolbarInitializedEventHandler ObjectMiniToolbarInitalized
        {
            add { objectMiniToolbarInitialized += value; }
            remove { objectMiniToolbarInitialized -= value; }
        }

        protected virtual void OnObjectMiniToolbarInitalized(MiniToolbarInitializedEventArgs e)
        {
            if (objectMiniToolbarInitialized != null)
                objectMiniToolbarInitialized(this, e);
        }

        [Category("Behavior")]
        public event MiniToolbarOpeningEventHandler MiniToolbarOpening
        {
            add { miniToolbarOpening += value; }
            remove { miniToolbarOpening -= value; }
        }

        protected virtual void OnMiniToolbarOpening(MiniToolbarOpeningEventArgs e)
        {
            // At most one mini toolbar is open at a time; the previous one closes before the
            // handler runs, and its Closed handler clears openMiniToolbar.
            if (openMiniToolbar != null)
                openMiniToolbar.IsOpen = false;

            // first call USER event
            if (miniToolbarOpening != null)
                miniToolbarOpening(this, e);

            // check if user canceled toolbar and hook up native toolbar
            if (!e.Cancel)
            {
                // A handler may replace the toolbar or set it to null; when null, nothing is
                // opened or tracked.
                MiniToolbar miniToolbar = e.MiniToolbar;

                if (miniToolbar != null)
                {
                    // With a context menu open the toolbar is anchored to the menu and placed 15
                    // units above its top edge, so both move together.
                    if (openContextMenu != null)
                    {
                        miniToolbar.HorizontalOffset = 0.0;
                        miniToolbar.VerticalOffset = -15;
                        miniToolbar.PlacementTarget = openContextMenu;
                        miniToolbar.Placement = PlacementMode.Top;
                    }
                    else
                    {
                        // Without a menu, the null PlacementTarget makes the offsets the event
                        // position; the toolbar sits 15 units above it, e.g. a VerticalOffset of
                        // 200 gives 185.
                        miniToolbar.HorizontalOffset = e.HorizontalOffset;
                        miniToolbar.VerticalOffset = e.VerticalOffset - 15;
                        miniToolbar.PlacementTarget = null;
                        miniToolbar.Placement = PlacementMode.Top;
                    }

                    // StaysOpen false lets a click outside the toolbar close it, which fires
                    // Closed and unhooks the handlers.
                    miniToolbar.StaysOpen = false;
                    miniToolbar.IsOpen = true;

                    // Hooked after IsOpen is set, so a toolbar that closes while opening does not
                    // get OnMiniToolbarClosed and its handlers are not unhooked.
                    miniToolbar.Closed += OnMiniToolbarClosed;
                    miniToolbar.GotMouseCapture += OnMiniToolbarGotMouseCapture;

                    openMiniToolbar = miniToolbar;
                    // Reset for each new toolbar so an earlier capture does not keep this one open
                    // when the menu closes.
                    miniToolbarMouseCaptured = false;
                }
            }
        }

        private void OnMiniToolbarGotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Capture events from a toolbar that is no longer tracked are ignored.
            if (sender.Equals(openMiniToolbar))
            {
                if (openContextMenu != null)
                {
                    // The flag is set before the menu is closed because closing the menu runs
                    // OnContextMenuClosed at once, and that handler reads the flag to decide
                    // whether to close the toolbar.
                    miniToolbarMouseCaptured = true;
                    openContextMenu.IsOpen = false;
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // close context toolbar on keydown
            if (openMiniToolbar != null)
                openMiniToolbar.IsOpen = false;

            base.OnKeyDown(e);
        }

        private void OnMiniToolbarClosed(object sender, EventArgs e)
        {
            MiniToolbar miniToolbar = sender as MiniToolbar;

            // unhook events
            if (miniToolbar != null)
            {
                miniToolbar.Closed -= OnMiniToolbarClosed;
                miniToolbar.GotMouseCapture -= OnMiniToolbarGotMouseCapture;

                // Only clears the tracked toolbar when it is the one closing, so a toolbar closed
                // late does not drop the reference to a newer one.
                if (miniToolbar.Equals(openMiniToolbar))
                    openMiniToolbar = null;
            }
        }

        /// <summary>
        /// Reads an EventMessage from unmanaged memory; lParam must point to a block laid out as
        /// EventMessage.
        /// </summary>
        private bool ProcessNativeMessage(IntPtr lParam)
        {
            // The struct is copied, so changes made by the steps below do not reach the native
            // memory.
            EventMessage message = (EventMessage)Marshal.PtrToStructure(lParam, typeof(EventMessage));
            // The steps run in a fixed order: prepare, before, handle, after. AfterHandleEvent
            // runs whatever HandleEvent returns.
            PrepareEventMessage(message);
            BeforeHandleEvent(message);
            // Only a result of exactly 1 counts as handled; every other value, including 0,
            // reports the message as unhandled.
            bool handled = (HandleEvent(message) == 1);
            AfterHandleEvent(message);
            return handled;
        }
        # endregion
        #endregion
    }
}
