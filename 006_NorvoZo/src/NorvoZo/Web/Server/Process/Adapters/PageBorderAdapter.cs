/*
 * Exposes a PageBorder to the web layer, forwarding each property to the wrapped border on read
 * and write. Line colors are converted to and from strings by HtmlColorTranslator. Every other
 * value passes through unchanged, so units and limits are whatever PageBorder applies.
 */
using System;
using System.Reflection;
using System.Web.Script.Serialization;
using NorvoZo;
using NorvoZo.DocumentServer;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class PageBorderAdapter : ObteZoClassAdapter<PageBorder>
    {
        public PageBorderAdapter(PageBorder border)
            : base(border)
        {
        }

        /// <summary>
        /// Distances are Int32 and reach the border as given; no range or unit check happens here.
        /// </summary>
        public Int32 BottomDistance
        {
            get
            {
                return m_wrapped.BottomDistance;
            }
            set
            {
                m_wrapped.BottomDistance = value;
            }
        }

        /// <summary>
        /// Unlike InputFormatAdapter's colors, there is no null check on either side: a null or
        /// empty string goes straight to FromHtml, which decides the result.
        /// </summary>
        public String BottomLineColor
        {
            get
            {
                return HtmlColorTranslator.ToHtml(m_wrapped.BottomLineColor);
            }
            set
            {
                m_wrapped.BottomLineColor = HtmlColorTranslator.FromHtml(value);
            }
        }

        /// <summary>
        /// Line widths, like distances, pass through as Int32.
        /// </summary>
        public Int32 BottomLineWidth
        {
            get
            {
                return m_wrapped.BottomLineWidth;
            }
            set
            {
                m_wrapped.BottomLineWidth = value;
            }
        }

        /// <summary>
        /// FirstPageOnly and OmitFirstPage are separate flags; this adapter sets each one alone and
        /// does not keep them consistent.
        /// </summary>
        public Boolean FirstPageOnly
        {
            get
            {
                return m_wrapped.FirstPageOnly;
            }
            set
            {
                m_wrapped.FirstPageOnly = value;
            }
        }

        public Int32 LeftDistance
        {
            get
            {
                return m_wrapped.LeftDistance;
            }
            set
            {
                m_wrapped.LeftDistance = value;
            }
        }

        /// <summary>
        /// Same string mapping as BottomLineColor.
        /// </summary>
        public String LeftLineColor
        {
            get
            {
                return HtmlColorTranslator.ToHtml(m_wrapped.LeftLineColor);
            }
            set
            {
                m_wrapped.LeftLineColor = HtmlColorTranslator.FromHtml(value);
            }
        }

        public Int32 LeftLineWidth
        {
            get
            {
                return m_wrapped.LeftLineWidth;
            }
            set
            {
                m_wrapped.LeftLineWidth = value;
            }
        }

        /// <summary>
        /// MeasureFromText is stored as sent; how it changes the meaning of the distances is up to
        /// PageBorder.
        /// </summary>
        public Boolean MeasureFromText
        {
            get
            {
                return m_wrapped.MeasureFromText;
            }
            set
            {
                m_wrapped.MeasureFromText = value;
            }
        }

        public Boolean OmitFirstPage
        {
            get
            {
                return m_wrapped.OmitFirstPage;
            }
            set
            {
                m_wrapped.OmitFirstPage = value;
            }
        }

        public Int32 RightDistance
        {
            get
            {
                return m_wrapped.RightDistance;
            }
            set
            {
                m_wrapped.RightDistance = value;
            }
        }

        /// <summary>
        /// Same string mapping as BottomLineColor.
        /// </summary>
        public String RightLineColor
        {
            get
            {
                return HtmlColorTranslator.ToHtml(m_wrapped.RightLineColor);
            }
            set
            {
                m_wrapped.RightLineColor = HtmlColorTranslator.FromHtml(value);
            }
        }

        /// <summary>
        /// SurroundFooter and SurroundHeader are independent flags forwarded as they are.
        /// </summary>
        public Boolean SurroundFooter
        {
            get
            {
                return m_wrapped.SurroundFooter;
            }
            set
            {
                m_wrapped.SurroundFooter = value;
            }
        }

        public Boolean SurroundHeader
        {
            get
            {
                return m_wrapped.SurroundHeader;
            }
            set
            {
                m_wrapped.SurroundHeader = value;
            }
        }

        public Int32 TopDistance
        {
            get
            {
                return m_wrapped.TopDistance;
            }
            set
            {
                m_wrapped.TopDistance = value;
            }
        }

        /// <summary>
        /// Same string mapping as BottomLineColor.
        /// </summary>
        public String TopLineColor
        {
            get
            {
                return HtmlColorTranslator.ToHtml(m_wrapped.TopLineColor);
            }
            set
            {
                m_wrapped.TopLineColor = HtmlColorTranslator.FromHtml(value);
            }
        }

        public Int32 TopLineWidth
        {
            get
            {
                return m_wrapped.TopLineWidth;
            }
            set
            {
                m_wrapped.TopLineWidth = value;
            }
        }
    }
}
