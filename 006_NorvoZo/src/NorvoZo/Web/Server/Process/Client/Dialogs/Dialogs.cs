namespace NorvoZo.Web.Server.Process.Client.Dialogs {
    /// <summary>
    /// Specifies the type of FormField of the selected input position.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum FormFieldType {
        /// <summary>
        /// The type of the FormField is unknown.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// The selected input position is a text input FormField.
        /// </summary>
        TextFormField = 0,
        /// <summary>
        /// The selected input position is a check box input FormField.
        /// </summary>
        CheckFormField = 1,
        /// <summary>
        /// The selected input position is a selection input FormField.
        /// </summary>
        SelectionFormField = 2,
        /// <summary>
        /// The selected input position is a date input FormField.
        /// </summary>
        DateFormField = 3
    }

    /// <summary>
    /// Specifies the type of a PermissionsAddUserDialogCommand.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum PermissionsAddUserDialogCommand {
        /// <summary>
        /// Notify the dialog that the AddButton has been clicked.
        /// </summary>
        AddButtonClicked = 1,
        /// <summary>
        /// Notify the dialog that the DeleteButton has been clicked.
        /// </summary>
        DeleteButtonClicked = 2,
        /// <summary>
        /// Notify the dialog that the UserName textbox's text changed.
        /// </summary>
        UserNameChanged = 3,
        /// <summary>
        /// Notify the dialog that the registered-user ListBox's selected index changed.
        /// </summary>
        SelectedIndexChanged = 4,
        /// <summary>
        /// Tooltip notification.
        /// </summary>
        RegisteredUserSelected = 5
    }

    /// <summary>
    /// Specifies the type of a ThesaurusDialogCommand.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum ThesaurusDialogCommand {
        /// <summary>
        /// Notify the dialog that the back button has been clicked.
        /// </summary>
        Back = 1,
        /// <summary>
        /// Notify the dialog that the find-synonym textbox's text has been changed.
        /// </summary>
        FindSynonymTextChanged = 2,
        /// <summary>
        /// Notify the dialog that the active language has been changed.
        /// </summary>
        LanguageChanged = 3,
        /// <summary>
        /// Notify the dialog that the selected node in the TreeView has changed.
        /// </summary>
        SelectedNodeChanged = 4
    }
}
