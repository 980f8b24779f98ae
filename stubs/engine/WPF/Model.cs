// Engine stand-in: members of the document model that only the WPF control asks for: a footnote
// next to or before the input position, the text part of a header or footer and of a text
// frame, the unique id of a core, and saving and
// loading a text part under the kernel's names.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace NorvoZo
{
    public partial class FootnoteCollection
    {
        /// <summary>
        /// The footnote after (next) or before the input position; null when there is none.
        /// </summary>
        public Footnote GetItem(bool next)
        {
            List<Footnote> footnotes = m_tx.Items<Footnote>();
            int position = m_tx.SelStart + 1;
            return next ? footnotes.FirstOrDefault(f => ((IRangeObject)f).RangeStart + 1 > position) : footnotes.LastOrDefault(f => ((IRangeObject)f).RangeStart + 1 < position);
        }
    }

    public partial class HeaderFooter
    {
        public TextPart GetTextPart()
        {
            return TextPart.HeaderFooter;
        }
    }

    public partial class TextFrame
    {
        public TextPart GetTextPart()
        {
            return TextPart.MainTextFrame;
        }

        // The frame's border under the accessor names the object mini toolbar uses.
        public Color GetBorderColor() { return BorderColor; }
        public void SetBorderColor(Color color) { BorderColor = color; }
        public int GetBorderWidth() { return BorderWidth; }
        public void SetBorderWidth(int width) { BorderWidth = width; }
        public FrameStyle GetStyle() { return BorderStyle; }
        public void SetStyle(FrameStyle style) { BorderStyle = style; }
    }

    public partial class FrameBase
    {
        /// <summary>
        /// The id under which the control keeps the frame's proxy.
        /// </summary>
        internal int mcreator
        {
            get { return ID; }
        }

        /// <summary>
        /// Makes the frame's state before the next change an undo step.
        /// </summary>
        public void AddUndoUnit()
        {
            if (m_tx != null)
                m_tx.AddUndoUnit();
        }
    }

    /// <summary>
    /// The footnotes' text part.
    /// </summary>
    public partial class FootnoteSection
    {
    }

    public partial class ObteZoCore
    {
        /// <summary>
        /// A number that names this core among all cores of the process.
        /// </summary>
        internal int GetUniqueId()
        {
            return m_handle.ToInt32();
        }
    }

    internal static partial class KernelCalls
    {
        /// <summary>
        /// Saves the selection (the whole part when nothing is selected) as a string.
        /// </summary>
        internal static void ᜀ(this SaveSettings settings, out string text, StringStreamType type, ObteZoCore tx, ᜀ.TextEncoding encoding)
        {
            tx.Selection.Save(out text, type, settings);
        }

        /// <summary>
        /// Loads a string as the whole part.
        /// </summary>
        internal static void ᜀ(this LoadSettings settings, string text, StringStreamType type, ObteZoCore tx, ᜀ.TextEncoding encoding, object reserved)
        {
            tx.Select(0, tx.Text.Length);
            tx.Selection.Load(text, type, settings);
        }

        /// <summary>
        /// Deletes the whole table.
        /// </summary>
        internal static bool ᜀ(this Table table)
        {
            return table.Delete();
        }
    }
}
