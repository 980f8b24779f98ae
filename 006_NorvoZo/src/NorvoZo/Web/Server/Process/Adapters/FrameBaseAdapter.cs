/*
 * Generic adapter for any FrameBase-derived frame. Enum properties travel as ints, location and
 * size as dictionaries converted by ToPoint and ToSize, and text distances through
 * ToDistancesObject and ToDistances. PrepareForJsApi returns a small handle object carrying the
 * hash code, index and runtime type name. Serialize reports id, location, name, size and text
 * position.
 */
using System.Collections.Generic;
using System.Reflection;
using static NorvoZo.Web.Server.Process.Extensions;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class FrameBaseAdapter<TFrameBase> : ObteZoClassAdapter<TFrameBase>
        where TFrameBase : FrameBase
    {
        public FrameBaseAdapter(TFrameBase frame, int index = -1) :
            base(frame, index)
        {
        }

        public int Alignment
        {
            get { return (int)m_wrapped.Alignment; }
            // The int is cast to HorizontalAlignment with no range check.
            set { m_wrapped.Alignment = (HorizontalAlignment)value; }
        }

        public dynamic Bounds
        {
            get { return m_wrapped.Bounds.Serialize(); }
        }

        public int ID
        {
            get { return m_wrapped.ID; }
            set { m_wrapped.ID = value; }
        }

        public int InsertionMode
        {
            get { return (int)m_wrapped.InsertionMode; }
            set { m_wrapped.InsertionMode = (FrameInsertionMode)value; }
        }

        public Dictionary<string, dynamic> Location
        {
            get { return m_wrapped.Location.Serialize(); }
            // The setter expects a dictionary that ToPoint can read; Size works the same way with
            // ToSize.
            set { m_wrapped.Location = value.ToPoint(); }
        }

        public bool Moveable
        {
            get { return m_wrapped.Moveable; }
            set { m_wrapped.Moveable = value; }
        }

        public string Name
        {
            get { return m_wrapped.Name; }
            set { m_wrapped.Name = value; }
        }

        public Dictionary<string, dynamic> Size
        {
            get { return m_wrapped.Size.Serialize(); }
            set { m_wrapped.Size = value.ToSize(); }
        }

        public bool Sizeable
        {
            get { return m_wrapped.Sizeable; }
            set { m_wrapped.Sizeable = value; }
        }

        public dynamic TextDistances
        {
            get { return m_wrapped.TextDistances.ToDistancesObject(); }
            set
            {
                // The value is cast with as, so anything that is not a Dictionary<string, dynamic>
                // reaches ToDistances as null.
                var dist = value as Dictionary<string, dynamic>;
                m_wrapped.TextDistances = dist.ToDistances();
            }
        }

        public int TextPosition
        {
            get { return m_wrapped.TextPosition; }
        }

        public bool ChangeZOrder(int nZOrder)
        {
            // nZOrder is the numeric ZOrder value.
            return m_wrapped.ChangeZOrder((ZOrder)nZOrder);
        }

        public override dynamic PrepareForJsApi()
        {
            if (m_wrapped == null)
                return null;

            // Type is the wrapped object's runtime class name, for example Image for a plain
            // Image.
            return new
            {
                HashCode = this.GetHashCode(),
                Index = m_index,
                Type = m_wrapped.GetType().Name
            };
        }

        public override Dictionary<string, object> Serialize()
        {
            return new Dictionary<string, object>
            {
                {"id", ID},
                {"location", Location},
                {"name", Name},
                {"size", Size},
                {"textPosition", TextPosition}
            };
        }
    }
}
