/*
 * Exposes a paragraph's ListFormat to the web layer, with every member read and written straight
 * through. Enum-valued settings travel as Int32 and are cast back on set without range checks. The
 * bullet character travels as a one-character string.
 */
using System;
using System.Reflection;
using System.Web.Script.Serialization;
using NorvoZo;
using NorvoZo.DocumentServer;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class ListFormatAdapter : ObteZoClassAdapter<ListFormat>
    {
        public ListFormatAdapter(ListFormat format)
            : base(format)
        {
        }

        public String BulletCharacter
        {
            get
            {
                // Returns the wrapped bullet's ToString text, so '-' gives "-".
                return m_wrapped.BulletCharacter.ToString();
            }
            set
            {
                // Null, "" or whitespace-only text such as "  " stores '·'. Otherwise only
                // value[0] is kept, so "->" stores '-' and " x" stores a space.
                m_wrapped.BulletCharacter = string.IsNullOrWhiteSpace(value) ? '·' : value[0];
            }
        }

        public Int32 BulletSize
        {
            get
            {
                return m_wrapped.BulletSize;
            }
            set
            {
                m_wrapped.BulletSize = value;
            }
        }

        /// <summary>
        /// FirstNumber, BulletSize, the indents and Level pass through with no range check here.
        /// </summary>
        public Int32 FirstNumber
        {
            get
            {
                return m_wrapped.FirstNumber;
            }
            set
            {
                m_wrapped.FirstNumber = value;
            }
        }

        public String FontName
        {
            get
            {
                return m_wrapped.FontName;
            }
            set
            {
                m_wrapped.FontName = value;
            }
        }

        public Int32 FormatCharacter
        {
            get
            {
                return (Int32)m_wrapped.FormatCharacter;
            }
            set
            {
                m_wrapped.FormatCharacter = value;
            }
        }

        public Int32 HangingIndent
        {
            get
            {
                return m_wrapped.HangingIndent;
            }
            set
            {
                m_wrapped.HangingIndent = value;
            }
        }

        public Int32 LeftIndent
        {
            get
            {
                return m_wrapped.LeftIndent;
            }
            set
            {
                m_wrapped.LeftIndent = value;
            }
        }

        public Int32 Level
        {
            get
            {
                return m_wrapped.Level;
            }
            set
            {
                m_wrapped.Level = value;
            }
        }

        /// <summary>
        /// Exposed as the enum's integer value; the setter casts any Int32, whether or not it names
        /// a defined member.
        /// </summary>
        public Int32 NumberFormat
        {
            get
            {
                return (Int32)m_wrapped.NumberFormat;
            }
            set
            {
                m_wrapped.NumberFormat = (NumberFormat)value;
            }
        }

        public Boolean RestartNumbering
        {
            get
            {
                return m_wrapped.RestartNumbering;
            }
            set
            {
                m_wrapped.RestartNumbering = value;
            }
        }

        /// <summary>
        /// TextBeforeNumber and TextAfterNumber pass strings, null included, through unchanged.
        /// </summary>
        public String TextAfterNumber
        {
            get
            {
                return m_wrapped.TextAfterNumber;
            }
            set
            {
                m_wrapped.TextAfterNumber = value;
            }
        }

        public String TextBeforeNumber
        {
            get
            {
                return m_wrapped.TextBeforeNumber;
            }
            set
            {
                m_wrapped.TextBeforeNumber = value;
            }
        }

        /// <summary>
        /// Cast to ListType in the setter, with the same unchecked mapping as NumberFormat.
        /// </summary>
        public Int32 Type
        {
            get
            {
                return (Int32)m_wrapped.Type;
            }
            set
            {
                m_wrapped.Type = (ListType)value;
            }
        }
    }
}
