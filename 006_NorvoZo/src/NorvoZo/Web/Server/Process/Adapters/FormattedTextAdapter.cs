/*
 * Base adapter for formatted text, whether the main text or a text part. Each collection property
 * builds a fresh collection adapter over the matching model collection on every read, with nothing
 * cached. A few pass extra context: DocumentLinks gets a DocumentTargets adapter, Selection gets
 * the wrapped text and Tables gets the EditorBridge. GetHashCode gives text parts a code derived
 * from their part type, header/footer type, section and index. Find, GetTextFields and
 * PrepareForJsApi translate ints and results for the script API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App.Overlays;
using static NorvoZo.Web.Server.Process.Extensions;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal abstract class FormattedTextAdapter<TIFormattedText> : Saveable<TIFormattedText>
        where TIFormattedText : class, IFormattedText
    {
        /// <summary>
        /// True when the wrapped object is a text part; only then does GetHashCode use its own
        /// formula.
        /// </summary>
        protected bool m_isTextPart;
        /// <summary>
        /// Null when built through the first constructor, otherwise whatever the caller supplied.
        /// Only the Tables adapter receives it.
        /// </summary>
        protected readonly EditorBridge m_txWrapper;

        public FormattedTextAdapter(TIFormattedText formattedText,
            int index = -1, bool isTextPart = false) :
            this(formattedText, index, isTextPart, null)
        {
            this.m_isTextPart = isTextPart;
        }

        /// <summary>
        /// Used for text that is not a part: index -1 and isTextPart false.
        /// </summary>
        public FormattedTextAdapter(TIFormattedText formattedText, EditorBridge txWrapper) :
            this(formattedText, -1, false, txWrapper)
        {
        }

        public FormattedTextAdapter(TIFormattedText formattedText, int index, bool isTextPart, EditorBridge txWrapper) :
            base(formattedText, index)
        {
            this.m_isTextPart = isTextPart;
            this.m_txWrapper = txWrapper;
        }

        #region properties

        public ApplicationFieldCollectionAdapter ApplicationFields
        {
            get { return new ApplicationFieldCollectionAdapter(m_wrapped.ApplicationFields); }
        }

        public BarcodeCollectionAdapter Barcodes
        {
            get { return new BarcodeCollectionAdapter(m_wrapped.Barcodes); }
        }

        public CommentCollectionAdapter Comments
        {
            get { return new CommentCollectionAdapter(m_wrapped.Comments); }
        }

        public ImageCollectionAdapter Images
        {
            get { return new ImageCollectionAdapter(m_wrapped.Images); }
        }

        /// <summary>
        /// Each read also builds a new DocumentTargetCollectionAdapter, so the link adapter gets
        /// its own target wrapper.
        /// </summary>
        public DocumentLinkCollectionAdapter DocumentLinks
        {
            get { return new DocumentLinkCollectionAdapter(m_wrapped.DocumentLinks, this.DocumentTargets); }
        }

        public DocumentTargetCollectionAdapter DocumentTargets
        {
            get { return new DocumentTargetCollectionAdapter(m_wrapped.DocumentTargets); }
        }

        public EditableRegionCollectionAdapter EditableRegions
        {
            get { return new EditableRegionCollectionAdapter(m_wrapped.EditableRegions); }
        }

        public FormFieldCollectionAdapter FormFields
        {
            get { return new FormFieldCollectionAdapter(m_wrapped.FormFields); }
        }

        public FrameCollectionAdapter Frames
        {
            get { return new FrameCollectionAdapter(m_wrapped.Frames); }
        }

        public HypertextLinkCollectionAdapter HypertextLinks
        {
            get { return new HypertextLinkCollectionAdapter(m_wrapped.HypertextLinks); }
        }

        public LineCollectionAdapter Lines
        {
            get { return new LineCollectionAdapter(m_wrapped.Lines); }
        }

        public MisspelledWordCollectionAdapter MisspelledWords
        {
            get { return new MisspelledWordCollectionAdapter(m_wrapped.MisspelledWords); }
        }

        public ParagraphCollectionAdapter Paragraphs
        {
            get { return new ParagraphCollectionAdapter(m_wrapped.Paragraphs); }
        }

        public SelectionAdapter Selection
        {
            get { return new SelectionAdapter(m_wrapped.Selection, m_wrapped); }
        }

        public SubTextPartCollectionAdapter SubTextParts
        {
            get { return new SubTextPartCollectionAdapter(m_wrapped.SubTextParts); }
        }

        public TableCollectionAdapter Tables
        {
            get { return new TableCollectionAdapter(m_wrapped.Tables, this.m_txWrapper); }
        }

        public TextCharCollectionAdapter TextChars
        {
            get { return new TextCharCollectionAdapter(m_wrapped.TextChars); }
        }

        public TextFieldCollectionAdapter TextFields
        {
            get { return new TextFieldCollectionAdapter(m_wrapped.TextFields); }
        }

        public TrackedChangeCollectionAdapter TrackedChanges
        {
            get { return new TrackedChangeCollectionAdapter(m_wrapped.TrackedChanges);}
        }

        public TableOfContentsCollectionAdapter TablesOfContents
        {
            get { return new TableOfContentsCollectionAdapter(m_wrapped.TablesOfContents); }
        }

        #endregion properties

        public override int GetHashCode()
        {
            int hfType = 0, hfSection = 0;

            if(!m_isTextPart)
                return base.GetHashCode();

            var hf = m_wrapped as HeaderFooter;

            if (hf != null)
            {
                hfType = (int)hf.Type;
                hfSection = hf.Section;
            }

            // Example with made-up inputs: part type 2, header/footer type 1, section 3 and index
            // -1 give -((2 + 97 + 15000303) * 11 + 1117 - 1) = -165005538. hfType and hfSection
            // stay 0 when the part is not a HeaderFooter. From section 40 upward the product with
            // 11 exceeds int range, and default unchecked arithmetic wraps.
            return -1 * (((int)m_wrapped.GetTextPartType() + 97 * hfType + 5000101 * hfSection) * 11 + 1117
                + m_index);
        }

        public int Find(string text, int start, int options)
        {
            // options is cast straight to FindOptions, so the caller passes the enum's numeric
            // value.
            return m_wrapped.Find(text, start, (FindOptions)options);
        }

        public dynamic[] GetTextFields(int fieldType)
        {
            var fields = m_wrapped.GetTextFields((TextFieldType)fieldType).OfType<TextField>().ToArray();

            if (fields == null)
                return new dynamic[] { };

            // Each field is adapted through TextFieldAdapter.Adapt and serialized to a dictionary,
            // so the result carries plain data rather than adapter handles.
            return fields.Select(f => TextFieldAdapter.Adapt(f).Serialize()).ToArray();
        }

        public override dynamic PrepareForJsApi()
        {
            dynamic result = base.PrepareForJsApi() as Dictionary<string, dynamic>;
            // type holds the value returned by GetTextPartType, uncast.
            result["type"] = m_wrapped.GetTextPartType();
            return result;
        }
    }
}
