/*
 * Holds the message texts used in exceptions and a save-as caption. They come either from built-in
 * English defaults or from a server-supplied JSON string. LocalizedStrings parses the JSON, takes
 * its "Strings" object and passes that dictionary to ExceptionMessages, whose second constructor
 * copies one key into each property. IsDefault tells whether the built-in texts are in use. Every
 * property is assigned only in the constructors, so an instance does not change after it is
 * created.
 */
using System.Collections.Generic;
using System.Web;

namespace Internal
{
    /// <summary>
    /// Twelve string properties, each backed by a private field and written only through a private
    /// setter.
    /// </summary>
    internal class ExceptionMessages
    {
        /// <summary>
        /// Built-in English texts, used when no server strings are supplied.
        /// </summary>
        public ExceptionMessages()
        {
            this.UserCreatedSelection = "Can not call this method on a user created Selection object.";
            this.UnknownFileType = "Unknown file type.";
            this.ServerNotReady = "Server not ready.";
            this.UnknownDialogType = "Unknown dialog type or category.";
            this.SaveCommandNullOrEmpty = "Save command returned null or an empty array.";
            this.SaveCommandUnknownError = "Could not save for unknown reason.";
            // Ends in two CRLF pairs, so any text appended after it begins after a blank line.
            this.SaveCommandExceptionMessage = "The following exception occured while saving the document:\r\n\r\n";
            this.SelectionCommandNullOrEmpty = "Selection command returned null or an empty array.";
            this.SelectionCommandUnknownError = "Could not execute Selection command for unknown reason.";
            this.CommandResponseNullOrEmpty = "Command response contains null or an empty array.";
            this.CommandResponseUnknownError = "Could not execute command for unknown reason.";
            this.SaveAsCaption = "Save as...";
        }
        /// <summary>
        /// Each property is read from dict under a fixed key and cast to string, in order. A
        /// missing key throws at that key, and the empty catch leaves that property and every later
        /// one null while earlier ones keep their values. For example, if only
        /// WEBCONTROL_EXC_SERVER_NOT_READY is absent, UserCreatedSelection and UnknownFileType are
        /// set and the other ten stay null. A null dict leaves all twelve null.
        /// </summary>
        public ExceptionMessages(Dictionary<string, object> dict)
        {
            try
            {
                this.UserCreatedSelection = (string)dict["WEBCONTROL_EXC_USER_CREATED_SELECTION"];
                this.UnknownFileType = (string)dict["WEBCONTROL_EXC_UNKNOWN_FILE_TYPE"];
                this.ServerNotReady = (string)dict["WEBCONTROL_EXC_SERVER_NOT_READY"];
                this.UnknownDialogType = (string)dict["WEBCONTROL_EXC_UNKNOWN_DLG_TYPE"];
                this.SaveCommandNullOrEmpty = (string)dict["WEBCONTROL_EXC_SAVE_COMMAND_NULL_OR_EMPTY"];
                this.SaveCommandUnknownError = (string)dict["WEBCONTROL_EXC_SAVE_COMMAND_UNKNOWN_ERROR"];
                this.SaveCommandExceptionMessage = (string)dict["WEBCONTROL_EXC_SAVE_COMMAND_EXCEPTION_MSG"];
                this.SelectionCommandNullOrEmpty = (string)dict["WEBCONTROL_EXC_SEL_COMMAND_NULL_OR_EMPTY"];
                this.SelectionCommandUnknownError = (string)dict["WEBCONTROL_EXC_SEL_COMMAND_UNKNOWN_ERROR"];
                this.CommandResponseNullOrEmpty = (string)dict["WEBCONTROL_EXC_COMMAND_RESPONSE_NULL_OR_EMPTY"];
                this.CommandResponseUnknownError = (string)dict["WEBCONTROL_EXC_COMMAND_RESPONSE_UNKNOWN_ERROR"];
                this.SaveAsCaption = (string)dict["WEBCONTROL_MSG_BOX_CAPTION_SAVE_AS"];
            }
            catch { }
        }
        private string userCreatedSelection;
        public string UserCreatedSelection
        {
            get { return userCreatedSelection;}
            private set { userCreatedSelection = value; }
        }
        private string unknownFileType;
        public string UnknownFileType
        {
            get { return unknownFileType; }
            private set { unknownFileType = value; }
        }
        private string serverNotReady;
        public string ServerNotReady
        {
            get { return serverNotReady; }
            private set { serverNotReady = value; }
        }
        private string unknownDialogType;
        public string UnknownDialogType
        {
            get { return unknownDialogType; }
            private set { unknownDialogType = value; }
        }
        private string saveCommandNullOrEmpty;
        public string SaveCommandNullOrEmpty
        {
            get { return saveCommandNullOrEmpty; }
            private set { saveCommandNullOrEmpty = value; }
        }
        private string saveCommandUnknownError;
        public string SaveCommandUnknownError
        {
            get { return saveCommandUnknownError; }
            private set { saveCommandUnknownError = value; }
        }
        private string saveCommandExceptionMessage;
        public string SaveCommandExceptionMessage
        {
            get { return saveCommandExceptionMessage; }
            private set { saveCommandExceptionMessage = value; }
        }
        private string selectionCommandNullOrEmpty;
        public string SelectionCommandNullOrEmpty
        {
            get { return selectionCommandNullOrEmpty; }
            private set { selectionCommandNullOrEmpty = value; }
        }
        private string selectionCommandUnknownError;
        public string SelectionCommandUnknownError
        {
            get { return selectionCommandUnknownError; }
            private set { selectionCommandUnknownError = value; }
        }
        private string commandResponseNullOrEmpty;
        public string CommandResponseNullOrEmpty
        {
            get { return commandResponseNullOrEmpty; }
            private set { commandResponseNullOrEmpty = value; }
        }
        private string commandResponseUnknownError;
        public string CommandResponseUnknownError
        {
            get { return commandResponseUnknownError; }
            private set { commandResponseUnknownError = value; }
        }
        private string saveAsCaption;
        public string SaveAsCaption
        {
            get { return saveAsCaption; }
            private set { saveAsCaption = value; }
        }
    }
    /// <summary>
    /// Pairs an ExceptionMessages instance with a flag: true when it holds the built-in defaults,
    /// false when its texts were taken from server JSON.
    /// </summary>
    internal class LocalizedStrings
    {
        public LocalizedStrings()
        {
            this.Messages = new ExceptionMessages();
            this.IsDefault = true;
        }
        /// <summary>
        /// Deserializes json, expects a top-level object containing a "Strings" object, and builds
        /// the messages from that. A parse failure, a missing "Strings" key or a wrong shape is
        /// swallowed before Messages is assigned, so Messages stays null and IsDefault false. A
        /// "Strings" object with only some keys still reaches IsDefault = false, with the missing
        /// texts left null.
        /// </summary>
        public LocalizedStrings(string json)
        {
            try
            {
                Dictionary<string, object> dictServerStrings =
                    (Dictionary<string, object>)((Dictionary<string, object>)NorvoZo.Web.Json.JsonConvert.DeserializeObject(json))["Strings"];
                this.Messages = new ExceptionMessages(dictServerStrings);
                this.IsDefault = false;
            }
            catch
            {

            }
        }
        private bool isDefault;
        public bool IsDefault
        {
            get { return isDefault; }
            private set { isDefault = value; }
        }
        private ExceptionMessages messages;
        public ExceptionMessages Messages
        {
            get { return this.messages; }
            private set { this.messages = value; }
        }
    }
}
