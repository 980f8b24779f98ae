namespace NorvoZo.Web.Server.Process.Adapters {
    using ImageFormat = NorvoZo.Web.Server.ImageFormat;

    [System.Reflection.Obfuscation(Exclude = true)]
    internal class BarcodeControlAdapter : ObteZoClassAdapter<NorvoZo.Barcode.TXBarcodeControl> {


        /// <summary>
        /// Instance of <code>TXBarcodeControl</code> encapsulated by the adapter.
        /// </summary>
        public BarcodeControlAdapter(NorvoZo.Barcode.TXBarcodeControl barcode) : base(barcode) {
        }

        // - Properties --------------------------------------------------------------

        /// <summary>
        /// Additional text.
        /// </summary>
        /// <value>Additional text.</value>
        /// <remarks>Using <code>AdditionalText</code>, you can set additional text for specific barcode
        /// types such as GS1 or FIM.</remarks>
        public string AdditionalText { get { return m_wrapped.AdditionalText; } set {m_wrapped.AdditionalText = value;} }

        /// <summary>
        /// Barcode alignment.
        /// </summary>
        /// <value>Barcode alignment.</value>
        /// <remarks>Use this property to set the barcode alignment.</remarks>
        public  int Alignment { get { return (int)m_wrapped.Alignment; } set { m_wrapped.Alignment = (NorvoZo.Barcode.Alignment)value;} }

        /// <summary>
        /// Barcode angle.
        /// </summary>
        /// <value>Barcode angle.</value>
        /// <remarks>Use this property to set the barcode angle.</remarks>
        public int Angle { get { return m_wrapped.Angle; } set {m_wrapped.Angle = value;} }
        
        /// <summary>
        /// Returns or sets the barcode backcolor.
        /// </summary>
        public string BackColor {
            // Colors cross to the editor as HTML color strings in both directions.
            get { return HtmlColorTranslator.ToHtml(m_wrapped.BackColor); }
            set { m_wrapped.BackColor = HtmlColorTranslator.FromHtml(value); }
        }

        /// <summary>
        /// Barcode type.
        /// </summary>
        /// <value>Barcode type.</value>
        /// <remarks>Using the <code>BarcodeType</code> property, you can specify the barcode
        /// type. Please see {@see NorvoZo.Barcode.BarcodeType.BarcodeType} for a description of how the <code>BarcodeType</code> values can be used.
        /// </remarks>
        public int BarcodeType { get { return (int)m_wrapped.BarcodeType; } set { m_wrapped.BarcodeType = (NorvoZo.Barcode.BarcodeType)value; } }

        /// <summary>
        /// The barcode type settings contains barcode type specific settings such as checksum verification and format.
        /// </summary>
        /// <value>Instance of the TXBarcode.BarcodeTypeSettings class containing further settings.</value>
        /// <remarks>Each barcode type has specific settings such as the checksum verification or output format. 
        /// The <code>BarcodeTypeSettings</code> class collects all the barcode specific settings and allows
        /// you to adjust them. Please see <see cref="NorvoZo.Barcode.BarcodeTypeSettings"/> for more information.
        /// </remarks>
        public BarcodeTypeSettingsAdapter BarcodeTypeSettings { get { return new BarcodeTypeSettingsAdapter(m_wrapped.BarcodeTypeSettings); } }

        /// <summary>
        /// Returns or sets the barcode forecolor.
        /// </summary>
         public string ForeColor {
            get { return HtmlColorTranslator.ToHtml(m_wrapped.ForeColor); }
            set { m_wrapped.ForeColor = HtmlColorTranslator.FromHtml(value); }
        }

        /// <summary>
        /// Determines if the text is shown in the barcode.
        /// </summary>
        /// <value>True if the text is shown in the barcode, False if not.</value>
        /// <remarks>You can use <code>ShowText</code> to specify if the barcode text should be shown in
        /// the resulting barcode image.</remarks>
        public bool ShowText { get { return m_wrapped.ShowText; } set {m_wrapped.ShowText = value;} }

        /// <summary>
        /// Barcode text.
        /// </summary>
        /// <value>Barcode text.</value>
        /// <remarks>Use <code>Text</code> to get or set the barcode text which should be used by the barcode control to generate a barcode image.</remarks>
        public string Text {
            get { return m_wrapped.Text; }
            // Text is set through SetText rather than the property setter.
            set { m_wrapped.SetText(value); }
        }

        /// <summary>
        /// Text alignment.
        /// </summary>
        /// <value>Text alignment.</value>
        /// <remarks>Use <code>TextAlignment</code> to set the alignment for the barcode text regardless of the barcode rotation.</remarks>
        public int TextAlignment { get { return (int)m_wrapped.TextAlignment; } set {m_wrapped.TextAlignment = (NorvoZo.Barcode.TextAlignment)value;} }

        /// <summary>
        /// Specifies the length of the upper text.
        /// </summary>
        /// <value>Upper text length.</value>
        /// <remarks>You can use <code>UpperTextLength</code> to specify the length of the upper text
        /// for the POSTNET barcode type and others.</remarks>
        public int UpperTextLength { get { return m_wrapped.UpperTextLength; } set {m_wrapped.UpperTextLength = value;} }



        // - Methods -----------------------------------------------------------------

        /// <summary>
        /// Save the image of the Barcode to memory.
        /// </summary>
        /// <param name="nImageFormat">Format of the output image.</param>
        public string SaveImage(int nImageFormat) {
            // The integer is cast to TX ImageFormat and then mapped to the System.Drawing format.
            ImageFormat desiredFormat = (ImageFormat)nImageFormat;
            // return image as Base64 encoded string.
            byte[] nBinaryImage;

            // The image is written to memory so it can be returned as Base64 text.
            using(System.IO.MemoryStream ms = new System.IO.MemoryStream()) {
                m_wrapped.SaveImage(ms, desiredFormat.ToSystemDrawingImaging());
                nBinaryImage = ms.ToArray();
            }
            return System.Convert.ToBase64String(nBinaryImage);
        }
    }

    /// <summary>
    /// Conversion helpers between editor-side dictionaries and drawing or imaging types.
    /// </summary>
    internal static class Extensions {
        /// <summary>
        /// Only the seven listed formats map; anything else throws NotImplementedException.
        /// </summary>
        public static System.Drawing.Imaging.ImageFormat ToSystemDrawingImaging(this ImageFormat fmt) {
            switch(fmt) {
                case ImageFormat.Bmp: return System.Drawing.Imaging.ImageFormat.Bmp;
                case ImageFormat.Emf: return System.Drawing.Imaging.ImageFormat.Emf;
                case ImageFormat.Gif: return System.Drawing.Imaging.ImageFormat.Gif;
                case ImageFormat.Jpeg: return System.Drawing.Imaging.ImageFormat.Jpeg;
                case ImageFormat.Png: return System.Drawing.Imaging.ImageFormat.Png;
                case ImageFormat.Tiff: return System.Drawing.Imaging.ImageFormat.Tiff;
                case ImageFormat.Wmf: return System.Drawing.Imaging.ImageFormat.Wmf;
                default:
                    throw new System.NotImplementedException("Extension ImageFormat.ToSystemDrawingImaging(): Image format \"" + fmt.ToString() + "\" not yet considered.");
            }
        }

        /// <summary>
        /// Expects a dictionary with "width" and "height" holding boxed ints; missing keys throw
        /// ArgumentException.
        /// </summary>
        public static System.Drawing.Size ToSize(this System.Collections.Generic.Dictionary<string, object> dict) {
            int width = 0, height = 0;
            if(dict == null)                                                           { throw new System.ArgumentException("Extension Dictionary<string, object>.ToSize(): value is not a Dictionary.");                  }
            if(!dict.ContainsKey("width") || !dict.ContainsKey("height"))              { throw new System.ArgumentException("Extension Dictionary<string, object>.ToSize(): dictionary is not a size object.");             }

            
            // Cast failures are rethrown with the method name and original exception type in the
            // message.
            try {
                width  = (int)dict["width" ];
                height = (int)dict["height"];
            }
            catch(System.Exception exc) {
                throw new System.Exception(exc.GetType().Name + " in extension Dictionary<string, object>.ToSize(): " + exc.Message);
            }
            
            return new System.Drawing.Size(width, height);
        }


        /// <summary>
        /// Expects "x" and "y" keys holding boxed ints.
        /// </summary>
        public static System.Drawing.Point ToPoint(this System.Collections.Generic.Dictionary<string, object> dict) {
            int x = 0, y = 0;
            if(dict == null)                                        { throw new System.ArgumentException("Extension Dictionary<string, object>.ToPoint(): value is not a Dictionary.");                  }
            if(!dict.ContainsKey("x") || !dict.ContainsKey("y"))    { throw new System.ArgumentException("Extension Dictionary<string, object>.ToPoint(): dictionary is not a point.");                  }


            try {
                x = (int)dict["x"];
                y = (int)dict["y"];
            }
            catch(System.Exception exc) {
                throw new System.Exception(exc.GetType().Name + " in extension Dictionary<string, object>.ToPoint(): " + exc.Message);
            }

            return new System.Drawing.Point(x, y);
        }


        /// <summary>
        /// Returns distances in the fixed order left, top, right, bottom.
        /// </summary>
        public static int[] ToDistances(this System.Collections.Generic.Dictionary<string, object> dict)
        {
            if (dict == null) { throw new System.ArgumentException("Extension Dictionary<string, object>.ToDistances(): value is not a Dictionary."); }
            if (!dict.ContainsKey("left") || !dict.ContainsKey("top") ||
                !dict.ContainsKey("right") || !dict.ContainsKey("bottom")) { throw new System.ArgumentException("Extension Dictionary<string, object>.ToDistances(): dictionary does not contain text distances."); }

            try {
                return new int[] { (int)dict["left"], (int) dict["top"], (int) dict["right"], (int) dict["bottom"] };
            }
            catch(System.Exception exc) {
                throw new System.Exception(exc.GetType().Name + " in extension Dictionary<string, object>.ToDistances(): " + exc.Message);
            }
        }

        /// <summary>
        /// Reverses ToDistances; the array needs at least four entries, in that order.
        /// </summary>
        public static object ToDistancesObject(this int[] distances)
        {
            return new { left = distances[0], top = distances[1], right = distances[2], bottom = distances[3] };
        }

        /// <summary>
        /// True only when both sides have the same length and each position matches.
        /// </summary>
        public static bool SequenceEqual(this System.Reflection.ParameterInfo[] parameters, System.Collections.Generic.List<global::MemberInfoConverters.ParameterValue> other) {
            if(parameters.Length != other.Count)  { return false; }
            for(int i = 0; i < parameters.Length; i++) {
                if(!other[i].Equals(parameters[i])) { return false; }
            }
            return true;
        }
    }
}
