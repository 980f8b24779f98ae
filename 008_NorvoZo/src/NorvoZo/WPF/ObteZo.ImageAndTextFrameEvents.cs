/*
 * Gives the ObteZo control twenty-four public notifications: three for frames, nine for images and
 * twelve for text frames. Each one has its own private delegate field, an event with explicit add
 * and remove accessors that change only that field, and a protected virtual On method that calls
 * the field's handler list. Code inside the control signals an action by calling the matching On
 * method with a prepared argument object. Subscribers then get a callback with the control as
 * sender. No two events share a field, so a handler attached to one event never runs for another.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ᜀ;

namespace NorvoZo.WPF
{
	[TemplatePart(Name = "TXPART_Border", Type = typeof(Border))]
	[TemplatePart(Name = "TXPART_ScrollViewer", Type = typeof(ScrollViewer))]
	[TemplatePart(Name = "TXPART_Document", Type = typeof(ObteZoDocument))]
	public partial class ObteZo : Control, IFormattedText, IObteZo, INotifyPropertyChanged, IViewport
	{
		/// <summary>
		/// Backing delegates for the three frame events use FrameEventHandler. Each stays null
		/// until a handler is added and goes back to null once the last one is removed.
		/// </summary>
		private FrameEventHandler frameSelectedHandler;
		private FrameEventHandler frameDeselectedHandler;
		private FrameEventHandler frameLayoutChangedHandler;
		/// <summary>
		/// Backing delegates for the nine image events. All of them share the ImageEventHandler
		/// signature but hold separate handler lists.
		/// </summary>
		private ImageEventHandler imageClickedHandler;
		private ImageEventHandler imageCreatedHandler;
		private ImageEventHandler imageDeletedHandler;
		private ImageEventHandler imageDoubleClickedHandler;
		private ImageEventHandler imageMovedHandler;
		private ImageEventHandler imageSizedHandler;
		private ImageEventHandler imageRightClickedHandler;
		private ImageEventHandler imageSelectedHandler;
		private ImageEventHandler imageDeselectedHandler;
		/// <summary>
		/// Backing delegates for the twelve text frame events, all typed TextFrameEventHandler.
		/// </summary>
		private TextFrameEventHandler textFrameClickedHandler;
		private TextFrameEventHandler textFrameCreatedHandler;
		private TextFrameEventHandler textFrameDeletedHandler;
		private TextFrameEventHandler textFrameDoubleClickedHandler;
		private TextFrameEventHandler textFrameMovedHandler;
		private TextFrameEventHandler textFrameSizedHandler;
		private TextFrameEventHandler textFrameRightClickedHandler;
		private TextFrameEventHandler textFrameActivatedHandler;
		private TextFrameEventHandler textFrameDeactivatedHandler;
		private TextFrameEventHandler textFrameSelectedHandler;
		private TextFrameEventHandler textFrameDeselectedHandler;
		private TextFrameEventHandler textFrameAppearanceChangedHandler;

		/// <summary>
		/// Tags the event with the "CAT_FRAMES" key. Every event in this group uses the same key,
		/// and the image and text frame groups use their own.
		/// </summary>
		[CategoryName("CAT_FRAMES")]
		public event FrameEventHandler FrameSelected
		{
			// Combines the new handler into the field's list, so adding the same handler twice
			// makes it run twice per raise.
			add { frameSelectedHandler += value; }
			// Takes out the last-added copy of the handler. Removing a handler that was never
			// added leaves the field unchanged and does not throw.
			remove { frameSelectedHandler -= value; }
		}

		/// <summary>
		/// Derived controls can override this to act before or after subscribers run. An override
		/// that skips the base call stops FrameSelected from reaching any handler.
		/// </summary>
		protected virtual void OnFrameSelected(FrameEventArgs e)
		{
			if (frameSelectedHandler != null)
			{
				// The control itself is always passed as sender, so one handler can serve several
				// ObteZo instances by checking the sender. Handlers run synchronously in the
				// order they were added. An exception in one handler stops the ones after it and
				// reaches the caller of OnFrameSelected.
				frameSelectedHandler(this, e);
			}
		}

		[CategoryName("CAT_FRAMES")]
		public event FrameEventHandler FrameDeselected
		{
			add { frameDeselectedHandler += value; }
			remove { frameDeselectedHandler -= value; }
		}

		protected virtual void OnFrameDeselected(FrameEventArgs e)
		{
			// Calling a null delegate would throw a NullReferenceException, so with no subscribers
			// the raise does nothing.
			if (frameDeselectedHandler != null)
			{
				frameDeselectedHandler(this, e);
			}
		}

		[CategoryName("CAT_FRAMES")]
		public event FrameEventHandler FrameLayoutChanged
		{
			add { frameLayoutChangedHandler += value; }
			remove { frameLayoutChangedHandler -= value; }
		}

		/// <summary>
		/// Raises FrameLayoutChanged with the same null guard and the control as sender as the
		/// other frame raisers.
		/// </summary>
		protected virtual void OnFrameLayoutChanged(FrameEventArgs e)
		{
			if (frameLayoutChangedHandler != null)
			{
				frameLayoutChangedHandler(this, e);
			}
		}

		/// <summary>
		/// Image events are tagged "CAT_IMAGES" and carry ImageEventArgs rather than
		/// FrameEventArgs.
		/// </summary>
		[CategoryName("CAT_IMAGES")]
		public event ImageEventHandler ImageClicked
		{
			// The field is the only store for ImageClicked subscribers. If A is added, then B,
			// then A again, a click runs A, B, A, and one remove of A leaves A, B.
			add { imageClickedHandler += value; }
			remove { imageClickedHandler -= value; }
		}

		/// <summary>
		/// Like every raiser here, this is virtual and protected, so only the control and its
		/// subclasses can fire ImageClicked.
		/// </summary>
		protected virtual void OnImageClicked(ImageEventArgs e)
		{
			if (imageClickedHandler != null)
			{
				// The same e instance goes to every handler in the list in turn, so each handler
				// sees the same argument object.
				imageClickedHandler(this, e);
			}
		}

		[CategoryName("CAT_IMAGES")]
		public event ImageEventHandler ImageCreated
		{
			add { imageCreatedHandler += value; }
			remove { imageCreatedHandler -= value; }
		}

		protected virtual void OnImageCreated(ImageEventArgs e)
		{
			if (imageCreatedHandler != null)
			{
				imageCreatedHandler(this, e);
			}
		}

		[CategoryName("CAT_IMAGES")]
		public event ImageEventHandler ImageDeleted
		{
			add { imageDeletedHandler += value; }
			remove { imageDeletedHandler -= value; }
		}

		protected virtual void OnImageDeleted(ImageEventArgs e)
		{
			if (imageDeletedHandler != null)
			{
				imageDeletedHandler(this, e);
			}
		}

		[CategoryName("CAT_IMAGES")]
		public event ImageEventHandler ImageDoubleClicked
		{
			add { imageDoubleClickedHandler += value; }
			remove { imageDoubleClickedHandler -= value; }
		}

		protected virtual void OnImageDoubleClicked(ImageEventArgs e)
		{
			if (imageDoubleClickedHandler != null)
			{
				imageDoubleClickedHandler(this, e);
			}
		}

		[CategoryName("CAT_IMAGES")]
		public event ImageEventHandler ImageMoved
		{
			add { imageMovedHandler += value; }
			remove { imageMovedHandler -= value; }
		}

		protected virtual void OnImageMoved(ImageEventArgs e)
		{
			if (imageMovedHandler != null)
			{
				imageMovedHandler(this, e);
			}
		}

		/// <summary>
		/// ImageSized has its own list, separate from ImageMoved, so a handler that needs both
		/// moves and resizes must subscribe to each.
		/// </summary>
		[CategoryName("CAT_IMAGES")]
		public event ImageEventHandler ImageSized
		{
			add { imageSizedHandler += value; }
			remove { imageSizedHandler -= value; }
		}

		protected virtual void OnImageSized(ImageEventArgs e)
		{
			if (imageSizedHandler != null)
			{
				imageSizedHandler(this, e);
			}
		}

		[CategoryName("CAT_IMAGES")]
		public event ImageEventHandler ImageRightClicked
		{
			add { imageRightClickedHandler += value; }
			remove { imageRightClickedHandler -= value; }
		}

		protected virtual void OnImageRightClicked(ImageEventArgs e)
		{
			if (imageRightClickedHandler != null)
			{
				imageRightClickedHandler(this, e);
			}
		}

		[CategoryName("CAT_IMAGES")]
		public event ImageEventHandler ImageSelected
		{
			add { imageSelectedHandler += value; }
			remove { imageSelectedHandler -= value; }
		}

		/// <summary>
		/// Raises ImageSelected. Its subscribers are kept apart from ImageDeselected's, and nothing
		/// here raises one from the other.
		/// </summary>
		protected virtual void OnImageSelected(ImageEventArgs e)
		{
			if (imageSelectedHandler != null)
			{
				imageSelectedHandler(this, e);
			}
		}

		[CategoryName("CAT_IMAGES")]
		public event ImageEventHandler ImageDeselected
		{
			add { imageDeselectedHandler += value; }
			remove { imageDeselectedHandler -= value; }
		}

		protected virtual void OnImageDeselected(ImageEventArgs e)
		{
			if (imageDeselectedHandler != null)
			{
				imageDeselectedHandler(this, e);
			}
		}

		/// <summary>
		/// Text frame events are tagged "CAT_TEXTFRAMES" and carry TextFrameEventArgs.
		/// </summary>
		[CategoryName("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler TextFrameClicked
		{
			// Works the same way as the image and frame accessors: duplicates are kept and each
			// added copy runs once per raise.
			add { textFrameClickedHandler += value; }
			remove { textFrameClickedHandler -= value; }
		}

		protected virtual void OnTextFrameClicked(TextFrameEventArgs e)
		{
			if (textFrameClickedHandler != null)
			{
				textFrameClickedHandler(this, e);
			}
		}

		[CategoryName("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler TextFrameCreated
		{
			add { textFrameCreatedHandler += value; }
			remove { textFrameCreatedHandler -= value; }
		}

		/// <summary>
		/// Raises TextFrameCreated only when at least one handler is attached. Otherwise the call
		/// returns without effect.
		/// </summary>
		protected virtual void OnTextFrameCreated(TextFrameEventArgs e)
		{
			if (textFrameCreatedHandler != null)
			{
				textFrameCreatedHandler(this, e);
			}
		}

		[CategoryName("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler TextFrameDeleted
		{
			add { textFrameDeletedHandler += value; }
			remove { textFrameDeletedHandler -= value; }
		}

		protected virtual void OnTextFrameDeleted(TextFrameEventArgs e)
		{
			if (textFrameDeletedHandler != null)
			{
				textFrameDeletedHandler(this, e);
			}
		}

		[CategoryName("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler TextFrameDoubleClicked
		{
			add { textFrameDoubleClickedHandler += value; }
			remove { textFrameDoubleClickedHandler -= value; }
		}

		protected virtual void OnTextFrameDoubleClicked(TextFrameEventArgs e)
		{
			if (textFrameDoubleClickedHandler != null)
			{
				textFrameDoubleClickedHandler(this, e);
			}
		}

		[CategoryName("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler TextFrameMoved
		{
			add { textFrameMovedHandler += value; }
			remove { textFrameMovedHandler -= value; }
		}

		protected virtual void OnTextFrameMoved(TextFrameEventArgs e)
		{
			if (textFrameMovedHandler != null)
			{
				textFrameMovedHandler(this, e);
			}
		}

		[CategoryName("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler TextFrameSized
		{
			add { textFrameSizedHandler += value; }
			remove { textFrameSizedHandler -= value; }
		}

		protected virtual void OnTextFrameSized(TextFrameEventArgs e)
		{
			if (textFrameSizedHandler != null)
			{
				textFrameSizedHandler(this, e);
			}
		}

		[CategoryName("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler TextFrameRightClicked
		{
			add { textFrameRightClickedHandler += value; }
			remove { textFrameRightClickedHandler -= value; }
		}

		/// <summary>
		/// A derived control that overrides this and does not call the base version keeps
		/// TextFrameRightClicked from reaching subscribers.
		/// </summary>
		protected virtual void OnTextFrameRightClicked(TextFrameEventArgs e)
		{
			if (textFrameRightClickedHandler != null)
			{
				textFrameRightClickedHandler(this, e);
			}
		}

		/// <summary>
		/// Activation has its own field, separate from selection, so TextFrameActivated and
		/// TextFrameSelected are subscribed to and raised independently.
		/// </summary>
		[CategoryName("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler TextFrameActivated
		{
			add { textFrameActivatedHandler += value; }
			remove { textFrameActivatedHandler -= value; }
		}

		protected virtual void OnTextFrameActivated(TextFrameEventArgs e)
		{
			if (textFrameActivatedHandler != null)
			{
				textFrameActivatedHandler(this, e);
			}
		}

		[CategoryName("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler TextFrameDeactivated
		{
			add { textFrameDeactivatedHandler += value; }
			remove { textFrameDeactivatedHandler -= value; }
		}

		/// <summary>
		/// Raises TextFrameDeactivated. The null guard means a deactivation with no listeners does
		/// nothing.
		/// </summary>
		protected virtual void OnTextFrameDeactivated(TextFrameEventArgs e)
		{
			if (textFrameDeactivatedHandler != null)
			{
				textFrameDeactivatedHandler(this, e);
			}
		}

		[CategoryName("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler TextFrameSelected
		{
			add { textFrameSelectedHandler += value; }
			remove { textFrameSelectedHandler -= value; }
		}

		/// <summary>
		/// TextFrameSelected and TextFrameDeselected are raised by separate methods. A handler must
		/// subscribe to both to follow both changes.
		/// </summary>
		protected virtual void OnTextFrameSelected(TextFrameEventArgs e)
		{
			if (textFrameSelectedHandler != null)
			{
				textFrameSelectedHandler(this, e);
			}
		}

		[CategoryName("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler TextFrameDeselected
		{
			add { textFrameDeselectedHandler += value; }
			remove { textFrameDeselectedHandler -= value; }
		}

		protected virtual void OnTextFrameDeselected(TextFrameEventArgs e)
		{
			if (textFrameDeselectedHandler != null)
			{
				textFrameDeselectedHandler(this, e);
			}
		}

		[CategoryName("CAT_TEXTFRAMES")]
		public event TextFrameEventHandler TextFrameAppearanceChanged
		{
			add { textFrameAppearanceChangedHandler += value; }
			remove { textFrameAppearanceChangedHandler -= value; }
		}

		/// <summary>
		/// The last text frame raiser follows the same pattern: check the field for null, then call
		/// every handler with the control as sender.
		/// </summary>
		protected virtual void OnTextFrameAppearanceChanged(TextFrameEventArgs e)
		{
			if (textFrameAppearanceChangedHandler != null)
			{
				textFrameAppearanceChangedHandler(this, e);
			}
		}
	}
}
