using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorvoZo.Windows.Forms;

namespace NorvoZo
{
    public delegate void TextContextMenuEventHandler(object sender, TextContextMenuEventArgs e);

    public delegate void MiniToolbarOpeningEventHandler(object sender, MiniToolbarOpeningEventArgs e);

    public delegate void MiniToolbarInitializedEventHandler(object sender, MiniToolbarInitializedEventArgs e);

    /// <summary>
    /// The data of the TextContextMenuOpening event: where the menu opens, and the menu the
    /// control shows there. With no menu set the engine shows its own, unless Cancel is set.
    /// </summary>
    public class TextContextMenuEventArgs : CancelEventArgs
    {
        private readonly ContextMenuLocation location;
        private readonly Point screenLocation;

        internal TextContextMenuEventArgs(ContextMenuLocation location, ObteZo obteZo, ObteZoCore core,
            InputHandler inputHandler, ViewHandler viewHandler, StateHandler stateHandler)
        {
            this.location = location;
            // The menu opens where the mouse was when the engine asked for it.
            screenLocation = Control.MousePosition;
        }

        public ContextMenuLocation ContextMenuLocation
        {
            get { return location; }
        }

        /// <summary>
        /// The screen point the menu opens at.
        /// </summary>
        public Point Location
        {
            get { return screenLocation; }
        }

        public ContextMenuStrip TextContextMenu { get; set; }
    }

    /// <summary>
    /// The data of the MiniToolbarOpening event. Unless a handler sets another one, the toolbar is
    /// the control's object toolbar for a selected frame and its text toolbar otherwise.
    /// </summary>
    public class MiniToolbarOpeningEventArgs : CancelEventArgs
    {
        private readonly ContextMenuLocation location;
        private readonly ObteZo obteZo;
        private readonly Point screenLocation;
        private MiniToolbar miniToolbar;
        private bool miniToolbarSet;

        internal MiniToolbarOpeningEventArgs(ContextMenuLocation location, ObteZo obteZo, ObteZoCore core)
        {
            this.location = location;
            this.obteZo = obteZo;
            screenLocation = Control.MousePosition;
        }

        public ContextMenuLocation MiniToolbarContext
        {
            get { return location; }
        }

        /// <summary>
        /// The screen point the toolbar opens at.
        /// </summary>
        public Point Location
        {
            get { return screenLocation; }
        }

        public MiniToolbar MiniToolbar
        {
            get
            {
                if (miniToolbarSet)
                    return miniToolbar;
                return (location & ContextMenuLocation.SelectedFrame) != 0
                    ? obteZo.ObjectMiniToolbarInternal : obteZo.TextMiniToolbarInternal;
            }
            set
            {
                // A toolbar set by a handler, even null, replaces the control's own.
                miniToolbar = value;
                miniToolbarSet = true;
            }
        }
    }

    /// <summary>
    /// The data of the TextMiniToolbarInitialized and ObjectMiniToolbarInitialized events: the
    /// control's text or object toolbar, which a handler may replace.
    /// </summary>
    public class MiniToolbarInitializedEventArgs : EventArgs
    {
        private readonly ObteZo obteZo;
        private readonly bool isTextMiniToolbar;

        internal MiniToolbarInitializedEventArgs(ObteZo obteZo, bool isTextMiniToolbar)
        {
            this.obteZo = obteZo;
            this.isTextMiniToolbar = isTextMiniToolbar;
        }

        public MiniToolbar MiniToolbar
        {
            get { return isTextMiniToolbar ? obteZo.TextMiniToolbarInternal : obteZo.ObjectMiniToolbarInternal; }
            set
            {
                if (isTextMiniToolbar)
                    obteZo.TextMiniToolbarInternal = value;
                else
                    obteZo.ObjectMiniToolbarInternal = value;
            }
        }
    }
}
