/*
 * Publishes notifications for text fields, form fields, hypertext and document links, document
 * targets, tables of contents, comments and sub-text parts to outside subscribers. Each event
 * keeps its subscribers in its own private delegate field. Its add and remove accessors replace
 * that field through a lock-free compare-and-swap loop, so concurrent subscriptions from several
 * threads are not lost. A matching protected virtual On method invokes the current list, with this
 * control as sender and the caller's argument object. A handler sees only the raises made after
 * its add accessor has returned.
 */
namespace NorvoZo.WPF
{
    using ᜀ;
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using NorvoZo;

    [TemplatePart(Name="TXPART_Border", Type=typeof(Border))]
    [TemplatePart(Name="TXPART_ScrollViewer", Type=typeof(ScrollViewer))]
    [TemplatePart(Name="TXPART_Document", Type=typeof(ObteZoDocument))]
    public partial class ObteZo : Control, IFormattedText, IObteZo, INotifyPropertyChanged, IViewport
    {
        /// <summary>
        /// Raises the text-field-deleted notification from textFieldDeletedHandler. When at least
        /// one handler is attached, the whole invocation list runs synchronously on the calling
        /// thread with this control as sender. With no handlers it does nothing. Because it is
        /// protected virtual, a subclass can run code before or after the handlers, or suppress
        /// them entirely by overriding it without calling the base method.
        /// </summary>
        protected virtual void OnTextFieldDeleted(TextFieldEventArgs e)
        {
            // The null check is what turns a raise with no subscribers into a no-op; invoking a
            // null delegate would throw NullReferenceException.
            if (this.textFieldDeletedHandler != null)
            {
                // Handlers run in the order they were added. If one throws, the handlers after it
                // are skipped and the exception propagates to whoever called this method.
                this.textFieldDeletedHandler(this, e);
            }
        }

