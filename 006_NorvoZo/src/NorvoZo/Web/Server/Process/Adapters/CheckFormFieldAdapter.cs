namespace NorvoZo.Web.Server.Process.Adapters {

    [System.Reflection.Obfuscation(Exclude = true)]
    internal class CheckFormFieldAdapter : FormFieldAdapter<CheckFormField> {
        /// <summary>
        /// The index defaults to -1 when the field was not reached through a collection position.
        /// </summary>
        public CheckFormFieldAdapter(CheckFormField field, int index = -1) : base(field, index) {}

        /// <summary>
        /// Returns or sets the unchecked character of a CheckFormField.
        /// </summary>
        /// <remarks>
        /// Use <code>UncheckedCharacter</code> to enumerate or set the unchecked
        /// character property of the CheckFormField.
        /// </remarks>
        /// <returns>The unchecked character.</returns>
        public string UncheckedCharacter {
            // Any exception while reading becomes null, so the editor gets no value instead of an
            // error.
            get { 
                try { 
                    char result = m_wrapped.UncheckedCharacter;
                    return result.ToString();
                } catch { return null; }
            }
            // Only the first character is stored; a null or empty string throws.
            set { m_wrapped.UncheckedCharacter = value[0]; }
        }

        /// <summary>
        /// Returns or sets the checked state of a CheckFormField.
        /// </summary>
        /// <remarks>
        /// Use <code>Checked</code> to enumerate or set the checked
        /// state of the CheckFormField.
        /// </remarks>
        /// <returns>True if checked, False if not.</returns>
        public bool Checked {
            // A failed read is reported as unchecked.
            get {
                try {
                    return m_wrapped.Checked;
                } catch { return false; }
            }
            set { m_wrapped.Checked = value; }
        }

        /// <summary>
        /// Returns or sets the checked character of a CheckFormField.
        /// </summary>
        /// <remarks>
        /// Use <code>CheckedCharacter</code> to enumerate or set the checked
        /// character of the CheckFormField.
        /// </remarks>
        /// <returns>The checked character.</returns>
        public string CheckedCharacter {
            get { 
                try { 
                    char result = m_wrapped.CheckedCharacter;
                    return result.ToString();
                } catch { return null; }
            }
            set { m_wrapped.CheckedCharacter = value[0]; }
        }

        public override System.Collections.Generic.Dictionary<string, object> Serialize() {
            System.Collections.Generic.Dictionary<string, object> dict = base.Serialize();
            // The checked state is added on top of the base form field data.
            dict["checked"] = this.Checked;
            return dict;
        }
    }
}
