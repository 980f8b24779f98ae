/*
 * Exposes a MisspelledWord to the web layer and supplies its own Serialize dictionary in place of
 * the base one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using NorvoZo;
using NorvoZo.DocumentServer;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class MisspelledWordAdapter : ObteZoClassAdapter<MisspelledWord>
    {
        /// <summary>
        /// Index defaults to -1 for words found by lookup; MisspelledWordCollectionAdapter.Adapt
        /// passes the collection index.
        /// </summary>
        public MisspelledWordAdapter(MisspelledWord word, Int32 index = -1)
            : base(word, index)
        {
        }

        public Boolean IsDuplicate
        {
            get
            {
                return m_wrapped.IsDuplicate;
            }
            set
            {
                m_wrapped.IsDuplicate = value;
            }
        }

        public Boolean IsIgnored
        {
            get
            {
                return m_wrapped.IsIgnored;
            }
            set
            {
                m_wrapped.IsIgnored = value;
            }
        }

        public Int32 Length
        {
            get
            {
                return m_wrapped.Length;
            }
        }

        public Int32 Number
        {
            get
            {
                return m_wrapped.Number;
            }
        }

        public Int32 Start
        {
            get
            {
                return m_wrapped.Start;
            }
        }

        public String Text
        {
            get
            {
                return m_wrapped.Text;
            }
        }

        public void Select()
        {
            m_wrapped.Select();
        }

        /// <summary>
        /// The word's Number doubles as the hash code, and MisspelledWordCollectionAdapter hands a
        /// hash code and index back to GetAdapterByHashcode to find the word again.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return m_wrapped.Number;
        }

        /// <summary>
        /// Keys are camelCase, and values are read through this adapter's properties at call time,
        /// so a word with Start 10 and Length 4 gives "start": 10 and "length": 4.
        /// </summary>
        public override Dictionary<String, Object> Serialize()
        {
            return new Dictionary<String, Object>()
            {
                { "isDuplicate", IsDuplicate },
                { "isIgnored", IsIgnored },
                { "length", Length },
                { "number", Number },
                { "start", Start },
                { "text", Text },
            };
        }
    }
}
