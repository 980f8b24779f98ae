/*
 * Exposes a sub-text part to the script side: its metadata, its enclosing parts, its children and
 * text fields, its save paths and a compact dictionary form. Outer and child parts are wrapped in
 * new adapters on every access. Children and text fields are returned as script-ready objects
 * rather than as adapters. The Save overrides forward to the part's own binary and string save
 * methods for the Saveable base.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [global::System.Reflection.Obfuscation(Exclude = true)]
    internal class SubTextPartAdapter : Saveable<SubTextPart>
    {
        /// <summary>
        /// The index defaults to -1 when the part is not taken from a known collection position.
        /// </summary>
        public SubTextPartAdapter(SubTextPart subTextPart, int index = -1)
            : base(subTextPart, index)
        {
            
        }



        public string Data
        {
            get { return m_wrapped.Data; }
            set { m_wrapped.Data = value; }
        }

        public string HighlightColor
        {
            // The highlight colour is converted with HtmlColorTranslator in both directions.
            get { return HtmlColorTranslator.ToHtml(m_wrapped.HighlightColor); }
            set { m_wrapped.HighlightColor = HtmlColorTranslator.FromHtml(value); }
        }

        public int HighlightMode
        {
            get { return (int)m_wrapped.HighlightMode; }
            // The int is cast to HighlightMode without validation.
            set { m_wrapped.HighlightMode = (HighlightMode)value; }
        }

        public int ID
        {
            get { return m_wrapped.ID; }
            set { m_wrapped.ID = value; }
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

        public int NestedLevel
        {
            get { return m_wrapped.NestedLevel; }
        }

        public int Number
        {
            get { return m_wrapped.Number; }
        }

        public SubTextPartAdapter OuterMostSubTextPart
        {
            // Each read wraps the part's current outermost enclosing part in a new adapter that
            // carries the default index.
            get { return new SubTextPartAdapter(m_wrapped.OuterMostSubTextPart); }
        }

        public SubTextPartAdapter OuterSubTextPart
        {
            get { return new SubTextPartAdapter(m_wrapped.OuterSubTextPart); }
        }

        public int Start
        {
            get { return m_wrapped.Start; }
        }

        public string Text
        {
            get { return m_wrapped.Text; }
        }



        public bool ScrollTo()
        {
            return m_wrapped.ScrollTo();
        }

        public object[] GetChildren()
        {
            // A null child list becomes an empty array. Otherwise GetChildren is called a second
            // time and each child is wrapped and passed through PrepareForJsApi.
            if (m_wrapped.GetChildren() == null)
                return new object[] { };
            return m_wrapped.GetChildren().Select(c => new SubTextPartAdapter(c).PrepareForJsApi()).ToArray();
        }

        public object[] GetTextFields(int fieldType)
        {
            // The int is cast to TextFieldType. A null result gives an empty array, and each field
            // is adapted through TextFieldAdapter.Adapt and serialized into a dictionary.
            TextField[] innerTextFields = m_wrapped.GetTextFields((TextFieldType)fieldType);
            if (innerTextFields == null)
                return new object[] { };
            object[] retVal = innerTextFields.Select(
                f => TextFieldAdapter.Adapt(f).Serialize()
                ).ToArray();
            return retVal;
        }

        protected override void Save(out byte[] doc, NorvoZo.BinaryStreamType streamType, SaveSettings ss)
        {
            m_wrapped.Save(out doc, streamType, ss);
        }

        protected override void Save(out string strDoc, NorvoZo.StringStreamType streamType, SaveSettings ss)
        {
            m_wrapped.Save(out strDoc, streamType, ss);
        }

        public override Dictionary<string, object> Serialize()
        {
            // Only six metadata values are serialized; Data, Text and the highlight settings are
            // left out. The values are read through the properties at call time.
            return new Dictionary<string, object>()
            {
                { "id", ID },
                { "length", Length },
                { "name", Name },
                { "nestedLevel", NestedLevel },
                { "number", Number },
                { "start", Start }
            };
        }
    }
}
