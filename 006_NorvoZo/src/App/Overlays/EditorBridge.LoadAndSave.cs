/*
 * Bridges client commands to the server-side text editor (textViewGenerator / ActiveObteZo) for
 * loading, inserting, appending, saving and exporting documents, for clipboard and undo actions,
 * and for inserting links, barcodes and other items. Incoming payloads arrive in a DataContainer,
 * usually as UTF-8 text holding base64. Results go back to the client as base64 inside JSON
 * through SendCommand. documentState is shared by every step: it carries the PDF and PFX
 * passwords, the certificate, the file name, the stream type and the dirty flag. A
 * password-protected load is a two-step cycle. LoadDocumentCore fails with a FilterException,
 * HandleFilterError opens a password dialog holding a PendingLoad, and OnPasswordDialogClosed
 * retries the load with saveOptions true so the entered password survives the retry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using NorvoZo;
using NorvoZo.Barcode;
using NorvoZo.DataVisualization;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Properties;

using Frames;
using Dialogs;
using ClientDialogs;

using StreamType = NorvoZo.Web.StreamType;
using BinaryStreamType = NorvoZo.BinaryStreamType;
using StringStreamType = NorvoZo.StringStreamType;
using FieldType = NorvoZo.Web.Server.FieldType;
using ActivationState = NorvoZo.ServerVisualisation.ActivationState;

namespace App.Overlays
{
    internal partial class EditorBridge : NorvoZo.Web.Server.Process.CommandSender, IDisposable, INotifyPropertyChanged
    {
        #region Other

        /// <summary>
        /// Shows native wait dialog.
        /// </summary>
        private void ShowWaitDialog()
        {
            // Gets the resources the client needs to draw its wait dialog, so they travel with the
            // show command.
            object data = dialogResourceSender.GetWaitDialogResources();

            // Param 1 tells the client to show the wait dialog; HideWaitDialog sends the same
            // command with 0. LoadDocumentCore pairs the two around a load.
            SendCommand(ServerCommand.WaitDialog, 1, data);
        }

        private void HideWaitDialog()
        {
            SendCommand(ServerCommand.WaitDialog, 0);
        }

        void OnShowDialogBox(object sender, ShowDialogBoxEventArgs e)
        {
            // While a native dialog is open the HTML view is active, and the closed handler hands
            // control back to the server obtezo.
            ViewActivation = ActivationState.HtmlObteZo;
            // Only one dialog is tracked; opening another replaces the reference, and a closed
            // handler clears the field only while it still refers to its own dialog.
            var dialog = new DialogWindow(e.DialogBox, textViewGenerator, TXDialogType.Unknown, this);
            activeDialog = dialog;
            EventHandler closedHandler = null;
            // The handler is first declared as null so the lambda can refer to itself and
            // unsubscribe on its first call.
            closedHandler = (s, e_) =>
            {
                dialog.DialogClosed -= closedHandler;
                if (activeDialog == dialog)
                {
                    activeDialog = null;
                    ViewActivation = ActivationState.ServerObteZo;
                }
            };
            activeDialog.DialogClosed += closedHandler;
            activeDialog.ShowDialog();
        }

        #region Events

        #region DocumentLinkClicked

        /// <summary>
        /// Notifies watchers about a clicked document link.
        /// </summary>
        public event EventHandler<DocumentLinkEventArgs> DocumentLinkClicked
        {
            add { documentLinkHandler += value; }
            remove { documentLinkHandler -= value; }
        }

        /// <summary>
        /// Called when document link clicked.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDocumentLinkClicked(DocumentLinkEventArgs e)
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot leave a null delegate to be invoked.
            var handler = documentLinkHandler;

            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region TextViewerAckReceived

        /// <summary>
        /// Raised when the client confirms a received text viewer image.
        /// </summary>
        public event EventHandler TextViewerImageAckReceived
        {
            add { imageAckHandlers += value; }
            remove { imageAckHandlers -= value; }
        }

        /// <summary>
        /// Called when TX TextViewer image is received.
        /// </summary>
        protected virtual void OnImageAckReceived()
        {
            var handler = imageAckHandlers;

            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        #endregion

        #region RequestingCommandQueuing

        /// <summary>
        /// Expects an outpoint for outgoing commands which should be queued.
        /// </summary>
        public event EventHandler<ItemHolder> RequestingCommandQueueing
        {
            add { commandQueueingHandlers += value; }
            remove { commandQueueingHandlers -= value; }
        }

        /// <summary>
        /// Called when command is queueing server->client.
        /// </summary>
        /// <param name="arg"></param>
        protected virtual void OnRequestingCommandQueueing(DataContainer arg)
        {
            var handler = commandQueueingHandlers;

            // The raw DataContainer is wrapped in an ItemHolder so subscribers receive it as
            // standard event args.
            if (handler != null)
                handler(this, new ItemHolder(arg));
        }
        #endregion

        #endregion

        private void HandleImageAckEvent(object sender, EventArgs e)
        {
            // Relays the acknowledgement as this object's own TextViewerImageAckReceived event, so
            // the sender becomes the bridge rather than the original source.
            OnImageAckReceived();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Resets the editor to its initial document state.
        /// </summary>
        void ResetDocumentState()
        {
            // Any open input controls are closed before the editor state and documentState are
            // reset, then documentState is reloaded from the editor's current settings.
            CloseInputControls();
            textViewGenerator.PageSize.Width--;
            textViewGenerator.PageSize.Width++;
            textViewGenerator.ClearUndo();
            textViewGenerator.IsHyphenationEnabled = false;
            textViewGenerator.IsSpellCheckingEnabled = false;
            textViewGenerator.IsLanguageDetectionEnabled = false;
            textViewGenerator.FontSettings.EmbeddableFontsOnly = false;
            documentState.LoadFromObteZo(textViewGenerator);

            // Each tab may be null, so only the tabs that exist are refreshed.
            if (reviewTab != null)
                reviewTab.ResetProofingButtons();

            if (permissionsTab != null)
                permissionsTab.LoadUserNames(true);
        }

        /// <summary>
        /// Loads document into ObteZo.
        /// </summary>
        /// <param name="data"></param>
        void HandleOpenFile(DataContainer data)
        {
            // A null or empty payload is logged to the client console and ignored; nothing is
            // thrown.
            if (data.Data == null || data.Data.Length == 0)
            {
                SendConsoleLog("Error opening file: No file data given.", ConsoleMessageLevel.Error, this);
                return;
            }

            // Param1 selects the kind of file. Param2 carries the stream type or database type,
            // and Param3 is a flag where any non-zero value means true.
            FileType type = (FileType)data.Param1;

            // Document and image payloads arrive as UTF-8 text of base64, so they are decoded and
            // data.Data is replaced in place with the binary bytes.
            if (type == FileType.Document || type == FileType.Image)
            {
                //then data comes base 64 encoded
                string strData = System.Text.Encoding.UTF8.GetString(data.Data);

                try
                {
                    byte[] binData = Convert.FromBase64String(strData);
                    data.Data = binData;
                }
                catch (Exception exc)
                {
                    //Invalid file data.
                    throw new Exception(string.Format("Invalid file data. ({0})", exc.Message));
                }

            }

            // A file type other than the three listed is accepted without any action.
            switch (type)
            {
                case FileType.Document:
                    LoadDocumentData((StreamType)data.Param2, data.Data, false);
                    break;

                case FileType.Image:
                    InsertImage(data.Data);
                    break;

                // Database payloads skip base64 decoding and go to LoadData exactly as received.
                case FileType.DataBase:
                    LoadData(data.Data, (DataBaseType)data.Param2, data.Param3 != 0);
                    break;
            }
        }

        /// <summary>
        /// Loads a native image into the ObteZo.
        /// </summary>
        /// <param name="bData"></param>
        void InsertImage(byte[] bData)
        {
            try
            {
                // The stream wraps bData read-only without copying. Its buffer is publicly
                // visible, and it is disposed once the image has been inserted at the cursor.
                using (System.IO.MemoryStream iStream = new System.IO.MemoryStream(bData, 0, bData.Length, false, true))
                {
                    Image img = new Image(iStream);
                    InsertImageAtCursor(img);
                }
            }
            catch (Exception exc)
            {
                // Any failure while reading or inserting the image is reported in a message box
                // instead of being thrown.
                ShowMessage(Resources.MSG_BOX_CAPTION_INSERT_IMAGE, exc.Message);
            }
        }

        void SaveDocumentAs(string name, StreamType typeRequested)
        {
            // fileData starts empty, so an unhandled stream type or a caught exception leaves
            // nothing to send, and the check below suppresses the send.
            string fileData = "";
            try
            {
                switch (typeRequested)
                {
                    case StreamType.HTMLFormat: fileData = SaveHtml(); break;
                    case StreamType.RichTextFormat: fileData = SaveRichText(); break;
                    case StreamType.PlainText: fileData = SavePlainText(); break;
                    case StreamType.InternalUnicodeFormat: fileData = SaveInternalUnicode(); break;
                    case StreamType.MSWord: fileData = SaveMsWord(); break;

                    case StreamType.AdobePDF:
                        // When documentState asks for PDF/A, the requested type is switched before
                        // saving. The switched type is also the one stored in
                        // documentState.StreamType and reported to the client.
                        if (documentState.PdfA)
                            typeRequested = StreamType.AdobePDFA;

                        fileData = SavePdf(typeRequested);
                        break;
                    case StreamType.WordprocessingML: fileData = SaveWordprocessingMl();
                        break;
                }
            }
            catch (Exception exc)
            {
                ShowMessage(Resources.SAVEDOCAS_DIALOG_TITLE, exc.Message);
            }

            // Filename and StreamType are updated only after a non-empty result, so a failed save
            // leaves the previous values in place.
            if (fileData != null && fileData.Length > 0)
            {
                documentState.Filename = name;
                documentState.StreamType = typeRequested;
                SendSavedDocument(name, typeRequested, fileData);
            }
        }

        string SaveWordprocessingMl()
        {
            return SaveBinary(BinaryStreamType.WordprocessingML);
        }

        string SaveMsWord()
        {
            return SaveBinary(BinaryStreamType.MSWord);
        }

        string SaveInternalUnicode()
        {
            return SaveBinary(BinaryStreamType.InternalUnicodeFormat);
        }

        string SavePlainText()
        {
            // Returns null when saving fails. Otherwise it returns the plain text encoded as UTF-8
            // and then as base64, the same text-to-base64 form used by SaveRichText and SaveHtml.
            string doc = null;
            string streamOfST = null;

            try
            {
                ActiveObteZo.Save(out streamOfST, StringStreamType.PlainText);
            }
            catch (Exception exc)
            {
                ShowMessage(Resources.SAVEDOCAS_DIALOG_TITLE, exc.Message);
            }

            if (streamOfST != null)
            {
                doc = Convert.ToBase64String(Encoding.UTF8.GetBytes(streamOfST));
            }

            return doc;
        }

        string SaveRichText()
        {
            string doc = null;
            string streamOfST = null;

            try
            {
                ActiveObteZo.Save(out streamOfST, StringStreamType.RichTextFormat);
            }
            catch (Exception exc)
            {
                ShowMessage(Resources.SAVEDOCAS_DIALOG_TITLE, exc.Message);
            }

            if (streamOfST != null)
            {
                doc = Convert.ToBase64String(Encoding.UTF8.GetBytes(streamOfST));
            }

            return doc;
        }

        string SaveHtml()
        {
            string doc = null;

            // The CSS save mode chosen in documentState decides how styles are written into the
            // HTML output.
            SaveSettings settings = new SaveSettings
            {
                CssSaveMode = documentState.CssSaveMode
            };

            string streamOfST = null;

            try
            {
                ActiveObteZo.Save(out streamOfST, StringStreamType.HTMLFormat, settings);
            }
            catch (Exception exc)
            {
                ShowMessage(Resources.SAVEDOCAS_DIALOG_TITLE, exc.Message);
            }

            if (streamOfST != null)
            {
                doc = Convert.ToBase64String(Encoding.UTF8.GetBytes(streamOfST));
            }

            return doc;
        }

        string SavePdf(StreamType typeRequested)
        {
            switch (typeRequested)
            {
                case StreamType.AdobePDF:
                case StreamType.AdobePDFA:

                    // The PDF user password comes from documentState; for a load with no password
                    // it has been reset to an empty string.
                    SaveSettings settings = new SaveSettings() { UserPassword = documentState.PdfDocPassword };

                    //Check for digitial certificate.
                    byte[] bCert = documentState.PfxFile;
                    
                    // The document is signed only when a non-empty PFX file is stored. A null or
                    // zero-length array produces an unsigned PDF.
                    if (bCert != null && bCert.Length > 0)
                    {
                        try
                        {
                            System.Security.Cryptography.X509Certificates.X509Certificate2 cert =
                                new System.Security.Cryptography.X509Certificates.X509Certificate2(bCert, documentState.PfxFilePassword);

                            settings.DigitalSignature = new DigitalSignature(cert, null);
                        }
                        catch
                        {
                            // If the certificate cannot be opened, for example because of a wrong
                            // PFX password, the user is told and null is returned, so
                            // SaveDocumentAs sends nothing.
                            ShowMessage(Resources.SAVEDOCAS_DIALOG_TITLE, 
                                Resources.SAVEDOCAS_ERROR_CERT_SETTINGS);

                            return null;
                        }
                    }

                    byte[] bPdfData = null;
                    try
                    {
                        // The inner switch maps the web stream type to the matching binary stream
                        // type, so PDF and PDF/A share the same settings and certificate handling.
                        switch (typeRequested)
                        {
                            case StreamType.AdobePDF:
                                ActiveObteZo.Save(out bPdfData, BinaryStreamType.AdobePDF, settings);
                                break;

                            case StreamType.AdobePDFA:
                                ActiveObteZo.Save(out bPdfData, BinaryStreamType.AdobePDFA, settings);
                                break;
                        }
                    }
                    catch (Exception exc)
                    {
                        ShowMessage(Resources.SAVEDOCAS_DIALOG_TITLE, exc.Message);
                    }

                    string doc = null;

                    if (bPdfData != null)
                    {
                        doc = Convert.ToBase64String(bPdfData);
                    }

                    return doc;
            }

            // Any stream type other than the two PDF types returns null without saving.
            return null;
        }

        void HandleExportDocument(DataContainer data)
        {
            StreamType stMode = (StreamType)data.Param1;
            string error;

            // The reply always holds both fields. On failure data is an empty string and excMsg
            // holds the exception message; on success excMsg is empty.
            var resultObject = new { data = ExportDocument(stMode, out error),
                excMsg = error };
                
            string jsonObj = m_jsSerializer.Serialize(resultObject);

            // The incoming container is reused for the reply: only Data is replaced, so its
            // command and parameters are echoed back to the client.
            data.Data = Encoding.UTF8.GetBytes(jsonObj);

            SendCommand(data);
        }

        string ExportDocument(StreamType mode, out string error)
        {
            string response = "";
            error = "";

            try
            {
                // Extensions.IsBinary picks between the string and byte-array Save overloads. Text
                // output is UTF-8 encoded before base64, so both branches return base64.
                if (!Extensions.IsBinary(mode))
                {
                    string buffer;
                    textViewGenerator.Save(out buffer, mode);
                    response = Convert.ToBase64String(Encoding.UTF8.GetBytes(buffer));
                }
                else
                {
                    byte[] buffer;
                    textViewGenerator.Save(out buffer, mode);
                    response = Convert.ToBase64String(buffer);
                }
            }
            catch(Exception ex)
            {
                error = ex.Message;
            }

            return response;
        }

        void HandleLoadDocument(DataContainer data)
        {
            // The load runs in verify mode (isTest true), so LoadDocumentCore sends its errors to
            // the console log rather than showing message boxes.
            StreamType stMode = (StreamType)data.Param1;
            string error = "";

            try
            {
                LoadDocumentData(stMode, data.Data, true);
            }
            catch (Exception exc)
            {
                // Only exceptions that LoadDocumentCore lets through reach this point: null data,
                // or an exception that Extensions.IsTxException marks for rethrowing. The other
                // load errors are handled inside and leave excMsg empty.
                error = exc.Message;
            }

            var process = new { excMsg = error };
            string jsonObj = m_jsSerializer.Serialize(process);
            data.Data = Encoding.UTF8.GetBytes(jsonObj);

            SendCommand(data);
        }

        void LoadDocumentData(StreamType mode, byte[] data, bool isTest = false)
        {
            // An unknown stream type never reaches the editor. Outside verify mode the user sees
            // an internal error; in verify mode the method simply returns.
            if (!Extensions.Exists(mode))
            {
                if (!isTest)
                        ShowMessage(Resources.MSG_BOX_CAPTION_INTERNAL_ERROR, 
                            Resources.EXC_UNKNOWN_TX_STREAM_TYPE);

                return;
            }

            LoadDocument(mode, data, isTest);
        }

        bool LoadDocument(StreamType mode, byte[] data, bool isVerify)
        {
            // Forwards to LoadDocumentCore with no string data and with saveOptions false, so
            // stored passwords and the certificate are cleared before loading.
            return LoadDocumentCore(mode, data, null, false, isVerify);
        }

        bool LoadDocumentCore(StreamType mode, byte[] data, string stringData = null,
            bool saveOptions = false, bool isVerify = false)
        {
            bool result = false;

            // At least one of data or stringData must be present. A binary stream type further
            // requires data, because stringData cannot stand in for binary content.
            if (data == null && stringData == null)
                throw new ArgumentNullException();

            bool isBinaryData = Extensions.IsBinary(mode);

            if (isBinaryData && data == null)
                throw new ArgumentNullException("data", "Parameter \"data\" must not be null if the stream type is a binary stream type.");

            CloseInputControls();

            // A fresh load discards the previous document's PDF password, PFX password and
            // certificate. The password retry passes saveOptions true so the password just entered
            // is kept.
            if (!saveOptions)
            {
                documentState.PfxFilePassword = documentState.PdfDocPassword = "";
                documentState.PfxFile = new byte[0];
            }

            NorvoZo.LoadSettings loadSettings = new NorvoZo.LoadSettings()
            {
                ApplicationFieldFormat = NorvoZo.ApplicationFieldFormat.MSWordTXFormFields,
                LoadSubTextParts = true,
                UserPassword = documentState.PdfDocPassword,
                ReportingMergeBlockFormat = NorvoZo.ReportingMergeBlockFormat.NorvoZoLegacy
            };

            // The wait dialog is shown only while isLayoutValid holds, and the finally block
            // checks the same flag before hiding it.
            if (isLayoutValid)
                ShowWaitDialog();

            //There could be a problem while loading documents.
            try
            {
                if (isBinaryData)
                {
                    textViewGenerator.Load(data, mode, loadSettings);
                }
                else
                {
                    // For string stream types, stringData wins when it is given. Otherwise the raw
                    // bytes are decoded as UTF-8.
                    if (stringData == null)
                        stringData = Encoding.UTF8.GetString(data);

                    textViewGenerator.Load(stringData, mode, loadSettings);
                }

                result = true;
            }
            catch (MergeBlockConversionException exc)
            {
                if (!isVerify)
                    ShowMergeBlockError(exc);

                // A merge block conversion failure still counts as a successful load: the document
                // is open and only some blocks stayed unconverted. The success steps below
                // therefore still run.
                result = true;
            }
            catch (NorvoZo.FilterException exc)
            {
                // A filter error leaves result false. Outside verify mode HandleFilterError may
                // start the password prompt; in verify mode the message only goes to the console
                // log.
                if (!isVerify)
                    HandleFilterError(exc, mode, data, stringData);
                else
                    SendConsoleLog(exc.Message, ConsoleMessageLevel.Error, this);
            }
            catch (Exception exc)
            {
                // Exceptions that Extensions.IsTxException marks are rethrown to the caller; the
                // rest are reported and the method returns false.
                if (Extensions.IsTxException(exc))
                    throw;

                if (!isVerify)
                    ShowMessage(Resources.MSG_BOX_CAPTION_INTERNAL_ERROR, exc.Message);
                else
                    SendConsoleLog(exc.Message, ConsoleMessageLevel.Error, this);
            }
            finally
            {
                //Kill client side message box.
                if (isLayoutValid)
                    HideWaitDialog();

                // The text view location is sent on every path, whether the load succeeded or
                // failed.
                SendTextViewLocation();
            }

            if (result)
            {
                // Only a successful load clears the dirty flag and sends ServerEvent with 1. A
                // failed load leaves the previous dirty state unchanged.
                RefreshHighlighting();

                documentState.DocumentDirty = false;
                SendCommand(ServerCommand.ServerEvent, 1);
            }

            return result;
        }

        void HandleInsertDocumentFile(DataContainer data)
        {
            byte[] bDoc = null;
            string stringData = Encoding.UTF8.GetString(data.Data);

            try
            {
                // The payload is UTF-8 text holding base64. Malformed input throws a new Exception
                // that keeps the decoder's message, before anything is inserted.
                bDoc = Convert.FromBase64String(stringData);
            }
            catch (Exception exc)
            {
                //Invalid file data.
                throw new Exception(string.Format("TXWrapper.InsertDocumentFile(): Invalid file data. ({0})", exc.Message));
            }

            NorvoZo.LoadSettings loadSettings =
                new NorvoZo.LoadSettings()
                {
                    ApplicationFieldFormat = NorvoZo.ApplicationFieldFormat.MSWordTXFormFields,
                    LoadSubTextParts = true,
                    ReportingMergeBlockFormat = NorvoZo.ReportingMergeBlockFormat.NorvoZoLegacy
                };

            try
            {
                // Param2 is checked as a web stream type and then cast by its numeric value to the
                // matching binary or string stream type enum for the selection load.
                if (Extensions.IsBinary((StreamType)data.Param2))
                {
                    // Text fields in the selection are unlocked right before the document is
                    // loaded into the selection. This happens in both branches.
                    Extensions.UnlockSelectedTextFields(textViewGenerator);
                    textViewGenerator.Selection.Load(bDoc, (BinaryStreamType)data.Param2, loadSettings);
                }
                else
                {
                    string stDoc = Encoding.UTF8.GetString(bDoc);
                    Extensions.UnlockSelectedTextFields(textViewGenerator);
                    textViewGenerator.Selection.Load(stDoc, (StringStreamType)data.Param2, loadSettings);
                }
            }
            catch (MergeBlockConversionException)
            {
                //No special handling here, for the server this is completely OK.
                // Unconverted mergeblocks are removed in the client after the client displayed a message box.
            }
            catch (Exception exc)
            {
                // Any other failure shows an error box, and the insert is abandoned without being
                // thrown.
                ShowMessage(Resources.MSG_BOX_CAPTION_ERR_MSG, exc.Message);
            }
        }

        void HandleAppendDocumentFile(DataContainer data)
        {
            byte[] bDoc = null;
            string stringData = Encoding.UTF8.GetString(data.Data);

            try
            {
                bDoc = Convert.FromBase64String(stringData);
            }
            catch (Exception exc)
            {
                //Invalid file data.
                throw new Exception(string.Format("TXWrapper.AppendDocumentFile(): Invalid file data. ({0})", exc.Message));
            }

            NorvoZo.LoadSettings loadSettings = new NorvoZo.LoadSettings()
            {
                ApplicationFieldFormat = NorvoZo.ApplicationFieldFormat.MSWordTXFormFields,
                LoadSubTextParts = true,
                ReportingMergeBlockFormat = NorvoZo.ReportingMergeBlockFormat.NorvoZoLegacy
            };

            try
            {
                if (Extensions.IsBinary((StreamType)data.Param2))
                {
                    // Appending keeps the appended document's section properties instead of
                    // merging them into the current section.
                    textViewGenerator.Append(bDoc, (BinaryStreamType)data.Param2, loadSettings, NorvoZo.AppendSettings.KeepSectionProperties);
                }
                else
                {
                    string stDoc = Encoding.UTF8.GetString(bDoc);
                    textViewGenerator.Append(stDoc, (StringStreamType)data.Param2, loadSettings, NorvoZo.AppendSettings.KeepSectionProperties);
                }
            }
            catch (MergeBlockConversionException)
            {
                //No special handling here, for the server this is completely OK.
                // Unconverted mergeblocks are removed in the client after the client displayed a message box.
            }
            catch (Exception exc)
            {
                ShowMessage(Resources.MSG_BOX_CAPTION_ERR_MSG, exc.Message);
            }
        }

        void SendSavedDocument(string name, StreamType type, string fileData)
        {
            // The client receives the file name, the stream type, the base64 document and the
            // caption and message text for its success dialog, all in one JSON object.
            var con = new { fileName = name, fileType = type, doc = fileData, 
                dcaption = Resources.SAVEDOCAS_DIALOG_TITLE, dmsg = Resources.SAVEDOCAS_DIALOG_MSG_SUCCESS };

            string jsonObj = m_jsSerializer.Serialize(con);
            byte[] binData = Encoding.UTF8.GetBytes(jsonObj);

            SendCommand(ServerCommand.SaveDocumentAs, binData);
        }

        string SaveBinary(BinaryStreamType streamType)
        {
            string fileData = null;
            byte[] binData = null;

            try
            {
                // Any save failure is shown to the user, binData stays null, and the method
                // returns null.
                ActiveObteZo.Save(out binData, streamType);
            }
            catch (Exception exc)
            {
                ShowMessage(Resources.SAVEDOCAS_DIALOG_TITLE, exc.Message);
            }

            if (binData != null)
            {
                fileData = Convert.ToBase64String(binData);
            }

            return fileData;
        }

        void ShowMergeBlockError(MergeBlockConversionException exc)
        {
            // Each unconverted block name goes on its own line. For blocks "A" and "B", the text
            // placed into the message is "A\r\nB".
            string strNames = string.Join("\r\n", exc.BlockNamesUnconverted);
            string strError = string.Format(Resources.EXC_MERGE_BLOCK_CONVERSION, strNames);

            ShowMessage(Resources.MSG_BOX_CAPTION_MERGEBLOCK, strError);
        }

        void HandleFilterError(FilterException exc, StreamType streamType, byte[] data, string stringData)
        {
            // Only an invalid password starts an interactive retry; every other filter error is
            // shown as an internal error.
            if (exc.Reason == FilterException.FilterError.InvalidPassword)
            {
                //Prepare a dialog box for user inpit.
                //data and stringData will be passed to internal callback and 
                //used to reload the document with new password.
                PendingLoad pendingLoad = new PendingLoad(streamType, data, stringData);
                // The dialog is prefilled with the current PDF password, and the pending load
                // travels with it. OnPasswordDialogClosed reads the pending load back from
                // DefaultValue.
                InputBoxDialog2 dialogBoxPassword = new InputBoxDialog2(
                    Resources.USR_INP_PASSWORD_TITLE, documentState.PdfDocPassword,
                    Resources.USR_INP_PASSWORD_LABEL, pendingLoad, this) { IsMultiline = true };

                dialogBoxPassword.Closed += OnPasswordDialogClosed;
                dialogBoxPassword.Show();
            }
            else
            {
                ShowMessage(Resources.MSG_BOX_CAPTION_INTERNAL_ERROR, exc.Message);
            }
        }

        void OnPasswordDialogClosed(object sender, EventArgs e)
        {
            // The Closed handler is removed on its first run, so a dialog instance triggers at
            // most one retry.
            InputBoxDialog2 dbGetInput = sender as InputBoxDialog2;

            //Remove this callback, this is only because of avoiding multiple execution.
            dbGetInput.Closed -= OnPasswordDialogClosed;

            // On confirm, the password is stored and flagged as required, then the load is retried
            // with saveOptions true. Without that flag LoadDocumentCore would blank the password
            // before using it.
            if (dbGetInput.DialogResult)
            {
                //Get previous input data for document loading.
                PendingLoad inputData = dbGetInput.DefaultValue as PendingLoad;

                //Get password from dialog ans set password.
                documentState.PdfDocPassword = dbGetInput.Text2;
                documentState.RequirePdfDocPassword = true;

                //try to load the document again. this case should succeed.
                LoadDocumentCore(inputData.StreamType, inputData.Data, inputData.FileName, true, false);
            }
            else
            {
                // Cancelling clears both the password and the requirement flag, so the next load
                // starts without a password.
                documentState.PdfDocPassword = "";
                documentState.RequirePdfDocPassword = false;
            }
        }

        void CutSelection2()
        {
            // The server-side editor is made the active view first, so the clipboard action runs
            // against it and not the HTML view.
            ViewActivation = ActivationState.ServerObteZo;
            ActiveObteZo.Cut();
        }

        void CopySelection2()
        {
            ViewActivation = ActivationState.ServerObteZo;
            ActiveObteZo.Copy();
            SendInputPosition();
        }

        void PasteSelection(ClipboardFormatButton button)
        {
            ViewActivation = ActivationState.ServerObteZo;

            // Buttons ordered at or below Paste use the default paste. Later buttons map to a
            // specific clipboard format chosen from the formats currently on the clipboard.
            if (button <= ClipboardFormatButton.Paste)
            {
                ActiveObteZo.Paste();
                return;
            }

            ActiveObteZo.Paste(Extensions.ToClipboardFormat(button, ActiveObteZo.GetClipboardFormats()));
        }

        void UndoEdit()
        {
            // After undo or redo the new input position is sent, so the client caret follows the
            // change.
            ActiveObteZo.Undo();
            SendInputPosition();
        }

        void RedoEdit()
        {
            ActiveObteZo.Redo();
            SendInputPosition();
        }

        void HandleSelectObjects(DataContainer data)
        {
            // Only Param1 equal to 1 is handled, and Param2 equal to 1 turns object selection on.
            // Any other Param1 value is ignored.
            if (data.Param1 == 1)
            {
                textViewGenerator.SelectObjects = data.Param2 == 1;
                SendInputPosition();
            }
        }

        /// <summary>
        /// Inserts the requested item.
        /// </summary>
        /// <param name="data"></param>
        void HandleInsertItem(DataContainer data)
        {
            // The request is dropped silently when the document cannot be edited.
            if (!textViewGenerator.CanEdit)
            {
                return;
            }

            // Param1 selects the item type, and Param2 or Data carry the item's details. An
            // unknown type only writes a line to the console.
            switch ((ItemType)data.Param1)
            {
                case ItemType.HypertextLink:
                    HandleInsertHypertextLink(data);
                    break;

                case ItemType.PageNumber:
                    InsertPageNumberField();
                    break;

                case ItemType.FieldAdapter:
                    InsertFieldFromJson((FieldType)data.Param2, data.Data);
                    break;

                case ItemType.Chart:
                    InsertChart((ChartTemplateType)data.Param2);
                    break;
                
                case ItemType.MergeBlock:
                    HandleReceivedData(data.Data);
                    break;

                case ItemType.HeaderFooter:
                    ToggleHeaderFooter((HeaderFooterType)data.Param2);
                    break;

                case ItemType.ImagePlaceholder:
                    InsertPlaceholderImage();
                    break;

                case ItemType.Shape:
                    InsertShape((NorvoZo.Drawing.ShapeType)data.Param2);
                    break;

                case ItemType.DrawingCanvas:
                    InsertDrawingFrame();
                    break;

                default:
                    Console.WriteLine("InsertItem(): Unknown item type \"" + ((ItemType)data.Param1).ToString() + "\".");
                    break;
            }
        }

        internal void InsertBarcode(BarcodeType bcType)
        {
            // Nothing is inserted when the document is read-only. Creation and insertion errors
            // are shown in the barcode message box.
            if (!textViewGenerator.CanEdit)
                return;
            try 
            {
                BarcodeFrame bcFrame = CreateBarcodeFrame(bcType);

                // Inside a footnote section the barcode is added with -1 as its position argument.
                // Anywhere else it displaces text and moves with it.
                if (textViewGenerator.TextParts.GetItem() is NorvoZo.FootnoteSection)
                    ActiveObteZo.Barcodes.Add(bcFrame, -1);
                else
                    ActiveObteZo.Barcodes.Add(bcFrame, FrameInsertionMode.DisplaceText | FrameInsertionMode.MoveWithText);
            }
            catch (Exception exc)
            {
                ShowMessage(Resources.MSG_BOX_CAPTION_BARCODE, exc.Message);
            }
        }

        ///<summary>
        ///Create a Barcode depending on the given type
        /// An optional text can be set to the barcode.
        /// </summary>
        ///<param name="bcType">The Barcode to show</param>
        ///<param name="text">The Text to display</param>
        ///<returns>A Barcode frame with the settings to show a Barcode using the options provides</returns>
        internal static BarcodeFrame CreateBarcodeFrame(BarcodeType bcType, string text = null)
        {
            // Every barcode starts at a fixed 240 by 180 size. Text is applied only when it is
            // neither null nor empty.
            var tmpBarcode = new NorvoZo.Barcode.TXBarcodeControl()
            {
                Size = new System.Drawing.Size(240, 180),
                BarcodeType = bcType,
            };

            if (!string.IsNullOrEmpty(text))
                Extensions.SetText(tmpBarcode, text);

            return new BarcodeFrame(tmpBarcode);
        }

        void HandleInsertHypertextLink(DataContainer data)
        {
            if (!textViewGenerator.CanEdit)
                return;

            string stringValue = Encoding.UTF8.GetString(data.Data);

            try
            {
                // The JSON must deserialize to a dictionary. A missing key yields an empty string,
                // and an empty text or target aborts the insert.
                var context = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(stringValue);
                string linkText = (context.ContainsKey("linkedText")) ? (string)context["linkedText"] : "";
                string linkTarget = (context.ContainsKey("linkTarget")) ? (string)context["linkTarget"] : "";

                if (linkText.Length == 0 || linkTarget.Length == 0)
                    return;

                InsertHypertextLink(linkText, linkTarget);
            }
            catch
            {
            }
        }

        internal void InsertHypertextLink(string linkText, string linkTarget)
        {
            string targetName = linkTarget;
            HypertextLink hypTextLink = null;
            DocumentLink documentLink = null;

            bool isExternalLink = true;
            bool linkCreated = false;
            
            if (!textViewGenerator.CanEdit)
                return;

            // A leading "#" marks a link to a target inside the document. For "#intro", the name
            // "intro" is matched against DocumentTargets; anything else becomes an external
            // hypertext link.
            if (targetName.StartsWith("#"))
            {
                isExternalLink = false;
                targetName = targetName.Remove(0, 1);
            }

            if (isExternalLink)
            {
                // When GetItem returns an existing link, that link's text and target are updated
                // in place. Otherwise a new link is added and highlighted if the add succeeds.
                hypTextLink = textViewGenerator.HypertextLinks.GetItem();

                if (hypTextLink == null)
                {
                    HypertextLink hyplink = new HypertextLink(linkText, targetName) { DoubledInputPosition = true };
                    linkCreated = textViewGenerator.HypertextLinks.Add(hyplink);

                    if (linkCreated)
                        HighlightTextField(hyplink);
                }
                else
                {
                    hypTextLink.Text = linkText;
                    hypTextLink.Target = targetName;
                }
            }
            else
            {
                var documentTarget = textViewGenerator.DocumentTargets.OfType<DocumentTarget>().FirstOrDefault(dt => dt.TargetName == targetName);

                if (documentTarget != null)
                {
                    documentLink = textViewGenerator.DocumentLinks.GetItem();

                    if (documentLink == null)
                    {
                        if (documentTarget != null)
                        {
                            DocumentLink dl = new DocumentLink(linkText, documentTarget) { DoubledInputPosition = true };
                            linkCreated = textViewGenerator.DocumentLinks.Add(dl);

                            if (linkCreated)
                                HighlightTextField(dl);
                        }
                    }
                    else
                    {
                        documentLink.Text = linkText;
                        documentLink.DocumentTarget = documentTarget;
                    }
                }
                else
                {
                    // linkCreated is set here even though no link was made. It suppresses the
                    // generic "could not create" message, so only the not-found message appears.
                    linkCreated = true;
                    ShowMessage(Resources.HYPLNK_DIALOG_CAPTION, Resources.HYPLNK_DIALOG_DOC_TGT_NOT_FOUND);
                }
            }

            // The generic failure message appears only when no existing link was found and the add
            // returned false.
            if (hypTextLink == null && documentLink == null && !linkCreated)
            {
                ShowMessage(Resources.HYPLNK_DIALOG_CAPTION, Resources.HYPLNK_DIALOG_COULD_NOT_CREATE);
            }


            // The dirty flag is set on every path that passes the CanEdit check, even when no link
            // changed.
            documentState.DocumentDirty = true;
        }
        #endregion
    }
}
