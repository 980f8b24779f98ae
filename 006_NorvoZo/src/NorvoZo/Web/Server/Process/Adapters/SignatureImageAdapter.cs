/*
 * Exposes a signature image's export compression quality and maximum resolution as read-write
 * ints, and serializes both under camel-case keys.
 */
namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Collections.Generic;
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    internal class SignatureImageAdapter : ObteZoClassAdapter<SignatureImage>
    {
        public SignatureImageAdapter(SignatureImage image) : base(image) { }

        public int ExportCompressionQuality
        {
            get { return m_wrapped.ExportCompressionQuality; }
            set { m_wrapped.ExportCompressionQuality = value; }
        }

        public int ExportMaxResolution
        {
            get { return m_wrapped.ExportMaxResolution; }
            set { m_wrapped.ExportMaxResolution = value; }
        }

        public override Dictionary<string, object> Serialize()
        {
            // When no image is wrapped, Serialize returns null instead of a dictionary, so callers
            // of Serialize must handle a null result.
            if (m_wrapped == null)
                return null;

            return new Dictionary<string, object>
            {
                { "exportMaxResolution", ExportMaxResolution },
                { "exportCompressionQuality", ExportCompressionQuality }
            };
        }
    }
}
