using System;
using System.Drawing;
using DialogViewers;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Properties;
using NorvoZo.Web.Server.Process.Viewers;
using DialogType = NorvoZo.Web.Server.TXDialogType;

namespace Dialogs
{
	/// <summary> Tracks the states of the all the dialogs of a save state. </summary>
	internal class DialogWindow
	{
		/// <summary> The dialogViewGen is set to null when the dialog is released.</summary>
		private DialogViewGenerator m_dialogViewGen;
		private readonly TextViewGenerator m_textViewGen;
		private readonly CommandSender m_ipcSender; 
		private readonly DialogWindow m_parentDialogState;
		private DialogType m_dialogType;
		private int m_id;
		private string m_caption;
		private DialogWindow m_childDialogState;

		public event EventHandler DialogClosed;

		internal DialogWindow(DialogViewGenerator dialogViewGen, TextViewGenerator textViewGen, DialogType dialogType, CommandSender ipcClient, DialogWindow parentDialogState)
		{
			m_dialogViewGen = dialogViewGen;
			AttachEventHandlers();
			m_ipcSender = ipcClient;
			m_dialogType = dialogType;
			m_textViewGen = textViewGen;
			m_parentDialogState = parentDialogState;
			m_childDialogState = null;
			m_caption = m_dialogViewGen.Caption;
			// The nesting depth counts up from 0 for a top-level dialog, e.g. a message box shown
			// on a top-level dialog has depth 1.
			m_id = m_parentDialogState != null ? m_parentDialogState.m_id + 1 : 0;
			// Created last because it needs the view generator's input and view.
			m_userInputIntercepter = new DialogViewer(m_dialogViewGen.UserInput, m_dialogViewGen.View, this, ipcClient);
		}

		internal DialogWindow(DialogViewGenerator dialogViewGen, TextViewGenerator textViewGen, DialogType dialogType,
							CommandSender ipcClient)	: this(dialogViewGen, textViewGen, dialogType, ipcClient, null) {
		}

		internal DialogType DialogType
		{
			get
			{
				return m_dialogType;
			}
			private set
			{
				m_dialogType = value;
			}
		}

		internal int NestingDepth
		{
			get
			{
				return m_id;
			}
			private set
			{
				m_id = value;
			}
		}

		internal string Caption
		{
			get
			{
				return m_caption;
			}
			private set
			{
				m_caption = value;
			}
		}

		/// <summary> The activation state is used to determine whether a child dialog view is shown. </summary>
		/// <remarks>
		/// The MessageBox, ComboboxList and RadioButtonList views are shown on top of other dialogs. This makes them child dialog views.
		/// Only one child dialog can be shown on a parent dialog. Nested child dialogs can be added.
		/// 
		/// The activation state is passed on to the last child dialog of a state. 
		/// </remarks>
		public ActivationState ActivationState
		{
			set
			{
				// Activation goes to the innermost child dialog, because only that dialog is
				// shown.
				if (m_childDialogState != null)
					m_childDialogState.ActivationState = value;
				else
					m_dialogViewGen.ActivationState = value;
			}
		}
		
		/// <summary> User input is intercepted and propagated to ObteZo, but HasUI is replaced with our own UI handling. </summary>
		internal HasUI UI {
			get {
				if (m_childDialogState != null) {
					return m_childDialogState.UI;
				}
				return m_userInputIntercepter;
			}
		}
		private DialogViewer m_userInputIntercepter; 

		internal DialogWindow Child
		{
			get
			{
				return m_childDialogState;
			}
			private set
			{
				m_childDialogState = value;
			}
		}

		private void Released() {
			DialogReleased(false);
		}

		internal void ShowDialog() {
			byte[] shadowBuffer;
			Size multiTileSize;
			shadowBuffer = m_userInputIntercepter.GetPNGImageBuffer(out multiTileSize);
			// The image is sent with the caption; an empty tile size is sent as null.
			var viewBitmap = new ImageTile.TileData(multiTileSize, shadowBuffer);
			var args = new DialogRequest2<ImageTile.TileData, string, Size?>(viewBitmap, Caption, multiTileSize.IsEmpty ? (Size?) null : multiTileSize);
			m_ipcSender.SendShowTXDialogCommand(DialogType, args);
			m_dialogViewGen.ActivationState = ActivationState.Active;
		}

