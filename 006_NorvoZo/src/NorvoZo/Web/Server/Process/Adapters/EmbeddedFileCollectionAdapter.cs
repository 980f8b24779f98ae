using System;
using System.Collections.Generic;
using System.Linq;
using ObteZoClasses = NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;
    /// <summary>
    /// Embedded file collection adapter
    /// </summary>
    [Obfuscation(Exclude = true)]
    class EmbeddedFileCollectionAdapter : CollectionAdapter<ObteZoClasses.EmbeddedFile[], ObteZoClasses.EmbeddedFile>
    {
        /// <summary>
        /// The collection adapter keeps the settings because EmbeddedFiles is an array that is
        /// replaced whole on every change.
        /// </summary>
        private readonly ObteZoClasses.DocumentSettings m_documentSettings;

        /// <summary>
        /// Creates a new instance of the EmbeddedFileCollectionAdapter class.
        /// </summary>
        /// <param name="docSettings"></param>
        public EmbeddedFileCollectionAdapter(ObteZoClasses.DocumentSettings docSettings) : 
            base(docSettings.EmbeddedFiles ?? new ObteZoClasses.EmbeddedFile[0])
        {
            m_documentSettings = docSettings;
        }

        /// <summary>
        /// Adds a new referenced embedded file to the document.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <param name="metaData"></param>
        public void AddTextFile(string fileName,  string data, string metaData)
        {
            ObteZoClasses.EmbeddedFile file = new ObteZoClasses.EmbeddedFile(fileName, data, metaData);
            // The array is copied, extended and reassigned; m_wrapped is refreshed so the adapter
            // does not keep the old array.
            var lstFiles = m_documentSettings.EmbeddedFiles?.ToList() ?? new List<ObteZoClasses.EmbeddedFile>();
            lstFiles.Add(file);
            m_documentSettings.EmbeddedFiles = lstFiles.ToArray();
            m_wrapped = m_documentSettings.EmbeddedFiles;
        }

        /// <summary>
        /// Adds a new referenced embedded file to the document.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="dataB64"></param>
        /// <param name="metaData"></param>
        public void AddBinaryFile(string fileName, string dataB64, string metaData)
        {
            // Invalid Base64 throws FormatException before the document is changed.
            byte[] data = Convert.FromBase64String(dataB64);
            ObteZoClasses.EmbeddedFile file = new ObteZoClasses.EmbeddedFile(fileName, data, metaData);
            var lstFiles = m_documentSettings.EmbeddedFiles?.ToList() ?? new List<ObteZoClasses.EmbeddedFile>();
            lstFiles.Add(file);
            m_documentSettings.EmbeddedFiles = lstFiles.ToArray();
            m_wrapped = m_documentSettings.EmbeddedFiles;
        }

        /// <summary>
        /// Removes an embedded file at a specified position
        /// </summary>
        /// <param name="index"></param>
        public void RemoveElementAt(int index)
        {
            // An index out of range throws ArgumentOutOfRangeException, and a null file list
            // throws; both happen before anything is written back.
            var lstFiles = m_documentSettings.EmbeddedFiles.ToList();
            lstFiles.RemoveAt(index);
            m_documentSettings.EmbeddedFiles = lstFiles.ToArray();
            m_wrapped = m_documentSettings.EmbeddedFiles;
        }

        /// <summary>
        /// Returns an adapter for specified item
        /// </summary>
        /// <param name="item"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override ObteZoClassAdapter Adapt(ObteZoClasses.EmbeddedFile item, int index = -1)
        {
            // A null entry yields a null adapter instead of throwing.
            if (item == null)
                return null;
            return new EmbeddedFileAdapter(item, index);
        }
    }
}
