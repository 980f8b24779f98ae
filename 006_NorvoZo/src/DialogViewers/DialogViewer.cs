using Dialogs;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Viewers;

namespace DialogViewers
{

	/// <summary> Viewer of a dialog box. The dialog type and nesting depth are taken from the owning <see cref="DialogWindow"/>. </summary>
	internal class DialogViewer : UsesTileAlgorithm
	{
		/// <summary> Keeps a reference to the <see cref="DialogWindow"/> class that manages the state of the dialog box(es). </summary>
		protected DialogWindow owner;


		internal DialogViewer(UserInput userInput, View view, DialogWindow owner, CommandSender sender)
						: base(view, userInput, sender, ComponentType.TxDialog) {
			this.owner = owner;
		}

		/// <summary>
		/// Without an owner the base viewer's dialog type is used.
		/// </summary>
		protected override TXDialogType DialogType {
			get {
				return owner == null ? base.DialogType : owner.DialogType;
			}
		}

		/// <summary>
		/// Without an owner the base viewer's depth is used.
		/// </summary>
		protected override int DialogNestingDepth {
			get {
				return owner == null ? base.DialogNestingDepth : owner.NestingDepth;
			}
		}

		/// <summary> Sends the new cursor (parameter 'to') in combination with the information to what dialog the call belongs. </summary>
		public override void ChangeCursor(NorvoZo.CursorKind from, NorvoZo.CursorKind to)
		{
			// Only the new cursor is sent; the previous cursor is not used.
			m_sender.SendCursorChangedCommand(ComponentType, to, DialogType);
		}
	}
}
