using System;
using App.Overlays;
using NorvoZo.Web.Server;

namespace SideBars
{
    /// <summary>
    /// Which side bar the client shows and whether it is open. Showing or hiding raises
    /// IsToggledChanged, choosing another side bar raises CurrentSideBarChanged; a click on the
    /// toggle button raises Clicked and leaves the toggling to the owner.
    /// </summary>
    internal class SideBarState
    {
        private readonly EditorBridge m_owner;
        private SideBarType m_content = SideBarType.None;
        private bool m_visible;

        public SideBarState(EditorBridge owner)
        {
            m_owner = owner;
        }

        public event EventHandler Clicked;
        public event EventHandler IsToggledChanged;
        public event EventHandler CurrentSideBarChanged;

        /// <summary>The side bar shown in the side bar area.</summary>
        public SideBarType Content
        {
            get { return m_content; }
            set
            {
                if (m_content == value)
                    return;
                m_content = value;
                CurrentSideBarChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public SideBarType Type => Content;
        public SideBarType ActiveSideBar => Content;
        public SideBarType CurrentSideBar { get { return Content; } set { Content = value; } }
        public SideBarType ToggledSideBar { get { return Content; } set { Content = value; } }
        public SideBarType pᜀ { set { Content = value; } }

        /// <summary>Whether the side bar area is open.</summary>
        public bool Visible
        {
            get { return m_visible; }
            set
            {
                if (m_visible == value)
                    return;
                m_visible = value;
                IsToggledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsVisible { set { Visible = value; } }
        public bool IsOpen { set { Visible = value; } }
        public bool IsToggled { set { Visible = value; } }
        public bool pᜂ { set { Visible = value; } }

        /// <summary>The client's toggle button was clicked.</summary>
        public void Click()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A side bar was chosen in the toggle button's menu: it is shown.</summary>
        public void MenuSelect(SideBarType sideBarType)
        {
            Content = sideBarType;
            Visible = true;
        }

        /// <summary>Sends the current state again, e.g. after the ribbon tabs are loaded.</summary>
        public void UpdateState()
        {
            CurrentSideBarChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
