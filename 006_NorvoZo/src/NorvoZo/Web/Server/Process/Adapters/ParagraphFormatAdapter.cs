/*
 * Exposes a paragraph format object to the script side using only plain types. Enum properties
 * travel as ints, colours as strings through HtmlColorTranslator, and tab arrays as object arrays.
 * Every getter and setter reads or writes the wrapped format directly, so nothing is cached here
 * and each assignment takes effect on the wrapped instance at once. The class adds no rules of its
 * own beyond these conversions, so value ranges are whatever the wrapped format accepts.
 */
using System.Linq;
using System.Web;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [global::System.Reflection.Obfuscation(Exclude = true)]
    internal class ParagraphFormatAdapter : ObteZoClassAdapter<ParagraphFormat>
    {
        /// <summary>
        /// The format passed in becomes the wrapped instance that every property below forwards to.
        /// </summary>
        public ParagraphFormatAdapter(ParagraphFormat format)
            : base(format)
        {

        }



        public int AbsoluteLineSpacing
        {
            get { return m_wrapped.AbsoluteLineSpacing; }
            set { m_wrapped.AbsoluteLineSpacing = value; }
        }

        public int Alignment
        {
            // The enum goes out as its numeric value. On the way in, the int is cast back without
            // a range check, so the caller must send a value the enum defines, for example 2 for
            // its third member.
            get { return (int)m_wrapped.Alignment; }
            set { m_wrapped.Alignment = (HorizontalAlignment)value; }
        }

        public string BackColor
        {
            // Colours cross the boundary as strings. The getter converts the wrapped colour with
            // ToHtml, and the setter parses the incoming string with FromHtml before assigning it.
            get { return HtmlColorTranslator.ToHtml(m_wrapped.BackColor); }
            set { m_wrapped.BackColor = HtmlColorTranslator.FromHtml(value); }
        }

        public int BottomDistance
        {
            get { return m_wrapped.BottomDistance; }
            set { m_wrapped.BottomDistance = value; }
        }

        public int Direction
        {
            get { return (int)m_wrapped.Direction; }
            set { m_wrapped.Direction = (Direction)value; }
        }

        public int Frame
        {
            get { return (int)m_wrapped.Frame; }
            set { m_wrapped.Frame = (Frame)value; }
        }

        public int FrameDistance
        {
            get { return m_wrapped.FrameDistance; }
            set { m_wrapped.FrameDistance = value; }
        }

        public string FrameLineColor
        {
            get { return HtmlColorTranslator.ToHtml(m_wrapped.FrameLineColor); }
            set { m_wrapped.FrameLineColor = HtmlColorTranslator.FromHtml(value); }
        }

        public int FrameLineWidth
        {
            get { return m_wrapped.FrameLineWidth; }
            set { m_wrapped.FrameLineWidth = value; }
        }

        public int FrameStyle
        {
            get { return (int)m_wrapped.FrameStyle; }
            set { m_wrapped.FrameStyle = (FrameStyle)value; }
        }

        public int HangingIndent
        {
            get { return m_wrapped.HangingIndent; }
            set { m_wrapped.HangingIndent = value; }
        }

        public int Justification
        {
            get { return (int)m_wrapped.Justification; }
            // Unlike the other enum-backed properties, the setter assigns the int without a cast;
            // only the getter converts to int.
            set { m_wrapped.Justification = value; }
        }

        public bool KeepLinesTogether
        {
            get { return m_wrapped.KeepLinesTogether; }
            set { m_wrapped.KeepLinesTogether = value; }
        }

        public bool KeepWithNext
        {
            get { return m_wrapped.KeepWithNext; }
            set { m_wrapped.KeepWithNext = value; }
        }

        public int LeftIndent
        {
            get { return m_wrapped.LeftIndent; }
            set { m_wrapped.LeftIndent = value; }
        }

        public int LineSpacing
        {
            get { return m_wrapped.LineSpacing; }
            set { m_wrapped.LineSpacing = value; }
        }

        public bool PageBreakBefore
        {
            get { return m_wrapped.PageBreakBefore; }
            set { m_wrapped.PageBreakBefore = value; }
        }

        public int RightIndent
        {
            get { return m_wrapped.RightIndent; }
            set { m_wrapped.RightIndent = value; }
        }

        public int StructureLevel
        {
            get { return m_wrapped.StructureLevel; }
            set { m_wrapped.StructureLevel = value; }
        }

        public object[] TabLeaders 
        {
            // The getter boxes each leader into a new object array, so editing the returned array
            // does not change the format. The setter unboxes each element to TabLeader, and a null
            // array makes Cast throw ArgumentNullException.
            get { return m_wrapped.TabLeaders.Cast<object>().ToArray(); }
            set { m_wrapped.TabLeaders = value.Cast<TabLeader>().ToArray(); }
        }

        public object[] TabPositions
        {
            // Each position is boxed into a fresh object array for serialization.
            get { return m_wrapped.TabPositions.Cast<int>().Cast<object>().ToArray(); }
            // Each element must be a boxed int. A boxed double or decimal such as 720.0 throws
            // InvalidCastException when Cast unboxes it, whereas a boxed 720 works.
            set { m_wrapped.TabPositions = value.Cast<int>().ToArray(); }
        }

        public object[] TabTypes
        {
            get { return m_wrapped.TabTypes.Cast<object>().ToArray(); }
            // The elements must unbox to TabType; the array replaces the wrapped tab types as a
            // whole.
            set { m_wrapped.TabTypes = value.Cast<TabType>().ToArray(); }
        }

        public int TopDistance
        {
            get { return m_wrapped.TopDistance; }
            set { m_wrapped.TopDistance = value; }
        }

        public int WidowOrphanLines
        {
            get { return m_wrapped.WidowOrphanLines; }
            set { m_wrapped.WidowOrphanLines = value; }
        }
    }
}
