/*
 * Lets script callers add, find and remove single characters in a text through plain ints and
 * strings. Add takes only the first character of the string. Remove reports an out-of-range
 * character number as false instead of throwing.
 */
using System.Linq;

namespace NorvoZo.Web.Server.Process.Adapters {

    [System.Reflection.Obfuscation(Exclude = true)]
    internal class TextCharCollectionAdapter : CollectionAdapter<TextCharCollection, TextChar> {
        public TextCharCollectionAdapter(TextCharCollection chars) : base(chars) {}

        public bool Add(string character, string fontName, int textPosition) {
            // Only character[0] is used, so "ab" adds "a". An empty string throws
            // IndexOutOfRangeException.
            return m_wrapped.Add(character[0], fontName, textPosition);
        }

        public bool Add(int controlChar, int textPosition) {
            return m_wrapped.Add((NorvoZo.ControlChars)controlChar, textPosition);
        }

        public TextCharAdapter GetItem(int locationX, int locationY, bool getNearest) {
            TextChar getItem = m_wrapped.GetItem(new System.Drawing.Point(locationX, locationY), getNearest);
            // With no character at the point, the result is null rather than an adapter around
            // null.
            if(getItem == null) { return null; }
            return new TextCharAdapter(getItem);
        }

        /// <summary>
        /// Removes a character from the current TextCharCollection instance.
        /// </summary>
        /// <param name="number">Represents the number of the given character.</param>
        public bool Remove(int number) {
            try {
                TextChar textChar = m_wrapped[number];
                return m_wrapped.Remove(textChar);
            } catch(System.ArgumentOutOfRangeException) {
                return false;
            }
        }

        protected override ObteZoClassAdapter Adapt(TextChar item, int index) {
            // The index is dropped, so the returned adapter carries none.
            if(item == null) { return null; }
            return new TextCharAdapter(item);
        }
    }
}
