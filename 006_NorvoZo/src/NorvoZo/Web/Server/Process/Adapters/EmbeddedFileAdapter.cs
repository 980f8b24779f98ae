using System;
using ObteZoClasses = NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;
    /// <summary>
    /// Embedded file adapter <seealso cref="NorvoZo.Web.Server.Process.Adapters.ObteZoAdapter"/>
    /// </summary>
    [Obfuscation(Exclude = true)]
    class EmbeddedFileAdapter : ObteZoClassAdapter<ObteZoClasses.EmbeddedFile>
    {
        /// <summary>
        /// Creates a new instance of the EmbeddedFileAdapter class.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="index"></param>
        public EmbeddedFileAdapter(ObteZoClasses.EmbeddedFile file, int index = -1) : base(file, index) { }

        /// <summary>
        /// Gets or sets the creation date of the embedded file.
        /// </summary>
        public long? CreationDate
        {
            // Null dates stay null in both directions; a set date is exchanged as a Unix
            // timestamp.
            get => m_wrapped.CreationDate?.ToUnixDateTime();
            set => m_wrapped.CreationDate = value?.FromUnixDateTime();
        }

        /// <summary>
        /// Gets the data of the embedded file.
        /// </summary>
        public string Data
        {
            // Binary data is returned as Base64 and text data as it is, so the script side cannot
            // tell the two apart by type.
            get
            {
                byte[] fileData = m_wrapped.Data as byte[];
                if (fileData != null)
                {
                    return Convert.ToBase64String(fileData);
                }

                string textData = m_wrapped.Data as string;
                if (textData != null)
                {
                    return textData;
                }

                // Any other data type throws; null data ends in a NullReferenceException from
                // GetType.
                throw new Exception("Unexpected embedded file data type " + m_wrapped.Data.GetType().Name);
            }
        }

        /// <summary>
        /// Gets or sets the description of the embedded file.
        /// </summary>
        public string Description
        {
            get => m_wrapped.Description;
            set => m_wrapped.Description = value;
        }

        /// <summary>
        /// Gets the name of the embedded file.
        /// </summary>
        public string FileName => m_wrapped.FileName;

        /// <summary>
        /// Gets or sets the last modification date of the embedded file.
        /// </summary>
        public long? LastModificationDate
        {
            get => m_wrapped.LastModificationDate?.ToUnixDateTime();
            set => m_wrapped.LastModificationDate = value?.FromUnixDateTime();
        }

        /// <summary>
        /// Gets or sets the MIME type of the file data.
        /// </summary>
        public string MIMEType
        {
            get => m_wrapped.MIMEType;
            set => m_wrapped.MIMEType = value;
        }

        /// <summary>
        /// Gets or sets the relationship string between the source document and the embedded file.
        /// </summary>
        public string Relationship
        {
            get => m_wrapped.Relationship;
            set => m_wrapped.Relationship = value;
        }
    }
}
