/*
 * Exposes the ObteZo control's notifications for hypertext and document links, sub-text parts,
 * editable regions, tracked changes and frames as public events, each paired with a protected
 * virtual raise method. Every event keeps its handlers in its own private delegate field. The add
 * and remove accessors update that field with a lock-free compare-and-swap loop, so subscribers on
 * different threads cannot overwrite each other's changes. Most raise methods read the same field,
 * skip the call when it is null and otherwise invoke the whole chain with this control as sender.
 * OnCannotTrackChange adds extra steps: it sets a message, lets handlers decide, and falls back to
 * a Yes/No message box when no handler marked the event handled.
 */
namespace NorvoZo {
    
    
    /// <summary>
    /// Represents a TX ObteZo instance.
    /// </summary>
    [System.ComponentModel.Designer("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=27.0." +
        "111.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
    public partial class ObteZo : System.Windows.Forms.Control, IFormattedText, IObteZo, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Raised through OnHypertextLinkClicked. The two attributes carry string keys rather than
        /// display text. The accessors below show the pattern that each event in this class repeats
        /// with its own backing field.
        /// </summary>
        [Internal.LocalizedDescription("EVENT_HYPERTEXTLINKCLICKED")]
        [Internal.LocalizedCategory("CAT_FIELDS")]
        public event HypertextLinkEventHandler HypertextLinkClicked {
            // Adds value to the chain without a lock. Delegates are immutable, so Combine builds a
            // new chain from the snapshot. CompareExchange stores that chain only if the field
            // still holds the snapshot; otherwise it returns the newer chain, which becomes the
            // next snapshot. Example: with the field null, threads adding A and B both snapshot
            // null. A's exchange succeeds, B's returns A, so B retries with original A and stores
            // A+B.
            add {
                // The snapshot is read once before the loop. On a retry, the value returned by
                // CompareExchange replaces it, so the field is not read again.
                HypertextLinkEventHandler current = hypertextLinkClicked;
                HypertextLinkEventHandler original;
                do {
                    original = current;
                    // Combine returns System.Delegate, so the cast is needed to fit the typed
                    // field. A null original yields just value, and a null value yields original
                    // unchanged. Adding the same handler twice puts it in the chain twice, so it
                    // runs twice per raise.
                    HypertextLinkEventHandler updated = ((HypertextLinkEventHandler)(System.Delegate.Combine(original, value)));
                    // Returns what the field held before the call, whether or not the swap took
                    // place. The loop condition compares this with original to learn whether
                    // updated was stored.
                    current = System.Threading.Interlocked.CompareExchange(ref hypertextLinkClicked, updated, original);
                }
                while ((current != original));
            }
            // Mirrors add, using Remove instead of Combine. Remove drops the last occurrence of
            // value from the chain, and the result is null when value was the only handler. When
            // value is not in the chain, original comes back unchanged, so the exchange succeeds
            // on the first pass and nothing changes.
            remove {
                HypertextLinkEventHandler current = hypertextLinkClicked;
                HypertextLinkEventHandler original;
                do {
                    original = current;
                    // Remove matches handlers by target and method. A new delegate built from the
                    // same instance method therefore removes an earlier subscription of that
                    // method.
                    HypertextLinkEventHandler updated = ((HypertextLinkEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref hypertextLinkClicked, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises HypertextLinkClicked with this control as sender. Because it is protected
        /// virtual, a derived control can override it to act before or after the handlers. An
        /// override that skips the base call stops every subscriber from being notified.
        /// </summary>
        protected virtual void OnHypertextLinkClicked(HypertextLinkEventArgs e) {
            // With no subscribers the field is null, and invoking it would throw a
            // NullReferenceException, so the raise is skipped.
            if ((hypertextLinkClicked != null)) {
                // Runs the handlers in subscription order on the calling thread. An exception from
                // one handler stops the ones after it and propagates to the caller.
                hypertextLinkClicked(this, e);
            }
        }
        
        /// <summary>
        /// Uses the same accessor pattern as HypertextLinkClicked, backed by documentLinkClicked
        /// and typed as DocumentLinkEventHandler.
        /// </summary>
        [Internal.LocalizedDescription("EVENT_DOCUMENTLINKCLICKED")]
        [Internal.LocalizedCategory("CAT_FIELDS")]
        public event DocumentLinkEventHandler DocumentLinkClicked {
            // Retries until no other add or remove on documentLinkClicked lands between the
            // snapshot and the exchange. With no contention the body runs once.
            add {
                DocumentLinkEventHandler current = documentLinkClicked;
                DocumentLinkEventHandler original;
                do {
                    original = current;
                    DocumentLinkEventHandler updated = ((DocumentLinkEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentLinkClicked, updated, original);
                }
                while ((current != original));
            }
            // Removing a handler that was never added, or passing null, leaves documentLinkClicked
            // as it was.
            remove {
                DocumentLinkEventHandler current = documentLinkClicked;
                DocumentLinkEventHandler original;
                do {
                    original = current;
                    DocumentLinkEventHandler updated = ((DocumentLinkEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref documentLinkClicked, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// The same DocumentLinkEventArgs instance reaches every handler in turn. Any state one
        /// handler changes on e is therefore seen by later handlers and by the caller once this
        /// returns.
        /// </summary>
        protected virtual void OnDocumentLinkClicked(DocumentLinkEventArgs e) {
            if ((documentLinkClicked != null)) {
                documentLinkClicked(this, e);
            }
        }
        
        /// <summary>
        /// First of six events that share SubTextPartEventHandler. Each has its own backing field,
        /// so a handler added here fires only for SubTextPartCreated, even though the same method
        /// could also be attached to the other five.
        /// </summary>
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        [Internal.LocalizedDescription("EVENT_SUBTEXTPARTCREATED")]
        public event SubTextPartEventHandler SubTextPartCreated {
            // The exchange compares only subTextPartCreated. A concurrent change to another
            // event's field, such as subTextPartDeleted, never forces a retry here.
            add {
                SubTextPartEventHandler current = subTextPartCreated;
                SubTextPartEventHandler original;
                do {
                    original = current;
                    SubTextPartEventHandler updated = ((SubTextPartEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref subTextPartCreated, updated, original);
                }
                while ((current != original));
            }
            // Removing a handler while OnSubTextPartCreated is running does not affect that raise.
            // The chain being invoked is an immutable delegate, and the new chain applies only to
            // later raises.
            remove {
                SubTextPartEventHandler current = subTextPartCreated;
                SubTextPartEventHandler original;
                do {
                    original = current;
                    SubTextPartEventHandler updated = ((SubTextPartEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref subTextPartCreated, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises SubTextPartCreated; a derived override can examine e before deciding whether to
        /// call this base method.
        /// </summary>
        protected virtual void OnSubTextPartCreated(SubTextPartEventArgs e) {
            if ((subTextPartCreated != null)) {
                subTextPartCreated(this, e);
            }
        }
        
        /// <summary>
        /// Shares SubTextPartEventHandler with SubTextPartCreated but is backed by
        /// subTextPartDeleted, so the two are subscribed independently.
        /// </summary>
        [Internal.LocalizedDescription("EVENT_SUBTEXTPARTDELETED")]
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        public event SubTextPartEventHandler SubTextPartDeleted {
            // Each pass allocates a new combined delegate. Under contention, the chains built on
            // failed passes are simply discarded.
            add {
                SubTextPartEventHandler current = subTextPartDeleted;
                SubTextPartEventHandler original;
                do {
                    original = current;
                    SubTextPartEventHandler updated = ((SubTextPartEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref subTextPartDeleted, updated, original);
                }
                while ((current != original));
            }
            // After the last handler is removed, subTextPartDeleted becomes null, which is the
            // state the raise method checks for.
            remove {
                SubTextPartEventHandler current = subTextPartDeleted;
                SubTextPartEventHandler original;
                do {
                    original = current;
                    SubTextPartEventHandler updated = ((SubTextPartEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref subTextPartDeleted, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Skipped entirely while subTextPartDeleted is null.
        /// </summary>
        protected virtual void OnSubTextPartDeleted(SubTextPartEventArgs e) {
            if ((subTextPartDeleted != null)) {
                subTextPartDeleted(this, e);
            }
        }
        
        /// <summary>
        /// Raised through OnSubTextPartClicked, from its own field subTextPartClicked.
        /// </summary>
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        [Internal.LocalizedDescription("EVENT_SUBTEXTPARTCLICKED")]
        public event SubTextPartEventHandler SubTextPartClicked {
            // Writes to subTextPartClicked here go through CompareExchange. Two threads
            // subscribing at once therefore both end up in the chain instead of one replacing the
            // other.
            add {
                SubTextPartEventHandler current = subTextPartClicked;
                SubTextPartEventHandler original;
                do {
                    original = current;
                    SubTextPartEventHandler updated = ((SubTextPartEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref subTextPartClicked, updated, original);
                }
                while ((current != original));
            }
            // The same removal loop as the other events. A handler added twice needs two removals
            // before it stops running.
            remove {
                SubTextPartEventHandler current = subTextPartClicked;
                SubTextPartEventHandler original;
                do {
                    original = current;
                    SubTextPartEventHandler updated = ((SubTextPartEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref subTextPartClicked, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// A derived override can read or adjust e before calling this base method, since the same
        /// args object reaches the handlers.
        /// </summary>
        protected virtual void OnSubTextPartClicked(SubTextPartEventArgs e) {
            if ((subTextPartClicked != null)) {
                subTextPartClicked(this, e);
            }
        }
        
        /// <summary>
        /// Separate from SubTextPartClicked. A handler wanting both single and double clicks must
        /// subscribe to each event.
        /// </summary>
        [Internal.LocalizedDescription("EVENT_SUBTEXTPARTDOUBLECLICKED")]
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        public event SubTextPartEventHandler SubTextPartDoubleClicked {
            // Combine appends value after the existing handlers, which fixes the order they run in
            // when the event is raised.
            add {
                SubTextPartEventHandler current = subTextPartDoubleClicked;
                SubTextPartEventHandler original;
                do {
                    original = current;
                    SubTextPartEventHandler updated = ((SubTextPartEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref subTextPartDoubleClicked, updated, original);
                }
                while ((current != original));
            }
            // When value is null, Remove returns original, and the exchange writes back the same
            // chain.
            remove {
                SubTextPartEventHandler current = subTextPartDoubleClicked;
                SubTextPartEventHandler original;
                do {
                    original = current;
                    SubTextPartEventHandler updated = ((SubTextPartEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref subTextPartDoubleClicked, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises SubTextPartDoubleClicked only when at least one handler is attached.
        /// </summary>
        protected virtual void OnSubTextPartDoubleClicked(SubTextPartEventArgs e) {
            if ((subTextPartDoubleClicked != null)) {
                subTextPartDoubleClicked(this, e);
            }
        }
        
        /// <summary>
        /// Paired with SubTextPartLeft below. Both use SubTextPartEventHandler but keep separate
        /// chains.
        /// </summary>
        [Internal.LocalizedDescription("EVENT_SUBTEXTPARTENTERED")]
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        public event SubTextPartEventHandler SubTextPartEntered {
            // Lock-free add on subTextPartEntered. The loop ends only once its own exchange has
            // stored the combined chain.
            add {
                SubTextPartEventHandler current = subTextPartEntered;
                SubTextPartEventHandler original;
                do {
                    original = current;
                    SubTextPartEventHandler updated = ((SubTextPartEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref subTextPartEntered, updated, original);
                }
                while ((current != original));
            }
            // Lock-free remove on subTextPartEntered, following the same snapshot, build and
            // exchange steps as add.
            remove {
                SubTextPartEventHandler current = subTextPartEntered;
                SubTextPartEventHandler original;
                do {
                    original = current;
                    SubTextPartEventHandler updated = ((SubTextPartEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref subTextPartEntered, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// The handlers get this control as sender and the caller's e unchanged.
        /// </summary>
        protected virtual void OnSubTextPartEntered(SubTextPartEventArgs e) {
            if ((subTextPartEntered != null)) {
                subTextPartEntered(this, e);
            }
        }
        
        /// <summary>
        /// Backed by subTextPartLeft and raised through OnSubTextPartLeft.
        /// </summary>
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        [Internal.LocalizedDescription("EVENT_SUBTEXTPARTLEFT")]
        public event SubTextPartEventHandler SubTextPartLeft {
            // If another thread changes subTextPartLeft between the snapshot and the exchange, the
            // returned chain differs from original, and the combine is redone on it.
            add {
                SubTextPartEventHandler current = subTextPartLeft;
                SubTextPartEventHandler original;
                do {
                    original = current;
                    SubTextPartEventHandler updated = ((SubTextPartEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref subTextPartLeft, updated, original);
                }
                while ((current != original));
            }
            // Removing from an empty chain, where the field is null, returns null and leaves the
            // field null.
            remove {
                SubTextPartEventHandler current = subTextPartLeft;
                SubTextPartEventHandler original;
                do {
                    original = current;
                    SubTextPartEventHandler updated = ((SubTextPartEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref subTextPartLeft, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// A handler that throws stops later handlers from running and passes the exception to
        /// whoever raised the event.
        /// </summary>
        protected virtual void OnSubTextPartLeft(SubTextPartEventArgs e) {
            if ((subTextPartLeft != null)) {
                subTextPartLeft(this, e);
            }
        }
        
        /// <summary>
        /// First of four events sharing EditableRegionEventHandler, each with its own backing
        /// field.
        /// </summary>
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        [Internal.LocalizedDescription("EVENT_EDITABLEREGIONENTERED")]
        public event EditableRegionEventHandler EditableRegionEntered {
            // Subscribes value to editableRegionEntered using the same retry-until-stored loop as
            // the other events.
            add {
                EditableRegionEventHandler current = editableRegionEntered;
                EditableRegionEventHandler original;
                do {
                    original = current;
                    EditableRegionEventHandler updated = ((EditableRegionEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref editableRegionEntered, updated, original);
                }
                while ((current != original));
            }
            // Unsubscribes value from editableRegionEntered. If the handler is absent, the chain
            // is left as it was.
            remove {
                EditableRegionEventHandler current = editableRegionEntered;
                EditableRegionEventHandler original;
                do {
                    original = current;
                    EditableRegionEventHandler updated = ((EditableRegionEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref editableRegionEntered, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises EditableRegionEntered; nothing is done when no handler is attached.
        /// </summary>
        protected virtual void OnEditableRegionEntered(EditableRegionEventArgs e) {
            if ((editableRegionEntered != null)) {
                editableRegionEntered(this, e);
            }
        }
        
        /// <summary>
        /// The counterpart of EditableRegionEntered, backed by editableRegionLeft.
        /// </summary>
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        [Internal.LocalizedDescription("EVENT_EDITABLEREGIONLEFT")]
        public event EditableRegionEventHandler EditableRegionLeft {
            // The typed cast keeps only EditableRegionEventHandler chains in editableRegionLeft.
            add {
                EditableRegionEventHandler current = editableRegionLeft;
                EditableRegionEventHandler original;
                do {
                    original = current;
                    EditableRegionEventHandler updated = ((EditableRegionEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref editableRegionLeft, updated, original);
                }
                while ((current != original));
            }
            // A handler subscribed twice is removed once per call, last occurrence first.
            remove {
                EditableRegionEventHandler current = editableRegionLeft;
                EditableRegionEventHandler original;
                do {
                    original = current;
                    EditableRegionEventHandler updated = ((EditableRegionEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref editableRegionLeft, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises EditableRegionLeft with this control as sender.
        /// </summary>
        protected virtual void OnEditableRegionLeft(EditableRegionEventArgs e) {
            if ((editableRegionLeft != null)) {
                editableRegionLeft(this, e);
            }
        }
        
        /// <summary>
        /// Backed by editableRegionCreated; the attribute keys name the description and category
        /// entries for the event.
        /// </summary>
        [Internal.LocalizedDescription("EVENT_EDITABLEREGIONCREATED")]
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        public event EditableRegionEventHandler EditableRegionCreated {
            // Concurrent adds on editableRegionCreated each retry until their own chain is stored,
            // so none is lost.
            add {
                EditableRegionEventHandler current = editableRegionCreated;
                EditableRegionEventHandler original;
                do {
                    original = current;
                    EditableRegionEventHandler updated = ((EditableRegionEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref editableRegionCreated, updated, original);
                }
                while ((current != original));
            }
            // When the removed handler was the only one, the field goes back to null.
            remove {
                EditableRegionEventHandler current = editableRegionCreated;
                EditableRegionEventHandler original;
                do {
                    original = current;
                    EditableRegionEventHandler updated = ((EditableRegionEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref editableRegionCreated, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises EditableRegionCreated only when a handler is attached.
        /// </summary>
        protected virtual void OnEditableRegionCreated(EditableRegionEventArgs e) {
            if ((editableRegionCreated != null)) {
                editableRegionCreated(this, e);
            }
        }
        
        /// <summary>
        /// The last of the EditableRegionEventHandler events, backed by editableRegionDeleted.
        /// </summary>
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        [Internal.LocalizedDescription("EVENT_EDITABLEREGIONDELETED")]
        public event EditableRegionEventHandler EditableRegionDeleted {
            // The snapshot and CompareExchange read the same field, editableRegionDeleted. Mixing
            // in a different field would let updates to one event overwrite another.
            add {
                EditableRegionEventHandler current = editableRegionDeleted;
                EditableRegionEventHandler original;
                do {
                    original = current;
                    EditableRegionEventHandler updated = ((EditableRegionEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref editableRegionDeleted, updated, original);
                }
                while ((current != original));
            }
            // Removal uses the same loop, so add and remove racing on this event still end in a
            // consistent chain.
            remove {
                EditableRegionEventHandler current = editableRegionDeleted;
                EditableRegionEventHandler original;
                do {
                    original = current;
                    EditableRegionEventHandler updated = ((EditableRegionEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref editableRegionDeleted, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises EditableRegionDeleted, passing e through unchanged.
        /// </summary>
        protected virtual void OnEditableRegionDeleted(EditableRegionEventArgs e) {
            if ((editableRegionDeleted != null)) {
                editableRegionDeleted(this, e);
            }
        }
        
        /// <summary>
        /// The only event in this class whose raise method does more than call its handlers; see
        /// OnCannotTrackChange.
        /// </summary>
        [Internal.LocalizedDescription("EVENT_CANNOTTRACKCHANGE")]
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        public event CannotTrackChangeEventHandler CannotTrackChange {
            // Standard lock-free add on cannotTrackChange. Having any subscriber also changes how
            // OnCannotTrackChange treats the message.
            add {
                CannotTrackChangeEventHandler current = cannotTrackChange;
                CannotTrackChangeEventHandler original;
                do {
                    original = current;
                    CannotTrackChangeEventHandler updated = ((CannotTrackChangeEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref cannotTrackChange, updated, original);
                }
                while ((current != original));
            }
            // Once the last handler is removed, cannotTrackChange is null again.
            // OnCannotTrackChange then skips setting the message and goes straight to the Handled
            // check.
            remove {
                CannotTrackChangeEventHandler current = cannotTrackChange;
                CannotTrackChangeEventHandler original;
                do {
                    original = current;
                    CannotTrackChangeEventHandler updated = ((CannotTrackChangeEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref cannotTrackChange, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Lets handlers or the user settle e.Cancel. Answering Yes in the dialog sets Cancel to
        /// false, and No leaves Cancel at whatever value e held. Example: no subscribers and
        /// Handled false on entry; the user picks No, so Cancel keeps the value the caller gave it.
        /// </summary>
        protected virtual void OnCannotTrackChange(CannotTrackChangeEventArgs e) {
            if ((cannotTrackChange != null)) {
                // The message is set only when handlers exist. With none, e keeps whatever message
                // it came with, though the dialog reads its text from resources directly.
                e.SetMessage(resources.GetString("MSG_CANNOTTRACKCHANGE_TEXT"));
                cannotTrackChange(this, e);
            }
            // Handled false covers both the no-subscriber case and handlers that left it unset. A
            // handler that sets Handled to true suppresses the dialog, and the Cancel value it set
            // stands.
            if ((e.Handled == false)) {
                // The box is modal and owned by this control, so it blocks the calling thread
                // until the user answers. Both the text and the caption are looked up in resources
                // on each call.
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(this, resources.GetString("MSG_CANNOTTRACKCHANGE_TEXT"), resources.GetString("MSG_CANNOTTRACKCHANGE_CAPTION"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                // Only a Yes answer changes e. A No answer returns without touching Cancel.
                if ((result == System.Windows.Forms.DialogResult.Yes)) {
                    // This is the only write to Cancel in this method, and it always writes false.
                    e.Cancel = false;
                }
            }
        }
        
        /// <summary>
        /// First of four events sharing TrackedChangeEventHandler, each with its own backing field
        /// and raise method.
        /// </summary>
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        [Internal.LocalizedDescription("EVENT_TRACKEDCHANGECHANGED")]
        public event TrackedChangeEventHandler TrackedChangeChanged {
            // Lock-free add on trackedChangeChanged. Adding null leaves the chain as it was.
            add {
                TrackedChangeEventHandler current = trackedChangeChanged;
                TrackedChangeEventHandler original;
                do {
                    original = current;
                    TrackedChangeEventHandler updated = ((TrackedChangeEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref trackedChangeChanged, updated, original);
                }
                while ((current != original));
            }
            // Lock-free remove on trackedChangeChanged, following the same retry logic as add.
            remove {
                TrackedChangeEventHandler current = trackedChangeChanged;
                TrackedChangeEventHandler original;
                do {
                    original = current;
                    TrackedChangeEventHandler updated = ((TrackedChangeEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref trackedChangeChanged, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises TrackedChangeChanged with this control as sender.
        /// </summary>
        protected virtual void OnTrackedChangeChanged(TrackedChangeEventArgs e) {
            if ((trackedChangeChanged != null)) {
                trackedChangeChanged(this, e);
            }
        }
        
        /// <summary>
        /// Backed by trackedChangeCreated and separate from TrackedChangeChanged, although both
        /// take TrackedChangeEventHandler.
        /// </summary>
        [Internal.LocalizedDescription("EVENT_TRACKEDCHANGECREATED")]
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        public event TrackedChangeEventHandler TrackedChangeCreated {
            // Each retry starts from the chain CompareExchange returned, not from a fresh read of
            // the field.
            add {
                TrackedChangeEventHandler current = trackedChangeCreated;
                TrackedChangeEventHandler original;
                do {
                    original = current;
                    TrackedChangeEventHandler updated = ((TrackedChangeEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref trackedChangeCreated, updated, original);
                }
                while ((current != original));
            }
            // A handler that was never added leaves trackedChangeCreated unchanged.
            remove {
                TrackedChangeEventHandler current = trackedChangeCreated;
                TrackedChangeEventHandler original;
                do {
                    original = current;
                    TrackedChangeEventHandler updated = ((TrackedChangeEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref trackedChangeCreated, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises TrackedChangeCreated only when the chain is non-null.
        /// </summary>
        protected virtual void OnTrackedChangeCreated(TrackedChangeEventArgs e) {
            if ((trackedChangeCreated != null)) {
                trackedChangeCreated(this, e);
            }
        }
        
        /// <summary>
        /// Backed by trackedChangeDeleted and raised through OnTrackedChangeDeleted.
        /// </summary>
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        [Internal.LocalizedDescription("EVENT_TRACKEDCHANGEDELETED")]
        public event TrackedChangeEventHandler TrackedChangeDeleted {
            // A handler attached twice to trackedChangeDeleted runs twice per raise.
            add {
                TrackedChangeEventHandler current = trackedChangeDeleted;
                TrackedChangeEventHandler original;
                do {
                    original = current;
                    TrackedChangeEventHandler updated = ((TrackedChangeEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref trackedChangeDeleted, updated, original);
                }
                while ((current != original));
            }
            // Unsubscribes value from trackedChangeDeleted with the same compare-and-swap loop.
            remove {
                TrackedChangeEventHandler current = trackedChangeDeleted;
                TrackedChangeEventHandler original;
                do {
                    original = current;
                    TrackedChangeEventHandler updated = ((TrackedChangeEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref trackedChangeDeleted, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// The caller's e goes unchanged to each handler.
        /// </summary>
        protected virtual void OnTrackedChangeDeleted(TrackedChangeEventArgs e) {
            if ((trackedChangeDeleted != null)) {
                trackedChangeDeleted(this, e);
            }
        }
        
        /// <summary>
        /// Backed by trackedChangeStateChanged, the last of the TrackedChangeEventHandler events.
        /// </summary>
        [Internal.LocalizedDescription("EVENT_TRACKEDCHANGESTATECHANGED")]
        [Internal.LocalizedCategory("CAT_SUBTEXTPARTS")]
        public event TrackedChangeEventHandler TrackedChangeStateChanged {
            // Contention on this field only repeats the combine. The loop cannot exit without
            // storing the chain it built.
            add {
                TrackedChangeEventHandler current = trackedChangeStateChanged;
                TrackedChangeEventHandler original;
                do {
                    original = current;
                    TrackedChangeEventHandler updated = ((TrackedChangeEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref trackedChangeStateChanged, updated, original);
                }
                while ((current != original));
            }
            // A removal racing with an add on this field still ends with both operations applied.
            remove {
                TrackedChangeEventHandler current = trackedChangeStateChanged;
                TrackedChangeEventHandler original;
                do {
                    original = current;
                    TrackedChangeEventHandler updated = ((TrackedChangeEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref trackedChangeStateChanged, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises TrackedChangeStateChanged; with no subscribers nothing happens.
        /// </summary>
        protected virtual void OnTrackedChangeStateChanged(TrackedChangeEventArgs e) {
            if ((trackedChangeStateChanged != null)) {
                trackedChangeStateChanged(this, e);
            }
        }
        
        /// <summary>
        /// First of eight events sharing FrameEventHandler, each kept in its own field so frame
        /// notifications can be subscribed one by one.
        /// </summary>
        [Internal.LocalizedDescription("EVENT_FRAMECLICKED")]
        [Internal.LocalizedCategory("CAT_FRAMES")]
        public event FrameEventHandler FrameClicked {
            // Adds value to frameClicked with the same snapshot, combine and exchange loop used
            // throughout this class.
            add {
                FrameEventHandler current = frameClicked;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameClicked, updated, original);
                }
                while ((current != original));
            }
            // Removes value from frameClicked; the field becomes null when no handler remains.
            remove {
                FrameEventHandler current = frameClicked;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameClicked, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises FrameClicked with this control as sender.
        /// </summary>
        protected virtual void OnFrameClicked(FrameEventArgs e) {
            if ((frameClicked != null)) {
                frameClicked(this, e);
            }
        }
        
        /// <summary>
        /// Separate from FrameClicked; each needs its own subscription.
        /// </summary>
        [Internal.LocalizedDescription("EVENT_FRAMEDOUBLECLICKED")]
        [Internal.LocalizedCategory("CAT_FRAMES")]
        public event FrameEventHandler FrameDoubleClicked {
            // Combine places value after any handlers already on frameDoubleClicked.
            add {
                FrameEventHandler current = frameDoubleClicked;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameDoubleClicked, updated, original);
                }
                while ((current != original));
            }
            // A handler that is not subscribed leaves frameDoubleClicked unchanged.
            remove {
                FrameEventHandler current = frameDoubleClicked;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameDoubleClicked, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises FrameDoubleClicked only when a handler is attached.
        /// </summary>
        protected virtual void OnFrameDoubleClicked(FrameEventArgs e) {
            if ((frameDoubleClicked != null)) {
                frameDoubleClicked(this, e);
            }
        }
        
        /// <summary>
        /// Backed by frameMoved and raised through OnFrameMoved.
        /// </summary>
        [Internal.LocalizedDescription("EVENT_FRAMEMOVED")]
        [Internal.LocalizedCategory("CAT_FRAMES")]
        public event FrameEventHandler FrameMoved {
            // The lock-free add keeps concurrent subscriptions to frameMoved from dropping each
            // other.
            add {
                FrameEventHandler current = frameMoved;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameMoved, updated, original);
                }
                while ((current != original));
            }
            // Removes the last occurrence of value from frameMoved.
            remove {
                FrameEventHandler current = frameMoved;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameMoved, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Handlers run in subscription order; an exception stops the rest.
        /// </summary>
        protected virtual void OnFrameMoved(FrameEventArgs e) {
            if ((frameMoved != null)) {
                frameMoved(this, e);
            }
        }
        
        /// <summary>
        /// Backed by frameSized, independent of FrameMoved.
        /// </summary>
        [Internal.LocalizedDescription("EVENT_FRAMESIZED")]
        [Internal.LocalizedCategory("CAT_FRAMES")]
        public event FrameEventHandler FrameSized {
            // Subscribes value to frameSized through the same compare-and-swap loop.
            add {
                FrameEventHandler current = frameSized;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameSized, updated, original);
                }
                while ((current != original));
            }
            // Unsubscribes value from frameSized; null or unknown handlers change nothing.
            remove {
                FrameEventHandler current = frameSized;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameSized, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises FrameSized with the caller's e.
        /// </summary>
        protected virtual void OnFrameSized(FrameEventArgs e) {
            if ((frameSized != null)) {
                frameSized(this, e);
            }
        }
        
        /// <summary>
        /// Backed by frameRightClicked and separate from the left-click FrameClicked event.
        /// </summary>
        [Internal.LocalizedDescription("EVENT_FRAMERIGHTCLICKED")]
        [Internal.LocalizedCategory("CAT_FRAMES")]
        public event FrameEventHandler FrameRightClicked {
            // Retries the combine whenever frameRightClicked changed after the snapshot.
            add {
                FrameEventHandler current = frameRightClicked;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameRightClicked, updated, original);
                }
                while ((current != original));
            }
            // Removal from frameRightClicked follows the same retry logic as add.
            remove {
                FrameEventHandler current = frameRightClicked;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameRightClicked, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises FrameRightClicked only when the chain is non-null.
        /// </summary>
        protected virtual void OnFrameRightClicked(FrameEventArgs e) {
            if ((frameRightClicked != null)) {
                frameRightClicked(this, e);
            }
        }
        
        /// <summary>
        /// Paired with FrameDeselected below; each has its own chain.
        /// </summary>
        [Internal.LocalizedCategory("CAT_FRAMES")]
        [Internal.LocalizedDescription("EVENT_FRAMESELECTED")]
        public event FrameEventHandler FrameSelected {
            // Lock-free add on frameSelected.
            add {
                FrameEventHandler current = frameSelected;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameSelected, updated, original);
                }
                while ((current != original));
            }
            // Lock-free remove on frameSelected; after the last handler goes, the field is null.
            remove {
                FrameEventHandler current = frameSelected;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameSelected, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises FrameSelected with this control as sender.
        /// </summary>
        protected virtual void OnFrameSelected(FrameEventArgs e) {
            if ((frameSelected != null)) {
                frameSelected(this, e);
            }
        }
        
        /// <summary>
        /// The counterpart of FrameSelected, backed by frameDeselected.
        /// </summary>
        [Internal.LocalizedCategory("CAT_FRAMES")]
        [Internal.LocalizedDescription("EVENT_FRAMEDESELECTED")]
        public event FrameEventHandler FrameDeselected {
            // The typed cast keeps frameDeselected holding only FrameEventHandler chains.
            add {
                FrameEventHandler current = frameDeselected;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameDeselected, updated, original);
                }
                while ((current != original));
            }
            // Removing a handler added twice needs two calls before it stops running.
            remove {
                FrameEventHandler current = frameDeselected;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameDeselected, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises FrameDeselected; skipped when no handler is attached.
        /// </summary>
        protected virtual void OnFrameDeselected(FrameEventArgs e) {
            if ((frameDeselected != null)) {
                frameDeselected(this, e);
            }
        }
        
        /// <summary>
        /// The last frame event, backed by frameLayoutChanged.
        /// </summary>
        [Internal.LocalizedCategory("CAT_FRAMES")]
        [Internal.LocalizedDescription("EVENT_FRAMELAYOUTCHANGED")]
        public event FrameEventHandler FrameLayoutChanged {
            // Adds value to frameLayoutChanged without a lock, retrying if another thread changed
            // the field first.
            add {
                FrameEventHandler current = frameLayoutChanged;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameLayoutChanged, updated, original);
                }
                while ((current != original));
            }
            // Removes value from frameLayoutChanged by the same retry loop.
            remove {
                FrameEventHandler current = frameLayoutChanged;
                FrameEventHandler original;
                do {
                    original = current;
                    FrameEventHandler updated = ((FrameEventHandler)(System.Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(ref frameLayoutChanged, updated, original);
                }
                while ((current != original));
            }
        }
        
        /// <summary>
        /// Raises FrameLayoutChanged. As with the other raise methods, an override that skips the
        /// base call silences every subscriber.
        /// </summary>
        protected virtual void OnFrameLayoutChanged(FrameEventArgs e) {
            if ((frameLayoutChanged != null)) {
                frameLayoutChanged(this, e);
            }
        }
    }
}
