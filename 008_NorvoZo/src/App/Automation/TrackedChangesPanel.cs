/*
 * Shows the tracked changes of an edited obtezo as formatted blocks in a second, read-only ObteZo
 * and lets the user accept or reject them. TrackedChangesPanel creates the controls and arranges
 * them as a sidebar or as a dialog. TrackedChangesController listens to the observed obtezo's
 * events and keeps a TrackedChangeEntryList in step with its TrackedChanges collection. Each
 * TrackedChangeEntry takes a snapshot of one change, writes its block into the viewer and records
 * the block's start and length. The list shifts the starts of later entries whenever a block is
 * inserted, resized or removed. Changes are matched by the hash code of their TrackedChange, with
 * -1 meaning none; entry indexes start at 0, while TrackedChanges is indexed from 1.
 */
namespace App.Automation {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using NorvoZo;
    using NorvoZo.WPF;
    using DrawingColor = System.Drawing.Color;
    using DrawingPoint = System.Drawing.Point;
    using Frame = NorvoZo.Frame;
    using HorizontalAlignment = System.Windows.HorizontalAlignment;
    using VerticalAlignment = System.Windows.VerticalAlignment;
    using Image = System.Windows.Controls.Image;
    using TextImage = NorvoZo.Image;
    using Point = System.Windows.Point;
    using Size = System.Windows.Size;
    using ObteZo = NorvoZo.WPF.ObteZo;

    /// <summary>
    /// Lists the tracked changes of the bound obtezo in a read-only ObteZo viewer. It is
    /// shown either as a sidebar, in horizontal or vertical layout, or as a dialog. The accept-all
    /// and reject-all buttons exist only when there is no parent sidebar.
    /// </summary>
    class TrackedChangesPanel : ContentPanel {
        /// <summary>
        /// Device DPI as a point. It is 96 on both axes until OnLoaded reads the real transform,
        /// and the context menu passes its X value when it loads icons.
        /// </summary>
        private Point dpiScale;
        /// <summary>
        /// Size that MeasureOverride builds its constraint from. The constructor recalculates it,
        /// and so does each layout method after it has placed the controls.
        /// </summary>
        private Size preferredSize;
        private TrackedChangesController controller;
        private ObteZo viewer;
        private Grid bottomGrid;
        private Grid buttonGrid;
        private Grid borderGrid;
        private Grid viewerGrid;
        private Grid designerGrid;
        private Label countLabel;
        private RefreshButton refreshButton;
        private Button acceptButton;
        private Button acceptAllButton;
        private Button rejectButton;
        private Button rejectAllButton;
        private Button closeButton;
        /// <summary>
        /// Entry last passed to SelectEntry. Accept and reject act on the change whose hash code
        /// equals this entry's ChangeId, and null disables both buttons.
        /// </summary>
        private TrackedChangeEntry selectedEntry;

        internal TrackedChangesPanel(ContentPanelAlignment e, ObteZo s, Sidebar.SidebarContentLayout x, Sidebar y)
            : base(e, s, x, y) {
            this.dpiScale = new Point(96.0, 96.0);
            this.preferredSize = Size.Empty;
            // countLabel must already exist at this point, so InitializeItems has to run before
            // this line. The count shows zero until the controller's first rebuild writes the real
            // number.
            countLabel.Content = String.Concat(GetAcceleratorResourceString("ID_TRACKEDCHANGES_COUNT"), "0");

            // The controller hooks events on this.viewer, and InitializeItems creates the viewer
            // only outside design mode, so both are skipped together.
            if (DesignerProperties.GetIsInDesignMode(this) == false) {
                // The controller's constructor already stores this panel. The initializer also
                // sets ObservedObteZo, which rebuilds the entry list at once when s is not null
                // and the viewer is ready.
                this.controller = new TrackedChangesController(this.viewer, this) { ObservedObteZo = s, panel = this };
            }

            // Measured again here because preferredSize was still Size.Empty when the base
            // constructor ran.
            this.preferredSize = CalculatePreferredSize(this);
            // The real DPI can only be read once the panel is attached to a presentation source,
            // which happens by the time Loaded is raised.
            this.Loaded += this.OnLoaded;
        }

        internal Point DpiScale {
            get {
                return this.dpiScale;
            }
        }

