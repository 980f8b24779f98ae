namespace NorvoZo.Web.Server.Process.Shared
{
    /// <summary>
    /// The editor settings the service reports with ServerCommand.WebSocketHandlerState (JSON);
    /// colors are HTML color strings, EditMode is the EditMode value.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class WebSocketHandlerState
    {
        public int EditMode { get; set; }
        public string BackColor { get; set; }
        public string StatusBarColor { get; set; }
        public bool DocumentTargetMarkers { get; set; }
        public bool TableGridLines { get; set; }
        public bool TextFrameMarkerLines { get; set; }
        public bool ControlChars { get; set; }
        public bool TextFieldsEditable { get; set; }
        public string FormattingPrinter { get; set; }
        public string[] UserNames { get; set; }
    }
}
