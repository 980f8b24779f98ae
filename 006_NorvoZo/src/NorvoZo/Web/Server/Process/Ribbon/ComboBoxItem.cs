/*
 * Combo box entry that pairs display text with a value. With one argument, the value copies the
 * text, and the parameterless form uses an empty string for both.
 */
using System;
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Ribbon
{
    [Obfuscation(Exclude = true)]
    class ComboBoxItem
    {
        private String _Text;
        private String _Value;

        public ComboBoxItem(String text, String value)
        {
            Text = text;
            Value = value;
        }

        public ComboBoxItem(String text)
            : this(text, text)
        { }

        public ComboBoxItem()
            : this("")
        { }

		public String Text
		{
			get { return _Text; }
			set { _Text = value; }
		}

		public String Value
		{
			get { return _Value; }
			set { _Value = value; }
		}
    }
}
