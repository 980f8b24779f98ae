using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObteZoClasses = NorvoZo;
using Image = System.Drawing.Image;

namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;
    
    /// <summary>
    /// Signature field adapter, <seealso cref="FrameBaseAdapter"/>
    /// </summary>
    [Obfuscation(Exclude = true)]
    class SignatureFieldAdapter : FrameBaseAdapter<ObteZoClasses.SignatureField>
    {
        /// <summary>
        /// Creates a new instance of the SignatureFieldAdapter class.
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="index"></param>
        public SignatureFieldAdapter(ObteZoClasses.SignatureField frame, int index = -1) : base(frame, index) { }

        /// <summary>
        /// Gets the image of the signature field.
        /// </summary>
        public SignatureImageAdapter Image
        {
            // A new image adapter is built on every read of this property.
            get => new SignatureImageAdapter(m_wrapped.Image);
        }

        /// <summary>
        /// Sets the image of the signature field.
        /// </summary>
        /// <param name="imageDataB64">Base64 string containing image data.</param>
        public void SetImage(string imageDataB64)
        {
            byte[] imageBytes;

            try
            {
                // Decode errors are rethrown as one generic message, and the original exception is
                // not kept.
                imageBytes = Convert.FromBase64String(imageDataB64);
            }
            catch
            {
                throw new Exception("SignatureFieldAdapter.SetImage(): Invalid Base64 string.");
            }

            // The stream is read-only with a visible buffer; it is disposed after SignatureImage
            // is built from it.
            using (MemoryStream muStream = new MemoryStream(imageBytes, 0, imageBytes.Length, false, true))
            {
                SignatureImage sigImage = new SignatureImage(muStream);
                m_wrapped.Image = sigImage;
            }
        }

        /// <summary>
        /// Gets or sets the data of the signer, who is signing the document.
        /// </summary>
        public object SignerData
        {
            get => SignatureFieldExtensions.Serialize(m_wrapped.SignerData);
            set 
            {
                // A value that is not a dictionary makes dictData null, and the next line then
                // throws.
                Dictionary<string, object> dictData = (value as Dictionary<string, object>);
                // A key that is present but null becomes an empty string; an absent key keeps the
                // current value. For example {name:null} clears only the name. A non-string value
                // throws InvalidCastException.
                string address = dictData.ContainsKey("address")    ? (string)dictData["address"]      ?? "" : m_wrapped.SignerData.Address;
                string contactInfo = dictData.ContainsKey("contactInfo") ? (string)dictData["contactInfo"]  ?? "" : m_wrapped.SignerData.ContactInfo;
                string name = dictData.ContainsKey("name")         ? (string)dictData["name"]         ?? "" : m_wrapped.SignerData.Name;
                string reason = dictData.ContainsKey("reason")       ? (string)dictData["reason"]       ?? "" : m_wrapped.SignerData.Reason;
                string title = dictData.ContainsKey("title")        ? (string)dictData["title"]        ?? "" : m_wrapped.SignerData.Title;

                // SignerData is replaced as a whole object because it is built from all five
                // fields in one constructor call.
                ObteZoClasses.SignerData newData = new ObteZoClasses.SignerData(name, title, address, contactInfo, reason);

                m_wrapped.SignerData = newData;
            }
        }

        /// <summary>
        /// Serializes this object to JSON-ready object.
        /// </summary>
        /// <returns>Dictionary containing serialized data from this object</returns>
        public override Dictionary<string, object> Serialize()
        {
            var ret = base.Serialize();

            ret["signerData"] = SignerData;
            // The image is serialised through its own adapter.
            ret["image"] = Image.Serialize();

            return ret;
        }
    }

    static class SignatureFieldExtensions
    {
        /// <summary>
        /// Projects the five signer fields into an anonymous object for JSON.
        /// </summary>
        public static object Serialize(this ObteZoClasses.SignerData signerData)
        {
            return new
            {
                signerData.Address,
                signerData.ContactInfo,
                signerData.Name,
                signerData.Reason,
                signerData.Title
            };
        }
    }
}
