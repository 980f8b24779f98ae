using System.Collections.Generic;
using System.Linq;
using ObteZoClasses = NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;
    /// <summary>
    /// Document settings adapter <seealso cref="NorvoZo.Web.Server.Process.Adapters.ObteZoAdapter"/>
    /// </summary>
    [Obfuscation(Exclude = true)]
    class DocumentSettingsAdapter : ObteZoClassAdapter<ObteZoClasses.DocumentSettings>
    {
        /// <summary>
        /// Creates a new instance of the DocumentSettingsAdapter class.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="index"></param>
        public DocumentSettingsAdapter(ObteZoClasses.DocumentSettings settings, int index = -1) : base(settings, index) { }

        /// <summary>
        /// Gets or sets the author of the document.
        /// </summary>
        public string Author
        {
            get { return m_wrapped.Author; }
            set { m_wrapped.Author = value; }
        }

        /// <summary>
        /// Gets or sets the creation date of the document.
        /// </summary>
        public long CreationDate
        {
            // The date is exchanged as a Unix timestamp through the ToUnixDateTime and
            // FromUnixDateTime extensions.
            get => m_wrapped.CreationDate.ToUnixDateTime();
            set => m_wrapped.CreationDate = value.FromUnixDateTime();
        }

        /// <summary>
        /// Gets or sets the name of the application that was used to create the document.
        /// </summary>
        public string CreatorApplication
        {
            get { return m_wrapped.CreatorApplication; }
            set { m_wrapped.CreatorApplication = value; }
        }

        /// <summary>
        /// Gets or sets the base path of the document.
        /// </summary>
        public string DocumentBasePath
        {
            get { return m_wrapped.DocumentBasePath; }
            set { m_wrapped.DocumentBasePath = value; }
        }

        /// <summary>
        /// Gets or sets the document keywords of the document.
        /// </summary>
        public object[] DocumentKeywords
        {
            get { return m_wrapped.DocumentKeywords; }
            // Every keyword must be a string; anything else makes Cast throw.
            set { m_wrapped.DocumentKeywords = value.Cast<string>().ToArray(); }
        }

        /// <summary>
        /// Gets or sets the document subject.
        /// </summary>
        public string DocumentSubject
        {
            get { return m_wrapped.DocumentSubject; }
            set { m_wrapped.DocumentSubject = value; }
        }
        /// <summary>
        /// Gets or sets the document title.
        /// </summary>
        public string DocumentTitle
        {
            get { return m_wrapped.DocumentTitle; }
            set { m_wrapped.DocumentTitle = value; }
        }

        /// <summary>
        /// Gets embedded files collection adapter
        /// </summary>
        public EmbeddedFileCollectionAdapter EmbeddedFiles => new EmbeddedFileCollectionAdapter(m_wrapped);

        /// <summary>
        /// Gets or sets user defined document properties
        /// </summary>
        public Dictionary<string, object> UserDefinedDocumentProperties
        {
            get
            {
                // A null property set is returned as null, not as an empty dictionary.
                var props = m_wrapped.UserDefinedDocumentProperties;
                if (props == null) return null;
                // Keys come from Names; every value is read again from the live dictionary.
                return props.Names.Cast<string>().ToDictionary(k => k, _ => m_wrapped.UserDefinedDocumentProperties[_]);
            }

            // The whole property set is replaced, so keys missing from value are dropped from the
            // document.
            set
            {
                ObteZoClasses.UserDefinedPropertyDictionary ret = new ObteZoClasses.UserDefinedPropertyDictionary();
                foreach (var pair in value)
                {
                    var pairValue = pair.Value;

                    // JSON deserialisation can produce decimals; these are stored as double, so
                    // very precise values may lose digits.
                    if (pairValue is decimal) //convert decimals to double
                    {
                        var pairDouble = (decimal)pairValue;
                        pairValue = decimal.ToDouble(pairDouble);
                    }

                    ret.Add(pair.Key, pairValue);
                }
                m_wrapped.UserDefinedDocumentProperties = ret;
            }
        }
    }
}
