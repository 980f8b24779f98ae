using System;
using System.Globalization;

namespace NorvoZo
{
    /// <summary>
    /// The data of the TextFrame events: the TextFrame with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class TextFrameEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal TextFrameEventArgs(ObteZoCore tx, TextPart textPart, int id)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public TextFrame TextFrame
        {
            get { return m_tx != null ? m_tx.FindFrame(m_id) as TextFrame : null; }
        }
    }

    public delegate void TextFrameEventHandler(object sender, TextFrameEventArgs e);

    /// <summary>
    /// The data of the Image events: the Image with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class ImageEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal ImageEventArgs(ObteZoCore tx, TextPart textPart, int id)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public Image Image
        {
            get { return m_tx != null ? m_tx.FindFrame(m_id) as Image : null; }
        }
    }

    public delegate void ImageEventHandler(object sender, ImageEventArgs e);

    /// <summary>
    /// The data of the Frame events: the FrameBase with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class FrameEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal FrameEventArgs(ObteZoCore tx, TextPart textPart, int id)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public FrameBase Frame
        {
            get { return m_tx != null ? m_tx.FindFrame(m_id) : null; }
        }
    }

    public delegate void FrameEventHandler(object sender, FrameEventArgs e);

    /// <summary>
    /// The data of the TextField events: the TextField with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class TextFieldEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal TextFieldEventArgs(ObteZoCore tx, TextPart textPart, int id)
            : this(tx, textPart, id, false)
        {
        }

        /// <summary>
        /// deleted: the object is gone from the document.
        /// </summary>
        internal TextFieldEventArgs(ObteZoCore tx, TextPart textPart, int id, bool deleted)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
            Deleted = deleted;
        }

        internal bool Deleted { get; private set; }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public TextField TextField
        {
            get { return m_tx != null ? m_tx.FindItem<TextField>(m_id) : null; }
        }
    }

    public delegate void TextFieldEventHandler(object sender, TextFieldEventArgs e);

    /// <summary>
    /// The data of the FormField events: the FormField with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class FormFieldEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal FormFieldEventArgs(ObteZoCore tx, TextPart textPart, int id)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public FormField FormField
        {
            get { return m_tx != null ? m_tx.FindItem<FormField>(m_id) : null; }
        }
    }

    public delegate void FormFieldEventHandler(object sender, FormFieldEventArgs e);

    /// <summary>
    /// The data of the CheckFormField events: the CheckFormField with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class CheckFormFieldEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal CheckFormFieldEventArgs(ObteZoCore tx, TextPart textPart, int id)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public CheckFormField CheckFormField
        {
            get { return m_tx != null ? m_tx.FindItem<CheckFormField>(m_id) : null; }
        }
    }

    public delegate void CheckFormFieldEventHandler(object sender, CheckFormFieldEventArgs e);

    /// <summary>
    /// The data of the DateFormField events: the DateFormField with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class DateFormFieldEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal DateFormFieldEventArgs(ObteZoCore tx, TextPart textPart, int id)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public DateFormField DateFormField
        {
            get { return m_tx != null ? m_tx.FindItem<DateFormField>(m_id) : null; }
        }
    }

    public delegate void DateFormFieldEventHandler(object sender, DateFormFieldEventArgs e);

    /// <summary>
    /// The data of the SelectionFormField events: the SelectionFormField with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class SelectionFormFieldEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal SelectionFormFieldEventArgs(ObteZoCore tx, TextPart textPart, int id)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public SelectionFormField SelectionFormField
        {
            get { return m_tx != null ? m_tx.FindItem<SelectionFormField>(m_id) : null; }
        }
    }

    public delegate void SelectionFormFieldEventHandler(object sender, SelectionFormFieldEventArgs e);

    /// <summary>
    /// The data of the TextFormField events: the TextFormField with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class TextFormFieldEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal TextFormFieldEventArgs(ObteZoCore tx, TextPart textPart, int id)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public TextFormField TextFormField
        {
            get { return m_tx != null ? m_tx.FindItem<TextFormField>(m_id) : null; }
        }
    }

    public delegate void TextFormFieldEventHandler(object sender, TextFormFieldEventArgs e);

    /// <summary>
    /// The data of the HypertextLink events: the HypertextLink with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class HypertextLinkEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal HypertextLinkEventArgs(ObteZoCore tx, TextPart textPart, int id)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public HypertextLink HypertextLink
        {
            get { return m_tx != null ? m_tx.FindItem<HypertextLink>(m_id) : null; }
        }
    }

    public delegate void HypertextLinkEventHandler(object sender, HypertextLinkEventArgs e);

    /// <summary>
    /// The data of the DocumentLink events: the DocumentLink with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class DocumentLinkEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal DocumentLinkEventArgs(ObteZoCore tx, TextPart textPart, int id)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public DocumentLink DocumentLink
        {
            get { return m_tx != null ? m_tx.FindItem<DocumentLink>(m_id) : null; }
        }
    }

    public delegate void DocumentLinkEventHandler(object sender, DocumentLinkEventArgs e);

    /// <summary>
    /// The data of the DocumentTarget events: the DocumentTarget with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class DocumentTargetEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal DocumentTargetEventArgs(ObteZoCore tx, TextPart textPart, int id)
            : this(tx, textPart, id, false)
        {
        }

        /// <summary>
        /// deleted: the object is gone from the document.
        /// </summary>
        internal DocumentTargetEventArgs(ObteZoCore tx, TextPart textPart, int id, bool deleted)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
            Deleted = deleted;
        }

        internal bool Deleted { get; private set; }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public DocumentTarget DocumentTarget
        {
            get { return m_tx != null ? m_tx.FindItem<DocumentTarget>(m_id) : null; }
        }
    }

    public delegate void DocumentTargetEventHandler(object sender, DocumentTargetEventArgs e);

    /// <summary>
    /// The data of the SignatureField events: the SignatureField with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class SignatureFieldEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal SignatureFieldEventArgs(ObteZoCore tx, TextPart textPart, int id)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public SignatureField SignatureField
        {
            get { return m_tx != null ? m_tx.FindFrame(m_id) as SignatureField : null; }
        }
    }

    public delegate void SignatureFieldEventHandler(object sender, SignatureFieldEventArgs e);

    /// <summary>
    /// The data of the SubTextPart events: the SubTextPart with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class SubTextPartEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal SubTextPartEventArgs(ObteZoCore tx, TextPart textPart, int id)
            : this(tx, textPart, id, false)
        {
        }

        /// <summary>
        /// deleted: the object is gone from the document.
        /// </summary>
        internal SubTextPartEventArgs(ObteZoCore tx, TextPart textPart, int id, bool deleted)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
            Deleted = deleted;
        }

        internal bool Deleted { get; private set; }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public SubTextPart SubTextPart
        {
            get { return m_tx != null ? m_tx.FindItem<SubTextPart>(m_id) : null; }
        }
    }

    public delegate void SubTextPartEventHandler(object sender, SubTextPartEventArgs e);

    /// <summary>
    /// The data of the CommentedText events: the CommentedText with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class CommentEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal CommentEventArgs(ObteZoCore tx, TextPart textPart, int id)
            : this(tx, textPart, id, false)
        {
        }

        /// <summary>
        /// deleted: the object is gone from the document.
        /// </summary>
        internal CommentEventArgs(ObteZoCore tx, TextPart textPart, int id, bool deleted)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
            Deleted = deleted;
        }

        /// <summary>
        /// A deleted object, which can be read while its deletion is reported.
        /// </summary>
        internal CommentEventArgs(ObteZoCore tx, TextPart textPart, int id, CommentedText deletedObject)
            : this(tx, textPart, id, true)
        {
            m_deletedObject = deletedObject;
        }

        private readonly CommentedText m_deletedObject;

        internal bool Deleted { get; private set; }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public CommentedText CommentedText
        {
            get { return m_deletedObject ?? (m_tx != null ? m_tx.FindItem<CommentedText>(m_id) : null); }
        }
    }

    public delegate void CommentEventHandler(object sender, CommentEventArgs e);

    /// <summary>
    /// The data of the TrackedChange events: the TrackedChange with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class TrackedChangeEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal TrackedChangeEventArgs(ObteZoCore tx, TextPart textPart, int id)
            : this(tx, textPart, id, false)
        {
        }

        /// <summary>
        /// deleted: the object is gone from the document.
        /// </summary>
        internal TrackedChangeEventArgs(ObteZoCore tx, TextPart textPart, int id, bool deleted)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
            Deleted = deleted;
        }

        /// <summary>
        /// A deleted object, which can be read while its deletion is reported.
        /// </summary>
        internal TrackedChangeEventArgs(ObteZoCore tx, TextPart textPart, int id, TrackedChange deletedObject)
            : this(tx, textPart, id, true)
        {
            m_deletedObject = deletedObject;
        }

        private readonly TrackedChange m_deletedObject;

        internal bool Deleted { get; private set; }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public TrackedChange TrackedChange
        {
            get { return m_deletedObject ?? (m_tx != null ? m_tx.FindItem<TrackedChange>(m_id) : null); }
        }
    }

    public delegate void TrackedChangeEventHandler(object sender, TrackedChangeEventArgs e);

    /// <summary>
    /// The data of the EditableRegion events: the EditableRegion with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class EditableRegionEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal EditableRegionEventArgs(ObteZoCore tx, TextPart textPart, int id)
            : this(tx, textPart, id, false)
        {
        }

        /// <summary>
        /// deleted: the object is gone from the document.
        /// </summary>
        internal EditableRegionEventArgs(ObteZoCore tx, TextPart textPart, int id, bool deleted)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
            Deleted = deleted;
        }

        internal bool Deleted { get; private set; }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public EditableRegion EditableRegion
        {
            get { return m_tx != null ? m_tx.FindItem<EditableRegion>(m_id) : null; }
        }
    }

    public delegate void EditableRegionEventHandler(object sender, EditableRegionEventArgs e);

    /// <summary>
    /// The data of the TableOfContents events: the TableOfContents with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class TableOfContentsEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal TableOfContentsEventArgs(ObteZoCore tx, TextPart textPart, int id)
            : this(tx, textPart, id, false)
        {
        }

        /// <summary>
        /// deleted: the object is gone from the document.
        /// </summary>
        internal TableOfContentsEventArgs(ObteZoCore tx, TextPart textPart, int id, bool deleted)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
            Deleted = deleted;
        }

        internal bool Deleted { get; private set; }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public TableOfContents TableOfContents
        {
            get { return m_tx != null ? m_tx.FindItem<TableOfContents>(m_id) : null; }
        }
    }

    public delegate void TableOfContentsEventHandler(object sender, TableOfContentsEventArgs e);

    /// <summary>
    /// The data of the Footnote events: the Footnote with an id in a text part of a document;
    /// null when the document no longer holds it.
    /// </summary>
    public class FootnoteEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;

        internal FootnoteEventArgs(ObteZoCore tx, TextPart textPart, int id)
            : this(tx, textPart, id, false)
        {
        }

        /// <summary>
        /// deleted: the object is gone from the document.
        /// </summary>
        internal FootnoteEventArgs(ObteZoCore tx, TextPart textPart, int id, bool deleted)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
            Deleted = deleted;
        }

        internal bool Deleted { get; private set; }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public Footnote Footnote
        {
            get { return m_tx != null ? m_tx.FindItem<Footnote>(m_id) : null; }
        }
    }

    public delegate void FootnoteEventHandler(object sender, FootnoteEventArgs e);
    /// <summary>
    /// The data of the table events: the table with an id (or, when it is 0, the one with the
    /// second id) in a text part of a document.
    /// </summary>
    public class TableEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;
        private readonly int m_otherId;

        internal TableEventArgs(ObteZoCore tx, TextPart textPart, int id, int otherId)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
            m_otherId = otherId;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public Table Table
        {
            get { return m_tx != null ? m_tx.FindItem<Table>(m_id != 0 ? m_id : m_otherId) : null; }
        }
    }

    public delegate void TableEventHandler(object sender, TableEventArgs e);

    /// <summary>
    /// The data of the header and footer events: the header or footer of a kind in a section
    /// (1-based) of a document.
    /// </summary>
    public class HeaderFooterEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly HeaderFooterType m_type;
        private readonly int m_section;

        internal HeaderFooterEventArgs(ObteZoCore tx, HeaderFooterType type, int section)
        {
            m_tx = tx;
            m_type = type;
            m_section = section;
        }

        public HeaderFooter HeaderFooter
        {
            get
            {
                Section section = m_tx != null ? m_tx.SectionCollection.GetItem(m_section) : null;
                return section != null ? section.HeadersAndFooters.GetItem(m_type) : null;
            }
        }
    }

    public delegate void HeaderFooterEventHandler(object sender, HeaderFooterEventArgs e);

    /// <summary>
    /// Asks whether to go on with a change that cannot be tracked. Cancel stays set unless a
    /// handler or the user lets the change go on; a handler that answers sets Handled.
    /// </summary>
    public class CannotTrackChangeEventArgs : EventArgs
    {
        public CannotTrackChangeEventArgs()
        {
            Cancel = true;
        }

        public bool Cancel { get; set; }

        public bool Handled { get; set; }

        /// <summary>
        /// The message to show; the control's text unless a handler sets its own.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The control's text.
        /// </summary>
        public string DefaultMessage { get; private set; }

        internal void SetMessage(string message)
        {
            DefaultMessage = message;
            if (Message == null)
                Message = message;
        }

        internal void SetInfoText(string infoText)
        {
            SetMessage(infoText);
        }
    }

    public delegate void CannotTrackChangeEventHandler(object sender, CannotTrackChangeEventArgs e);

    /// <summary>
    /// Asks for a font to use in place of one that is not available.
    /// </summary>
    public class AdaptFontEventArgs : EventArgs
    {
        public AdaptFontEventArgs(string fontName, string adaptedFontName, string[] supportedFonts)
        {
            FontName = fontName;
            AdaptedFontName = adaptedFontName;
            SupportedFonts = supportedFonts;
        }

        public string FontName { get; private set; }

        /// <summary>
        /// The font to use; a handler may change it.
        /// </summary>
        public string AdaptedFontName { get; set; }

        public string[] SupportedFonts { get; private set; }
    }

    public delegate void AdaptFontEventHandler(object sender, AdaptFontEventArgs e);

    /// <summary>
    /// Asks where to hyphenate a word that does not fit its line.
    /// </summary>
    public class HyphenateWordEventArgs : EventArgs
    {
        public HyphenateWordEventArgs(string word, ushort maxDividePos, ushort dividePos, CultureInfo culture)
        {
            Word = word;
            MaxDividePos = maxDividePos;
            DividePos = dividePos;
            Culture = culture;
        }

        public string Word { get; private set; }

        /// <summary>
        /// The last position the word may be divided at.
        /// </summary>
        public ushort MaxDividePos { get; private set; }

        /// <summary>
        /// The number of characters before the hyphen, 0 for none; a handler sets it.
        /// </summary>
        public ushort DividePos { get; set; }

        public CultureInfo Culture { get; private set; }
    }

    public delegate void HyphenateWordEventHandler(object sender, HyphenateWordEventArgs e);

    /// <summary>
    /// Asks a spell checker for the misspelled words of a text.
    /// </summary>
    public class SpellCheckTextEventArgs : EventArgs
    {
        public SpellCheckTextEventArgs(string text, CultureInfo culture)
        {
            Text = text;
            Culture = culture;
        }

        public string Text { get; private set; }

        public CultureInfo Culture { get; private set; }

        /// <summary>
        /// The misspelled words a handler found, or null.
        /// </summary>
        public MisspelledWord[] MisspelledWords { get; set; }
    }

    public delegate void SpellCheckTextEventHandler(object sender, SpellCheckTextEventArgs e);
}