		internal void CloseToDepth(int unqId) {
			// Walks down the chain of child dialogs; only the dialog whose depth equals unqId is
			// released, and no close message is sent back.
			if (m_id < unqId && m_childDialogState != null) {
				m_childDialogState.CloseToDepth(unqId);
			}
			else if (m_id == unqId) {
				Released();
			}
		}

		internal void AcknowledgeImageAtDepth(int unqId) {
			// If no child exists at the requested depth, the deepest dialog reached acknowledges
			// the image.
			if (m_id < unqId && m_childDialogState != null) {
				m_childDialogState.AcknowledgeImageAtDepth(unqId);
				return;
			}
			m_userInputIntercepter.AcknowledgeImage();
		}

		private void DialogReleased(bool sendCloseMessage) {
			// An open child dialog is released first, while this dialog's generator still exists.
			m_childDialogState?.DialogReleased(sendCloseMessage);
			m_userInputIntercepter?.DetachEventHandlers();

			if (m_parentDialogState != null) {
				// The parent is unlinked and reactivated first, so that it is active again before
				// DialogClosed is raised.
				m_parentDialogState.m_childDialogState = null;
				m_parentDialogState.m_dialogViewGen.ActivationState = ActivationState.Active;
			}

			// Must run before the generator is disposed and set to null, since detaching reads it.
			DetachEventHandlers();
			m_dialogViewGen?.Dispose();
			m_dialogViewGen = null;
			m_userInputIntercepter = null;
			// The close message is sent only when the engine closed the dialog itself; a close
			// requested from the client via CloseToDepth does not echo one back.
			if (sendCloseMessage)
				m_ipcSender.SendCloseTXDialogMessage(DialogType, NestingDepth);
			NotifyClient();
		}

		private void NotifyClient()
		{
			DialogClosed?.Invoke(this, EventArgs.Empty);
		}

		private void AttachEventHandlers()
		{
			m_dialogViewGen.CaretStateChanged += OnCaretStateChanged;
			m_dialogViewGen.Closed += OnReleased;
			m_dialogViewGen.ShowErrorMessage += OnShowErrorMessage;
			m_dialogViewGen.ShowDialogBox += OnShowDialogBox;
		}
		
		private void DetachEventHandlers()
		{
			m_dialogViewGen.CaretStateChanged -= OnCaretStateChanged;
			m_dialogViewGen.Closed -= OnReleased;
			m_dialogViewGen.ShowErrorMessage -= OnShowErrorMessage;
			m_dialogViewGen.ShowDialogBox -= OnShowDialogBox;
		}

		private void OnShowDialogBox(object a_object, ShowDialogBoxEventArgs a_eventArgs) {
			// Only one child dialog per parent; a further request while a child is open is
			// ignored.
			if (m_childDialogState == null) {
				// The parent is made inactive before the child is created and shown.
				m_dialogViewGen.ActivationState = ActivationState.Inactive_ShowingChildDlg;
				m_childDialogState = new DialogWindow(a_eventArgs.DialogBox, m_textViewGen, DialogType.ChildDialog, m_ipcSender, this);
				m_childDialogState.ShowDialog();
			}
		}

		private void OnShowErrorMessage(object obj, ShowErrorMessageEventArgs myCommandEventArgs)
		{
			// The generator may already be released, so the resource caption is used as a
			// fallback.
			SendMessage(m_dialogViewGen?.Caption ?? Resources.MSG_BOX_CAPTION_ERR_MSG, myCommandEventArgs.ErrorMessage, m_ipcSender);
		}
		
		internal static void SendMessage(string caption, string error, CommandSender _sender) {
			var args = new StringPair<string, string>(caption, error);
			_sender.SendCommand(ServerCommand.TCPServerMessage, args);
		}

		private void OnCaretStateChanged(object sender, CaretStateEventArgs eventArgs)
		{
			// Caret changes are reported for the innermost child, because that is the dialog being
			// shown.
			if (m_childDialogState != null) {
				m_childDialogState.OnCaretStateChanged(sender, eventArgs);
				return;
			}
			var caretState = new CaretState<bool, Size, Point, NorvoZo.Direction>(eventArgs.Visibility, eventArgs.Size, eventArgs.Location, eventArgs.Direction);
			m_ipcSender.SendCaretStateChangedCommand(ComponentType.TxDialog, DialogType, NestingDepth, caretState);
		}

		private void OnReleased(object a_object, System.EventArgs a_eventArgs) {
			DialogReleased(true);
		}
	}
}
