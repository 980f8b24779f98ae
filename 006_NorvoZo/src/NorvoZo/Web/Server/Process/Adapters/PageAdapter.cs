namespace NorvoZo.Web.Server.Process.Adapters {

    [System.Reflection.Obfuscation(Exclude = true)]
    internal class PageAdapter : ObteZoClassAdapter<Page> {
        /// <summary>
        /// The index defaults to -1 when the page was not reached through a collection position.
        /// </summary>
        public PageAdapter(Page   page, int   index = -1) : base(page, index) {}

        /// <summary>
        ///  Rectangle representing the physical measures of the Page inside the ServerObteZo.
        /// </summary>
        public object Bounds {
            get { return m_wrapped.Bounds.Serialize(); }
        }

        /// <summary>
        /// Footer of the Page.
        /// </summary>
        public HeaderFooterAdapter Footer {
            get { return m_wrapped.Footer == null ? null : new HeaderFooterAdapter(m_wrapped.Footer); }
        }

        /// <summary>
        /// Header of the Page.
        /// </summary>
        public HeaderFooterAdapter Header {
            get { return m_wrapped.Header == null ? null : new HeaderFooterAdapter(m_wrapped.Header); }
        }

        /// <summary>
        /// Returns the length of the page in the flow of the document.
        /// </summary>
        public int Length {
            get { return m_wrapped.Length; }
        }

        /// <summary>
        /// Number of the page in the document
        /// </summary>
        public int Number {
            get { return m_wrapped.Number; }
        }

        /// <summary>
        /// Number of the page within the section.
        /// </summary>
        public int NumberInSection {
            get { return m_wrapped.NumberInSection; }
        }

        /// <summary>
        /// Section index of the page.
        /// </summary>
        public int Section {
            get { return m_wrapped.Section; }
        }

        /// <summary>
        /// Start of the page in the flow of the document.
        /// </summary>
        public int Start {
            get { return m_wrapped.Start; }
        }

        /// <summary>
        /// Rectangle representing the text area of the Page
        /// </summary>
        public object TextBounds {
            get { return m_wrapped.TextBounds.Serialize(); }
        }

        /// <summary>
        /// Selects the page.
        /// </summary>
        public void Select() {
            m_wrapped.Select();
        }

        /// <summary>
        /// Returns an image of the processed page.
        /// </summary>
        /// <param name="nImageFormat">Format of the output image. See <see cref="NorvoZo.ImageFormat"/> for more information.</param>
        /// <param name="zoomFactor">Zoom factor of the image in percent, where 1% is the minimum and 1000% is the maximum.</param>
        /// <param name="pageContents">Selects the contents that should be rendered.</param>
        public string GetImage(int nImageFormat, int zoomFactor, int pageContents) {
            // The zoom factor and content flags are passed through unchecked; the wrapped page
            // validates them.
            System.Drawing.Bitmap imgReturn = m_wrapped.GetImage(zoomFactor, (NorvoZo.Page.PageContent)pageContents);
            // The integer is cast straight to the enum, so a value outside ImageFormat fails later
            // in ToSystemDrawingImaging.
            NorvoZo.Web.Server.ImageFormat enuFormat = (NorvoZo.Web.Server.ImageFormat)nImageFormat;
            // return image as Base64 encoded string.
            byte[] nBinaryImage;
            // The image is encoded into memory so it can be returned as text to the browser
            // editor.
            using(imgReturn)
            using(System.IO.MemoryStream ms = new System.IO.MemoryStream()) {
                imgReturn.Save(ms, enuFormat.ToSystemDrawingImaging());
                nBinaryImage = ms.ToArray();
            }
            // Base64 keeps the binary image intact inside a plain string result.
            return System.Convert.ToBase64String(nBinaryImage);
        }

        /// <summary>
        /// Identity is derived from page position, not the object, so a re-fetched adapter for the
        /// same page hashes equally. Example: page 3, second in section 1 gives 7*3 + 11*2 + 13*1 =
        /// 56.
        /// </summary>
        public override int GetHashCode() {
            return 7 * m_wrapped.Number + 11 * m_wrapped.NumberInSection + 13 * m_wrapped.Section;
        }
    }


    [System.Reflection.Obfuscation(Exclude = true)]
    internal class PageCollectionAdapter : CollectionAdapter<PageCollection, Page> {
        public PageCollectionAdapter(PageCollection pages) : base(pages) {}

        /// <summary>
        /// Returns an adapter to the page at the current caret position.
        /// </summary>
        public PageAdapter GetItem() {
            // The page at the current caret position is wrapped without an index, so it carries
            // -1.
            return new PageAdapter(m_wrapped.GetItem());
        }

        /// <summary>
        /// Returns an adapter to the page at the specified text position.
        /// </summary>
        public PageAdapter GetItem(int textPosition) {
            return new PageAdapter(m_wrapped.GetItem(textPosition));
        }

        /// <summary>
        /// Keeps the collection position so later lookups can use it.
        /// </summary>
        protected override ObteZoClassAdapter Adapt(Page item, int index) {
            return new PageAdapter(item, index);
        }
    }

}
