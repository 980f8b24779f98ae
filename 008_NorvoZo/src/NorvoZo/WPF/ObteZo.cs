using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace NorvoZo.WPF
{
	/// <summary>
	/// A control that allows to view and edit rich text documents. The control consists of a Border, a ScrollViewer and a ObteZoDocument 
	/// instance.
	/// </summary>
	[TemplatePart(Name = "TXPART_Border", Type = typeof(System.Windows.Controls.Border))]
	[TemplatePart(Name = "TXPART_ScrollViewer", Type = typeof(System.Windows.Controls.ScrollViewer))]
	[TemplatePart(Name = "TXPART_Document", Type = typeof(ObteZoDocument))]
	[LicenseProvider(typeof(ObteZoLicenseProvider))]
	public partial class ObteZo : Control, IFormattedText, IObteZo, INotifyPropertyChanged, IViewport
	{
		#region " Events "

		#region " SubTextPart Events "

		/// <summary>
		/// Occurs when the specified SubTextPart instance was deleted.
		/// </summary>
		[CategoryName("CAT_SUBTEXTPARTS")]
		public event SubTextPartEventHandler SubTextPartDeleted;
		
		/// <summary>
		/// Every On* method here follows one rule: raise the event only when at least one handler
		/// is attached, with this control as sender. Overrides should call the base method so
		/// attached handlers still run.
		/// </summary>
		protected virtual void OnSubTextPartDeleted(SubTextPartEventArgs e)
		{
			if (this.SubTextPartDeleted != null)
				this.SubTextPartDeleted(this, e);
		}

		/// <summary>
		/// Occurs when the the specified SubTextPart was hit via a mouse click.
		/// </summary>
		[CategoryName("CAT_SUBTEXTPARTS")]
		public event SubTextPartEventHandler SubTextPartClicked;

		/// <summary>
		/// Raised for a single click. A double click raises OnSubTextPartDoubleClicked through its
		/// own method, so handlers that need both must subscribe to both.
		/// </summary>
		protected virtual void OnSubTextPartClicked(SubTextPartEventArgs e)
		{
			if (this.SubTextPartClicked != null)
				this.SubTextPartClicked(this, e);
		}

		/// <summary>
		/// Occurs when the the specified SubTextPart was hit via a double mouse click.
		/// </summary>
		[CategoryName("CAT_SUBTEXTPARTS")]
		public event SubTextPartEventHandler SubTextPartDoubleClicked;

		protected virtual void OnSubTextPartDoubleClicked(SubTextPartEventArgs e)
		{
			if (this.SubTextPartDoubleClicked != null)
				this.SubTextPartDoubleClicked(this, e);
		}

		/// <summary>
		/// Occurs when the cursor enters the specified SubTextPart.
		/// </summary>
		[CategoryName("CAT_SUBTEXTPARTS")]
		public event SubTextPartEventHandler SubTextPartEntered;

		/// <summary>
		/// Entered and Left are separate events. A handler that keeps state per part should
		/// subscribe to both so the state is cleared when the cursor moves away.
		/// </summary>
		protected virtual void OnSubTextPartEntered(SubTextPartEventArgs e)
		{
			if (this.SubTextPartEntered != null)
				this.SubTextPartEntered(this, e);
		}

		/// <summary>
		/// Occurs when the cursor leaves the specified SubTextPart.
		/// </summary>
		[CategoryName("CAT_SUBTEXTPARTS")]
		public event SubTextPartEventHandler SubTextPartLeft;

		protected virtual void OnSubTextPartLeft(SubTextPartEventArgs e)
		{
			if (this.SubTextPartLeft != null)
				this.SubTextPartLeft(this, e);
		}
		#endregion

		#region " Footnote Events "
		/// <summary>
		/// Occurs when the specified Footnote instance was created.
		/// </summary>
		[CategoryName("CAT_FOOTNOTES")]
		public event FootnoteEventHandler FootnoteCreated;

		protected virtual void OnFootnoteCreated(FootnoteEventArgs e)
		{
			if (this.FootnoteCreated != null)
				this.FootnoteCreated(this, e);
		}

		/// <summary>
		/// Occurs when the specified Footnote instance was deleted.
		/// </summary>
		[CategoryName("CAT_FOOTNOTES")]
		public event FootnoteEventHandler FootnoteDeleted;

		protected virtual void OnFootnoteDeleted(FootnoteEventArgs e)
		{
			if (this.FootnoteDeleted != null)
				this.FootnoteDeleted(this, e);
		}

		/// <summary>
		/// Occurs when the cursor enters the specified Footnote's reference mark.
		/// </summary>
		[CategoryName("CAT_FOOTNOTES")]
		public event FootnoteEventHandler FootnoteReferenceMarkEntered;

		/// <summary>
		/// Concerns only the footnote's reference mark in the text, not the footnote body.
		/// </summary>
		protected virtual void OnFootnoteReferenceMarkEntered(FootnoteEventArgs e)
		{
			if (this.FootnoteReferenceMarkEntered != null)
				this.FootnoteReferenceMarkEntered(this, e);
		}

		/// <summary>
		/// Occurs when the cursor leaves the specified Footnote's reference mark.
		/// </summary>
		[CategoryName("CAT_FOOTNOTES")]
		public event FootnoteEventHandler FootnoteReferenceMarkLeft;

		protected virtual void OnFootnoteReferenceMarkLeft(FootnoteEventArgs e)
		{
			if (this.FootnoteReferenceMarkLeft != null)
				this.FootnoteReferenceMarkLeft(this, e);
		}
		#endregion

		#region " EditableRegion Events "
		/// <summary>
		/// Occurs when the cursor enters the specified EditableRegion.
		/// </summary>
		[CategoryName("CAT_SUBTEXTPARTS")]
		public event EditableRegionEventHandler EditableRegionEntered;

		/// <summary>
		/// Editable region events are listed in the same designer category as SubTextPart events.
		/// </summary>
		protected virtual void OnEditableRegionEntered(EditableRegionEventArgs e)
		{
			if (this.EditableRegionEntered != null)
				this.EditableRegionEntered(this, e);
		}

		/// <summary>
		/// Occurs when the cursor left the specified EditableRegion.
		/// </summary>
		[CategoryName("CAT_SUBTEXTPARTS")]
		public event EditableRegionEventHandler EditableRegionLeft;

		protected virtual void OnEditableRegionLeft(EditableRegionEventArgs e)
		{
			if (this.EditableRegionLeft != null)
				this.EditableRegionLeft(this, e);
		}


		/// <summary>
		/// Occurs when the specified EditableRegion instance was created.
		/// </summary>
		[CategoryName("CAT_SUBTEXTPARTS")]
		public event EditableRegionEventHandler EditableRegionCreated;

		/// <summary>
		/// Created and Deleted let a host keep its own list of regions in step with the document.
		/// </summary>
		protected virtual void OnEditableRegionCreated(EditableRegionEventArgs e)
		{
			if (this.EditableRegionCreated != null)
				this.EditableRegionCreated(this, e);
		}

		/// <summary>
		/// Occurs when the specified EditableRegion instance was deleted.
		/// </summary>
		[CategoryName("CAT_SUBTEXTPARTS")]
		public event EditableRegionEventHandler EditableRegionDeleted;

		protected virtual void OnEditableRegionDeleted(EditableRegionEventArgs e)
		{
			if (this.EditableRegionDeleted != null)
				this.EditableRegionDeleted(this, e);
		}
		#endregion

		#region " TrackedChanges Events "
		/// <summary>
		/// Occurs when a document is loaded and TrackedChanges cannot be tracked.
		/// </summary>
		[Category("CAT_SUBTEXTPARTS")]
		public event CannotTrackChangeEventHandler CannotTrackChange;

		/// <summary>
		/// Subclasses that override this must call the base method, or the host is never told and
		/// the user is never asked. The outcome goes back to the caller through e: Cancel is left
		/// as it was unless the user answers Yes.
		/// </summary>
		protected virtual void OnCannotTrackChange(CannotTrackChangeEventArgs e)
		{
			if (this.CannotTrackChange != null)
			{
				// The message is attached only when there are subscribers, so handlers can show or
				// log the same localized text the built-in dialog would use.
				e.SetMessage(Localization.GetString("MSG_CANNOTTRACKCHANGE_TEXT"));
				this.CannotTrackChange(this, e);
			}

			// ask the user if the event was not handled
			if (!e.Handled)
			{
				// This is a modal box on the calling thread, so loading blocks until the user
				// answers. Yes clears Cancel so loading goes on without tracking. No or closing
				// the box leaves Cancel untouched, so the caller's default decides.
				if (MessageBox.Show(Localization.GetString("MSG_CANNOTTRACKCHANGE_TEXT"), Localization.GetString("MSG_CANNOTTRACKCHANGE_CAPTION"),
					MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					e.Cancel = false;
				}
			}
		}

		/// <summary>
		/// Occurs when the TrackedChangeCollection instance changes
		/// </summary>
		[CategoryName("CAT_SUBTEXTPARTS")]
		public event TrackedChangeEventHandler TrackedChangeChanged;
		
		/// <summary>
		/// Raised for changes to the collection as a whole. Creation, deletion and state changes of
		/// single tracked changes each have their own event below.
		/// </summary>
		protected virtual void OnTrackedChangeChanged(TrackedChangeEventArgs e)
		{
			if (this.TrackedChangeChanged != null)
				this.TrackedChangeChanged(this, e);
		}

		/// <summary>
		/// Occurs when a TrackedChange instance is created
		/// </summary>
		[CategoryName("CAT_SUBTEXTPARTS")]
		public event TrackedChangeEventHandler TrackedChangeCreated;

		protected virtual void OnTrackedChangeCreated(TrackedChangeEventArgs e)
		{
			if (this.TrackedChangeCreated != null)
				this.TrackedChangeCreated(this, e);
		}

		/// <summary>
		/// Occurs when a TrackedChange instance is deleted
		/// </summary>
		[CategoryName("CAT_SUBTEXTPARTS")]
		public event TrackedChangeEventHandler TrackedChangeDeleted;

		protected virtual void OnTrackedChangeDeleted(TrackedChangeEventArgs e)
		{
			if (this.TrackedChangeDeleted != null)
				this.TrackedChangeDeleted(this, e);
		}

		/// <summary>
		/// Occurs when a TrackedChange changes its state
		/// </summary>
		[CategoryName("CAT_SUBTEXTPARTS")]
		public event TrackedChangeEventHandler TrackedChangeStateChanged;

		/// <summary>
		/// A state change leaves the TrackedChange in the collection, so TrackedChangeDeleted is
		/// not raised for it.
		/// </summary>
		protected virtual void OnTrackedChangeStateChanged(TrackedChangeEventArgs e)
		{
			if (this.TrackedChangeStateChanged != null)
				this.TrackedChangeStateChanged(this, e);
		}
		#endregion

		#region " Frameset Events "
		/// <summary>
		/// Occurs when clicked on the specified frame
		/// </summary>
		[CategoryName("CAT_FRAMES")]
		public event FrameEventHandler FrameClicked;

		protected virtual void OnFrameClicked(FrameEventArgs e)
		{
			if (this.FrameClicked != null)
				this.FrameClicked(this, e);
		}

		/// <summary>
		/// Occurs when double-clicked on the specified frame.
		/// </summary>
		[CategoryName("CAT_FRAMES")]
		public event FrameEventHandler FrameDoubleClicked;

		protected virtual void OnFrameDoubleClicked(FrameEventArgs e)
		{
			if (this.FrameDoubleClicked != null)
				this.FrameDoubleClicked(this, e);
		}

		/// <summary>
		/// Occurs when the specified frame was moved.
		/// </summary>
		[CategoryName("CAT_FRAMES")]
		public event FrameEventHandler FrameMoved;

		/// <summary>
		/// Moved and Sized are separate events. A host that stores a frame's bounds should handle
		/// both.
		/// </summary>
		protected virtual void OnFrameMoved(FrameEventArgs e)
		{
			if (this.FrameMoved != null)
				this.FrameMoved(this, e);
		}

		/// <summary>
		/// Occurs when the specified frame was sized.
		/// </summary>
		[CategoryName("CAT_FRAMES")]
		public event FrameEventHandler FrameSized;

		protected virtual void OnFrameSized(FrameEventArgs e)
		{
			if (this.FrameSized != null)
				this.FrameSized(this, e);
		}

		/// <summary>
		/// Raised through OnFrameRightClicked. Like the other frame events, it passes the frame in
		/// FrameEventArgs.
		/// </summary>
		[CategoryName("CAT_FRAMES")]
		public event FrameEventHandler FrameRightClicked;

		/// <summary>
		/// A right click is reported here only, separate from FrameClicked.
		/// </summary>
		protected virtual void OnFrameRightClicked(FrameEventArgs e)
		{
			if (this.FrameRightClicked != null)
				this.FrameRightClicked(this, e);
		}

		#endregion
		#endregion
	}
}
