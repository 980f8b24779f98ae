/*
 * Exposes a header or footer to the web process through the formatted-text adapter base. It adds
 * the link to the previous section, distance, type, page number fields and activation. Unlike the
 * style adapter, its setters write straight through with no Apply call. It cannot be saved on its
 * own, because both Save overrides throw NotSupportedException.
 */
namespace NorvoZo.Web.Server.Process.Adapters
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    internal class HeaderFooterAdapter : FormattedTextAdapter<HeaderFooter>
    {
        public HeaderFooterAdapter(HeaderFooter hf, int index = -1, bool isTextPart = false)
            : base(hf, index, isTextPart) { }

        public bool ConnectedToPrevious
        {
            get { return m_wrapped.ConnectedToPrevious; }
            set { m_wrapped.ConnectedToPrevious = value; }
        }

        public int Distance
        {
            get { return m_wrapped.Distance; }
            set { m_wrapped.Distance = value; }
        }

        public PageNumberFieldCollectionAdapter PageNumberFields
        {
            // Each read wraps the header or footer's PageNumberFields in a new collection adapter.
            get { return new PageNumberFieldCollectionAdapter(m_wrapped.PageNumberFields); }
        }

        public int Type
        {
            get { return (int)m_wrapped.Type; }
        }

        public bool Activate()
        {
            return m_wrapped.Activate();
        }

        public bool Deactivate()
        {
            return m_wrapped.Deactivate();
        }

        /// <summary>
        /// Only the three plain values are serialized. Page number fields are reached through
        /// PageNumberFields instead.
        /// </summary>
        public override Dictionary<string, object> Serialize()
        {
            return new Dictionary<string, object>
            {
                { "connectedToPrevious", ConnectedToPrevious },
                { "distance", Distance },
                { "type", Type }
            };
        }

        public override int GetHashCode()
        {
            // When the adapter stands for the text part, the base hash is used instead of the
            // section-and-type one.
            if (m_isTextPart)
                return base.GetHashCode();

            try
            {
                // Combines section and type. For example, section 2 and type value 1 give 2 + 7919
                // * 1 = 7921. Any exception while reading them yields -1.
                return m_wrapped.Section + (7919 * (int)m_wrapped.Type);
            }
            catch
            {
                return -1;
            }
        }

        protected override void Save(out byte[] doc, NorvoZo.BinaryStreamType streamType, SaveSettings ss)
        {
            throw new NotSupportedException();
        }

        protected override void Save(out string strDoc, NorvoZo.StringStreamType streamType, SaveSettings ss)
        {
            throw new NotSupportedException();
        }
    }
}
