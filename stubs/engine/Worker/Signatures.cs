// Engine stand-in: signature fields: their collection, the signer's data and the image shown.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace NorvoZo
{
    public partial class SignatureField
    {
        /// <summary>The signer the field is meant for.</summary>
        public SignerData SignerData { get; set; } = new SignerData("", "", "", "", "");

        /// <summary>The image the field shows, or null.</summary>
        public SignatureImage Image { get; set; }
    }

    public class SignerData
    {
        public SignerData(string name, string title, string address, string contactInfo, string reason)
        {
            Name = name;
            Title = title;
            Address = address;
            ContactInfo = contactInfo;
            Reason = reason;
        }

        public string Name { get; }
        public string Title { get; }
        public string Address { get; }
        public string ContactInfo { get; }
        public string Reason { get; }
    }

    /// <summary>
    /// A signature image, read from a stream.
    /// </summary>
    public class SignatureImage
    {
        public SignatureImage(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            Data = copy.ToArray();
        }

        internal byte[] Data { get; }

        public int ExportCompressionQuality { get; set; } = 100;
        public int ExportMaxResolution { get; set; } = 300;
    }

    /// <summary>
    /// The signature fields of a document.
    /// </summary>
    public class SignatureFieldCollection : FrameBaseCollection
    {
        private readonly ObteZoCore m_tx;

        internal SignatureFieldCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public int Count { get { return m_tx.FramesOf<SignatureField>().Count; } }

        public bool Add(SignatureField signatureField, int textPosition)
        {
            return m_tx.AddFrame(signatureField, FrameInsertionMode.AsCharacter, textPosition, null, null);
        }

        public bool Add(SignatureField signatureField, FrameInsertionMode insertionMode)
        {
            return m_tx.AddFrame(signatureField, insertionMode, -1, null, null);
        }

        public bool Add(SignatureField signatureField, HorizontalAlignment alignment, int textPosition, FrameInsertionMode insertionMode)
        {
            return m_tx.AddFrame(signatureField, insertionMode, textPosition, alignment, null);
        }

        public bool Add(SignatureField signatureField, Point location, int textPosition, FrameInsertionMode insertionMode)
        {
            return m_tx.AddFrame(signatureField, insertionMode, textPosition, null, location);
        }

        /// <summary>
        /// Adds a field at a location (twips) of a page. The stand-in lays the document out as
        /// one text, so the location is taken in the document.
        /// </summary>
        public bool Add(SignatureField signatureField, int pageNumber, Point location, FrameInsertionMode insertionMode)
        {
            return Add(signatureField, location, insertionMode);
        }

        public bool Add(SignatureField signatureField, Point location, FrameInsertionMode insertionMode)
        {
            return m_tx.AddFrame(signatureField, insertionMode, m_tx.PositionAt(location), null, location);
        }

        public SignatureField GetItem() { return m_tx.FindFrame(m_tx.ActiveFrameId) as SignatureField; }

        public SignatureField GetItem(int id) { return m_tx.FindFrame(id) as SignatureField; }

        public SignatureField GetItem(string name)
        {
            return m_tx.FramesOf<SignatureField>().FirstOrDefault(f => f.Name == name);
        }

        public bool Remove(SignatureField signatureField) { return m_tx.RemoveFrame(signatureField); }

        public void Clear()
        {
            foreach (SignatureField field in m_tx.FramesOf<SignatureField>())
                m_tx.RemoveFrame(field);
        }

        public IEnumerator GetEnumerator() { return m_tx.FramesOf<SignatureField>().GetEnumerator(); }

        void ICollection.CopyTo(System.Array array, int index) { ((ICollection)m_tx.FramesOf<SignatureField>()).CopyTo(array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }
}
