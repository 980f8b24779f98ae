using System;
using System.Drawing;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server;
using static NorvoZo.ServerVisualisation.UserInput;

namespace DialogViewers
{
    /// <summary>
    /// A component of the client that shows an engine view: the view's changes go to the viewer
    /// that sends them as images, and the client's keyboard and mouse input goes to the engine.
    /// Only one image is sent at a time: while IsWaiting, changes are held until the client
    /// acknowledges the image; while IsPaused, they are dropped.
    /// </summary>
    internal abstract class HasUI
    {
        protected readonly View m_view;
        protected readonly UserInput m_input;

        protected HasUI(View view, UserInput input, ComponentType type)
        {
            m_view = view;
            m_input = input;
            ComponentType = type;
            m_view.Changed += ViewChanged;
        }

        public ComponentType ComponentType { get; }

        public bool IsWaiting { get; set; }

        public bool IsPaused { get; set; }

        public event EventHandler ImageAckReceived;

        public event EventHandler<MouseDownEventArgs> MouseDownEvent;

        internal class MouseDownEventArgs : EventArgs
        {
            public MouseDownEventArgs(Point location)
            {
                Location = location;
            }

            public Point Location { get; }
        }

        /// <summary>Called when the view has changed: sends the changed part to the client.</summary>
        protected abstract void ViewChanged(object sender, ViewChangedEventArgs e);

        /// <summary>The client has shown the last image sent.</summary>
        public virtual void AcknowledgeImage()
        {
            AcknowledgeImage(0);
        }

        public virtual void AcknowledgeImage(int uid)
        {
            IsWaiting = false;
            OnImageAckReceived();
        }

        public virtual void ChangeCursor(NorvoZo.CursorKind from, NorvoZo.CursorKind to)
        {
        }

        protected void OnImageAckReceived()
        {
            ImageAckReceived?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Stops taking the view's changes.</summary>
        internal void DetachEventHandlers()
        {
            m_view.Changed -= ViewChanged;
        }

        internal virtual void KeyDown(int keyCode, ModifierKeys modKeys)
        {
            m_input.KeyDown(keyCode, modKeys);
        }

        internal virtual void KeyPress(int keyChar, ModifierKeys modKeys)
        {
            m_input.KeyPress(keyChar, modKeys);
        }

        internal virtual void KeyUp(int keyCode, ModifierKeys modKeys)
        {
            m_input.KeyUp(keyCode, modKeys);
        }

        internal virtual void MouseDown(Point pos, MouseButtons buttons, ModifierKeys modKeys)
        {
            MouseDownEvent?.Invoke(this, new MouseDownEventArgs(pos));
            m_input.MouseDown(pos, buttons, modKeys);
        }

        internal virtual void MouseUp(Point pos, MouseButtons buttons, ModifierKeys modKeys)
        {
            m_input.MouseUp(pos, buttons, modKeys);
        }

        internal virtual void MouseMove(Point pos, MouseButtons buttons, ModifierKeys modKeys)
        {
            m_input.MouseMove(pos, buttons, modKeys);
        }

        internal virtual void MouseDoubleClick(Point pos, MouseButtons buttons, ModifierKeys modKeys)
        {
            m_input.MouseDoubleClick(pos, buttons, modKeys);
        }

        internal virtual void MouseWheel(Point pos, int delta, MouseButtons buttons, ModifierKeys modKeys)
        {
            m_input.MouseWheel(pos, delta, buttons, modKeys);
        }
    }
}
