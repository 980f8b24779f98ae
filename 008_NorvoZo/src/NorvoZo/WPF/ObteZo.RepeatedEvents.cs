namespace NorvoZo.WPF
{
    /// <summary>
    /// WPF User control that provides text editing functionality
    /// </summary>
    [System.ComponentModel.LicenseProviderAttribute(typeof(ObteZoLicenseProvider))]
    [System.Windows.TemplatePart(Name = "TXPART_Document", Type = typeof(ObteZoDocument))]
    [System.Windows.TemplatePart(Name = "TXPART_Border", Type = typeof(System.Windows.Controls.Border))]
    [System.Windows.TemplatePart(Name = "TXPART_ScrollViewer", Type = typeof(System.Windows.Controls.ScrollViewer))]
    public partial class ObteZo : System.Windows.Controls.Control, IObteZo, System.ComponentModel.INotifyPropertyChanged, IFormattedText, IViewport
    {
        /// <summary>
        /// Occurs after deletion of a DocumentTarget
        /// </summary>
        [TextCategory("CAT_DOCUMENTTARGETS")]
        public event DocumentTargetEventHandler DocumentTargetDeleted;

        /// <summary>
        /// Occurs after a DocumentTarget has been deleted
        /// </summary>
        protected virtual void OnDocumentTargetDeleted(DocumentTargetEventArgs e)
        {
            // If nothing is subscribed, raising the event does nothing. A handler that throws
            // passes the exception to the code raising the event, and handlers subscribed after it
            // do not run.
            if (DocumentTargetDeleted != null)
                DocumentTargetDeleted(this, e);
        }

        /// <summary>
        /// Occurs after the creation of a Table of Contents
        /// </summary>
        [TextCategory("CAT_TOC")]
        public event TableOfContentsEventHandler TableOfContentsCreated;

        /// <summary>
        /// Occurs after a Table of Contents has been created
        /// </summary>
        protected virtual void OnTableOfContentsCreated(TableOfContentsEventArgs e)
        {
            // The control itself is always passed as the sender. A handler cannot rely on the
            // sender being the object that raised the underlying document change.
            if (TableOfContentsCreated != null)
                TableOfContentsCreated(this, e);
        }

        /// <summary>
        /// Occurs after deletion of a Table of Contents
        /// </summary>
        [TextCategory("CAT_TOC")]
        public event TableOfContentsEventHandler TableOfContentsDeleted;

        /// <summary>
        /// Occurs after a Table of Contents has been deleted
        /// </summary>
        protected virtual void OnTableOfContentsDeleted(TableOfContentsEventArgs e)
        {
            // Derived classes that override this method must call the base method, or subscribers
            // to TableOfContentsDeleted are never notified.
            if (TableOfContentsDeleted != null)
                TableOfContentsDeleted(this, e);
        }

        /// <summary>
        /// Occurs after the entrance into a Table of Contents
        /// </summary>
        [TextCategory("CAT_TOC")]
        public event TableOfContentsEventHandler TableOfContentsEntered;

        /// <summary>
        /// Occurs after having entered a Table of Contents
        /// </summary>
        protected virtual void OnTableOfContentsEntered(TableOfContentsEventArgs e)
        {
            // Entered and Left are separate events, so a handler that tracks whether the input
            // position is inside a table of contents must subscribe to both to stay consistent.
            if (TableOfContentsEntered != null)
                TableOfContentsEntered(this, e);
        }

        /// <summary>
        /// Occurs after having left a Table of Contents
        /// </summary>
        [TextCategory("CAT_TOC")]
        public event TableOfContentsEventHandler TableOfContentsLeft;

        /// <summary>
        /// Occurs after having left a Table of Contents
        /// </summary>
        protected virtual void OnTableOfContentsLeft(TableOfContentsEventArgs e)
        {
            if (TableOfContentsLeft != null)
                TableOfContentsLeft(this, e);
        }

        /// <summary>
        /// Occurs after the creation of a SubTextPart
        /// </summary>
        [TextCategory("CAT_SUBTEXTPARTS")]
        public event SubTextPartEventHandler SubTextPartCreated;

        /// <summary>
        /// Occurs after a SubTextPart has been created
        /// </summary>
        protected virtual void OnSubTextPartCreated(SubTextPartEventArgs e)
        {
            // Derived classes that override this method must call the base method, or
            // SubTextPartCreated never reaches subscribers.
            if (SubTextPartCreated != null)
                SubTextPartCreated(this, e);
        }

        /// <summary>
        /// Occurs after the deletion of a SubTextPart
        /// </summary>
        [TextCategory("CAT_SUBTEXTPARTS")]
        public event SubTextPartEventHandler SubTextPartDeleted;

        /// <summary>
        /// Occurs after a SubTextPart has been deleted
        /// </summary>
        protected virtual void OnSubTextPartDeleted(SubTextPartEventArgs e)
        {
            if (SubTextPartDeleted != null)
                SubTextPartDeleted(this, e);
        }

        /// <summary>
        /// Occurs when a user has clicked on a SubTextPart
        /// </summary>
        [TextCategory("CAT_SUBTEXTPARTS")]
        public event SubTextPartEventHandler SubTextPartClicked;

        /// <summary>
        /// Occurs when a user has clicked on a SubTextPart
        /// </summary>
        protected virtual void OnSubTextPartClicked(SubTextPartEventArgs e)
        {
            // A single click and a double click are raised through separate methods. Nothing here
            // keeps a double click from also reaching Clicked subscribers.
            if (SubTextPartClicked != null)
                SubTextPartClicked(this, e);
        }

        /// <summary>
        /// Occurs when a user has double-clicked on a SubTextPart
        /// </summary>
        [TextCategory("CAT_SUBTEXTPARTS")]
        public event SubTextPartEventHandler SubTextPartDoubleClicked;

        /// <summary>
        /// Occurs when a user has double-clicked on a SubTextPart
        /// </summary>
        protected virtual void OnSubTextPartDoubleClicked(SubTextPartEventArgs e)
        {
            if (SubTextPartDoubleClicked != null)
                SubTextPartDoubleClicked(this, e);
        }

        /// <summary>
        /// Occurs after the entrance into a SubTextPart
        /// </summary>
        [TextCategory("CAT_SUBTEXTPARTS")]
        public event SubTextPartEventHandler SubTextPartEntered;

        /// <summary>
        /// Occurs after a SubTextPart has been entered
        /// </summary>
        protected virtual void OnSubTextPartEntered(SubTextPartEventArgs e)
        {
            // Entered and Left are paired. A handler keeping per-part state should clear it in the
            // SubTextPartLeft handler.
            if (SubTextPartEntered != null)
                SubTextPartEntered(this, e);
        }

        /// <summary>
        /// Occurs after having left a SubTextPart
        /// </summary>
        [TextCategory("CAT_SUBTEXTPARTS")]
        public event SubTextPartEventHandler SubTextPartLeft;

        /// <summary>
        /// Occurs after having left a SubTextPart
        /// </summary>
        protected virtual void OnSubTextPartLeft(SubTextPartEventArgs e)
        {
            if (SubTextPartLeft != null)
                SubTextPartLeft(this, e);
        }

        /// <summary>
        /// Occurs after the entrance into an EditableRegion
        /// </summary>
        [TextCategory("CAT_SUBTEXTPARTS")]
        public event EditableRegionEventHandler EditableRegionEntered;

        /// <summary>
        /// Occurs after having entered an EditableRegion
        /// </summary>
        protected virtual void OnEditableRegionEntered(EditableRegionEventArgs e)
        {
            // Derived classes that override this method must call the base method, or
            // EditableRegionEntered subscribers are not notified.
            if (EditableRegionEntered != null)
                EditableRegionEntered(this, e);
        }

        /// <summary>
        /// Occurs after having left an EditableRegion
        /// </summary>
        [TextCategory("CAT_SUBTEXTPARTS")]
        public event EditableRegionEventHandler EditableRegionLeft;

        /// <summary>
        /// Occurs after having left an EditableRegion
        /// </summary>
        protected virtual void OnEditableRegionLeft(EditableRegionEventArgs e)
        {
            if (EditableRegionLeft != null)
                EditableRegionLeft(this, e);
        }

        /// <summary>
        /// Occurs after the creation of an EditableRegion
        /// </summary>
        [TextCategory("CAT_SUBTEXTPARTS")]
        public event EditableRegionEventHandler EditableRegionCreated;

        /// <summary>
        /// Occurs after an EditableRegion has been created
        /// </summary>
        protected virtual void OnEditableRegionCreated(EditableRegionEventArgs e)
        {
            if (EditableRegionCreated != null)
                EditableRegionCreated(this, e);
        }

        /// <summary>
        /// Occurs after the deletion of an EditableRegion
        /// </summary>
        [TextCategory("CAT_SUBTEXTPARTS")]
        public event EditableRegionEventHandler EditableRegionDeleted;

        /// <summary>
        /// Occurs after an EditableRegion has been deleted
        /// </summary>
        protected virtual void OnEditableRegionDeleted(EditableRegionEventArgs e)
        {
            if (EditableRegionDeleted != null)
                EditableRegionDeleted(this, e);
        }

        /// <summary>
        /// Occurs when a tracked changed cannot be tracked
        /// </summary>
        [System.ComponentModel.Category("CAT_SUBTEXTPARTS")]
        public event CannotTrackChangeEventHandler CannotTrackChange;		

        /// <summary>
        /// Occurs when a tracked changed cannot be tracked
        /// </summary>
        protected virtual void OnCannotTrackChange(CannotTrackChangeEventArgs e)
        {
            // The Message is filled in only when at least one handler is subscribed, so with no
            // subscribers e.Message keeps whatever value the caller gave it, and the dialog below
            // reads its text directly rather than from e.Message.
            if (CannotTrackChange != null)
            {
                // This is the same resource key the fallback dialog uses as its text, so a handler
                // that shows e.Message gives the user the same wording as the built-in prompt.
                e.Message = hq.GetString("MSG_CANNOTTRACKCHANGE_TEXT");
                // Handlers run in subscription order on the calling thread. Any of them may set
                // Handled or Cancel, and the last value written is the one this method and its
                // caller see.
                CannotTrackChange(this, e);
            }

            // The dialog is the fallback whenever no handler set Handled, including when no
            // handler is subscribed at all. A handler that decides the outcome itself must set
            // Handled to true, or the user is asked again after the handler returns.
            if (!e.Handled)
            {
                // The message box is modal and blocks the calling thread until the user answers,
                // so this method returns only after that choice is made.
                System.Windows.MessageBoxResult MR = System.Windows.MessageBox.Show(
                    hq.GetString("MSG_CANNOTTRACKCHANGE_TEXT"),
                    hq.GetString("MSG_CANNOTTRACKCHANGE_CAPTION"),
                    System.Windows.MessageBoxButton.YesNo,
                    System.Windows.MessageBoxImage.Question);

                // Only a Yes answer writes to Cancel, clearing it so the change goes ahead. On No,
                // Cancel keeps the value it had before the dialog, whether the caller or a handler
                // set it.
                if (MR == System.Windows.MessageBoxResult.Yes)
                    e.Cancel = false;
            }
        }

        /// <summary>
        /// Occurs when a TrackedChange object has changed
        /// </summary>
        [TextCategory("CAT_SUBTEXTPARTS")]
        public event TrackedChangeEventHandler TrackedChangeChanged;

        /// <summary>
        /// Occurs when a TrackedChange object has changed
        /// </summary>
        protected virtual void OnTrackedChangeChanged(TrackedChangeEventArgs e)
        {
            // TrackedChangeChanged and TrackedChangeStateChanged are raised through separate
            // methods, so a handler that only needs state transitions can subscribe to the
            // narrower event.
            if (TrackedChangeChanged != null)
                TrackedChangeChanged(this, e);
        }

        /// <summary>
        /// Occurs after the creation of a TrackedChange object
        /// </summary>
        [TextCategory("CAT_SUBTEXTPARTS")]
        public event TrackedChangeEventHandler TrackedChangeCreated;

        /// <summary>
        /// Occurs after a TrackedChange has been created
        /// </summary>
        protected virtual void OnTrackedChangeCreated(TrackedChangeEventArgs e)
        {
            if (TrackedChangeCreated != null)
                TrackedChangeCreated(this, e);
        }

        /// <summary>
        /// Occurs after the deletion of a TrackedChange object
        /// </summary>
        [TextCategory("CAT_SUBTEXTPARTS")]
        public event TrackedChangeEventHandler TrackedChangeDeleted;

        /// <summary>
        /// Occurs after a TrackedChange has been deleted
        /// </summary>
        protected virtual void OnTrackedChangeDeleted(TrackedChangeEventArgs e)
        {
            if (TrackedChangeDeleted != null)
                TrackedChangeDeleted(this, e);
        }

        /// <summary>
        /// Occurs when the State property of a TrackedChange object has changed
        /// </summary>
        [TextCategory("CAT_SUBTEXTPARTS")]
        public event TrackedChangeEventHandler TrackedChangeStateChanged;

        /// <summary>
        /// Occurs after the change of the State property of a TrackedChange object
        /// </summary>
        protected virtual void OnTrackedChangeStateChanged(TrackedChangeEventArgs e)
        {
            if (TrackedChangeStateChanged != null)
                TrackedChangeStateChanged(this, e);
        }

        /// <summary>
        /// Occurs when user has clicked a frame
        /// </summary>
        [TextCategory("CAT_FRAMES")]
        public event FrameEventHandler FrameClicked;

        /// <summary>
        /// Occurs when user has clicked on a frame
        /// </summary>
        protected virtual void OnFrameClicked(FrameEventArgs e)
        {
            // The same FrameEventArgs instance goes to every subscriber in turn. A change one
            // handler makes to it is visible to the handlers that run after it.
            if (FrameClicked != null)
                FrameClicked(this, e);
        }

        /// <summary>
        /// Occurs when user has double-clicked on a frame
        /// </summary>
        [TextCategory("CAT_FRAMES")]
        public event FrameEventHandler FrameDoubleClicked;

        /// <summary>
        /// Occurs when user has double-clicked on a frame
        /// </summary>
        protected virtual void OnFrameDoubleClicked(FrameEventArgs e)
        {
            if (FrameDoubleClicked != null)
                FrameDoubleClicked(this, e);
        }

        /// <summary>
        /// Occurs when user has moved a frame
        /// </summary>
        [TextCategory("CAT_FRAMES")]
        public event FrameEventHandler FrameMoved;

        /// <summary>
        /// Occurs when user has moved a frame
        /// </summary>
        protected virtual void OnFrameMoved(FrameEventArgs e)
        {
            // Moved and Sized are raised separately. A handler that reacts to any change in a
            // frame's geometry must subscribe to both.
            if (FrameMoved != null)
                FrameMoved(this, e);
        }

        /// <summary>
        /// Occurs when user has sized a frame
        /// </summary>
        [TextCategory("CAT_FRAMES")]
        public event FrameEventHandler FrameSized;

        /// <summary>
        /// Occurs when user has sized a frame
        /// </summary>
        protected virtual void OnFrameSized(FrameEventArgs e)
        {
            if (FrameSized != null)
                FrameSized(this, e);
        }

        /// <summary>
        /// Occurs when user has clicked a frame with the right mouse button 
        /// </summary>
        [TextCategory("CAT_FRAMES")]
        public event FrameEventHandler FrameRightClicked;

        /// <summary>
        /// Occurs when user has clicked on a Frame with the right mouse button 
        /// </summary>
        protected virtual void OnFrameRightClicked(FrameEventArgs e)
        {
            // Right clicks arrive only through this method, apart from FrameClicked, so a context
            // menu handler belongs on FrameRightClicked.
            if (FrameRightClicked != null)
                FrameRightClicked(this, e);
        }

        /// <summary>
        /// Occurs after selecting a Frame
        /// </summary>
        [TextCategory("CAT_FRAMES")]
        public event FrameEventHandler FrameSelected;

        /// <summary>
        /// Occurs after a Frame has been selected
        /// </summary>
        protected virtual void OnFrameSelected(FrameEventArgs e)
        {
            // Selected and Deselected are paired. A handler tracking the current frame should
            // reset it in the FrameDeselected handler.
            if (FrameSelected != null)
                FrameSelected(this, e);
        }

        /// <summary>
        /// Occurs after having deselected a Frame
        /// </summary>
        [TextCategory("CAT_FRAMES")]
        public event FrameEventHandler FrameDeselected;

        /// <summary>
        /// Occurs after a Frame has been deselected
        /// </summary>
        protected virtual void OnFrameDeselected(FrameEventArgs e)
        {
            if (FrameDeselected != null)
                FrameDeselected(this, e);
        }
    }
}