        /// <summary>
        /// Tags the event with the CAT_FIELDS category key, the same key used by the other
        /// text-field, form-field and link events in this part of the class.
        /// </summary>
        [CategoryName("CAT_FIELDS")]
        public event TextFieldEventHandler TextFieldChanged
        {
            // Subscribes value without taking a lock. The loop snapshots the handler field, builds
            // a new combined delegate, and publishes it with CompareExchange only if no other
            // thread has replaced the field in the meantime; otherwise it retries from the newer
            // value. Delegates are immutable, so a raise that already read the old list is not
            // disturbed by the new one being built.
            add
            {
                // This is the first snapshot. Later passes of the loop reuse the value
                // CompareExchange returned instead of reading the field again.
                TextFieldEventHandler textFieldChanged = this.textFieldChangedHandler;
                // Trace starting from list [A]: threads adding B and C both snapshot [A]. The
                // first stores [A,B]. The second thread's exchange finds [A,B], fails, and on its
                // next pass combines [A,B] with C to store [A,B,C]. Without the retry, C's write
                // would overwrite [A,B] and B would silently stop receiving events.
                while (true)
                {
                    // current is both the base the new list is built from and the value the field
                    // must still hold for the write to succeed.
                    TextFieldEventHandler current = textFieldChanged;
                    // Delegate.Combine returns a new delegate with value appended. Combining onto
                    // a null list yields value alone, and a null value leaves current unchanged.
                    // Adding the same handler twice puts it in the list twice, so it then runs
                    // twice per raise.
                    TextFieldEventHandler updated = (TextFieldEventHandler) Delegate.Combine(current, value);
                    // Stores updated only if the field still holds current, and in every case
                    // returns what the field held just before the call. That returned value
                    // becomes the snapshot for a retry.
                    textFieldChanged = Interlocked.CompareExchange<TextFieldEventHandler>(ref this.textFieldChangedHandler, updated, current);
                    // A match means nothing changed between the snapshot and the write, so updated
                    // is now the stored list.
                    if (textFieldChanged == current)
                    {
                        // This is the only exit from the loop; a failed exchange always goes round
                        // again, so the accessor returns once it wins a pass without interference.
                        return;
                    }
                }
            }
            // Unsubscribes value using the same snapshot, rebuild and compare-and-swap loop as
            // add, so a removal racing an addition loses neither change.
            remove
            {
                // Same starting snapshot as in add; a stale read here is harmless, because the
                // exchange rejects it and supplies the fresh value.
                TextFieldEventHandler textFieldChanged = this.textFieldChangedHandler;
                while (true)
                {
                    TextFieldEventHandler current = textFieldChanged;
                    // Delegate.Remove drops the last occurrence of value's invocation list: from
                    // [A,B,A], removing A leaves [A,B]. If value is not in the list, the result is
                    // current unchanged. Removing the only handler gives null, which the raiser
                    // treats as having no subscribers.
                    TextFieldEventHandler updated = (TextFieldEventHandler) Delegate.Remove(current, value);
                    // An unchanged result is still written back. The exchange compares against the
                    // snapshot as usual, so the loop ends the same way whether or not anything was
                    // removed.
                    textFieldChanged = Interlocked.CompareExchange<TextFieldEventHandler>(ref this.textFieldChangedHandler, updated, current);
                    if (textFieldChanged == current)
                    {
                        // The return happens only once the reduced list has been published against
                        // an unchanged snapshot.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Delivers a change notification to the TextFieldChanged subscribers, with this control as
        /// sender and e passed through untouched.
        /// </summary>
        protected virtual void OnTextFieldChanged(TextFieldEventArgs e)
        {
            // No subscribers means no call and no allocation.
            if (this.textFieldChangedHandler != null)
            {
                // Handlers run one after another on this thread; a slow handler delays the caller
                // of this method.
                this.textFieldChangedHandler(this, e);
            }
        }

        /// <summary>
        /// Same CAT_FIELDS key as TextFieldChanged; the accessors below repeat its lock-free
        /// pattern on textFieldEnteredHandler.
        /// </summary>
        [CategoryName("CAT_FIELDS")]
        public event TextFieldEventHandler TextFieldEntered
        {
            // Appends value through the compare-and-swap retry loop. Each pass works on the value
            // CompareExchange last reported, so a concurrent add or remove on this event is folded
            // in rather than overwritten.
            add
            {
                TextFieldEventHandler textFieldEntered = this.textFieldEnteredHandler;
                while (true)
                {
                    TextFieldEventHandler current = textFieldEntered;
                    TextFieldEventHandler updated = (TextFieldEventHandler) Delegate.Combine(current, value);
                    // A failed exchange returns the list another thread stored, for example [X,Y]
                    // when the snapshot was [X]; that list becomes current on the next pass.
                    textFieldEntered = Interlocked.CompareExchange<TextFieldEventHandler>(ref this.textFieldEnteredHandler, updated, current);
                    if (textFieldEntered == current)
                    {
                        return;
                    }
                }
            }
            // Removes value. If value was never added, Remove returns the snapshot itself and the
            // exchange simply writes it back.
            remove
            {
                TextFieldEventHandler textFieldEntered = this.textFieldEnteredHandler;
                while (true)
                {
                    TextFieldEventHandler current = textFieldEntered;
                    // Again the value returned by the exchange, not a fresh read of the field,
                    // feeds the next pass.
                    TextFieldEventHandler updated = (TextFieldEventHandler) Delegate.Remove(current, value);
                    textFieldEntered = Interlocked.CompareExchange<TextFieldEventHandler>(ref this.textFieldEnteredHandler, updated, current);
                    if (textFieldEntered == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises TextFieldEntered with this control as sender; nothing happens when no handler is
        /// attached.
        /// </summary>
        protected virtual void OnTextFieldEntered(TextFieldEventArgs e)
        {
            if (this.textFieldEnteredHandler != null)
            {
                // The same e instance goes to every handler in turn, so any change a handler makes
                // to it is visible to the later handlers and to the caller.
                this.textFieldEnteredHandler(this, e);
            }
        }

        /// <summary>
        /// Tags TextFieldLeft with CAT_FIELDS; its subscribers live in textFieldLeftHandler,
        /// separate from the Entered list.
        /// </summary>
        [CategoryName("CAT_FIELDS")]
        public event TextFieldEventHandler TextFieldLeft
        {
            // Lock-free subscribe with the same steps as the other add accessors: snapshot,
            // combine, compare-and-swap, retry on mismatch.
            add
            {
                TextFieldEventHandler textFieldLeft = this.textFieldLeftHandler;
                while (true)
                {
                    TextFieldEventHandler current = textFieldLeft;
                    TextFieldEventHandler updated = (TextFieldEventHandler) Delegate.Combine(current, value);
                    // This exchange is the only write to the field in the accessor. A plain
                    // assignment here could let two concurrent subscribers overwrite each other.
                    textFieldLeft = Interlocked.CompareExchange<TextFieldEventHandler>(ref this.textFieldLeftHandler, updated, current);
                    if (textFieldLeft == current)
                    {
                        return;
                    }
                }
            }
            // Lock-free unsubscribe. On a mismatch it recomputes Remove against the newer list
            // rather than reusing the stale result.
            remove
            {
                TextFieldEventHandler textFieldLeft = this.textFieldLeftHandler;
                while (true)
                {
                    TextFieldEventHandler current = textFieldLeft;
                    // Removing from an empty (null) list returns null, so unsubscribing before any
                    // subscription does no harm.
                    TextFieldEventHandler updated = (TextFieldEventHandler) Delegate.Remove(current, value);
                    textFieldLeft = Interlocked.CompareExchange<TextFieldEventHandler>(ref this.textFieldLeftHandler, updated, current);
                    if (textFieldLeft == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises TextFieldLeft synchronously on the calling thread. A subclass override that skips
        /// the base call keeps every subscriber from hearing of it.
        /// </summary>
        protected virtual void OnTextFieldLeft(TextFieldEventArgs e)
        {
            if (this.textFieldLeftHandler != null)
            {
                this.textFieldLeftHandler(this, e);
            }
        }

        /// <summary>
        /// CAT_FIELDS key again. This event and the following form-field events use their own
        /// delegate types, each with a matching argument class.
        /// </summary>
        [CategoryName("CAT_FIELDS")]
        public event FormFieldEventHandler FormFieldSettingsChanged
        {
            // Subscribe loop for formFieldSettingsChangedHandler. The cast back to
            // FormFieldEventHandler is needed because Delegate.Combine returns the base Delegate
            // type.
            add
            {
                FormFieldEventHandler formFieldSettingsChanged = this.formFieldSettingsChangedHandler;
                while (true)
                {
                    FormFieldEventHandler current = formFieldSettingsChanged;
                    FormFieldEventHandler updated = (FormFieldEventHandler) Delegate.Combine(current, value);
                    // The generic CompareExchange keeps the field strongly typed, so the returned
                    // value needs no cast.
                    formFieldSettingsChanged = Interlocked.CompareExchange<FormFieldEventHandler>(ref this.formFieldSettingsChangedHandler, updated, current);
                    if (formFieldSettingsChanged == current)
                    {
                        return;
                    }
                }
            }
            // Unsubscribe loop. The cast after Delegate.Remove mirrors the one after Combine, and
            // a null result casts to null without error.
            remove
            {
                FormFieldEventHandler formFieldSettingsChanged = this.formFieldSettingsChangedHandler;
                while (true)
                {
                    FormFieldEventHandler current = formFieldSettingsChanged;
                    FormFieldEventHandler updated = (FormFieldEventHandler) Delegate.Remove(current, value);
                    formFieldSettingsChanged = Interlocked.CompareExchange<FormFieldEventHandler>(ref this.formFieldSettingsChangedHandler, updated, current);
                    if (formFieldSettingsChanged == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises FormFieldSettingsChanged with a FormFieldEventArgs; when there are no handlers,
        /// no call is made.
        /// </summary>
        protected virtual void OnFormFieldSettingsChanged(FormFieldEventArgs e)
        {
            if (this.formFieldSettingsChangedHandler != null)
            {
                this.formFieldSettingsChangedHandler(this, e);
            }
        }

        /// <summary>
        /// Check-state event for form fields, grouped under CAT_FIELDS and carried by
        /// CheckFormFieldEventHandler.
        /// </summary>
        [CategoryName("CAT_FIELDS")]
        public event CheckFormFieldEventHandler FormFieldCheckChanged
        {
            // Same compare-and-swap add. Contention only costs extra passes, each building one new
            // delegate, and never blocks the caller.
            add
            {
                CheckFormFieldEventHandler formFieldCheckChanged = this.formFieldCheckChangedHandler;
                while (true)
                {
                    CheckFormFieldEventHandler current = formFieldCheckChanged;
                    CheckFormFieldEventHandler updated = (CheckFormFieldEventHandler) Delegate.Combine(current, value);
                    // A lost race here discards only the freshly built delegate; the stored list
                    // is never partly updated.
                    formFieldCheckChanged = Interlocked.CompareExchange<CheckFormFieldEventHandler>(ref this.formFieldCheckChangedHandler, updated, current);
                    if (formFieldCheckChanged == current)
                    {
                        return;
                    }
                }
            }
            // Same compare-and-swap remove, applied to formFieldCheckChangedHandler.
            remove
            {
                CheckFormFieldEventHandler formFieldCheckChanged = this.formFieldCheckChangedHandler;
                while (true)
                {
                    CheckFormFieldEventHandler current = formFieldCheckChanged;
                    CheckFormFieldEventHandler updated = (CheckFormFieldEventHandler) Delegate.Remove(current, value);
                    // Succeeds only if the field still holds the list the removal was computed
                    // from.
                    formFieldCheckChanged = Interlocked.CompareExchange<CheckFormFieldEventHandler>(ref this.formFieldCheckChangedHandler, updated, current);
                    if (formFieldCheckChanged == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises FormFieldCheckChanged. Handlers receive CheckFormFieldEventArgs, not the base
        /// form-field argument type.
        /// </summary>
        protected virtual void OnFormFieldCheckChanged(CheckFormFieldEventArgs e)
        {
            if (this.formFieldCheckChangedHandler != null)
            {
                this.formFieldCheckChangedHandler(this, e);
            }
        }

        /// <summary>
        /// Date-change event for form fields under CAT_FIELDS, using DateFormFieldEventHandler.
        /// </summary>
        [CategoryName("CAT_FIELDS")]
        public event DateFormFieldEventHandler FormFieldDateChanged
        {
            // Subscribe. A null value leaves the list as it was after Combine, yet one exchange
            // still runs before the accessor returns.
            add
            {
                DateFormFieldEventHandler formFieldDateChanged = this.formFieldDateChangedHandler;
                while (true)
                {
                    DateFormFieldEventHandler current = formFieldDateChanged;
                    DateFormFieldEventHandler updated = (DateFormFieldEventHandler) Delegate.Combine(current, value);
                    formFieldDateChanged = Interlocked.CompareExchange<DateFormFieldEventHandler>(ref this.formFieldDateChangedHandler, updated, current);
                    if (formFieldDateChanged == current)
                    {
                        return;
                    }
                }
            }
            // Unsubscribe. Each call removes one occurrence, so a handler added twice must be
            // removed twice before it stops running.
            remove
            {
                DateFormFieldEventHandler formFieldDateChanged = this.formFieldDateChangedHandler;
                while (true)
                {
                    DateFormFieldEventHandler current = formFieldDateChanged;
                    DateFormFieldEventHandler updated = (DateFormFieldEventHandler) Delegate.Remove(current, value);
                    formFieldDateChanged = Interlocked.CompareExchange<DateFormFieldEventHandler>(ref this.formFieldDateChangedHandler, updated, current);
                    if (formFieldDateChanged == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises FormFieldDateChanged with DateFormFieldEventArgs and this control as sender.
        /// </summary>
        protected virtual void OnFormFieldDateChanged(DateFormFieldEventArgs e)
        {
            if (this.formFieldDateChangedHandler != null)
            {
                this.formFieldDateChangedHandler(this, e);
            }
        }

        /// <summary>
        /// Selection-change event for form fields under CAT_FIELDS, using
        /// SelectionFormFieldEventHandler.
        /// </summary>
        [CategoryName("CAT_FIELDS")]
        public event SelectionFormFieldEventHandler FormFieldSelectionChanged
        {
            // Lock-free subscribe into formFieldSelectionChangedHandler; the loop exits only after
            // its own combined list has been stored.
            add
            {
                SelectionFormFieldEventHandler formFieldSelectionChanged = this.formFieldSelectionChangedHandler;
                while (true)
                {
                    SelectionFormFieldEventHandler current = formFieldSelectionChanged;
                    SelectionFormFieldEventHandler updated = (SelectionFormFieldEventHandler) Delegate.Combine(current, value);
                    // Compares against the snapshot current, not against the newly built list.
                    formFieldSelectionChanged = Interlocked.CompareExchange<SelectionFormFieldEventHandler>(ref this.formFieldSelectionChangedHandler, updated, current);
                    if (formFieldSelectionChanged == current)
                    {
                        return;
                    }
                }
            }
            // Lock-free unsubscribe. If two threads remove different handlers at once, the second
            // retries on the first one's result, so both removals take effect.
            remove
            {
                SelectionFormFieldEventHandler formFieldSelectionChanged = this.formFieldSelectionChangedHandler;
                while (true)
                {
                    SelectionFormFieldEventHandler current = formFieldSelectionChanged;
                    SelectionFormFieldEventHandler updated = (SelectionFormFieldEventHandler) Delegate.Remove(current, value);
                    formFieldSelectionChanged = Interlocked.CompareExchange<SelectionFormFieldEventHandler>(ref this.formFieldSelectionChangedHandler, updated, current);
                    if (formFieldSelectionChanged == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises FormFieldSelectionChanged synchronously; an exception from a handler propagates
        /// out of this method.
        /// </summary>
        protected virtual void OnFormFieldSelectionChanged(SelectionFormFieldEventArgs e)
        {
            if (this.formFieldSelectionChangedHandler != null)
            {
                this.formFieldSelectionChangedHandler(this, e);
            }
        }

        /// <summary>
        /// Text-change event for form fields under CAT_FIELDS, using TextFormFieldEventHandler,
        /// separate from the TextFieldChanged event above.
        /// </summary>
        [CategoryName("CAT_FIELDS")]
        public event TextFormFieldEventHandler FormFieldTextChanged
        {
            // Subscribe via the snapshot, combine and compare-and-swap loop on
            // formFieldTextChangedHandler.
            add
            {
                TextFormFieldEventHandler formFieldTextChanged = this.formFieldTextChangedHandler;
                while (true)
                {
                    TextFormFieldEventHandler current = formFieldTextChanged;
                    TextFormFieldEventHandler updated = (TextFormFieldEventHandler) Delegate.Combine(current, value);
                    formFieldTextChanged = Interlocked.CompareExchange<TextFormFieldEventHandler>(ref this.formFieldTextChangedHandler, updated, current);
                    if (formFieldTextChanged == current)
                    {
                        return;
                    }
                }
            }
            // Unsubscribe via the same loop. Delegate.Remove matches handlers by target and
            // method, so an equivalent new delegate for the same method removes the earlier one.
            remove
            {
                TextFormFieldEventHandler formFieldTextChanged = this.formFieldTextChangedHandler;
                while (true)
                {
                    TextFormFieldEventHandler current = formFieldTextChanged;
                    TextFormFieldEventHandler updated = (TextFormFieldEventHandler) Delegate.Remove(current, value);
                    formFieldTextChanged = Interlocked.CompareExchange<TextFormFieldEventHandler>(ref this.formFieldTextChangedHandler, updated, current);
                    if (formFieldTextChanged == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises FormFieldTextChanged with TextFormFieldEventArgs; it does nothing if the list is
        /// null.
        /// </summary>
        protected virtual void OnFormFieldTextChanged(TextFormFieldEventArgs e)
        {
            if (this.formFieldTextChangedHandler != null)
            {
                this.formFieldTextChangedHandler(this, e);
            }
        }

        /// <summary>
        /// Link-click event grouped with the field events under CAT_FIELDS, delivering
        /// HypertextLinkEventArgs.
        /// </summary>
        [CategoryName("CAT_FIELDS")]
        public event HypertextLinkEventHandler HypertextLinkClicked
        {
            // Lock-free subscribe for hypertextLinkClickedHandler, following the same retry rules
            // as every add accessor here.
            add
            {
                HypertextLinkEventHandler hypertextLinkClicked = this.hypertextLinkClickedHandler;
                while (true)
                {
                    HypertextLinkEventHandler current = hypertextLinkClicked;
                    HypertextLinkEventHandler updated = (HypertextLinkEventHandler) Delegate.Combine(current, value);
                    // The cast is needed because Combine is typed on the base Delegate class.
                    hypertextLinkClicked = Interlocked.CompareExchange<HypertextLinkEventHandler>(ref this.hypertextLinkClickedHandler, updated, current);
                    if (hypertextLinkClicked == current)
                    {
                        return;
                    }
                }
            }
            // Lock-free unsubscribe. A handler that removes itself while a raise is running still
            // completes that raise, because the raise holds the older immutable list.
            remove
            {
                HypertextLinkEventHandler hypertextLinkClicked = this.hypertextLinkClickedHandler;
                while (true)
                {
                    HypertextLinkEventHandler current = hypertextLinkClicked;
                    HypertextLinkEventHandler updated = (HypertextLinkEventHandler) Delegate.Remove(current, value);
                    hypertextLinkClicked = Interlocked.CompareExchange<HypertextLinkEventHandler>(ref this.hypertextLinkClickedHandler, updated, current);
                    if (hypertextLinkClicked == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises HypertextLinkClicked with this control as sender.
        /// </summary>
        protected virtual void OnHypertextLinkClicked(HypertextLinkEventArgs e)
        {
            if (this.hypertextLinkClickedHandler != null)
            {
                this.hypertextLinkClickedHandler(this, e);
            }
        }

        /// <summary>
        /// Document-link click event, also under CAT_FIELDS, with its own DocumentLinkEventHandler
        /// type and handler field.
        /// </summary>
        [CategoryName("CAT_FIELDS")]
        public event DocumentLinkEventHandler DocumentLinkClicked
        {
            // Subscribe loop for documentLinkClickedHandler; it is independent of the hypertext
            // link list, so a handler must be added to each event separately.
            add
            {
                DocumentLinkEventHandler documentLinkClicked = this.documentLinkClickedHandler;
                while (true)
                {
                    DocumentLinkEventHandler current = documentLinkClicked;
                    DocumentLinkEventHandler updated = (DocumentLinkEventHandler) Delegate.Combine(current, value);
                    documentLinkClicked = Interlocked.CompareExchange<DocumentLinkEventHandler>(ref this.documentLinkClickedHandler, updated, current);
                    if (documentLinkClicked == current)
                    {
                        return;
                    }
                }
            }
            // Unsubscribe loop; it leaves null once the last handler is removed.
            remove
            {
                DocumentLinkEventHandler documentLinkClicked = this.documentLinkClickedHandler;
                while (true)
                {
                    DocumentLinkEventHandler current = documentLinkClicked;
                    DocumentLinkEventHandler updated = (DocumentLinkEventHandler) Delegate.Remove(current, value);
                    documentLinkClicked = Interlocked.CompareExchange<DocumentLinkEventHandler>(ref this.documentLinkClickedHandler, updated, current);
                    if (documentLinkClicked == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises DocumentLinkClicked; the null check skips the call when nobody is listening.
        /// </summary>
        protected virtual void OnDocumentLinkClicked(DocumentLinkEventArgs e)
        {
            if (this.documentLinkClickedHandler != null)
            {
                this.documentLinkClickedHandler(this, e);
            }
        }

        /// <summary>
        /// Creation event for document targets, grouped under the CAT_DOCUMENTTARGETS key.
        /// </summary>
        [CategoryName("CAT_DOCUMENTTARGETS")]
        public event DocumentTargetEventHandler DocumentTargetCreated
        {
            // Subscribe loop for documentTargetCreatedHandler. Created and Deleted share
            // DocumentTargetEventHandler but keep separate fields, so subscribing to one does not
            // subscribe to the other.
            add
            {
                DocumentTargetEventHandler documentTargetCreated = this.documentTargetCreatedHandler;
                while (true)
                {
                    DocumentTargetEventHandler current = documentTargetCreated;
                    DocumentTargetEventHandler updated = (DocumentTargetEventHandler) Delegate.Combine(current, value);
                    // The swap publishes the whole new list at once; a concurrent raise sees
                    // either the old list or the new one, never a mix.
                    documentTargetCreated = Interlocked.CompareExchange<DocumentTargetEventHandler>(ref this.documentTargetCreatedHandler, updated, current);
                    if (documentTargetCreated == current)
                    {
                        return;
                    }
                }
            }
            // Unsubscribe loop with the same retry on a changed field.
            remove
            {
                DocumentTargetEventHandler documentTargetCreated = this.documentTargetCreatedHandler;
                while (true)
                {
                    DocumentTargetEventHandler current = documentTargetCreated;
                    DocumentTargetEventHandler updated = (DocumentTargetEventHandler) Delegate.Remove(current, value);
                    documentTargetCreated = Interlocked.CompareExchange<DocumentTargetEventHandler>(ref this.documentTargetCreatedHandler, updated, current);
                    if (documentTargetCreated == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises DocumentTargetCreated with DocumentTargetEventArgs.
        /// </summary>
        protected virtual void OnDocumentTargetCreated(DocumentTargetEventArgs e)
        {
            if (this.documentTargetCreatedHandler != null)
            {
                this.documentTargetCreatedHandler(this, e);
            }
        }

        /// <summary>
        /// Deletion counterpart of DocumentTargetCreated, also under CAT_DOCUMENTTARGETS.
        /// </summary>
        [CategoryName("CAT_DOCUMENTTARGETS")]
        public event DocumentTargetEventHandler DocumentTargetDeleted
        {
            // Compare-and-swap subscribe into documentTargetDeletedHandler.
            add
            {
                DocumentTargetEventHandler documentTargetDeleted = this.documentTargetDeletedHandler;
                while (true)
                {
                    DocumentTargetEventHandler current = documentTargetDeleted;
                    DocumentTargetEventHandler updated = (DocumentTargetEventHandler) Delegate.Combine(current, value);
                    documentTargetDeleted = Interlocked.CompareExchange<DocumentTargetEventHandler>(ref this.documentTargetDeletedHandler, updated, current);
                    if (documentTargetDeleted == current)
                    {
                        return;
                    }
                }
            }
            // Compare-and-swap unsubscribe; removing a handler that belongs to the Created event
            // has no effect on this list.
            remove
            {
                DocumentTargetEventHandler documentTargetDeleted = this.documentTargetDeletedHandler;
                while (true)
                {
                    DocumentTargetEventHandler current = documentTargetDeleted;
                    DocumentTargetEventHandler updated = (DocumentTargetEventHandler) Delegate.Remove(current, value);
                    documentTargetDeleted = Interlocked.CompareExchange<DocumentTargetEventHandler>(ref this.documentTargetDeletedHandler, updated, current);
                    if (documentTargetDeleted == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises DocumentTargetDeleted synchronously on the caller's thread.
        /// </summary>
        protected virtual void OnDocumentTargetDeleted(DocumentTargetEventArgs e)
        {
            if (this.documentTargetDeletedHandler != null)
            {
                this.documentTargetDeletedHandler(this, e);
            }
        }

        /// <summary>
        /// Table-of-contents creation event, grouped under CAT_TOC; the four table-of-contents
        /// events share TableOfContentsEventHandler.
        /// </summary>
        [CategoryName("CAT_TOC")]
        public event TableOfContentsEventHandler TableOfContentsCreated
        {
            // Subscribe loop for tableOfContentsCreatedHandler.
            add
            {
                TableOfContentsEventHandler tableOfContentsCreated = this.tableOfContentsCreatedHandler;
                while (true)
                {
                    TableOfContentsEventHandler current = tableOfContentsCreated;
                    TableOfContentsEventHandler updated = (TableOfContentsEventHandler) Delegate.Combine(current, value);
                    // Returns the field's previous value whether or not the swap happened, which
                    // is what lets the loop continue without another read.
                    tableOfContentsCreated = Interlocked.CompareExchange<TableOfContentsEventHandler>(ref this.tableOfContentsCreatedHandler, updated, current);
                    if (tableOfContentsCreated == current)
                    {
                        return;
                    }
                }
            }
            // Unsubscribe loop for tableOfContentsCreatedHandler.
            remove
            {
                TableOfContentsEventHandler tableOfContentsCreated = this.tableOfContentsCreatedHandler;
                while (true)
                {
                    TableOfContentsEventHandler current = tableOfContentsCreated;
                    TableOfContentsEventHandler updated = (TableOfContentsEventHandler) Delegate.Remove(current, value);
                    tableOfContentsCreated = Interlocked.CompareExchange<TableOfContentsEventHandler>(ref this.tableOfContentsCreatedHandler, updated, current);
                    if (tableOfContentsCreated == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises TableOfContentsCreated with TableOfContentsEventArgs and this control as sender.
        /// </summary>
        protected virtual void OnTableOfContentsCreated(TableOfContentsEventArgs e)
        {
            if (this.tableOfContentsCreatedHandler != null)
            {
                this.tableOfContentsCreatedHandler(this, e);
            }
        }

        /// <summary>
        /// Table-of-contents deletion event under CAT_TOC, kept in its own field.
        /// </summary>
        [CategoryName("CAT_TOC")]
        public event TableOfContentsEventHandler TableOfContentsDeleted
        {
            // Lock-free subscribe to tableOfContentsDeletedHandler.
            add
            {
                TableOfContentsEventHandler tableOfContentsDeleted = this.tableOfContentsDeletedHandler;
                while (true)
                {
                    TableOfContentsEventHandler current = tableOfContentsDeleted;
                    TableOfContentsEventHandler updated = (TableOfContentsEventHandler) Delegate.Combine(current, value);
                    tableOfContentsDeleted = Interlocked.CompareExchange<TableOfContentsEventHandler>(ref this.tableOfContentsDeletedHandler, updated, current);
                    if (tableOfContentsDeleted == current)
                    {
                        return;
                    }
                }
            }
            // Lock-free unsubscribe from tableOfContentsDeletedHandler.
            remove
            {
                TableOfContentsEventHandler tableOfContentsDeleted = this.tableOfContentsDeletedHandler;
                while (true)
                {
                    TableOfContentsEventHandler current = tableOfContentsDeleted;
                    TableOfContentsEventHandler updated = (TableOfContentsEventHandler) Delegate.Remove(current, value);
                    tableOfContentsDeleted = Interlocked.CompareExchange<TableOfContentsEventHandler>(ref this.tableOfContentsDeletedHandler, updated, current);
                    if (tableOfContentsDeleted == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises TableOfContentsDeleted; with no handlers attached it returns immediately.
        /// </summary>
        protected virtual void OnTableOfContentsDeleted(TableOfContentsEventArgs e)
        {
            if (this.tableOfContentsDeletedHandler != null)
            {
                this.tableOfContentsDeletedHandler(this, e);
            }
        }

        /// <summary>
        /// Event for entering a table of contents, under CAT_TOC, paired with TableOfContentsLeft.
        /// </summary>
        [CategoryName("CAT_TOC")]
        public event TableOfContentsEventHandler TableOfContentsEntered
        {
            // Subscribe via compare-and-swap on tableOfContentsEnteredHandler.
            add
            {
                TableOfContentsEventHandler tableOfContentsEntered = this.tableOfContentsEnteredHandler;
                while (true)
                {
                    TableOfContentsEventHandler current = tableOfContentsEntered;
                    TableOfContentsEventHandler updated = (TableOfContentsEventHandler) Delegate.Combine(current, value);
                    tableOfContentsEntered = Interlocked.CompareExchange<TableOfContentsEventHandler>(ref this.tableOfContentsEnteredHandler, updated, current);
                    if (tableOfContentsEntered == current)
                    {
                        return;
                    }
                }
            }
            // Unsubscribe via compare-and-swap on tableOfContentsEnteredHandler.
            remove
            {
                TableOfContentsEventHandler tableOfContentsEntered = this.tableOfContentsEnteredHandler;
                while (true)
                {
                    TableOfContentsEventHandler current = tableOfContentsEntered;
                    TableOfContentsEventHandler updated = (TableOfContentsEventHandler) Delegate.Remove(current, value);
                    tableOfContentsEntered = Interlocked.CompareExchange<TableOfContentsEventHandler>(ref this.tableOfContentsEnteredHandler, updated, current);
                    if (tableOfContentsEntered == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises TableOfContentsEntered; each handler gets the same e instance.
        /// </summary>
        protected virtual void OnTableOfContentsEntered(TableOfContentsEventArgs e)
        {
            if (this.tableOfContentsEnteredHandler != null)
            {
                this.tableOfContentsEnteredHandler(this, e);
            }
        }

        /// <summary>
        /// Event for leaving a table of contents, under CAT_TOC.
        /// </summary>
        [CategoryName("CAT_TOC")]
        public event TableOfContentsEventHandler TableOfContentsLeft
        {
            // Subscribe loop for tableOfContentsLeftHandler.
            add
            {
                TableOfContentsEventHandler tableOfContentsLeft = this.tableOfContentsLeftHandler;
                while (true)
                {
                    TableOfContentsEventHandler current = tableOfContentsLeft;
                    TableOfContentsEventHandler updated = (TableOfContentsEventHandler) Delegate.Combine(current, value);
                    tableOfContentsLeft = Interlocked.CompareExchange<TableOfContentsEventHandler>(ref this.tableOfContentsLeftHandler, updated, current);
                    if (tableOfContentsLeft == current)
                    {
                        return;
                    }
                }
            }
            // Unsubscribe loop for tableOfContentsLeftHandler.
            remove
            {
                TableOfContentsEventHandler tableOfContentsLeft = this.tableOfContentsLeftHandler;
                while (true)
                {
                    TableOfContentsEventHandler current = tableOfContentsLeft;
                    TableOfContentsEventHandler updated = (TableOfContentsEventHandler) Delegate.Remove(current, value);
                    tableOfContentsLeft = Interlocked.CompareExchange<TableOfContentsEventHandler>(ref this.tableOfContentsLeftHandler, updated, current);
                    if (tableOfContentsLeft == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises TableOfContentsLeft synchronously, in subscription order.
        /// </summary>
        protected virtual void OnTableOfContentsLeft(TableOfContentsEventArgs e)
        {
            if (this.tableOfContentsLeftHandler != null)
            {
                this.tableOfContentsLeftHandler(this, e);
            }
        }

        /// <summary>
        /// Comment creation event, grouped under CAT_SUBTEXTPARTS. The comment events below all use
        /// CommentEventHandler, each with its own field.
        /// </summary>
        [CategoryName("CAT_SUBTEXTPARTS")]
        public event CommentEventHandler CommentCreated
        {
            // Compare-and-swap subscribe into commentCreatedHandler.
            add
            {
                CommentEventHandler commentCreated = this.commentCreatedHandler;
                while (true)
                {
                    CommentEventHandler current = commentCreated;
                    CommentEventHandler updated = (CommentEventHandler) Delegate.Combine(current, value);
                    // A mismatch hands back the list another thread stored, and the next pass
                    // appends value to that list.
                    commentCreated = Interlocked.CompareExchange<CommentEventHandler>(ref this.commentCreatedHandler, updated, current);
                    if (commentCreated == current)
                    {
                        return;
                    }
                }
            }
            // Compare-and-swap unsubscribe from commentCreatedHandler.
            remove
            {
                CommentEventHandler commentCreated = this.commentCreatedHandler;
                while (true)
                {
                    CommentEventHandler current = commentCreated;
                    CommentEventHandler updated = (CommentEventHandler) Delegate.Remove(current, value);
                    commentCreated = Interlocked.CompareExchange<CommentEventHandler>(ref this.commentCreatedHandler, updated, current);
                    if (commentCreated == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises CommentCreated with CommentEventArgs.
        /// </summary>
        protected virtual void OnCommentCreated(CommentEventArgs e)
        {
            if (this.commentCreatedHandler != null)
            {
                this.commentCreatedHandler(this, e);
            }
        }

        /// <summary>
        /// Comment deletion event under CAT_SUBTEXTPARTS.
        /// </summary>
        [CategoryName("CAT_SUBTEXTPARTS")]
        public event CommentEventHandler CommentDeleted
        {
            // Lock-free subscribe to commentDeletedHandler.
            add
            {
                CommentEventHandler commentDeleted = this.commentDeletedHandler;
                while (true)
                {
                    CommentEventHandler current = commentDeleted;
                    CommentEventHandler updated = (CommentEventHandler) Delegate.Combine(current, value);
                    commentDeleted = Interlocked.CompareExchange<CommentEventHandler>(ref this.commentDeletedHandler, updated, current);
                    if (commentDeleted == current)
                    {
                        return;
                    }
                }
            }
            // Lock-free unsubscribe from commentDeletedHandler.
            remove
            {
                CommentEventHandler commentDeleted = this.commentDeletedHandler;
                while (true)
                {
                    CommentEventHandler current = commentDeleted;
                    CommentEventHandler updated = (CommentEventHandler) Delegate.Remove(current, value);
                    commentDeleted = Interlocked.CompareExchange<CommentEventHandler>(ref this.commentDeletedHandler, updated, current);
                    if (commentDeleted == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises CommentDeleted; an override can inspect e before the subscribers do by running
        /// its own code before calling the base method.
        /// </summary>
        protected virtual void OnCommentDeleted(CommentEventArgs e)
        {
            if (this.commentDeletedHandler != null)
            {
                this.commentDeletedHandler(this, e);
            }
        }

        /// <summary>
        /// Event for entering commented text, under CAT_SUBTEXTPARTS, paired with
        /// CommentedTextLeft.
        /// </summary>
        [CategoryName("CAT_SUBTEXTPARTS")]
        public event CommentEventHandler CommentedTextEntered
        {
            // Subscribe loop for commentedTextEnteredHandler.
            add
            {
                CommentEventHandler commentedTextEntered = this.commentedTextEnteredHandler;
                while (true)
                {
                    CommentEventHandler current = commentedTextEntered;
                    CommentEventHandler updated = (CommentEventHandler) Delegate.Combine(current, value);
                    commentedTextEntered = Interlocked.CompareExchange<CommentEventHandler>(ref this.commentedTextEnteredHandler, updated, current);
                    if (commentedTextEntered == current)
                    {
                        return;
                    }
                }
            }
            // Unsubscribe loop for commentedTextEnteredHandler.
            remove
            {
                CommentEventHandler commentedTextEntered = this.commentedTextEnteredHandler;
                while (true)
                {
                    CommentEventHandler current = commentedTextEntered;
                    CommentEventHandler updated = (CommentEventHandler) Delegate.Remove(current, value);
                    commentedTextEntered = Interlocked.CompareExchange<CommentEventHandler>(ref this.commentedTextEnteredHandler, updated, current);
                    if (commentedTextEntered == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises CommentedTextEntered with this control as sender.
        /// </summary>
        protected virtual void OnCommentedTextEntered(CommentEventArgs e)
        {
            if (this.commentedTextEnteredHandler != null)
            {
                this.commentedTextEnteredHandler(this, e);
            }
        }

        /// <summary>
        /// Event for leaving commented text, under CAT_SUBTEXTPARTS.
        /// </summary>
        [CategoryName("CAT_SUBTEXTPARTS")]
        public event CommentEventHandler CommentedTextLeft
        {
            // Subscribe loop for commentedTextLeftHandler.
            add
            {
                CommentEventHandler commentedTextLeft = this.commentedTextLeftHandler;
                while (true)
                {
                    CommentEventHandler current = commentedTextLeft;
                    CommentEventHandler updated = (CommentEventHandler) Delegate.Combine(current, value);
                    commentedTextLeft = Interlocked.CompareExchange<CommentEventHandler>(ref this.commentedTextLeftHandler, updated, current);
                    if (commentedTextLeft == current)
                    {
                        return;
                    }
                }
            }
            // Unsubscribe loop for commentedTextLeftHandler.
            remove
            {
                CommentEventHandler commentedTextLeft = this.commentedTextLeftHandler;
                while (true)
                {
                    CommentEventHandler current = commentedTextLeft;
                    CommentEventHandler updated = (CommentEventHandler) Delegate.Remove(current, value);
                    commentedTextLeft = Interlocked.CompareExchange<CommentEventHandler>(ref this.commentedTextLeftHandler, updated, current);
                    if (commentedTextLeft == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises CommentedTextLeft; nothing is called while the list is null.
        /// </summary>
        protected virtual void OnCommentedTextLeft(CommentEventArgs e)
        {
            if (this.commentedTextLeftHandler != null)
            {
                this.commentedTextLeftHandler(this, e);
            }
        }

        /// <summary>
        /// Comment change event under CAT_SUBTEXTPARTS, separate from the state-change event that
        /// follows.
        /// </summary>
        [CategoryName("CAT_SUBTEXTPARTS")]
        public event CommentEventHandler CommentChanged
        {
            // Compare-and-swap subscribe into commentChangedHandler.
            add
            {
                CommentEventHandler commentChanged = this.commentChangedHandler;
                while (true)
                {
                    CommentEventHandler current = commentChanged;
                    CommentEventHandler updated = (CommentEventHandler) Delegate.Combine(current, value);
                    commentChanged = Interlocked.CompareExchange<CommentEventHandler>(ref this.commentChangedHandler, updated, current);
                    if (commentChanged == current)
                    {
                        return;
                    }
                }
            }
            // Compare-and-swap unsubscribe from commentChangedHandler.
            remove
            {
                CommentEventHandler commentChanged = this.commentChangedHandler;
                while (true)
                {
                    CommentEventHandler current = commentChanged;
                    CommentEventHandler updated = (CommentEventHandler) Delegate.Remove(current, value);
                    commentChanged = Interlocked.CompareExchange<CommentEventHandler>(ref this.commentChangedHandler, updated, current);
                    if (commentChanged == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises CommentChanged synchronously; a throwing handler stops the rest of the list.
        /// </summary>
        protected virtual void OnCommentChanged(CommentEventArgs e)
        {
            if (this.commentChangedHandler != null)
            {
                this.commentChangedHandler(this, e);
            }
        }

        /// <summary>
        /// Comment state-change event under CAT_SUBTEXTPARTS, with its own handler list.
        /// </summary>
        [CategoryName("CAT_SUBTEXTPARTS")]
        public event CommentEventHandler CommentStateChanged
        {
            // Lock-free subscribe to commentStateChangedHandler.
            add
            {
                CommentEventHandler commentStateChanged = this.commentStateChangedHandler;
                while (true)
                {
                    CommentEventHandler current = commentStateChanged;
                    CommentEventHandler updated = (CommentEventHandler) Delegate.Combine(current, value);
                    commentStateChanged = Interlocked.CompareExchange<CommentEventHandler>(ref this.commentStateChangedHandler, updated, current);
                    if (commentStateChanged == current)
                    {
                        return;
                    }
                }
            }
            // Lock-free unsubscribe from commentStateChangedHandler.
            remove
            {
                CommentEventHandler commentStateChanged = this.commentStateChangedHandler;
                while (true)
                {
                    CommentEventHandler current = commentStateChanged;
                    CommentEventHandler updated = (CommentEventHandler) Delegate.Remove(current, value);
                    commentStateChanged = Interlocked.CompareExchange<CommentEventHandler>(ref this.commentStateChangedHandler, updated, current);
                    if (commentStateChanged == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises CommentStateChanged with CommentEventArgs and this control as sender.
        /// </summary>
        protected virtual void OnCommentStateChanged(CommentEventArgs e)
        {
            if (this.commentStateChangedHandler != null)
            {
                this.commentStateChangedHandler(this, e);
            }
        }

        /// <summary>
        /// Sub-text part creation event under CAT_SUBTEXTPARTS, using SubTextPartEventHandler
        /// rather than the comment delegate type.
        /// </summary>
        [CategoryName("CAT_SUBTEXTPARTS")]
        public event SubTextPartEventHandler SubTextPartCreated
        {
            // Subscribe loop for subTextPartCreatedHandler, with the same snapshot, combine and
            // retry steps as the other events.
            add
            {
                SubTextPartEventHandler subTextPartCreated = this.subTextPartCreatedHandler;
                while (true)
                {
                    SubTextPartEventHandler current = subTextPartCreated;
                    SubTextPartEventHandler updated = (SubTextPartEventHandler) Delegate.Combine(current, value);
                    // On failure the returned list becomes the next snapshot; on success the loop
                    // exits.
                    subTextPartCreated = Interlocked.CompareExchange<SubTextPartEventHandler>(ref this.subTextPartCreatedHandler, updated, current);
                    if (subTextPartCreated == current)
                    {
                        return;
                    }
                }
            }
            // Unsubscribe loop for subTextPartCreatedHandler; the last removal leaves the field
            // null.
            remove
            {
                SubTextPartEventHandler subTextPartCreated = this.subTextPartCreatedHandler;
                while (true)
                {
                    SubTextPartEventHandler current = subTextPartCreated;
                    SubTextPartEventHandler updated = (SubTextPartEventHandler) Delegate.Remove(current, value);
                    subTextPartCreated = Interlocked.CompareExchange<SubTextPartEventHandler>(ref this.subTextPartCreatedHandler, updated, current);
                    if (subTextPartCreated == current)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Raises SubTextPartCreated. Handlers run synchronously in subscription order, and the
        /// method does nothing when none are attached.
        /// </summary>
        protected virtual void OnSubTextPartCreated(SubTextPartEventArgs e)
        {
            if (this.subTextPartCreatedHandler != null)
            {
                this.subTextPartCreatedHandler(this, e);
            }
        }
    }
}
