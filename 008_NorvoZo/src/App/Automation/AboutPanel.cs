using System;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using NorvoZo;
using NorvoZo.WPF;
using NorvoZo.DocumentServer;
using System.ComponentModel;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace App.Automation
{
    /// <summary>
    /// Represents the SubComponent that displays the about document in a read-only ObteZo.
    /// </summary>
    internal class AboutPanel : ContentPanel
    {
        #region "Fields"
        private System.Windows.Controls.Grid borderGrid;
        private ObteZo ᜂ;
        private System.Windows.Controls.Grid documentFrame;
        private System.Windows.Controls.Grid designPlaceholder;
        /// <summary>
        /// This holds device pixels per 96 logical units on each axis. It stays at (96, 96) until
        /// Loaded finds a presentation source.
        /// </summary>
        private System.Windows.Point dpi;
        private System.Windows.Size preferredSize;
        #endregion
        #region "Constructors"
        /// <summary>
        /// Initializes a new instance of the AboutPanel class.
        /// </summary>
        /// <param name="intPanelAlignment">Represents the alignment of the panel.</param>
        /// <param name="iNorvoZo">Represents the associated ObteZo object.</param> 
        /// <param name="iLayout">Represents the SubComponents layout.</param> 
        /// <param name="iSidebar">Represents the associated Sidebar object.</param>
        internal AboutPanel(ContentPanel.ContentPanelAlignment intPanelAlignment, ObteZo iNorvoZo, 
            Sidebar.SidebarContentLayout iLayout, Sidebar iSidebar)
            : base(intPanelAlignment, iNorvoZo, iLayout, iSidebar)
        {
            #region "Public code"
            dpi = new System.Windows.Point(96, 96);
            preferredSize = System.Windows.Size.Empty;
            // The preferred size is computed once here and again on every layout change.
            preferredSize = CalculatePreferredSize(this);

            // register the event needed to retreive the dpi settings of the current display
            this.Loaded += new RoutedEventHandler(AboutPanel_Loaded);
            #endregion
        }
        #endregion
        #region "Overridden methods"
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            // frame size
            double horizontalFrame = this.Margin.Left + this.Margin.Right;
            double verticalFrame = this.Margin.Top + this.Margin.Bottom;

            if (m_cpaPanelAlignment == NorvoZo.WPF.ContentPanel.ContentPanelAlignment.Horizontal)
            {
                // calculate the final size
                System.Windows.Size availableSize = new System.Windows.Size(constraint.Width,
                    preferredSize.Height + verticalFrame);

                // calculate goal
                System.Windows.Size goalSize = base.MeasureOverride(availableSize);

                // The height is fixed to the preferred height plus the top and bottom margins.
                // With a preferred height of 200 and margins of 8, that is 216, or more if the
                // children need it. The width follows the constraint.
                return new System.Windows.Size(goalSize.Width, Math.Max(availableSize.Height, goalSize.Height));
            }
            else if (m_cpaPanelAlignment == NorvoZo.WPF.ContentPanel.ContentPanelAlignment.Vertical)
            {
                // calculate the final size
                System.Windows.Size availableSize = new System.Windows.Size(preferredSize.Width + horizontalFrame,
                    constraint.Height);

                // calculate goal
                System.Windows.Size goalSize = base.MeasureOverride(availableSize);

                // The width is fixed to the preferred width plus the horizontal margins and never
                // shrinks below that. The height follows the constraint.
                return new System.Windows.Size(Math.Max(availableSize.Width, goalSize.Width), goalSize.Height);
            }
            else if (m_cpaPanelAlignment == NorvoZo.WPF.ContentPanel.ContentPanelAlignment.Dialog)
            {
                // calculate the final size
                System.Windows.Size availableSize = new System.Windows.Size(preferredSize.Width + horizontalFrame, preferredSize.Height + verticalFrame);

                // calculate goal
                System.Windows.Size goalSize = base.MeasureOverride(availableSize);

                // In a dialog, neither axis follows the constraint. Both are at least the
                // preferred size plus the margins.
                return new System.Windows.Size(Math.Max(availableSize.Width, goalSize.Width),
                    Math.Max(availableSize.Height, goalSize.Height));
            }
            else
                return base.MeasureOverride(constraint);
        }

        internal override void InitializeItems()
        {
            borderGrid = new System.Windows.Controls.Grid();
            borderGrid.Background = (System.Windows.Media.Brush)SystemColors.ActiveBorderBrush;
            borderGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            borderGrid.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            // The top margin of 8 leaves a gap above the bordered area.
            borderGrid.Margin = new Thickness(0, 8, 0, 0);

            // frame around the ObteZo
            documentFrame = new System.Windows.Controls.Grid();
            documentFrame.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            documentFrame.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            // The 1-unit margin lets the border brush of borderGrid show as a thin line around the
            // white frame.
            documentFrame.Margin = new Thickness(1);
            documentFrame.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);

            // if in designer mode, do not initialize ObteZo
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // The ObteZo exists only outside the designer. Every later use of it checks
                // the same design-mode flag.
                ᜂ = new ObteZo();
                ᜂ.Name = Sidebar.AboutItem.TXITEM_AboutViewer.ToString();
                ᜂ.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                ᜂ.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                ᜂ.Margin = new Thickness(1);
                ᜂ.ViewMode = ViewMode.Normal;
                ᜂ.EditMode = EditMode.NoTextInput | EditMode.ReadOnly;
                ᜂ.Margin = new Thickness(10, 0, 0, 0);
                // register the event needed to redirect the link
                RegisterHypertextLinkEvent();
            }
            else
            {
                // rectangle as placeholder
                designPlaceholder = new System.Windows.Controls.Grid();
                designPlaceholder.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                designPlaceholder.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                designPlaceholder.Margin = new Thickness(1);
                designPlaceholder.Background = (System.Windows.Media.Brush)new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            }
            // set the name of this SubComponent
            Name = "TXITEM_MainPanel";
        }

        // ContentPanelAlignment.Dialog
        internal override void SetDialogAlignment()
        {
            this.Margin = new Thickness(11);

            // The dialog layout has the largest minimum width, at 375 by 275.
            documentFrame.MinWidth = 375;
            documentFrame.MinHeight = 275;

            // This rebuilds the grids and recomputes preferredSize, which MeasureOverride reads.
            // It runs after the margin and minimum sizes are set.
            LayoutItems();
        }

        // ContentPanelAlignment.Horizontal
        internal override void SetHorizontalAlignment()
        {
            this.Margin = new Thickness(8);

            documentFrame.MinWidth = 200;
            documentFrame.MinHeight = 125;

            LayoutItems();
        }

        // ContentPanelAlignment.Vertical
        internal override void SetVerticalAlignment()
        {
            this.Margin = new Thickness(8);

            documentFrame.MinWidth = 275;
            // The vertical layout is tall and narrow, with a minimum of 275 by 500.
            documentFrame.MinHeight = 500;

            LayoutItems();
        }

        // register the about viewer in the names scope
        internal override void RegisterNames(System.Windows.FrameworkElement registerDestination)
        {
            // In the designer no ObteZo is created, so there is nothing to register.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                RegisterName(registerDestination, ᜂ);
            }
        }

        // unregister the about viewer to release its value from the names scope
        internal override void UnregisterNames(System.Windows.FrameworkElement unregisterDestination)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // This skips the designer for the same reason as RegisterNames.
                UnregisterName(unregisterDestination, ᜂ);
            }
        }
        #endregion
        #region "Private methods"
        private void AboutPanel_Loaded(object sender, RoutedEventArgs e)
        {
            PresentationSource presentationSource = PresentationSource.FromVisual(this);

            if (presentationSource != null)
            {
                // At 144 dpi (150% scaling) the device transform scales by 1.5, so (96, 96)
                // becomes (144, 144). Before the panel is connected to a display there is no
                // presentation source, and the (96, 96) default is kept.
                dpi = presentationSource.CompositionTarget.TransformToDevice.Transform(new Point(96, 96));
            }
        }

        private void AboutViewer_HypertextLinkClicked(object sender, HypertextLinkEventArgs e)
        {
            this.OpenLink(e.HypertextLink.Target);
        }
        #endregion
        #region "Helpers"
        // arranges the document frame and the border grid inside the sub component
        private void LayoutItems()
        {
            // set the TXSC_MainPanel rows/cols so that the border grid
            // can be inserted at the second col
            ResetGrid(this, new GridLength[] {
                new GridLength(100, GridUnitType.Star), GridLength.Auto  }, new GridLength[]{
                GridLength.Auto, new GridLength(100, GridUnitType.Star), GridLength.Auto});
            // border grid
            ResetGrid(borderGrid, new GridLength[] {
                new GridLength(100, GridUnitType.Star)}, new GridLength[]{
                new GridLength(100, GridUnitType.Star)});
            // document frame
            ResetGrid(documentFrame, new GridLength[] {
                new GridLength(100, GridUnitType.Star)}, new GridLength[]{
                new GridLength(100, GridUnitType.Star)});
            // choose either the ObteZo or the placeholder based on the current mode
            FrameworkElement f;

            // chose the item
            if (!DesignerProperties.GetIsInDesignMode(this))
                f = ᜂ;
            else
                f = designPlaceholder;

            // insert items into the sub component.
            InsertUIElement(f, documentFrame, new int[] { 0, 1, 0, 1 });
            InsertUIElement(documentFrame, borderGrid, new int[] { 0, 1, 0, 1 });
            InsertUIElement(borderGrid, this, new int[] { 0, 2, 1, 1 });
            // calculate new size
            preferredSize = CalculatePreferredSize(this);
        }
        #endregion
        #region "Visual Tree Modification"
        private void RegisterHypertextLinkEvent()
        {
            // register the event needed to redirect the link
            ᜂ.HypertextLinkClicked -= new HypertextLinkEventHandler(this.AboutViewer_HypertextLinkClicked);
            ᜂ.HypertextLinkClicked += new HypertextLinkEventHandler(this.AboutViewer_HypertextLinkClicked);
        }
        #endregion
        #region "ShellExecute method"
        private void OpenLink(string lpFile)
        {
            // A link with a null or empty target is ignored.
            if (!string.IsNullOrEmpty(lpFile))
            {
                // Exceptions are swallowed, so a bad path or a failed launch leaves the click with
                // no effect.
                try
                {
                    Uri fileUri;

                    // An absolute URI is taken as it is. Any other target is resolved against the
                    // current directory, which turns it into a file path and so a file URI.
                    // Because of the IsFile check below, that file URI is never launched. Only
                    // absolute non-file URIs such as http links are opened.
                    if ((Uri.TryCreate(lpFile, UriKind.RelativeOrAbsolute, out fileUri) && fileUri.IsAbsoluteUri) ||
                        (Uri.TryCreate(System.IO.Path.GetFullPath(lpFile), UriKind.RelativeOrAbsolute, out fileUri)))
                    {
                        if (!fileUri.IsFile)
                        {
                            // The shell opens the URI with its default handler, such as the
                            // default browser for http links.
                            Process.Start(fileUri.AbsoluteUri);
                        }
                    }
                }
                catch { }
            }
        }
        #endregion
    }
}
