/*
 * Keeps a viewer's text control in step with the tracked changes of another text control.
 * Assigning ViewGenerator moves all event subscriptions to the new owner and rebuilds every entry.
 * After that, the owner's create, change, delete and state events reach the entry list one change
 * at a time, while region switches, content resets and document loads rebuild or reselect.
 * LastUsedChangeHashCode records which change the viewer's input position currently marks, with -1
 * meaning none, so the viewer is moved and scrolled only when the current change differs. Clicking
 * a block in the viewer scrolls the owner to that change.
 */
using System;
using System.Drawing;
using NorvoZo;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server.Process.Viewers;
using DialogViewers;

namespace TrackedChangeViews {
	internal class TrackedChangeViewSync {
		private TextViewGenerator OwnerTV;
		private readonly TextViewGenerator txControl;
		private TrackChangesViewer ttipEntries;
		private readonly TrackedChangeEntryList items;
		private int LastUsedChangeHashCode = -1;

		private TrackChangesViewer Viewer {
			set {
				// Detaches from the old viewer before attaching to the new one, so the handler is
				// not attached twice and a replaced viewer stops calling it.
				if (ttipEntries != null)
					ttipEntries.MouseDownEvent -= new EventHandler<HasUI.MouseDownEventArgs>(ttipEntries_MouseDown);
				ttipEntries = value;
				if (ttipEntries != null)
					ttipEntries.MouseDownEvent += new EventHandler<HasUI.MouseDownEventArgs>(ttipEntries_MouseDown);
			}
		}

		#region EventsAndAttributes
		internal TrackedChangeViewSync(TrackChangesViewer viewer) {
			txControl = viewer.TextView;
			Viewer = viewer;
			// The list writes into the viewer's text control, so txControl must be set first;
			// Reset then clears the text and creates the header style.
			items = new TrackedChangeEntryList(txControl);
			Reset();
		}

		private void ttipEntries_MouseDown(object sender, HasUI.MouseDownEventArgs e) {
			if (OwnerTV != null) {
				TextChar clickedChar = txControl.TextChars.GetItem(e.Location, true);
				if (clickedChar != null) {
					// Character numbers are 1-based, text positions 0-based. The end bound is
					// exclusive, so a click on the next entry's first position is not counted.
					int charIndex = clickedChar.Number - 1;
					for (int i = 0; i < items.Count; i++) {
						TrackedChangeEntry entry = items[i];
						if (entry.Position <= charIndex && charIndex < entry.Position + entry.Length) {
							// The entry's list index is mapped to the owner's change numbered i +
							// 1, which relies on the list following the owner's numbering order.
							OwnerTV.TrackedChanges[i + 1].ScrollTo();
							return;
						}
					}
				}
			}
		}

		internal TextViewGenerator ViewGenerator {
			get => OwnerTV;
			set {
				if (OwnerTV != value) {
					// Handlers are removed from the old owner before the swap so its events no
					// longer reach this list.
					if (OwnerTV != null) {
						OwnerTV.TrackedChangeCreated -= new TrackedChangeEventHandler(txControl_ChangeCreated);
						OwnerTV.TrackedChangeChanged -= new TrackedChangeEventHandler(txControl_ChangeChanged);
						OwnerTV.TrackedChangeDeleted -= new TrackedChangeEventHandler(txControl_ChangeDeleted);
						OwnerTV.TrackedChangeStateChanged -= new TrackedChangeEventHandler(txControl_StateChanged);
						OwnerTV.InputPositionChanged -= new EventHandler(OwnerTV_InputPositionChanged);
						OwnerTV.ContentsReset -= new EventHandler(OwnerTV_ContentChanged);
						OwnerTV.DocumentLoaded -= new EventHandler(OwnerTV_ContentChanged);
						OwnerTV.HeaderFooterActivated -= new HeaderFooterEventHandler(OwnerTV_RegionActivated);
						OwnerTV.TextFrameActivated -= new TextFrameEventHandler(OwnerTV_RegionActivated);
						OwnerTV.MainTextActivated -= new EventHandler(OwnerTV_RegionActivated);
					}
					items.ViewGenerator = OwnerTV = value;
					if (OwnerTV != null) {
						txControl.FormattingPrinter = OwnerTV.FormattingPrinter;
						// Entries are rebuilt from the new owner's changes before its events are
						// subscribed; setting null skips this, and the old entries stay in the
						// viewer.
						RebuildEntries();
						OwnerTV.TrackedChangeCreated += new TrackedChangeEventHandler(txControl_ChangeCreated);
						OwnerTV.TrackedChangeChanged += new TrackedChangeEventHandler(txControl_ChangeChanged);
						OwnerTV.TrackedChangeDeleted += new TrackedChangeEventHandler(txControl_ChangeDeleted);
						OwnerTV.TrackedChangeStateChanged += new TrackedChangeEventHandler(txControl_StateChanged);
						OwnerTV.InputPositionChanged += new EventHandler(OwnerTV_InputPositionChanged);
						OwnerTV.ContentsReset += new EventHandler(OwnerTV_ContentChanged);
						OwnerTV.DocumentLoaded += new EventHandler(OwnerTV_ContentChanged);
						OwnerTV.HeaderFooterActivated += new HeaderFooterEventHandler(OwnerTV_RegionActivated);
						OwnerTV.TextFrameActivated += new TextFrameEventHandler(OwnerTV_RegionActivated);
						OwnerTV.MainTextActivated += new EventHandler(OwnerTV_RegionActivated);
					}
				}
			}
		}

