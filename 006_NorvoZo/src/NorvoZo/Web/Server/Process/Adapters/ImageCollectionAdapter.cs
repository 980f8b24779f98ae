/*
 * Adapts an ImageCollection. Each Add method first converts its enum and location arguments. It
 * then passes AddImage the base64 data and a lambda that calls one of the collection's Add
 * overloads. AddImage decodes the data, builds the Image from a stream and returns an
 * ImageAdapter, or null when the collection refuses it. Lookups wrap found images and return null
 * when none is found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using static NorvoZo.Web.Server.Process.Extensions;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class ImageCollectionAdapter : FrameBaseCollectionAdapter<ImageCollection, Image>
    {
        public ImageCollectionAdapter(ImageCollection collection)
            : base(collection)
        {
        }

        public ImageAdapter AddInline(string imageDataB64, int textPosition)
        {
            // -1 is the lowest accepted position; -2 throws before any decoding.
            if (textPosition < -1)
                throw new ArgumentException("Value must be >= -1.", "textPosition");

            return AddImage(imageDataB64, (img) => m_wrapped.Add(img, textPosition));
        }

        public ImageAdapter AddAnchored(string imageDataB64, int nHorizontalAlignment, 
            int textPosition, int nInsertionMode)
        {
            var horizontalAlignment = (HorizontalAlignment)nHorizontalAlignment;
            var insertionMode = (ImageInsertionMode)nInsertionMode;

            return AddImage(imageDataB64,
                (img) => m_wrapped.Add(img, horizontalAlignment, textPosition, insertionMode));
        }

        public ImageAdapter AddAnchoredAtLocation(string imageDataB64, Dictionary<string, object> dictLocation,
            int textPosition, int nInsertionMode)
        {
            var insertionMode = (ImageInsertionMode)nInsertionMode;
            // Location conversion happens before the image data is decoded.
            var location = dictLocation.ToPoint();

            return AddImage(imageDataB64,
                (img) => m_wrapped.Add(img, location, textPosition, insertionMode));
        }

        public ImageAdapter AddAtFixedPositionOnPage(string imageDataB64, 
            int pageNumber, Dictionary<string, object> dictLocation, int nInsertionMode)
        {
            var insertionMode = (ImageInsertionMode)nInsertionMode;
            var location = dictLocation.ToPoint();

            return AddImage(imageDataB64,
                (img) => m_wrapped.Add(img, pageNumber, location, insertionMode));
        }

        public ImageAdapter AddAtFixedPositionInDocument(string imageDataB64, 
            Dictionary<string, object> dictLocation, int nInsertionMode)
        {
            var insertionMode = (ImageInsertionMode)nInsertionMode;
            var location = dictLocation.ToPoint();

            return AddImage(imageDataB64,
                (img) => m_wrapped.Add(img, location, insertionMode));
        }

        public ImageAdapter GetItem()
        {
            var itm = m_wrapped.GetItem();

            if (itm == null)
                return null;

            return new ImageAdapter(itm);
        }

        public ImageAdapter GetItem(int id)
        {
            var itm = m_wrapped.GetItem(id);

            if (itm == null)
                return null;

            return new ImageAdapter(itm);
        }

        public ImageAdapter GetItem(string name)
        {
            var itm = m_wrapped.GetItem(name);

            if (itm == null)
                return null;

            return new ImageAdapter(itm);
        }

        public bool Remove(int hashcode, int index)
        {
            var adapter = GetAdapterByHashcode(hashcode, index);
            var imageAdapter = adapter.Wrapped as Image;

            // The handle is unwrapped with as, so a non-image reaches the collection's Remove as
            // null.
            return m_wrapped.Remove(imageAdapter);
        }

        /// <summary>
        /// Unlike the lookup methods, Adapt keeps the item's index.
        /// </summary>
        protected override ObteZoClassAdapter Adapt(Image item, int index)
        {
            if (item == null)
                return null;

            return new ImageAdapter(item, index);
        }

        private static ImageAdapter AddImage(string potentialB64, Func<Image, bool> resultSelector)
        {
            byte[] doc;

            //check if valid base 64
            try
            {
                // A null or malformed string, such as "abc", makes FromBase64String throw.
                doc = Convert.FromBase64String(potentialB64);
            }
            catch
            {
                // Any decoding error is replaced by a plain Exception with this message, and the
                // original exception is dropped.
                throw new Exception("Invalid Base64 string.");
            }

            // The stream is read-only but exposes its buffer. It is disposed as soon as
            // resultSelector returns, so building the Image and adding it both happen while the
            // stream is open.
            using (var imageStream = new MemoryStream(doc, 0, doc.Length, false, true))
            {
                var img = new Image(imageStream);
                // The ImageAdapter is built with the default index.
                return resultSelector(img) ? new ImageAdapter(img) : null;
            }
        }
    }
}
