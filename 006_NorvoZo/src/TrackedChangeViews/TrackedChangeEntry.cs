/*
 * Mirrors tracked changes as blocks of text in a separate view control and keeps track of where
 * each block sits in that text. A TrackedChangeEntry copies one change and saves its content to
 * bytes when it is built. It then writes, rewrites or removes its block and returns how many
 * characters the view grew or shrank. TrackedChangeEntryList keeps entries in the order of the
 * changes' numbers. After each edit it adds that character difference to the Position of the later
 * entries, so positions stay usable without searching the text again. Entries are matched to
 * changes by the change's hash code.
 */
using System;
using System.Collections;
using NorvoZo;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server.Process;

namespace TrackedChangeViews {
	/// <summary>
	/// Holds a single item in the list of tracked changes
	/// </summary>
	internal class TrackedChangeEntry {
		internal int Hash => mHashCode;
		internal bool Active {
			get => mActive;
			set {
				// Assigns and tests in one step; only hiding changes anything, and it resets both
				// fields to -1.
				if ((mActive = value) == false) {
					// forget the position in the text when the entry is hidden
					mStart = -1;
					mLength = -1;
				}
			}
		}
		internal int Position {
			get => mStart;
			set => mStart = value;
		}
		internal int Length => mLength;

		private readonly string mUserName;
		private readonly ChangeKind mChangeKind;
		private readonly int mHashCode;
		private byte[] mData;
		private int mLength;
		private readonly DateTime mChangeTime;
		private readonly TextViewGenerator mControl;
		private int mStart = -1;
		/// <summary>
		/// Characters from mStart to where the loaded change content begins, past the header lines;
		/// InsertHeader sets it and ReplaceContent uses it to reach the content without touching
		/// the header.
		/// </summary>
		private int mDisplayOffset = -1;
		private bool mActive = true;

		internal TrackedChangeEntry(TrackedChange TC, TextViewGenerator control) {
			mUserName = TC.UserName;
			mChangeKind = TC.ChangeKind;
			mHashCode = TC.GetHashCode();
			mChangeTime = TC.ChangeTime;
			// The content is saved once here, without embedded objects or encryption settings, and
			// kept so InsertHeader can draw the block again after the entry was hidden.
			TC.Save(out mData,
				BinaryStreamType.InternalUnicodeFormat,
				new SaveSettings { OmittedContent = OmittedContent.EmbeddedObjects | OmittedContent.EncryptionSettings });
			mControl = control;
			mActive = TC.Active;
		}

		/// <summary>
		/// Create the entry in the text view
		/// </summary>
		/// <param name="Where">
		/// The position where the entry will be added
		/// </param>
		internal int InsertHeader(int Where) {
			mControl.EditMode = EditMode.ReadAndSelect;
			mControl.InputPosition = new InputPosition(Where);
			mStart = mControl.InputPosition.TextPosition;
			// Holds the selection start before the header is written; it becomes the header's
			// length once the time line has been added.
			mDisplayOffset = mControl.Selection.Start;
			Selection HeaderPart = new Selection(mControl.InputPosition.TextPosition, 0);
			HeaderPart.Text = " " + getUserName(mUserName) + " " + getChangeKind(mChangeKind);
			HeaderPart.FormattingStyle = "HeaderStyle";
			mControl.Selection = HeaderPart;

			// loading the text modifies Selection.Start,
			// remember the current one
			int StartTC;
			mControl.Selection.Text = "\r\n (" + mChangeTime.ToLocalTime().ToString() + ")";
			StartTC = mControl.Selection.Start;
			// Example: if the selection started at 40 and is at 65 after the time line, the
			// content begins 25 characters into the entry.
			mDisplayOffset = StartTC - mDisplayOffset;

			mControl.Selection.Text = "\r\n\r\n";
			// Content is loaded at StartTC, in front of the line breaks just written; the +2 after
			// loading moves past two of them, and the entry's length is measured to that point.
			mControl.Selection.Start = StartTC;
			mControl.Selection.Load(mData, BinaryStreamType.InternalUnicodeFormat,
				new LoadSettings { AddParagraph = true, LoadHypertextLinks = false });
			mControl.Selection.Start = mControl.Selection.Start + 2;
			// mLength covers the whole block, header included; the same value is returned for the
			// list to add to later entries' positions.
			mLength = mControl.Selection.Start - mStart;
			mControl.EditMode = EditMode.UsePassword;
			return mLength;
		}

