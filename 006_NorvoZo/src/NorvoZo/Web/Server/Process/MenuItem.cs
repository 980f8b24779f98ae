using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace NorvoZo.Web.Server.Process
{
    /// <summary>
    /// An entry of a context menu as the client shows it: its text, state, image (a data URL) and
    /// sub-items. The client names an entry by its ID when it is clicked.
    /// </summary>
    internal abstract class MenuItem
    {
        private static int s_lastId;
        private readonly List<MenuItem> m_items = new List<MenuItem>();

        protected MenuItem()
        {
            ID = "mi" + System.Threading.Interlocked.Increment(ref s_lastId);
        }

        /// <summary>The color the engine's menu images use for transparent pixels.</summary>
        public static Color TXTransparentColor
        {
            get { return NorvoZo.ServerVisualisation.MenuItem.TXTransparentColor; }
        }

        public string ID { get; }

        public MenuItem Parent { get; protected set; }

        public string ImageDataURL { get; set; }

        /// <summary>Whether the client lets the sub-menu scroll.</summary>
        public bool DropDownIsScrollable { get; set; }

        public List<MenuItem> Items
        {
            get { return m_items; }
        }

        public virtual string Text { get; set; }

        public virtual bool Enabled { get; set; }

        public virtual bool Checked
        {
            get { return false; }
        }

        public abstract NorvoZo.ServerVisualisation.DialogViewGenerator Execute();

        /// <summary>The entry and its sub-items as the client reads them.</summary>
        public Dictionary<string, object> PrepareForSerialization()
        {
            return new Dictionary<string, object>
            {
                { "id", ID },
                { "text", Text },
                { "enabled", Enabled },
                { "checked", Checked },
                { "image", ImageDataURL },
                { "dropDownIsScrollable", DropDownIsScrollable },
                { "items", Items.Select(item => item.PrepareForSerialization()).ToArray() }
            };
        }
    }

    /// <summary>A context menu entry with a fixed text.</summary>
    internal abstract class MenuItemWithText : MenuItem
    {
        protected MenuItemWithText(MenuItem parent, string text)
        {
            Parent = parent;
            Text = text;
        }
    }
}
