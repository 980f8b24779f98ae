/*
 * Declares the control's public events for form field changes (check, date, selection, text),
 * document target creation and deletion, table of contents creation, deletion, entry and exit, and
 * comment lifecycle and state changes. Each event has a matching protected virtual On method that
 * raises it, with the control as sender and the caller's event args passed through unchanged.
 * Every raiser follows the same pattern: it checks for subscribers first and does nothing when
 * none are attached.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace NorvoZo;

[Designer("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=30.0.114.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
public partial class ObteZo : Control, IFormattedText, IObteZo, INotifyPropertyChanged
{
	/// <summary>
	/// The EventName and CategoryId string attributes are metadata for the event and do not affect
	/// how the event is raised.
	/// </summary>
	[EventName("EVENT_FORMFIELDCHECKCHANGED")]
	[CategoryId("CAT_FIELDS")]
	public event CheckFormFieldEventHandler FormFieldCheckChanged;

	/// <summary>
	/// Because this method is virtual, a subclass can override it to react first. If the override
	/// does not call the base method, attached handlers are never invoked.
	/// </summary>
	protected virtual void OnFormFieldCheckChanged(CheckFormFieldEventArgs e)
	{
		// With no subscribers the event field is null, and invoking it would throw
		// NullReferenceException, so the check turns the raise into a no-op.
		if (FormFieldCheckChanged != null)
		{
			// A multicast delegate calls handlers in subscription order, and all of them receive
			// the same args object.
			FormFieldCheckChanged(this, e);
		}
	}

	[EventName("EVENT_FORMFIELDDATECHANGED")]
	[CategoryId("CAT_FIELDS")]
	public event DateFormFieldEventHandler FormFieldDateChanged;

	protected virtual void OnFormFieldDateChanged(DateFormFieldEventArgs e)
	{
		if (FormFieldDateChanged != null)
		{
			FormFieldDateChanged(this, e);
		}
	}

	[EventName("EVENT_FORMFIELDSELECTIONCHANGED")]
	[CategoryId("CAT_FIELDS")]
	public event SelectionFormFieldEventHandler FormFieldSelectionChanged;

	protected virtual void OnFormFieldSelectionChanged(SelectionFormFieldEventArgs e)
	{
		if (FormFieldSelectionChanged != null)
		{
			FormFieldSelectionChanged(this, e);
		}
	}

	[EventName("EVENT_FORMFIELDTEXTCHANGED")]
	[CategoryId("CAT_FIELDS")]
	public event TextFormFieldEventHandler FormFieldTextChanged;

	protected virtual void OnFormFieldTextChanged(TextFormFieldEventArgs e)
	{
		if (FormFieldTextChanged != null)
		{
			FormFieldTextChanged(this, e);
		}
	}

	/// <summary>
	/// Creation and deletion share DocumentTargetEventHandler, so a single handler method can be
	/// attached to both events.
	/// </summary>
	[EventName("EVENT_DOCUMENTTARGETCREATED")]
	[CategoryId("CAT_DOCUMENTTARGETS")]
	public event DocumentTargetEventHandler DocumentTargetCreated;

	protected virtual void OnDocumentTargetCreated(DocumentTargetEventArgs e)
	{
		if (DocumentTargetCreated != null)
		{
			DocumentTargetCreated(this, e);
		}
	}

	[EventName("EVENT_DOCUMENTTARGETDELETED")]
	[CategoryId("CAT_DOCUMENTTARGETS")]
	public event DocumentTargetEventHandler DocumentTargetDeleted;

	protected virtual void OnDocumentTargetDeleted(DocumentTargetEventArgs e)
	{
		if (DocumentTargetDeleted != null)
		{
			DocumentTargetDeleted(this, e);
		}
	}

	/// <summary>
	/// All four table of contents events use TableOfContentsEventHandler, so one method can
	/// subscribe to any of them.
	/// </summary>
	[CategoryId("CAT_TOC")]
	[EventName("EVENT_TOCCREATED")]
	public event TableOfContentsEventHandler TableOfContentsCreated;

	protected virtual void OnTableOfContentsCreated(TableOfContentsEventArgs e)
	{
		if (TableOfContentsCreated != null)
		{
			TableOfContentsCreated(this, e);
		}
	}

	[CategoryId("CAT_TOC")]
	[EventName("EVENT_TOCDELETED")]
	public event TableOfContentsEventHandler TableOfContentsDeleted;

	protected virtual void OnTableOfContentsDeleted(TableOfContentsEventArgs e)
	{
		if (TableOfContentsDeleted != null)
		{
			TableOfContentsDeleted(this, e);
		}
	}

	[CategoryId("CAT_TOC")]
	[EventName("EVENT_TOCENTERED")]
	public event TableOfContentsEventHandler TableOfContentsEntered;

	protected virtual void OnTableOfContentsEntered(TableOfContentsEventArgs e)
	{
		if (TableOfContentsEntered != null)
		{
			TableOfContentsEntered(this, e);
		}
	}

	[CategoryId("CAT_TOC")]
	[EventName("EVENT_TOCLEFT")]
	public event TableOfContentsEventHandler TableOfContentsLeft;

	protected virtual void OnTableOfContentsLeft(TableOfContentsEventArgs e)
	{
		if (TableOfContentsLeft != null)
		{
			TableOfContentsLeft(this, e);
		}
	}

	/// <summary>
	/// All six comment events share CommentEventHandler and CommentEventArgs.
	/// </summary>
	[EventName("EVENT_COMMENTCREATED")]
	[CategoryId("CAT_SUBTEXTPARTS")]
	public event CommentEventHandler CommentCreated;

	protected virtual void OnCommentCreated(CommentEventArgs e)
	{
		if (CommentCreated != null)
		{
			CommentCreated(this, e);
		}
	}

	[EventName("EVENT_COMMENTDELETED")]
	[CategoryId("CAT_SUBTEXTPARTS")]
	public event CommentEventHandler CommentDeleted;

	protected virtual void OnCommentDeleted(CommentEventArgs e)
	{
		if (CommentDeleted != null)
		{
			CommentDeleted(this, e);
		}
	}

	/// <summary>
	/// The event is named CommentedTextEntered, while its EventName tag reads EVENT_COMMENTENTERED.
	/// Use the event name when subscribing in code.
	/// </summary>
	[EventName("EVENT_COMMENTENTERED")]
	[CategoryId("CAT_SUBTEXTPARTS")]
	public event CommentEventHandler CommentedTextEntered;

	protected virtual void OnCommentedTextEntered(CommentEventArgs e)
	{
		if (CommentedTextEntered != null)
		{
			CommentedTextEntered(this, e);
		}
	}

	[CategoryId("CAT_SUBTEXTPARTS")]
	[EventName("EVENT_COMMENTLEFT")]
	public event CommentEventHandler CommentedTextLeft;

	protected virtual void OnCommentedTextLeft(CommentEventArgs e)
	{
		if (CommentedTextLeft != null)
		{
			CommentedTextLeft(this, e);
		}
	}

	[CategoryId("CAT_SUBTEXTPARTS")]
	[EventName("EVENT_COMMENTCHANGED")]
	public event CommentEventHandler CommentChanged;

	protected virtual void OnCommentChanged(CommentEventArgs e)
	{
		if (CommentChanged != null)
		{
			CommentChanged(this, e);
		}
	}

	[EventName("EVENT_COMMENTSTATECHANGED")]
	[CategoryId("CAT_SUBTEXTPARTS")]
	public event CommentEventHandler CommentStateChanged;

	/// <summary>
	/// Any change a handler makes to e is visible to later handlers and to the code that raised the
	/// event, because the same instance is passed to every handler.
	/// </summary>
	protected virtual void OnCommentStateChanged(CommentEventArgs e)
	{
		if (CommentStateChanged != null)
		{
			CommentStateChanged(this, e);
		}
	}
}
