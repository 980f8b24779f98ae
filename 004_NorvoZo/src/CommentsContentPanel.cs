/*
 * Shows the comments of a bound ObteZo document as a read-only list drawn inside a second ObteZo
 * control, and keeps that list in step with the document. CommentsContentPanel creates the
 * controls and places them in a grid for the dialog, horizontal or vertical layout. CommentsBinder
 * subscribes to the bound document's comment events and turns them into calls on CommentItemList,
 * which holds one CommentItem per comment in the document's 1-based number order. Each CommentItem
 * writes its own styled block into the viewer and records where that block starts and how long it
 * is, and the list shifts the starts of later items whenever a block is inserted, resized or
 * removed. Highlighting a comment leads through SetActive to SetSelectedComment, which enables the
 * buttons; those buttons find the matching CommentedText by hash and act on the document, whose
 * events then update the list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

using NorvoZo;
using NorvoZo.ImageProvider;
using NorvoZo.Windows.Forms;
using NorvoZo.Windows.Forms.Ribbon;

internal class CommentsContentPanel : ContentPanel
{
    Label              commentsCountLabel;
    CommentsIconButton refreshButton;
    TableLayoutPanel   viewerBorder;
    Panel              viewerContainer;
    TableLayoutPanel   buttonPanel;
    Button             deleteButton;
    Button             deleteAllButton;
    Button             editButton;
    Button             replyButton;
    Button             closeButton;
    /// <summary>
    /// Viewer that shows the comment blocks; InitializeItems creates it only outside design mode,
    /// so it stays null in design mode and designViewer is placed instead.
    /// </summary>
    ObteZo        commentsViewer;
    Control            designViewer;
    /// <summary>
    /// Null in design mode, because the constructor only creates a binder when a viewer exists.
    /// </summary>
    CommentsBinder     commentsBinder;
    /// <summary>
    /// Item last passed to SetSelectedComment; the delete, edit and reply handlers match its
    /// CommentKey against the document's comments, and null leaves those buttons disabled.
    /// </summary>
    CommentItem        selectedComment;

    /// <summary>
    /// Connects one viewer to whichever ObteZo is set in BoundObteZo: document events rebuild or
    /// patch the item list, viewer clicks and arrow keys pick a comment, and the chosen comment is
    /// highlighted in the viewer and reported to the panel.
    /// </summary>
    internal class CommentsBinder
    {
        ObteZo boundObteZo;
        /// <summary>
        /// While false, the create, change, delete and state handlers skip their work; setting it
        /// back to true rebuilds the whole list.
        /// </summary>
        bool isTracking           = true;
        ObteZo viewer;
        CommentItemList items;
        CommentsContentPanel panel;
        /// <summary>
        /// Hash of the highlighted comment, or -1 for none; it is also the id of that comment's
        /// content SubTextPart, so it is used to find that part again.
        /// </summary>
        int               activeKey = -1;
        /// <summary>
        /// HasReply of the highlighted item; it picks the delete icon and hides the reply entry in
        /// the context menu.
        /// </summary>
        bool              activeIsReply;
        /// <summary>
        /// List index of the highlighted item, -1 for none; the Up and Down keys step from it.
        /// </summary>
        int               activeIndex = -1;
        /// <summary>
        /// Set before the binder edits the viewer, so that the next CommentedTextEntered or
        /// CommentedTextLeft is not acted on; each of those handlers clears it, whether or not it
        /// acted.
        /// </summary>
        bool              ignoreEnterLeave;
        /// <summary>
        /// True only while a comment's ScrollTo runs; HighlightComment does not change the
        /// highlight while it is set, so the selection made just before the scroll stays.
        /// </summary>
        bool              isScrolling;

        /// <summary>
        /// One menu is built in the constructor and reused; only the icons and the reply entry's
        /// visibility change each time it opens.
        /// </summary>
        ContextMenuStrip        contextMenu = new System.Windows.Forms.ContextMenuStrip();
        ToolStripMenuItem       deleteMenuItem;
        ToolStripMenuItem       editMenuItem;
        ToolStripMenuItem       replyMenuItem;

        /// <summary>
        /// Hooks the viewer's mouse, key and context menu events, builds the three menu entries
        /// wired to the panel's click handlers, then clears the viewer. The menu texts come from
        /// the panel's m_rm, so the panel has to be passed in ready for use.
        /// </summary>
        internal CommentsBinder(ObteZo commentsViewer, CommentsContentPanel contentPanel)
        {
            viewer  = commentsViewer;
            viewer.MouseDown += Viewer_MouseDown;
            viewer.PreviewKeyDown += Viewer_PreviewKeyDown;
            viewer.TextContextMenuOpening += Viewer_TextContextMenuOpening;

            items    = new CommentItemList(viewer);
            panel  = contentPanel;

            deleteMenuItem = new ToolStripMenuItem(panel.m_rm.GetString("ID_COMMENTS_CMS_DELETE"));
            deleteMenuItem.Click += panel.TXITEM_DeleteComment_Click;

            editMenuItem = new ToolStripMenuItem(panel.m_rm.GetString("ID_COMMENTS_CMS_EDIT"));
            editMenuItem.Click += panel.TXITEM_EditComment_Click;

            replyMenuItem = new ToolStripMenuItem(panel.m_rm.GetString("ID_COMMENTS_CMS_REPLY"));
            replyMenuItem.Click += panel.TXITEM_ReplyComment_Click;

            contextMenu.Items.AddRange(new ToolStripMenuItem [] {deleteMenuItem, editMenuItem, replyMenuItem});

            // This has no effect while the viewer has no handle; the list is filled later by
            // RefreshComments.
            ResetComments();
        }

        void Viewer_MouseDown(object sender, MouseEventArgs e)
        {
            if (boundObteZo != null)
            {
                // The second argument is passed as true; a click that finds no character does
                // nothing.
                TextChar   textChar = viewer.TextChars.GetItem(e.Location, true);

                if (textChar != null)
                {
                    // TextChar numbers are 1-based while item starts are 0-based, hence the minus
                    // one. Example: character number 41 gives position 40, which lies inside an
                    // item with Start 30 and Length 20, since 30 to 50 is checked with both ends
                    // included.
                    int position = textChar.Number - 1;

                    for (int index = 0;
                        index < items.Count;
                        index++)
                    {
                        CommentItem item   = items[index];

                        // Hidden items have Start and Length -1, so their range -1 to -2 never
                        // contains a position, and a click cannot pick them.
                        if (item.Start <= position && position <= item.Start +
                                                                 item.Length)
                        {
                            // List index i belongs to document comment number i + 1, because
                            // entries are inserted at Number - 1.
                            CommentedText comment = boundObteZo.Comments
                                                      [index
                                                       + 1];

                            if (comment != null)
                            {
                                HighlightComment(comment);
                                // The flag keeps HighlightComment calls reached during the scroll
                                // from replacing the highlight just set.
                                isScrolling              = true;
                                comment.ScrollTo                              (
                                    InputPosition.ScrollPosition.Selection);
                                isScrolling              = false;
                            }
                            // Only the first block that contains the position is used; a click
                            // between blocks changes nothing.
                            return;
                        }
                    }
                }
            }
        }

        void Viewer_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Shift+Tab moves the focus to the close button
            if (e.KeyData == (Keys.LButton | Keys.Back | Keys.Shift))
            {
                // Keys.LButton | Keys.Back has the same value as Keys.Tab, so the test matches
                // Shift+Tab.
                panel.closeButton.Focus();
                return;
            }

            switch (e.KeyData)
            {
                case Keys.Down:
                    // From activeIndex -1, with nothing highlighted, Down selects index 0; a step
                    // past either end is rejected by SelectCommentAt and the highlight stays where
                    // it was.
                    SelectCommentAt(activeIndex + 1);
                    break;
                    

                case Keys.Up:
                    SelectCommentAt(activeIndex - 1);
                    break;
            }
        }

        void Viewer_TextContextMenuOpening(object sender, TextContextMenuEventArgs e)
        {
            // The delete icon depends on whether the highlighted item is a reply; icons are sized
            // for the panel's horizontal DPI.
            deleteMenuItem.Image    = ResourceProvider.GetSmallIcon(activeIsReply ?
                                    RibbonProofingTab.RibbonDropDownItem.TXITEM_DeleteComment_DeleteThisReply.ToString()
                                :
                                    RibbonProofingTab.RibbonDropDownItem.TXITEM_DeleteComment_DeleteThisComment.ToString(),
                                panel.Dpi.X);

            editMenuItem.Image  = 
               ResourceProvider.GetSmallIcon(RibbonProofingTab.RibbonItem.TXITEM_EditComment.ToString(), panel.Dpi.X);

            // The assignment sets the visibility and also serves as the condition: reply is
            // offered only when the active item is not a reply, and only then is its icon loaded.
            if (replyMenuItem.Visible    = !activeIsReply)
            {
                replyMenuItem.Image
                      = ResourceProvider.GetSmallIcon("ReplyComment", panel.Dpi.X);
            }
            // Handing over the shared menu makes the viewer show it in place of its own.
            e.TextContextMenu = contextMenu;
        }

        /// <summary>
        /// Switching documents clears the viewer and removes every handler from the old document
        /// before the new one is stored, then fills the list from the new document before its
        /// handlers are added. Setting the same document again does nothing.
        /// </summary>
        internal ObteZo BoundObteZo
        {
            get
            {
                return boundObteZo;
            }
            set
            {
                if (boundObteZo != value)
                {
                    if (boundObteZo != null)
                    {
                        // Cleared while the old document is still bound, so none of its blocks
                        // remain shown.
                        ResetComments();

                        // unregister event handlers
                        boundObteZo.PropertyChanged -= ObteZo_PropertyChanged;
                        
                        boundObteZo.CommentCreated -= ObteZo_CommentCreated;
                        boundObteZo.CommentChanged -= ObteZo_CommentChanged;
                        boundObteZo.CommentDeleted -= ObteZo_CommentDeleted;
                        boundObteZo.CommentStateChanged -= ObteZo_CommentStateChanged;
                        boundObteZo.CommentedTextEntered -= ObteZo_CommentedTextEntered;
                        boundObteZo.CommentedTextLeft -= ObteZo_CommentedTextLeft;

                        boundObteZo.ContentsReset -= ObteZo_ContentsReset;
                        // DocumentLoaded shares the ContentsReset handler, so a newly loaded
                        // document only resets the highlight.
                        boundObteZo.DocumentLoaded -= ObteZo_ContentsReset;
                        
                        // Header/footer, text frame and main text activation all lead to one
                        // handler that rebuilds the list.
                        boundObteZo.HeaderFooterActivated -= ObteZo_ActiveTextChanged;
                        boundObteZo.TextFrameActivated -= ObteZo_ActiveTextChanged;
                        boundObteZo.MainTextActivated -= ObteZo_ActiveTextChanged;

                    }

                    // The list is given the same document, so binder and list always refer to one
                    // ObteZo.
                    items.ObteZo   = boundObteZo   = value;

                    if (boundObteZo != null)
                    {
                        // Refreshed before subscribing; RefreshComments itself does nothing while
                        // the sidebar is hidden or the viewer has no handle.
                        RefreshComments();

                        // register event handlers
                        boundObteZo.PropertyChanged += ObteZo_PropertyChanged;

                        boundObteZo.CommentCreated += ObteZo_CommentCreated;
                        boundObteZo.CommentChanged += ObteZo_CommentChanged;
                        boundObteZo.CommentDeleted += ObteZo_CommentDeleted;
                        boundObteZo.CommentStateChanged += ObteZo_CommentStateChanged;
                        boundObteZo.CommentedTextEntered += ObteZo_CommentedTextEntered;
                        boundObteZo.CommentedTextLeft += ObteZo_CommentedTextLeft;

                        boundObteZo.ContentsReset += ObteZo_ContentsReset;
                        boundObteZo.DocumentLoaded += ObteZo_ContentsReset;
                        
                        boundObteZo.HeaderFooterActivated += ObteZo_ActiveTextChanged;
                        boundObteZo.TextFrameActivated += ObteZo_ActiveTextChanged;
                        boundObteZo.MainTextActivated += ObteZo_ActiveTextChanged;

                    }
                }
            }
        }

        internal bool IsTracking
        {
            get
            {
                return isTracking;
            }
            set
            {
                // The inner assignment stores the new value and the comparison is made with the
                // old one, so the body runs only on a real change; only a change from false to
                // true rebuilds, because the handlers skipped every event while tracking was off.
                if (isTracking != (isTracking = value))
                {
                    if (isTracking == true)
                    {
                        RefreshComments();
                    }
                }
            }
        }

        #region event handler

        void ObteZo_ActiveTextChanged(object sender, EventArgs e)
        {
            RefreshComments();
        }

        void ObteZo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change of UserNames leads to a rebuild, since each block has the user name
            // written into it.
            if (panel.IsSidebarShown && e.PropertyName == "UserNames")
            {
                RefreshComments();
            }
        }

        private void ObteZo_CommentCreated(object sender, CommentEventArgs e)
        {
            // Each of these comment handlers needs the sidebar shown, a viewer with a handle and
            // tracking on; otherwise the change is skipped and only a later RefreshComments brings
            // the list up to date.
            if (panel.IsSidebarShown && viewer != null && viewer.IsHandleCreated && isTracking == true)
            {
                ignoreEnterLeave             = true;
                // Shifting is requested because the new block can land before existing ones, whose
                // starts then move by its length.
                items.AddEntry(e.CommentedText, true);
                // With null, HighlightComment takes the comment from Comments.GetItem(), so the
                // highlight follows the document rather than the newly created comment.
                HighlightComment(null);

                // The count shows ActiveCount, so hidden comments are not counted.
                panel.commentsCountLabel.Text = panel.m_rm.GetString("ID_COMMENTS_COUNT") + items.ActiveCount;
            }
        }

        void ObteZo_CommentChanged(object sender, CommentEventArgs e)
        {
            if (panel.IsSidebarShown && viewer != null && viewer.IsHandleCreated && isTracking == true)
            {
                ignoreEnterLeave             = true;
                items.UpdateEntryText(e.CommentedText);

                // Comment starts in the document are 1-based and the input position 0-based; both
                // ends are included. Example: Start 11 and Length 5 give 10 to 15, so an input
                // position of 15 still counts as inside.
                int commentStart = e.CommentedText.Start - 1;
                int commentEnd = commentStart + e.CommentedText.Length;
                int textPosition = boundObteZo.InputPosition.TextPosition;

                if (commentStart <= textPosition &&
                textPosition <= commentEnd)
                {
                    // UpdateText added a new content SubTextPart with HighlightMode.Never, so the
                    // highlight is applied again to the part whose id is activeKey.
                    SubTextPart part = viewer.SubTextParts.GetItem(activeKey);
                    HighlightSubTextPart(part);
                }
                else
                {
                    // Outside the range the highlight is taken again from the document via
                    // HighlightComment(null).
                    HighlightComment(null);
                }

               
            }

            
        }
        private void ObteZo_CommentDeleted(object sender, CommentEventArgs e)
        {
            if (panel.IsSidebarShown && viewer != null && viewer.IsHandleCreated && isTracking == true)
            {
                ignoreEnterLeave             = true;
                // RemoveEntry also moves the blocks after the removed one back by its length.
                items.RemoveEntry(e.CommentedText);

                HighlightComment(null);
                panel.commentsCountLabel.Text = panel.m_rm.GetString("ID_COMMENTS_COUNT") + items.ActiveCount;
            }
        }

        private void ObteZo_CommentStateChanged(object sender, CommentEventArgs e)
        {
            if (panel.IsSidebarShown && isTracking == true)
            {
                // A comment's Active state decides whether its block is shown; SetEntryActive
                // writes or removes the block and adjusts ActiveCount.
                items.SetEntryActive(e.CommentedText);
                HighlightComment(null);

                panel.commentsCountLabel.Text = panel.m_rm.GetString("ID_COMMENTS_COUNT") + items.ActiveCount;
            }
        }

        private void ObteZo_CommentedTextEntered(object sender, CommentEventArgs e)
        {
            // not if selection goes over subtextpart
            if (panel.IsSidebarShown && !ignoreEnterLeave)
            {
                HighlightComment(e.CommentedText);
            }
            // Cleared in every case, so the suppression set before an edit lasts for exactly one
            // Entered or Left event.
            ignoreEnterLeave = false;
        }

        private void ObteZo_CommentedTextLeft(object sender, CommentEventArgs e)
        {
            // not if selection goes over subtextpart
            if (panel.IsSidebarShown && !ignoreEnterLeave)
            {
                HighlightComment(null);
            }
            ignoreEnterLeave = false;
        }

        void ObteZo_ContentsReset(object sender, EventArgs e)
        {
            if (panel.IsSidebarShown)
            {
                // Clears any pending suppression and takes the highlight again from the document;
                // the list itself is not rebuilt here.
                ignoreEnterLeave = false;
                HighlightComment(null);
            }
        }
        #endregion

        #region internal methods
        internal void RefreshComments()
        {
            // Rebuilds from scratch: the viewer is cleared, then an entry is appended for each
            // comment from number 1 to Count. Appending in number order keeps list index and
            // number - 1 in step, so no later blocks need shifting and AddEntry is told not to
            // shift.
            if (panel.IsSidebarShown && boundObteZo != null && viewer != null && viewer.IsHandleCreated)
            {
                CommentCollection coms   = boundObteZo.Comments;

                if (coms != null)
                {
                    // ResetComments also recreates the paragraph styles that InsertCommentText
                    // refers to by name, so it has to come before any entry is added.
                    ResetComments();

                    int count = coms.Count;

                    for (int index = 1; index <=
                        count;
                        index++)
                    {
                        CommentedText com = coms[index];
                        items.AddEntry(com, false);
                    }

                    HighlightComment(null);
                    panel.commentsCountLabel.Text = panel.m_rm.GetString("ID_COMMENTS_COUNT") + items.ActiveCount;
                }
            }
        }
        #endregion

        internal void ResetComments()
        {
            if (viewer != null && viewer.IsHandleCreated)
            {
                // Viewer text is reset only when there are entries, and the edit mode is then put
                // back to CommentEditMode.
                if (items.Count > 0)
                {
                    viewer.ResetContents();
                    viewer.EditMode = CommentsContentPanel.CommentEditMode;
                }

                // Clearing activeKey makes the next HighlightComment see a change and highlight
                // anew.
                activeKey = -1;
                items.Clear();

                // Styles are created again after every reset, so they exist whenever blocks are
                // written.
                CreateStyles();
            }
        }

        void CreateStyles()
        {
            if (viewer != null && viewer.IsHandleCreated)
            {
                // Defines the named paragraph styles each comment block is written with. Names
                // ending in _Answer are the versions for replies, which indent user, date and
                // content lines by 520 instead of 0. CommentBoundsStyle, at font size 1, forms the
                // spacer lines at the top and bottom of every block.
                ParagraphStyle  boundsStyle     = new ParagraphStyle("CommentBoundsStyle");
                boundsStyle.FontSize                         = 1;
                boundsStyle.FontName                         = "Segoe UI";
                boundsStyle.ParagraphFormat.LeftIndent      = 0;
                boundsStyle.ParagraphFormat.TopDistance      = 0;

                ParagraphStyle  firstLineStyle             = new ParagraphStyle("FirstLineStyle");
                firstLineStyle.FontSize                                 = 50;
                firstLineStyle.FontName                                 = "Segoe UI";
                firstLineStyle.ParagraphFormat.LeftIndent              = 0;
                firstLineStyle.ParagraphFormat.TopDistance              = 0;
                firstLineStyle.ForeColor                                = ControlPaint.Dark(Color.LightGray);
                // Only the non-reply first line has a bottom frame line; FirstLineStyle_Answer has
                // no frame.
                firstLineStyle.ParagraphFormat.Frame                    = Frame.BottomLine;
                firstLineStyle.ParagraphFormat.FrameLineColor          = Color.LightGray;
                firstLineStyle.ParagraphFormat.FrameLineWidth           = 15;
                firstLineStyle.ParagraphFormat.BottomDistance           = 100;

                ParagraphStyle firstLineAnswerStyle                  = new ParagraphStyle("FirstLineStyle_Answer");
                firstLineAnswerStyle.FontSize                         = 50;
                firstLineAnswerStyle.FontName                         = "Segoe UI";
                firstLineAnswerStyle.ParagraphFormat.LeftIndent      = 0;
                firstLineAnswerStyle.ParagraphFormat.TopDistance      = 0;
                firstLineAnswerStyle.ForeColor                         = ControlPaint.Dark(Color.LightGray);

                ParagraphStyle contentRangeStyle = new ParagraphStyle("ContentRangeStyle");
                contentRangeStyle.FontSize                     = 210;
                contentRangeStyle.FontName                     = "Segoe UI";
                contentRangeStyle.ParagraphFormat.LeftIndent  = 0;

                ParagraphStyle contentRangeAnswerStyle = new ParagraphStyle("ContentRangeStyle_Answer");
                contentRangeAnswerStyle.FontSize                     = 210;
                contentRangeAnswerStyle.FontName                     = "Segoe UI";
                contentRangeAnswerStyle.ParagraphFormat.LeftIndent  = 520;

                ParagraphStyle contentEndStyle          = new ParagraphStyle("ContentEndStyle");
                contentEndStyle.FontSize                     = 50;
                contentEndStyle.FontName                     = "Segoe UI";
                contentEndStyle.ParagraphFormat.LeftIndent  = 0;
                contentEndStyle.ParagraphFormat.TopDistance  = 0;
                contentEndStyle.ForeColor                     = ControlPaint.Dark(Color.LightGray);

                ParagraphStyle userStyle = new ParagraphStyle("UserStyle");
                userStyle.FontSize                         = 180;
                userStyle.FontName                         = "Segoe UI";
                userStyle.ParagraphFormat.BottomDistance  = 60;
                userStyle.ParagraphFormat.LeftIndent      = 0;
                userStyle.ForeColor                         = ControlPaint.Dark(Color.LightGray);

                ParagraphStyle userAnswerStyle = new ParagraphStyle("UserStyle_Answer");
                userAnswerStyle.FontSize                         = 180;
                userAnswerStyle.FontName                         = "Segoe UI";
                userAnswerStyle.ParagraphFormat.BottomDistance  = 60;
                userAnswerStyle.ParagraphFormat.LeftIndent      = 520;
                userAnswerStyle.ForeColor                         = ControlPaint.Dark(Color.LightGray);

                ParagraphStyle dateStyle    = new ParagraphStyle("DateStyle");

                dateStyle.FontSize                        = 180;
                dateStyle.FontName                        = "Segoe UI";
                dateStyle.ParagraphFormat.BottomDistance = 60;
                // The date line of a non-reply is indented by 221; the reply version uses 520 like
                // the other _Answer styles.
                dateStyle.ParagraphFormat.LeftIndent     = 221;
                dateStyle.ForeColor                        = ControlPaint.Dark(Color.LightGray);

                ParagraphStyle dateAnswerStyle     = new ParagraphStyle("DateStyle_Answer");
                dateAnswerStyle.FontSize                         = 180;
                dateAnswerStyle.FontName                         = "Segoe UI";
                dateAnswerStyle.ParagraphFormat.BottomDistance  = 60;
                dateAnswerStyle.ParagraphFormat.LeftIndent      = 520;
                dateAnswerStyle.ForeColor                         = ControlPaint.Dark(Color.LightGray);

                ParagraphStyle endStyle           = new ParagraphStyle("EndStyle");
                endStyle.FontSize                         = 20;
                endStyle.FontName                         = "Segoe UI";
                endStyle.ParagraphFormat.LeftIndent      = 0;
                endStyle.ParagraphFormat.BottomDistance  = 100;

                // The styles are added through a ParagraphStyleCollection made from viewer.ayk;
                // InsertCommentText sets FormattingStyle by these same names.
                ParagraphStyleCollection coll = new ParagraphStyleCollection(viewer.ayk);

                coll.Add(boundsStyle);
                coll.Add(contentRangeStyle);
                coll.Add(contentRangeAnswerStyle);
                coll.Add(firstLineStyle);
                coll.Add(firstLineAnswerStyle);
                coll.Add(userStyle);
                coll.Add(userAnswerStyle);
                coll.Add(dateStyle);                                     
                coll.Add(dateAnswerStyle);
                coll.Add(endStyle);
                coll.Add(contentEndStyle);
            }
        }


        #region highlighting

        void HighlightComment(CommentedText c)
        {
            if (false == isScrolling)
            {
                // Makes c the highlighted comment. A null c falls back to Comments.GetItem(), so
                // boundObteZo must be set here, and an inactive comment counts as none. Work is
                // done only when the new key differs from activeKey: the old part loses bold and
                // highlighting, the new one gets both, the caret moves to the new block, and
                // SetActive reports the change.
                c   = c == null ? boundObteZo.Comments.GetItem() : c;

                if (c != null && c.Active == false)
                {
                    c = null;
                }

                CommentItem item         = null;

                int index = -1;
                int previousKey                   = activeKey;
                // The CommentedText hash is the key everywhere: item CommentKey, SubTextPart id
                // and the button lookups; -1 stands for no comment.
                int key   = c != null ? c.GetHashCode() : -1;

                if (previousKey != key)
                {
                    SubTextPartCollection stp = viewer.SubTextParts;

                    if (activeKey != -1)
                    {
                        SubTextPart previousPart = stp.GetItem(activeKey);

                        if (previousPart != null)
                        {
                            // not to inherit plain
                            viewer.Selection = new Selection(previousPart.Start -
                                                                  1, previousPart.Length) { Bold = false };

                            // The bold change has already been applied to the whole part through
                            // the temporary selection; the length is then set to 0 so no range
                            // stays selected in the viewer.
                            viewer.Selection.Length = 0;

                            // remove highlighting
                            previousPart.HighlightMode = HighlightMode.Never;
                        }
                    }

                    // A key with no entry gives index -1 and a null item; SetActive still records
                    // the new key, with isReply false.
                    index = items.FindEntry(key, out item);

                    if (item != null)
                    {
                        // new highlighting
                        SubTextPart part = stp.GetItem(key);

                        HighlightSubTextPart(part);

                        // The caret goes to the block's first position, which is 0-based like
                        // item.Start.
                        viewer.InputPosition = new InputPosition(item.Start);
                    }
                   
                    SetActive(index, key, item != null ? item.HasReply : false, item);
                }
            }

            if (panel.deleteAllButton != null)
            {
                // Runs even while scrolling; deleteAllButton exists only when the panel has no
                // ParentSidebar.
                panel.deleteAllButton.Enabled = items.Count > 0;
            }

        }

        void HighlightSubTextPart(SubTextPart s)
        {
            if (s != null)
            {
                // SubTextPart starts are 1-based and Selection starts 0-based, hence s.Start - 1.
                // Example: a part starting at 31 with length 12 is set bold over positions 30 to
                // 41 and then scrolled into view.
                s.HighlightMode = HighlightMode.Always;

                // not to inherit
                viewer.Selection   = new Selection(s.Start - 1, s.Length) { Bold = true };

                viewer.Selection.Length = 0;

                s.ScrollTo();
            }
        }

        #endregion

        #region navigation
        private void SetActive(int index, int key, bool isReply, CommentItem item)
        {
            // The assignment in the test stores key and compares it with the old value, so the
            // notifications below go out only on a real change.
            if (activeKey != (activeKey = key))
            {
                activeIsReply     = isReply;
                activeIndex = index;

                // The same pair {key, isReply} goes to OnContentPanelValueChange and, when the
                // panel sits in a sidebar, to ParentSidebar.ᜀ; then the panel's buttons follow the
                // new item.
                panel.OnContentPanelValueChange(new object[] { key, isReply });

                if (panel != null && panel.ParentSidebar != null)
                {
                    panel.ParentSidebar.ᜀ(new object[] { key, isReply });
                }

                panel.SetSelectedComment(item);
            }
        }

        private bool SelectCommentAt(int index)
        {
            bool selected = false;
            // index is a 0-based list index and the comment is fetched as number index + 1. The
            // result is false when the index is out of range or no comment exists at that number;
            // Up from index 0 asks for -1 and is rejected.
            if (index >= 0 &&
                index < items.Count)
            {
                CommentedText com          =
                    boundObteZo.Comments[index + 1];

                if (com != null)
                {
                    HighlightComment(com);

                    isScrolling                    = true;
                    com.ScrollTo(InputPosition.ScrollPosition.Selection);
                    isScrolling                    = false;

                    selected    = true;
                }
            }

            return selected;
        }

        #endregion
    }

    /// <summary>
    /// Copy of one CommentedText's values taken at construction (user, key, time, colour, text,
    /// active flag), together with the place of the block it wrote into the viewer. Start and
    /// Length are 0-based viewer positions and are -1 while the item has no block.
    /// </summary>
    internal class CommentItem
    {
        int start = -1;
        ResourceManager resources = new ResourceManager(typeof(ObteZoCore));
        /// <summary>
        /// Offset of the comment text within the block, measured from start once InsertCommentText
        /// has run; UpdateText adds it to start to find the text again.
        /// </summary>
        int contentOffset = -1;
        bool isActive = true;
        string userName;
        int commentKey;
        bool hasReply;
        DateTime creationTime;
        Color highlightColor;
        string commentText;
        ObteZo viewer;
        CommentedText comment;
        int length;
        /// <summary>
        /// Length of the comment text with each \r\n counted as one character, kept in step by
        /// UpdateText.
        /// </summary>
        int contentLength;
        /// <summary>
        /// Loaded once per item and then reused; hasReply never changes after construction, so an
        /// item only ever loads one of its two icons.
        /// </summary>
        NorvoZo.Image iconImage;

        internal CommentItem(CommentedText commentedText, ObteZo commentsViewer)
        {
            userName       = commentedText.UserName;
            // The hash of the CommentedText is the item's identity; lists, highlighting and
            // buttons find entries by comparing it.
            commentKey     = commentedText.GetHashCode();
            // True when RepliedComment is set; such items get the _Answer styles and the reply
            // icon, and the panel offers no reply to them.
            hasReply       = commentedText.RepliedComment != null;
            creationTime   = commentedText.CreationTime;
            highlightColor = commentedText.HighlightColor;
            commentText    = commentedText.Comment;
            viewer         = commentsViewer;
            isActive       = commentedText.Active;
            comment        = commentedText;
        }

        internal CommentedText Comment
        {
            get
            {
                return comment;
            }
        }

        internal int CommentKey
        {
            get
            {
                return commentKey;
            }
        }

        internal bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                // Hiding resets Start and Length to -1, so a hidden item never matches a click;
                // showing does not restore them, because InsertCommentText sets both before
                // IsActive is set to true.
                if (!(isActive = value))
                {
                    start  = -1;
                    length = -1;
                }
            }
        }

        internal bool HasReply
        {
            get
            {
                return hasReply;
            }
        }

        internal int Start
        {
            get
            {
                return start;
            }
            set
            {
                start = value;
            }
        }

        internal int Length
        {
            get
            {
                return length;
            }
        }

        // writes the comment block at the given position and returns its length
        internal int InsertCommentText(int position)
        {
            // The suffix picks the reply versions of the first line, content and user styles; the
            // bounds, content end and end styles are shared.
            string styleSuffix = hasReply ? "_Answer" : "";

            // The viewer switches to ReadAndSelect only while writing and returns to
            // CommentEditMode at the end; viewer.ayk.ᜁ(true) and ᜁ(false) bracket the same steps.
            viewer.ayk.ᜁ(true);
            viewer.EditMode      = EditMode.ReadAndSelect;
            viewer.InputPosition = new InputPosition(position);
            // start is read back from the input position, so it holds the place the viewer
            // actually put the caret.
            start                = viewer.InputPosition.TextPosition;

            // Each FormattingStyle assignment applies to the text written next. The block is, in
            // order: bounds line, first line, comment text, a break, content end line, user line
            // with icon, name and date, end line and a closing bounds line.
            viewer.Selection.FormattingStyle = "CommentBoundsStyle";
            viewer.Selection.Text            = " \r\n";
            viewer.Selection.FormattingStyle = "FirstLineStyle" + styleSuffix;
            viewer.Selection.Text            = "\r\n";
            viewer.Selection.FormattingStyle = "ContentRangeStyle" + styleSuffix;

            // Absolute start of the comment text here; it becomes relative to start a few lines
            // below.
            contentOffset         = viewer.Selection.Start;
            viewer.Selection.Text = commentText;
            // Example: "ab\r\ncd" counts as 5.
            contentLength         = commentText.Replace("\r\n", "\n").Length;

            // SubTextPart positions are 1-based, hence contentOffset + 1; the part is named key
            // plus _Comment and has the key as id, which is how HighlightComment and
            // RemoveCommentPart find it.
            SubTextPart contentPart = new SubTextPart(commentKey + "_Comment", commentKey, contentOffset + 1, contentLength);
            contentOffset -= start;
            contentPart.HighlightMode  = HighlightMode.Never;
            // Alpha 65 out of 255 makes the fill a partly transparent version of the comment's
            // colour; HighlightMode.Never keeps it off until the item is highlighted.
            contentPart.HighlightColor = Color.FromArgb(65, highlightColor);
            viewer.SubTextParts.Add(contentPart);

            viewer.Selection.Text            = "\r\n";
            viewer.Selection.FormattingStyle = "ContentEndStyle";
            viewer.Selection.Text            = "\r\n";
            viewer.Selection.FormattingStyle = "UserStyle" + styleSuffix;

            // The icon occupies this one position; its baseline is adjusted below.
            int imagePosition = viewer.Selection.Start;

            if (hasReply)
            {
                InsertReplyImage(viewer.Selection.Start);
            }
            else
            {
                InsertUserImage(viewer.Selection.Start);
            }

            // lower the image onto the text line
            viewer.Selection           = new Selection(imagePosition, 1) { Baseline = -46 };
            // Moving the caret just past the icon and setting Baseline 0 there keeps the name and
            // date that follow on the normal baseline.
            viewer.Selection.Start     = imagePosition + 1;
            viewer.Selection.Length    = 0;
            viewer.Selection.Baseline  = 0;

            // Name and date share the user style line; an empty name is replaced by a resource
            // text.
            viewer.Selection.Text = " " + GetUserName(userName) + " ";
            // The creation time is converted to local time and formatted with the current culture.
            viewer.Selection.Text = " (" + creationTime.ToLocalTime().ToString() + ")\r\n";

            viewer.Selection.FormattingStyle = "EndStyle";
            viewer.Selection.Text            = "\r\n";
            viewer.Selection.FormattingStyle = "CommentBoundsStyle";
            viewer.Selection.Text            = " \r\n";

            // Length is how far the caret moved from start, which covers every character of the
            // block; the caller shifts later items by it.
            length          = viewer.Selection.Start - start;
            viewer.EditMode = CommentsContentPanel.CommentEditMode;
            viewer.ayk.ᜁ(false);

            return length;
        }

        // removes the comment block and returns the change of length
        internal int RemoveCommentPart()
        {
            // Only active items own a block; with no viewer or for a hidden item the result is 0,
            // and nothing is shifted.
            if (viewer != null && isActive)
            {
                SubTextPartCollection parts = viewer.SubTextParts;
                // The content part is removed first, found by its name.
                parts.Remove(parts.GetItem(commentKey + "_Comment"), true, false);

                // A part spanning the whole block (Start + 1, as parts are 1-based) is added and
                // removed again; only when that removal reports success is -Length returned as the
                // shift for later items.
                SubTextPart blockPart = new SubTextPart("Comment_SubTextPart_" + commentKey, commentKey, Start + 1, Length);
                parts.Add(blockPart);
                blockPart.HighlightMode = HighlightMode.Always;

                if (parts.Remove(blockPart, false, false))
                {
                    return -Length;
                }
            }

            return 0;
        }

        // replaces the comment's text and returns the change of length
        internal int UpdateText(string text)
        {
            if (viewer != null && text != null)
            {
                // A null text changes nothing and returns 0.
                commentText = text;

                viewer.ayk.ᜁ(true);
                viewer.EditMode = EditMode.ReadAndSelect;

                // contentOffset is relative, so start + contentOffset is the text's present
                // absolute start; this depends on ShiftStart having kept start current.
                int contentStart  = start + contentOffset;
                int oldLength     = contentLength;

                viewer.Selection      = new Selection(contentStart, oldLength);
                // Writing over the old range replaces it and leaves the caret just after the new
                // text.
                viewer.Selection.Text = commentText;

                // A new content part covers the new text, again 1-based and with \r\n counted as
                // one.
                SubTextPart contentPart = new SubTextPart(commentKey + "_Comment", commentKey, contentStart + 1, commentText.Replace("\r\n", "\n").Length);
                contentPart.HighlightMode  = HighlightMode.Never;
                contentPart.HighlightColor = Color.FromArgb(65, highlightColor);
                viewer.SubTextParts.Add(contentPart);

                // Example: old length 5 and a new text of 11 characters leave the caret at
                // contentStart + 11, so delta is 6; contentLength becomes 11 and the block's
                // length grows by 6.
                int delta = viewer.Selection.Start - contentStart - oldLength;
                contentLength += delta;
                length        += delta;

                viewer.EditMode = CommentsContentPanel.CommentEditMode;
                viewer.ayk.ᜁ(false);

                return delta;
            }

            return 0;
        }

        private string GetUserName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                // The fallback text comes from the ObteZoCore resources, not from the panel's
                // m_rm.
                return resources.GetString("ID_COMMENTS_UNKNOWNUSER");
            }

            return name;
        }

        private void InsertUserImage(int position)
        {
            if (iconImage == null)
            {
                // The icon is read from an embedded resource; when it is missing or not an
                // UnmanagedMemoryStream, the as-cast gives null and the line keeps only its text.
                Assembly assembly = Assembly.GetExecutingAssembly();
                UnmanagedMemoryStream stream = assembly.GetManifestResourceStream("NorvoZo.Images.commentUser.svg") as UnmanagedMemoryStream;

                if (stream != null)
                {
                    iconImage = new NorvoZo.Image(stream);
                }
            }

            if (iconImage != null)
            {
                viewer.Images.Add(iconImage, position);
            }
        }

        private void InsertReplyImage(int position)
        {
            if (iconImage == null)
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                // Same loading as InsertUserImage but with the reply icon; it shares the iconImage
                // cache, which is fine since one item only ever calls one of the two.
                UnmanagedMemoryStream stream = assembly.GetManifestResourceStream("NorvoZo.Images.reply.svg") as UnmanagedMemoryStream;

                if (stream != null)
                {
                    iconImage = new NorvoZo.Image(stream);
                }
            }

            if (iconImage != null)
            {
                viewer.Images.Add(iconImage, position);
            }
        }
    }

    /// <summary>
    /// Ordered CommentItem entries, index i for document comment number i + 1. Writing, resizing or
    /// hiding one entry's block changes where the blocks after it start, so each such change ends
    /// with ShiftStart on the following entries.
    /// </summary>
    internal class CommentItemList : CollectionBase
    {
        ObteZo obteZo;
        
        /// <summary>
        /// Number of entries that currently have a block; reset to 0 by Clear through OnClear.
        /// </summary>
        int               activeCount;
        ObteZo viewer;

        internal CommentItemList(ObteZo commentsViewer)
        {
            viewer = commentsViewer;
        }

        /// <summary>
        /// An index outside 0 to Count - 1 throws, as the underlying list does.
        /// </summary>
        public CommentItem this[int number]
        {
            get
            {
                return (CommentItem)List[number];
            }
        }

        internal ObteZo ObteZo
        {
            get
            {
                return obteZo;
            }
            set
            {
                obteZo  = value;
            }
        }

        internal int ActiveCount
        {
            get
            {
                return activeCount;
            }
        }

        internal void AddEntry(CommentedText commentedText, bool shiftFollowing)
        {
            int index = commentedText.Number - 1;

            // insert at correct position
            if (index >= 0)
            {
                // Inserts the entry at Number - 1 and, for an active comment, writes its block
                // just before the first active entry found from that index on, or at the end of
                // the viewer text when none follows. Numbers below 1 are ignored. Setting Start to
                // Int32.MaxValue and reading it back gives the end position, held at 0 or above by
                // Math.Max.
                viewer.Selection.Start = Int32.MaxValue;
                
                int position  = Math.Max(0, viewer.Selection.Start);

                if (index < List.Count)
                {
                    // Example: entries 2 (hidden, Start -1) and 3 (Start 400) exist and a comment
                    // with Number 3 arrives. index is 2, the scan skips the hidden entry and takes
                    // 400, so the new block is written at 400 and entries from index 3 on move by
                    // its length.
                    for (int next = index;
                        next < List.Count;
                        next++)
                    {
                        if ((List[next] as CommentItem).IsActive == true)
                        {
                            position = (List[next] as CommentItem).Start;
                            break;
                        }
                    }
                }

                if (position >= 0)
                {
                    CommentItem item = new CommentItem(commentedText, viewer);
                    // Math.Min keeps a Number larger than Count + 1 from throwing; such an entry
                    // is appended at the end.
                    List.Insert(Math.Min(List.Count, index), item);

                    // Hidden comments still get an entry so indexes stay aligned with numbers, but
                    // no block and no count.
                    if (item.IsActive == true)
                    {
                        int insertedLength = item.InsertCommentText(position);

                        if (shiftFollowing)
                        {
                            // Shifting starts after the new entry, so its own Start is not moved.
                            ShiftStart(index + 1, insertedLength);
                        }

                        activeCount++;
                    }
                }
            }
        }

        internal void RemoveEntry(CommentedText commentedText)
        {
            int key           = commentedText.GetHashCode();
            CommentItem item;
            int index;

            if ((index = FindEntry(key, out item)) >= 0)
            {
                int delta           = item.RemoveCommentPart();

                List.Remove(item);
                // After the removal, index already names the next entry, so the shift starts
                // there; for a hidden entry delta is 0 and nothing moves.
                ShiftStart(index, delta);

                if (item.IsActive == true)
                {
                    activeCount--;
                }
            }
        }

        internal void SetEntryActive(CommentedText commentedText)
        {
            int key    = commentedText.GetHashCode();

            CommentItem item;
            int index;
       
            if ((index = FindEntry(key, out item)) >= 0)
            {
                if (commentedText.Active == true)
                {
                    // comment became active ==> show it again
                    if (item.IsActive == false)
                    {
                        // Same placement rule as AddEntry: before the next active entry from
                        // listIndex on, or at the end of the viewer text.
                        int listIndex                = commentedText.Number - 1;

                        viewer.Selection.Start = Int32.MaxValue;
                        int position = Math.Max(0, viewer.Selection.Start);

                        if (listIndex < List.Count)
                        {
                            for (int next = listIndex; next < List.Count; next++)
                            {
                                if ((List[next] as CommentItem).IsActive == true)
                                {
                                    position = (List[next] as CommentItem).Start;
                                    break;
                                }
                            }
                        }

                        if (position >= 0)
                        {
                            int insertedLength = item.InsertCommentText(position);

                            // Entries after this one move by the length of the block just written.
                            ShiftStart(listIndex + 1, insertedLength);
                        }

                        // Set after writing, since the setter only clears positions when the value
                        // is false.
                        item.IsActive = true;
                        activeCount++;
                    }
                }
                else if (item.IsActive == true)
                {
                    // comment became inactive ==> hide it

                    int delta = item.RemoveCommentPart();

                    // The hidden entry is still in the list at index, so it is shifted too;
                    // setting IsActive to false right after resets its Start to -1.
                    ShiftStart(index, delta);
                    item.IsActive = false;
                    activeCount--;
                }
            }
        }

        internal int FindEntry(int number, out CommentItem item)
        {
            // Linear search by CommentKey; -1 is the no-comment key and returns at once. The
            // result is the index and the item, or -1 and null.
            if (number == -1)
            {
                item = null;
                return -1;
            }

            for (int index = 0; index < List.Count; index++)
            {
                item = List[index] as CommentItem;

                if (item.CommentKey == number)
                {
                    return index;
                }
            }

            item = null;
            return -1;
        }

        internal void UpdateEntryText(CommentedText commentedText)
        {
            int key   = commentedText.GetHashCode();

            CommentItem item;

            int index;
            if ((index = FindEntry(key, out item)) >= 0)
            {
                int delta = item.UpdateText(commentedText.Comment);

                // The change in length moves every entry after the edited one.
                ShiftStart(index + 1, delta);
            }
        }

        void ShiftStart(int number, int delta)
        {
            // Adds delta to the Start of each entry from number to the end, hidden ones included;
            // a negative delta moves them back.
            for (int index = number; index < List.Count; index++)
            {
                (List[index] as CommentItem).Start += delta;
            }
        }


        protected override void OnClear()
        {
            base.OnClear();
            // Keeps ActiveCount at 0 after Clear, since no blocks remain listed.
            activeCount = 0;
        }
    }

    internal CommentsContentPanel(PanelAlignment panelAlignment,
                ObteZo obteZo,
                bool isDesignMode, Sidebar.SidebarContentLayout contentLayout, PointF dpi, Sidebar parentSidebar) : base(panelAlignment, obteZo,
         isDesignMode, contentLayout, dpi, parentSidebar)
    {
        // The label is used at once, so InitializeItems must have created it by this point; the
        // count reads 0 until the first refresh.
        commentsCountLabel.Text = m_rm.GetString("ID_COMMENTS_COUNT") + "0";

        // In design mode there is no viewer ObteZo, so no binder is created. Any code here
        // that uses commentsBinder has to allow for null.
        if (!isDesignMode)
        {
            // The binder is given the new viewer, and setting BoundObteZo subscribes to the
            // document and tries a first refresh.
            commentsBinder             = new CommentsBinder(commentsViewer, this);
            commentsBinder.BoundObteZo = obteZo;
        }
    }

    internal static EditMode CommentEditMode
    {
        get
        {
            // The viewer is read-only for the user; InsertCommentText and UpdateText switch to
            // ReadAndSelect for their writes and come back to this.
            return EditMode.ReadOnly;
        }
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);

        // The binder's refresh, reset and style steps do nothing until the viewer has a handle, so
        // one is forced here and the list is filled right after.
        if (commentsViewer != null && commentsViewer.IsHandleCreated == false)
        {
            commentsViewer.CreateControl();
        }

        if (commentsBinder != null && ObteZo != null)
        {
            // Skipped in design mode, where there is no binder.
            commentsBinder.RefreshComments();
        }

    }

    // updates content when comments table is shown
    internal override void UpdateContent()
    {
        if (IsSidebarShown && commentsBinder != null && ObteZo != null)
            commentsBinder.RefreshComments();
    }

    #region layout
    internal override void DoLayout()
    {
        // Resumes the inner controls first and the panel last, the reverse of DoSuspendLayout;
        // passing false defers layout to the PerformLayout call after each.
        viewerContainer.ResumeLayout(false);
        viewerContainer.PerformLayout();

        viewerBorder.ResumeLayout(false);
        viewerBorder.PerformLayout();
        
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    internal override void DoSuspendLayout()
    {
        // Creates every control but places none; SetDialogAlignment and SetPanelLayout put them
        // into the grid, and design mode gets a plain white Control under the viewer's name.
        this.SuspendLayout();
        viewerBorder.SuspendLayout();
        viewerContainer.SuspendLayout();
    }

    internal override void InitializeItems()
    {
        commentsCountLabel = new Label();
        commentsCountLabel.Name                = Sidebar.CommentsItem.TXITEM_CommentsCount.ToString();
        commentsCountLabel.Dock                = DockStyle.Left;
        commentsCountLabel.TextAlign           = ContentAlignment.MiddleLeft;
        commentsCountLabel.AutoSize            = true;

        refreshButton                 = new CommentsIconButton(Sidebar.SidebarContentLayout.Comments);
        refreshButton.Name                = Sidebar.CommentsItem.TXITEM_CommentsRefresh.ToString();
        refreshButton.TabStop             = false;
        refreshButton.Click               += TXITEM_CommentsRefreshItem_Click;

        viewerBorder               = new TableLayoutPanel();
        viewerBorder.Dock             = DockStyle.Fill;
        viewerBorder.BackColor                  = SystemColors.ActiveBorder;
        viewerBorder.Padding                    = new Padding(0);
        viewerBorder.RowCount                   = 1;
        viewerBorder.ColumnCount                = 1;

        viewerContainer                   = new Panel();
        viewerContainer.Dock                 = DockStyle.Fill;
        viewerContainer.Margin                     = new Padding(1);
        viewerContainer.Padding                    = new Padding(10, 0, 0, 0);
        viewerContainer.BackColor                  = Color.White;
        viewerBorder.Controls.Add(viewerContainer, 0, 0);
        

        buttonPanel               = new TableLayoutPanel();
        buttonPanel.Dock             = DockStyle.Bottom;
        
        buttonPanel.AutoSize         = true;
        buttonPanel.AutoSizeMode     = AutoSizeMode.GrowAndShrink;

        deleteButton = new Button();
        deleteButton.Name                = Sidebar.CommentsItem.TXITEM_DeleteComment.ToString();
        deleteButton.AutoSize            = true;
        deleteButton.AutoSizeMode        = AutoSizeMode.GrowAndShrink;
        deleteButton.Dock                = DockStyle.Top;
        deleteButton.Enabled             = false;
        deleteButton.Text                = m_rm.GetString("ID_COMMENTS_DELETE");
        deleteButton.UseVisualStyleBackColor   = true;
        deleteButton.Click               += TXITEM_DeleteComment_Click;

        // The delete-all button is only created for use without a parent sidebar; the dialog
        // layout gives it an extra row.
        if (ParentSidebar == null)
        {
            deleteAllButton = new Button();
            deleteAllButton.Name                = CommentsDialog.DialogItem.TXITEM_DeleteAllComments.ToString();
            deleteAllButton.AutoSize            = true;
            deleteAllButton.AutoSizeMode        = AutoSizeMode.GrowAndShrink;
            deleteAllButton.Dock                = DockStyle.Top;
            deleteAllButton.Enabled             = false;
            deleteAllButton.Text                = m_rm.GetString("ID_COMMENTS_DELETE_ALL");
            deleteAllButton.UseVisualStyleBackColor   = true;
            deleteAllButton.Click               += TXITEM_DeleteAllComments_Click;
        }

        editButton = new Button();
        editButton.Name                = Sidebar.CommentsItem.TXITEM_EditComment.ToString();
        editButton.Dock                = DockStyle.Top;
        editButton.AutoSize            = true;
        editButton.AutoSizeMode        = AutoSizeMode.GrowAndShrink;
        editButton.Enabled             = false;
        editButton.Text                = m_rm.GetString("ID_COMMENTS_EDIT");
        editButton.UseVisualStyleBackColor   = true;
        editButton.Click               += TXITEM_EditComment_Click;

        this.replyButton = new Button();
        this.replyButton.Name          = Sidebar.CommentsItem.TXITEM_ReplyComment.ToString();
        this.replyButton.Dock          = DockStyle.Top;
        this.replyButton.AutoSize      = true;
        this.replyButton.AutoSizeMode  = AutoSizeMode.GrowAndShrink;
        this.replyButton.Enabled       = false;
        this.replyButton.Text          = m_rm.GetString("ID_COMMENTS_REPLY");
        this.replyButton.UseVisualStyleBackColor = true;
        this.replyButton.Click         += TXITEM_ReplyComment_Click;

        this.closeButton = new Button();
        this.closeButton.Name          = Sidebar.CommentsItem.TXITEM_Close.ToString();
        this.closeButton.Dock          = DockStyle.Top;
        this.closeButton.AutoSize      = true;
        this.closeButton.AutoSizeMode  = AutoSizeMode.GrowAndShrink;
        this.closeButton.Text          = m_rm.GetString("ID_COMMENTS_CLOSE");
        this.closeButton.UseVisualStyleBackColor = true;
        this.closeButton.Visible = false;
        this.closeButton.Click += TXITEM_Close_Click;

        if (!m_bIsDesignMode)
        {
            commentsViewer = new ObteZo();
            commentsViewer.AcceptsTab = false;
            commentsViewer.Name                  = Sidebar.CommentsItem.TXITEM_CommentsViewer.ToString();
            commentsViewer.Dock                  = DockStyle.Fill;
            commentsViewer.ViewMode              = ViewMode.FloatingText;
            commentsViewer.ScrollBars           = System.Windows.Forms.ScrollBars.Both;
            commentsViewer.AllowDrag             = false;
            commentsViewer.AllowDrop             = false;
            commentsViewer.AllowUndo             = false;
            // The viewer is read-only, without undo, drag or drop, and shows no control
            // characters.
            commentsViewer.EditMode              = CommentEditMode;
            commentsViewer.DocumentTargetMarkers = false;
            commentsViewer.ControlChars          = false;
            commentsViewer.FieldCursor           = Cursors.Default;

            // Items are registered by name only outside design mode.
            m_dicItems.Add(commentsCountLabel.Name, commentsCountLabel);
            m_dicItems.Add(refreshButton.Name, refreshButton);
            m_dicItems.Add(commentsViewer.Name, commentsViewer);
            m_dicItems.Add(deleteButton.Name, deleteButton);
            if (deleteAllButton != null)
                m_dicItems.Add(deleteAllButton.Name, deleteAllButton);
            m_dicItems.Add(editButton.Name, editButton);
            m_dicItems.Add(this.replyButton.Name, this.replyButton);
            m_dicItems.Add(this.closeButton.Name, this.closeButton);
        }
        else
        {
            designViewer = new Control();
            designViewer.Name                  = Sidebar.CommentsItem.TXITEM_CommentsViewer.ToString();
            designViewer.Dock                  = DockStyle.Fill;
            designViewer.BackColor             = Color.White;
        }

        this.Name                = "TXITEM_MainPanel";
        this.TabIndex            = 99999;
    }

    internal override void AwareOfDPI_Intialize()
    {
        // Skipped entirely while m_pntDpi is empty; margins and sizes are set from DpiScaler.ᜀ
        // calls with SidebarMetrics values and the panel's DPI.
        if (m_pntDpi.IsEmpty == false)
        {
            commentsCountLabel.Margin = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜈ, m_pntDpi);

            viewerBorder.Margin = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜊ, m_pntDpi);

            refreshButton.Margin = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜉ, m_pntDpi);

            refreshButton.pᜀ = DpiScaler.ᜀ(Sidebar.CommentsItem.TXITEM_CommentsRefresh.ToString(), ImageKind.Command16x16, DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜆ, m_pntDpi), m_pntDpi);
            // Minimum and maximum size get the same value, fixing the refresh button's size.
            refreshButton.MinimumSize = refreshButton.MaximumSize = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜆ, m_pntDpi);

            if (commentsViewer != null)
            {
                commentsViewer.Margin = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜋ, m_pntDpi);
            }

            if (deleteAllButton != null)
            {
                deleteAllButton.MinimumSize = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜇ, m_pntDpi);
            }

            deleteButton.MinimumSize = editButton.MinimumSize = this.replyButton.MinimumSize =
this.closeButton.MinimumSize = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜇ, m_pntDpi);
        }
    }
    internal override void SetDialogAlignment()
    {
        // Clears every placement and rebuilds a three-column grid for the dialog: count and
        // refresh in the top row, the viewer in column 0 beside a column of buttons, and the close
        // button in its own panel at the bottom.
        Controls.Clear();
        viewerContainer.Controls.Clear();
        ColumnStyles.Clear();
        RowStyles.Clear();
        buttonPanel.Controls.Clear();
        buttonPanel.ColumnStyles.Clear();
        buttonPanel.RowStyles.Clear();

        Control c         = m_bIsDesignMode ? designViewer : commentsViewer;
        // The viewer is docked to fill, so its own size is kept at 1 by 1 to keep it from pushing
        // the auto-sized grid larger.
        c.Height              = 1;
        c.Width               = 1;

        this.AutoSize                               = true;
        this.AutoSizeMode                                = System.Windows.Forms.AutoSizeMode.GrowOnly;

        ColumnCount                          = 3;
        ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        ColumnStyles.Add(new ColumnStyle());
        ColumnStyles.Add(new ColumnStyle());

        // addIndex is 1 when the delete-all button exists. Example with it: delete in row 1,
        // delete all in row 2, edit in row 3, reply in row 4, the viewer spans rows 1 to 5, row 5
        // takes the spare height and the button panel sits in row 6; without it everything from
        // edit on moves up one row.
        int addIndex                                   = deleteAllButton == null ? 0 : 1;
        RowCount                             = 7 + addIndex;
        RowStyles.Add(new RowStyle());
        RowStyles.Add(new RowStyle());
        RowStyles.Add(new RowStyle());
        RowStyles.Add(new RowStyle());
        if (addIndex == 1) RowStyles.Add(new RowStyle());
        RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        RowStyles.Add(new RowStyle());

        Controls.Add(commentsCountLabel, 0, 0);
        Controls.Add(refreshButton, 2, 0);
        Controls.Add(viewerBorder, 0, 1);
        SetRowSpan(viewerBorder, 4 + addIndex);
        SetColumnSpan(viewerBorder, 1);

        if (!m_bIsDesignMode)
        {
            viewerContainer.Controls.Add(commentsViewer);
        }
        else
        {
            viewerContainer.Controls.Add(designViewer);
        }

        Controls.Add(deleteButton, 1, 1);
        SetColumnSpan(deleteButton, 2);
        if (addIndex == 1)
        {
            deleteAllButton.TabIndex = 0;
            Controls.Add(deleteAllButton, 1, 2);
            SetColumnSpan(deleteAllButton, 2);
        }
        Controls.Add(editButton, 1, 2 + addIndex);
        SetColumnSpan(editButton, 2);
        Controls.Add(this.replyButton, 1, 3 + addIndex);
        SetColumnSpan(this.replyButton, 2);

        buttonPanel.RowCount           = 1;
        buttonPanel.ColumnCount        = 2;

        buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

        buttonPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        buttonPanel.Controls.Add(this.closeButton, 1, 0);
        // The close button is shown in the dialog, or in a sidebar that is not pinned.
        this.closeButton.Visible = ParentSidebar == null || ParentSidebar.IsPinned == false;

        Controls.Add(buttonPanel, 0, 5 + addIndex);
        SetColumnSpan(buttonPanel, 3);

        // Every tab index is 0.
        buttonPanel.TabIndex          = 0;
        if (commentsViewer != null) commentsViewer.TabIndex           = 0;
        deleteButton.TabIndex        = 0;
        editButton.TabIndex        = 0;
        this.replyButton.TabIndex     = 0;
        this.closeButton.TabIndex     = 0;

        base.SetDialogAlignment();
    }

    internal override void AwareOfDPI_Dialog()
    {
        // The dialog layout has its own metrics for viewer minimum size, padding and each button's
        // margin, delete-all included when present.
        viewerContainer.MinimumSize           = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜃ, m_pntDpi);
        this.Padding            = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜂ, m_pntDpi);

        deleteButton.Margin             = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜌ, m_pntDpi);
        if (deleteAllButton != null)
            deleteAllButton.Margin             = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜍ, m_pntDpi);
        editButton.Margin            = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜎ, m_pntDpi);
        this.replyButton.Margin       = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜏ, m_pntDpi);
        this.closeButton.Margin       = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜐ, m_pntDpi);

        base.AwareOfDPI_Dialog();
    }

    internal override void SetHorizontalAlignment()
    {
        // Horizontal and vertical placements share SetPanelLayout and differ only in the viewer's
        // size and their DPI metrics.
        SetPanelLayout();
        base.SetHorizontalAlignment();
    }

    internal override void AwareOfDPI_Horizontal()
    {
        viewerContainer.MinimumSize           = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜅ, m_pntDpi);
        this.Padding = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜁ, m_pntDpi);

        deleteButton.Margin             = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜑ, m_pntDpi);
        editButton.Margin            = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜒ, m_pntDpi);
        this.replyButton.Margin       = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜓ, m_pntDpi);

        base.AwareOfDPI_Horizontal();
    }

    internal override void SetVerticalAlignment()
    {
        SetPanelLayout();
        base.SetVerticalAlignment();
    }

    internal override void AwareOfDPI_Vertical()
    {
        viewerContainer.MinimumSize           = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜄ, m_pntDpi);
        this.Padding = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜀ, m_pntDpi);

        deleteButton.Margin             = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜑ, m_pntDpi);
        editButton.Margin             = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜒ, m_pntDpi);
        this.replyButton.Margin          = DpiScaler.ᜀ(MetricsLayout.SidebarMetrics.pᜓ, m_pntDpi);

        base.AwareOfDPI_Vertical();
    }

    internal override void UpdateObteZoBindings(ObteZo oldObtezo, ObteZo newObteZo)
    {
        if (commentsBinder != null)
        {
            // Only newObteZo is used; the BoundObteZo setter detaches from whatever document the
            // binder held before.
            commentsBinder.BoundObteZo = newObteZo;
        }
    }

    #endregion

    protected override void OnContentPanelGotFocus()
    {
        // The main ObteZo's InactiveMarker is turned on while this panel has focus and off again
        // when it loses focus.
        if (ObteZo != null)
            ObteZo.InputPosition.InactiveMarker = true;

        base.OnContentPanelGotFocus();
    }

    protected override void OnContentPanelLostFocus()
    {
        if (ObteZo != null)
            ObteZo.InputPosition.InactiveMarker = false;

        base.OnContentPanelLostFocus();
    }

    void TXITEM_CommentsRefreshItem_Click(object item, EventArgs e)
    {
        // A full rebuild from the bound document.
        commentsBinder.RefreshComments();
    }

    void TXITEM_DeleteComment_Click(object item, EventArgs e)
    {
        if (selectedComment != null && ObteZo != null)
        {
            CommentedText comment = null;
            CommentCollection tcColl         = ObteZo.Comments;

            int count       = tcColl.Count;

            for (int index = 1; index <= count; index++)
            {
                comment = tcColl[index];

                // Finds the document comment whose hash equals the selected item's key, scanning
                // numbers 1 to Count, and removes only the first match. The list is not edited
                // here; it follows through the CommentDeleted event.
                if (selectedComment.CommentKey == comment.GetHashCode())
                {
                    tcColl.Remove(comment);
                    break;
                }
            }
        }
    }

    void TXITEM_DeleteAllComments_Click(object item, EventArgs e)
    {
        if (ObteZo != null)
        {
            CommentCollection cc = ObteZo.Comments;

            CommentCollection.CommentedTextEnumerator enumer = cc.GetEnumerator();
            CommentedText cct            = null;

            while (enumer.MoveNext())
            {
                cct       = enumer.Current as CommentedText;

                // The enumerator is reset after each successful removal because the collection has
                // changed; the loop ends once MoveNext finds nothing left.
                if (cc.Remove(cct) == true)
                {
                    // resetting iterator
                    enumer.Reset();
                }
            }

            // This handler is attached only to deleteAllButton, so that button exists whenever it
            // runs.
            deleteAllButton.Enabled   = cc.Count > 0;
        }
    }

    void TXITEM_EditComment_Click(object item, EventArgs e)
    {
        if (selectedComment != null && ObteZo != null)
        {
            CommentedText comment = null;
            CommentCollection tcColl         = ObteZo.Comments;

            int count       = tcColl.Count;

            for (int index = 1; index <= count; index++)
            {
                comment = tcColl[index];

                if (selectedComment.CommentKey == comment.GetHashCode())
                {
                    // Same lookup by hash as delete; the list updates through the document's
                    // CommentChanged event, not here.
                    comment.EditComment();
                    break;
                }
            }
        }
    }

    void TXITEM_ReplyComment_Click(object item, EventArgs e)
    {
        if (selectedComment != null && ObteZo != null)
        {
            CommentedText comment = null;
            CommentCollection tcColl         = ObteZo.Comments;

            int count       = tcColl.Count;

            for (int index = 1; index <= count; index++)
            {
                comment = tcColl[index];

                if (selectedComment.CommentKey == comment.GetHashCode())
                {
                    // Same lookup by hash; the reply button and menu entry are only enabled for
                    // items that are not replies.
                    comment.ReplyToComment();
                    break;
                }
            }
        }
    }

    void SetPanelLayout()
    {
        Controls.Clear();
        viewerContainer.Controls.Clear();
        ColumnStyles.Clear();
        RowStyles.Clear();
        buttonPanel.Controls.Clear();
        buttonPanel.ColumnStyles.Clear();
        buttonPanel.RowStyles.Clear();

        Control c = m_bIsDesignMode ? designViewer : commentsViewer;
        // Two-column grid for sidebar placements: count and refresh in row 0, the viewer across
        // both columns in row 1, which takes the spare height, and delete, edit and reply side by
        // side in the button panel in row 2. The close button is hidden and the delete-all button
        // is not placed.
        switch (m_cpaPanelAlignment)
        {
            case PanelAlignment.Horizontal:
            {
                // The viewer fills its cell, so only the fixed dimension matters: 110 high when
                // horizontal, 200 wide when vertical, the other kept at 1.
                c.Height   = 110;
                c.Width    = 1;
                break;
            }
            case PanelAlignment.Vertical:
            {
                c.Height  = 1;
                c.Width   = 200;
                break;
            }                  
        }

        this.AutoSize                               = true;
        this.AutoSizeMode                                = System.Windows.Forms.AutoSizeMode.GrowOnly;
        ColumnCount                          = 2;
        ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        ColumnStyles.Add(new ColumnStyle());
        RowCount                             = 3;
        RowStyles.Add(new RowStyle());
        RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        RowStyles.Add(new RowStyle());
        Controls.Add(commentsCountLabel, 0, 0);
        Controls.Add(refreshButton, 1, 0);
        Controls.Add(viewerBorder, 0, 1);
        SetRowSpan(viewerBorder, 1);
        SetColumnSpan(viewerBorder, 2);
        if (!m_bIsDesignMode)
        {
            viewerContainer.Controls.Add(commentsViewer);
        }
        else
        {
            viewerContainer.Controls.Add(designViewer);
        }
        buttonPanel.RowCount           = 1;
        buttonPanel.ColumnCount        = 4;
        buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        // The last column takes the spare width, keeping the three buttons packed on the left.
        buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        buttonPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        buttonPanel.Controls.Add(deleteButton, 0, 0);
        buttonPanel.SetColumnSpan(deleteButton, 1);
        buttonPanel.Controls.Add(editButton, 1, 0);
        buttonPanel.SetColumnSpan(editButton, 1);
        buttonPanel.Controls.Add(this.replyButton, 2, 0);
        buttonPanel.SetColumnSpan(this.replyButton, 1);
        this.closeButton.Visible = false;
        Controls.Add(buttonPanel, 0, 2);
        SetColumnSpan(buttonPanel, 2);
    }

    internal void SetSelectedComment(CommentItem item)
    {
        selectedComment = item;

        // Delete and edit need any selected item; null disables all three buttons.
        deleteButton.Enabled = 
editButton.Enabled      = !(item == null);

        // Reply is enabled only for an item that is not itself a reply.
        this.replyButton.Enabled = item != null && item.HasReply == false;
    }
}
