// Engine stand-in: XML elements of a document. An element the core hands out reads its text
// from the core's list of elements of its name.
using System;
using System.Collections.Generic;

namespace NorvoZo
{
    public partial class XmlElement
    {
        private ObteZoCore m_tx;
        private string m_name;
        private int m_number;
        private string m_text;

        public XmlElement(string text)
        {
            m_text = text ?? string.Empty;
        }

        /// <summary>
        /// Element number (1-based) of the elements named name in tx.
        /// </summary>
        internal XmlElement(ObteZoCore tx, string name, int number, string text, int flags)
        {
            m_tx = tx;
            m_name = name;
            m_number = number;
            m_text = text;
        }

        public string Text
        {
            get
            {
                if (m_tx != null)
                {
                    List<string> list = m_tx.XmlElements(m_name);
                    if (m_number >= 1 && m_number <= list.Count)
                        return list[m_number - 1];
                }
                return m_text;
            }
        }
    }
}