        /// <summary>
        /// Edit mode the viewer returns to after each internal write: the user can select text in
        /// the list but cannot type into it.
        /// </summary>
        internal static EditMode SidebarEditMode {
            get {
                return EditMode.ReadAndSelect;
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e) {
            base.OnIsKeyboardFocusWithinChanged(e);
        }

        /// <summary>
        /// Creates the controls but places none of them; SetDialogAlignment or ApplySidebarLayout
        /// puts them into grids later. Each control's Name comes from an item enum, and
        /// RegisterNames publishes the controls under those names.
        /// </summary>
        internal override void InitializeItems() {
            countLabel = new Label { Name = Sidebar.TrackedChangesItem.TXITEM_TrackedChangesCount.ToString() };
            countLabel.HorizontalAlignment = HorizontalAlignment.Left;
            countLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
            countLabel.VerticalAlignment = VerticalAlignment.Center;
            countLabel.VerticalContentAlignment = VerticalAlignment.Center;
            countLabel.FontFamily = m_ffFontFamily;
            countLabel.FontSize = m_dFontSize;
            countLabel.Padding = new Thickness(0, 0, 0, 0);
            countLabel.Margin = new Thickness(0, 0, 0, 0);

            refreshButton = new RefreshButton(Sidebar.SidebarContentLayout.TrackedChanges) { Name = Sidebar.TrackedChangesItem.TXITEM_TrackedChangesRefresh.ToString() };
            refreshButton.Click += this.OnRefreshClick;

            // viewerGrid sits inside this grid with a one-unit margin and a white background, so
            // the ActiveBorderBrush shows only as a one-unit frame around the viewer.
            borderGrid = new Grid { Background = SystemColors.ActiveBorderBrush };
            borderGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            borderGrid.VerticalAlignment = VerticalAlignment.Stretch;
            borderGrid.Margin = new Thickness(0, 8, 0, 0);

            viewerGrid = new Grid();
            viewerGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            viewerGrid.VerticalAlignment = VerticalAlignment.Stretch;
            viewerGrid.Margin = new Thickness(1);
            viewerGrid.Background = new SolidColorBrush(Colors.White);

            this.bottomGrid = new Grid();
            this.bottomGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.bottomGrid.VerticalAlignment = VerticalAlignment.Bottom;
            this.bottomGrid.Margin = new Thickness(0, 0, 0, 0);

            this.buttonGrid = new Grid();
            this.buttonGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.buttonGrid.VerticalAlignment = VerticalAlignment.Stretch;
            this.buttonGrid.Margin = new Thickness(0, 0, 0, 0);

            this.acceptButton = new Button { Name = Sidebar.TrackedChangesItem.TXITEM_AcceptTrackedChange.ToString() };
            this.acceptButton.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.acceptButton.VerticalAlignment = VerticalAlignment.Top;
            // Accept and reject start disabled; SelectEntry enables them once an entry is
            // highlighted.
            this.acceptButton.IsEnabled = false;
            this.acceptButton.MinWidth = 75;
            this.acceptButton.MinHeight = 23;
            this.acceptButton.Padding = new Thickness(3, 0, 3, 0);

            this.acceptButton.Content = GetAcceleratorResourceString("ID_TRACKEDCHANGES_ACCEPT");
            this.acceptButton.Click += this.OnAcceptClick;

            // The all-buttons exist only without a parent sidebar, and both are created together,
            // so whenever acceptAllButton is null, rejectAllButton is null too.
            if (this.ParentSidebar == null) {
                this.acceptAllButton = new Button { Name = TrackedChangesDialog.DialogItem.TXITEM_AcceptAllTrackedChanges.ToString() };
                this.acceptAllButton.HorizontalAlignment = HorizontalAlignment.Stretch;
                this.acceptAllButton.VerticalAlignment = VerticalAlignment.Top;
                this.acceptAllButton.IsEnabled = false;
                this.acceptAllButton.MinWidth = 75;
                this.acceptAllButton.MinHeight = 23;
                this.acceptAllButton.Padding = new Thickness(3, 0, 3, 0);

                this.acceptAllButton.Content = GetAcceleratorResourceString("ID_TRACKEDCHANGES_ACCEPT_ALL");
                this.acceptAllButton.Click += this.OnAcceptAllClick;

                this.rejectAllButton = new Button { Name = TrackedChangesDialog.DialogItem.TXITEM_RejectAllTrackedChanges.ToString() };
                this.rejectAllButton.HorizontalAlignment = HorizontalAlignment.Stretch;
                this.rejectAllButton.VerticalAlignment = VerticalAlignment.Top;
                this.rejectAllButton.IsEnabled = false;
                this.rejectAllButton.MinWidth = 75;
                this.rejectAllButton.MinHeight = 23;
                this.rejectAllButton.Padding = new Thickness(3, 0, 3, 0);

                this.rejectAllButton.Content = GetAcceleratorResourceString("ID_TRACKEDCHANGES_REJECT_ALL");
                this.rejectAllButton.Click += this.OnRejectAllClick;
            }

            this.rejectButton = new Button { Name = Sidebar.TrackedChangesItem.TXITEM_RejectTrackedChange.ToString() };
            this.rejectButton.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.rejectButton.VerticalAlignment = VerticalAlignment.Top;
            this.rejectButton.MinWidth = 75;
            this.rejectButton.MinHeight = 23;
            this.rejectButton.IsEnabled = false;
            this.rejectButton.Padding = new Thickness(3, 0, 3, 0);

            this.rejectButton.Content = GetAcceleratorResourceString("ID_TRACKEDCHANGES_REJECT");
            this.rejectButton.Click += this.OnRejectClick;

            this.closeButton = new Button { Name = Sidebar.TrackedChangesItem.TXITEM_Close.ToString() };
            this.closeButton.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.closeButton.VerticalAlignment = VerticalAlignment.Top;
            this.closeButton.MinWidth = 75;
            this.closeButton.MinHeight = 23;
            this.closeButton.Padding = new Thickness(3, 0, 3, 0);

            this.closeButton.Content = GetAcceleratorResourceString("ID_TRACKEDCHANGES_CLOSE");
            this.closeButton.Click += TXITEM_Close_Click;

            if (DesignerProperties.GetIsInDesignMode(this) == false) {
                // Configures the list viewer for reading: selection only, no drag and drop, no
                // undo, no control characters, and a selection that stays visible when focus moves
                // away.
                this.viewer = new ObteZo();
                this.viewer.AcceptsTab = false;
                this.viewer.Name = Sidebar.TrackedChangesItem.TXITEM_TrackedChangesViewer.ToString();
                this.viewer.HorizontalAlignment = HorizontalAlignment.Stretch;
                this.viewer.VerticalAlignment = VerticalAlignment.Stretch;
                this.viewer.Margin = new Thickness(1);
                this.viewer.ViewMode = ViewMode.Normal;
                this.viewer.AllowDrag = false;
                this.viewer.AllowDrop = false;
                this.viewer.IsUndoEnabled = false;
                this.viewer.EditMode = EditMode.ReadAndSelect;
                this.viewer.DocumentTargetMarkers = false;
                this.viewer.ControlChars = false;
                this.viewer.HideSelection = false;
                // The second Margin assignment takes effect, so the viewer keeps a left inset of
                // 10 and no other margin.
                this.viewer.Margin = new Thickness(10, 0, 0, 0);
            } else {
                // In design mode a plain white grid fills the viewer's slot; both layout methods
                // choose between designerGrid and the viewer with the same design-mode test.
                designerGrid = new Grid { Background = new SolidColorBrush(Colors.White) };
                designerGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
                designerGrid.VerticalAlignment = VerticalAlignment.Stretch;
                designerGrid.Margin = new Thickness(1);
            }

            // This Name is a fixed string rather than one taken from the item enum.
            this.Name = "TXITEM_MainPanel";
        }

        /// <summary>
        /// The constraint on the panel's fixed axis comes from preferredSize plus margins, and the
        /// result never falls below it. The free axis keeps the incoming constraint and the
        /// measured value.
        /// </summary>
        protected override Size MeasureOverride(Size constraint) {
            double horizontalMargin = this.Margin.Left + this.Margin.Right;
            double verticalMargin = this.Margin.Top + this.Margin.Bottom;

            Size size, measured;
            switch (m_cpaPanelAlignment) {
                case ContentPanelAlignment.Horizontal:
                    // Example for horizontal layout, with margins of 8 on every side (set by
                    // SetHorizontalAlignment) and a preferred height of 200: the measure size is
                    // (constraint.Width, 216). If the base measures 180 high the panel reports
                    // 216; if it measures 240 it reports 240.
                    size = new Size(constraint.Width, this.preferredSize.Height + verticalMargin);
                    measured = base.MeasureOverride(size);
                    return new Size(measured.Width, Math.Max(size.Height, measured.Height));

                case ContentPanelAlignment.Vertical:
                    size = new Size(this.preferredSize.Width + horizontalMargin, constraint.Height);
                    measured = base.MeasureOverride(size);
                    return new Size(Math.Max(size.Width, measured.Width), measured.Height);

                // A dialog uses the preferred size on both axes, so it never reports less than
                // preferredSize plus margins in either direction.
                case ContentPanelAlignment.Dialog:
                    size = new Size(this.preferredSize.Width + horizontalMargin, this.preferredSize.Height + verticalMargin);
                    measured = base.MeasureOverride(size);
                    return new Size(Math.Max(size.Width, measured.Width), Math.Max(size.Height, measured.Height));
            }

            // Any other alignment value gets the ordinary measure with the incoming constraint.
            return base.MeasureOverride(constraint);
        }
 
        /// <summary>
        /// Dialog layout. The viewer area is at least 375 by 275. The buttons sit in buttonGrid
        /// next to the viewer, and the close button sits in bottomGrid along the bottom.
        /// </summary>
        internal override void SetDialogAlignment() {
            viewerGrid.MinWidth = 375;
            viewerGrid.MinHeight = 275;

            this.Margin = new Thickness(11);
            // The panel gets three definitions in each array: star, auto, auto in the first and
            // auto, star, auto in the second. The count label goes in slot 0 and the refresh
            // button in slot 2.
            ResetGrid(this, new[] { new GridLength(100, GridUnitType.Star), GridLength.Auto, GridLength.Auto }, new[] { GridLength.Auto, new GridLength(100, GridUnitType.Star), GridLength.Auto });
            ResetGrid(borderGrid, new[] { new GridLength(100, GridUnitType.Star) }, new[] { new GridLength(100, GridUnitType.Star) });
            ResetGrid(viewerGrid, new[] { new GridLength(100, GridUnitType.Star) }, new[] { new GridLength(100, GridUnitType.Star) });
            ResetGrid(this.bottomGrid, new[] { new GridLength(100, GridUnitType.Star), GridLength.Auto }, new[] { GridLength.Auto });

            // Two extra slots are reserved only when the accept-all and reject-all buttons exist.
            int extraColumns = this.acceptAllButton == null ? 0 : 2;
            // With all four buttons the array has 5 entries: Auto at 0 to 3 for the buttons and
            // star at 4 to take the leftover space. With only accept and reject it has 3 entries:
            // Auto at 0 and 1, star at 2.
            GridLength[] columns = new GridLength[3 + extraColumns];

            for (int i = 0; i < columns.Length - 1; i++)
                columns[i] = GridLength.Auto;

            columns[columns.Length - 1] = new GridLength(100, GridUnitType.Star);
            ResetGrid(this.buttonGrid, new[] { GridLength.Auto }, columns);

            InsertUIElement(countLabel, this, new [] {0, 1, 0, 1});
            InsertUIElement(refreshButton, this, new [] {2, 1, 0, 1});

            // The viewer is wrapped twice: viewerGrid supplies the white background and minimum
            // size, and borderGrid supplies the frame.
            InsertUIElement(DesignerProperties.GetIsInDesignMode(this) ? (FrameworkElement)designerGrid : this.viewer, viewerGrid, new [] {0, 1, 0, 1});
            InsertUIElement(viewerGrid, borderGrid, new [] {0, 1, 0, 1});
            InsertUIElement(borderGrid, this, new [] {0, 1, 1, 1});

            this.acceptButton.Margin = new Thickness(11, 8, 0, 0);
            InsertUIElement(this.acceptButton, this.buttonGrid, new [] {0, 1, 0, 1});

            if (extraColumns == 2) {
                this.acceptAllButton.Margin = new Thickness(11, 8, 0, 0);
                InsertUIElement(this.acceptAllButton, this.buttonGrid, new [] {0, 1, 1, 1});
                // Decrementing leaves 1 when the all-buttons exist, so the reject button lands in
                // slot 2 and the later test places reject-all in slot 3. Without them the value
                // stays 0, and reject goes to slot 1.
                extraColumns--;
            }

            this.rejectButton.Margin = new Thickness(11, 8, 0, 0);
            InsertUIElement(this.rejectButton, this.buttonGrid, new [] {0, 1, 1 + extraColumns, 1});

            if (extraColumns == 1) {
                this.rejectAllButton.Margin = new Thickness(11, 8, 0, 0);
                InsertUIElement(this.rejectAllButton, this.buttonGrid, new [] {0, 1, 3, 1});
            }
            
            InsertUIElement(this.buttonGrid, this, new [] {1, 2, 1, 1});

            this.closeButton.Margin = new Thickness(0, 15, 0, 0);
            // Close is shown when the panel has no sidebar, or when its sidebar is not pinned.
            this.closeButton.Visibility = ParentSidebar == null || ParentSidebar.IsPinned == false ? Visibility.Visible : Visibility.Collapsed;
            // A visible close button is both default and cancel, so Enter and Escape both trigger
            // its Click. A hidden one takes neither key.
            this.closeButton.IsDefault = this.closeButton.IsCancel = this.closeButton.Visibility == Visibility.Visible;
            InsertUIElement(this.closeButton, this.bottomGrid, new [] {1, 1, 0, 1});

            InsertUIElement(this.bottomGrid, this, new [] {0, 3, 2, 1});
            // Recomputed after placement because MeasureOverride reads preferredSize for the
            // dialog's size.
            this.preferredSize = CalculatePreferredSize(this);
        }

        /// <summary>
        /// The horizontal sidebar keeps the viewer area at least 200 wide and 125 high; the layout
        /// itself is shared with the vertical case.
        /// </summary>
        internal override void SetHorizontalAlignment() {
            this.Margin = new Thickness(8);
            viewerGrid.MinWidth = 200;
            viewerGrid.MinHeight = 125;

            this.ApplySidebarLayout();
        }

        /// <summary>
        /// The vertical sidebar uses a taller minimum, 275 by 500, with the same shared layout.
        /// </summary>
        internal override void SetVerticalAlignment() {
            this.Margin = new Thickness(8);
            viewerGrid.MinWidth = 275;
            viewerGrid.MinHeight = 500;

            this.ApplySidebarLayout();
        }

        /// <summary>
        /// Names are registered only outside design mode, where the viewer exists. The two optional
        /// buttons are registered only if InitializeItems created them.
        /// </summary>
        internal override void RegisterNames(FrameworkElement registerDestination) {
            if (DesignerProperties.GetIsInDesignMode(this) == false) {
                RegisterName(registerDestination, countLabel);
                RegisterName(registerDestination, refreshButton);
                RegisterName(registerDestination, this.viewer);
                RegisterName(registerDestination, this.acceptButton);

                if (this.acceptAllButton != null)
                    RegisterName(registerDestination, this.acceptAllButton);

                RegisterName(registerDestination, this.rejectButton);

                if (this.rejectAllButton != null)
                    RegisterName(registerDestination, this.rejectAllButton);

                RegisterName(registerDestination, this.closeButton);
            }
        }

        /// <summary>
        /// Only the new obtezo matters: the controller's setter unhooks the old one itself. In
        /// design mode there is no controller, so nothing happens.
        /// </summary>
        internal override void UpdateObteZoBindings(ObteZo oldObtezo, ObteZo newObteZo) {
            if (this.controller != null)
                this.controller.ObservedObteZo = newObteZo;
        }

        /// <summary>
        /// Mirrors RegisterNames, with the same design-mode test and the same null checks for the
        /// optional buttons.
        /// </summary>
        internal override void UnregisterNames(FrameworkElement unregisterDestination) {
            if (DesignerProperties.GetIsInDesignMode(this) == false) {
                UnregisterName(unregisterDestination, countLabel);
                UnregisterName(unregisterDestination, refreshButton);
                UnregisterName(unregisterDestination, this.viewer);
                UnregisterName(unregisterDestination, this.acceptButton);

                if (this.acceptAllButton != null)
                    UnregisterName(unregisterDestination, this.acceptAllButton);

                UnregisterName(unregisterDestination, this.rejectButton);

                if (this.rejectAllButton != null)
                    UnregisterName(unregisterDestination, this.rejectAllButton);

                UnregisterName(unregisterDestination, this.closeButton);
            }
        }

        /// <summary>
        /// Called by the controller whenever the highlighted change changes. Accept and reject
        /// follow the entry, while the all-buttons follow whether the edited obtezo has any tracked
        /// changes at all.
        /// </summary>
        internal void SelectEntry(TrackedChangeEntry e) {
            this.selectedEntry = e;
            this.acceptButton.IsEnabled = this.rejectButton.IsEnabled = e != null;

            if (this.acceptAllButton != null)
                this.acceptAllButton.IsEnabled = this.rejectAllButton.IsEnabled = ObteZo != null && ObteZo.TrackedChanges.Count > 0;
        }

        /// <summary>
        /// Converts 96,96 through the device transform to get the real DPI. At 150% scaling the
        /// result is (144, 144); without a presentation source the default 96 stays.
        /// </summary>
        private void OnLoaded(object e, RoutedEventArgs s) {
            PresentationSource x = PresentationSource.FromVisual(this);
            if (x != null)
                this.dpiScale = x.CompositionTarget.TransformToDevice.Transform(new Point(96, 96));
        }

        /// <summary>
        /// Discards and rebuilds every entry from the observed obtezo.
        /// </summary>
        private void OnRefreshClick(object s, RoutedEventArgs e) {
            this.controller.RebuildEntries();
        }

        /// <summary>
        /// Finds the TrackedChange that matches the selected entry and removes it with true.
        /// OnRejectClick differs only in passing false. Nothing happens without a selection or a
        /// bound obtezo.
        /// </summary>
        protected void OnAcceptClick(object e, EventArgs s) {
            if (this.selectedEntry != null && ObteZo != null) {
                TrackedChangeCollection x = ObteZo.TrackedChanges;
                int count = x.Count;

                // TrackedChanges is indexed from 1, so the loop runs from 1 to Count inclusive.
                for (int y = 1; y <= count; y++) {
                    TrackedChange change = x[y];
                    
                    // Entries store the change's hash code rather than a reference, so the match
                    // is made by comparing hash codes.
                    if (this.selectedEntry.ChangeId == change.GetHashCode()) {
                        x.Remove(change, true);
                        // Stops at the first match; the removal alters the collection that the
                        // loop indexes.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes every tracked change with true, the setting OnAcceptClick uses for a single
        /// change.
        /// </summary>
        protected void OnAcceptAllClick(object e, EventArgs s) {
            if (ObteZo != null) {
                TrackedChangeCollection x = ObteZo.TrackedChanges;
                var y = x.GetEnumerator();

                while (y.MoveNext()) {
                    x.Remove(y.Current as TrackedChange, true);
                    // After each removal the enumerator is reset, so the next MoveNext starts
                    // again at whichever change is now first; the loop ends when MoveNext returns
                    // false.
                    y.Reset();
                }
            }
        }

        /// <summary>
        /// Same lookup as OnAcceptClick, but Remove gets false.
        /// </summary>
        protected void OnRejectClick(object e, EventArgs s) {
            if (this.selectedEntry != null && ObteZo != null) {
                TrackedChangeCollection x = ObteZo.TrackedChanges;
                int count = x.Count;

                for (int y = 1; y <= count; y++) {
                    TrackedChange change = x[y];
                
                    if (this.selectedEntry.ChangeId == change.GetHashCode()) {
                        x.Remove(change, false);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same restart-after-each-removal loop as OnAcceptAllClick, with false passed to Remove.
        /// </summary>
        protected void OnRejectAllClick(object e, EventArgs s) {
            if (ObteZo != null) {
                TrackedChangeCollection x = ObteZo.TrackedChanges;
                var y = x.GetEnumerator();

                while (y.MoveNext()) {
                    x.Remove(y.Current as TrackedChange, false);
                    y.Reset();
                }
            }
        }

        /// <summary>
        /// Shared sidebar layout. The count label and refresh button share the top row, the viewer
        /// fills the middle, and accept and reject sit side by side in bottomGrid below.
        /// </summary>
        void ApplySidebarLayout() {
            ResetGrid(this, new[] { new GridLength(100, GridUnitType.Star), GridLength.Auto }, new[] { GridLength.Auto, new GridLength(100, GridUnitType.Star), GridLength.Auto });
            ResetGrid(borderGrid, new[] { new GridLength(100, GridUnitType.Star) }, new[] { new GridLength(100, GridUnitType.Star) });
            ResetGrid(viewerGrid, new[] { new GridLength(100, GridUnitType.Star) }, new[] { new GridLength(100, GridUnitType.Star) });
            ResetGrid(this.bottomGrid, new[] { GridLength.Auto, GridLength.Auto, new GridLength(100, GridUnitType.Star) }, new[] { GridLength.Auto });
            // buttonGrid gets no definitions here, and this method never places it or the
            // all-buttons into the panel.
            ResetGrid(this.buttonGrid, new GridLength[0], new GridLength[0]);

            InsertUIElement(countLabel, this, new [] {0, 1, 0, 1});
            InsertUIElement(refreshButton, this, new [] {1, 1, 0, 1});

            InsertUIElement(DesignerProperties.GetIsInDesignMode(this) ? (FrameworkElement)designerGrid : this.viewer, viewerGrid, new [] {0, 1, 0, 1});
            InsertUIElement(viewerGrid, borderGrid, new [] {0, 1, 0, 1});
            // The viewer frame spans both slots of the panel's first definition array, so it takes
            // the full width under the label and refresh button.
            InsertUIElement(borderGrid, this, new [] {0, 2, 1, 1});

            this.acceptButton.Margin = new Thickness(0, 11, 0, 0);
            InsertUIElement(this.acceptButton, this.bottomGrid, new [] {0, 1, 0, 1});

            // Reject has an extra left margin of 11 to separate it from accept in the same row.
            this.rejectButton.Margin = new Thickness(11, 11, 0, 0);
            InsertUIElement(this.rejectButton, this.bottomGrid, new [] {1, 1, 0, 1});
            InsertUIElement(this.bottomGrid, this, new [] {0, 2, 2, 1});

            // A sidebar never shows the close button; IsCancel is cleared so Escape no longer
            // triggers it.
            this.closeButton.Visibility = Visibility.Collapsed;
            this.closeButton.IsCancel = false;
            this.preferredSize = CalculatePreferredSize(this);
        }

 
        /// <summary>
        /// Links the observed obtezo to the viewer. It rebuilds or updates entries when
        /// tracked-change events arrive, highlights the entry for the change at the input position,
        /// and relays selection to the panel. currentId holds the hash code of the highlighted
        /// change, or -1 for none.
        /// </summary>
        internal class TrackedChangesController {
            /// <summary>
            /// Index in entries of the highlighted entry, or -1 for none. Up and Down step from
            /// this value.
            /// </summary>
            private int currentId;
            /// <summary>
            /// While false, tracked-change events are ignored. Switching back to true rebuilds the
            /// list in the IsTracking setter.
            /// </summary>
            private bool isTracking;
            private int currentIndex;
            private ContextMenu contextMenu;
            private MenuItem acceptMenuItem;
            private MenuItem rejectMenuItem;
            /// <summary>
            /// Set by the create, change and delete handlers, which already highlight. It makes the
            /// next input-position event skip highlighting once, then it is cleared.
            /// </summary>
            private bool changePending;
            /// <summary>
            /// True only while SelectByIndex scrolls the observed obtezo. Any HighlightChange
            /// reached in that time keeps the change just chosen by index.
            /// </summary>
            private bool isScrolling;
            private ObteZo observed;
            private ObteZo viewer;
            private TrackedChangeEntryList entries;
            internal TrackedChangesPanel panel;

            /// <summary>
            /// e must be the non-null list viewer, because its events are hooked immediately. The
            /// panel's Loaded handler is separate and only reads the DPI.
            /// </summary>
            internal TrackedChangesController(ObteZo e, TrackedChangesPanel s) {
                this.currentId = -1;
                this.isTracking = true;
                this.currentIndex = -1;
                this.contextMenu = new ContextMenu();
                viewer = e;

                viewer.Loaded += new RoutedEventHandler(OnViewerLoaded);
                viewer.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnViewerMouseDown);
                viewer.PreviewKeyDown += new KeyEventHandler(OnViewerKeyDown);
                viewer.TextContextMenuOpening += new TextContextMenuEventHandler(OnViewerContextMenuOpening);

                entries = new TrackedChangeEntryList(viewer);
                panel = s;

                this.acceptMenuItem = new MenuItem();
                this.acceptMenuItem.Header = ContentPanel.GetAcceleratorResourceString("ID_COMMENTS_CMS_DELETE");
                // The menu items reuse the panel's button handlers, so they act on the panel's
                // selectedEntry.
                this.acceptMenuItem.Click += panel.OnAcceptClick;

                this.rejectMenuItem = new MenuItem();
                this.rejectMenuItem.Header = ContentPanel.GetAcceleratorResourceString("ID_TRACKEDCHANGES_CMS_REJECT");
                this.rejectMenuItem.Click += panel.OnRejectClick;

                this.contextMenu.Items.Add(this.acceptMenuItem);
                this.contextMenu.Items.Add(this.rejectMenuItem);

                // If the viewer core is not created yet, ClearEntries does nothing. OnViewerLoaded
                // then adds the styles later and fills the list.
                this.ClearEntries();
            }

            /// <summary>
            /// Covers the case where ObservedObteZo was set before the viewer existed.
            /// RebuildEntries did nothing then, so the list is filled here once the core is ready.
            /// </summary>
            void OnViewerLoaded(object e, RoutedEventArgs s) {
                this.CreateStyles();

                if (this.observed != null)
                    this.RebuildEntries();
            }

            /// <summary>
            /// Clicking a block in the list scrolls the edited obtezo to the matching tracked
            /// change.
            /// </summary>
            void OnViewerMouseDown(object e, MouseButtonEventArgs s) {
                if (this.observed != null) {
                    Point x = Mouse.GetPosition(this.viewer);
                    // TextChars.GetItem works in device pixels, so the WPF mouse position is
                    // converted first.
                    var y = PointConversion.WpfToDevicePixels(this.viewer, x);
                    TextChar textChar = this.viewer.TextChars.GetItem(new DrawingPoint(y.X, y.Y), true);

                    if (textChar != null) {
                        // Character numbers start at 1 and TextStart at 0, so one is subtracted.
                        // Example: an entry with TextStart 40 and TextLength 25 matches numbers 40
                        // through 65, both ends included.
                        int number = textChar.Number - 1;

                        for (int i = 0; i < this.entries.Count; i++) {
                            TrackedChangeEntry entry = this.entries[i];

                            if (entry.TextStart <= number && number <= entry.TextStart + entry.TextLength) {
                                // Entry index i is assumed to line up with TrackedChanges item i +
                                // 1. Inactive entries have start and length -1, so their range is
                                // empty and they never match.
                                this.observed.TrackedChanges[i + 1].ScrollTo(InputPosition.ScrollPosition.Default);
                                break;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Right Ctrl moves focus from the list to the refresh button and consumes nothing
            /// else.
            /// </summary>
            void OnViewerKeyDown(object e, KeyEventArgs s) {
                if (s.Key == Key.RightCtrl || s.Key == Key.RightCtrl) {
                    this.panel.refreshButton.Focus();
                    return;
                }

                // Up and Down move the highlight by one entry. Example: with nothing highlighted
                // (-1), Down selects index 0; Up from index 0 asks for -1, which SelectByIndex
                // ignores.
                switch (s.Key) {
                    case Key.Up:
                        this.SelectByIndex(this.currentIndex - 1);

                        break;

                    case Key.Down:
                        this.SelectByIndex(this.currentIndex + 1);

                        break;
                }
            }

            /// <summary>
            /// Icons are rebuilt each time the menu opens, using the panel's current DPI, so they
            /// match the monitor the panel is on.
            /// </summary>
            void OnViewerContextMenuOpening(object e, TextContextMenuEventArgs s) {
                this.acceptMenuItem.Icon = new Image() { Source = ResourceProvider.GetImage(RibbonProofingTab.RibbonDropDownItem.TXITEM_AcceptTrackedChange_AcceptThisChange.ToString(), ImageProvider.ImageKind.Size16, this.panel.DpiScale.X) };
                this.rejectMenuItem.Icon = new Image() { Source = ResourceProvider.GetImage(RibbonProofingTab.RibbonDropDownItem.TXITEM_RejectTrackedChange_RejectThisChange.ToString(), ImageProvider.ImageKind.Size16, this.panel.DpiScale.X) };
                s.TextContextMenu = this.contextMenu;
            }

            /// <summary>
            /// Assigning the same obtezo again does nothing. A different one clears the list, moves
            /// every event hook from the old obtezo to the new one, and rebuilds.
            /// </summary>
            internal ObteZo ObservedObteZo {
                get {
                    return this.observed;
                }

                set {
                    if (this.observed != value) {
                        if (this.observed != null) {
                            // The list is cleared before the handlers are removed, so nothing from
                            // the old document survives the switch.
                            this.ClearEntries();

                            this.observed.PropertyChanged -= this.OnObteZoPropertyChanged;

                            this.observed.TrackedChangeCreated -= this.OnTrackedChangeCreated;
                            this.observed.TrackedChangeChanged -= this.OnTrackedChangeChanged;
                            this.observed.TrackedChangeDeleted -= this.OnTrackedChangeDeleted;
                            this.observed.TrackedChangeStateChanged -= this.OnTrackedChangeStateChanged;
                            this.observed.InputPositionChanged -= this.OnInputPositionChanged;
                            this.observed.ContentsReset -= this.OnContentsReset;
                            this.observed.DocumentLoaded -= this.OnContentsReset;
                            this.observed.HeaderFooterActivated -= this.OnActivePartChanged;
                            this.observed.TextFrameActivated -= this.OnActivePartChanged;
                            this.observed.MainTextActivated -= this.OnActivePartChanged;
                            this.observed.FootnoteSectionActivated -= this.OnActivePartChanged;
                        }

                        // The entry list and the controller always refer to the same obtezo.
                        this.entries.BoundObteZo = this.observed = value;

                        if (this.observed != null) {
                            // The list is filled before the handlers are attached, so events only
                            // arrive for an already built list.
                            this.RebuildEntries();

                            this.observed.PropertyChanged += this.OnObteZoPropertyChanged;
                            
                            this.observed.TrackedChangeCreated += this.OnTrackedChangeCreated;
                            this.observed.TrackedChangeChanged += this.OnTrackedChangeChanged;
                            this.observed.TrackedChangeDeleted += this.OnTrackedChangeDeleted;
                            this.observed.TrackedChangeStateChanged += this.OnTrackedChangeStateChanged;
                            this.observed.InputPositionChanged += this.OnInputPositionChanged;
                            this.observed.ContentsReset += this.OnContentsReset;
                            // A loaded document is treated like a contents reset: the highlight is
                            // cleared and reapplied.
                            this.observed.DocumentLoaded += this.OnContentsReset;
                            this.observed.HeaderFooterActivated += this.OnActivePartChanged;
                            this.observed.TextFrameActivated += this.OnActivePartChanged;
                            this.observed.MainTextActivated += this.OnActivePartChanged;
                            this.observed.FootnoteSectionActivated += this.OnActivePartChanged;
                        }
                    }
                }
            }

            /// <summary>
            /// Setting the same value does nothing. Only a change from false to true triggers a
            /// rebuild.
            /// </summary>
            internal bool IsTracking {
                get {
                    return this.isTracking;
                }

                set {
                    // The condition compares the old value with the newly assigned one. Example:
                    // old false, value true gives true != true with isTracking now true, so the
                    // list rebuilds. Old true, value false changes the field but does not rebuild.
                    if (this.isTracking != (this.isTracking = value) && this.isTracking)
                        this.RebuildEntries();
                }
            }

            /// <summary>
            /// Switching between main text, header/footer, text frame or footnote section changes
            /// the set of tracked changes, so the list is rebuilt completely.
            /// </summary>
            void OnActivePartChanged(object e, EventArgs s) {
                this.RebuildEntries();
            }

            /// <summary>
            /// A change to UserNames rebuilds the list so that the user lines show current names;
            /// other property changes are ignored.
            /// </summary>
            void OnObteZoPropertyChanged(object e, PropertyChangedEventArgs s) {
                if (this.panel.IsSidebarShown && s.PropertyName == "UserNames")
                    this.RebuildEntries();
            }

            void OnTrackedChangeCreated(object e, TrackedChangeEventArgs s) {
                if (this.panel.IsSidebarShown && this.viewer != null && this.viewer.Core.IsCreated() && this.isTracking) {
                    this.changePending = true;
                    // true makes the list shift every entry after the new block by the block's
                    // length.
                    this.entries.InsertEntry(s.TrackedChange, true);
                    this.HighlightChange(null);

                    // The label shows ActiveCount, which leaves out inactive entries even though
                    // the list still holds them.
                    this.panel.countLabel.Content = String.Concat(GetAcceleratorResourceString("ID_TRACKEDCHANGES_COUNT"), this.entries.ActiveCount.ToString());
                }
            }

            void OnTrackedChangeChanged(object e, TrackedChangeEventArgs s) {
                if (this.panel.IsSidebarShown && this.viewer != null && this.viewer.Core.IsCreated() && this.isTracking) {
                    this.changePending = true;
                    // Re-saves the change's content and replaces only that part of the block;
                    // later entries shift by the size difference.
                    this.entries.UpdateEntryContent(s.TrackedChange);
                    this.HighlightChange(null);
                }
            }

            void OnTrackedChangeDeleted(object e, TrackedChangeEventArgs s) {
                if (this.panel.IsSidebarShown && this.viewer != null && this.viewer.Core.IsCreated() && this.isTracking) {
                    this.changePending = true;
                    // Removes the block and the list item, and moves later entries back by the
                    // removed length.
                    this.entries.RemoveEntry(s.TrackedChange);
                    this.HighlightChange(null);
                    this.panel.countLabel.Content = String.Concat(GetAcceleratorResourceString("ID_TRACKEDCHANGES_COUNT"), this.entries.ActiveCount.ToString());
                }
            }

            /// <summary>
            /// Unlike the other change handlers, this one neither checks the viewer nor sets
            /// changePending, and it does not move the highlight.
            /// </summary>
            void OnTrackedChangeStateChanged(object e, TrackedChangeEventArgs s) {
                if (this.panel.IsSidebarShown && this.isTracking) {
                    this.entries.UpdateEntryActive(s.TrackedChange);
                    this.panel.countLabel.Content = String.Concat(GetAcceleratorResourceString("ID_TRACKEDCHANGES_COUNT"), this.entries.ActiveCount.ToString());
                }
            }

            void OnInputPositionChanged(object e, EventArgs s) {
                if (this.panel.IsSidebarShown && this.changePending == false)
                    this.HighlightChange(null);

                // Cleared on every input-position event, so the suppression lasts exactly one
                // event.
                this.changePending = false;
            }

            void OnContentsReset(object e, EventArgs s) {
                if (this.panel.IsSidebarShown) {
                    // currentId goes back to -1 so that HighlightChange treats whatever change it
                    // finds next as new and reapplies the highlight.
                    this.currentId = -1;
                    this.changePending = false;
                    this.HighlightChange(null);
                }
            }

            /// <summary>
            /// Does nothing unless the panel is shown and both the observed obtezo and the viewer
            /// have created cores, so it is safe to call before either is ready.
            /// </summary>
            internal void RebuildEntries() {
                if (this.panel != null) {
                    if (this.panel.IsSidebarShown && this.observed != null && this.viewer != null && this.viewer.Core.IsCreated() && this.observed.Core.IsCreated()) {
                        this.ClearEntries();

                        TrackedChangeCollection trackedChanges = this.observed.TrackedChanges;
                        int count = trackedChanges.Count;

                        // Changes are inserted in collection order with false. Example: inserting
                        // item 3 gives number 2 while the list holds 2 entries. The later-entry
                        // search finds nothing, so the block goes at the end of the document and
                        // there is nothing behind it to shift.
                        for (int i = 1; i <= count; i++) {
                            TrackedChange change = trackedChanges[i];
                            this.entries.InsertEntry(change, false);
                        }

                        this.HighlightChange(null);
                        this.panel.countLabel.Content = String.Concat(GetAcceleratorResourceString("ID_TRACKEDCHANGES_COUNT"), this.entries.ActiveCount.ToString());
                    }
                }
            }

            /// <summary>
            /// The viewer's text is reset only if entries exist. The list is always cleared, which
            /// sets ActiveCount to 0 through OnClear.
            /// </summary>
            internal void ClearEntries() {
                if (this.viewer != null && this.viewer.Core.IsCreated()) {
                    if (this.entries.Count > 0) {
                        this.viewer.ResetContents();
                        this.viewer.EditMode = TrackedChangesPanel.SidebarEditMode;
                    }

                    this.entries.Clear();
                    // The styles are added again after each clear, so the style names
                    // InsertIntoDocument uses are in place before the next insert.
                    this.CreateStyles();
                }
            }

            /// <summary>
            /// Registers the paragraph styles that InsertIntoDocument selects by name on the list
            /// viewer's core. Nothing happens until that core exists.
            /// </summary>
            void CreateStyles() {
                if (this.viewer != null && this.viewer.Core.IsCreated()) {
                    ParagraphStyle boundsStyle = new ParagraphStyle("TrackedChangesBoundsStyle");
                    boundsStyle.FontSize = 1;
                    boundsStyle.FontName = "Segoe UI";
                    boundsStyle.ParagraphFormat.LeftIndent = 0;
                    boundsStyle.ParagraphFormat.TopDistance = 0;

                    ParagraphStyle firstLineStyle = new ParagraphStyle("FirstLineStyle");
                    firstLineStyle.FontSize = 50;
                    firstLineStyle.FontName = "Segoe UI";
                    firstLineStyle.ParagraphFormat.LeftIndent = 0;
                    firstLineStyle.ParagraphFormat.TopDistance = 0;
                    firstLineStyle.ParagraphFormat.Frame = Frame.BottomLine;
                    firstLineStyle.ParagraphFormat.FrameLineColor = DrawingColor.LightGray;
                    firstLineStyle.ParagraphFormat.FrameLineWidth = 15;
                    firstLineStyle.ParagraphFormat.BottomDistance = 100;

                    ParagraphStyle contentRangeStyle = new ParagraphStyle("ContentRangeStyle");
                    contentRangeStyle.FontSize = 50;
                    contentRangeStyle.FontName = "Segoe UI";
                    contentRangeStyle.ParagraphFormat.LeftIndent = 0;

                    ParagraphStyle headerStyle = new ParagraphStyle("HeaderStyle");
                    headerStyle.FontSize = 210;
                    headerStyle.FontName = "Segoe UI";
                    headerStyle.ParagraphFormat.LeftIndent = 0;
                    headerStyle.ParagraphFormat.TopDistance = 0;
                    headerStyle.ForeColor = DrawingColor.Gray;

                    ParagraphStyle userStyle = new ParagraphStyle("UserStyle");
                    userStyle.FontSize = 180;
                    userStyle.FontName = "Segoe UI";
                    userStyle.ParagraphFormat.BottomDistance = 60;
                    userStyle.ParagraphFormat.LeftIndent = 221;
                    userStyle.ForeColor = DrawingColor.Gray;

                    ParagraphStyle dateStyle = new ParagraphStyle("DateStyle");
                    dateStyle.FontSize = 180;
                    dateStyle.FontName = "Segoe UI";
                    dateStyle.ParagraphFormat.BottomDistance = 60;
                    dateStyle.ParagraphFormat.LeftIndent = 221;
                    dateStyle.ForeColor = DrawingColor.Gray;

                    ParagraphStyle endStyle = new ParagraphStyle("EndStyle");
                    endStyle.FontSize = 105;
                    endStyle.FontName = "Segoe UI";
                    endStyle.ParagraphFormat.LeftIndent = 0;
                    endStyle.ParagraphFormat.BottomDistance = 100;

                    ParagraphStyleCollection styles = new ParagraphStyleCollection(this.viewer.Core);

                    styles.Add(boundsStyle);
                    styles.Add(firstLineStyle);
                    styles.Add(contentRangeStyle);
                    styles.Add(headerStyle);
                    styles.Add(userStyle);
                    styles.Add(dateStyle);
                    styles.Add(endStyle);
                }
            }

            /// <summary>
            /// Moves the highlight in the list to the given change, or to the change at the
            /// observed obtezo's input position when e is null. It then refreshes the all-buttons.
            /// The observed obtezo must be set.
            /// </summary>
            void HighlightChange(TrackedChange e) {
                if (this.isScrolling == false) {
                    e = e == null ? this.observed.TrackedChanges.GetItem() : e;
                    
                    // The highlight is only redrawn when the target hash differs from the current
                    // one.
                    int index = -1, previousId = this.currentId, changeId = e != null ? e.GetHashCode() : -1;

                    if (previousId != changeId) {
                        var subTextParts = this.viewer.SubTextParts;
                        TrackedChangeEntry entry;

                        // The previous highlight is switched off through the SubTextPart whose id
                        // is the old hash code.
                        if (this.currentId != -1) {
                            SubTextPart previous = subTextParts.GetItem(this.currentId);

                            if (previous != null)
                                previous.HighlightMode = HighlightMode.Never;
                        }

                        // index stays -1 and entry null when no entry holds this hash; the
                        // highlight is then simply cleared.
                        index = this.entries.FindEntryIndex(changeId, out entry);

                        if (entry != null) {
                            SubTextPart current = subTextParts.GetItem(changeId);

                            if (current != null) {
                                current.HighlightMode = HighlightMode.Always;
                                current.ScrollTo();
                            }

                            // The list's input position moves to the start of the highlighted
                            // block, so key navigation and selection begin there.
                            this.viewer.InputPosition = new InputPosition(entry.TextStart);
                        }

                        // Runs even when no entry was found. currentId then becomes the unmatched
                        // hash or -1, and the panel receives null, which disables accept and
                        // reject.
                        this.SetCurrent(index, changeId, entry);
                    }
                }

                // Runs even while scrolling. The all-buttons are enabled as long as the list holds
                // any entry, inactive ones included.
                if (this.panel.acceptAllButton != null)
                    this.panel.acceptAllButton.IsEnabled = this.panel.rejectAllButton.IsEnabled = this.entries.Count > 0;
            }

            /// <summary>
            /// The comparison assigns id first and compares it with the old value, so the index,
            /// the panel notification and the button state only update when the id actually
            /// changes.
            /// </summary>
            void SetCurrent(int index, int id, TrackedChangeEntry entry) {
                if (this.currentId != (this.currentId = id)) {
                    this.currentIndex = index;
                    this.panel.OnContentPanelValueChange(new object[] { id });
                    this.panel.SelectEntry(entry);
                }
            }

            /// <summary>
            /// Highlights the entry at 0-based index e by taking TrackedChanges[e + 1] and
            /// scrolling the observed obtezo to it. An index outside the list returns false and
            /// changes nothing.
            /// </summary>
            bool SelectByIndex(int e) {
                bool flag = false;
                
                if (e >= 0 && e < this.entries.Count) {
                    TrackedChange y = this.observed.TrackedChanges[e + 1];

                    if (y != null) {
                        this.HighlightChange(y);

                        // isScrolling is held true during ScrollTo, so a highlight triggered by
                        // the scroll does not replace the change just chosen.
                        this.isScrolling = true;
                        y.ScrollTo(InputPosition.ScrollPosition.Default);
                        this.isScrolling = false;
                        flag = true;
                    }
                }

                return flag;
            }
        }
                
        /// <summary>
        /// Holds one change's data captured when the entry was created, plus the position and
        /// length of its block in the list viewer. Positions are 0-based text positions; -1 means
        /// the entry has no block.
        /// </summary>
        internal class TrackedChangeEntry {
            /// <summary>
            /// First text position of this entry's block, or -1 while the entry is inactive or not
            /// yet inserted.
            /// </summary>
            private int textStart;
            private int textLength;
            /// <summary>
            /// Start of the loaded change content, counted from textStart; ReloadContent replaces
            /// exactly contentLength characters from there.
            /// </summary>
            private int contentOffset;
            private int contentLength;
            private bool isActive;
            private ResourceManager resources;
            private string userName;
            private ChangeKind changeKind;
            private int changeId;
            private DateTime changeTime;
            private DrawingColor highlightColor;
            private byte[] content;
            private ObteZo viewer;
            private TextImage kindImage;
            private TextImage userImage;

            /// <summary>
            /// Copies everything the block shows from the change, so the block can be written again
            /// later without the TrackedChange itself.
            /// </summary>
            internal TrackedChangeEntry(TrackedChange e, ObteZo s) {
                this.textStart = -1;                
                this.resources = new ResourceManager(typeof(ObteZoCore));
                this.contentOffset = -1;                
                this.isActive = true;

                this.userName = e.UserName;
                this.changeKind = e.ChangeKind;
                this.changeId = e.GetHashCode();
                this.changeTime = e.ChangeTime;
                this.highlightColor = e.HighlightColor;

                // The change's content is stored as a binary snapshot in InternalUnicodeFormat.
                // ReloadContent and UpdateEntryContent use the same format and settings.
                e.Save(out this.content, BinaryStreamType.InternalUnicodeFormat, new SaveSettings() { OmittedContent = (OmittedContent)6225920 });

                this.viewer = s;

                // Overwrites the true set above; an entry created for an inactive change gets no
                // block until UpdateEntryActive inserts one.
                this.isActive = e.Active;
            }

            internal int ChangeId {
                get {
                    return this.changeId;
                }
            }

            internal bool IsActive {
                get {
                    return this.isActive;
                }

                // Deactivating sets start and length to -1. This keeps the entry out of mouse hit
                // tests and out of the later-entry search used to place new blocks.
                set {
                    if (!(this.isActive = value)) {
                        this.textStart = -1;
                        this.textLength = -1;
                    }
                }
            }

            internal int TextStart {
                get {
                    return this.textStart;
                }

                set {
                    this.textStart = value;
                }
            }

            internal int TextLength {
                get {
                    return this.textLength;
                }
            }

            /// <summary>
            /// Writes the full block at the given position: a bounds line, a framed first line, the
            /// kind icon with a header, the change content, the user icon with name and local time,
            /// an end line and a closing bounds line. Returns the block's length for shifting later
            /// entries.
            /// </summary>
            internal int InsertIntoDocument(int position) {
                // The viewer is briefly switched to Edit so the code can write into it;
                // SidebarEditMode and internal-update off are restored at the end.
                this.viewer.Core.SetInternalUpdate(true);
                this.viewer.EditMode = EditMode.Edit;
                this.viewer.InputPosition = new InputPosition(position);
                this.textStart = this.viewer.InputPosition.TextPosition;

                this.viewer.Selection.FormattingStyle = "TrackedChangesBoundsStyle";
                this.viewer.Selection.Text = " \r\n";

                this.viewer.Selection.FormattingStyle = "FirstLineStyle";
                this.viewer.Selection.Text = "\r\n";

                this.InsertKindImage(this.viewer.InputPosition.TextPosition);

                // The header starts one position past the input position, after the kind icon just
                // inserted.
                int headerStart = this.viewer.InputPosition.TextPosition + 1;
                Selection header = new Selection(headerStart, 0);

                header.Text = this.GetChangeKindText(this.changeKind);
                int headerLength = header.Text.Length;

                header.FormattingStyle = "HeaderStyle";
                this.viewer.Selection = header;

                // The header's SubTextPart uses the change's hash as both id and name prefix.
                // HighlightChange finds it by id, and RemoveFromDocument finds it by name.
                SubTextPart headerPart = new SubTextPart(changeId.ToString() + "_Header", changeId, headerStart + 1, headerLength);

                headerPart.HighlightMode = HighlightMode.Never;
                // The header highlight uses the change's own color at alpha 65, so the color shows
                // through faintly.
                headerPart.HighlightColor = DrawingColor.FromArgb(65, this.highlightColor);

                this.viewer.SubTextParts.Add(headerPart);

                this.viewer.Selection.Text = "\r\n";
                this.viewer.Selection.FormattingStyle = "ContentRangeStyle";
                this.viewer.Selection.Text = "\r\n";

                // contentOffset is where the content will start, measured from the block start,
                // before the load moves the selection.
                this.contentOffset = this.viewer.Selection.Start - this.textStart;
                this.viewer.Selection.Load(this.content, BinaryStreamType.InternalUnicodeFormat, new LoadSettings() {
                    AddParagraph = true,
                    LoadHypertextLinks = false
                });

                // Worked example: textStart 100, selection at 120 before the load and 150 after.
                // contentOffset is 20 and contentLength 30. The two adjustments give offset 21 and
                // length 29, so a reload replaces positions 121 to 149.
                this.contentLength = this.viewer.Selection.Start - this.contentOffset - this.textStart;
                this.contentOffset++;
                this.contentLength--;

                // Inline formatting from the loaded content is removed before the user line is
                // written.
                this.viewer.Selection.RemoveInlineStyles();
                this.viewer.Selection.Text = "\r\n ";
                this.viewer.Selection.FormattingStyle = "UserStyle";
                                
                this.InsertUserImage(this.viewer.Selection.Start);
                this.viewer.Selection.Start = this.viewer.Selection.Start + 1;
                this.viewer.Selection.Text = " " + this.GetUserName(this.userName) + " (" + this.changeTime.ToLocalTime().ToString() + ")\r\n";
                this.viewer.Selection.FormattingStyle = "EndStyle";
                this.viewer.Selection.Text = " \r\n";
                this.viewer.Selection.FormattingStyle = "HeaderStyle";
                this.viewer.Selection.FormattingStyle = "TrackedChangesBoundsStyle";
                this.viewer.Selection.Text = " \r\n";

                // The block length is the distance the selection has moved since textStart.
                this.textLength = this.viewer.Selection.Start - this.textStart;

                this.viewer.EditMode = TrackedChangesPanel.SidebarEditMode;
                this.viewer.Core.SetInternalUpdate(false);

                return this.textLength;
            }

            /// <summary>
            /// Takes out an active entry's block and returns the change in document length,
            /// negative or zero, so the caller can shift later entries by that amount.
            /// </summary>
            internal int RemoveFromDocument() {
                if (this.viewer != null && this.isActive) {
                    SubTextPartCollection subTextParts = viewer.SubTextParts;
                    subTextParts.Remove(subTextParts.GetItem(changeId.ToString() + "_Header"), true, false);

                    SubTextPart range;
                    // A temporary SubTextPart spans the whole block, using the same +1 start
                    // offset as the header part.
                    subTextParts.Add(range = new SubTextPart("TrackeChanged_SubTextPart_" + changeId.ToString(), changeId, this.TextStart + 1, this.TextLength));
                    range.HighlightMode = HighlightMode.Always;

                    // Only a successful removal reports -TextLength; for an 80-character block the
                    // result is -80. Otherwise 0 is returned and nothing shifts.
                    if (subTextParts.Remove(range, false, false))
                        return -this.TextLength;
                }

                return 0;
            }

            /// <summary>
            /// Stores the new content even for an inactive entry, so a later activation writes the
            /// current content. For an active entry it replaces the content range and returns the
            /// size difference.
            /// </summary>
            internal int ReloadContent(byte[] e) {
                if (this.viewer != null && e != null) {
                    this.content = e;

                    if (!this.isActive)
                        return 0;

                    this.viewer.Core.SetInternalUpdate(true);
                    this.viewer.EditMode = EditMode.Edit;
                    int start = this.textStart + this.contentOffset;
                    this.viewer.Selection = new Selection(start, this.contentLength);
                    this.viewer.Selection.Load(this.content, BinaryStreamType.InternalUnicodeFormat, new LoadSettings() {
                        AddParagraph = false,
                        LoadHypertextLinks = false
                    });

                    // Example: start 121, contentLength 29, and the selection ends at 160 after
                    // the load. delta is 160 - 121 - 29 = 10, so contentLength becomes 39 and
                    // textLength grows by 10.
                    int delta = this.viewer.Selection.Start - start - this.contentLength;
                    this.contentLength += delta;
                    this.textLength += delta;

                    this.viewer.EditMode = TrackedChangesPanel.SidebarEditMode;
                    this.viewer.Core.SetInternalUpdate(false);

                    return delta;
                }

                return 0;
            }

            /// <summary>
            /// Only inserted and deleted text get a label; any other kind gets an empty header.
            /// </summary>
            string GetChangeKindText(ChangeKind kind) {
                switch (kind) {
                    case ChangeKind.InsertedText:
                        return this.resources.GetString("ID_TRACKEDCHANGES_INSERTED");
                    
                    case ChangeKind.DeletedText:
                        return this.resources.GetString("ID_TRACKEDCHANGES_DELETED");
                }

                return "";
            }

            /// <summary>
            /// A missing or empty user name is replaced by a resource text for an unknown user.
            /// </summary>
            string GetUserName(string name) {
                if (string.IsNullOrEmpty(name))
                    return this.resources.GetString("ID_TRACKEDCHANGES_UNKNOWNUSER");
                
                return name;
            }

            /// <summary>
            /// The icon is loaded once per entry from an embedded resource and reused. If the
            /// resource is missing, no image is inserted and the header follows directly.
            /// </summary>
            void InsertKindImage(int position) {
                if (this.kindImage == null) {
                    UnmanagedMemoryStream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(
                        this.changeKind == ChangeKind.InsertedText ? 
                        "NorvoZo.WPF.Images.add.svg" : "NorvoZo.WPF.Images.delete.svg") as UnmanagedMemoryStream;

                    if (stream != null)
                        this.kindImage = new TextImage(stream);
                }

                if (this.kindImage != null)
                    this.viewer.Images.Add(this.kindImage, position);
            }

            void InsertUserImage(int position) {
                if (this.userImage == null) {
                    UnmanagedMemoryStream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("NorvoZo.WPF.Images.user.svg") as UnmanagedMemoryStream;

                    if (stream != null)
                        this.userImage = new TextImage(stream);
                }

                if (this.userImage != null)
                    this.viewer.Images.Add(this.userImage, position);
            }
        }

        /// <summary>
        /// Keeps entries in the same order as the observed obtezo's TrackedChanges. It also counts
        /// how many entries are active, and it keeps block positions consistent when blocks are
        /// inserted, removed or resized.
        /// </summary>
        internal class TrackedChangeEntryList : CollectionBase {
            private ObteZo viewer;
            private ObteZo boundObteZo;
            /// <summary>
            /// Number of entries with a block in the viewer; the panel's count label shows it.
            /// </summary>
            private int activeCount;

            internal TrackedChangeEntryList(ObteZo e) {
                this.viewer = e;
            }

            public TrackedChangeEntry this[int number] {
                get {
                    return ((TrackedChangeEntry)(List[number]));
                }
            }

            internal ObteZo BoundObteZo {
                get {
                    return this.boundObteZo;
                }

                set {
                    this.boundObteZo = value;
                }
            }

            internal int ActiveCount {
                get {
                    return this.activeCount;
                }
            }

            internal void InsertEntry(TrackedChange e, bool s) {
                // TrackedChange.Number starts at 1, so number is the entry's 0-based list index. A
                // change without a valid number is ignored.
                int number = e.Number - 1;

                if (number >= 0) {
                    // Setting the selection start to int.MaxValue places the cursor at the end of
                    // the viewer's text; that end is the default insert position.
                    this.viewer.Selection.Start = int.MaxValue;
                    
                    int position = Math.Max(0, this.viewer.Selection.Start);

                    // identify the start cursor position
                    if (number < this.List.Count) {
                        for (int i = number; i < this.List.Count; i++) {
                            if ((this.List[i] as TrackedChangeEntry).IsActive) {
                                position = (this.List[i] as TrackedChangeEntry).TextStart;
                                break;
                            }
                        }
                    }

                    if (position >= 0) {
                        TrackedChangeEntry entry = new TrackedChangeEntry(e, this.viewer);

                        // Min keeps the list index valid when the change's number lies beyond the
                        // current end of the list.
                        List.Insert(Math.Min(this.List.Count, number), entry);

                        if (entry.IsActive) {
                            int length = entry.InsertIntoDocument(position);
                            
                            // Example: entries at index 0 (start 0, length 80) and index 1 (start
                            // 80, length 90). A change numbered 2 is inserted at 80 with length
                            // 85, and the shift from index 2 moves the old second entry to 165.
                            if (s) {
                                this.ShiftEntries(number + 1, length);
                            }
                            
                            this.activeCount++;
                        }
                    }
                }
            }

            /// <summary>
            /// Removes the entry whose ChangeId equals the change's hash code. A change with no
            /// entry is ignored.
            /// </summary>
            internal void RemoveEntry(TrackedChange e) {
                int changeId = e.GetHashCode();
                TrackedChangeEntry entry;
                int index;

                if ((index = this.FindEntryIndex(changeId, out entry)) >= 0) {
                    int delta = entry.RemoveFromDocument();

                    this.List.Remove(entry);
                    // After List.Remove, index points at the first entry that followed, so that
                    // entry and all later ones move back by the removed length.
                    this.ShiftEntries(index, delta);

                    if (entry.IsActive)
                        this.activeCount--;
                }
            }

            /// <summary>
            /// Brings an entry's block in line with the change's Active flag: activation writes the
            /// block, deactivation removes it, and ActiveCount follows. A change with no entry is
            /// ignored.
            /// </summary>
            internal void UpdateEntryActive(TrackedChange e) {
                int changeId = e.GetHashCode();
                TrackedChangeEntry entry;
                int index;

                if ((index = this.FindEntryIndex(changeId, out entry)) >= 0) {
                    if (e.Active) {
                        if (!entry.IsActive) {
                            int number = e.Number - 1;

                            this.viewer.Selection.Start = int.MaxValue;

                            int position = Math.Max(0, this.viewer.Selection.Start);

                            // identify the start cursor position
                            if (number < this.List.Count) {
                                // The search may start at the entry itself. Because it is still
                                // inactive it is skipped, and the block goes before the next
                                // active entry.
                                for (int i = number; i < this.List.Count; i++) {
                                    if ((this.List[i] as TrackedChangeEntry).IsActive) {
                                        position = (this.List[i] as TrackedChangeEntry).TextStart;
                                        break;
                                    }
                                }
                            }

                            if (position >= 0) {
                                int length = entry.InsertIntoDocument(position);
                               
                                this.ShiftEntries(number + 1, length);
                            }

                            // InsertIntoDocument has already set textStart, and setting the flag
                            // to true leaves it in place.
                            entry.IsActive = true;
                            this.activeCount++;
                        }
                    } else if (entry.IsActive) {
                        // The shift starts at the entry itself, but IsActive = false afterwards
                        // sets its own start back to -1, so only later entries keep the shift.
                        int delta = entry.RemoveFromDocument();

                        this.ShiftEntries(index, delta);
                        entry.IsActive = false;
                        this.activeCount--;
                    }
                }
            }

            /// <summary>
            /// Linear search by hash code that returns the 0-based index and the entry. An id of -1
            /// is answered at once with -1 and null.
            /// </summary>
            internal int FindEntryIndex(int changeId, out TrackedChangeEntry s) {                
                if (changeId == -1) {
                    s = null;
                    return -1;
                }
                
                for (int x = 0; x < this.List.Count; x++) {
                    s = this.List[x] as TrackedChangeEntry;

                    if (s.ChangeId == changeId) {
                        return x;
                    }
                }

                s = null;
                return -1;
            }

            /// <summary>
            /// Re-saves the change with the same format and settings as the entry's constructor,
            /// then lets the entry replace its content range.
            /// </summary>
            internal void UpdateEntryContent(TrackedChange e) {
                int changeId = e.GetHashCode();
                TrackedChangeEntry entry;
                int index;

                if ((index = this.FindEntryIndex(changeId, out entry)) >= 0) {
                    byte[] content;

                    e.Save(out content, BinaryStreamType.InternalUnicodeFormat, new SaveSettings() { OmittedContent = (OmittedContent)6225920 });

                    int delta = entry.ReloadContent(content);
                    // The entry's own start does not move, so only the entries after it are
                    // shifted by the size difference.
                    this.ShiftEntries(index + 1, delta);
                }
            } 

            /// <summary>
            /// Adds s to TextStart of each entry from index e to the end of the list. The inserts
            /// and removals that call it pass positive and negative lengths.
            /// </summary>
            void ShiftEntries(int e, int s) {
                for (int i = e; i < this.List.Count; i++)
                    (this.List[i] as TrackedChangeEntry).TextStart += s;
            }

            protected override void OnClear() {
                base.OnClear();
                // Clear removes all entries, so the active count returns to zero with them.
                this.activeCount = 0;
            }            
        }
    }
}
