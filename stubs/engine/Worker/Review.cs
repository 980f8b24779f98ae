// Engine stand-in: the review events of the text control without a window. After each change the
// comments and tracked changes created, changed (text or shown state) and deleted are reported;
// after each move of the
// input position, the comment it leaves and enters. A change the stand-in cannot track (a table
// removed while changes are tracked) asks first whether to go on without tracking it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        /// <summary>Raised before a change that cannot be tracked; it is made only when Cancel is cleared.</summary>
        internal event CannotTrackChangeEventHandler CannotTrackChange;

        /// <summary>Whether a change that cannot be tracked may be made: always when changes are not tracked.</summary>
        internal bool AllowUntrackedChange()
        {
            if (!IsTrackChangesOn)
                return true;
            CannotTrackChangeEventArgs e = new CannotTrackChangeEventArgs();
            e.SetMessage("This change cannot be tracked. Make it anyway?");
            CannotTrackChange?.Invoke(this, e);
            return !e.Cancel;
        }
    }

    public partial class ServerObteZo
    {
        private List<CommentedText> m_reportedComments = new List<CommentedText>();
        private Dictionary<TrackedChange, Tuple<string, bool>> m_reportedChanges = new Dictionary<TrackedChange, Tuple<string, bool>>();
        private CommentedText m_commentAtInput;

        private void AttachReviewEvents()
        {
            m_core.Changed += (s, e) => ReportReviewItems();
            m_core.SelectionChanged += (s, e) => ReportCommentAtInput();
            m_core.CannotTrackChange += (s, e) => CannotTrackChange?.Invoke(this, e);
        }

        private void ReportReviewItems()
        {
            List<CommentedText> comments = m_core.Items<CommentedText>();
            List<CommentedText> reported = m_reportedComments;
            m_reportedComments = comments;
            foreach (CommentedText comment in reported.Except(comments))
                CommentDeleted?.Invoke(this, new CommentEventArgs(m_core, TextPart.MainText, comment.ID, comment));
            foreach (CommentedText comment in comments.Except(reported))
                CommentCreated?.Invoke(this, new CommentEventArgs(m_core, TextPart.MainText, comment.ID));

            Dictionary<TrackedChange, Tuple<string, bool>> changes = m_core.Items<TrackedChange>().ToDictionary(c => c, c => Tuple.Create(c.Text, c.Active));
            Dictionary<TrackedChange, Tuple<string, bool>> reportedChanges = m_reportedChanges;
            m_reportedChanges = changes;
            foreach (TrackedChange change in reportedChanges.Keys.Where(c => !changes.ContainsKey(c)))
                TrackedChangeDeleted?.Invoke(this, new TrackedChangeEventArgs(m_core, TextPart.MainText, ((IDocumentObject)change).Id, change));
            foreach (KeyValuePair<TrackedChange, Tuple<string, bool>> change in changes)
            {
                Tuple<string, bool> before;
                TrackedChangeEventArgs e = new TrackedChangeEventArgs(m_core, TextPart.MainText, ((IDocumentObject)change.Key).Id);
                if (!reportedChanges.TryGetValue(change.Key, out before))
                    TrackedChangeCreated?.Invoke(this, e);
                else if (before.Item1 != change.Value.Item1)
                    TrackedChangeChanged?.Invoke(this, e);
                else if (before.Item2 != change.Value.Item2)
                    TrackedChangeStateChanged?.Invoke(this, e);
            }
            ReportCommentAtInput();
        }

        private void ReportCommentAtInput()
        {
            CommentedText at = m_core.ItemAt<CommentedText>(m_core.SelStart), before = m_commentAtInput;
            if (at == before)
                return;
            m_commentAtInput = at;
            if (before != null && m_core.m_items.Contains(before))
                CommentedTextLeft?.Invoke(this, new CommentEventArgs(m_core, TextPart.MainText, before.ID));
            if (at != null)
                CommentedTextEntered?.Invoke(this, new CommentEventArgs(m_core, TextPart.MainText, at.ID));
        }
    }
}
