using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace NorvoZo.Windows.Forms
{
    /// <summary>
    /// How a content panel lays out its items: as a dialog page, or in a horizontal or vertical
    /// sidebar.
    /// </summary>
    internal enum PanelAlignment
    {
        Dialog,
        Horizontal,
        Vertical
    }

    /// <summary>
    /// The base of the panels a sidebar or dialog shows for a bound ObteZo. The items are built
    /// and laid out before a derived constructor runs; the bound control is set afterwards.
    /// </summary>
    internal abstract class ContentPanel : TableLayoutPanel
    {
        internal ResourceManager m_rm = new ResourceManager(typeof(ObteZo));
        internal Dictionary<string, Control> m_dicItems = new Dictionary<string, Control>();
        internal PanelAlignment m_cpaPanelAlignment;
        internal Sidebar.SidebarContentLayout m_sclContentLayout;
        internal bool m_bIsDesignMode;
        internal PointF m_pntDpi;
        private Sidebar m_sbParentSidebar;
        private ObteZo m_obteZo;

        internal ContentPanel(PanelAlignment panelAlignment, ObteZo obteZo, bool isDesignMode,
            Sidebar.SidebarContentLayout contentLayout, PointF dpi, Sidebar parentSidebar)
        {
            m_cpaPanelAlignment = panelAlignment;
            m_bIsDesignMode = isDesignMode;
            m_sclContentLayout = contentLayout;
            m_pntDpi = dpi;
            m_sbParentSidebar = parentSidebar;

            // Items must exist before the alignment places them, and derived panels are called
            // here before their own constructors run.
            InitializeItems();
            DoSuspendLayout();
            AwareOfDPI_Intialize();
            SetAlignment(m_cpaPanelAlignment);
            DoLayout();

            m_obteZo = obteZo;
        }

        /// <summary>
        /// A panel without a sidebar (a dialog page) counts as shown while it is visible.
        /// </summary>
        internal bool IsSidebarShown
        {
            get { return m_sbParentSidebar == null ? Visible : m_sbParentSidebar.Visible; }
        }

        internal Sidebar ParentSidebar
        {
            get { return m_sbParentSidebar; }
        }

        internal PointF Dpi
        {
            get { return m_pntDpi; }
        }

        internal ObteZo ObteZo
        {
            get { return m_obteZo; }
            set
            {
                ObteZo oldObteZo = m_obteZo;
                m_obteZo = value;

                // Bindings move only on a real change; the override detaches from the old one.
                if (m_obteZo != oldObteZo)
                    UpdateObteZoBindings(oldObteZo, value);
            }
        }

        internal void SetAlignment(PanelAlignment panelAlignment)
        {
            switch (panelAlignment)
            {
                case PanelAlignment.Dialog:
                    SetDialogAlignment();
                    AwareOfDPI_Dialog();
                    break;
                case PanelAlignment.Horizontal:
                    SetHorizontalAlignment();
                    AwareOfDPI_Horizontal();
                    break;
                case PanelAlignment.Vertical:
                    SetVerticalAlignment();
                    AwareOfDPI_Vertical();
                    break;
            }
        }

        internal virtual void InitializeItems() { }
        internal virtual void UpdateContent() { }
        internal virtual void DoLayout() { ResumeLayout(false); PerformLayout(); }
        internal virtual void DoSuspendLayout() { SuspendLayout(); }
        internal virtual void AwareOfDPI_Intialize() { }
        internal virtual void SetDialogAlignment() { }
        internal virtual void AwareOfDPI_Dialog() { }
        internal virtual void SetHorizontalAlignment() { }
        internal virtual void AwareOfDPI_Horizontal() { }
        internal virtual void SetVerticalAlignment() { }
        internal virtual void AwareOfDPI_Vertical() { }
        internal virtual void UpdateObteZoBindings(ObteZo oldObtezo, ObteZo newObteZo) { }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            OnContentPanelGotFocus();
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            OnContentPanelLostFocus();
        }

        protected virtual void OnContentPanelGotFocus() { }
        protected virtual void OnContentPanelLostFocus() { }

        /// <summary>
        /// A sidebar panel hides the sidebar; a panel without a sidebar closes its form.
        /// </summary>
        protected void TXITEM_Close_Click(object sender, EventArgs e)
        {
            if (ParentSidebar != null)
                ParentSidebar.Visible = false;
            else if (FindForm() != null)
                FindForm().Close();
        }

        /// <summary>
        /// Raised when the panel's selected value changes, with the values the panel passes.
        /// </summary>
        internal event EventHandler<Sidebar.SidebarSelectionArgs> ContentPanelValueChanged;

        internal void OnContentPanelValueChange(params object[] values)
        {
            EventHandler<Sidebar.SidebarSelectionArgs> handler = ContentPanelValueChanged;

            if (handler != null)
                handler(this, new Sidebar.SidebarSelectionArgs(values));
        }
    }
}
