namespace NorvoZo {
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Text;
  using System.ComponentModel;
  using System.Drawing.Design;

  /// <summary>
  /// Represents the Microsoft Windows based user control.
  /// </summary>
  [System.ComponentModel.LicenseProviderAttribute(typeof(NorvoZo.ObteZoLicenseProvider))]
  [System.ComponentModel.DesignerAttribute("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=30.0.114.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
  public partial class ObteZo : Control, IFormattedText, IObteZo, INotifyPropertyChanged {
    #region "Custom Events"

    #region "Editable Region Events"
    /// <summary>
    /// Occurs when the text input position entered an <see cref="Editable"/> region.
    /// </summary>
    [EventName("EVENT_EDITABLEREGIONENTERED"), CategoryId("CAT_SUBTEXTPARTS")]
    public event EditableRegionEventHandler EditableRegionEntered;

    protected virtual void OnEditableRegionEntered(EditableRegionEventArgs e) {
      if (EditableRegionEntered != null)
        EditableRegionEntered(this, e);
    }

    /// <summary>
    /// Occurs when the text input position left an <see cref="Editable"/> region.
    /// </summary>
    [EventName("EVENT_EDITABLEREGIONLEFT"), CategoryId("CAT_SUBTEXTPARTS")]
    public event EditableRegionEventHandler EditableRegionLeft;

    protected virtual void OnEditableRegionLeft(EditableRegionEventArgs e) {
      if (EditableRegionLeft != null)
        EditableRegionLeft(this, e);
    }

    /// <summary>
    /// Occurs when an <see cref="Editable"/> region was created.
    /// </summary>
    [EventName("EVENT_EDITABLEREGIONCREATED"), CategoryId("CAT_SUBTEXTPARTS")]
    public event EditableRegionEventHandler EditableRegionCreated;

    protected virtual void OnEditableRegionCreated(EditableRegionEventArgs e) {
      if (EditableRegionCreated != null)
        EditableRegionCreated(this, e);
    }

    /// <summary>
    /// Occurs when an <see cref="Editable"/> region was deleted.
    /// </summary>
    [EventName("EVENT_EDITABLEREGIONDELETED"), CategoryId("CAT_SUBTEXTPARTS")]
    public event EditableRegionEventHandler EditableRegionDeleted;

    protected virtual void OnEditableRegionDeleted(EditableRegionEventArgs e) {
      if (EditableRegionDeleted != null)
        EditableRegionDeleted(this, e);
    }
    #endregion
    
    #region "Tracked Changes Events"
    /// <summary>
    /// Occurs when the obtezo cannot track the changes.
    /// </summary>
    /// <remarks>
    /// If the event is not handled, the <see cref="ObteZo"/> shows a message box that asks the user
    /// whether to go on without tracking the change.
    /// </remarks>
    [EventName("EVENT_CANNOTTRACKCHANGE"), CategoryId("CAT_SUBTEXTPARTS")]
    public event CannotTrackChangeEventHandler CannotTrackChange;

    /// <summary>
    /// Raises the <see cref="CannotTrackChange"/> event.
    /// </summary>
    /// <param name="e">A <see cref="CannotTrackChangeEventArgs"/> that contains the event data.</param>
    /// <remarks>
    /// If the event is not handled, the <see cref="ObteZo"/> shows a message box that asks the user
    /// whether to go on without tracking the change. If the user answers yes, 
    /// <see cref="CannotTrackChangeEventArgs.Cancel"/> is set to <c>false</c>.
    /// </remarks>
    protected virtual void OnCannotTrackChange(CannotTrackChangeEventArgs e) {

      if (CannotTrackChange != null) {
        e.SetInfoText(ResourceStrings.GetString("MSG_CANNOTTRACKCHANGE_TEXT")); 
        CannotTrackChange(this, e);
      }

			if (!e.Handled) {
				DialogResult r = MessageBox.Show(this, 
					ResourceStrings.GetString("MSG_CANNOTTRACKCHANGE_TEXT"), 
					ResourceStrings.GetString("MSG_CANNOTTRACKCHANGE_CAPTION"), 
					MessageBoxButtons.YesNo, MessageBoxIcon.Question);

				if (r == DialogResult.Yes) {
					e.Cancel = false;
				}
			}
    }

    /// <summary>
    /// Occurs when the tracked change text of the active tracked change changed.
    /// </summary>
    [EventName("EVENT_TRACKEDCHANGECHANGED"), CategoryId("CAT_SUBTEXTPARTS")]
    public event TrackedChangeEventHandler TrackedChangeChanged;

    protected virtual void OnTrackedChangeChanged(TrackedChangeEventArgs e) {
      if (TrackedChangeChanged != null)
        TrackedChangeChanged(this, e);
    }

    /// <summary>
    /// Occurs when a tracked change was created.
    /// </summary>
    [EventName("EVENT_TRACKEDCHANGECREATED"), CategoryId("CAT_SUBTEXTPARTS")]
    public event TrackedChangeEventHandler TrackedChangeCreated;

    protected virtual void OnTrackedChangeCreated(TrackedChangeEventArgs e) {
      if (TrackedChangeCreated != null)
        TrackedChangeCreated(this, e);
    }

    /// <summary>
    /// Occurs when a tracked change was deleted.
    /// </summary>
    [EventName("EVENT_TRACKEDCHANGEDELETED"), CategoryId("CAT_SUBTEXTPARTS")]
    public event TrackedChangeEventHandler TrackedChangeDeleted;

    protected virtual void OnTrackedChangeDeleted(TrackedChangeEventArgs e) {
      if (TrackedChangeDeleted != null)
        TrackedChangeDeleted(this, e);
    }

    /// <summary>
    /// Occurs when the state of the tracked change has changed.
    /// </summary>
    [EventName("EVENT_TRACKEDCHANGESTATECHANGED"), CategoryId("CAT_SUBTEXTPARTS")]
    public event TrackedChangeEventHandler TrackedChangeStateChanged;

    protected virtual void OnTrackedChangeStateChanged(TrackedChangeEventArgs e) {
      if (TrackedChangeStateChanged != null)
        TrackedChangeStateChanged(this, e);
    }

    #endregion

    #region "Frame Events"
    /// <summary>
    /// Occurs when a <see cref="ImageFrame"/> object has been left-clicked.
    /// </summary>
    [EventName("EVENT_FRAMECLICKED"), CategoryId("CAT_FRAMES")]
    public event FrameEventHandler FrameClicked;

    protected virtual void OnFrameClicked(FrameEventArgs e) {
      if (FrameClicked != null)
        FrameClicked(this, e);
    }

    /// <summary>
    /// Occurs when a <see cref="ImageFrame"/> object has been double-clicked.
    /// </summary>
    [EventName("EVENT_FRAMEDOUBLECLICKED"), CategoryId("CAT_FRAMES")]
    public event FrameEventHandler FrameDoubleClicked;

    protected virtual void OnFrameDoubleClicked(FrameEventArgs e) {
      if (FrameDoubleClicked != null)
        FrameDoubleClicked(this, e);
    }

    /// <summary>
    /// Occurs when a <see cref="ImageFrame"/> object has been moved.
    /// </summary>
    [EventName("EVENT_FRAMEMOVED"), CategoryId("CAT_FRAMES")]
    public event FrameEventHandler FrameMoved;

    protected virtual void OnFrameMoved(FrameEventArgs e) {
      if (FrameMoved != null)
        FrameMoved(this, e);
    }

    /// <summary>
    /// Occurs when a <see cref="ImageFrame"/> object has been sized.
    /// </summary>
    [EventName("EVENT_FRAMESIZED"), CategoryId("CAT_FRAMES")]
    public event FrameEventHandler FrameSized;

    protected virtual void OnFrameSized(FrameEventArgs e) {
      if (FrameSized != null)
        FrameSized(this, e);
    }

    /// <summary>
    /// Occurs when a <see cref="ImageFrame"/> object has been right-clicked.
    /// </summary>
    [EventName(""), CategoryId("CAT_FRAMES")]
    public event FrameEventHandler FrameRightClicked;

    protected virtual void OnFrameRightClicked(FrameEventArgs e) {
      if (FrameRightClicked != null)
        FrameRightClicked(this, e);
    }

    /// <summary>
    /// Occurs when a <see cref="ImageFrame"/> object has been selected.
    /// </summary>
    [EventName("EVENT_FRAMESELECTED"), CategoryId("CAT_FRAMES")]
    public event FrameEventHandler FrameSelected;

    protected virtual void OnFrameSelected(FrameEventArgs e) {
      if (FrameSelected != null)
        FrameSelected(this, e);
    }

    /// <summary>
    /// Occurs when a <see cref="ImageFrame"/> object has been deselected.
    /// </summary>
    [EventName("EVENT_FRAMEDESELECTED"), CategoryId("CAT_FRAMES")]
    public event FrameEventHandler FrameDeselected;

    protected virtual void OnFrameDeselected(FrameEventArgs e) {
      if (FrameDeselected != null)
        FrameDeselected(this, e);
    }

    /// <summary>
    /// Occurs when the layout of a <see cref="ImageFrame"/> object has changed.
    /// </summary>
    [EventName("EVENT_FRAMELAYOUTCHANGED"), CategoryId("CAT_FRAMES")]
    public event FrameEventHandler FrameLayoutChanged;

    protected virtual void OnFrameLayoutChanged(FrameEventArgs e) {
      if (FrameLayoutChanged != null)
        FrameLayoutChanged(this, e);
    }
    #endregion

    #region "Picture Events"
    /// <summary>
    /// Occurs when an <see cref="NorvoZo.DocumentServer.Image"/> has been left-clicked.
    /// </summary>
    [EventName("EVENT_IMAGECLICKED"), CategoryId("CAT_IMAGES")]
    public event ImageEventHandler ImageClicked;

    protected virtual void OnImageClicked(ImageEventArgs e) {
      if (ImageClicked != null)
        ImageClicked(this, e);
    }

    /// <summary>
    /// Occurs when an <see cref="NorvoZo.DocumentServer.Image"/> has been created.
    /// </summary>
    [EventName("EVENT_IMAGECREATED"), CategoryId("CAT_IMAGES")]
    public event ImageEventHandler ImageCreated;

    protected virtual void OnImageCreated(ImageEventArgs e) {
      if (ImageCreated != null)
        ImageCreated(this, e);
    }
    
    /// <summary>
    /// Occurs when an <see cref="NorvoZo.DocumentServer.Image"/> has been deleted.
    /// </summary>
    [EventName("EVENT_IMAGEDELETED"), CategoryId("CAT_IMAGES")]
    public event ImageEventHandler ImageDeleted;

    protected virtual void OnImageDeleted(ImageEventArgs e) {
      if (ImageDeleted != null)
        ImageDeleted(this, e);
    }

    /// <summary>
    /// Occurs when an <see cref="NorvoZo.DocumentServer.Image"/> has been double-clicked.
    /// </summary>
    [EventName("EVENT_IMAGEDOUBLECLICKED"), CategoryId("CAT_IMAGES")]
    public event ImageEventHandler ImageDoubleClicked;

    protected virtual void OnImageDoubleClicked(ImageEventArgs e) {
      if (ImageDoubleClicked != null)
        ImageDoubleClicked(this, e);
    }

    /// <summary>
    /// Occurs when an <see cref="NorvoZo.DocumentServer.Image"/> has been moved.
    /// </summary>
    [EventName("EVENT_IMAGEMOVED"), CategoryId("CAT_IMAGES")]
    public event ImageEventHandler ImageMoved;

    protected virtual void OnImageMoved(ImageEventArgs e) {
      if (ImageMoved != null)
        ImageMoved(this, e);
    }

    /// <summary>
    /// Occurs when an <see cref="NorvoZo.DocumentServer.Image"/> has been sized.
    /// </summary>
    [EventName("EVENT_IMAGESIZED"), CategoryId("CAT_IMAGES")]
    public event ImageEventHandler ImageSized;

    protected virtual void OnImageSized(ImageEventArgs e) {
      if (ImageSized != null)
        ImageSized(this, e);
    }

    /// <summary>
    /// Occurs when an <see cref="NorvoZo.DocumentServer.Image"/> has been right-clicked.
    /// </summary>
    [EventName(""), CategoryId("CAT_IMAGES")]
    public event ImageEventHandler ImageRightClicked;

    protected virtual void OnImageRightClicked(ImageEventArgs e) {
      if (ImageRightClicked != null)
        ImageRightClicked(this, e);
    }

    /// <summary>
    /// Occurs when an <see cref="NorvoZo.DocumentServer.Image"/> has been selected.
    /// </summary>
    [EventName("EVENT_IMAGESELECTED"), CategoryId("CAT_IMAGES")]
    public event ImageEventHandler ImageSelected;

    protected virtual void OnImageSelected(ImageEventArgs e) {
      if (ImageSelected != null)
        ImageSelected(this, e);
    }
    #endregion
    #endregion
  }
}
