/*
 * Raises the control's public and internal notifications and handles showing its text context menu
 * and mini toolbar. Each `On...` method calls its event's handlers, and the two "opening" methods
 * then show the popup themselves unless a handler set `Cancel`. The context menu records its
 * on-screen origin in `TextContextMenuLocation` while open, and the mini toolbar uses that point
 * as its anchor. `m_ClosingMiniToolbar` holds the toolbar being shown until its `Closed` handler
 * clears it. The private `OnCan...Changed` helpers report state changes through
 * `INotifyPropertyChanged`, each under a fixed property name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorvoZo.Windows.Forms;

namespace NorvoZo
{
    [Designer("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=27.0.111.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
    public partial class ObteZo : Control, IFormattedText, IObteZo, INotifyPropertyChanged
    {
        [LocalizedDescription("EVENT_HSHRUNK")]
        [Category("Behavior")]
        public event EventHandler HShrunk;

        /// <summary>
        /// Raising goes through a protected virtual method so a derived control can run code before
        /// or after its handlers, or suppress the event by not calling the base method; the other
        /// `On...` methods here follow the same pattern.
        /// </summary>
        protected virtual void OnHShrunk(EventArgs e)
        {
            if (HShrunk != null)
                HShrunk(this, e);
        }

        [LocalizedDescription("EVENT_VSHRUNK")]
        [Category("Behavior")]
        public event EventHandler VShrunk;

        protected virtual void OnVShrunk(EventArgs e)
        {
            if (VShrunk != null)
                VShrunk(this, e);
        }

        [LocalizedDescription("EVENT_ACCEPTSTABCHANGED")]
        [Category("Behavior")]
        public event EventHandler AcceptsTabChanged;

        protected virtual void OnAcceptsTabChanged(EventArgs e)
        {
            if (AcceptsTabChanged != null)
                AcceptsTabChanged(this, e);
        }

        [LocalizedDescription("EVENT_BORDERSTYLECHANGED")]
        [Category("Appearance")]
        public event EventHandler BorderStyleChanged;

        protected virtual void OnBorderStyleChanged(EventArgs e)
        {
            if (BorderStyleChanged != null)
                BorderStyleChanged(this, e);
        }

        [LocalizedDescription("EVENT_PAGECHANGED")]
        [Category("Behavior")]
        public event EventHandler PageChanged;

        protected virtual void OnPageChanged(EventArgs e)
        {
            if (PageChanged != null)
                PageChanged(this, e);
        }

        [LocalizedDescription("EVENT_SECTIONCHANGED")]
        [Category("Behavior")]
        public event EventHandler SectionChanged;

        protected virtual void OnSectionChanged(EventArgs e)
        {
            if (SectionChanged != null)
                SectionChanged(this, e);
        }

        [LocalizedDescription("EVENT_DOCUMENTLOADED")]
        [Category("Behavior")]
        public event EventHandler DocumentLoaded;

        protected virtual void OnDocumentLoaded(EventArgs e)
        {
            if (DocumentLoaded != null)
                DocumentLoaded(this, e);
        }

        [LocalizedDescription("EVENT_CONTENTSRESET")]
        [Category("Behavior")]
        public event EventHandler ContentsReset;

        protected virtual void OnContentsReset(EventArgs e)
        {
            if (ContentsReset != null)
                ContentsReset(this, e);
        }

        [LocalizedDescription("EVENT_MAINTEXTACTIVATED")]
        [Category("Behavior")]
        public event EventHandler MainTextActivated;

        protected virtual void OnMainTextActivated(EventArgs e)
        {
            if (MainTextActivated != null)
                MainTextActivated(this, e);
        }

        /// <summary>
        /// Internal, so only code in the same assembly can subscribe. It has no designer attributes
        /// because it does not appear in the property grid.
        /// </summary>
        internal event EventHandler FocusChanged;

        protected virtual void OnFocusChanged(EventArgs e)
        {
            if (FocusChanged != null)
                FocusChanged(this, e);
        }

        internal event EventHandler HeaderFooterCreated;

        protected virtual void OnHeaderFooterCreated(EventArgs e)
        {
            if (HeaderFooterCreated != null)
                HeaderFooterCreated(this, e);
        }

        internal event EventHandler HeaderFooterDeleted;

        protected virtual void OnHeaderFooterDeleted(EventArgs e)
        {
            if (HeaderFooterDeleted != null)
                HeaderFooterDeleted(this, e);
        }

        [LocalizedDescription("EVENT_TEXTCONTEXTMENUOPENING")]
        [Category("Behavior")]
        public event TextContextMenuEventHandler TextContextMenuOpening;

        /// <summary>
        /// Handlers run first and may set `Cancel` to stop the built-in menu. Otherwise the menu
        /// held in the args at that point is shown at `e.Location`.
        /// </summary>
        protected virtual void OnTextContextMenuOpening(TextContextMenuEventArgs e)
        {
            if (TextContextMenuOpening != null)
                TextContextMenuOpening(this, e);

            if (!e.Cancel)
            {
                ContextMenuStrip cms = e.TextContextMenu;

                if (cms != null)
                {
                    // The closing handler is attached before the menu is shown so it always clears
                    // `TextContextMenuLocation` and detaches itself when this menu closes.
                    cms.Closing += new ToolStripDropDownClosingEventHandler(cms_Closing);
                    cms.Show(e.Location);
                    // Converts the menu's own client origin (0,0) to screen coordinates and stores
                    // it as its top-left corner on screen. `OnMiniToolbarOpening` anchors the
                    // toolbar to this point while the menu is open.
                    TextContextMenuLocation = new Point?(cms.PointToScreen(new Point()));
                    // Cancel is set after showing so that whoever raised the event can see from
                    // the args that the menu was already displayed here.
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Runs when a context menu opened by `OnTextContextMenuOpening` closes. It drops the
        /// stored location so a later mini toolbar falls back to its own event location.
        /// </summary>
        private void cms_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            TextContextMenuLocation = null;

            // Removing a newly built delegate works because delegates compare equal by target and
            // method. This leaves the menu with no lingering reference to this control's handler.
            if (sender is ContextMenuStrip)
                (sender as ContextMenuStrip).Closing -= new ToolStripDropDownClosingEventHandler(cms_Closing);
        }

        /// <summary>
        /// Gives code inside the assembly read and write access to the text mini toolbar held in
        /// `m_TextMiniToolbar`.
        /// </summary>
        internal MiniToolbar TextMiniToolbarInternal
        {
            get { return m_TextMiniToolbar; }
            set { m_TextMiniToolbar = value; }
        }

        public event MiniToolbarInitializedEventHandler TextMiniToolbarInitialized;

        protected virtual void OnTextMiniToolbarInitialized(MiniToolbarInitializedEventArgs e)
        {
            if (TextMiniToolbarInitialized != null)
                TextMiniToolbarInitialized(this, e);
        }

        internal MiniToolbar ObjectMiniToolbarInternal
        {
            get { return m_ObjectMiniToolbar; }
            set { m_ObjectMiniToolbar = value; }
        }

        public event MiniToolbarInitializedEventHandler ObjectMiniToolbarInitialized;

        protected virtual void OnObjectMiniToolbarInitialized(MiniToolbarInitializedEventArgs e)
        {
            if (ObjectMiniToolbarInitialized != null)
                ObjectMiniToolbarInitialized(this, e);
        }

        [LocalizedDescription("EVENT_MINITOOLBAROPENING")]
        [Category("Behavior")]
        public event MiniToolbarOpeningEventHandler MiniToolbarOpening;

        /// <summary>
        /// Works like the context-menu method: handlers run first and can cancel. Otherwise the
        /// toolbar in the args is scaled for the current screen resolution, given focus if it has
        /// usable items, and shown.
        /// </summary>
        protected virtual void OnMiniToolbarOpening(MiniToolbarOpeningEventArgs e)
        {
            if (MiniToolbarOpening != null)
                MiniToolbarOpening(this, e);

            if (!e.Cancel)
            {
                MiniToolbar mt = e.MiniToolbar;
                // Stored before the null check, so a cancelled-free event with no toolbar leaves
                // the field null.
                m_ClosingMiniToolbar = mt;

                if (mt != null)
                {
                    // A temporary `Graphics` from this control supplies the horizontal and
                    // vertical DPI. It is disposed at once because only the two numbers are
                    // needed.
                    Graphics g = this.CreateGraphics();
                    PointF dpi = new PointF(g.DpiX, g.DpiY);
                    g.Dispose();

                    // The toolbar size and its ribbon content are both scaled to the same DPI
                    // pair, for example (96, 96) or (144, 144), so they stay consistent.
                    mt.UpdateSize(dpi);
                    mt.RibbonControl.ScaleToDpi(dpi);

                    // Relies on `m_ClosingMiniToolbar` having just been set to a non-null toolbar,
                    // since `CheckRibbonGroups` reads it without a null check.
                    CheckRibbonGroups();

                    mt.Closed += new ToolStripDropDownClosedEventHandler(mt_Closed);
                    // The open context menu's screen origin wins when present; otherwise the
                    // event's own location is used.
                    Point location = TextContextMenuLocation ?? new Point(e.Location.X, e.Location.Y);
                    // Anchors the toolbar 15 pixels above the chosen point and opens it upward and
                    // to the right. For example, a menu at (400, 300) puts the toolbar's anchor at
                    // (400, 285), so the toolbar sits just above the menu.
                    mt.Show(new Point(location.X, location.Y - 15), ToolStripDropDownDirection.AboveRight);
                    m_ClosingMiniToolbar = mt;
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Activates the toolbar's ribbon control only if at least one group has an enabled item,
        /// stopping at the first such group. A toolbar whose items are all disabled is shown
        /// without being activated.
        /// </summary>
        private void CheckRibbonGroups()
        {
            foreach (NorvoZo.Windows.Forms.Ribbon.RibbonGroup rgGroup in m_ClosingMiniToolbar.RibbonGroups)
            {
                if (rgGroup.HasEnabledItems)
                {
                    m_ClosingMiniToolbar.RibbonControl.Activate();
                    break;
                }
            }
        }

        /// <summary>
        /// Clears the current-toolbar reference when the toolbar closes and detaches itself.
        /// Without this, the next opening would add a second `Closed` handler to a reused toolbar.
        /// </summary>
        private void mt_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            m_ClosingMiniToolbar = null;

            if (sender is MiniToolbar)
                (sender as MiniToolbar).Closed -= new ToolStripDropDownClosedEventHandler(mt_Closed);
        }

        /// <summary>
        /// The single `INotifyPropertyChanged` event, shared by the capability and edit-mode
        /// notifiers below. Listeners tell changes apart by `PropertyName`.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each `OnCan...Changed` helper only raises the event. The matching property value is not
        /// passed, so listeners must read it back from the control.
        /// </summary>
        private void OnCanCopyChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("CanCopy"));
        }

        private void OnCanPasteChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("CanPaste"));
        }

        private void OnCanUndoChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("CanUndo"));
        }

        private void OnCanRedoChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("CanRedo"));
        }

        private void OnCanPrintChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("CanPrint"));
        }

        private void OnCanEditChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("CanEdit"));
        }

        private void OnCanCharacterFormatChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("CanCharacterFormat"));
        }

        private void OnCanParagraphFormatChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("CanParagraphFormat"));
        }

        private void OnCanTableFormatChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("CanTableFormat"));
        }

        private void OnCanStyleFormatChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("CanStyleFormat"));
        }

        private void OnCanDocumentFormatChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("CanDocumentFormat"));
        }

        private void OnEditModeChanged()
        {
            // Records the current `EditMode` as the last reported value before listeners run, so
            // the stored value already matches what they will read.
            oldEditMode = EditMode;

            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("EditMode"));
        }

        [LocalizedDescription("EVENT_FIELDCLICKED")]
        [LocalizedCategory("CAT_FIELDS")]
        public event TextFieldEventHandler TextFieldClicked;

        /// <summary>
        /// Field events are raised with the shared `TextFieldEventArgs` type, so a single handler
        /// method can serve clicked, created, double-clicked, deleted, changed, entered and left
        /// notifications.
        /// </summary>
        protected virtual void OnTextFieldClicked(TextFieldEventArgs e)
        {
            if (TextFieldClicked != null)
                TextFieldClicked(this, e);
        }

        [LocalizedDescription("EVENT_FIELDCREATED")]
        [LocalizedCategory("CAT_FIELDS")]
        public event TextFieldEventHandler TextFieldCreated;

        protected virtual void OnTextFieldCreated(TextFieldEventArgs e)
        {
            if (TextFieldCreated != null)
                TextFieldCreated(this, e);
        }

        [LocalizedDescription("EVENT_FIELDDOUBLECLICKED")]
        [LocalizedCategory("CAT_FIELDS")]
        public event TextFieldEventHandler TextFieldDoubleClicked;

        protected virtual void OnTextFieldDoubleClicked(TextFieldEventArgs e)
        {
            if (TextFieldDoubleClicked != null)
                TextFieldDoubleClicked(this, e);
        }

        [LocalizedDescription("EVENT_FIELDDELETED")]
        [LocalizedCategory("CAT_FIELDS")]
        public event TextFieldEventHandler TextFieldDeleted;

        protected virtual void OnTextFieldDeleted(TextFieldEventArgs e)
        {
            if (TextFieldDeleted != null)
                TextFieldDeleted(this, e);
        }

        [LocalizedDescription("EVENT_FIELDCHANGED")]
        [LocalizedCategory("CAT_FIELDS")]
        public event TextFieldEventHandler TextFieldChanged;

        protected virtual void OnTextFieldChanged(TextFieldEventArgs e)
        {
            if (TextFieldChanged != null)
                TextFieldChanged(this, e);
        }

        [LocalizedDescription("EVENT_FIELDENTERED")]
        [LocalizedCategory("CAT_FIELDS")]
        public event TextFieldEventHandler TextFieldEntered;

        protected virtual void OnTextFieldEntered(TextFieldEventArgs e)
        {
            if (TextFieldEntered != null)
                TextFieldEntered(this, e);
        }

        [LocalizedDescription("EVENT_FIELDLEFT")]
        [LocalizedCategory("CAT_FIELDS")]
        public event TextFieldEventHandler TextFieldLeft;

        protected virtual void OnTextFieldLeft(TextFieldEventArgs e)
        {
            if (TextFieldLeft != null)
                TextFieldLeft(this, e);
        }
    }
}
