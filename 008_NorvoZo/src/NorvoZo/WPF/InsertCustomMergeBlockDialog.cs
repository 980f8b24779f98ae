/*
 * Modal dialog that collects custom merge-block text: the constructor fills captions from the
 * resources tied to ObteZoCore, owns itself to the main window and copies the flow direction, and
 * OK sets DialogResult true so callers read EnteredText after ShowDialog.
 */
namespace NorvoZo.WPF
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Resources;
	using NorvoZo;

	public partial class InsertCustomMergeBlockDialog : Window
	{
		private ResourceManager gm;

		public InsertCustomMergeBlockDialog(ObteZo obteZo)
		{
			// Must be set before the Loc calls below.
			gm = new ResourceManager(typeof(ObteZoCore));

			InitializeComponent();

			this.Owner = Application.Current.MainWindow;

			this.Title = Loc("ID_INSERTCUSTOMMERGEBLOCK_CAPTION");
			this.CaptionLabel.Content = Loc("ID_INSERTCUSTOMMERGEBLOCK_TEXT");
			this.OkButton.Content = Loc("ID_INSERTCUSTOMMERGEBLOCK_OK");
			this.CancelButton.Content = Loc("ID_INSERTCUSTOMMERGEBLOCK_CANCEL");

			this.FlowDirection = obteZo.FlowDirection;
		}

		internal string EnteredText
		{
			get { return this.MergeBlockTextBox.Text; }
		}

		private string Loc(string key)
		{
			// Turns '&' mnemonic markers into '_', which WPF uses as the access-key prefix.
			return gm.GetString(key).Replace('&', '_');
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.Close();
		}
	}
}