		private void OwnerTV_RegionActivated(object sender, EventArgs e) {
			RebuildEntries();
		}

		private void txControl_ChangeCreated(object sender, TrackedChangeEventArgs e) {
			if (txControl != null) {
				items.Add(e.TrackedChange, true);
				UpdateActiveEntry(e.TrackedChange.GetHashCode());
			}
		}

		private void txControl_ChangeChanged(object sender, TrackedChangeEventArgs e) {
			if (txControl != null) {
				txControl.InputPosition.InactiveMarker = false;
				// The viewer is paused only while the entry's content is reloaded, and resumed
				// before the input position moves.
				ttipEntries.IsPaused = true;
				items.UpdateContent(e.TrackedChange);
				ttipEntries.IsPaused = false;
				UpdateActiveEntry(e.TrackedChange.GetHashCode());
			}
		}

		private void txControl_ChangeDeleted(object sender, TrackedChangeEventArgs e) {
			if (txControl != null) {
				items.Remove(e.TrackedChange);
			}
		}

		private void txControl_StateChanged(object sender, TrackedChangeEventArgs e) {
			items.UpdateActivation(e.TrackedChange);
		}
		#endregion

		private void OwnerTV_InputPositionChanged(object sender, EventArgs e) {
			UpdateSelectedEntry();
		}

		private void OwnerTV_ContentChanged(object sender, EventArgs e) {
			// Forgets the marked change, so UpdateSelectedEntry moves and scrolls even when the
			// current change has the same hash as before.
			LastUsedChangeHashCode = -1;
			txControl.InputPosition.InactiveMarker = false;
			UpdateSelectedEntry();
		}

		#region Update views
		internal void RebuildEntries() {
			if (txControl != null) {
				Reset();
				foreach (TrackedChange change in OwnerTV.TrackedChanges)
					items.Add(change, false);
				UpdateSelectedEntry();
			}
		}

		internal void Reset() {
			if (txControl != null) {
				LastUsedChangeHashCode = -1;
				txControl.ResetContents();
				items.Clear();
				CreateStylesheet();
			}
		}

		private void CreateStylesheet() {
			if (txControl != null) {
				// HeaderStyle is the name TrackedChangeEntry gives to header and replaced text; it
				// is created again on every Reset.
				ParagraphStyle newHeaderStyle = new ParagraphStyle("HeaderStyle");
				newHeaderStyle.FontSize = 180;
				newHeaderStyle.ParagraphFormat.LeftIndent = 0;
				newHeaderStyle.ForeColor = Color.FromArgb(0x46, 0x46, 0x46);
				txControl.ParagraphStyles.Add(newHeaderStyle);
			}
		}

		private void UpdateSelectedEntry() {
			if (txControl != null) {
				// Uses the change at the owner's input position, and falls back to GetItem(true)
				// when there is none there.
				TrackedChange curTC = OwnerTV.TrackedChanges.GetItem();
				if (curTC == null)
					curTC = OwnerTV.TrackedChanges.GetItem(true);
				if (curTC != null) {
					int hashCode = curTC.GetHashCode();
					if (hashCode != LastUsedChangeHashCode) {
						UpdateActiveEntry(hashCode);
						txControl.InputPosition.ScrollTo(InputPosition.ScrollPosition.Exact);
					}
				}
				else if (LastUsedChangeHashCode != -1) {
					LastUsedChangeHashCode = -1;
					txControl.InputPosition = new InputPosition(int.MaxValue);
					txControl.InputPosition.ScrollTo(InputPosition.ScrollPosition.Exact);
				}
			}
		}

		private void UpdateActiveEntry(int hashcode) {
			LastUsedChangeHashCode = hashcode;
			TrackedChangeEntry entry;
			items.FindByHash(hashcode, out entry);
			if (entry != null)
				txControl.InputPosition = new InputPosition(entry.Position);
			// The marker is set even when no entry has the hash, and the input position then stays
			// where it was.
			txControl.InputPosition.InactiveMarker = true;
		}
		#endregion
	}
}
