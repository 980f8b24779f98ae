/*
 * Wraps a single TextChar, giving its bounds in serialized form, the character as a string and its
 * number, which also serves as its identity.
 */
using System;
using System.Reflection;
using NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    class TextCharAdapter : ObteZoClassAdapter<TextChar>
    {
        public TextCharAdapter(TextChar textChar)
            : base(textChar) { }

        public object Bounds => m_wrapped.Bounds.Serialize();
        public string Char => m_wrapped.Char.ToString();
        public int Number => m_wrapped.Number;

        public override int GetHashCode() => m_wrapped.Number;
    }
}