		/// <summary>
		/// Remove the entry from the text view.
		/// </summary>
		internal int RemoveHeader() {
			if (mControl != null) {
				SubTextPart stpPane = null;
				// Marks the entry's span, starting one past Position and Length characters long,
				// as a sub text part and removes it again; only when Remove reports success is the
				// negative length returned, otherwise 0, and later positions stay unchanged.
				mControl.SubTextParts.Add(stpPane = new SubTextPart("TrackeChanged_SubTextPart_" + this.mHashCode.ToString(),
					this.mHashCode, this.Position + 1, this.Length));
				stpPane.HighlightMode = HighlightMode.Always;
				if (mControl.SubTextParts.Remove(stpPane, false, false)) {
					return -this.Length;
				}
			}
			return 0;
		}

		/// <summary>
		/// Update the log entry in the view.
		/// </summary>
		/// <param name="data">
		/// The new data for that entry
		/// </param>
		internal int ReplaceContent(byte[] data) {
			if ((mControl != null) && (data != null)) {
				// The new data is stored even for a hidden entry, so a later InsertHeader shows
				// the current content; the view itself changes only for active entries.
				mData = data;
				if (!mActive)
					return 0;
				int iConnectionPos;
				mControl.EditMode = EditMode.ReadAndSelect;

				iConnectionPos = mStart + mDisplayOffset;
				// The replaced span runs from the content start to one character before the
				// block's end. Example: mStart 100, mDisplayOffset 20 and mLength 60 give position
				// 120 and length 39.
				int iLength = mStart + mLength - iConnectionPos - 1;
				mControl.Selection = new Selection(iConnectionPos, iLength);
				mControl.Selection.Load(mData, BinaryStreamType.InternalUnicodeFormat, new LoadSettings { AddParagraph = true });
				// The length change is measured from where the selection starts after loading: if
				// it starts at 170, then 170 - 120 - 39 = 11.
				int iLengthNew = mControl.Selection.Start - iConnectionPos - iLength;
				mControl.Selection.Text = "\r\n";

				// Counts the line break written above as well, so in the example mLength grows by
				// 12 and 12 is returned for shifting later entries.
				mLength += iLengthNew + 1;

				mControl.Selection.RemoveInlineStyles();

				mControl.Selection.FormattingStyle = "HeaderStyle";
				mControl.EditMode = EditMode.UsePassword;
				return iLengthNew + 1;
			}
			return 0;
		}

		/// <summary>
		/// Kinds other than inserted and deleted text give an empty label.
		/// </summary>
		private string getChangeKind(ChangeKind ck) {
			switch (ck) {
				case ChangeKind.InsertedText:
					return ResourceExtensions.ToLocalizedTXString("ID_TRACKEDCHANGES_INSERTED");
				case ChangeKind.DeletedText:
					return ResourceExtensions.ToLocalizedTXString("ID_TRACKEDCHANGES_DELETED");
			}
			return "";
		}

		private string getUserName(string name) {
			// Null or empty user names are shown with a localized unknown-user text.
			if (string.IsNullOrEmpty(name))
				return ResourceExtensions.ToLocalizedTXString("ID_TRACKEDCHANGES_UNKNOWNUSER");
			else
				return name;
		}
	}

	/// <summary>
	/// Acts as an item list for the tracked changes.
	/// Not much functionality, but the indexer is handy
	/// </summary>
	internal class TrackedChangeEntryList : CollectionBase {
		private TextViewGenerator mOwner;
		private readonly TextViewGenerator parentTV;

		internal TrackedChangeEntryList(TextViewGenerator parent) {
			this.parentTV = parent;
		}

		/// <summary>
		/// The indexer of this collection
		/// </summary>
		public TrackedChangeEntry this[int number] {
			get {
				return ((TrackedChangeEntry)List[number]);
			}
		}

		internal TextViewGenerator ViewGenerator {
			get => mOwner;
			set => mOwner = value;
		}

