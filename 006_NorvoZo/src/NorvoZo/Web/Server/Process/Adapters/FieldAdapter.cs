/*
 * Abstract base for adapters over TextField and its subclasses. Properties forward to the wrapped
 * field; bounds come back as serialized objects, highlight color as an HTML string and highlight
 * mode as an int. PrepareForJsApi adds a type name and the text to the base result. Serialize
 * builds the full dictionary, which subclasses such as the hyperlink adapter extend.
 */
using System.Collections.Generic;
using System.Reflection;
using static NorvoZo.Web.Server.Process.Extensions;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal abstract class FieldAdapter<TField> : ObteZoClassAdapter<TField>
        where TField : TextField
    {
        public FieldAdapter(TField field, int index)
            : base(field, index)
        {
        }

        /// <summary>
        /// Bounds and FormattingBounds are read-only and return the result of Serialize on the
        /// wrapped field's values.
        /// </summary>
        public dynamic Bounds
        {
            get { return m_wrapped.Bounds.Serialize(); }
        }

        public bool ContainsInputPosition
        {
            get { return m_wrapped.ContainsInputPosition; }
        }

        public bool Deleteable
        {
            get { return m_wrapped.Deleteable; }
            set { m_wrapped.Deleteable = value; }
        }

        public bool DoubledInputPosition
        {
            get { return m_wrapped.DoubledInputPosition; }
            set { m_wrapped.DoubledInputPosition = value; }
        }

        public bool DoubleClickEvent
        {
            get { return m_wrapped.DoubleClickEvent; }
            set { m_wrapped.DoubleClickEvent = value; }
        }

        public bool Editable
        {
            get { return m_wrapped.Editable; }
            set { m_wrapped.Editable = value; }
        }

        public dynamic FormattingBounds
        {
            get { return m_wrapped.FormattingBounds.Serialize(); }
        }

        public int ID
        {
            get { return m_wrapped.ID; }
            set { m_wrapped.ID = value; }
        }

        public bool IsSpellCheckingEnabled
        {
            get { return m_wrapped.IsSpellCheckingEnabled; }
            set { m_wrapped.IsSpellCheckingEnabled = value; }
        }

        public int HighlightMode
        {
            get { return (int)m_wrapped.HighlightMode; }
            set { m_wrapped.HighlightMode = (HighlightMode)value; }
        }

        public string HighlightColor
        {
            get { return HtmlColorTranslator.ToHtml(m_wrapped.HighlightColor); }
            set { m_wrapped.HighlightColor = HtmlColorTranslator.FromHtml(value); }
        }

        public int Length
        {
            get { return m_wrapped.Length; }
        }

        public string Name
        {
            get { return m_wrapped.Name; }
            set { m_wrapped.Name = value; }
        }

        public int Start
        {
            get { return m_wrapped.Start; }
        }

        public string Text
        {
            get { return m_wrapped.Text; }
            set { m_wrapped.Text = value; }
        }

        public bool ScrollTo()
        {
            return m_wrapped.ScrollTo();
        }

        public override dynamic PrepareForJsApi()
        {
            var result = base.PrepareForJsApi() as Dictionary<string, dynamic>;

            // The base result is extended only when it is a dictionary; otherwise null is
            // returned.
            if(result != null)
            {
                // type is the generic argument's name, not the runtime type. For
                // HypertextLinkAdapter it is always HypertextLink, whereas Serialize upper-cases
                // the runtime name and gives HYPERTEXTLINK.
                result["type"] = typeof (TField).Name;
                result["text"] = m_wrapped.Text;
            }
            
            return result;
        }

        /// <summary>
        /// showActivated is true only when HighlightMode is Activated. type comes from the runtime
        /// class, so a subclass of TField reports its own name in upper case.
        /// </summary>
        public override Dictionary<string, object> Serialize()
        {
            return new Dictionary<string, object>()
            {
                {"bounds", this.Bounds},
                {"containsInputPosition", ContainsInputPosition},
                {"deleteable", Deleteable},
                {"doubledInputPosition", DoubledInputPosition},
                {"editable", Editable},
                {"formattingBounds", FormattingBounds},
                {"id", ID},
                {"isSpellCheckingEnabled", IsSpellCheckingEnabled},                
                {"length", Length},
                {"name", Name},
                {"showActivated", m_wrapped.HighlightMode == NorvoZo.HighlightMode.Activated},
                {"start", Start},
                {"text", Text},
                {"type", m_wrapped.GetType().Name.ToUpper()}
            };            
        }
    }
}
