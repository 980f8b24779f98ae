// Engine stand-in: the states and event data of the view generators.
using System;
using System.Drawing;

namespace NorvoZo.ServerVisualisation
{
    /// <summary>
    /// Whether a view generator has the input focus. The first three values are the client's
    /// activation codes; the others name the same states as the worker uses them.
    /// </summary>
    public enum ActivationState
    {
        Activated = 1,
        Deactivated = 2,
        Disabled = 3,
        Active = Activated,
        Activate = Activated,
        Focus = Activated,
        Edit = Activated,
        Server = Activated,
        ServerObteZo = Activated,
        Client = Deactivated,
        HtmlObteZo = Deactivated,
        WebEditor = Deactivated,
        PassivePendingDeactivation = Deactivated,
        Inactive_ShowingChildDlg = Disabled
    }

    /// <summary>The zoom a view generator can choose by itself.</summary>
    public enum ZoomOption
    {
        PageWidth,
        WholePage,
        TextWidth,
        PageSize,
        TextSize
    }

    public class DocumentSizeChangedEventArgs : EventArgs
    {
        internal DocumentSizeChangedEventArgs(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>The size of the document in twips.</summary>
        public int Width { get; }

        public int Height { get; }
    }

    public delegate void DocumentSizeChangedEventHandler(object sender, DocumentSizeChangedEventArgs e);

    public class CaretStateEventArgs : EventArgs
    {
        internal CaretStateEventArgs(bool visibility, Point location, Size size, Direction direction)
        {
            Visibility = visibility;
            Location = location;
            Size = size;
            Direction = direction;
        }

        public bool Visibility { get; }

        /// <summary>The caret's position in pixels of the view.</summary>
        public Point Location { get; }

        public Size Size { get; }

        public Direction Direction { get; }
    }

    public delegate void CaretStateEventHandler(object sender, CaretStateEventArgs e);

    public class ShowDialogBoxEventArgs : EventArgs
    {
        internal ShowDialogBoxEventArgs(DialogViewGenerator dialogBox)
        {
            DialogBox = dialogBox;
        }

        public DialogViewGenerator DialogBox { get; }
    }

    public delegate void ShowDialogBoxEventHandler(object sender, ShowDialogBoxEventArgs e);

    public class ShowErrorMessageEventArgs : EventArgs
    {
        internal ShowErrorMessageEventArgs(string caption, string errorMessage)
        {
            Caption = caption;
            ErrorMessage = errorMessage;
        }

        public string Caption { get; }

        public string ErrorMessage { get; }
    }

    public delegate void ShowErrorMessageEventHandler(object sender, ShowErrorMessageEventArgs e);

    public class TextContextMenuEventArgs : EventArgs
    {
        internal TextContextMenuEventArgs(ContextMenuLocation location, MenuItem[] items)
        {
            ContextMenuLocation = location;
            Items = items;
        }

        public ContextMenuLocation ContextMenuLocation { get; }

        public MenuItem[] Items { get; }
    }

    public delegate void TextContextMenuEventHandler(object sender, TextContextMenuEventArgs e);

    public class DrawShapeEventArgs : EventArgs
    {
        public enum Shape
        {
            Rectangle,
            Ellipse,
            Line
        }

        internal DrawShapeEventArgs(Shape kind, Point location, Size size)
        {
            Kind = kind;
            Location = location;
            Size = size;
        }

        public Shape Kind { get; }

        public Point Location { get; }

        public Size Size { get; }
    }

    public delegate void DrawShapeEventHandler(object sender, DrawShapeEventArgs e);

    /// <summary>A selection form field asks for its drop-down list to be shown.</summary>
    public class DrawComboboxEventArgs : EventArgs
    {
        internal DrawComboboxEventArgs(SelectionFormField field, Point location, Size size, string fontName, int fontSize, bool bold, bool italic)
        {
            SelectionFormField = field;
            Location = location;
            Size = size;
            FontName = fontName;
            FontSize = fontSize;
            Bold = bold;
            Italic = italic;
        }

        public SelectionFormField SelectionFormField { get; }

        public Point Location { get; }

        public Size Size { get; }

        public string FontName { get; }

        public int FontSize { get; }

        public bool Bold { get; }

        public bool Italic { get; }
    }

    public delegate void DrawComboboxEventHandler(object sender, DrawComboboxEventArgs e);

    /// <summary>A date form field asks for its date picker to be shown.</summary>
    public class DrawDateControlEventArgs : EventArgs
    {
        internal DrawDateControlEventArgs(DateFormField field, Point location)
        {
            DateFormField = field;
            Location = location;
        }

        public DateFormField DateFormField { get; }

        public Point Location { get; }
    }

    public delegate void DrawDateControlEventHandler(object sender, DrawDateControlEventArgs e);

    /// <summary>An entry of a context menu; Execute runs it and may answer a dialog to show.</summary>
    public class MenuItem
    {
        private readonly Func<DialogViewGenerator> m_execute;

        internal MenuItem(string text, Func<DialogViewGenerator> execute, params MenuItem[] items)
        {
            Text = text;
            m_execute = execute;
            Enabled = true;
            Items = items;
        }

        public string Text { get; }

        public bool Enabled { get; set; }

        public bool Checked { get; internal set; }

        public Bitmap Image { get; internal set; }

        public MenuItem[] Items { get; }

        /// <summary>The color the menu images use for transparent pixels.</summary>
        public static Color TXTransparentColor
        {
            get { return Color.Magenta; }
        }

        public DialogViewGenerator Execute()
        {
            return m_execute != null ? m_execute() : null;
        }
    }
}
