/*
 * Adapts a MisspelledWordCollection. Lookups by kind, point or text position return new
 * MisspelledWordAdapter objects or null. Ignore and Remove find a word again from the hash code
 * and index a client holds. Misspelled word kinds travel as Int32 and are cast to
 * MisspelledWordKind without checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Web.Script.Serialization;
using NorvoZo;
using NorvoZo.DocumentServer;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class MisspelledWordCollectionAdapter :
        CollectionAdapter<MisspelledWordCollection, MisspelledWord>
    {
        public MisspelledWordCollectionAdapter(MisspelledWordCollection words)
            : base(words)
        {
        }

        public Int32 GetCount(Int32 iMisspelledWordKind)
        {
            return m_wrapped.GetCount((MisspelledWordKind)iMisspelledWordKind);
        }

        public MisspelledWordAdapter GetItemAtInputPosition(Int32 iMisspelledWordKind)
        {
            // Passes only the kind; the wrapped GetItem(MisspelledWordKind) picks the word.
            var word = m_wrapped.GetItem((MisspelledWordKind)iMisspelledWordKind);
            return word == null ? null : new MisspelledWordAdapter(word);
        }

        public MisspelledWordAdapter GetItemAtLocation(Int32 x, Int32 y)
        {
            var word = m_wrapped.GetItem(new Point(x, y));
            return word == null ? null : new MisspelledWordAdapter(word);
        }

        public MisspelledWordAdapter GetItemAtTextPosition(Int32 textPosition, Int32 iMisspelledWordKind)
        {
            var word = m_wrapped.GetItem(textPosition, (MisspelledWordKind)iMisspelledWordKind);
            return word == null ? null : new MisspelledWordAdapter(word);
        }

        public Boolean Ignore(Int32 hashcode, Int32 index, String changeText)
        {
            // The as cast yields null when the found adapter wraps nothing or something other than
            // a MisspelledWord; the method then returns false without calling the wrapped
            // collection.
            var word = GetAdapterByHashcode(hashcode, index).Wrapped as MisspelledWord;
            if (word == null)
                return false;

            return m_wrapped.Ignore(word, changeText);
        }

        public Boolean Remove(Int32 hashcode, Int32 index)
        {
            var word = GetAdapterByHashcode(hashcode, index).Wrapped as MisspelledWord;
            if (word == null)
                return false;

            return m_wrapped.Remove(word);
        }

        /// <summary>
        /// This overload passes correctedText on to the wrapped Remove; the two-argument one does
        /// not.
        /// </summary>
        public Boolean Remove(Int32 hashcode, Int32 index, String correctedText)
        {
            var word = GetAdapterByHashcode(hashcode, index).Wrapped as MisspelledWord;
            if (word == null)
                return false;

            return m_wrapped.Remove(word, correctedText);
        }

        /// <summary>
        /// Called by the base with each item and its index, so adapters made here carry their
        /// position.
        /// </summary>
        protected override ObteZoClassAdapter Adapt(MisspelledWord item, Int32 index)
        {
            if (item == null)
                return null;

            return new MisspelledWordAdapter(item, index);
        }
    }
}
