/*
 * Exposes PageMargins as four Double properties forwarded to the wrapped margins. It also offers a
 * static helper that turns any PageMargins into a plain dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web.Script.Serialization;
using NorvoZo;
using NorvoZo.DocumentServer;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class PageMarginsAdapter : ObteZoClassAdapter<PageMargins>
    {
        public PageMarginsAdapter(PageMargins margins)
            : base(margins)
        {
        }

        /// <summary>
        /// Values are Doubles passed unchanged, with no unit conversion or range check here.
        /// </summary>
        public Double Left
        {
            get
            {
                return m_wrapped.Left;
            }
            set
            {
                m_wrapped.Left = value;
            }
        }

        public Double Right
        {
            get
            {
                return m_wrapped.Right;
            }
            set
            {
                m_wrapped.Right = value;
            }
        }

        public Double Top
        {
            get
            {
                return m_wrapped.Top;
            }
            set
            {
                m_wrapped.Top = value;
            }
        }

        public Double Bottom
        {
            get
            {
                return m_wrapped.Bottom;
            }
            set
            {
                m_wrapped.Bottom = value;
            }
        }

        /// <summary>
        /// Static, so callers can serialize a PageMargins without building an adapter. It reads the
        /// four values once, so later changes to a do not show in the returned dictionary, and a
        /// null a throws NullReferenceException.
        /// </summary>
        internal static Dictionary<String, Object> SerializeMargins(PageMargins a)
        {
            return new Dictionary<String, Object>()
            {
                { "left", a.Left },
                { "right", a.Right },
                { "top", a.Top },
                { "bottom", a.Bottom }
            };
        }
    }
}
