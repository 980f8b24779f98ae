/*
 * Exposes a text selection to the script side through plain types. Formatting values become ints,
 * strings and point sizes, list formatting is reached by property name, and documents can be
 * loaded into or saved from the selection. The context given at construction is used only when
 * loading, where its selected text fields are unlocked before the load starts. The two protected
 * Save overrides forward to the selection's own binary and string save methods for the Saveable
 * base.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Reflection;
using System.Globalization;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [global::System.Reflection.Obfuscation(Exclude = true)]
    internal class SelectionAdapter : Saveable<Selection>
    {
        /// <summary>
        /// This may be null. Only LoadDocument checks it, and it throws in that case.
        /// </summary>
        private readonly IFormattedText m_context;

        public SelectionAdapter(Selection selection, IFormattedText context)
            : base(selection)
        {
            // The selection itself is handed to the base, which keeps it as the wrapped instance.
            this.m_context = context;
        }



        public int AutoBaseline
        {
            // Enum values cross as ints; the setter casts without a range check.
            get { return (int)m_wrapped.AutoBaseline; }
            set { m_wrapped.AutoBaseline = (AutoBaseline)value; }
        }

        public object Bounds
        {
            // Reads as an anonymous object with start and length, which serializes to a two-field
            // object.
            get { return new { start = m_wrapped.Start, length = m_wrapped.Length }; }
            set
            {
                // Only a Dictionary<string, object> is accepted. Any other value, for example an
                // array, makes the as-cast yield null and throws.
                Dictionary<string, object> bounds = value as Dictionary<string, object>;
                if (bounds == null) throw new Exception("Value for Selection.Bounds has incorrect type.");
                try
                {
                    // Both entries must be boxed ints. A missing key throws KeyNotFoundException
                    // and a decimal such as 3.5 throws InvalidCastException; either one is
                    // rethrown below with its message.
                    int start = (int)bounds["start"];
                    int length = (int)bounds["length"];
                    // Start is assigned before Length, so if assigning Length throws, the new
                    // Start stays in effect.
                    m_wrapped.Start = start;
                    m_wrapped.Length = length;
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("Unable to set Selection.Bounds: {0}", ex.Message));
                }
            }
        }

        public int Capitals
        {
            get { return (int)m_wrapped.Capitals; }
            set { m_wrapped.Capitals = (Capitals)value; }
        }

        public int CharacterScaling
        {
            get { return m_wrapped.CharacterScaling; }
            set { m_wrapped.CharacterScaling = value; }
        }

        public int CharacterSpacing
        {
            get { return m_wrapped.CharacterSpacing; }
            set { m_wrapped.CharacterSpacing = value; }
        }

        public int Start
        {
            get { return m_wrapped.Start; }
            set { m_wrapped.Start = value; }
        }

        public int Length
        {
            get { return m_wrapped.Length; }
            set { m_wrapped.Length = value; }
        }
        public int Baseline
        {
            get { return m_wrapped.Baseline; }
            set { m_wrapped.Baseline = value; }
        }

        public bool Bold
        {
            get { return m_wrapped.Bold; }
            set { m_wrapped.Bold = value; }
        }

        public string Culture
        {
            // The culture travels by name.
            get { return m_wrapped.Culture.Name; }
            // CreateSpecificCulture turns a neutral name into a specific culture, so setting "de"
            // and reading back gives "de-DE". An unknown name throws CultureNotFoundException.
            set { m_wrapped.Culture = CultureInfo.CreateSpecificCulture(value); }
        }

        public string FontName
        {
            get { return m_wrapped.FontName; }
            set { m_wrapped.FontName = value; }
        }



        public object FontSize
        {
            // The size is stored in twips and reported in points.
            get { return App.Overlays.EditorBridge.TwipsToPoints(m_wrapped.FontSize); }
            set
            {
                double dSize = Convert.ToDouble(value);
                m_wrapped.FontSize = App.Overlays.EditorBridge.PointsToTwips(dSize);
            }
        }

        public string ForeColor
        {
            // Colours are converted with HtmlColorTranslator in both directions.
            get { return HtmlColorTranslator.ToHtml(m_wrapped.ForeColor); }
            set { m_wrapped.ForeColor = HtmlColorTranslator.FromHtml(value); }
        }

        public string FormattingStyle
        {
            get { return m_wrapped.FormattingStyle; }
            set { m_wrapped.FormattingStyle = value; }
        }

        public bool Italic
        {
            get { return m_wrapped.Italic; }
            set { m_wrapped.Italic = value; }
        }

        public bool Strikeout
        {
            get { return m_wrapped.Strikeout; }
            set { m_wrapped.Strikeout = value; }
        }

        public string Text
        {
            get { return m_wrapped.Text; }
            set { m_wrapped.Text = value; }
        }

        public string TextBackColor
        {
            get { return HtmlColorTranslator.ToHtml(m_wrapped.TextBackColor); }
            set { m_wrapped.TextBackColor = HtmlColorTranslator.FromHtml(value); }
        }

        public int Underline
        {
            get { return (int)m_wrapped.Underline; }
            set { m_wrapped.Underline = (FontUnderlineStyle)value; }
        }

        public ParagraphFormatAdapter ParagraphFormat
        {
            // Each read builds a new adapter around the selection's current paragraph format.
            get { return new ParagraphFormatAdapter(m_wrapped.ParagraphFormat); }
        }

        public SectionFormatAdapter SectionFormat
        {
            // Likewise, the section format is wrapped afresh on every read.
            get { return new SectionFormatAdapter(m_wrapped.SectionFormat); }
        }




        public bool ChangeCapitalization(int nCapitalizationSettings)
        {
            // The int is cast to CapitalizationSettings and the wrapped result is returned
            // unchanged.
            return m_wrapped.ChangeCapitalization((CapitalizationSettings)nCapitalizationSettings);
        }

        public bool ChangeDirection(int nDirection)
        {
            return m_wrapped.ChangeDirection((Direction)nDirection);
        }

        public bool DecreaseIndent()
        {
            return m_wrapped.DecreaseIndent();
        }

        public object GetListFormatProperty(string propertyName)
        {
            // Names are matched exactly and case-sensitively. Values come back in their native
            // types, so NumberFormat and Type are returned as enum values, not cast to int.
            switch (propertyName)
            {
                case "BulletCharacter": return m_wrapped.ListFormat.BulletCharacter;
                case "BulletSize": return m_wrapped.ListFormat.BulletSize;
                case "FirstNumber": return m_wrapped.ListFormat.FirstNumber;
                case "FormatCharacter": return m_wrapped.ListFormat.FormatCharacter;

                case "FontName": return m_wrapped.ListFormat.FontName;
                case "HangingIndent": return m_wrapped.ListFormat.HangingIndent;
                case "LeftIndent": return m_wrapped.ListFormat.LeftIndent;
                case "Level": return m_wrapped.ListFormat.Level;

                case "NumberFormat": return m_wrapped.ListFormat.NumberFormat;
                case "RestartNumbering": return m_wrapped.ListFormat.RestartNumbering;
                case "TextAfterNumber": return m_wrapped.ListFormat.TextAfterNumber;
                case "TextBeforeNumber": return m_wrapped.ListFormat.TextBeforeNumber;

                case "Type": return m_wrapped.ListFormat.Type;
            }
            // Any name not listed above, including a differently cased one, ends up here.
            throw new NotSupportedException("Unknown ListFormat property \"" + propertyName + "\".");
        }

        public bool GrowFont()
        {
            return m_wrapped.GrowFont();
        }

        public bool IncreaseIndent()
        {
            return m_wrapped.IncreaseIndent();
        }

        /// <summary>
        /// Script callers can pass only an int, so each overload gets its own suffixed name. Each
        /// one casts the int to a different Attribute enum to pick the matching wrapped
        /// IsCommonValueSelected overload.
        /// </summary>
        public bool IsCommonValueSelected_Selection(int iAttribute)
        {
            return m_wrapped.IsCommonValueSelected((Selection.Attribute)iAttribute);
        }

        public bool IsCommonValueSelected_ParagraphFormat(int iAttribute)
        {
            return m_wrapped.IsCommonValueSelected((ParagraphFormat.Attribute)iAttribute);
        }

        public bool IsCommonValueSelected_ListFormat(int iAttribute)
        {
            return m_wrapped.IsCommonValueSelected((ListFormat.Attribute)iAttribute);
        }

        public bool IsCommonValueSelected_SectionFormat(int iAttribute)
        {
            return m_wrapped.IsCommonValueSelected((SectionFormat.Attribute)iAttribute);
        }

        public bool IsCommonValueSelected_PageMargins(int iAttribute)
        {
            return m_wrapped.IsCommonValueSelected((PageMargins.Attribute)iAttribute);
        }

        public bool IsCommonValueSelected_PageSize(int iAttribute)
        {
            return m_wrapped.IsCommonValueSelected((PageSize.Attribute)iAttribute);
        }

        public bool IsCommonValueSelected_PageBorder(int iAttribute)
        {
            return m_wrapped.IsCommonValueSelected((PageBorder.Attribute)iAttribute);
        }

        public void Load(string docDataB64, int nStreamType, Dictionary<string, object> dictLoadSettings)
        {
            // The settings dictionary is turned into LoadSettings first; the document text is
            // decoded later, in LoadDocument.
            LoadSettings loadSettings = LoadSettingsHelper.DeserializeLoadSettings(dictLoadSettings);

            this.LoadDocument(docDataB64, nStreamType, loadSettings);
        }

        private void LoadDocument(string strDoc, int intDocType, LoadSettings settings)
        {
            // Get stream type
            StreamType streamType = (StreamType)intDocType;

            // Base64 decoding runs before the context check, so malformed input throws
            // FormatException even when the context is null.
            byte[] docData = Convert.FromBase64String(strDoc);

            // Without a context the selected fields cannot be unlocked, so the load is refused
            // with this exception and its refetch hint.
            if (this.m_context == null)
            {
                throw new IndexOutOfRangeException(
                    "Text part with the given index is not of the expected type. " +
                    "Try refetching the current text parts before using the function.");
            }

            // A MergeBlockConversionException raised during the load is caught and ignored, so the
            // call returns normally in that case.
            try
            {
                // The context's selected text fields are unlocked before anything is loaded into
                // the selection.
                this.m_context.UnlockSelectedTextFields();
                // Binary stream types pass the raw bytes. Any other type decodes the bytes as
                // UTF-8 and loads the result as a string. Both paths cast the StreamType value
                // straight to the target enum, so their numeric values must line up.
                if (streamType.IsBinary())
                {
                    m_wrapped.Load(docData, (NorvoZo.BinaryStreamType)streamType, settings);
                }
                else
                {
                    string strDataInUTF8 = System.Text.Encoding.UTF8.GetString(docData);
                    m_wrapped.Load(strDataInUTF8, (NorvoZo.StringStreamType)streamType, settings);
                }
            }
            catch (MergeBlockConversionException)
            {
            }
        }

        public bool RemoveFormatting()
        {
            return m_wrapped.RemoveFormatting();
        }

        public bool RemoveInlineStyles()
        {
            return m_wrapped.RemoveInlineStyles();
        }

        protected override void Save(out byte[] doc, NorvoZo.BinaryStreamType streamType, SaveSettings ss)
        {
            m_wrapped.Save(out doc, streamType, ss);
        }

        protected override void Save(out string strDoc, NorvoZo.StringStreamType streamType, SaveSettings ss)
        {
            m_wrapped.Save(out strDoc, streamType, ss);
        }

        /// <summary>
        /// Three properties are set on the existing list format in place. Every other supported
        /// property is applied by building a new ListFormat and assigning it as a whole.
        /// </summary>
        public void SetListFormatProperty(string propertyName, object value)
        {
            // Properties other than these are set through a new ListFormat instance.

            switch (propertyName)
            {
                case "RestartNumbering":
                    // The value must be a boxed bool, and the two indents below must be boxed
                    // ints; anything else throws InvalidCastException on unboxing.
                    m_wrapped.ListFormat.RestartNumbering = (bool)value;
                    return;
                case "HangingIndent":
                    m_wrapped.ListFormat.HangingIndent = (int)value;
                    return;
                case "LeftIndent":
                    m_wrapped.ListFormat.LeftIndent = (int)value;
                    return;
            }

            // Only the bullet character and the three string values below are copied from the old
            // list format. Every other attribute of lfNew keeps the default given by new
            // ListFormat().
            ListFormat lfOld = m_wrapped.ListFormat;
            ListFormat lfNew = new ListFormat();

            lfNew.BulletCharacter = lfOld.BulletCharacter; // Required.

            // Null or empty strings are skipped, so lfNew keeps its own defaults for them.
            if (!string.IsNullOrEmpty(lfOld.FontName))
            {
                lfNew.FontName = lfOld.FontName;
            }
            if (!string.IsNullOrEmpty(lfOld.TextBeforeNumber))
            {
                lfNew.TextBeforeNumber = lfOld.TextBeforeNumber;
            }
            if (!string.IsNullOrEmpty(lfOld.TextAfterNumber))
            {
                lfNew.TextAfterNumber = lfOld.TextAfterNumber;
            }

            switch (propertyName)
            {
                case "BulletCharacter":
                    string strChar = (string)value;
                    // A null or whitespace-only string falls back to the middle dot. Otherwise
                    // only the first character is used, so "ab" sets 'a'.
                    lfNew.BulletCharacter = String.IsNullOrWhiteSpace(strChar) ? '·' : strChar[0];
                    break;
                case "BulletSize":
                    lfNew.BulletSize = (int)value;
                    break;
                case "FirstNumber":
                    lfNew.FirstNumber = (int)value;
                    break;
                case "FormatCharacter":
                    lfNew.FormatCharacter = (int)value;
                    break;
                case "FontName":
                    lfNew.FontName = (string)value;
                    break;
                case "Level":
                    lfNew.Level = (int)value;
                    break;
                case "NumberFormat":
                    // NumberFormat and Type are unboxed to their enums, so the value must be a
                    // boxed enum or a boxed integer of the enum's underlying type.
                    lfNew.NumberFormat = (NumberFormat)value;
                    break;
                case "TextAfterNumber":
                    lfNew.TextAfterNumber = (string)value;
                    break;
                case "TextBeforeNumber":
                    lfNew.TextBeforeNumber = (string)value;
                    break;
                case "Type":
                    lfNew.Type = (ListType)value;
                    break;

                // An unknown name throws before any assignment, so the selection's list format
                // stays as it was.
                default:
                    throw new NotSupportedException("Unknown ListFormat property \"" + propertyName + "\".");
            }

            // Assigning the rebuilt instance applies the change and replaces the old list format.
            m_wrapped.ListFormat = lfNew;
        }

        public bool ShrinkFont()
        {
            return m_wrapped.ShrinkFont();
        }
    }
}
