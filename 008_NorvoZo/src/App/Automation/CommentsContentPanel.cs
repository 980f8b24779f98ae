/*
 * Shows the comments of a bound ObteZo as a read-only list inside a second ObteZo viewer, with
 * refresh, delete, edit and reply buttons, laid out for a horizontal or vertical sidebar or for a
 * dialog. The panel builds its controls in InitializeItems and places them in SetDialogAlignment
 * or SetSidebarLayout. Its CommentsManager follows the bound control's comment events and keeps a
 * CommentEntryCollection in step with them. Each CommentEntry writes one block of text into the
 * viewer and reports how far later blocks must shift. Selection runs both ways, keyed by the
 * comment's hash code, with -1 meaning nothing is selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorvoZo;
using Color = System.Drawing.Color;
using NativePoint = global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativePoint;

namespace App.Automation
{
    // CommentsContentPanel will be displayed in CommentsSidebar and CommentsDialog
    internal partial class CommentsContentPanel : NorvoZo.WPF.ContentPanel
    {
        #region PRIVATE FIELDS
        // Comments Count
        internal System.Windows.Controls.Label CountLabel;
        // RefreshButton
        private NorvoZo.WPF.ContentPanel.RefreshButton refreshButton;
        /// <summary>
        /// Read-only ObteZo that renders every comment as a block of text. It is created only
        /// outside design mode; in the designer commentBoundingGrid is built instead and takes its
        /// place in the layout, so exactly one of the two is non-null after InitializeItems.
        /// </summary>
        private NorvoZo.WPF.ObteZo commentViewer;
        // DialogButtonGroup
        private System.Windows.Controls.Grid dialogButtonGroup;
        // TXITEM_DeleteComment
        private System.Windows.Controls.Button deleteCommentButton;
        // TXITEM_DeleteAllComments
        private System.Windows.Controls.Button deleteAllCommentsButton;
        // TXITEM_EditComment
        private System.Windows.Controls.Button editCommentButton;
        // TXITEM_ReplyComment
        private System.Windows.Controls.Button replyCommentButton;
        // TXITEM_Close
        private System.Windows.Controls.Button closeButton;
        // TXITEM_CommentFrame
        private System.Windows.Controls.Grid commentFrame;
        // TXITEM_CommentViewerFrame
        private System.Windows.Controls.Grid commentViewerFrame;
        // TXITEM_CommentButtonGroup
        private System.Windows.Controls.Grid commentButtonGroup;
        // TXITEM_CommentBoundingGrid
        private System.Windows.Controls.Grid commentBoundingGrid;
        
        // CommentsPanelFunctions
        internal CommentsContentPanel.CommentsManager Manager;
        // ActiveComment
        private CommentsContentPanel.CommentEntry activeEntry;
        // ScreenSize
        private System.Windows.Point dpi = new System.Windows.Point(96, 96);
        /// <summary>
        /// Starts as Size.Empty and is replaced by CalculatePreferredSize in the constructor and
        /// after each layout method. MeasureOverride takes its height for Horizontal alignment, its
        /// width for Vertical and both for Dialog, so it must be recomputed whenever margins or
        /// minimum sizes change.
        /// </summary>
        private System.Windows.Size preferredSize = System.Windows.Size.Empty;
        #endregion

        // Constructors
        #region CONSTRUCTORS

        internal CommentsContentPanel(
            NorvoZo.WPF.ContentPanel.ContentPanelAlignment contentPanelAlignment,
            NorvoZo.WPF.ObteZo obteZo, NorvoZo.WPF.Sidebar.SidebarContentLayout sidebarLayout, NorvoZo.WPF.Sidebar parentSidebar)
            : base(contentPanelAlignment, obteZo, sidebarLayout, parentSidebar)
        {
            // Values are set and panel will be initialized
            CountLabel.Content = NorvoZo.WPF.ContentPanel.GetAcceleratorResourceString("ID_COMMENTS_COUNT") +
                "0";
            
            // The designer gets no CommentsManager, so Manager stays null there, which
            // UpdateObteZoBindings checks before use. commentViewer must already exist here,
            // because the manager subscribes to its events at once.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // Instantiate function object and save reference to obtezo
                Manager = new CommentsContentPanel.CommentsManager(commentViewer, this);
                // Assigning the property subscribes the manager to the bound control's comment
                // events and tries a full RefreshEntries. That refresh does nothing yet unless the
                // sidebar is shown and the viewer's core is created; Viewer_Loaded repeats it
                // later.
                Manager.BoundObteZo = obteZo;
            }

            // Measured once here for the initial state; SetDialogAlignment and SetSidebarLayout
            // recompute it after they change margins and minimum sizes.
            preferredSize = CalculatePreferredSize(this);
            // Device DPI can only be read once the panel is attached to a presentation source, so
            // it is taken on Loaded rather than here.
            this.Loaded +=new RoutedEventHandler(OnLoaded);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Device pixels per 96 logical units, as a point; it remains (96, 96) until OnLoaded finds
        /// a presentation source, and the context menu uses its X value to size its icons.
        /// </summary>
        internal System.Windows.Point Dpi
        {
            get
            {
                return this.dpi;
            }
        }

        /// <summary>
        /// Every internal write into the viewer switches it to ReadAndSelect and ends by restoring
        /// this mode, as InsertIntoDocument, UpdateText and ResetComments all do, so the list is
        /// read-only between writes.
        /// </summary>
        internal static NorvoZo.EditMode CommentsEditMode
        {
            get
            {
                return NorvoZo.EditMode.ReadOnly;
            }
        }

        #endregion

        #region Overridden Methods

        protected override void OnIsKeyboardFocusWithinChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
        }

        /// <summary>
        /// Pins the size on the axis the host does not stretch to preferredSize plus the panel's
        /// own margins, and lets the other axis follow the constraint and the base measurement.
        /// Example for Horizontal: a preferredSize height of 200 and margins of 8 give a measuring
        /// height of 216; if the base reports 230 the result height is 230, if it reports 180 it
        /// stays 216.
        /// </summary>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            Size s, s2;
            double xMarginSum = Margin.Left + Margin.Right;
            double yMarginSum = Margin.Top + Margin.Bottom;

            switch (this.m_cpaPanelAlignment)
            {
                case ContentPanelAlignment.Horizontal:
                    s = new Size(constraint.Width, preferredSize.Height + yMarginSum);
                    s2 = base.MeasureOverride(s);
                    return new Size(s2.Width, Math.Max(s.Height, s2.Height));
                case ContentPanelAlignment.Vertical:
                    s = new Size(preferredSize.Width + xMarginSum, constraint.Height);
                    s2 = base.MeasureOverride(s);
                    return new Size(Math.Max(s.Width, s2.Width), s2.Height);
                // A dialog fixes both axes the same way, so the panel is never measured smaller
                // than its preferred size plus margins in either direction.
                case ContentPanelAlignment.Dialog:
                    s = new Size(preferredSize.Width + xMarginSum, preferredSize.Height + yMarginSum);
                    s2 = base.MeasureOverride(s);
                    return new Size(Math.Max(s.Width, s2.Width), Math.Max(s.Height, s2.Height));
            }
            // Any other alignment value measures with the caller's constraint unchanged.
            return base.MeasureOverride(constraint);
        }

        #endregion

        #region Abstract Class Implementations

        /// <summary>
        /// Creates and configures every control but places none of them; SetDialogAlignment or
        /// SetSidebarLayout later puts them into grids. The delete-all button exists only when the
        /// panel has no parent sidebar, and design mode decides whether commentViewer or
        /// commentBoundingGrid is built, so later methods test for null or design mode before
        /// touching these.
        /// </summary>
        internal override void InitializeItems()
        {
           //initialize every single Item, that will be used on this panel
           CountLabel = new System.Windows.Controls.Label();
            // assess item name
            CountLabel.Name = NorvoZo.WPF.Sidebar.CommentsItem.TXITEM_CommentsCount.ToString();
            // align bounding
            CountLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            CountLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            CountLabel.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            CountLabel.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            // set default font + size to fit with other controls
            CountLabel.FontFamily = m_ffFontFamily;
            // Font family and size come from fields of the base panel, so the label matches the
            // other panel content.
            CountLabel.FontSize = m_dFontSize;
            // add padding and margin
            CountLabel.Padding = new System.Windows.Thickness(0, 0, 0, 0);
            CountLabel.Margin = new System.Windows.Thickness(0, 0, 0, 0);

            // Initialize TXITEM_CommentsRefreshButton
            refreshButton = new NorvoZo.WPF.ContentPanel.RefreshButton(NorvoZo.WPF.Sidebar.SidebarContentLayout.Comments);
            // assess item name
            refreshButton.Name = NorvoZo.WPF.Sidebar.CommentsItem.TXITEM_CommentsRefresh.ToString();
            // Refreshing rebuilds the whole comment list through Manager.RefreshEntries.
            refreshButton.Click += new RoutedEventHandler(RefreshButton_Click);
            
            // Initialize TXITEM_CommentFrame
            commentFrame = new System.Windows.Controls.Grid();
            // The grey background shows only where commentViewerFrame leaves room: its uniform
            // margin of 1 and white background turn this grid into a one-unit border around the
            // viewer.
            commentFrame.Background = SystemColors.ActiveBorderBrush;
            commentFrame.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            commentFrame.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            // The top margin of 8 puts a gap above the framed list.
            commentFrame.Margin = new Thickness(0, 8, 0, 0);

            // Initialize TXITEM_CommentViewerFrame
            commentViewerFrame = new System.Windows.Controls.Grid();
            commentViewerFrame.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            commentViewerFrame.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            commentViewerFrame.Margin= new System.Windows.Thickness(1);
            commentViewerFrame.Background = new SolidColorBrush(Colors.White);
            
            // Initialize button group
            dialogButtonGroup = new System.Windows.Controls.Grid();
            dialogButtonGroup.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            dialogButtonGroup.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            dialogButtonGroup.Margin = new Thickness(0, 0, 0, 0);

            commentButtonGroup = new System.Windows.Controls.Grid();
            commentButtonGroup.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            commentButtonGroup.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            commentButtonGroup.Margin = new Thickness(0, 0, 0, 0);
            // Initialize TXITEM_DeleteComment
            deleteCommentButton = new System.Windows.Controls.Button();
            // assess item name
            deleteCommentButton.Name = NorvoZo.WPF.Sidebar.CommentsItem.TXITEM_DeleteComment.ToString();
            deleteCommentButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            deleteCommentButton.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            // Delete, edit and reply start disabled; SelectEntry enables them once a comment is
            // selected and disables them again when the selection is cleared.
            deleteCommentButton.IsEnabled = false;
            // set button size to fit with other controls
            deleteCommentButton.MinWidth = 75;
            deleteCommentButton.MinHeight = 23;
            deleteCommentButton.Padding = new System.Windows.Thickness(3, 0, 3, 0);
            deleteCommentButton.Content = NorvoZo.WPF.ContentPanel.GetAcceleratorResourceString("ID_COMMENTS_DELETE");
            deleteCommentButton.Click += new System.Windows.RoutedEventHandler(this.DeleteCommentButton_Click);

            // Initialize TXITEM_DeleteAllComments
            if (this.ParentSidebar == null)
            {
                //ParentSidebar = null - > ContentPanel is not part of a sidebar - > ContentPanel is part of the dialog
                deleteAllCommentsButton = new System.Windows.Controls.Button();
                // assess item name
                deleteAllCommentsButton.Name = NorvoZo.WPF.CommentsDialog.DialogItem.TXITEM_DeleteAllComments.ToString();
                // Created only in the dialog, so in a sidebar this field stays null;
                // SelectComment, the layout code and the namescope methods check for that before
                // using it.
                deleteAllCommentsButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                deleteAllCommentsButton.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                deleteAllCommentsButton.IsEnabled = false;
                // set button size to fit with other controls
                deleteAllCommentsButton.MinWidth = 75;
                deleteAllCommentsButton.MinHeight = 23;
                deleteAllCommentsButton.Padding = new System.Windows.Thickness(3, 0, 3, 0);
                deleteAllCommentsButton.Content = NorvoZo.WPF.ContentPanel.GetAcceleratorResourceString("ID_COMMENTS_DELETE_ALL");
                deleteAllCommentsButton.Click += new System.Windows.RoutedEventHandler(this.DeleteAllCommentsButton_Click);
            }
            
            // Initialize TXITEM_EditComment
            editCommentButton = new System.Windows.Controls.Button();
            // assess item name
            editCommentButton.Name = NorvoZo.WPF.Sidebar.CommentsItem.TXITEM_EditComment.ToString();
            editCommentButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            editCommentButton.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            // set button size to fit with other controls
            editCommentButton.MinWidth = 75;
            editCommentButton.MinHeight = 23;
            editCommentButton.IsEnabled = false;
            editCommentButton.Padding = new System.Windows.Thickness(3, 0, 3, 0);
            editCommentButton.Content = NorvoZo.WPF.ContentPanel.GetAcceleratorResourceString("ID_COMMENTS_EDIT");
            editCommentButton.Click += new System.Windows.RoutedEventHandler(this.EditCommentButton_Click);

            // Initialize TXITEM_ReplyComment
            this.replyCommentButton = new System.Windows.Controls.Button();
            // assess item name
            this.replyCommentButton.Name = NorvoZo.WPF.Sidebar.CommentsItem.TXITEM_ReplyComment.ToString();
            this.replyCommentButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.replyCommentButton.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            // set button size to fit with other controls
            this.replyCommentButton.MinWidth = 75;
            this.replyCommentButton.MinHeight = 23;
            this.replyCommentButton.IsEnabled = false;
            this.replyCommentButton.Padding = new System.Windows.Thickness(3, 0, 3, 0);
            this.replyCommentButton.Content = NorvoZo.WPF.ContentPanel.GetAcceleratorResourceString("ID_COMMENTS_REPLY");
            this.replyCommentButton.Click += new System.Windows.RoutedEventHandler(this.ReplyCommentButton_Click);

            // Initialize TXITEM_Close
            this.closeButton = new System.Windows.Controls.Button();
            // assess item name
            this.closeButton.Name = NorvoZo.WPF.Sidebar.CommentsItem.TXITEM_Close.ToString();
            // align bounding
            this.closeButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.closeButton.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            // set button size to fit with other controls
            this.closeButton.MinWidth = 75;
            this.closeButton.MinHeight = 23;
            this.closeButton.Padding = new System.Windows.Thickness(3, 0, 3, 0);
            this.closeButton.Content = NorvoZo.WPF.ContentPanel.GetAcceleratorResourceString("ID_COMMENTS_CLOSE");
            this.closeButton.Click += new System.Windows.RoutedEventHandler(TXITEM_Close_Click);

            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // Initialize TXITEM_CommentViewer
                commentViewer = new NorvoZo.WPF.ObteZo();
                commentViewer.AcceptsTab = false;
                // asses item name
                commentViewer.Name = NorvoZo.WPF.Sidebar.CommentsItem.TXITEM_CommentsViewer.ToString();
                commentViewer.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                commentViewer.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                // add padding and type
                commentViewer.Margin = new System.Windows.Thickness(1);
                commentViewer.ViewMode = NorvoZo.ViewMode.Normal;
                // The viewer is a display surface: tab input, dragging and dropping, undo, target
                // markers and control characters are switched off, and HideSelection is false so
                // the selection stays visible when the viewer loses focus.
                commentViewer.AllowDrag = false;
                commentViewer.AllowDrop = false;
                commentViewer.IsUndoEnabled = false;
                commentViewer.EditMode = NorvoZo.EditMode.ReadOnly;
                commentViewer.DocumentTargetMarkers = false;
                commentViewer.ControlChars = false;
                commentViewer.HideSelection = false;
                // This later assignment replaces the uniform margin of 1 above, leaving only a
                // left gap of 10.
                commentViewer.Margin = new Thickness(10, 0, 0, 0);
            }
            else
            {
                // Initialize TXITEM_CommentBoundingGrid
                commentBoundingGrid = new System.Windows.Controls.Grid();
                commentBoundingGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                commentBoundingGrid.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                // add padding and type
                commentBoundingGrid.Margin = new System.Windows.Thickness(1);
                commentBoundingGrid.Background = new SolidColorBrush(Colors.White);
            }

            // asses content panel name
            Name = "TXITEM_MainPanel";
        }

        /// <summary>
        /// Builds the dialog layout: count label and refresh button on top, the framed viewer in
        /// the star-sized cell with the comment button group next to it, and the close button group
        /// along the bottom, then recomputes preferredSize.
        /// </summary>
        internal override void SetDialogAlignment()
        {
            this.Margin = new System.Windows.Thickness(11);
            this.commentViewerFrame.MinWidth = 375;
            this.commentViewerFrame.MinHeight = 275;
            this.Margin = new Thickness(11);
            // Star-sized entries take whatever space the Auto entries leave, so the framed viewer
            // placed on the star entries grows with the dialog while the label, buttons and close
            // group keep their natural size.
            ResetGrid(this, new GridLength[]{
              new System.Windows.GridLength(100, System.Windows.GridUnitType.Star) , 
              GridLength.Auto, 
              GridLength.Auto
            },new GridLength[] {
             GridLength.Auto,
              new System.Windows.GridLength(100, System.Windows.GridUnitType.Star),
              GridLength.Auto});

            ResetGrid(this.commentFrame, new GridLength[]{
              new System.Windows.GridLength(100, System.Windows.GridUnitType.Star)},
            new GridLength[] {
              new System.Windows.GridLength(100, System.Windows.GridUnitType.Star)});
            
            ResetGrid(this.commentViewerFrame, new GridLength[]{
              new System.Windows.GridLength(100, System.Windows.GridUnitType.Star)},
            new GridLength[] {
              new System.Windows.GridLength(100, System.Windows.GridUnitType.Star)});

            // The dialog button group has a star entry before an Auto one; the close button goes
            // into the Auto slot after the stretching star slot.
            ResetGrid(dialogButtonGroup, new GridLength[]{
             new System.Windows.GridLength(100, System.Windows.GridUnitType.Star),
              GridLength.Auto},
            new GridLength[] {
              GridLength.Auto});

            // 1 when the delete-all button exists, which only happens in the dialog, and 0
            // otherwise; it widens the button grid by one slot and moves edit and reply one slot
            // along.
            int hasDeleteAll = deleteAllCommentsButton != null ? 1: 0;
            // One Auto slot per button plus a trailing star slot that takes the leftover space.
            // Example: with delete-all the array has 5 entries, with delete at 0, delete-all at 1,
            // edit at 2, reply at 3 and the star at 4; without it there are 4, with edit at 1,
            // reply at 2 and the star at 3.
            GridLength[] grilengall = new GridLength[4 + hasDeleteAll];

            for (int i = 0; i < grilengall.Length - 1; i++)
            {
                grilengall[i] = GridLength.Auto;
            }

            // The last entry is the only star-sized one; the loop above filled all the others with
            // Auto.
            grilengall[grilengall.Length - 1] = new System.Windows.GridLength(100, System.Windows.GridUnitType.Star);

            ResetGrid(this.commentButtonGroup, new GridLength[]{
              GridLength.Auto},
            grilengall);

            InsertUIElement(this.CountLabel, this, new int[] { 0, 1, 0, 1 });
            InsertUIElement(this.refreshButton, this, new int[] { 2, 1, 0, 1 });
            // Whichever of the viewer or the design-time grid was created goes into the white
            // viewer frame.
            InsertUIElement(this.commentViewer != null ? (FrameworkElement)this.commentViewer : this.commentBoundingGrid, this.commentViewerFrame, new int[] { 0, 1, 0, 1 });
            InsertUIElement(this.commentViewerFrame, this.commentFrame, new int[] { 0, 1, 0, 1 });
            InsertUIElement(this.commentFrame, this, new int[] { 0, 1, 1, 1 });
            InsertUIElement(this.deleteCommentButton, this.commentButtonGroup, new int[] { 0, 1, 0, 1 });
            
            // Each comment button gets a left gap of 11 and a top gap of 8.
            this.deleteCommentButton.Margin = new System.Windows.Thickness(11, 8, 0, 0);
            if (hasDeleteAll == 1)
            {
                this.deleteAllCommentsButton.Margin = new System.Windows.Thickness(11, 8, 0, 0);
                InsertUIElement(this.deleteAllCommentsButton, this.commentButtonGroup, new int[] { 0, 1, 1, 1 });
            }
            this.editCommentButton.Margin = new System.Windows.Thickness(11, 8, 0, 0);
            InsertUIElement(this.editCommentButton, this.commentButtonGroup, new int[] {0, 1, 1 + hasDeleteAll, 1 });
            this.replyCommentButton.Margin = new System.Windows.Thickness(11, 8, 0, 0);
            InsertUIElement(this.replyCommentButton, this.commentButtonGroup, new int[] { 0, 1, 2 + hasDeleteAll, 1 });

            InsertUIElement(this.commentButtonGroup, this, new int[] { 1, 2, 1, 1 });
            this.closeButton.Margin = new System.Windows.Thickness(0, 15, 0, 0);
            // A dialog has no parent sidebar, so the close button shows there; inside a sidebar it
            // is hidden only while that sidebar is pinned.
            this.closeButton.Visibility = (this.ParentSidebar != null && this.ParentSidebar.IsPinned) ?
                                Visibility.Collapsed : Visibility.Visible;
            // IsDefault and IsCancel follow visibility, so while the button is shown both Enter
            // and Escape activate it, and a collapsed button claims neither key.
            this.closeButton.IsDefault = this.closeButton.IsCancel = this.closeButton.Visibility == Visibility.Visible;
            InsertUIElement(this.closeButton, this.dialogButtonGroup, new int[] { 1, 1, 0, 1 });

            // Define Dialog Alignment: BottomRight - due better native look
            InsertUIElement(this.dialogButtonGroup, this, new int[] { 0, 3, 2, 1 });
            // Recomputed after placement because the minimum sizes and margins set above feed
            // CalculatePreferredSize.
            preferredSize = CalculatePreferredSize(this);
        }

        /// <summary>
        /// Horizontal sidebar: a wide, short minimum of 200 by 125 for the viewer frame before the
        /// shared sidebar layout.
        /// </summary>
        internal override void SetHorizontalAlignment()
        {
            this.Margin = new System.Windows.Thickness(8);
            this.commentViewerFrame.MinWidth = 200;
            this.commentViewerFrame.MinHeight = 125;
            SetSidebarLayout();
        }

        /// <summary>
        /// Vertical sidebar: a taller minimum of 275 by 500, otherwise the same layout as the
        /// horizontal one.
        /// </summary>
        internal override void SetVerticalAlignment()
        {
            this.Margin = new System.Windows.Thickness(8);
            this.commentViewerFrame.MinWidth = 275;
            this.commentViewerFrame.MinHeight = 500;
            SetSidebarLayout();
        }

        /// <summary>
        /// Adds up three stacked rows plus the panel's vertical margins: the taller of count label
        /// and refresh button, the viewer frame's minimum height with both frames' margins, and the
        /// tallest comment button with the dialog button group's margins. Example for the dialog: a
        /// minimum of 275 with margins of 1 and 1 and a commentFrame top margin of 8 gives 285 for
        /// the middle row. The button row reads the buttons' Actual sizes, which WPF leaves at zero
        /// until they have been laid out.
        /// </summary>
        private double CalculatePreferredHeight()
        {
            double sideBySideHeight = 
                Math.Max(
                this.CountLabel.DesiredSize.Height + this.CountLabel.Margin.Top + this.CountLabel.Margin.Bottom,
                this.refreshButton.DesiredSize.Height + this.refreshButton.Margin.Top + this.refreshButton.Margin.Bottom);

            double ttcontrollerHeight =
                this.commentViewerFrame.MinHeight +
                this.commentViewerFrame.Margin.Top + this.commentViewerFrame.Margin.Bottom +
                this.commentFrame.Margin.Top + this.commentFrame.Margin.Bottom;

            double buttonBelowHeight = (Math.Max(this.deleteCommentButton.ActualHeight +
                                            this.deleteCommentButton.Margin.Top + this.deleteCommentButton.Margin.Bottom,
                                            Math.Max(this.editCommentButton.ActualWidth +
                                            this.editCommentButton.Margin.Top + this.editCommentButton.Margin.Bottom,
                                            this.replyCommentButton.ActualWidth +
                                            this.replyCommentButton.Margin.Top + this.replyCommentButton.Margin.Bottom))) +
                                            this.dialogButtonGroup.Margin.Top + this.dialogButtonGroup.Margin.Bottom;

            return (sideBySideHeight + ttcontrollerHeight + buttonBelowHeight +
                Margin.Top + Margin.Bottom);
        }

        /// <summary>
        /// Takes the widest of three rows and adds the panel's horizontal margins: label and
        /// refresh button side by side, the viewer frame's minimum width with the frames' side
        /// margins, and the delete, edit and reply buttons in a row with their margins. Example for
        /// the dialog: 375 + 1 + 1 gives 377 for the middle row, so with the dialog margin of 11 on
        /// each side the result is at least 399.
        /// </summary>
        private double CalculatePreferredWidth()
        {
            double sideBySideWidth =
                this.CountLabel.DesiredSize.Width + this.CountLabel.Margin.Left + this.CountLabel.Margin.Right +
                this.refreshButton.DesiredSize.Width + this.refreshButton.Margin.Left + this.refreshButton.Margin.Right;

            double ttcontrollerWidth =
                this.commentViewerFrame.MinWidth +
                this.commentViewerFrame.Margin.Left + this.commentViewerFrame.Margin.Right +
                this.commentFrame.Margin.Left + this.commentFrame.Margin.Right;

            double buttonBelowWidth = this.deleteCommentButton.ActualWidth +
                                        this.deleteCommentButton.Margin.Left + this.deleteCommentButton.Margin.Right +
                                        this.editCommentButton.ActualWidth + this.editCommentButton.Margin.Left + this.editCommentButton.Margin.Right +
                                        this.replyCommentButton.ActualWidth +
                                        this.replyCommentButton.Margin.Left + this.replyCommentButton.Margin.Right +
                                        this.dialogButtonGroup.Margin.Left + this.dialogButtonGroup.Margin.Right;

            return (Math.Max(sideBySideWidth, Math.Max(ttcontrollerWidth, buttonBelowWidth)) +
                Margin.Left + Margin.Right);
        }

        internal override void RegisterNames(System.Windows.FrameworkElement registerDestination)
        {
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // Following members must be registered within the namescope of
                // the surrounding window. Otherwise they could not be operated
                // on using storyboards later on. (animations)
                RegisterName(registerDestination, this.CountLabel);
                RegisterName(registerDestination, this.refreshButton);
                RegisterName(registerDestination, this.commentViewer);
                RegisterName(registerDestination, this.deleteCommentButton);
                // Only the dialog has a delete-all button, so it is registered only when present;
                // UnregisterNames repeats this test, so both namescope calls cover the same set of
                // controls.
                if (this.deleteAllCommentsButton != null)
                {
                    RegisterName(registerDestination, this.deleteAllCommentsButton);
                }
                RegisterName(registerDestination, this.editCommentButton);
                RegisterName(registerDestination, this.replyCommentButton);
                RegisterName(registerDestination, this.closeButton);
            }
        }

        /// <summary>
        /// The old control is not touched here, because the BoundObteZo setter detaches the manager
        /// from whatever it was bound to before attaching it to the new one.
        /// </summary>
        internal override void UpdateObteZoBindings(NorvoZo.WPF.ObteZo oldObtezo, NorvoZo.WPF.ObteZo newObteZo)
        {
            if (this.Manager != null)
            {
                this.Manager.BoundObteZo = newObteZo;
            }
        }

        /// <summary>
        /// Must unregister exactly the names RegisterNames added, under the same design-mode and
        /// delete-all conditions.
        /// </summary>
        internal override void UnregisterNames(System.Windows.FrameworkElement unregisterDestination)
        {
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // Following members must be unregistered from the namescope of
                // the surrounding window.
                UnregisterName(unregisterDestination, this.CountLabel);
                UnregisterName(unregisterDestination, this.refreshButton);
                UnregisterName(unregisterDestination, this.commentViewer);
                UnregisterName(unregisterDestination, this.deleteCommentButton);
                if (this.deleteAllCommentsButton != null)
                {
                    UnregisterName(unregisterDestination, this.deleteAllCommentsButton);
                }
                UnregisterName(unregisterDestination, this.editCommentButton);
                UnregisterName(unregisterDestination, this.replyCommentButton);
                UnregisterName(unregisterDestination, this.closeButton);
            }
        }

        #endregion

        #region Eventhandler Methods
        // Get DPI
        private void OnLoaded(object o, RoutedEventArgs e)
        {
            //get current screen DPI
            PresentationSource source = PresentationSource.FromVisual(this);

            if (source != null)
            {
                // TransformToDevice scales logical units to device pixels, so transforming (96,
                // 96) yields the device DPI; at 150 percent scaling the result is (144, 144).
                dpi = source.CompositionTarget.TransformToDevice.Transform(new System.Windows.Point(96, 96));
            }
        }

        // Handle clicking of the update button
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Tell the function library to update the comments
            Manager.RefreshEntries();
        }

        // Deletes a single comment by clicking the corresponding button
        private void DeleteCommentButton_Click(object sender, RoutedEventArgs e)
        {
            // Looks up the selected entry among the bound control's comments by comparing its
            // stored Key with each comment's current hash code, removes the first match and stops.
            // Nothing happens when no entry is selected, no control is bound or no comment
            // matches.
            if (this.activeEntry != null && this.ObteZo != null)
            {
                CommentCollection comments = this.ObteZo.Comments;
                // The comment collection is indexed from 1, so h runs from 1 to the count read
                // once before the loop.
                for (int i = comments.Count, h = 1; h <= i; h++)
                {
                    CommentedText comment = comments[h];
                    if (this.activeEntry.Key == comment.GetHashCode())
                    {
                        comments.Remove(comment);
                        return;
                    }
                }
            }
        }

        // Deletes every comment by clicking the corresponding button
        private void DeleteAllCommentsButton_Click(object sender, EventArgs e)
        {
            // After each successful removal the enumerator is reset, so enumeration starts again
            // from the first remaining comment instead of continuing over a changed collection. A
            // comment whose Remove returns false is passed over and the loop goes on, ending when
            // MoveNext finds no further item.
            if (this.ObteZo != null)
            {
                CommentCollection comments = this.ObteZo.Comments;
                // delete all comments
                CommentCollection.CommentedTextEnumerator enumerator = comments.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (comments.Remove(enumerator.Current as CommentedText))
                    {
                        enumerator.Reset();
                    }
                }

                // turn off button as the list is now empty
                this.deleteAllCommentsButton.IsEnabled = comments.Count > 0;
            }
        }

        // Edit a single comment by clicking the edit button
        private void EditCommentButton_Click(object sender, RoutedEventArgs e)
        {
            // Same lookup as the delete handler; the matched document comment is then opened for
            // editing through EditComment.
            if (this.activeEntry != null && this.ObteZo != null)
            {
                CommentCollection comments = this.ObteZo.Comments;
                for (int i = comments.Count, h = 1; h <= i; h++)
                {
                    CommentedText comment = comments[h];
                    if (this.activeEntry.Key == comment.GetHashCode())
                    {
                        comment.EditComment();
                        return;
                    }
                }
            }
        }

        // Reply a comment by clicking the corresponding button
        private void ReplyCommentButton_Click(object sender, RoutedEventArgs e)
        {
            // Same lookup again, then ReplyToComment on the match. SelectEntry keeps this button
            // disabled for replies, while the context menu hides its reply item for them instead.
            if (this.activeEntry != null && this.ObteZo != null)
            {
                CommentCollection comments = this.ObteZo.Comments;
                for (int i = comments.Count, h = 1; h <= i; h++)
                {
                    CommentedText comment = comments[h];
                    if (this.activeEntry.Key == comment.GetHashCode())
                    {
                        comment.ReplyToComment();
                        return;
                    }
                }
            }
        }

        #endregion

        // Sidebar Content is attached here!
        private void SetSidebarLayout()
        {
            // Shared by both sidebar alignments. The panel grid has a star and an Auto entry in
            // its first array, so the refresh button sits in the Auto slot next to the count label
            // and the framed viewer spans both entries on the star entry of the second array.
            // Delete, edit and reply go into the three Auto slots of dialogButtonGroup, whose
            // trailing star slot absorbs the rest of the row.
            ResetGrid(this, new GridLength[]{
                  new System.Windows.GridLength(100, System.Windows.GridUnitType.Star),
                  GridLength.Auto},
                new GridLength[] {
                 GridLength.Auto,
                  new System.Windows.GridLength(100, System.Windows.GridUnitType.Star),
                  GridLength.Auto});

            ResetGrid(this.commentFrame, new GridLength[]{
                  new System.Windows.GridLength(100, System.Windows.GridUnitType.Star)},
                new GridLength[] {
                  new System.Windows.GridLength(100, System.Windows.GridUnitType.Star)});

            ResetGrid(this.commentViewerFrame, new GridLength[]{
                  new System.Windows.GridLength(100, System.Windows.GridUnitType.Star)},
                new GridLength[] {
                  new System.Windows.GridLength(100, System.Windows.GridUnitType.Star)});

            ResetGrid(this.dialogButtonGroup,new GridLength[]{
                 GridLength.Auto,
                 GridLength.Auto,
                 GridLength.Auto,
                 new System.Windows.GridLength(100, System.Windows.GridUnitType.Star)},
                new GridLength[] {
                 GridLength.Auto});

            // The comment button group is reset to no entries; in a sidebar the buttons live in
            // dialogButtonGroup and nothing is placed here.
            ResetGrid(this.commentButtonGroup, new GridLength[]{},
                new GridLength[] {});

            InsertUIElement(this.CountLabel, this, new int[] { 0, 1, 0, 1 });
            InsertUIElement(this.refreshButton, this, new int[] { 1, 1, 0, 1 });
            InsertUIElement(this.commentViewer == null ? (FrameworkElement)this.commentBoundingGrid : this.commentViewer, this.commentViewerFrame, new int[] { 0, 1, 0, 1 });
            InsertUIElement(this.commentViewerFrame, this.commentFrame, new int[] { 0, 1, 0, 1 });
            InsertUIElement(this.commentFrame, this, new int[] { 0, 2, 1, 1 });
            InsertUIElement(this.deleteCommentButton, this.dialogButtonGroup, new int[] { 0, 1, 0, 1 });
            // The first button gets no left gap; edit and reply get 11 on the left, and all three
            // get 11 on top to keep clear of the viewer frame.
            this.deleteCommentButton.Margin = new System.Windows.Thickness(0, 11, 0, 0);
            InsertUIElement(this.editCommentButton, this.dialogButtonGroup, new int[] { 1, 1, 0, 1 });
            this.editCommentButton.Margin = new System.Windows.Thickness(11, 11, 0, 0);
            InsertUIElement(this.replyCommentButton, this.dialogButtonGroup, new int[] { 2, 1, 0, 1 });
            this.replyCommentButton.Margin = new System.Windows.Thickness(11, 11, 0, 0);
            InsertUIElement(this.dialogButtonGroup, this, new int[] { 0, 2, 2, 1 });

            // A sidebar never shows the close button, and IsCancel is cleared so Escape is not
            // routed to it.
            this.closeButton.Visibility = Visibility.Collapsed;
            this.closeButton.IsCancel = false;
            preferredSize = CalculatePreferredSize(this);
        }

        /// <summary>
        /// Stores the entry used by the delete, edit and reply handlers and updates the button
        /// states. Any entry enables delete and edit; reply needs an entry that is not itself a
        /// reply. The null test comes first, so IsReply is only read on a non-null entry.
        /// </summary>
        internal void SelectEntry(CommentsContentPanel.CommentEntry value)
        {
            this.activeEntry = value;
            // Change button states according to the change
            this.deleteCommentButton.IsEnabled = this.editCommentButton.IsEnabled = value != null;
            this.replyCommentButton.IsEnabled = value != null && !this.activeEntry.IsReply;
        }

        #region Inner Classes

        // Connects the bound ObteZo's comments with the comment viewer
        internal partial class CommentsManager
        {
            #region FIELDS AND PROPERTIES
            /// <summary>
            /// AddEntry inserts each entry at index Number - 1 of its comment, and the click and
            /// arrow-key code pair entry i with Comments[i + 1] of the bound control.
            /// </summary>
            private CommentsContentPanel.CommentEntryCollection entries;
            /// <summary>
            /// The read-only viewer that displays the list, which is the panel's commentViewer.
            /// </summary>
            private NorvoZo.WPF.ObteZo viewer;
            /// <summary>
            /// Document control whose comments are listed; null until assigned through BoundObteZo.
            /// </summary>
            private NorvoZo.WPF.ObteZo boundObteZo;
            private CommentsContentPanel panel;
            /// <summary>
            /// IsReply of the selected entry, set by SetActiveEntry; the context menu uses it to
            /// pick the delete icon and to hide the reply item.
            /// </summary>
            private bool activeIsReply;
            /// <summary>
            /// Set by the create, change and delete handlers so that the next CommentedTextEntered
            /// or CommentedTextLeft event skips its selection once; both of those handlers clear it
            /// again.
            /// </summary>
            private bool commentEventHandled;
            /// <summary>
            /// True only around ScrollTo calls made here; SelectComment skips its selection work
            /// while it is set, so selection requests arriving during those calls are ignored.
            /// </summary>
            private bool isScrolling;
            /// <summary>
            /// When false, the create, change, delete and state handlers ignore events; turning it
            /// back on triggers a full RefreshEntries.
            /// </summary>
            private bool isActive = true;
            /// <summary>
            /// Hash code of the selected comment, also passed to SubTextParts.GetItem to find its
            /// highlighted text, or -1 when nothing is selected.
            /// </summary>
            private int activeKey = -1;
            /// <summary>
            /// List index of the selected entry, or -1; the arrow keys step from it.
            /// </summary>
            private int activeIndex = -1;
            private ContextMenu contextMenu = new ContextMenu();
            private MenuItem deleteMenuItem;
            private MenuItem editMenuItem;
            private MenuItem replyMenuItem;
            #endregion
            #region CONSTRUCTOR + DESTROYER + PROPERTIES

            /// <summary>
            /// Subscribes to the viewer's mouse, key, load and context-menu events, builds the
            /// context menu and finally clears the viewer through ResetComments. The menu items
            /// reuse the panel's delete, edit and reply click handlers, so menu and buttons act on
            /// the same selected entry.
            /// </summary>
            internal CommentsManager(NorvoZo.WPF.ObteZo obteZo,
                CommentsContentPanel commentsContentPanel)
            {
                viewer = obteZo;
                this.viewer.PreviewMouseDown += new MouseButtonEventHandler(this.Viewer_PreviewMouseDown);
                this.viewer.Loaded += new RoutedEventHandler(this.Viewer_Loaded);
                this.viewer.PreviewKeyDown += new KeyEventHandler(this.Viewer_PreviewKeyDown);
                this.viewer.TextContextMenuOpening += new NorvoZo.WPF.TextContextMenuEventHandler(this.Viewer_TextContextMenuOpening);
                this.entries = new CommentsContentPanel.CommentEntryCollection(this.viewer);
                this.panel = commentsContentPanel;

                // Initialize Context Menu
                #region Initialize Context Menu
                // Create the items
                this.deleteMenuItem = new System.Windows.Controls.MenuItem();
                this.deleteMenuItem.Header = NorvoZo.WPF.ContentPanel.GetAcceleratorResourceString("ID_COMMENTS_CMS_DELETE");
                this.deleteMenuItem.Click += new RoutedEventHandler(this.panel.DeleteCommentButton_Click);

                this.editMenuItem = new System.Windows.Controls.MenuItem();
                this.editMenuItem.Header = NorvoZo.WPF.ContentPanel.GetAcceleratorResourceString("ID_COMMENTS_CMS_EDIT");
                this.editMenuItem.Click += new RoutedEventHandler(this.panel.EditCommentButton_Click);

                this.replyMenuItem = new System.Windows.Controls.MenuItem();
                this.replyMenuItem.Header = NorvoZo.WPF.ContentPanel.GetAcceleratorResourceString("ID_COMMENTS_CMS_REPLY");
                this.replyMenuItem.Click += new RoutedEventHandler(this.panel.ReplyCommentButton_Click);

                // Add items to context menu
                this.contextMenu.Items.Add(this.deleteMenuItem);
                this.contextMenu.Items.Add(this.editMenuItem);
                this.contextMenu.Items.Add(this.replyMenuItem);
                #endregion

                this.ResetComments();
            }

            #endregion

            #region Viewer Eventhandlers

            // viewer loaded event
            private void Viewer_Loaded(object sender, RoutedEventArgs e)
            {
                // Styles can only be created once the viewer's core exists, so they are created
                // here, and a refresh that was skipped at bind time because the core did not exist
                // yet is repeated.
                this.CreateStyles();
                if (this.boundObteZo != null)
                {
                    this.RefreshEntries();
                }
            }

            // selects the comment that was clicked on in the viewer
            private void Viewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
            {
                // Turns a click into a comment selection. The mouse position relative to
                // commentViewer is converted to device pixels because TextChars.GetItem takes a
                // drawing point, and the character found there is matched against the entries'
                // text ranges.
                if (this.boundObteZo != null)
                {
                    System.Windows.Point mousePosition = Mouse.GetPosition(this.panel.commentViewer);
                    NativePoint devicePoint = PointConversion.WpfToDevicePixels(this.viewer, mousePosition);
                    NorvoZo.TextChar textChar = this.viewer.TextChars.GetItem(new System.Drawing.Point(devicePoint.X, devicePoint.Y), true);
                    if (textChar != null)
                    {
                        // Character numbers are 1-based and entry starts 0-based. The range test
                        // includes both ends, so the first character after an entry, which is also
                        // the start of the next one, selects the earlier entry because the loop
                        // stops at the first match. Example: with entries starting at 0 and 40 and
                        // the first 40 long, both cover position 40 and entry 0 wins.
                        int clickedPosition = textChar.Number - 1;
                        for (int i = 0; i < this.entries.Count; i++)
                        {
                            CommentsContentPanel.CommentEntry entry = this.entries[i];
                            if (entry.Start <= clickedPosition && clickedPosition <= entry.Start + entry.Length)
                            {
                                // A match always returns, even when no comment comes back for it;
                                // SelectComment runs before ScrollTo, and the scroll is wrapped in
                                // isScrolling so it cannot start another selection.
                                CommentedText comment = this.boundObteZo.Comments[i + 1];
                                if (comment != null)
                                {
                                    this.SelectComment(comment);
                                    this.isScrolling = true;
                                    comment.ScrollTo(NorvoZo.InputPosition.ScrollPosition.Nearest);
                                    this.isScrolling = false;
                                }
                                return;
                            }
                        }
                    }
                }
            }

            // moves the selection with the arrow keys
            private void Viewer_PreviewKeyDown(object sender, KeyEventArgs e)
            {
                // Right Ctrl hands keyboard focus to the refresh button and skips the arrow
                // handling.
                if (e.Key == Key.RightCtrl || e.Key == Key.RightCtrl)
                {
                    this.panel.refreshButton.Focus();
                    return;
                }

                // Up and Down step one entry; SelectEntryAt ignores indexes outside the list, so
                // nothing moves past either end. With no selection, activeIndex is -1, so Down
                // selects entry 0 and Up asks for -2, which is ignored.
                switch (e.Key)
                {
                    case Key.Up:
                        this.SelectEntryAt(this.activeIndex - 1);
                        break;
                    case Key.Down:
                        this.SelectEntryAt(this.activeIndex + 1);
                        break;
                }
            }

            // shows the comments context menu
            private void Viewer_TextContextMenuOpening(object sender, NorvoZo.WPF.TextContextMenuEventArgs e)
            {
                // Icons are rebuilt each time the menu opens, at the panel's current DPI; a reply
                // gets the delete-reply icon and loses the reply item.
                this.deleteMenuItem.Icon = new System.Windows.Controls.Image()
                {
                    Source = NorvoZo.WPF.ResourceProvider.GetImage(this.activeIsReply ?
                        NorvoZo.WPF.RibbonProofingTab.RibbonDropDownItem.TXITEM_DeleteComment_DeleteThisReply.ToString() :
                        NorvoZo.WPF.RibbonProofingTab.RibbonDropDownItem.TXITEM_DeleteComment_DeleteThisComment.ToString(),
                        NorvoZo.ImageProvider.ImageKind.SVG, this.panel.Dpi.X)
                };

                this.editMenuItem.Icon = new System.Windows.Controls.Image()
                {
                    Source = NorvoZo.WPF.ResourceProvider.GetImage(
                        NorvoZo.WPF.RibbonProofingTab.RibbonItem.TXITEM_EditComment.ToString(),
                        NorvoZo.ImageProvider.ImageKind.SVG, this.panel.Dpi.X)
                };

                this.replyMenuItem.Visibility = this.activeIsReply ? Visibility.Collapsed : Visibility.Visible;
                if (this.replyMenuItem.Visibility == Visibility.Visible)
                {
                    this.replyMenuItem.Icon = new System.Windows.Controls.Image()
                    {
                        Source = NorvoZo.WPF.ResourceProvider.GetImage("ReplyComment",
                            NorvoZo.ImageProvider.ImageKind.SVG, this.panel.Dpi.X)
                    };
                }

                e.TextContextMenu = this.contextMenu;
            }

            #endregion

            #region PROPERTIES
            /// <summary>
            /// Rebinding to the same instance does nothing. Otherwise the viewer is cleared and
            /// every handler is removed from the old control before the new one is stored,
            /// refreshed and subscribed to, so events from the previous control no longer reach
            /// this manager. The -= calls work with freshly created delegates because delegates
            /// compare equal by target and method.
            /// </summary>
            internal NorvoZo.WPF.ObteZo BoundObteZo
            {
                set
                {
                    if (this.boundObteZo != value)
                    {
                        if (this.boundObteZo != null)
                        {
                            // Clearing first keeps entries of the old document from staying in the
                            // viewer next to those of the new one.
                            this.ResetComments();

                            this.boundObteZo.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.ObteZo_PropertyChanged);

                            // Remove change eventhandlers from the comment events of the obtezo
                            this.boundObteZo.CommentCreated -= new NorvoZo.CommentEventHandler(this.ObteZo_CommentCreated);
                            this.boundObteZo.CommentChanged -= new NorvoZo.CommentEventHandler(this.ObteZo_CommentChanged);
                            this.boundObteZo.CommentDeleted -= new NorvoZo.CommentEventHandler(this.ObteZo_CommentDeleted);
                            this.boundObteZo.CommentStateChanged -= new NorvoZo.CommentEventHandler(this.ObteZo_CommentStateChanged);
                            this.boundObteZo.CommentedTextEntered -= new NorvoZo.CommentEventHandler(this.ObteZo_CommentedTextEntered);
                            this.boundObteZo.CommentedTextLeft -= new NorvoZo.CommentEventHandler(this.ObteZo_CommentedTextLeft);

                            // Remove eventhandlers that trigger a recomplete update to the comments
                            this.boundObteZo.ContentsReset -= new EventHandler(this.ObteZo_ContentsReset);
                            // DocumentLoaded shares the ContentsReset handler, and the four
                            // text-part activation events share ObteZo_TextPartActivated.
                            this.boundObteZo.DocumentLoaded -= new EventHandler(this.ObteZo_ContentsReset);
                            this.boundObteZo.HeaderFooterActivated -= new NorvoZo.HeaderFooterEventHandler(this.ObteZo_TextPartActivated);
                            this.boundObteZo.TextFrameActivated -= new NorvoZo.TextFrameEventHandler(this.ObteZo_TextPartActivated);
                            this.boundObteZo.MainTextActivated -= new EventHandler(this.ObteZo_TextPartActivated);
                            this.boundObteZo.FootnoteSectionActivated -= new EventHandler(this.ObteZo_TextPartActivated);
                        }

                        this.boundObteZo = value;
                        // The entry collection receives the same control, or null when unbinding.
                        this.entries.BoundControl = this.boundObteZo;

                        if (this.boundObteZo != null)
                        {
                            // ObteZo was bound, update comments
                            this.RefreshEntries();

                            // Add eventhandler to watch out for the username to change
                            this.boundObteZo.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.ObteZo_PropertyChanged);

                            // Add change eventhandlers to the comment events of the obtezo
                            this.boundObteZo.CommentCreated += new NorvoZo.CommentEventHandler(this.ObteZo_CommentCreated);
                            this.boundObteZo.CommentChanged += new NorvoZo.CommentEventHandler(this.ObteZo_CommentChanged);
                            this.boundObteZo.CommentDeleted += new NorvoZo.CommentEventHandler(this.ObteZo_CommentDeleted);
                            this.boundObteZo.CommentStateChanged += new NorvoZo.CommentEventHandler(this.ObteZo_CommentStateChanged);
                            this.boundObteZo.CommentedTextEntered += new NorvoZo.CommentEventHandler(this.ObteZo_CommentedTextEntered);
                            this.boundObteZo.CommentedTextLeft += new NorvoZo.CommentEventHandler(this.ObteZo_CommentedTextLeft);

                            // Add eventhandlers that trigger a recomplete update to the comments
                            this.boundObteZo.ContentsReset += new EventHandler(this.ObteZo_ContentsReset);
                            this.boundObteZo.DocumentLoaded += new EventHandler(this.ObteZo_ContentsReset);
                            this.boundObteZo.HeaderFooterActivated += new NorvoZo.HeaderFooterEventHandler(this.ObteZo_TextPartActivated);
                            this.boundObteZo.TextFrameActivated += new NorvoZo.TextFrameEventHandler(this.ObteZo_TextPartActivated);
                            this.boundObteZo.MainTextActivated += new EventHandler(this.ObteZo_TextPartActivated);
                            this.boundObteZo.FootnoteSectionActivated += new EventHandler(this.ObteZo_TextPartActivated);
                        }
                    }
                }
                get
                {
                    return this.boundObteZo;
                }
            }

            internal bool IsActive
            {
                set
                {
                    // The left operand is read before the assignment, so the test is true only
                    // when the value actually changes and the new value is true. Example: false to
                    // true refreshes; true to false or true to true only stores the value.
                    if (this.isActive != (this.isActive = value) && this.isActive)
                    {
                        this.RefreshEntries();
                    }
                }
                get
                {
                    return this.isActive;
                }
            }
            #endregion

            #region Eventhandlers

            // Active text part changed event
            private void ObteZo_TextPartActivated(object sender, EventArgs e)
            {
                // set ObteZo to a new comments list
                this.RefreshEntries();
            }

            // username property changed event
            private void ObteZo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                // Only a change to UserNames rebuilds the list, and only while the sidebar is
                // shown.
                if (this.panel.IsSidebarShown && e.PropertyName == "UserNames")
                {
                    this.RefreshEntries();
                }
            }

            // comment created event
            private void ObteZo_CommentCreated(object sender, NorvoZo.CommentEventArgs e)
            {
                // Adds just the new entry instead of rebuilding, with react true so entries after
                // it shift by the new block's length. commentEventHandled keeps the next entered
                // or left event from overriding the selection, and SelectComment(null) then
                // selects whatever Comments.GetItem() returns.
                if (this.panel.IsSidebarShown && this.viewer != null && this.viewer.Core.IsCreated() && this.isActive)
                {
                    this.commentEventHandled = true;
                    this.entries.AddEntry(e.CommentedText, true);
                    this.SelectComment(null);
                    this.panel.CountLabel.Content = NorvoZo.WPF.ContentPanel.GetAcceleratorResourceString("ID_COMMENTS_COUNT") +
                   this.entries.ActiveCount;
                }
            }

            // comment changed event
            private void ObteZo_CommentChanged(object sender, NorvoZo.CommentEventArgs e)
            {
                if (this.panel.IsSidebarShown && this.viewer != null && this.viewer.Core.IsCreated() && this.isActive)
                {
                    this.commentEventHandled = true;
                    this.entries.UpdateEntryText(e.CommentedText);
                    // Range of the changed comment in 0-based positions, end inclusive, compared
                    // with the caret of the bound control. Example: a comment starting at 11 with
                    // length 5 covers 10 to 15, so a caret at 12 redraws the highlight of the
                    // active entry, whose sub text part UpdateText just added again; a caret at 20
                    // resets the selection instead.
                    int TXITEM_SelectionStartFollowing = e.CommentedText.Start - 1;
                    int TXITEM_SelectionEndFollowing = TXITEM_SelectionStartFollowing + e.CommentedText.Length;
                    int intCurrentTextPosition = this.boundObteZo.InputPosition.TextPosition;

                    if (TXITEM_SelectionStartFollowing <= intCurrentTextPosition &&
                        intCurrentTextPosition <= TXITEM_SelectionEndFollowing)
                    {
                        NorvoZo.SubTextPartCollection subTextParts = this.viewer.SubTextParts;
                        NorvoZo.SubTextPart selected = subTextParts.GetItem(this.activeKey);

                        this.HighlightSubTextPart(selected);
                    }
                    else
                    {
                        this.SelectComment(null);
                    }
                }
            }

            // comment deleted event
            private void ObteZo_CommentDeleted(object sender, NorvoZo.CommentEventArgs e)
            {
                if (this.panel.IsSidebarShown && this.viewer != null && this.viewer.Core.IsCreated() && this.isActive)
                {
                    // RemoveEntry takes the entry out and shifts later entries back by the
                    // returned delta before the selection and count are refreshed.
                    this.commentEventHandled = true;
                    this.entries.RemoveEntry(e.CommentedText);
                    this.SelectComment(null);
                    this.panel.CountLabel.Content = NorvoZo.WPF.ContentPanel.GetAcceleratorResourceString("ID_COMMENTS_COUNT") +
                   this.entries.ActiveCount;
                }
            }

            // commented text left event
            private void ObteZo_CommentedTextLeft(object sender, NorvoZo.CommentEventArgs e)
            {
                // Consumes the flag set by a comment event: the first left event after one keeps
                // the selection, and the flag is cleared whether or not the sidebar is shown.
                if (this.panel.IsSidebarShown && !this.commentEventHandled)
                {
                    this.SelectComment(null);
                }
                this.commentEventHandled = false;
            }

            // comment state changed event
            private void ObteZo_CommentStateChanged(object sender, NorvoZo.CommentEventArgs e)
            {
                // SetEntryActive writes or removes the entry's block to match the comment's state,
                // and the count label then shows only active entries.
                if (this.panel.IsSidebarShown && this.isActive)
                {
                    this.entries.SetEntryActive(e.CommentedText);
                    this.SelectComment(null);
                    this.panel.CountLabel.Content = NorvoZo.WPF.ContentPanel.GetAcceleratorResourceString("ID_COMMENTS_COUNT") +
                   this.entries.ActiveCount;
                }
            }

            // comment text range entered event
            private void ObteZo_CommentedTextEntered(object sender, NorvoZo.CommentEventArgs e)
            {
                if (this.panel.IsSidebarShown && !this.commentEventHandled)
                {
                    this.SelectComment(e.CommentedText);
                }
                this.commentEventHandled = false;
            }

            // contents reset or document loaded event
            private void ObteZo_ContentsReset(object sender, EventArgs e)
            {
                // Only the selection is reset here; the flag is cleared so the next entered or
                // left event is acted on.
                if (this.panel.IsSidebarShown)
                {
                    this.commentEventHandled = false;
                    this.SelectComment(null);
                }
            }
            #endregion

            /// <summary>
            /// Records the new selection and announces it. The second argument receives the
            /// selected key from SelectComment and the third the entry's IsReply flag. The
            /// compare-and-assign stores the key and proceeds only when it differs from the
            /// previous one, so selecting the same comment again raises no notifications. The
            /// panel, its parent sidebar when present, and the panel's button states are updated in
            /// that order.
            /// </summary>
            private void SetActiveEntry(int intNewCommentIndex, int intScrollFraction, bool isComment,
                CommentsContentPanel.CommentEntry newActiveComment)
            {
                if (this.activeKey != (this.activeKey = intScrollFraction))
                {
                    this.activeIsReply = isComment;
                    this.activeIndex = intNewCommentIndex;

                    this.panel.OnContentPanelValueChange(new object[] { intScrollFraction, isComment });
                    // If there is a ParentSidebar parameter, cascade event reaction to the sidebar to make simultanious updates
                    if (this.panel.ParentSidebar != null && this.panel.ParentSidebar != null)
                        this.panel.ParentSidebar.ContentPanelValueChanged(new object[] { intScrollFraction, isComment });

                    this.panel.SelectEntry(newActiveComment);
                }
            }

            /// <summary>
            /// Selects the comment paired with entry intIndex and scrolls the document to it;
            /// returns false for an index outside the list or when no comment is returned. Callers
            /// here ignore the result.
            /// </summary>
            private bool SelectEntryAt(int intIndex)
            {
                bool blnSelected = false;

                if (intIndex >= 0 && intIndex < this.entries.Count)
                {
                    // Entry intIndex pairs with comment intIndex + 1 in the 1-based collection.
                    CommentedText ctCorrespondent = this.boundObteZo.Comments[intIndex + 1];

                    if (ctCorrespondent != null)
                    {
                        this.SelectComment(ctCorrespondent);

                        this.isScrolling = true;
                        ctCorrespondent.ScrollTo(NorvoZo.InputPosition.ScrollPosition.Nearest);
                        this.isScrolling = false;
                        blnSelected = true;
                    }
                }

                return blnSelected;
            }

            /// <summary>
            /// Rebuilds the list from scratch, only while the sidebar is shown, a control is bound
            /// and the viewer's core exists. Comments are added in collection order with react
            /// false, so each block is appended and no later entries need shifting.
            /// </summary>
            internal void RefreshEntries()
            {
                if (this.panel.IsSidebarShown && this.boundObteZo != null &&
                    this.viewer != null && this.viewer.Core.IsCreated())
                {
                    NorvoZo.CommentCollection comments = this.boundObteZo.Comments;
                    if (comments == null)
                    {
                        return;
                    }
                    // The reset comes after the null check, so a null collection leaves the
                    // current list untouched.
                    this.ResetComments();
                    int intComments = comments.Count;
                    for (int i = 1; i <= intComments; i++)
                    {
                        CommentedText comment = comments[i];
                        this.entries.AddEntry(comment, false);
                    }

                    // clear selection
                    this.SelectComment(null);

                    // The label counts only active entries; inactive comments are in the list but
                    // not counted.
                    this.panel.CountLabel.Content = NorvoZo.WPF.ContentPanel.GetAcceleratorResourceString("ID_COMMENTS_COUNT") +
                    this.entries.ActiveCount;
                }
            }

            /// <summary>
            /// Clears the viewer and the entry list and recreates the styles, but only once the
            /// viewer's core exists. The text is reset only if entries were present. activeKey
            /// returns to -1 so the next SelectComment treats any current comment as a new
            /// selection.
            /// </summary>
            internal void ResetComments()
            {
                if (this.viewer != null &&
                    this.viewer.Core.IsCreated())
                {
                    // Reset obtezo content if there were any comments
                    if (this.entries.Count > 0)
                    {
                        // resetting the content also resets the edit mode to the default r/w
                        this.viewer.ResetContents();
                        this.viewer.EditMode = CommentsContentPanel.CommentsEditMode;
                    }
                    this.activeKey = -1;
                    this.entries.Clear();
                    // Styles are created again after every reset, since InsertIntoDocument applies
                    // them by name.
                    CreateStyles();
                }
            }

            /// <summary>
            /// Defines the named paragraph styles that InsertIntoDocument applies, so the names
            /// here and there must match. The content, user and date styles each have an _Answer
            /// variant indented by 520 so replies sit further right than their comment; the
            /// first-line style has an _Answer variant without indent.
            /// </summary>
            private void CreateStyles()
            {
                if (this.viewer != null &&
                    this.viewer.Core.IsCreated())
                {
                    // If resetting the ObteZo content, we need some presets to begin with
                    NorvoZo.ParagraphStyle _styleComment = new NorvoZo.ParagraphStyle(
                        "CommentBoundsStyle");
                    // Font size 1 keeps the boundary lines of a single space that open and close
                    // each block as low as possible.
                    _styleComment.FontSize = 1;
                    _styleComment.FontName = "Segoe UI";
                    _styleComment.ParagraphFormat.LeftIndent = 0;
                    _styleComment.ParagraphFormat.TopDistance = 0;

                    NorvoZo.ParagraphStyle _styleTitelFirst = new NorvoZo.ParagraphStyle(
                        "FirstLineStyle");
                    // 10 * 5 gives 50, far smaller than the content size of 210 and the user line
                    // size of 180.
                    _styleTitelFirst.FontSize = 10 * 5;
                    _styleTitelFirst.FontName = "Segoe UI";
                    _styleTitelFirst.ParagraphFormat.LeftIndent = 0;
                    _styleTitelFirst.ParagraphFormat.TopDistance = 0;
                    _styleTitelFirst.ForeColor = Color.Gray;
                    // Only the first line of a top-level comment draws a gray bottom line of width
                    // 15 with a bottom distance of 100; the _Answer variant has neither, so
                    // replies carry no separator.
                    _styleTitelFirst.ParagraphFormat.Frame = NorvoZo.Frame.BottomLine;
                    _styleTitelFirst.ParagraphFormat.FrameLineColor = Color.Gray;
                    _styleTitelFirst.ParagraphFormat.FrameLineWidth = 15;
                    _styleTitelFirst.ParagraphFormat.BottomDistance = 100;

                    NorvoZo.ParagraphStyle _styleTitelFirstAnswer = new NorvoZo.ParagraphStyle(
                        "FirstLineStyle_Answer");
                    _styleTitelFirstAnswer.FontSize = 10 * 5;
                    _styleTitelFirstAnswer.FontName = "Segoe UI";
                    _styleTitelFirstAnswer.ParagraphFormat.LeftIndent = 0;
                    _styleTitelFirstAnswer.ParagraphFormat.TopDistance = 0;
                    _styleTitelFirstAnswer.ForeColor = Color.Gray;

                    NorvoZo.ParagraphStyle _styleTitel = new NorvoZo.ParagraphStyle(
                       "ContentRangeStyle");
                    _styleTitel.FontSize = 21 * 10;
                    _styleTitel.FontName = "Segoe UI";
                    _styleTitel.ParagraphFormat.LeftIndent = 0;

                    NorvoZo.ParagraphStyle _styleTitelAnswer = new NorvoZo.ParagraphStyle(
                            "ContentRangeStyle_Answer");
                    _styleTitelAnswer.FontSize = 21 * 10;
                    _styleTitelAnswer.FontName = "Segoe UI";
                    _styleTitelAnswer.ParagraphFormat.LeftIndent = 520;

                    NorvoZo.ParagraphStyle _styleTitelLast = new NorvoZo.ParagraphStyle(
                        "ContentEndStyle");
                    _styleTitelLast.FontSize = 10 * 5;
                    _styleTitelLast.FontName = "Segoe UI";
                    _styleTitelLast.ParagraphFormat.LeftIndent = 0;
                    _styleTitelLast.ParagraphFormat.TopDistance = 0;
                    _styleTitelLast.ForeColor = Color.Gray;

                    NorvoZo.ParagraphStyle _styleText = new NorvoZo.ParagraphStyle(
                        "UserStyle");
                    _styleText.FontSize = 18 * 10;
                    _styleText.FontName = "Segoe UI";
                    _styleText.ParagraphFormat.BottomDistance = 60;
                    _styleText.ParagraphFormat.LeftIndent = 0;
                    _styleText.ForeColor = Color.Gray;

                    NorvoZo.ParagraphStyle _styleTextAnswer = new NorvoZo.ParagraphStyle(
                        "UserStyle_Answer");
                    _styleTextAnswer.FontSize = 18 * 10;
                    _styleTextAnswer.FontName = "Segoe UI";
                    _styleTextAnswer.ParagraphFormat.BottomDistance = 60;
                    _styleTextAnswer.ParagraphFormat.LeftIndent = 520;
                    _styleTextAnswer.ForeColor = Color.Gray;

                    NorvoZo.ParagraphStyle _styleDate1 = new NorvoZo.ParagraphStyle(
                        "DateStyle");
                    _styleDate1.FontSize = 18 * 10;
                    _styleDate1.FontName = "Segoe UI";
                    _styleDate1.ParagraphFormat.BottomDistance = 60;
                    // DateStyle alone is indented by 221 for a top-level comment.
                    _styleDate1.ParagraphFormat.LeftIndent = 221;
                    _styleDate1.ForeColor = Color.Gray;

                    NorvoZo.ParagraphStyle _styleDate1Answer = new NorvoZo.ParagraphStyle(
                        "DateStyle_Answer");
                    _styleDate1Answer.FontSize = 18 * 10;
                    _styleDate1Answer.FontName = "Segoe UI";
                    _styleDate1Answer.ParagraphFormat.BottomDistance = 60;
                    _styleDate1Answer.ParagraphFormat.LeftIndent = 520;
                    _styleDate1Answer.ForeColor = Color.Gray;

                    NorvoZo.ParagraphStyle _styleEnd = new NorvoZo.ParagraphStyle(
                       "EndStyle");
                    _styleEnd.FontSize = 20 * 1;
                    _styleEnd.FontName = "Segoe UI";
                    _styleEnd.ParagraphFormat.LeftIndent = 0;
                    _styleEnd.ParagraphFormat.BottomDistance = 100;

                    // The styles are added through a ParagraphStyleCollection created on the
                    // viewer's core.
                    NorvoZo.ParagraphStyleCollection paraStyles =
                        new ParagraphStyleCollection(this.viewer.Core);

                    paraStyles.Add(_styleComment);
                    paraStyles.Add(_styleTitel);
                    paraStyles.Add(_styleTitelAnswer);
                    paraStyles.Add(_styleTitelFirst);
                    paraStyles.Add(_styleTitelFirstAnswer);
                    paraStyles.Add(_styleText);
                    paraStyles.Add(_styleTextAnswer);
                    paraStyles.Add(_styleDate1);
                    paraStyles.Add(_styleDate1Answer);
                    paraStyles.Add(_styleEnd);
                    paraStyles.Add(_styleTitelLast);
                }
            }

            // Gets called, if a comment is interacted with on the ObteZo. Selects the fitting item in the comments viewer
            private void SelectComment(CommentedText value)
            {

                // Selects the list entry for a document comment and moves the highlight. A null
                // argument means the comment that Comments.GetItem() returns, and an inactive
                // comment counts as no selection. Work happens only when the resulting key differs
                // from activeKey: the old highlight is undone first, then the new entry is
                // highlighted and the viewer caret placed at its start. The delete-all button
                // state is updated in every case, even while scrolling.
                if (!this.isScrolling)
                {
                    // A null argument reads the bound control's comment collection, so a control
                    // must be bound when this runs.
                    value = value == null ? this.boundObteZo.Comments.GetItem() : value;
                    if (value != null)
                    {
                        if (!value.Active)
                        {
                            value = null;
                        }
                    }

                    CommentsContentPanel.CommentEntry ctCorrespondent = null;
                    int intNewIndex = -1;
                    int intPreviousSelection = this.activeKey;

                    // An active comment's hash code is the key; otherwise -1.
                    int intNewSelection = value != null ? value.GetHashCode() : -1;

                    if (intPreviousSelection != intNewSelection)
                    {

                        NorvoZo.SubTextPartCollection subParts = this.viewer.SubTextParts;
                        if (this.activeKey != -1)
                        {
                            NorvoZo.SubTextPart previousActive = subParts.GetItem(this.activeKey);
                            if (previousActive != null)
                            {
                                // Sub text part starts are 1-based while selections are 0-based,
                                // hence the -1; the old range is made non-bold, collapsed and set
                                // back to plain part highlighting.
                                this.viewer.Selection = new NorvoZo.Selection(previousActive.Start - 1, previousActive.Length);
                                this.viewer.Selection.Bold = false;

                                this.viewer.Selection.Length = 0;
                                previousActive.HighlightMode = HighlightMode.TextPart;
                            }
                        }

                        // intNewIndex stays -1 and ctCorrespondent null when the key is -1 or no
                        // entry has it, and SetActiveEntry then clears the panel's selected entry.
                        intNewIndex = this.entries.FindEntry(intNewSelection, out ctCorrespondent);
                        if (ctCorrespondent != null)
                        {
                            NorvoZo.SubTextPart newActive = subParts.GetItem(intNewSelection);

                            this.HighlightSubTextPart(newActive);
                            // Only the viewer caret moves to the block start; the bound control is
                            // not moved here.
                            this.viewer.InputPosition = new NorvoZo.InputPosition(ctCorrespondent.Start);
                        }
                        this.SetActiveEntry(intNewIndex, intNewSelection, ctCorrespondent != null ? ctCorrespondent.IsReply : false,
                            ctCorrespondent);
                    }
                }

                if (this.panel.deleteAllCommentsButton != null)
                {
                    this.panel.deleteAllCommentsButton.IsEnabled = this.entries.Count > 0;
                }
            }

            /// <summary>
            /// Bolds and highlights a comment's text in the viewer and scrolls it into view; a null
            /// part is ignored.
            /// </summary>
            private void HighlightSubTextPart(NorvoZo.SubTextPart toSelect)
            {
                if (toSelect != null)
                {
                    this.viewer.Selection = new NorvoZo.Selection(toSelect.Start - 1, toSelect.Length);
                    this.viewer.Selection.Bold = true;
                    // Sets cursor inside the textrange, but without marking it

                    this.viewer.Selection.Length = 0;
                    // The highlight mode marks the part as selected once the text selection has
                    // been collapsed.
                    toSelect.HighlightMode = HighlightMode.SelectedTextPart;
                    toSelect.ScrollTo();
                }
            }


        }

        // Comment Representation Class
        internal partial class CommentEntry
        {
            private string userName;
            /// <summary>
            /// Hash code of the CommentedText at construction, used as the list key and as the key
            /// of the entry's sub text part; if two comments share a hash code, FindEntry returns
            /// the first.
            /// </summary>
            private int key;
            private NorvoZo.WPF.ObteZo viewer;
            private string commentText;
            /// <summary>
            /// Viewer position of the block's first character, -1 while no block is written;
            /// ShiftStarts moves it when earlier blocks change.
            /// </summary>
            private int start = -1;
            /// <summary>
            /// Length of the whole block, set by InsertIntoDocument and adjusted by UpdateText.
            /// </summary>
            private int length;
            /// <summary>
            /// Length of the comment text with each CRLF counted as one character.
            /// </summary>
            private int textLength;
            private DateTime creationTime;
            /// <summary>
            /// Resource manager for the core assembly type, used for the unknown-user text.
            /// </summary>
            private System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NorvoZo.ObteZoCore));
            /// <summary>
            /// Offset of the comment text from start once the block is written.
            /// </summary>
            private int textOffset = -1;
            private bool active = true;
            /// <summary>
            /// Loaded once per entry from an embedded resource and reused on later insertions.
            /// </summary>
            private NorvoZo.Image userImage;
            private Color highlightColor;

            /// <summary>
            /// True when the comment answers another one, that is when RepliedComment is set.
            /// </summary>
            private bool isReply;
            private CommentedText comment;

            // Constructors
            #region CONSTRUCTORS
            internal CommentEntry(CommentedText comment, NorvoZo.WPF.ObteZo obteZo)
            {
                // Copies the comment's properties once; later changes reach the entry only through
                // UpdateText, which replaces the text.
                this.userName = comment.UserName;
                this.key = comment.GetHashCode();
                this.isReply = comment.RepliedComment != null ? true : false;
                this.creationTime = comment.CreationTime;
                this.highlightColor = comment.HighlightColor;
                this.commentText = comment.Comment;
                this.viewer = obteZo;
                this.active = comment.Active;
                this.comment = comment;
            }
            #endregion

            #region Properties

            internal CommentedText Comment
            {
                get
                {
                    return this.comment;
                }
            }
            // Return the Hashcode of the CommentedText object this class represents, FOR INTERNAL USE ONLY
            internal int Key
            {
                get
                {
                    return this.key;
                }
            }

            // Determine, if the Comment is visible and interagible
            internal bool Active
            {
                set
                {
                    // Deactivating marks the block as absent by setting start and length to -1;
                    // activating leaves them as they are, so SetEntryActive inserts the block
                    // before setting Active to true.
                    if (!(this.active = value))
                    {
                        this.start = -1;
                        this.length = -1;
                    }
                }
                get
                {
                    return this.active;
                }
            }

            // Returns wether the Comment is a comment or answer to another one
            internal bool IsReply
            {
                get
                {
                    return this.isReply;
                }
            }

            /// <summary>
            /// Written by ShiftStarts when blocks before this one grow or shrink.
            /// </summary>
            internal int Start
            {
                set
                {
                    this.start = value;
                }
                get
                {
                    return this.start;
                }
            }
            internal int Length
            {
                get
                {
                    return this.length;
                }
            }
            #endregion

            /// <summary>
            /// Writes this comment's block at the given position and returns its length, the delta
            /// the collection adds to later entries. The block is a tiny boundary line, an empty
            /// first line, the comment text, two line breaks, a line with the user or reply image,
            /// the user name and the local creation time, an end line and a closing boundary line.
            /// Internal update mode and a writable edit mode bracket the writes and are undone at
            /// the end.
            /// </summary>
            internal int InsertIntoDocument(int TXITEM_SelectionStartInitial)
            {
                this.viewer.Core.SetInternalUpdate(true);
                this.viewer.EditMode = NorvoZo.EditMode.ReadAndSelect;
                this.viewer.InputPosition = new NorvoZo.InputPosition(TXITEM_SelectionStartInitial);
                this.start = this.viewer.InputPosition.TextPosition;
                this.viewer.Selection.FormattingStyle = "CommentBoundsStyle";
                this.viewer.Selection.Text = " \r\n";
                this.viewer.Selection.FormattingStyle = "FirstLineStyle" + (this.isReply ? "_Answer" : "");
                this.viewer.Selection.Text = "\r\n";
                this.viewer.Selection.FormattingStyle = "ContentRangeStyle" + (this.isReply ? "_Answer" : "");
                // The comment text begins where the selection is now; this absolute position
                // becomes a relative offset once the sub text part is created.
                this.textOffset = this.viewer.Selection.Start;
                this.viewer.Selection.Text = this.commentText;
                // Each CRLF is counted as one character. Example: ab and cd joined by a CRLF make
                // 6 characters but a textLength of 5.
                this.textLength = this.commentText.Replace("\r\n", "\n").Length;

                // The sub text part takes a 1-based start, hence textOffset + 1; its highlight is
                // the comment's own color at alpha 65 out of 255.
                NorvoZo.SubTextPart subPart = new NorvoZo.SubTextPart(this.key + "_Comment",
                    this.key, this.textOffset + 1, this.textLength);
                // From here textOffset is relative to start, so UpdateText can find the text again
                // after ShiftStarts has moved the block.
                this.textOffset = this.textOffset - this.start;
                subPart.HighlightMode = NorvoZo.HighlightMode.TextPart;
                subPart.HighlightColor = Color.FromArgb(65, this.highlightColor);
                this.viewer.SubTextParts.Add(subPart);

                this.viewer.Selection.Text = "\r\n";
                this.viewer.Selection.FormattingStyle = "ContentEndStyle";
                this.viewer.Selection.Text = "\r\n";

                // users name
                this.viewer.Selection.FormattingStyle = "UserStyle" + (this.isReply ? "_Answer" : "");
                // indexLast marks where the image goes, so it can be selected as a single
                // character next.
                int indexLast = this.viewer.Selection.Start;
                if (this.isReply)
                {
                    this.InsertReplyImage(this.viewer.Selection.Start);
                }
                else
                {
                    this.InsertUserImage(this.viewer.Selection.Start);
                }
                this.viewer.Selection = new NorvoZo.Selection(indexLast, 1);
                // Integer arithmetic gives -10 * 46 / 10 = -46, the baseline applied to the image
                // character alone; the caret then moves past it and the baseline returns to 0 for
                // the name and date.
                this.viewer.Selection.Baseline = -10 * 46 / 10;
                this.viewer.Selection.Start = indexLast + 1;
                this.viewer.Selection.Length = 0;
                this.viewer.Selection.Baseline = 0;
                this.viewer.Selection.Text = " " + this.GetUserDisplayName(this.userName) + " ";
                // The creation time is converted to local time and formatted with the current
                // culture's default format.
                this.viewer.Selection.Text = " (" + this.creationTime.ToLocalTime().ToString() + ")\r\n";

                this.viewer.Selection.FormattingStyle = "EndStyle";
                this.viewer.Selection.Text = "\r\n";
                this.viewer.Selection.FormattingStyle = "CommentBoundsStyle";
                this.viewer.Selection.Text = " \r\n";
                // length spans from start to the caret after the closing boundary line, covering
                // everything written above.
                this.length = this.viewer.Selection.Start - this.start;
                this.viewer.EditMode = CommentsContentPanel.CommentsEditMode;
                this.viewer.Core.SetInternalUpdate(false);
                return this.length;
            }

            /// <summary>
            /// Returns minus the block's length for ShiftStarts to apply to later entries, or 0
            /// when the entry is inactive, has no viewer or the final removal reports failure. The
            /// highlight part is removed first; then a temporary sub text part spanning the whole
            /// block, from Start + 1 for 1-based positions over Length characters, is added and
            /// removed again.
            /// </summary>
            internal int RemoveFromDocument()
            {
                if (this.viewer != null && this.active)
                {
                    // find subtextpart belonging to comment
                    NorvoZo.SubTextPartCollection subParts = this.viewer.SubTextParts;

                    subParts.Remove(subParts.GetItem(this.key + "_Comment"), true, false);

                    NorvoZo.SubTextPart deleteMe = new NorvoZo.SubTextPart(
                        "Comment_SubTextPart_" + this.key.ToString(), this.key,
                        this.Start + 1, this.Length);
                    subParts.Add(deleteMe);
                    deleteMe.HighlightMode = NorvoZo.HighlightMode.SelectedTextPart;

                    if (subParts.Remove(deleteMe, false, false))
                    {
                        return -this.Length;
                    }
                }
                return 0;
            }

            /// <summary>
            /// Replaces the comment text inside the block and returns the change in length. The new
            /// text is stored even for an inactive entry, so a later InsertIntoDocument writes it,
            /// but only an active entry touches the viewer. Example: old text of 10 characters at
            /// position 120 replaced by 14 characters leaves the caret at 134, giving a delta of
            /// 134 - 120 - 10 = 4, added to textLength, to length and, through the collection, to
            /// later starts.
            /// </summary>
            internal int UpdateText(string query_interactText)
            {
                if (this.viewer != null && query_interactText != null)
                {
                    this.commentText = query_interactText;
                    if (!this.active)
                    {
                        return 0;
                    }

                    this.viewer.Core.SetInternalUpdate(true);
                    this.viewer.EditMode = NorvoZo.EditMode.ReadAndSelect;

                    // reset text range of comment
                    int intNewStart = this.start + this.textOffset;
                    int intNewLength = this.textLength;

                    // start + textOffset locates the old text, and textLength is still its old
                    // length.
                    this.viewer.Selection = new NorvoZo.Selection(intNewStart, intNewLength);
                    this.viewer.Selection.Text = this.commentText;

                    // Restructure comment sub text part
                    NorvoZo.SubTextPart newSub = new NorvoZo.SubTextPart(this.key + "_Comment",
                   this.key, intNewStart + 1, this.commentText.Replace("\r\n", "\n").Length);
                    // A sub text part with the same name is added over the new text, with the same
                    // highlight color rule as in InsertIntoDocument.
                    newSub.HighlightMode = NorvoZo.HighlightMode.TextPart;
                    newSub.HighlightColor = Color.FromArgb(65, this.highlightColor);
                    this.viewer.SubTextParts.Add(newSub);

                    int delta = this.viewer.Selection.Start - intNewStart - intNewLength;
                    this.textLength += delta;
                    this.length += delta;
                    this.viewer.EditMode = CommentsContentPanel.CommentsEditMode;
                    this.viewer.Core.SetInternalUpdate(false);
                    return delta;
                }
                return 0;
            }

            /// <summary>
            /// A null or empty user name is shown as the ID_COMMENTS_UNKNOWNUSER string from the
            /// core's resources.
            /// </summary>
            private string GetUserDisplayName(string userName)
            {
                if (string.IsNullOrEmpty(userName))
                {
                    return this.resources.GetString("ID_COMMENTS_UNKNOWNUSER");
                }
                return userName;
            }

            // Insert a user name image before the text range
            private void InsertUserImage(int textPosition)
            {
                if (this.userImage == null)
                {

                    // GetManifestResourceStream returns null for an unknown name and the as-cast
                    // gives null for any other stream type; in either case no image is inserted
                    // and the load is tried again on the next call.
                    System.IO.UnmanagedMemoryStream unmanagedMemoryStream =
                        System.Reflection.Assembly.GetExecutingAssembly().
                        GetManifestResourceStream("NorvoZo.WPF.Images.commentUser.svg")
                        as System.IO.UnmanagedMemoryStream;
                    if (unmanagedMemoryStream != null)
                    {
                        this.userImage = new NorvoZo.Image(unmanagedMemoryStream);
                    }
                }

                // if there is an image, copy it to the textregion
                if (this.userImage != null)
                {
                    this.viewer.Images.Add(this.userImage, textPosition);
                }
            }

            // Insert a reply image before an answer
            private void InsertReplyImage(int TXITEM_SelectionStartInitial)
            {
                // Same loading as InsertUserImage but from the reply resource; both share the
                // userImage cache, and each entry only calls the one that matches its fixed
                // isReply.
                if (this.userImage == null)
                {
                    System.IO.UnmanagedMemoryStream unmanagedMemoryStream =
                        System.Reflection.Assembly.GetExecutingAssembly().
                        GetManifestResourceStream("NorvoZo.WPF.Images.reply.svg") as
                        System.IO.UnmanagedMemoryStream;
                    if (unmanagedMemoryStream != null)
                    {
                        this.userImage = new NorvoZo.Image(unmanagedMemoryStream);
                    }
                }

                // if there is an image, copy it to the textregion
                if (this.userImage != null)
                {
                    this.viewer.Images.Add(this.userImage, TXITEM_SelectionStartInitial);
                }
            }
        }

        #region Collection
        // Collection class for the comment entries shown in the comments viewer
        // It manages the actions committed to the viewer
        internal partial class CommentEntryCollection : System.Collections.CollectionBase
        {
            /// <summary>
            /// Number of entries whose blocks are written into the viewer; inactive entries are in
            /// the list but not counted.
            /// </summary>
            private int activeCount = 0;
            private NorvoZo.WPF.ObteZo viewer;
            private NorvoZo.WPF.ObteZo boundControl;
            // Constructor
            internal CommentEntryCollection(NorvoZo.WPF.ObteZo obteZo)
            {
                viewer = obteZo;
            }

            #region Properties
            /// <summary>
            /// 0-based index into the list.
            /// </summary>
            public CommentsContentPanel.CommentEntry this[int number]
            {
                get
                {
                    return (CommentsContentPanel.CommentEntry)List[number];
                }
            }

            internal NorvoZo.WPF.ObteZo BoundControl
            {
                set
                {
                    this.boundControl = value;
                }
                get
                {
                    return this.boundControl;
                }
            }

            internal int ActiveCount
            {
                get
                {
                    return this.activeCount;
                }
            }
            #endregion

            // Functionality
            internal void AddEntry(NorvoZo.CommentedText newComment, bool react)
            {
                // Inserts an entry for the comment at index Number - 1 and, if the comment is
                // active, writes its block before the first active entry at or after that index,
                // or at the end of the viewer text if there is none. Comments with a Number below
                // 1 are ignored. With react true, entries after the new one shift by its length.
                int indexComment = newComment.Number - 1;
                if (indexComment >= 0)
                {
                    // Moving the selection to int.MaxValue and reading it back gives the furthest
                    // position the viewer accepts; Math.Max keeps it at 0 or above.
                    this.viewer.Selection.Start = int.MaxValue;
                    int TXITEM_SelectionStartInitial = System.Math.Max(0, this.viewer.Selection.Start);
                    // Example: entries 0 and 1 start at 0 and 40; a new comment with Number 2 gets
                    // index 1, finds entry 1 active at 40 and writes there. If its block is 35
                    // long, the old entry, now at index 2, moves to 75.
                    if (indexComment < List.Count)
                    {
                        for (int i = indexComment; i < List.Count; i++)
                        {
                            if ((List[i] as CommentsContentPanel.CommentEntry).Active)
                            {
                                TXITEM_SelectionStartInitial =
                                    (List[i] as CommentsContentPanel.CommentEntry).Start;
                                break;
                            }
                        }
                    }

                    if (TXITEM_SelectionStartInitial >= 0)
                    {
                        CommentsContentPanel.CommentEntry cmmnt = new CommentsContentPanel.CommentEntry(newComment, this.viewer);
                        // Math.Min appends when the index lies past the end of the list.
                        List.Insert(Math.Min(List.Count, indexComment), cmmnt);

                        if (cmmnt.Active)
                        {
                            int delta = cmmnt.InsertIntoDocument(TXITEM_SelectionStartInitial);
                            if (react)
                            {
                                // A full rebuild passes react false, since each block is appended
                                // and has no later entries to move.
                                ShiftStarts(indexComment + 1, delta);
                            }
                            this.activeCount++;
                        }
                    }
                }
            }

            // Removes the entry of a deleted comment
            internal void RemoveEntry(NorvoZo.CommentedText aCommentToDel)
            {
                // The entry is found by the comment's current hash code.
                int hash = aCommentToDel.GetHashCode();
                CommentsContentPanel.CommentEntry found;
                int intFound;
                if ((intFound = this.FindEntry(hash, out found)) >= 0)
                {
                    int delta = found.RemoveFromDocument();

                    List.Remove(found);
                    // After the removal the next entry has taken index intFound, so shifting
                    // starts there.
                    ShiftStarts(intFound, delta);
                    // Only an entry that was active, and so had a block written, lowers the count.
                    if (found.Active)
                    {
                        this.activeCount--;
                    }
                }
            }

            // Remove or insert subtextpart data
            internal void SetEntryActive(NorvoZo.CommentedText change)
            {
                // Writes or removes an entry's block to match the comment's Active flag; a state
                // that already matches, or a comment without an entry, changes nothing.
                int hash = change.GetHashCode();
                CommentsContentPanel.CommentEntry found;
                int intFound;
                if ((intFound = this.FindEntry(hash, out found)) >= 0)
                {
                    if (change.Active)
                    {
                        if (!found.Active)
                        {
                            int changedIndex = change.Number - 1;
                            // Same placement rule as AddEntry: before the first active entry at or
                            // after the comment's index, otherwise at the end of the viewer text.
                            this.viewer.Selection.Start = int.MaxValue;
                            int textPos = Math.Max(0, this.viewer.Selection.Start);
                            if (changedIndex < List.Count)
                            {
                                for (int i = changedIndex; i < List.Count; i++)
                                {
                                    if ((List[i] as CommentsContentPanel.CommentEntry).Active)
                                    {
                                        textPos = (List[i] as CommentsContentPanel.CommentEntry).Start;
                                        break;
                                    }
                                }
                            }
                            if (textPos >= 0)
                            {
                                int delta2 = found.InsertIntoDocument(textPos);
                                ShiftStarts(changedIndex + 1, delta2);
                            }
                            // Set after insertion, because setting Active to true keeps the start
                            // and length that InsertIntoDocument wrote.
                            found.Active = true;
                            this.activeCount++;
                        }
                    }
                    else
                    {
                        if (found.Active)
                        {
                            int delta2 = found.RemoveFromDocument();
                            // The shift includes the entry itself, but setting Active to false
                            // right after resets its start and length to -1.
                            ShiftStarts(intFound, delta2);
                            found.Active = false;
                            this.activeCount--;
                        }
                    }
                }
            }

            // Gets the entry with the specified sub text part hash
            internal int FindEntry(int hash, out CommentsContentPanel.CommentEntry found)
            {
                // -1 is the no-selection key and never matches. Otherwise a linear search returns
                // the index and entry of the first key equal to hash, or -1 and null.
                if (hash == -1)
                {
                    found = null;
                    return -1;
                }
                for (int i = 0; i < List.Count; i++)
                {
                    found = List[i] as CommentsContentPanel.CommentEntry;
                    if (found.Key == hash)
                    {
                        return i;
                    }
                }

                found = null;
                return -1;
            }

            // Update a single comment
            internal void UpdateEntryText(NorvoZo.CommentedText commentChanged)
            {
                int hash = commentChanged.GetHashCode();
                CommentsContentPanel.CommentEntry found;
                int intFound;
                if ((intFound = this.FindEntry(hash, out found)) >= 0)
                {
                    int delta = found.UpdateText(commentChanged.Comment);
                    // Only entries after the changed one move by the length difference.
                    this.ShiftStarts(intFound + 1, delta);
                }
            }

            // Update complete Collection
            private void ShiftStarts(int from, int delta)
            {
                // Adds delta to Start from index from to the end of the list; inactive entries
                // move too, but their start is rewritten when their block is inserted again.
                for (int i = from; i < List.Count; i++)
                {
                    (List[i] as CommentsContentPanel.CommentEntry).Start += delta;
                }
            }

            /// <summary>
            /// CollectionBase.Clear calls OnClear, so clearing the list also resets the active
            /// count.
            /// </summary>
            protected override void OnClear()
            {
                base.OnClear();
                this.activeCount = 0;
            }

        }
        #endregion
        #endregion
    }
}
