using System;
using System.Drawing;
using System.Reflection;
using NorvoZo.Web.Server.Json;

namespace NorvoZo.Web.Server
{
    [Obfuscation(Exclude = true)]
    class ObteZoSettings
    {
        double reconnectTimeout;
        bool documentTargetMarkers;
        SimpleColor backColor;
        SimpleColor statusBarColor;

        bool contextMenusEnabled;
        bool saveDocumentQuestionDialogEnabled;
        bool tableGridLines;
        bool textFrameMarkerLines;
        bool controlChars;
        bool textFieldsEditable;

        string formattingPrinter;
        string[] userNames;

        EditMode editMode = EditMode.Edit;

        public ObteZoSettings()
        {
            this.EditMode = NorvoZo.Web.EditMode.Edit;
            this.ContextMenusEnabled = true;
            this.TableGridLines = true;
            this.TextFrameMarkerLines = true;
        }

        public bool DocumentTargetMarkers
        {
            get { return documentTargetMarkers; }
            set { documentTargetMarkers = value; }
        }

        public SimpleColor BackColor
        {
            get { return backColor; }
            set { backColor = value; }
        }

        public SimpleColor StatusBarColor
        {
            get { return statusBarColor; }
            set { statusBarColor = value; }
        }

        public EditMode EditMode
        {
            get { return editMode; }
            set { editMode = value; }
        }

        public bool ContextMenusEnabled
        {
            get { return contextMenusEnabled; }
            set { contextMenusEnabled = value; }
        }

        public bool SaveDocumentQuestionDialogEnabled
        {
            get { return saveDocumentQuestionDialogEnabled; }
            set { saveDocumentQuestionDialogEnabled = value; }
        }

        public bool TableGridLines
        {
            get { return tableGridLines; }
            set { tableGridLines = value; }
        }

        public bool TextFrameMarkerLines
        {
            get { return textFrameMarkerLines; }
            set { textFrameMarkerLines = value; }
        }

        public bool ControlChars
        {
            get { return controlChars; }
            set { controlChars = value; }
        }

        public bool TextFieldsEditable
        {
            get { return textFieldsEditable; }
            set { textFieldsEditable = value; }
        }

        public string FormattingPrinter
        {
            get { return formattingPrinter; }
            set { formattingPrinter = value; }
        }

        public string[] UserNames
        {
            get { return userNames; }
            set { userNames = value; }
        }

        public double ReconnectTimeout
        {
            get { return reconnectTimeout; }
            set { reconnectTimeout = Math.Max(0, value); }
        }

        public static ObteZoSettings FromJSONString(string json)
        {
            return JsonConvert.Deserialize<ObteZoSettings>(json);
        }

        [Obfuscation(Exclude = true)]
        internal class SimpleColor
        {
            byte r;
            byte g;
            byte b;
            byte a;

            public byte R
            {
                get { return r; }
                set { r = value; }
            }
            public byte G
            {
                get { return g; }
                set { g = value; }
            }
            public byte B
            {
                get { return b; }
                set { b = value; }
            }
            public byte A
            {
                get { return a; }
                set { a = value; }
            }

            internal Color ToColor(bool opaque = true)
            {
                return Color.FromArgb(opaque ? 255 : A, R, G, B);
            }
        }
    }
}
