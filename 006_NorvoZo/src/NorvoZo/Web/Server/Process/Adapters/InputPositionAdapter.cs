/*
 * Exposes an InputPosition to the web layer, forwarding every member to the wrapped object. Most
 * members are read-only position numbers; InactiveMarker is the only settable one, and ScrollTo is
 * the one action.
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
    internal class InputPositionAdapter : ObteZoClassAdapter<InputPosition>
    {
        public InputPositionAdapter(InputPosition position)
            : base(position)
        {
        }

        /// <summary>
        /// Builds a new SizeValue from the caret's Width and Height on each read, so the result
        /// carries just those two Int32 values.
        /// </summary>
        public Object CaretSize
        {
            get
            {
                return new global::SizeValue<Int32, Int32>(m_wrapped.CaretSize.Width, m_wrapped.CaretSize.Height);
            }
        }

        public Int32 Column
        {
            get
            {
                return m_wrapped.Column;
            }
        }

        public Boolean InactiveMarker
        {
            get
            {
                return m_wrapped.InactiveMarker;
            }
            set
            {
                m_wrapped.InactiveMarker = value;
            }
        }

        public Int32 Line
        {
            get
            {
                return m_wrapped.Line;
            }
        }

        /// <summary>
        /// Location is turned into a dictionary by its own Serialize call at read time.
        /// </summary>
        public Dictionary<String, Object> Location
        {
            get
            {
                return m_wrapped.Location.Serialize();
            }
        }

        public Int32 Page
        {
            get
            {
                return m_wrapped.Page;
            }
        }

        public Int32 PageInSection
        {
            get
            {
                return m_wrapped.PageInSection;
            }
        }

        public Int32 Section
        {
            get
            {
                return m_wrapped.Section;
            }
        }

        public Int32 TextPosition
        {
            get
            {
                return m_wrapped.TextPosition;
            }
        }

        /// <summary>
        /// scrollPosition is cast to InputPosition.ScrollPosition without a range check, so any
        /// integer is passed on, whether or not it names a defined member.
        /// </summary>
        public void ScrollTo(Int32 scrollPosition)
        {
            m_wrapped.ScrollTo((InputPosition.ScrollPosition)scrollPosition);
        }
    }
}
