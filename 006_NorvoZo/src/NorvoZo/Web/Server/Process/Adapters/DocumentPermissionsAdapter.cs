namespace NorvoZo.Web.Server.Process.Adapters {

    [System.Reflection.Obfuscation(Exclude = true)]
    internal class DocumentPermissionsAdapter : ObteZoClassAdapter<DocumentPermissions> {
        /// <summary>
        /// Every property reads or writes the wrapped permissions object directly.
        /// </summary>
        public DocumentPermissionsAdapter(DocumentPermissions permissions) : base(permissions) {}

        /// <summary>
        /// Copying is allowed if set to True, otherwise False.
        /// </summary>
        /// <remarks>
        /// If <code>AllowCopy</code> is <code>true</code>, the user can copy the complete document to the
        /// clipboard, otherwise the operation will fail with a corresponding exception.
        /// </remarks>
        public bool AllowCopy { get { return m_wrapped.AllowCopy; } set { m_wrapped.AllowCopy = value; } }


        /// <summary>
        /// Editing document form fields is allowed if set to True, otherwise not allowed.
        /// </summary>
        /// <remarks>
        /// If <code>AllowEditingFormFields</code> is <code>true</code>, the user can modify the values of the
        /// document form <code>FormFields</code>. Please keep in mind that this property can be overruled
        /// by each form field individually.
        /// </remarks>
        public bool AllowEditingFormFields { get { return m_wrapped.AllowEditingFormFields; } set { m_wrapped.AllowEditingFormFields = value; } }



        /// <summary>
        /// Formatting the document content is allowed if set to True, otherwise not allowed.
        /// </summary>
        /// <remarks>
        /// If <code>AllowFormatting</code> is <code>true</code>, the user can execute formatting functions,
        /// otherwise the functions will fail with a corresponding exception.
        /// </remarks>
        public bool AllowFormatting { get { return m_wrapped.AllowFormatting; } set { m_wrapped.AllowFormatting = value; } }


        /// <summary>
        /// Formatting the document styles is allowed if set to True, otherwise not allowed.
        /// </summary>
        /// <remarks>
        /// If <code>AllowFormattingStyles</code> is <code>true</code>, the user can use styles,
        /// otherwise the operation will fail with a corresponding exception.
        /// </remarks>
        public bool AllowFormattingStyles {
            get { return m_wrapped.AllowFormattingStyles; }
            // Turning this off makes style operations fail with an exception.
            set { m_wrapped.AllowFormattingStyles = value; }
        }

        /// <summary>
        /// Printing the document is allowed if set to True, otherwise not allowed.
        /// </summary>
        /// <remarks>
        /// If <code>AllowPrinting</code> is <code>true</code>, the user can open the print dialog and print
        /// the document, otherwise the operation will fail with a corresponding exception.
        /// </remarks>
        public bool AllowPrinting { get { return m_wrapped.AllowPrinting; } set { m_wrapped.AllowPrinting = value; } }


        /// <summary>
        /// Whether the document is read-only or editable.
        /// </summary>
        public bool ReadOnly { get { return m_wrapped.ReadOnly; } set { m_wrapped.ReadOnly = value; } }
    }
}
