/*
 * Exposes an EditableRegion. Simple properties forward to the wrapped region, while color and
 * highlight mode are converted to an HTML string and an int on the way in and out. The two Save
 * overrides let the Saveable base save the region in binary or string form. Serialize reports only
 * id, length, start and user name.
 */
using System.Collections.Generic;
using System.Reflection;
using static NorvoZo.Web.Server.Process.Extensions;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class EditableRegionAdapter : Saveable<EditableRegion>
    {
        public EditableRegionAdapter(EditableRegion region, int index = -1) :
            base(region, index)
        {
        }

        #region properties

        /// <summary>
        /// Reads and writes go through HtmlColorTranslator, so callers see an HTML color string
        /// rather than the native color value.
        /// </summary>
        public string HighlightColor
        {
            get { return HtmlColorTranslator.ToHtml(m_wrapped.HighlightColor); }
            set { m_wrapped.HighlightColor = HtmlColorTranslator.FromHtml(value); }
        }

        /// <summary>
        /// Setting casts the int straight to HighlightMode without a range check.
        /// </summary>
        public int HighlightMode
        {
            get { return (int)m_wrapped.HighlightMode; }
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

        public int Start
        {
            get { return m_wrapped.Start; }
        }

        public string Text
        {
            get { return m_wrapped.Text; }
        }

        public string UserName
        {
            get { return m_wrapped.UserName; }
            set { m_wrapped.UserName = value; }
        }

        #endregion properties

        public bool ScrollTo()
        {
            return m_wrapped.ScrollTo();
        }

        /// <summary>
        /// Both Save overrides only forward to the region's own Save with the same stream type and
        /// settings.
        /// </summary>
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
            return new Dictionary<string, object>
            {
                {"id", ID},
                {"length", Length},
                {"start", Start},
                {"userName", UserName}
            };
        }
    }
}
