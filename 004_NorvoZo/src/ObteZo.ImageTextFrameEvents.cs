namespace NorvoZo
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
	using System.Drawing;
    using System.Windows.Forms;
	using Internal;

    /// <summary>
    /// ObteZo is a .NET Framework control that gives you full text editing
	/// support on your Windows Forms.
    /// </summary>
    [Designer("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=29.0.113.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
    public partial class ObteZo : System.Windows.Forms.Control, IFormattedText, IObteZo, INotifyPropertyChanged
    {

        #region Event Handling

		#region ImageClicked
		/// <summary>
        /// Occurs after an Image has been clicked.
        /// </summary>
        [
            LocalizedCategory("CAT_IMAGES"),
            LocalizedDescription("EVENT_IMAGECLICKED")
        ]
		public event ImageEventHandler ImageClicked;

		/// <summary>
		/// Raises the ImageClicked event.
		/// </summary>
		/// <param name="e">A ImageEventArgs object that contains event data.</param>
		protected virtual void OnImageClicked(ImageEventArgs e)
		{
			// Image events use ImageEventArgs and ImageEventHandler, not the frame types. A
			// handler written for FrameEventHandler cannot be attached here.
			if (ImageClicked != null)
			{
				ImageClicked(this, e);
			}
		}

		#endregion

		#region ImageCreated
		/// <summary>
        /// Occurs after an Image has been created in ObteZo.
        /// </summary>
        [
            LocalizedCategory("CAT_IMAGES"),
            LocalizedDescription("EVENT_IMAGECREATED")
        ]
		public event ImageEventHandler ImageCreated;

		/// <summary>
		/// Raises the ImageCreated event.
		/// </summary>
		/// <param name="e">A ImageEventArgs object that contains event data.</param>
		protected virtual void OnImageCreated(ImageEventArgs e)
		{
			// The handler runs after the image has been created. Code that reacts to creation can
			// rely on the object already being part of the control.
			if (ImageCreated != null)
			{
				ImageCreated(this, e);
			}
		}

		#endregion

		#region ImageDeleted
		/// <summary>
        /// Occurs after an Image has been deleted from ObteZo.
        /// </summary>
        [
            LocalizedCategory("CAT_IMAGES"),
            LocalizedDescription("EVENT_IMAGEDELETED")
        ]
		public event ImageEventHandler ImageDeleted;

		/// <summary>
		/// Raises the ImageDeleted event.
		/// </summary>
		/// <param name="e">A ImageEventArgs object that contains event data.</param>
		protected virtual void OnImageDeleted(ImageEventArgs e)
		{
			// Raised after deletion. A handler should not expect to modify the deleted image
			// through the control any longer.
			if (ImageDeleted != null)
			{
				ImageDeleted(this, e);
			}
		}

		#endregion

		#region ImageDoubleClicked
		/// <summary>
        /// Occurs after an Image has been double-clicked.
        /// </summary>
        [
            LocalizedCategory("CAT_IMAGES"),
            LocalizedDescription("EVENT_IMAGEDOUBLECLICKED")
        ]
		public event ImageEventHandler ImageDoubleClicked;

		/// <summary>
		/// Raises the ImageDoubleClicked event.
		/// </summary>
		/// <param name="e">A ImageEventArgs object that contains event data.</param>
		protected virtual void OnImageDoubleClicked(ImageEventArgs e)
		{
			// A double-click can be preceded by ImageClicked, depending on the caller. Hosts
			// handling both should not assume only one of them fires.
			if (ImageDoubleClicked != null)
			{
				ImageDoubleClicked(this, e);
			}
		}

		#endregion

		#region ImageMoved
		/// <summary>
        /// Occurs after an Image has been moved.
        /// </summary>
        [
            LocalizedCategory("CAT_IMAGES"),
            LocalizedDescription("EVENT_IMAGEMOVED")
        ]
		public event ImageEventHandler ImageMoved;

		/// <summary>
		/// Raises the ImageMoved event.
		/// </summary>
		/// <param name="e">A ImageEventArgs object that contains event data.</param>
		protected virtual void OnImageMoved(ImageEventArgs e)
		{
			// Moves and sizes are separate events. A host that needs every geometry change must
			// handle both ImageMoved and ImageSized.
			if (ImageMoved != null)
			{
				ImageMoved(this, e);
			}
		}

		#endregion

		#region ImageSized
		/// <summary>
        /// Occurs after an Image has been sized.
        /// </summary>
        [
            LocalizedCategory("CAT_IMAGES"),
            LocalizedDescription("EVENT_IMAGESIZED")
        ]
		public event ImageEventHandler ImageSized;

		/// <summary>
		/// Raises the ImageSized event.
		/// </summary>
		/// <param name="e">A ImageEventArgs object that contains event data.</param>
		protected virtual void OnImageSized(ImageEventArgs e)
		{
			// Overriding without calling base suppresses ImageSized for every host subscriber.
			if (ImageSized != null)
			{
				ImageSized(this, e);
			}
		}

		#endregion

		#region ImageRightClicked
		/// <summary>
        /// Occurs after an Image has been right-clicked.
        /// </summary>
        [
            LocalizedCategory("CAT_IMAGES"),
            LocalizedDescription("EVENT_IMAGERIGHTCLICKED")
        ]
		public event ImageEventHandler ImageRightClicked;

		/// <summary>
		/// Raises the ImageRightClicked event.
		/// </summary>
		/// <param name="e">A ImageEventArgs object that contains event data.</param>
		protected virtual void OnImageRightClicked(ImageEventArgs e)
		{
			// A right-click handler runs before control returns to the caller. Showing a modal
			// context menu here blocks the raising code until the menu closes.
			if (ImageRightClicked != null)
			{
				ImageRightClicked(this, e);
			}
		}

		#endregion

		#region ImageSelected
		/// <summary>
        /// Occurs after an Image has been selected.
        /// </summary>
        [
            LocalizedCategory("CAT_IMAGES"),
            LocalizedDescription("EVENT_IMAGESELECTED")
        ]
		public event ImageEventHandler ImageSelected;

		/// <summary>
		/// Raises the ImageSelected event.
		/// </summary>
		/// <param name="e">A ImageEventArgs object that contains event data.</param>
		protected virtual void OnImageSelected(ImageEventArgs e)
		{
			// Selection and deselection are raised by distinct methods, so overriding one does not
			// affect the other.
			if (ImageSelected != null)
			{
				ImageSelected(this, e);
			}
		}

		#endregion

		#region ImageDeselected
		/// <summary>
        /// Occurs after an Image has been deselected.
        /// </summary>
        [
            LocalizedCategory("CAT_IMAGES"),
            LocalizedDescription("EVENT_IMAGEDESELECTED")
        ]
		public event ImageEventHandler ImageDeselected;

		/// <summary>
		/// Raises the ImageDeselected event.
		/// </summary>
		/// <param name="e">A ImageEventArgs object that contains event data.</param>
		protected virtual void OnImageDeselected(ImageEventArgs e)
		{
			// Deselection is raised separately from selection. A host mirroring selection state
			// must handle this event as well as ImageSelected.
			if (ImageDeselected != null)
			{
				ImageDeselected(this, e);
			}
		}

		#endregion

		#region TextFrameClicked
		/// <summary>
        /// Occurs after a TextFrame has been clicked.
        /// </summary>
        [
            LocalizedCategory("CAT_TEXTFRAMES"),
            LocalizedDescription("EVENT_TEXTFRAMECLICKED")
        ]
		public event TextFrameEventHandler TextFrameClicked;

		/// <summary>
		/// Raises the TextFrameClicked event.
		/// </summary>
		/// <param name="e">A TextFrameEventArgs object that contains event data.</param>
		protected virtual void OnTextFrameClicked(TextFrameEventArgs e)
		{
			// Text frame events use TextFrameEventArgs, a type distinct from FrameEventArgs, even
			// though the descriptions read alike.
			if (TextFrameClicked != null)
			{
				TextFrameClicked(this, e);
			}
		}

		#endregion
		
		#region TextFrameCreated
		/// <summary>
        /// Occurs after a TextFrame has been created in ObteZo.
        /// </summary>
        [
            LocalizedCategory("CAT_TEXTFRAMES"),
            LocalizedDescription("EVENT_TEXTFRAMECREATED")
        ]
		public event TextFrameEventHandler TextFrameCreated;

		/// <summary>
		/// Raises the TextFrameCreated event.
		/// </summary>
		/// <param name="e">A TextFrameEventArgs object that contains event data.</param>
		protected virtual void OnTextFrameCreated(TextFrameEventArgs e)
		{
			// The handler runs after the text frame exists in the control.
			if (TextFrameCreated != null)
			{
				TextFrameCreated(this, e);
			}
		}

		#endregion

		#region TextFrameDeleted
		/// <summary>
        /// Occurs after a TextFrame has been deleted from ObteZo.
        /// </summary>
        [
            LocalizedCategory("CAT_TEXTFRAMES"),
            LocalizedDescription("EVENT_TEXTFRAMEDELETED")
        ]
		public event TextFrameEventHandler TextFrameDeleted;

		/// <summary>
		/// Raises the TextFrameDeleted event.
		/// </summary>
		/// <param name="e">A TextFrameEventArgs object that contains event data.</param>
		protected virtual void OnTextFrameDeleted(TextFrameEventArgs e)
		{
			// The handler runs after removal, so the text frame in e should be treated as no
			// longer part of the document.
			if (TextFrameDeleted != null)
			{
				TextFrameDeleted(this, e);
			}
		}

		#endregion

		#region TextFrameDoubleClicked
		/// <summary>
        /// Occurs after a TextFrame has been double-clicked.
        /// </summary>
        [
            LocalizedCategory("CAT_TEXTFRAMES"),
            LocalizedDescription("EVENT_TEXTFRAMEDOUBLECLICKED")
        ]
		public event TextFrameEventHandler TextFrameDoubleClicked;

		/// <summary>
		/// Raises the TextFrameDoubleClicked event.
		/// </summary>
		/// <param name="e">A TextFrameEventArgs object that contains event data.</param>
		protected virtual void OnTextFrameDoubleClicked(TextFrameEventArgs e)
		{
			// A double-click may also raise TextFrameClicked from the caller. Handlers for both
			// should tolerate that.
			if (TextFrameDoubleClicked != null)
			{
				TextFrameDoubleClicked(this, e);
			}
		}

		#endregion

		#region TextFrameMoved
		/// <summary>
        /// Occurs after a TextFrame has been moved.
        /// </summary>
        [
            LocalizedCategory("CAT_TEXTFRAMES"),
            LocalizedDescription("EVENT_TEXTFRAMEMOVED")
        ]
		public event TextFrameEventHandler TextFrameMoved;

		/// <summary>
		/// Raises the TextFrameMoved event.
		/// </summary>
		/// <param name="e">A TextFrameEventArgs object that contains event data.</param>
		protected virtual void OnTextFrameMoved(TextFrameEventArgs e)
		{
			// A move is raised apart from a resize. Handle TextFrameSized too when tracking
			// geometry.
			if (TextFrameMoved != null)
			{
				TextFrameMoved(this, e);
			}
		}

		#endregion

		#region TextFrameSized
		/// <summary>
        /// Occurs after a TextFrame has been sized.
        /// </summary>
        [
            LocalizedCategory("CAT_TEXTFRAMES"),
            LocalizedDescription("EVENT_TEXTFRAMESIZED")
        ]
		public event TextFrameEventHandler TextFrameSized;

		/// <summary>
		/// Raises the TextFrameSized event.
		/// </summary>
		/// <param name="e">A TextFrameEventArgs object that contains event data.</param>
		protected virtual void OnTextFrameSized(TextFrameEventArgs e)
		{
			// An override must call base to keep TextFrameSized reaching host handlers.
			if (TextFrameSized != null)
			{
				TextFrameSized(this, e);
			}
		}

		#endregion

		#region TextFrameRightClicked
		/// <summary>
        /// Occurs after a TextFrame has been right-clicked.
        /// </summary>
        [
            LocalizedCategory("CAT_TEXTFRAMES"),
            LocalizedDescription("EVENT_TEXTFRAMERIGHTCLICKED")
        ]
		public event TextFrameEventHandler TextFrameRightClicked;

		/// <summary>
		/// Raises the TextFrameRightClicked event.
		/// </summary>
		/// <param name="e">A TextFrameEventArgs object that contains event data.</param>
		protected virtual void OnTextFrameRightClicked(TextFrameEventArgs e)
		{
			// Right-click handlers block the raising code until they return.
			if (TextFrameRightClicked != null)
			{
				TextFrameRightClicked(this, e);
			}
		}

		#endregion

		#region TextFrameActivated
		/// <summary>
        /// Occurs after a TextFrame has been activated.
        /// </summary>
        [
            LocalizedCategory("CAT_TEXTFRAMES"),
            LocalizedDescription("EVENT_TEXTFRAMEACTIVATED")
        ]
		public event TextFrameEventHandler TextFrameActivated;

		/// <summary>
		/// Raises the TextFrameActivated event.
		/// </summary>
		/// <param name="e">A TextFrameEventArgs object that contains event data.</param>
		protected virtual void OnTextFrameActivated(TextFrameEventArgs e)
		{
			// Activation is distinct from selection. A text frame has its own pair of activated
			// and deactivated events besides selected and deselected.
			if (TextFrameActivated != null)
			{
				TextFrameActivated(this, e);
			}
		}

		#endregion

		#region TextFrameDeactivated
		/// <summary>
        /// Occurs after a TextFrame has been deactivated.
        /// </summary>
        [
            LocalizedCategory("CAT_TEXTFRAMES"),
            LocalizedDescription("EVENT_TEXTFRAMEDEACTIVATED")
        ]
		public event TextFrameEventHandler TextFrameDeactivated;

		/// <summary>
		/// Raises the TextFrameDeactivated event.
		/// </summary>
		/// <param name="e">A TextFrameEventArgs object that contains event data.</param>
		protected virtual void OnTextFrameDeactivated(TextFrameEventArgs e)
		{
			// Pairs with TextFrameActivated. A host tracking the active frame needs both.
			if (TextFrameDeactivated != null)
			{
				TextFrameDeactivated(this, e);
			}
		}

		#endregion

		#region TextFrameSelected
		/// <summary>
        /// Occurs after a TextFrame has been selected.
        /// </summary>
        [
            LocalizedCategory("CAT_TEXTFRAMES"),
            LocalizedDescription("EVENT_TEXTFRAMESELECTED")
        ]
		public event TextFrameEventHandler TextFrameSelected;

		/// <summary>
		/// Raises the TextFrameSelected event.
		/// </summary>
		/// <param name="e">A TextFrameEventArgs object that contains event data.</param>
		protected virtual void OnTextFrameSelected(TextFrameEventArgs e)
		{
			// Selection is reported independently of activation.
			if (TextFrameSelected != null)
			{
				TextFrameSelected(this, e);
			}
		}

		#endregion

		#region TextFrameDeselected
		/// <summary>
        /// Occurs after a TextFrame has been deselected.
        /// </summary>
        [
            LocalizedCategory("CAT_TEXTFRAMES"),
            LocalizedDescription("EVENT_TEXTFRAMEDESELECTED")
        ]
		public event TextFrameEventHandler TextFrameDeselected;

		/// <summary>
		/// Raises the TextFrameDeselected event.
		/// </summary>
		/// <param name="e">A TextFrameEventArgs object that contains event data.</param>
		protected virtual void OnTextFrameDeselected(TextFrameEventArgs e)
		{
			// Pairs with TextFrameSelected. Without this handler a host keeps a stale selection.
			if (TextFrameDeselected != null)
			{
				TextFrameDeselected(this, e);
			}
		}

		#endregion

		#region TextFrameAppearanceChanged
		/// <summary>
        /// Occurs after a TextFrame's appearance has been changed.
        /// </summary>
        [
            LocalizedCategory("CAT_TEXTFRAMES"),
            LocalizedDescription("EVENT_TEXTFRAMEAPPEARANCECHANGED")
        ]
		public event TextFrameEventHandler TextFrameAppearanceChanged;

		/// <summary>
		/// Raises the TextFrameAppearanceChanged event.
		/// </summary>
		/// <param name="e">A TextFrameEventArgs object that contains event data.</param>
		protected virtual void OnTextFrameAppearanceChanged(TextFrameEventArgs e)
		{
			// Appearance changes have their own event, separate from the move and size events, so
			// a handler for those will not see them.
			if (TextFrameAppearanceChanged != null)
			{
				TextFrameAppearanceChanged(this, e);
			}
		}

		#endregion

		#endregion
	}
}
