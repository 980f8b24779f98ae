using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorvoZo;

namespace FormsHost
{
    /// <summary>
    /// A form with an ObteZo control. The control validates its licence when it is created; when
    /// that is refused, the form shows the refusal in the control's place.
    /// </summary>
    internal class HostForm : Form
    {
        internal HostForm()
        {
            Text = "NorvoZo Windows Forms host";
            ClientSize = new Size(800, 600);

            try
            {
                ObteZo obteZo = new ObteZo();
                obteZo.Dock = DockStyle.Fill;
                Controls.Add(obteZo);
            }
            catch (LicenseException e)
            {
                Controls.Add(new Label
                {
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Font = new Font(FontFamily.GenericSansSerif, 12f),
                    Text = "The ObteZo control could not be created:\n\n" + e.Message
                });
                Console.Error.WriteLine(e.Message);
            }
        }
    }

    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new HostForm());
        }
    }
}
