// Engine stand-in: paragraph and list formats. Values set are kept and read back; CopyTo copies
// them into another format object.
using System;

namespace NorvoZo
{
    public partial class ParagraphFormat
    {
        internal EngineValues m_values = new EngineValues();

        public ParagraphFormat()
        {
        }

        public void CopyTo(ParagraphFormat target)
        {
            m_values.CopyTo(target.m_values);
        }
    }

    public partial class ListFormat
    {
        internal EngineValues m_values = new EngineValues();

        public ListFormat()
        {
        }

        public void CopyTo(ListFormat target)
        {
            m_values.CopyTo(target.m_values);
        }
    }
}