		/// <summary>
		/// Entries are placed by the change's 1-based Number; numbers below 1 add nothing.
		/// </summary>
		internal void Add(TrackedChange TC, bool AutomaticScroll) {
			int tcIndex = TC.Number - 1;
			// The start read back after setting int.MaxValue is the default insertion point, used
			// when no active entry follows; it is floored at 0.
			parentTV.Selection.Start = int.MaxValue;
			int createEntryAt = Math.Max(0, parentTV.Selection.Start);
			if (tcIndex >= 0) {
				if (tcIndex < List.Count) {
					// Scans from the new change's slot for the first active entry and inserts in
					// front of it, because hidden entries have no place in the text.
					for (int i = tcIndex; i < List.Count; i++) {
						if ((List[i] as TrackedChangeEntry).Active) {
							createEntryAt = (List[i] as TrackedChangeEntry).Position;
							break;
						}
					}
				}

				if (createEntryAt >= 0) {
					TrackedChangeEntry clentry = new TrackedChangeEntry(TC, this.parentTV);
					// Min keeps the insert within range when the number runs past the current
					// count.
					List.Insert(Math.Min(List.Count, tcIndex), clentry);
					// it might be that created tracked changes are not Active
					if (clentry.Active) {
						int newLength = clentry.InsertHeader(createEntryAt);
						if (AutomaticScroll) {
							// Shifts every entry after the new one by the inserted length;
							// RebuildEntries passes false, so nothing is shifted there.
							Move(tcIndex + 1, newLength);
						}
					}
				}
			}
		}

		internal void Remove(TrackedChange TC) {
			int hashCode = TC.GetHashCode();
			TrackedChangeEntry entry;
			int index = FindByHash(hashCode, out entry);
			if (index >= 0) {
				// Hidden entries take up no text, so removing them shifts nothing.
				int newLength = entry.Active ? entry.RemoveHeader() : 0;
				List.Remove(entry);
				// After the removal, index names the entry that followed, so the shift starts
				// there.
				Move(index, newLength);
			}
		}

		internal void UpdateActivation(TrackedChange TC) {
			int hashCode = TC.GetHashCode();
			TrackedChangeEntry entry;
			int index = FindByHash(hashCode, out entry);
			if (index >= 0) {
				if (TC.Active) {
					if (entry.Active == false) {
						// Shows the block again at the place Add would choose; this entry is
						// skipped in the scan because it is still inactive here.
						int tcIndex = TC.Number - 1;
						parentTV.Selection.Start = int.MaxValue;
						int createEntryAt = Math.Max(0, parentTV.Selection.Start);
						if (tcIndex < List.Count) {
							for (int i = tcIndex; i < List.Count; i++) {
								if ((List[i] as TrackedChangeEntry).Active) {
									createEntryAt = (List[i] as TrackedChangeEntry).Position;
									break;
								}
							}
						}
						if (createEntryAt >= 0) {
							int newLength = entry.InsertHeader(createEntryAt);
							Move(tcIndex + 1, newLength);
						}
						entry.Active = true;
					}
				}
				else {
					// hide that entry of the view
					if (entry.Active == true) {
						// RemoveHeader must run before Active is cleared, because clearing it
						// resets Position and Length to -1; Move from index also shifts this
						// entry, but its position is reset right after.
						int newLength = entry.RemoveHeader();
						Move(index, newLength);
						entry.Active = false;
					}
				}
			}
		}

		/// <summary>
		/// Linear search for the first entry with the hash; returns its index and the entry, or -1
		/// and null. When two entries share a hash, only the first is ever found.
		/// </summary>
		internal int FindByHash(int hashCode, out TrackedChangeEntry entry) {
			for (int i = 0; i < List.Count; i++) {
				entry = List[i] as TrackedChangeEntry;
				if (entry.Hash == hashCode)
					return i;
			}
			entry = null;
			return -1;
		}

		internal void UpdateContent(TrackedChange TC) {
			int hashCode = TC.GetHashCode();
			TrackedChangeEntry entry;
			int index = FindByHash(hashCode, out entry);
			if (index >= 0) {
				byte[] newContent;
				// Saved with the same format and omissions as in the entry's constructor, so the
				// content loads the same way.
				TC.Save(out newContent,
					BinaryStreamType.InternalUnicodeFormat,
					new SaveSettings { OmittedContent = OmittedContent.EmbeddedObjects | OmittedContent.EncryptionSettings });
				int diff = entry.ReplaceContent(newContent);
				Move(index + 1, diff);
			}
		}

		/// <summary>
		/// Adds diff to the Position of each entry from first to the end, hidden ones included;
		/// InsertHeader sets a fresh position when a hidden entry is shown again.
		/// </summary>
		private void Move(int first, int diff) {
			for (int i = first; i < List.Count; i++)
				(List[i] as TrackedChangeEntry).Position += diff;
		}
	}
}
