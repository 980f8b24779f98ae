/*
 * Wraps a SubTextPart together with the kind and index of the text part holding it, for exchange
 * as a plain object. It is built either around a live SubTextPart, which all properties then read,
 * or from a command dictionary. The dictionary path creates a new SubTextPart from name, id, color
 * and mode, and stores start, length, nested level and number as overrides. GetValues produces an
 * object whose keys mirror those the dictionary constructor reads, except that text is written but
 * not read back.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

using Frames;

#endregion

namespace NorvoZo.Web.Server.Process
{
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class SimpleSubTextPart
    {
        #region Fields

        private SubTextPart m_subTextPart;
        /// <summary>
        /// Null unless set from a dictionary; while null, the matching property reads the wrapped
        /// part.
        /// </summary>
        private int? m_start = null;
        private int? m_length = null;
        private int? m_nestedLevel = null;
        private int? m_number = null;
        private TextPartKind m_textPartType;
        private int m_textPartIndex;

        #endregion

        /// <summary>
        /// A null part throws ArgumentNullException, since every property reads from it.
        /// </summary>
        public SimpleSubTextPart(SubTextPart part, TextPartKind textPartType, int textPartIndex)
        {
            if (part == null)
                throw new ArgumentNullException("part");
            m_subTextPart = part;
            TextPartType = textPartType;
            TextPartIndex = textPartIndex;
        }

        /// <summary>
        /// Every key read in InterpretCommandObject must be present, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public SimpleSubTextPart(Dictionary<string, object> dict)
        {
            InterpretCommandObject(dict);
        }
        
        #region Properties

        public string Name
        {
            get { return this.m_subTextPart.Name; }
        }

        public int ID
        {
            get { return this.m_subTextPart.ID; }
        }

        public Color HighlightColor
        {
            get { return this.m_subTextPart.HighlightColor; }
        }

        public HighlightMode HighlightMode
        {
            get { return this.m_subTextPart.HighlightMode; }
        }

        public int Start
        {
            get { return this.m_start ?? this.m_subTextPart.Start; }
        }

        public int Length
        {
            get { return this.m_length ?? m_subTextPart.Length; }
        }

        public int NestedLevel
        {
            get { return this.m_nestedLevel ?? m_subTextPart.NestedLevel; }
        }

        public int Number
        {
            get { return this.m_number ?? m_subTextPart.Number; }
        }

        public string Text
        {
            get { return this.m_subTextPart.Text; }
        }

        public TextPartKind TextPartType
        {
            get { return m_textPartType; }
            set { m_textPartType = value; }
        }

        public int TextPartIndex
        {
            get { return m_textPartIndex; }
            set { m_textPartIndex = value; }
        }
        #endregion

        #region Publics

        /// <summary>
        /// Start, length, nested level and number are taken from the wrapped part, not from the
        /// properties, so dictionary overrides do not appear here.
        /// </summary>
        public object GetValues()
        {
            return new 
            {
                name = this.m_subTextPart.Name,
                id = this.m_subTextPart.ID,
                highlightColor = new SimpleColor(this.m_subTextPart.HighlightColor),
                highlightMode = this.m_subTextPart.HighlightMode,
                start = this.m_subTextPart.Start,
                length = this.m_subTextPart.Length,
                nestedLevel = this.m_subTextPart.NestedLevel,
                number = this.m_subTextPart.Number,
                text = this.m_subTextPart.Text,
                textPart = new { type = this.TextPartType, index = this.TextPartIndex }
            };
        }

        #endregion

        #region Privates

        private void InterpretCommandObject(Dictionary<string, object> dict)
        {
            // Each cast needs the exact boxed type, for example an int under id; any other numeric
            // type throws InvalidCastException.
            var name = (string)dict["name"];
            var id = (int)dict["id"];

            var textPart = (Dictionary<string, object>)dict["textPart"];

            this.TextPartType = (TextPartKind)textPart["type"];
            this.TextPartIndex = (int)textPart["index"];

            this.m_start = (int)dict["start"];
            this.m_length = (int)dict["length"];
            this.m_nestedLevel = (int)dict["nestedLevel"];
            this.m_number = (int)dict["number"];

            // The color is read through SimpleColor, the same type GetValues uses to write it.
            var simpleHighlightColor = new SimpleColor((Dictionary<string, object>)dict["highlightColor"]);
            m_subTextPart = (new SubTextPart(name, id)
            {
                HighlightColor = simpleHighlightColor.ToSystemDrawingColor(),
                HighlightMode = (HighlightMode)dict["highlightMode"]
            });
        }
        
        #endregion
    }
}
