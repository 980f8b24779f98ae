// Engine stand-in: the keyboard and mouse input of a view generator. Positions are in pixels of
// its view; what an input does is up to the generator's input handler (nothing by default).
using System;
using System.Drawing;

namespace NorvoZo.ServerVisualisation
{
    public class UserInput
    {
        private readonly InputHandler m_handler;

        internal UserInput(InputHandler handler)
        {
            m_handler = handler ?? new InputHandler();
        }

        /// <summary>The modifier keys as the client sends them.</summary>
        [Flags]
        public enum ModifierKeys
        {
            None = 0,
            Shift = 1,
            Alt = 2,
            Control = 4
        }

        [Flags]
        public enum MouseButtons
        {
            None = 0,
            Left = 1,
            Right = 2,
            Middle = 4
        }

        /// <summary>keyCode is a virtual key code (37 left arrow, 46 delete ...).</summary>
        public void KeyDown(int keyCode, ModifierKeys modifierKeys)
        {
            m_handler.KeyDown(keyCode, modifierKeys);
        }

        /// <summary>keyChar is the typed character: 8 is Backspace, 13 Enter, 9 Tab.</summary>
        public void KeyPress(int keyChar, ModifierKeys modifierKeys)
        {
            m_handler.KeyPress(keyChar, modifierKeys);
        }

        public void KeyUp(int keyCode, ModifierKeys modifierKeys)
        {
        }

        public void MouseDown(Point location, MouseButtons buttons, ModifierKeys modifierKeys)
        {
            m_handler.MouseDown(location, buttons, modifierKeys);
        }

        public void MouseMove(Point location, MouseButtons buttons, ModifierKeys modifierKeys)
        {
            m_handler.MouseMove(location, buttons, modifierKeys);
        }

        public void MouseUp(Point location, MouseButtons buttons, ModifierKeys modifierKeys)
        {
            m_handler.MouseUp(location, buttons, modifierKeys);
        }

        public void MouseDoubleClick(Point location, MouseButtons buttons, ModifierKeys modifierKeys)
        {
            m_handler.MouseDoubleClick(location, buttons, modifierKeys);
        }

        public void MouseWheel(Point location, int delta, MouseButtons buttons, ModifierKeys modifierKeys)
        {
            m_handler.MouseWheel(location, delta, modifierKeys);
        }
    }

    /// <summary>What the input of a view generator does.</summary>
    internal class InputHandler
    {
        internal virtual void KeyDown(int keyCode, UserInput.ModifierKeys modifierKeys) { }
        internal virtual void KeyPress(int keyChar, UserInput.ModifierKeys modifierKeys) { }
        internal virtual void MouseDown(Point location, UserInput.MouseButtons buttons, UserInput.ModifierKeys modifierKeys) { }
        internal virtual void MouseMove(Point location, UserInput.MouseButtons buttons, UserInput.ModifierKeys modifierKeys) { }
        internal virtual void MouseUp(Point location, UserInput.MouseButtons buttons, UserInput.ModifierKeys modifierKeys) { }
        internal virtual void MouseDoubleClick(Point location, UserInput.MouseButtons buttons, UserInput.ModifierKeys modifierKeys) { }
        internal virtual void MouseWheel(Point location, int delta, UserInput.ModifierKeys modifierKeys) { }
    }

    /// <summary>The kind of input event the client sends (ComponentEvent, Param1).</summary>
    public enum InputEventKind
    {
        KeyDown = 0,
        KeyUp = 1,
        KeyPress = 2,
        MouseMove = 3,
        MouseDown = 4,
        MouseUp = 5,
        MouseDoubleClick = 6,
        MouseWheel = 7
    }
}
