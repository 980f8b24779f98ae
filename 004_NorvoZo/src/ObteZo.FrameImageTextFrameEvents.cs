using System;
using System.Security.Permissions;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using NorvoZo;
using NorvoZo.DPI;
using System.Runtime.Versioning;

namespace NorvoZo
{
    #region Public Interface

    /// <summary>
    ///  The <b>ObteZo</b> class implements the .NET-based TX ObteZo Windows Forms version.
    ///  The <b>ObteZo</b> class can be added to any form by either dragging the control
    /// onto a form or by programmatically creating a <b>ObteZo</b> instance.
    /// </summary>
    [Designer("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=32.0.116.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
	[LicenseProvider(typeof(NorvoZo.ObteZoLicenseProvider))]
    public partial class ObteZo : System.Windows.Forms.Control, IFormattedText, IObteZo, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The FrameSelected event occurs when the user clicks on a frame.
        /// </summary>
		[LocalizedDescription("EVENT_FRAMESELECTED"), LocalizedCategory("CAT_FRAMES")]
		public event FrameEventHandler  FrameSelected;

        /// <summary>
        /// The OnFrameSelected method fires the <b>FrameSelected</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.FrameEventArgs object that contains the event data.</param>
        protected virtual void OnFrameSelected(FrameEventArgs e) { if (FrameSelected != null) FrameSelected(this, e); }

        /// <summary>
        /// The FrameDeselected event occurs when the user removes the text cursor from the frame.
        /// </summary>
		[LocalizedDescription("EVENT_FRAMEDESELECTED"), LocalizedCategory("CAT_FRAMES")]
        public event FrameEventHandler  FrameDeselected;

        /// <summary>
        /// The OnFrameDeselected method fires the <b>FrameDeselected</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.FrameEventArgs object that contains the event data.</param>
		protected virtual void OnFrameDeselected(FrameEventArgs e) { if (FrameDeselected != null) FrameDeselected(this, e); }

        /// <summary>
        /// The FrameLayoutChanged event occurs when the resize area of the frame is changed.
        /// </summary>
		[LocalizedDescription("EVENT_FRAMELAYOUTCHANGED"), LocalizedCategory("CAT_FRAMES")]
		public event FrameEventHandler  FrameLayoutChanged;

        /// <summary>
        /// The OnFrameLayoutChanged method fires the <b>FrameLayoutChanged</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.FrameEventArgs object that contains the event data.</param>
        protected virtual void OnFrameLayoutChanged(FrameEventArgs e) { if (FrameLayoutChanged != null) FrameLayoutChanged(this, e); }

        /// <summary>
        /// The ImageClicked event occurs when the user single clicks on an image.
        /// </summary>
		[LocalizedDescription("EVENT_IMAGECLICKED"), LocalizedCategory("CAT_IMAGES")]
		public event ImageEventHandler  ImageClicked;

        /// <summary>
        /// The OnImageClicked method fires the <b>ImageClicked</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.ImageEventArgs object that contains the event data.</param>
        protected virtual void OnImageClicked(ImageEventArgs e) { if (ImageClicked != null) ImageClicked(this, e); }

        /// <summary>
        /// The ImageCreated event occurs when the user inserts a new image.
        /// </summary>
		[LocalizedDescription("EVENT_IMAGECREATED"), LocalizedCategory("CAT_IMAGES")]
		public event ImageEventHandler  ImageCreated;

        /// <summary>
        /// The OnImageCreated method fires the <b>ImageCreated</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.ImageEventArgs object that contains the event data.</param>
        protected virtual void OnImageCreated(ImageEventArgs e) { if (ImageCreated != null) ImageCreated(this, e); }

        /// <summary>
        /// The ImageDeleted event occurs when the user deletes an image.
        /// </summary>
		[LocalizedDescription("EVENT_IMAGEDELETED"), LocalizedCategory("CAT_IMAGES")]
		public event ImageEventHandler  ImageDeleted;

        /// <summary>
        /// The OnImageDeleted method fires the <b>ImageDeleted</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.ImageEventArgs object that contains the event data.</param>
        protected virtual void OnImageDeleted(ImageEventArgs e) { if (ImageDeleted != null) ImageDeleted(this, e); }

        /// <summary>
        /// The ImageDoubleClicked event occurs when the user double clicks on an image. 
        /// </summary>
		[LocalizedDescription("EVENT_IMAGEDOUBLECLICKED"), LocalizedCategory("CAT_IMAGES")]
		public event ImageEventHandler  ImageDoubleClicked;

        /// <summary>
        /// The OnImageDoubleClicked method fires the <b>ImageDoubleClicked</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.ImageEventArgs object that contains the event data.</param>
        protected virtual void OnImageDoubleClicked(ImageEventArgs e) { if (ImageDoubleClicked != null) ImageDoubleClicked(this, e); }

        /// <summary>
        /// The ImageMoved event occurs when the user moves an image.
        /// </summary>
		[LocalizedDescription("EVENT_IMAGEMOVED"), LocalizedCategory("CAT_IMAGES")]
		public event ImageEventHandler  ImageMoved;

        /// <summary>
        /// The OnImageMoved method fires the <b>ImageMoved</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.ImageEventArgs object that contains the event data.</param>
        protected virtual void OnImageMoved(ImageEventArgs e) { if (ImageMoved != null) ImageMoved(this, e); }

        /// <summary>
        /// The ImageSized event occurs when the user sizes an image.
        /// </summary>
		[LocalizedDescription("EVENT_IMAGESIZED"), LocalizedCategory("CAT_IMAGES")]
		public event ImageEventHandler  ImageSized;

        /// <summary>
        /// The OnImageSized method fires the <b>ImageSized</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.ImageEventArgs object that contains the event data.</param>
        protected virtual void OnImageSized(ImageEventArgs e) { if (ImageSized != null) ImageSized(this, e); }

        /// <summary>
        /// The ImageRightClicked event occurs when the user right clicks on an image.
        /// </summary>
		[LocalizedDescription("EVENT_IMAGERIGHTCLICKED"), LocalizedCategory("CAT_IMAGES")]
		public event ImageEventHandler  ImageRightClicked;

        /// <summary>
        /// The OnImageRightClicked method fires the <b>ImageRightClicked</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.ImageEventArgs object that contains the event data.</param>
        protected virtual void OnImageRightClicked(ImageEventArgs e) { if (ImageRightClicked != null) ImageRightClicked(this, e); }

        /// <summary>
        /// The ImageSelected event occurs when the user clicks on an image.
        /// </summary>
		[LocalizedDescription("EVENT_IMAGESELECTED"), LocalizedCategory("CAT_IMAGES")]
		public event ImageEventHandler  ImageSelected;

        /// <summary>
        /// The OnImageSelected method fires the <b>ImageSelected</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.ImageEventArgs object that contains the event data.</param>
        protected virtual void OnImageSelected(ImageEventArgs e) { if (ImageSelected != null) ImageSelected(this, e); }

        /// <summary>
        /// The ImageDeselected event occurs when the user moves the text cursor away from the image.
        /// </summary>
		[LocalizedDescription("EVENT_IMAGEDESELECTED"), LocalizedCategory("CAT_IMAGES")]
		public event ImageEventHandler  ImageDeselected;

        /// <summary>
        /// The OnImageDeselected method fires the <b>ImageDeselected</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.ImageEventArgs object that contains the event data.</param>
		protected virtual void OnImageDeselected(ImageEventArgs e) { if (ImageDeselected != null) ImageDeselected(this, e); }

        /// <summary>
        /// The TextFrameClicked event occurs when the user single clicks on a text frame.
        /// </summary>
		[LocalizedDescription("EVENT_TEXTFRAMECLICKED"), LocalizedCategory("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler  TextFrameClicked;

        /// <summary>
        /// The OnTextFrameClicked method fires the <b>TextFrameClicked</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.TextFrameEventArgs object that contains the event data.</param>
        protected virtual void OnTextFrameClicked(TextFrameEventArgs e) { if (TextFrameClicked != null) TextFrameClicked(this, e); }

        /// <summary>
        /// The TextFrameCreated event occurs when the user inserts a new text frame.
        /// </summary>
		[LocalizedDescription("EVENT_TEXTFRAMECREATED"), LocalizedCategory("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler  TextFrameCreated;

        /// <summary>
        /// The OnTextFrameCreated method fires the <b>TextFrameCreated</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.TextFrameEventArgs object that contains the event data.</param>
        protected virtual void OnTextFrameCreated(TextFrameEventArgs e) { if (TextFrameCreated != null) TextFrameCreated(this, e); }

        /// <summary>
        /// The TextFrameDeleted event occurs when the user deletes a text frame.
        /// </summary>
		[LocalizedDescription("EVENT_TEXTFRAMEDELETED"), LocalizedCategory("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler  TextFrameDeleted;

        /// <summary>
        /// The OnTextFrameDeleted method fires the <b>TextFrameDeleted</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.TextFrameEventArgs object that contains the event data.</param>
        protected virtual void OnTextFrameDeleted(TextFrameEventArgs e) { if (TextFrameDeleted != null) TextFrameDeleted(this, e); }

        /// <summary>
        /// The TextFrameDoubleClicked event occurs when the user double clicks on a text frame.
        /// </summary>
		[LocalizedDescription("EVENT_TEXTFRAMEDOUBLECLICKED"), LocalizedCategory("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler  TextFrameDoubleClicked;

        /// <summary>
        /// The OnTextFrameDoubleClicked method fires the <b>TextFrameDoubleClicked</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.TextFrameEventArgs object that contains the event data.</param>
        protected virtual void OnTextFrameDoubleClicked(TextFrameEventArgs e) { if (TextFrameDoubleClicked != null) TextFrameDoubleClicked(this, e); }

        /// <summary>
        /// The TextFrameMoved event occurs when the user moves a text frame.
        /// </summary>
		[LocalizedDescription("EVENT_TEXTFRAMEMOVED"), LocalizedCategory("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler  TextFrameMoved;

        /// <summary>
        /// The OnTextFrameMoved method fires the <b>TextFrameMoved</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.TextFrameEventArgs object that contains the event data.</param>
        protected virtual void OnTextFrameMoved(TextFrameEventArgs e) { if (TextFrameMoved != null) TextFrameMoved(this, e); }

        /// <summary>
        /// The TextFrameSized event occurs when the user sizes a text frame.
        /// </summary>
		[LocalizedDescription("EVENT_TEXTFRAMESIZED"), LocalizedCategory("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler  TextFrameSized;

        /// <summary>
        /// The OnTextFrameSized method fires the <b>TextFrameSized</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.TextFrameEventArgs object that contains the event data.</param>
        protected virtual void OnTextFrameSized(TextFrameEventArgs e) { if (TextFrameSized != null) TextFrameSized(this, e); }

        /// <summary>
        /// The TextFrameRightClicked event occurs when the user right clicks on a text frame.
        /// </summary>
		[LocalizedDescription("EVENT_TEXTFRAMERIGHTCLICKED"), LocalizedCategory("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler  TextFrameRightClicked;

        /// <summary>
        /// The OnTextFrameRightClicked method fires the <b>TextFrameRightClicked</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.TextFrameEventArgs object that contains the event data.</param>
        protected virtual void OnTextFrameRightClicked(TextFrameEventArgs e) { if (TextFrameRightClicked != null) TextFrameRightClicked(this, e); }

        /// <summary>
        /// The TextFrameActivated event occurs when the user clicks on a linked text frame 
        /// to activate it.
        /// </summary>
		[LocalizedDescription("EVENT_TEXTFRAMEACTIVATED"), LocalizedCategory("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler  TextFrameActivated;

        /// <summary>
        /// The OnTextFrameActivated method fires the <b>TextFrameActivated</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.TextFrameEventArgs object that contains the event data.</param>
        protected virtual void OnTextFrameActivated(TextFrameEventArgs e) { if (TextFrameActivated != null) TextFrameActivated(this, e); }

        /// <summary>
        /// The TextFrameDeactivated event occurs when a linked text frame is deactivated.
        /// </summary>
		[LocalizedDescription("EVENT_TEXTFRAMEDEACTIVATED"), LocalizedCategory("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler  TextFrameDeactivated;

        /// <summary>
        /// The OnTextFrameDeactivated method fires the <b>TextFrameDeactivated</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.TextFrameEventArgs object that contains the event data.</param>
        protected virtual void OnTextFrameDeactivated(TextFrameEventArgs e) { if (TextFrameDeactivated != null) TextFrameDeactivated(this, e); }

        /// <summary>
        /// The TextFrameSelected event occurs when the user clicks on a text frame to select it.
        /// </summary>
		[LocalizedDescription("EVENT_TEXTFRAMESELECTED"), LocalizedCategory("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler  TextFrameSelected;

        /// <summary>
        /// The OnTextFrameSelected method fires the <b>TextFrameSelected</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.TextFrameEventArgs object that contains the event data.</param>
        protected virtual void OnTextFrameSelected(TextFrameEventArgs e) { if (TextFrameSelected != null) TextFrameSelected(this, e); }

        /// <summary>
        /// The TextFrameDeselected event occurs when the user deselects a text frame.
        /// </summary>
		[LocalizedDescription("EVENT_TEXTFRAMEDESELECTED"), LocalizedCategory("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler  TextFrameDeselected;

        /// <summary>
        /// The OnTextFrameDeselected method fires the <b>TextFrameDeselected</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.TextFrameEventArgs object that contains the event data.</param>
		protected virtual void OnTextFrameDeselected(TextFrameEventArgs e) { if (TextFrameDeselected != null) TextFrameDeselected(this, e); }

        /// <summary>
        /// The TextFrameAppearanceChanged event occurs when the appearance of a text frame has been changed.
        /// </summary>
		[LocalizedDescription("EVENT_TEXTFRAMEAPPEARANCECHANGED"), LocalizedCategory("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler  TextFrameAppearanceChanged;

        /// <summary>
        /// The OnTextFrameAppearanceChanged method fires the <b>TextFrameAppearanceChanged</b> event.
        /// </summary>
        /// <param name="e">A NorvoZo.TextFrameEventArgs object that contains the event data.</param>
		protected virtual void OnTextFrameAppearanceChanged(TextFrameEventArgs e) { if (TextFrameAppearanceChanged != null) TextFrameAppearanceChanged(this, e); }
    }
    #endregion

}
