/*
 * Public settings of the editor session. Each setter stores the value in a field and immediately
 * queues a command so the remote editor reflects it, while getters return only the cached field.
 * ApplyWebSocketHandlerState overwrites the same fields from a state message without sending
 * anything back. The root directories for the three file types are read and replaced here, and
 * DocumentFileName drives the client's save menu item.
 */
using System;
using System.Drawing;
using System.Text;

using NorvoZo.Web.Server;

using NorvoZo.Web.Json;
using NorvoZo.Web.Server.Process;

namespace NorvoZo.Web
{
    partial class WebSocketHandler
    {
        /// <summary>
        /// Starting values for the BackColor and StatusBarColor fields.
        /// </summary>
        internal static class DefaultColors
        {
            public static readonly Color Background = Color.FromArgb(255, 240, 240, 240);
            public static readonly Color StatusBar = Color.FromArgb(255, 43, 86, 154);
        }

        #region Properties
        public EditMode EditMode
        {
            get { return m_editMode; }
            // The setter does not compare with the old value, so assigning the same mode still
            // sends a command.
            set { m_editMode = value; SendSetEditModeCommand(value); }
        }

        public Color BackColor
        {
            get { return m_backColor; }
            set { m_backColor = value; SendBackColorCommand(value); }
        }

        public Color StatusBarColor
        {
            get { return m_statusBarColor; }
            set { m_statusBarColor = value; SendStatusBarColorCommand(value); }
        }

        public bool SaveDocumentQuestionDialogEnabled
        {
            get { return m_bShowSaveDocQuestDlg; }
            // Unlike the other setters, this one queues on m_serverCommands, so the flag goes to
            // the browser rather than to the service.
            set { m_bShowSaveDocQuestDlg = value; DataContainer cmd = new DataContainer(ServerCommand.EnableSaveDocumentQuestion, value ? 1 : 0); m_serverCommands.Add(cmd); }
        }

        public bool ContextMenusEnabled
        {
            get { return m_bContextMenusEnabled; }
            set { m_bContextMenusEnabled = value; SendCommand(ServerCommand.ContextMenusEnabled, value ? 1 : 0); }
        }

        public bool DocumentTargetMarkers
        {
            get { return m_bDocTargetMarkers; }
            // The three display flags and ControlChars share one command: Param1 names the visual
            // element and Param2 holds 1 or 0.
            set { m_bDocTargetMarkers = value; SendCommand(ServerCommand.DisplayVisualElement, (int)VisualElement.BookmarkMarkers, value ? 1 : 0); }
        }

        public bool TableGridLines
        {
            get { return m_bTableGridLines; }
            set { m_bTableGridLines = value; SendCommand(ServerCommand.DisplayVisualElement, (int)VisualElement.TableGridLines, value ? 1 : 0); }
        }

        public bool TextFrameMarkerLines
        {
            get { return m_bTextFrameMarkerLines; }
            set { m_bTextFrameMarkerLines = value; SendCommand(ServerCommand.DisplayVisualElement, (int)VisualElement.TextFrameMarkerLines, value ? 1 : 0); }
        }

        public bool ControlChars
        {
            get { return m_bControlChars; }
            set { m_bControlChars = value; SendCommand(ServerCommand.DisplayVisualElement, (int)VisualElement.ControlChars, value ? 1 : 0); }
        }

        public bool TextFieldsEditable
        {
            get { return m_bTextFieldsEditable; }
            set { m_bTextFieldsEditable = value; SendCommand(ServerCommand.SetTextFieldsEditable, value ? 1 : 0); }
        }

        string DocumentFileName  // internal property, because we need different setters
        { 
            get { return m_documentFileName; }
            // A null name is stored as empty. Each assignment queues EnableSaveMenuItem to the
            // browser, with 1 for a non-empty name and 0 otherwise; for example, NewFile clears
            // the name and so disables saving.
            set { m_documentFileName = value ?? ""; DataContainer cmd = new DataContainer(ServerCommand.EnableSaveMenuItem, !string.IsNullOrEmpty(m_documentFileName) ? 1 : 0); m_serverCommands.Add(cmd); }
        }

        public Selection Selection
        {
            // Each get creates a new Selection bound to this handler, and setting copies the given
            // values into a fresh one through SetValues.
            get { return new Selection(this); }
            set { var selection = new Selection(this); selection.SetValues(value); }
        }

        public TextPartCollection TextParts =>
            new TextPartCollection(this);

        public string FormattingPrinter
        {
            get { return m_strFormattingPrinter; }
            // A null or empty name becomes Standard. The stored value is what the service returns,
            // so the setter blocks until the reply; if the connection ends first, null is stored.
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = "Standard";

                m_strFormattingPrinter = (string)SendCommandAndWait(ServerCommand.SetFormattingPrinter, value);
            }
        }

        public string[] UserNames
        {
            get => m_userNames;
            set
            {
                // Null becomes an empty array, so the client always receives a JSON array.
                m_userNames = value ?? new string[0];
                string json = JsonConvert.Serialize(m_userNames);
                var data = Encoding.UTF8.GetBytes(json);
                SendCommand(ServerCommand.SetUserNames, data);
            }
        }

        /// <summary>
        /// Only the three known types are accepted; any other value throws ArgumentException.
        /// </summary>
        public string GetFileDirectory(FileType fileType)
        {
            switch (fileType)
            {
                case FileType.Document:
                    return m_fileDirs.Document;
                case FileType.Image:
                    return m_fileDirs.Image;
                case FileType.DataBase:
                    return m_fileDirs.DataBase;
                default:
                    throw new ArgumentException(ServerResources.Strings.EXC_UNKNOWN_FILE_TYPE, nameof(fileType));
            }
        }

        /// <summary>
        /// The new folder becomes the root for later listings and path checks of that type.
        /// </summary>
        public void SetFileDirectory(string directory, FileType fileType)
        {
            switch (fileType)
            {
                case FileType.Document:
                    m_fileDirs.Document = directory;
                    break;
                case FileType.Image:
                    m_fileDirs.Image = directory;
                    break;
                case FileType.DataBase:
                    m_fileDirs.DataBase = directory;
                    break;
                default:
                    throw new ArgumentException(ServerResources.Strings.EXC_UNKNOWN_FILE_TYPE, nameof(fileType));
            }
        }
        #endregion

        #region Data members & reserved fields
        private bool m_bControlChars;
        private bool m_bTextFieldsEditable;

        // the document's full path, e.g.: C:\inetpub\wwwroot\userFiles\documents\foo.rtf
        string m_documentFileName = "";

        // the edit mode is reflects the operations that the user can do in the ObteZo. It must be passed to
        // the client as an initializing parameter. Changing this state results in raising the onEditModeChanged
        // event on the client.
        EditMode m_editMode = EditMode.Edit;
        #region Reserved fields
        /// <summary>
        /// These defaults are what the getters report until a setter or a state message replaces
        /// them.
        /// </summary>
        Color m_backColor = DefaultColors.Background;
        Color m_statusBarColor = DefaultColors.StatusBar;
        bool m_bShowSaveDocQuestDlg = true; // reserved
        bool m_bContextMenusEnabled = true; // reserved
        bool m_bDocTargetMarkers = true; // reserved
        bool m_bTableGridLines = true; // reserved
        bool m_bTextFrameMarkerLines = true; // reserved
        string m_strFormattingPrinter = "Standard"; // reserved
        string[] m_userNames = new string[0];
        #endregion
        #endregion
    }
}
