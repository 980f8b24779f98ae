/*
 * Adds and finds signature fields for the web process. Every Add method follows one pattern. It
 * converts the client's values: a size dictionary via ToSize, a location via ToPoint, and ints
 * cast to alignment and insertion mode. It builds a SignatureField with the same fixed last two
 * arguments and passes it to the matching Add overload of the wrapped collection. It returns a
 * SignatureFieldAdapter only when that call returns true, otherwise null. The GetItem overloads
 * wrap a lookup result or pass null on. Remove finds the field through GetAdapterByHashcode.
 */
namespace NorvoZo.Web.Server.Process.Adapters
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    internal class SignatureFieldCollectionAdapter : FrameBaseCollectionAdapter<SignatureFieldCollection, SignatureField>
    {
        public SignatureFieldCollectionAdapter(SignatureFieldCollection signatureFields) : base(signatureFields) { }

        public SignatureFieldAdapter AddInline(object oSize, int textPosition)
        {
            // Only AddInline checks its position. The value -1 is allowed; anything below it
            // throws ArgumentException before a field is created.
            if (textPosition < -1)
                throw new ArgumentException("Value must be >= -1.", "textPosition");
            
            // oSize must be a Dictionary<string, object>; any other type throws
            // InvalidCastException before ToSize runs. The same holds in every Add method that
            // takes oSize.
            SignatureField sig = new SignatureField(((Dictionary<string, object>)oSize).ToSize(), "", 0);
            if (!m_wrapped.Add(sig, textPosition))
                return null;

            return new SignatureFieldAdapter(sig);
        }

        public SignatureFieldAdapter AddAnchored(object oSize, int nHorizontalAlignment, int textPosition, int nInsertionMode)
        {
            // Both ints are cast to enums without a range check.
            HorizontalAlignment ha = (HorizontalAlignment)nHorizontalAlignment;
            FrameInsertionMode fim = (FrameInsertionMode)nInsertionMode;

            SignatureField sig = new SignatureField(((Dictionary<string, object>)oSize).ToSize(), "", 0);
            if (!m_wrapped.Add(sig, ha, textPosition, fim))
                return null;

            return new SignatureFieldAdapter(sig);
        }

        public SignatureFieldAdapter AddAnchoredAtLocation(object oSize, Dictionary<string, object> dictLocation, int textPosition, int nInsertionMode)
        {
            FrameInsertionMode fim = (FrameInsertionMode)nInsertionMode;
            // The location dictionary is converted with ToPoint, the same way as in the two
            // fixed-position methods below.
            System.Drawing.Point point = dictLocation.ToPoint();

            SignatureField sig = new SignatureField(((Dictionary<string, object>)oSize).ToSize(), "", 0);
            if (!m_wrapped.Add(sig, point, textPosition, fim))
                return null;

            return new SignatureFieldAdapter(sig);
        }

        public SignatureFieldAdapter AddAtFixedPositionOnPage(object oSize, int pageNumber, Dictionary<string, object> dictLocation, int nInsertionMode)
        {
            FrameInsertionMode fim = (FrameInsertionMode)nInsertionMode;
            System.Drawing.Point point = dictLocation.ToPoint();

            SignatureField sig = new SignatureField(((Dictionary<string, object>)oSize).ToSize(), "", 0);
            // Here the page number is passed together with the point, while
            // AddAtFixedPositionInDocument passes the point alone.
            if (!m_wrapped.Add(sig, pageNumber, point, fim))
                return null;

            return new SignatureFieldAdapter(sig);
        }
    
        public SignatureFieldAdapter AddAtFixedPositionInDocument(object oSize, Dictionary<string, object> dictLocation, int nInsertionMode)
        {
            FrameInsertionMode fim = (FrameInsertionMode)nInsertionMode;
            System.Drawing.Point point = dictLocation.ToPoint();

            SignatureField sig = new SignatureField(((Dictionary<string, object>)oSize).ToSize(), "", 0);
            if (!m_wrapped.Add(sig, point, fim))
                return null;

            return new SignatureFieldAdapter(sig);
        }

        public SignatureFieldAdapter AddWithMouse(int nInsertionMode)
        {
            FrameInsertionMode fim = (FrameInsertionMode)nInsertionMode;

            // No size comes from the client here, so the field is created with a fixed 2345 by
            // 2345 size.
            SignatureField sig = new SignatureField(new Size { Width = 2345, Height = 2345 }, "", 0);
            if (!m_wrapped.Add(sig, fim))
                return null;

            return new SignatureFieldAdapter(sig);
        }

        public SignatureFieldAdapter GetItem()
        {
            SignatureField field = m_wrapped.GetItem();
            return field == null ? null : new SignatureFieldAdapter(field);
        }

        public SignatureFieldAdapter GetItem(int id)
        {
            SignatureField field = m_wrapped.GetItem(id);
            return field == null ? null : new SignatureFieldAdapter(field);
        }

        public SignatureFieldAdapter GetItem(string name)
        {
            SignatureField field = m_wrapped.GetItem(name);
            return field == null ? null : new SignatureFieldAdapter(field);
        }

        public bool Remove(int hashcode, int index)
        {
            // The hash code and index pick an adapter handed out earlier. Its Wrapped object is
            // cast with as, so an object that is not a SignatureField reaches Remove as null.
            ObteZoClassAdapter concurrency = GetAdapterByHashcode(hashcode, index);

            SignatureField element = concurrency.Wrapped as SignatureField;
            return m_wrapped.Remove(element);
        }

        protected override ObteZoClassAdapter Adapt(SignatureField item, int index = -1)
        {
            // Null items map to null rather than to an adapter.
            return item == null ? null : new SignatureFieldAdapter(item, index);
        }
    }
}
