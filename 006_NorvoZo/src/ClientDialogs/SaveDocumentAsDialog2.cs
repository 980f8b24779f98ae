/*
 * Carries a file name and stream type to the client's save dialog and reads them back when the
 * user accepts. InvokeClientDialog sends both values. On a true dialogResult, ApplyDialogState
 * takes the chosen type and name, and SetFileName appends the type's extension if the name has
 * none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using App.Overlays;
using NorvoZo.Web;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;

namespace ClientDialogs
{
	internal class SaveDocumentAsDialog2 : ClientDialog
	{
		#region Properties
		private string m_fileName;
		public string FileName
		{
			get
			{
				return m_fileName;
			}
			set
			{
				m_fileName = value;
			}
		}

		private StreamType m_streamType;
		public StreamType FileStreamType
		{
			get
			{ 
				return m_streamType; 
			}
			set
			{ 
				m_streamType = value; 
			}
		}
		#endregion

		#region public methods
		public SaveDocumentAsDialog2(EditorBridge editorBridge, string fileName, StreamType streamType) : 
			base ((CommandSender)editorBridge, HTMLDialogType.SaveDocumentAsDialog)
		{
			this.FileName = fileName;
			this.FileStreamType = streamType;
		}
		#endregion

		protected override void ApplyDialogState(Dictionary<string, object> data)
		{
			try
			{
				DialogResult = (bool)data["dialogResult"];
				if (DialogResult)
				{
					// The stream type is read first, so SetFileName appends the extension of the
					// newly chosen type.
					this.FileStreamType = (NorvoZo.Web.StreamType)data["streamType"];

					SetFileName((string)data["fileName"], FileStreamType);
				}
			}
			catch
			{
			}
		}

		protected override void InvokeClientDialog()
		{
			var dialogState = new { FileName, StreamType = FileStreamType };
			InvokeClientDialog(dialogState);
		}

		private void SetFileName(string value, StreamType streamType)
		{
			// Null or empty input is stored as an empty string.
			if (string.IsNullOrEmpty(value))
			{
				this.FileName = "";
				return;
			}

			// adjust the file extension according to the allowed format
			// if no file extension is given
			if (Path.GetExtension(value) == String.Empty)
			{
				// "report" with WordprocessingML becomes "report.docx"; "report.v2" already has an
				// extension and is kept.
				value = value + "." + streamType.ToFileExt();
			}
			this.FileName = value;
		}
	}
}
