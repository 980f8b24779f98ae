/*
 * Describes one combo box choice as display Text, submitted Value and a Hidden flag. The
 * one-argument constructor reuses the text as the value, and the parameterless one uses an empty
 * string for both.
 */
namespace NorvoZo.Web.Server.Process
{
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class ComboBoxItem
    {
        string _text;
        string _value;
        bool _hidden;

        public ComboBoxItem(string text, string value)
        {
            Text = text;
            Value = value;

            Hidden = false;
        }

        public ComboBoxItem(string text) : this(text, text)
        {}

        public ComboBoxItem() : this("")
        {}

        public string Text { get => _text; set => _text = value; }

        public string Value { get => _value; set => _value = value; }

        public bool Hidden { get => _hidden; set => _hidden = value; }

        /// <summary>
        /// Two items are equal when both Text and Value match; Hidden is ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            var comboBoxItem = obj as ComboBoxItem;

            if (comboBoxItem == null)
                return false;

            return this.Text == comboBoxItem.Text && this.Value == comboBoxItem.Value;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
