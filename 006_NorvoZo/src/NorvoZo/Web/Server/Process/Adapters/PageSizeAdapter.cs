/*
 * Exposes a PageSize's Height and Width as Doubles forwarded to the wrapped size, plus a static
 * helper that copies both into a dictionary.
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
    internal class PageSizeAdapter : ObteZoClassAdapter<PageSize>
    {
        public PageSizeAdapter(PageSize size) : base(size)
        {
        }

        public Double Height
        {
            get { return m_wrapped.Height; }
            set { m_wrapped.Height = value; }
        }

        public Double Width
        {
            get { return m_wrapped.Width; }
            set { m_wrapped.Width = value; }
        }

        /// <summary>
        /// Keys are lowercase "height" and "width". The values are copied when the helper is
        /// called, and a null a throws NullReferenceException.
        /// </summary>
        internal static Dictionary<String, Object> SerializeSize(PageSize a)
        {
            return new Dictionary<String, Object>()
            {
                { "height", a.Height },
                { "width", a.Width }
            };
        }
    }
}
