using System.Drawing;
using System.Linq;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;

namespace ClientDialogs
{
    /// <summary>
    /// Implements a client-side a NorvoZo font dialog.
    /// </summary>
    internal class SelectFontDialog : ClientDialog
    {
        /// <summary>
        /// Initializes a new instance of the ClientDialogs.SelectFontDialog class.
        /// </summary>
        /// <param name="sender">
        /// An instance of the NorvoZo.Web.Server.Process.CommandSender class. This is used to send 
        /// commands + parameters to the client.
        /// </param>
        /// <param name="fontName">The name of the font used to prefill the NorvoZofont dialog.</param>
        /// <param name="fontSize">The size of the font used to prefill the NorvoZofont dialog.</param>
        /// <param name="fontStyle">
        /// A bitwise combination of one or all of the following values: 
        /// System.Drawing.FontStyle.Regular, 
        /// System.Drawing.FontStyle.Bold,
        /// System.Drawing.FontStyle.Italic
        /// </param>
        public SelectFontDialog(
            CommandSender sender,
            string fontName = "Arial",
            int fontSize = 12,
            FontStyle fontStyle = FontStyle.Regular)
            : base(sender, HTMLDialogType.FontDialog)
        {
            // Defaults prefill the client dialog with Arial, 12, Regular when the caller passes
            // nothing.
            this.FontSize = fontSize;
            this.FontName = fontName;
            this.Style = fontStyle;
        }

        /// <summary>
        /// A property indicating the size of the font selected in the NorvoZo font dialog on the client.
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// A property indicating the name of the font selected in the NorvoZo font dialog on the client.
        /// </summary>
        public string FontName { get; set; }

        /// <summary>
        /// A property indicating the style of the font selected in the NorvoZo font dialog on the client.
        /// </summary>
        public FontStyle Style { get; set; }

        /// <summary>
        /// Reads three values from a nested "state" object, mirroring the shape sent in
        /// InvokeClientDialog.
        /// </summary>
        protected override void ApplyDialogState(System.Collections.Generic.Dictionary<string, object> data)
        {
            try
            {
                this.DialogResult = (bool)data["dialogResult"];
                // On cancel the properties keep the values the dialog was opened with.
                if(this.DialogResult)
                {
                    var state = (System.Collections.Generic.Dictionary<string, object>)data["state"];

                    // A direct unbox requires the client value to arrive as int; a font size
                    // deserialized as another numeric type throws here and leaves the old size.
                    this.FontSize = (int)state["fontSize"];
                    // Style is unboxed from the raw value, so it must be the FontStyle bit
                    // combination, for example Bold | Italic = 3.
                    this.Style = (System.Drawing.FontStyle)state["fontStyle"];
                    // Order matters: an exception on size or style leaves FontName unchanged,
                    // while an earlier assignment stays.
                    this.FontName = (string)state["fontName"];
                }
            }
            catch { }
        }

        protected override void InvokeClientDialog()
        {
            var dlgData = new
            {
                state = new
                {
                    fontSize = this.FontSize,
                    fontStyle = this.Style,
                    fontName = this.FontName,
                    fontSizes = DefaultSizes,
                    systemFonts = System.Drawing.FontFamily.Families.Select(f => f.Name).ToArray()
                }
            };

            InvokeClientDialog(dlgData);
        }

        /// <summary>
        /// Sizes offered in the client's size list; FontSize itself is not limited to these values.
        /// </summary>
        static readonly int[] DefaultSizes = new[]
                                             {
                                                 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72
                                             };
    }
}
