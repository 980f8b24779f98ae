using System.Collections.Generic;
using System.Linq;
using ObteZoClasses = NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;
    /// <summary>
    /// Page number field adapter
    /// </summary>
    [Obfuscation(Exclude = true)]
    class PageNumberFieldAdapter : FieldAdapter<ObteZoClasses.PageNumberField>
    {
        /// <summary>
        /// Creates a new instance of the PageNumberFieldAdapter class.
        /// </summary>
        /// <param name="field"></param>
        /// <param name="index"></param>
        public PageNumberFieldAdapter(ObteZoClasses.PageNumberField field, int index = -1) : base(field, index) { }

        /// <summary>
        /// Gets or sets the number format 
        /// </summary>
        public int NumberFormat
        {
            // Page-number field adapter: the int is cast to NumberFormat without validation.
            get => (int)m_wrapped.NumberFormat;
            set => m_wrapped.NumberFormat = (ObteZoClasses.NumberFormat)value;
        }

        /// <summary>
        /// Gets or sets a value that controls whether the number of pages is displayed.
        /// </summary>
        public bool ShowNumberOfPages
        {
            get => m_wrapped.ShowNumberOfPages;
            set => m_wrapped.ShowNumberOfPages = value;
        }

        /// <summary>
        /// Gets or sets the start number of the page number field.
        /// </summary>
        public int StartNumber
        {
            get => m_wrapped.StartNumber;
            set => m_wrapped.StartNumber = value;
        }

        /// <summary>
        /// Serializes this object to JSON-ready object.
        /// </summary>
        /// <returns>Dictionary containing serialized data from this object</returns>
        public override Dictionary<string, object> Serialize()
        {
            // The base field data comes first, and the page-number keys are then added on top of
            // it.
            var ret = base.Serialize();

            ret["numberFormat"] = NumberFormat;
            ret["showNumberOfPages"] = ShowNumberOfPages;
            ret["startNumber"] = StartNumber;

            return ret;
        }
    }
}
