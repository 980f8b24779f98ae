// Engine stand-in: the document's permissions, settings and font settings, the paper sizes and
// version of the engine, and the errors of its text engine and filters.
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorvoZo
{
    /// <summary>
    /// What a user may do with the document. Everything is allowed until the document says
    /// otherwise.
    /// </summary>
    public class DocumentPermissions
    {
        public bool AllowCopy { get; set; } = true;
        public bool AllowPrinting { get; set; } = true;
        public bool AllowFormatting { get; set; } = true;
        public bool AllowFormattingStyles { get; set; } = true;
        public bool AllowEditingFormFields { get; set; } = true;
        public bool ReadOnly { get; set; }
    }

    /// <summary>
    /// The document's properties, kept as set and saved with nothing.
    /// </summary>
    public class DocumentSettings
    {
        public string Author { get; set; }
        public DateTime CreationDate { get; set; } = DateTime.Now;
        public string CreatorApplication { get; set; }
        public string DocumentBasePath { get; set; }
        public string[] DocumentKeywords { get; set; }
        public string DocumentSubject { get; set; }
        public string DocumentTitle { get; set; }
        public EmbeddedFile[] EmbeddedFiles { get; set; }
        public UserDefinedPropertyDictionary UserDefinedDocumentProperties { get; set; } = new UserDefinedPropertyDictionary();
    }

    /// <summary>
    /// A file embedded in the document (PDF export).
    /// </summary>
    public class EmbeddedFile
    {
        public EmbeddedFile(string fileName, byte[] data, string relationship)
        {
            FileName = fileName;
            Data = data;
            Relationship = relationship;
        }

        public EmbeddedFile(string fileName, string data, string relationship)
        {
            FileName = fileName;
            Data = data;
            Relationship = relationship;
        }

        public string FileName { get; }
        public object Data { get; }
        public string Relationship { get; set; }
        public string Description { get; set; }
        public string MIMEType { get; set; }
        public DateTime? CreationDate { get; set; }
        public DateTime? LastModificationDate { get; set; }
    }

    /// <summary>
    /// User-defined document properties by name.
    /// </summary>
    public class UserDefinedPropertyDictionary : IEnumerable
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public int Count { get { return m_values.Count; } }

        public ICollection Names { get { return new List<string>(m_values.Keys); } }

        public object this[string name]
        {
            get { object value; return m_values.TryGetValue(name, out value) ? value : null; }
            set { m_values[name] = value; }
        }

        public void Add(string name, object value) { m_values.Add(name, value); }

        public bool Remove(string name) { return m_values.Remove(name); }

        public IEnumerator GetEnumerator() { return m_values.GetEnumerator(); }
    }

    public class FontSettings
    {
        /// <summary>Only fonts that may be embedded are offered (PDF/A).</summary>
        public bool EmbeddableFontsOnly { get; set; }
    }

    /// <summary>
    /// A paper size of the formatting printer in hundredths of an inch.
    /// </summary>
    public class PaperSize
    {
        public PaperSize(string name, int width, int height)
        {
            Name = name;
            Width = width;
            Height = height;
        }

        public string Name { get; }
        public int Width { get; }
        public int Height { get; }
    }

    /// <summary>
    /// The engine's version. Without a licence key the product runs as the trial version.
    /// </summary>
    public class VersionInfo
    {
        public enum ProductLevel
        {
            Trial = 0,
            Standard = 1,
            Professional = 2,
            Enterprise = 3
        }

        public int Major { get { return 1; } }
        public int Minor { get { return 0; } }
        public ProductLevel Level { get { return ProductLevel.Trial; } }
    }

    /// <summary>
    /// Thrown when merge blocks of a loaded document can't be converted.
    /// </summary>
    public class MergeBlockConversionException : Exception
    {
        public MergeBlockConversionException(string[] blockNamesUnconverted)
            : base("Merge blocks could not be converted.")
        {
            BlockNamesUnconverted = blockNamesUnconverted;
        }

        public string[] BlockNamesUnconverted { get; }
    }

    /// <summary>
    /// An error of the text engine.
    /// </summary>
    public class TextEditorException : Exception
    {
        public TextEditorException(string message) : base(message) { }
    }

    /// <summary>
    /// An error of a load or save filter.
    /// </summary>
    public class FilterException : TextEditorException
    {
        public enum FilterError
        {
            Unknown = 0,
            UnsupportedFormat = 1,
            InvalidPassword = 2,
            InvalidData = 3
        }

        public FilterException(FilterError reason, string message) : base(message)
        {
            Reason = reason;
        }

        public FilterError Reason { get; }
    }

}
