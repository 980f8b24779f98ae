/*
 * Adds selection form field members on top of FormFieldAdapter: empty width, drop-down arrow
 * visibility, the item list and the selected index. It also extends the base dictionary
 * serialization with three of these values. Each property reads or writes the wrapped field
 * directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [global::System.Reflection.Obfuscation(Exclude = true)]
    internal class SelectionFormFieldAdapter : FormFieldAdapter<SelectionFormField>
    {

        /// <summary>
        /// The index defaults to -1 and is passed on to the base adapter.
        /// </summary>
        public SelectionFormFieldAdapter(SelectionFormField field, int index = -1)
            : base(field, index)
        {

        }



        public int EmptyWidth
        {
            get { return m_wrapped.EmptyWidth; }
            set { m_wrapped.EmptyWidth = value; }
        }

        public bool IsDropDownArrowVisible
        {
            get { return m_wrapped.IsDropDownArrowVisible; }
            set { m_wrapped.IsDropDownArrowVisible = value; }
        }

        public object Items
        {
            get { return m_wrapped.Items; }
            // The value must be an object[] whose elements are all strings. Any other array type
            // or element type throws InvalidCastException before the items are replaced.
            set { m_wrapped.Items = ((object[])value).Cast<string>().ToArray(); }
        }

        public int SelectedIndex
        {
            get { return m_wrapped.SelectedIndex; }
            set { m_wrapped.SelectedIndex = value; }
        }



        public override Dictionary<string, object> Serialize()
        {
            // The base dictionary is extended in place. Existing keys of the same name would be
            // overwritten, and Items is not included.
            var dictRet = base.Serialize();

            dictRet["emptyWidth"] = this.EmptyWidth;
            dictRet["isDropDownArrowVisible"] = this.IsDropDownArrowVisible;
            dictRet["selectedIndex"] = this.SelectedIndex;

            return dictRet;
        }
    }
}
