/*
 * Extends the editor bridge with event raising, enum registration for the client, unit
 * conversions, embedded resource loading and the mail merge workflow. Each enum type becomes a map
 * from name to value and is sent to the client through SendCommand. Merge data arrives as XML or
 * JSON bytes and goes into dataSourceManager. A merge saves the current document, runs it through
 * a separate ServerObteZo instance, then either keeps the results as preview buffers or appends
 * them to the document. Merge blocks are added, edited and removed through client dialogs whose
 * Closed handlers unsubscribe themselves and act only when DialogResult is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Drawing;
using System.IO;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using Frames;
using ClientDialogs;
using Properties = NorvoZo.Web.Server.Process.Properties;

namespace App.Overlays
{
    internal partial class EditorBridge : NorvoZo.Web.Server.Process.CommandSender, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        #region "TextChanged"

        /// <summary>
        /// Invokes whatever is stored in highlightMergeBlocksHandlers, with this bridge as sender;
        /// nothing happens when no handler is attached.
        /// </summary>
        void RaiseTextChanged()
        {
            if (highlightMergeBlocksHandlers != null)
                highlightMergeBlocksHandlers(this, EventArgs.Empty);
        }

        #endregion

        #region "ApplicationModeChanged"

        /// <summary>
        /// Custom accessors store subscribers in applicationModeChangedHandler, the delegate that
        /// RaiseApplicationModeChanged invokes.
        /// </summary>
        internal event EventHandler ApplicationModeChanged
        {
            add { applicationModeChangedHandler += value; }
            remove { applicationModeChangedHandler -= value; }
        }
        /// <summary>
        /// The null check means raising with no subscribers is a no-op rather than a
        /// NullReferenceException.
        /// </summary>
        void RaiseApplicationModeChanged()
        {
            if (applicationModeChangedHandler != null)
                applicationModeChangedHandler(this, EventArgs.Empty);
        }

        #endregion

        #region "RedoExecuted"

        /// <summary>
        /// Subscribers are kept in redoExecutedHandler, which RaiseRedoExecuted invokes.
        /// </summary>
        internal event EventHandler RedoExecuted
        {
            add { redoExecutedHandler += value; }
            remove { redoExecutedHandler -= value; }
        }
        void RaiseRedoExecuted()
        {
            if (redoExecutedHandler != null)
                redoExecutedHandler(this, EventArgs.Empty);
        }

        #endregion

        #region "UndoExecuted"

        /// <summary>
        /// Subscribers to UndoExcecuted are kept in resizeHandler, the same delegate that
        /// RaiseUndoExecuted invokes, so anything else that invokes resizeHandler also reaches
        /// these subscribers.
        /// </summary>
        internal event EventHandler UndoExcecuted
        {
            add { resizeHandler += value; }
            remove { resizeHandler -= value; }
        }
        void RaiseUndoExecuted()
        {
            if (resizeHandler != null)
                resizeHandler(this, EventArgs.Empty);
        }

        #endregion

        #region "TransferCSharpTypes"

        /// <summary>
        /// Sends the client a name-to-value description of each listed enum, one TransferCSharpType
        /// command per type. This happens in the order listed, and the barcode enums come last.
        /// </summary>
        public void RegisterEnumTypes()
        {
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.ChartTemplateType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.FrameEventType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.DocumentPermissionsProperty>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.OverlayControlType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.OverlayControlMessage>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.OverlayControlStateType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.InputControlEventType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.ComboBoxStateType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.ComboBoxCommand>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.ParagraphStructureLevelEntryStateType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.ParagraphStructureLevelEntryEventType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.ImageFormat>();
            TransferCSharpEnumType<NorvoZo.ZOrder>();
            TransferCSharpEnumType<NorvoZo.Web.Server.HTMLDialogType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.RibbonTabType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.RibbonControlType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.RibbonButtonSize>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.RibbonMenuItemSize>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.RibbonMenuEventType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.RibbonButtonEventType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.RibbonControlStateType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.RibbonButtonStateType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.RibbonMenuItemBorder>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.RibbonMenuItemStateType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.RibbonTextBoxEventType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.RibbonTextBoxStateType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.RibbonCheckBoxStateType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.ListBoxEventType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.ListBoxStateType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Ribbon.ListItemStateType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Client.Dialogs.ThesaurusDialogCommand>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Client.Dialogs.PermissionsAddUserDialogCommand>();
            TransferCSharpEnumType<NorvoZo.ImageInsertionMode>();
            TransferCSharpEnumType<NorvoZo.TextFrameInsertionMode>();
            TransferCSharpEnumType<NorvoZo.FrameInsertionMode>();
            TransferCSharpEnumType<NorvoZo.ImageProvider.ImageKind>();
            TransferCSharpEnumType<NorvoZo.TabLeader>();
            TransferCSharpEnumType<NorvoZo.AutoGenerationType>();
            TransferCSharpEnumType<NorvoZo.TextFieldType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.SideBarType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Sidebars.SideBarToggleButtonEventType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Sidebars.FieldNavigatorSidebarState>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Sidebars.FieldNavigatorEventType>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Sidebars.FieldNavigatorButton>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Sidebars.CommentsSidebarState>();
            TransferCSharpEnumType<NorvoZo.Web.Server.Process.Sidebars.CommentsSidebarEventType>();

            // Any exception from the barcode registrations is swallowed, so a failure there never
            // stops the method after the earlier enums have already been sent.
            try
            {
                RegisterBarcodeTypes();
            }
            catch
            {
            }
        }
        /// <summary>
        /// The two alignment enums get explicit names, so the client sees BarcodeAlignment and
        /// BarcodeTextAlignment instead of the bare type names Alignment and TextAlignment.
        /// </summary>
        void RegisterBarcodeTypes()
        {
            TransferCSharpEnumType<NorvoZo.Barcode.BarcodeType>();
            TransferCSharpEnumType<NorvoZo.Barcode.Alignment>("BarcodeAlignment");
            TransferCSharpEnumType<NorvoZo.Barcode.TextAlignment>("BarcodeTextAlignment");
        }
        /// <summary>
        /// The generic constraint admits any struct with these interfaces, so the enum requirement
        /// is checked at run time. The client name is the optional argument, or else the type's own
        /// name.
        /// </summary>
        void TransferCSharpEnumType<T>(string name = null) where T : struct, IComparable, IFormattable, IConvertible
        {
            if (!typeof(T).IsEnum)
                throw new ArgumentException("T must be an enumerated type.");

            // Keys are member names and values are the enum values. If two members share one
            // numeric value, GetValues lists it twice, both give the same ToString name, and
            // ToDictionary throws.
            var dictionary = Enum.GetValues(typeof(T)).OfType<T>().ToDictionary(val => val.ToString(), val => val);
            var desc = new CSharpTypeDescription(name ?? typeof(T).Name, dictionary);

            SendCommand(ServerCommand.TransferCSharpType, desc);
        }

        /// <summary>
        /// Returns false at the first character outside 0-9, a-f and A-F. "1aF" gives true and
        /// "0x1F" gives false because of the x. Empty input gives true because the loop never runs.
        /// </summary>
        static bool HasHexOnly(IEnumerable<char> input)
        {
            foreach (var letter in input)
            {
                if (((letter < '0' || letter > '9')
                     && (letter < 'a' || letter > 'f')
                     && (letter < 'A' || letter > 'F')))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region "Unit Conversion Extensions"

        /// <summary>
        /// A point is 20 twips, so 250 twips gives 12.5 points.
        /// </summary>
        internal static double TwipsToPoints(int nValue)
        {
            return nValue / 20.0;
        }

        /// <summary>
        /// Math.Round uses banker's rounding: 0.025 pt gives 0.5 twips, which rounds to 0, while
        /// 0.075 pt gives 1.5, which rounds to 2.
        /// </summary>
        internal static int PointsToTwips(double nValue)
        {
            return (int)Math.Round(nValue * 20.0);
        }
        /// <summary>
        /// There are 1440 twips per inch and 25.4 mm per inch, so 10 mm gives 566.93, which rounds
        /// to 567 twips.
        /// </summary>
        internal static int MillimetersToTwips(double nValue)
        {
            return (int)Math.Round((nValue / 25.4) * 1440.0);
        }
        /// <summary>
        /// No rounding is applied here, so 567 twips gives 10.00125 mm rather than exactly 10.
        /// </summary>
        internal static double TwipsToMillimeters(int nValue)
        {
            return (nValue * 25.4) / 1440.0;
        }

        /// <summary>
        /// At 100 percent one pixel is 15 twips, and the zoom percentage divides that. For example,
        /// 10 px at 200 gives 10 * 15 * 0.5 = 75 twips. nZoomFactor is a percentage and must be
        /// non-zero.
        /// </summary>
        internal static int PixelsToTwips(int nValue, int nZoomFactor = 100)
        {
            return (int)Math.Round((nValue * 15.0) * (100.0 / nZoomFactor));
        }
        /// <summary>
        /// Converts X and Y separately, so each coordinate is rounded on its own.
        /// </summary>
        internal static System.Drawing.Point ConvertPointToTwips(System.Drawing.Point pValue, int nZoomFactor = 100)
        {
            return new System.Drawing.Point(PixelsToTwips(pValue.X, nZoomFactor), PixelsToTwips(pValue.Y, nZoomFactor));
        }
        internal static System.Drawing.Size ConvertSizeToTwips(System.Drawing.Size sValue, int nZoomFactor = 100)
        {
            return new System.Drawing.Size(PixelsToTwips(sValue.Width, nZoomFactor), PixelsToTwips(sValue.Height, nZoomFactor));
        }

        /// <summary>
        /// Rounds the double result of TwipsToPixels. For example, 100 twips at 100 percent gives
        /// 6.67, which becomes 7 px.
        /// </summary>
        internal static int TwipsToPixelsRounded(int nValue, int nZoomFactor = 100)
        {
            return (int)Math.Round(TwipsToPixels((double)nValue, nZoomFactor));
        }
        /// <summary>
        /// This is the inverse of PixelsToTwips: 150 twips at 200 percent gives 10 * 2 = 20 px.
        /// </summary>
        internal static double TwipsToPixels(double nValue, int nZoomFactor = 100)
        {
            return (nValue / 15.0) * (nZoomFactor / 100.0);
        }
        /// <summary>
        /// Both coordinates go through TwipsToPixelsRounded, so a round trip through
        /// ConvertPointToTwips can drift by a pixel.
        /// </summary>
        internal static System.Drawing.Point ConvertPointFromTwips(System.Drawing.Point pValue, int nZoomFactor = 100)
        {
            return new System.Drawing.Point(TwipsToPixelsRounded(pValue.X, nZoomFactor), TwipsToPixelsRounded(pValue.Y, nZoomFactor));
        }
        internal static System.Drawing.Size ConvertSizeFromTwips(System.Drawing.Size sValue, int nZoomFactor = 100)
        {
            return new System.Drawing.Size(TwipsToPixelsRounded(sValue.Width, nZoomFactor), TwipsToPixelsRounded(sValue.Height, nZoomFactor));
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Prefixes the message with "Server: " and sends the level as its integer value.
        /// </summary>
        internal static void SendConsoleLog(string message, ConsoleMessageLevel level, NorvoZo.Web.Server.Process.CommandSender commandSender)
        {
            var data = new LogEntry<string>("Server: " + message);
            // Every exception from sending is swallowed, including a null commandSender, so
            // logging never throws into its caller.
            try
            { commandSender.SendCommand(ServerCommand.ConsoleLog, (int)level, data); }
            catch { }

        }

        /// <summary>
        /// Renames the frame that was passed to the input dialog as its DefaultValue, using the
        /// text the user typed.
        /// </summary>
        void OnFrameNameDialogClosed(object sender, EventArgs e)
        {
            var idlg = sender as InputBoxDialog2;
            if (idlg == null)
                return;
            // Removing a newly created delegate works because delegate equality compares target
            // and method. This also keeps the dialog from calling back here on a later close.
            idlg.Closed -= new EventHandler(OnFrameNameDialogClosed);

            if (!idlg.DialogResult)
                return;

            var o = idlg.DefaultValue as NorvoZo.FrameBase;
            if (o == null)
                return;

            // If the Name setter throws, its message is shown to the client under the objects
            // caption, and the frame keeps its old name.
            try
            {
                o.Name = idlg.Text2;
            }
            catch (System.Exception ex)
            {
                InfoMessageBoxClient(Properties.Resources.MSG_BOX_CAPTION_OBJECTS, ex.Message);
            }
        }

        void SendServerEvent()
        {
            // Sends a ServerEvent command with the fixed parameter 0.
            this.SendCommand(ServerCommand.ServerEvent, 0);
        }




        /// <summary>
        /// Copies the named manifest resource into memory. The stream's Position is left at its end
        /// after CopyTo, so callers must reset it before reading.
        /// </summary>
        internal static System.IO.MemoryStream GetResourceStream(string sResourceName)
        {
            var ms = new System.IO.MemoryStream();
            try
            {
                // GetManifestResourceStream returns null for an unknown name. CopyTo then throws,
                // and the catch turns that into a null result.
                using (var assemblyStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(sResourceName))
                {
                    assemblyStream.CopyTo(ms);
                }
            }
            catch
            {
                return null;
            }
            return ms;
        }



        /// <summary>
        /// An unknown resource name gives a null stream, and the StreamReader constructor then
        /// throws ArgumentNullException. LoadDialogHtml relies on that behaviour.
        /// </summary>
        internal static string ReadResourceText(string sResource)
        {
            using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(sResource))
            using (var reader = new System.IO.StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Builds the resource name from the dialog name. For example, "thesaurus" becomes
        /// NorvoZo.Web.Server.Process.Client.Dialogs.html.thesaurus.html.
        /// </summary>
        internal static string LoadDialogHtml(string dialog)
        {
            try
            {
                return ReadResourceText(string.Format("NorvoZo.Web.Server.Process.Client.Dialogs.html.{0}.html", dialog));
            }
            catch (System.Exception ex) when (ex is System.IO.FileNotFoundException || ex is ArgumentNullException)
            {
                return "<div class=\"txDialog\"><h1>DIALOG RESOURCES NOT FOUND.</h1></div>";
            }
        }



        /// <summary>
        /// The client names an item by a hash code it received earlier. That hash code is matched
        /// against GetHashCode of the live merge blocks or document targets.
        /// </summary>
        void ScrollToItem(NorvoZo.Web.Server.ItemType itemType, string jsonData)
        {
            // Deserializing sits outside the try, so malformed JSON or a result that is not a
            // dictionary throws to the caller.
            var data = (Dictionary<string, object>)NorvoZo.Web.Server.Json.JsonConvert.DeserializeObject(jsonData);

            try
            {
                // Item types other than these two are ignored.
                switch (itemType)
                {
                    case NorvoZo.Web.Server.ItemType.DocumentTarget:
                        // Unboxing to int needs the deserializer to have produced a boxed int. A
                        // missing key or another numeric type throws, and the catch below only
                        // logs it.
                        var hashCode = (int)data["hashcode"];
                        this.ScrollToDocumentTarget(hashCode);
                        break;

                    case NorvoZo.Web.Server.ItemType.MergeBlock:
                        hashCode = (int)data["hashcode"];
                        this.ScrollToSubTextPart(hashCode);
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} in TXWrapper.ScrollToItem: {1}", ex.GetType().Name, ex.Message);
            }
        }



        /// <summary>
        /// Scrolls to the first sub text part of textPart whose hash code matches; if none matches,
        /// nothing happens.
        /// </summary>
        void ScrollToSubTextPart(int hashcode)
        {
            var subTextPart = this.textPart.GetSubTextPartArray().FirstOrDefault(p => p.GetHashCode() == hashcode);
            if (subTextPart != null)
            {
                subTextPart.ScrollTo();
            }

        }

        void ScrollToDocumentTarget(int hashcode)
        {
            // Searches the document targets of textViewGenerator, not those of textPart, and
            // ignores an unknown hash code.
            var documentTarget = textViewGenerator.GetDocumentTargets().FirstOrDefault(t => t.GetHashCode() == hashcode);
            if (documentTarget != null)
            {
                documentTarget.ScrollTo();
            }
        }


        void OnApplicationModeRequested(DataContainer command)
        {
            // Param1 carries the mode as a value that is cast directly to ApplicationMode.
            var applicationMode = (NorvoZo.Web.Server.ApplicationMode)command.Param1;

            this.SetApplicationMode2(applicationMode);
        }

        /// <summary>
        /// Normal leaves the preview only when it is active. MailMergePreview opens the merge
        /// dialog instead of switching the mode directly.
        /// </summary>
        internal void SetApplicationMode2(NorvoZo.Web.Server.ApplicationMode applicationMode)
        {
            switch (applicationMode)
            {
                case NorvoZo.Web.Server.ApplicationMode.Normal:
                    this.LeaveMailMergePreview();
                    break;

                case NorvoZo.Web.Server.ApplicationMode.MailMergePreview:
                    this.ShowMergeDialog();
                    break;

                default:
                    Console.WriteLine("SetApplicationMode(): Unknown application mode \"" + applicationMode.ToString() + "\".");
                    break;
            }
        }
        void LeaveMailMergePreview()
        {
            // The guard makes a request for Normal harmless when the preview is not active.
            if (this.ApplicationMode == NorvoZo.Web.Server.ApplicationMode.MailMergePreview)
            {
                ExitMailMergePreview();
            }
        }


        #endregion
        #region Embedded File Request Helpers

        /// <summary>
        /// Reads the resource with a NorvoZo.Web.Server.Process. prefix in 4096-byte chunks until
        /// Read returns 0, then returns the collected bytes.
        /// </summary>
        public static byte[] GetProcessResourceBytes(string sResourceName)
        {
            byte[] aRetVal = new byte[4096];
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

            sResourceName = "NorvoZo.Web.Server.Process." + sResourceName;

            try
            {
                using (MemoryStream mStream = new MemoryStream())
                {
                    // A missing resource gives a null stream, which makes the BinaryReader
                    // constructor throw. Like any other failure, that ends in a null return.
                    using (System.IO.BinaryReader reader = new System.IO.BinaryReader(assembly.GetManifestResourceStream(sResourceName)))
                    {
                        while (true)
                        {
                            int n = reader.Read(aRetVal, 0, aRetVal.Length);
                            if (n <= 0) break;
                            mStream.Write(aRetVal, 0, n);
                        }

                        return mStream.ToArray();
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Applies the same prefix as GetProcessResourceBytes and returns null if the resource is
        /// missing or cannot be read.
        /// </summary>
        public static string GetProcessResourceText(string sResourceName)
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

            sResourceName = "NorvoZo.Web.Server.Process." + sResourceName;

            try
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(assembly.GetManifestResourceStream(sResourceName)))
                {
                    return reader.ReadToEnd();
                }
            }
            catch
            {
                return null;
            }
        }




        /// <summary>
        /// Dispatches on the data format, and other DataBaseType values are ignored. Any exception
        /// is shown to the client as an error message box instead of being thrown.
        /// </summary>
        internal void LoadData(byte[] arrData, NorvoZo.Web.Server.DataBaseType dataBaseType,
            bool bIsMasterData)
        {
            try
            {
                switch (dataBaseType)
                {
                    case NorvoZo.Web.Server.DataBaseType.XML:
                        LoadXmlData(arrData, bIsMasterData);
                        break;

                    case NorvoZo.Web.Server.DataBaseType.JSON:
                        LoadJsonData(arrData, bIsMasterData);
                        break;
                }
            }
            catch (Exception ex)
            {
                InfoMessageBoxClient(Properties.Resources.MSG_BOX_CAPTION_ERR_MSG, ex.Message);
            }
        }
        void LoadXmlData(byte[] arrData,
            bool bIsMasterData)
        {
            var ds = new System.Data.DataSet();

            // A document containing a DTD throws XmlException, and the null resolver keeps the
            // reader from resolving external resources.
            using (var ms = new MemoryStream(arrData))
            using (var reader = System.Xml.XmlReader.Create(ms, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null }))
                ds.ReadXml(reader);

            // The same DataSet is handed to dataSourceManager and kept in dataSet.
            dataSourceManager.LoadDataSet(ds);

            dataSet = ds;
            // Clearing dataTableInfo means a later merge does not apply a master table chosen for
            // the previous data, because MergeToResults and MergeIntoDocument assign it only when
            // it is non-null.
            dataTableInfo = null;


            // XML data is marked as having editable relations; JSON loading sets this flag to
            // true.
            HasReadOnlyDataRelations = false;
        }

        /// <summary>
        /// Follows the same path as LoadXmlData, but reads from a string instead of bytes.
        /// </summary>
        internal void LoadXmlString(string xmlData, bool isMasterData = true)
        {
            var ds = new System.Data.DataSet();

            using (var sr = new StringReader(xmlData))
            using (var reader = System.Xml.XmlReader.Create(sr, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null }))
                ds.ReadXml(reader);

            dataSourceManager.LoadDataSet(ds);

            dataSet = ds;
            dataTableInfo = null;


            HasReadOnlyDataRelations = false;
        }
        void LoadJsonData(byte[] arrData, bool bIsMasterData)
        {
            // The bytes are decoded as UTF-8 and then handled exactly as a JSON string from the
            // client.
            var jsonString = System.Text.Encoding.UTF8.GetString(arrData);


            LoadJsonString(jsonString, bIsMasterData);


        }

        /// <summary>
        /// JSON goes straight into dataSourceManager, so no DataSet is kept and dataSet is set to
        /// null.
        /// </summary>
        internal void LoadJsonString(string jsonString, bool isMasterData = true)
        {
            this.dataSourceManager.LoadJson(jsonString);


            this.dataSet = null;
            this.dataTableInfo = null;


            this.HasReadOnlyDataRelations = true;
        }

        /// <summary>
        /// Requires edit rights and a non-empty selection. The dialog only collects a name, and the
        /// block is created in OnMergeBlockNameDialogClosed.
        /// </summary>
        internal void ShowMergeBlockNameDialog()
        {
            if (!textViewGenerator.CanEdit)
                return;

            if (this.textPart.Selection.Length == 0)
            {
                InfoMessageBoxClient(Properties.Resources.MSG_BOX_CAPTION_MERGEBLOCK, Properties.Resources.MAILMERGE_MSG_NO_TEXT_SELECTED);
                return;
            }

            var idlg = new InputBoxDialog2(Properties.Resources.INPUT_BOX_DLG_TITLE_BLOCK_NAME, this);
            idlg.Closed += OnMergeBlockNameDialogClosed;
            idlg.Show();
        }

        void OnMergeBlockNameDialogClosed(object sender, EventArgs e)
        {
            var idlg = sender as InputBoxDialog2;
            if (idlg == null)
                return;
            idlg.Closed -= new EventHandler(OnMergeBlockNameDialogClosed);


            if (!idlg.DialogResult)
                return;

            var sName = idlg.Text2;
            if (sName == string.Empty)
                return;

            // The merge block prefix is prepended to the typed name, and the part is added with id
            // 0. For example, "Orders" becomes the prefix followed by Orders.
            var subTextPart = new NorvoZo.SubTextPart(NorvoZo.DocumentServer.MailMerge.MergeBlockNamePrefix + sName, 0);

            // The add result goes to ShowAddMergeBlockError whatever its value, so that method
            // decides whether anything is shown.
            var result = this.textViewGenerator.SubTextParts.Add(subTextPart);
            ShowAddMergeBlockError(result);
        }


        /// <summary>
        /// Opens the dialog that edits existing merge blocks and needs at least one block to show.
        /// Changes are applied in OnMergeFieldDialogClosed.
        /// </summary>
        internal void ShowMergeFieldDialog()
        {
            if (!textViewGenerator.CanEdit)
                return;

            var mergeBlocks = CollectMergeBlocks();

            if (mergeBlocks.Count == 0)
            {
                InfoMessageBoxClient(Properties.Resources.MSG_BOX_CAPTION_MERGEBLOCK,
                    string.Format(NorvoZo.Web.Server.Process.Properties.Resources.MAILMERGE_MSG_DOC_DOES_NOT_CONTAIN_ANY,
                        Properties.Resources.MAILMERGE_MSG_MERGE_BLOCKS));
                return;
            }



            var idlg = new EditMergeBlocksDialog2(mergeBlocks, this);
            idlg.Closed += new EventHandler(OnMergeFieldDialogClosed);
            idlg.Show();
        }

        void OnMergeFieldDialogClosed(object sender, EventArgs e)
        {
            var idlg = sender as EditMergeBlocksDialog2;
            if (idlg == null)
                return;
            idlg.Closed -= new EventHandler(OnMergeFieldDialogClosed);


            if (!idlg.DialogResult)
                return;



            // Deleted blocks are removed first, by hash code, and entries without a hash code are
            // skipped. After that, filter and sort settings are applied per hash code, and renames
            // come last.
            foreach (var item in idlg.DeletedBlocks)
                if (item.HashCode.HasValue)
                    RemoveSubTextPart(item.HashCode.Value);

            foreach (KeyValuePair<int, FilterAndSortInfo> entry in idlg.FilterSortByHash)
                this.ApplyMergeBlockSettings(entry.Key, entry.Value);

            foreach (var item in idlg.RenamedBlocks)
            {
                this.RenameMergeBlock(item);
            }
        }

        /// <summary>
        /// Writes the merge fields as one paragraph separated by spaces, for example «A» «B» «C»
        /// followed by a line break. It then wraps that span in a merge block, all inside one undo
        /// action.
        /// </summary>
        void InsertParagraphMergeBlock(string name, string[] sMergeFieldNames, FilterAndSortInfo filterAndSortingSet = null)
        {
            // A line break is inserted first when the caret is mid-line, so the block starts a
            // paragraph of its own.
            if (this.textPart.InputPosition.Column != 0)
                this.textPart.Selection.Text = Environment.NewLine;

            var beforeInsertTarget = this.textPart.InputPosition.TextPosition;

            this.textPart.BeginUndoAction("Insert Merge Block");

            for (int i = 0; i < sMergeFieldNames.Length; i++)
            {
                var field = CreateMergeField(sMergeFieldNames[i]);
                // Moves the caret to just before the end of the new field, so the following space
                // or line break lands after the field's text.
                this.textPart.InputPosition = new NorvoZo.InputPosition(field.Start + field.Length - 1, NorvoZo.TextFieldPosition.BeforeEnd);

                // The last field gets no trailing space; the line break after the loop ends the
                // paragraph instead.
                if (i == sMergeFieldNames.Length - 1) break;

                this.textPart.Selection.Text = " ";
            }

            this.textPart.Selection.Text = Environment.NewLine;

            var afterInsertTarget = this.textPart.InputPosition.TextPosition;

            // The start is one past the recorded position, and the length is how far the caret
            // advanced. For example, before 100 and after 120 give start 101 and length 20.
            var part = new NorvoZo.SubTextPart(NorvoZo.DocumentServer.MailMerge.MergeBlockNamePrefix + name, 0, beforeInsertTarget + 1, afterInsertTarget - beforeInsertTarget);

            if (filterAndSortingSet != null)
                new NorvoZo.DocumentServer.DataSources.MergeBlockInfo(part) { Filters = filterAndSortingSet.Filters.ToList(), SortingInstructions = filterAndSortingSet.SortingInstructions.ToList() }.Apply();

            var result = this.textPart.SubTextParts.Add(part);

            this.textPart.Selection.Length = 0;

            // The undo action is closed before Undo, so a failed add reverts the whole grouped
            // insertion as one step before the error is shown.
            if (result != NorvoZo.SubTextPartCollection.AddResult.OK)
            {
                this.textPart.EndUndoAction();
                this.textPart.Undo();
                ShowAddMergeBlockError(result);
                return;
            }
            RefreshHighlighting();
            this.textPart.EndUndoAction();
        }
        /// <summary>
        /// Builds a table with one data row, plus a header row when asked, containing one column
        /// per field name. The data row is then registered as a merge block inside one undo action.
        /// </summary>
        void InsertMergeBlockTable(string name, string[] sMergeFieldNames, bool bInsertHeaders, FilterAndSortInfo filterAndSortingSet = null)
        {
            var tableID = CreateUniqueTableId(this.textPart);

            int nRows = bInsertHeaders ? 2 : 1;
            // headerRow holds the index of the row that receives the merge fields: 2 with headers
            // and 1 without.
            int headerRow = nRows;

            this.textPart.BeginUndoAction("Insert Merge Block");

            this.textPart.Tables.Add(nRows, sMergeFieldNames.Length, tableID);

            var table = this.textPart.Tables.GetItem(tableID);
            if (table == null)
                return;

            if (bInsertHeaders)
                table.Rows.GetItem(1).IsHeader = true;

            // Header cells get activeColor and a bold white label showing the field name. Data
            // cells get bodyCellColor and a merge field, which is inserted at the collapsed
            // selection.
            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (bInsertHeaders)
                {
                    var tbl = table.Cells.GetItem(1, i + 1);
                    ApplyCellFormat(tbl, activeColor, 200);
                    tbl.Select();
                    this.textPart.Selection.Length = 0;
                    this.textPart.Selection.Bold = true;
                    this.textPart.Selection.ForeColor = Color.White;
                    this.textPart.Selection.Text = sMergeFieldNames[i];
                }
                var tbl2 = table.Cells.GetItem(headerRow, i + 1);
                ApplyCellFormat(tbl2, bodyCellColor, 100);
                tbl2.Select();
                this.textPart.Selection.Length = 0;

                CreateMergeField(sMergeFieldNames[i]);
            }

            // The data row is selected right before the part is added; the part is created without
            // a position or length of its own.
            var selectRow = bInsertHeaders ? 2 : 1;
            var row = table.Rows.GetItem(selectRow);
            row.Select();

            var part = new NorvoZo.SubTextPart(NorvoZo.DocumentServer.MailMerge.MergeBlockNamePrefix + name, 0);

            if (filterAndSortingSet != null)
                new NorvoZo.DocumentServer.DataSources.MergeBlockInfo(part) { Filters = filterAndSortingSet.Filters.ToList(), SortingInstructions = filterAndSortingSet.SortingInstructions.ToList() }.Apply();

            var result = this.textPart.SubTextParts.Add(part);

            this.textPart.Selection.Length = 0;

            // As in InsertParagraphMergeBlock, a failed add closes the undo action and undoes the
            // whole table before showing the error.
            if (result != NorvoZo.SubTextPartCollection.AddResult.OK)
            {
                this.textPart.EndUndoAction();
                this.textPart.Undo();
                ShowAddMergeBlockError(result);
                return;
            }
            RefreshHighlighting();
            this.textPart.EndUndoAction();
        }


        /// <summary>
        /// Merges the current document with recordCount records and keeps the results in
        /// imageBuffers for the preview. A pending master table is applied once and then cleared.
        /// </summary>
        void MergeToResults(int recordCount)
        {
            ShowWaitDialog();

            if (this.dataTableInfo != null)
            {
                // An exception from assigning the master table is ignored, and the merge goes
                // ahead with the manager's current table.
                try { this.dataSourceManager.MasterDataTableInfo = this.dataTableInfo; }
                catch { }
                this.dataTableInfo = null;
            }


            byte[] docStream;
            this.textViewGenerator.Save(out docStream, NorvoZo.BinaryStreamType.InternalUnicodeFormat);

            // The merge uses its own ServerObteZo, which is disposed when the block ends.
            using (NorvoZo.ServerObteZo mergeNorvoZo = new NorvoZo.ServerObteZo())
            {
                mergeNorvoZo.Create();
                // The List copy is made inside the using block, so every result exists before
                // mergeNorvoZo is disposed.
                this.imageBuffers = new List<byte[]>(this.dataSourceManager.Merge(docStream, recordCount, mergeNorvoZo));
            }

            this.ShowFirstPreview();

            this.HideWaitDialog();
        }

        /// <summary>
        /// Returns silently before any wait dialog when dataSourceManager reports that merging is
        /// not possible.
        /// </summary>
        internal void MergeDocuments()
        {
            if (!this.dataSourceManager.IsMergingPossible)
                return;

            ShowWaitDialog();

            MergeIntoDocument();

            this.ShowFirstPreview();

            this.HideWaitDialog();
        }

        /// <summary>
        /// Merges every record into the document itself: the template is saved first, its merge
        /// blocks are removed, and each merged result is appended.
        /// </summary>
        void MergeIntoDocument()
        {
            byte[][] resultSet = new byte[0][];

            if (this.dataTableInfo != null)
            {
                try { this.dataSourceManager.MasterDataTableInfo = this.dataTableInfo; }
                catch { }
                this.dataTableInfo = null;
            }


            byte[] docStream;
            this.textViewGenerator.Save(out docStream, NorvoZo.BinaryStreamType.InternalUnicodeFormat);

            using (NorvoZo.ServerObteZo mergeNorvoZo = new NorvoZo.ServerObteZo())
            {
                mergeNorvoZo.Create();
                // ToArray runs inside the using block, so all results are produced while
                // mergeNorvoZo is still alive.
                resultSet = this.dataSourceManager.Merge(docStream, mergeNorvoZo).ToArray();
            }

            // The blocks are removed only after the template has been saved, so the merge still
            // sees them, and the appended results do not repeat them.
            this.RemoveMergeBlocksFromDocument();

            foreach(var resultByteArray in resultSet)
                textViewGenerator.Append(resultByteArray, NorvoZo.BinaryStreamType.InternalUnicodeFormat, NorvoZo.AppendSettings.ApplyTextFormatting);
        }


        /// <summary>
        /// Returns null when the document cannot be edited. Otherwise it adds the built field to
        /// textPart's ApplicationFields and returns it.
        /// </summary>
        internal NorvoZo.DocumentServer.Fields.MergeField CreateMergeField(string sFieldName)
        {
            if (!textViewGenerator.CanEdit)
                return null;

            var mergeField = BuildMergeField(sFieldName);
            this.textPart.ApplicationFields.Add(mergeField.ApplicationField);

            return mergeField;
        }
        /// <summary>
        /// Editability and highlighting come from the bridge's fieldsEditable and
        /// highlightMergeFields settings. For example, "City" gets the name City and the visible
        /// text «City». A null or empty name leaves both unset.
        /// </summary>
        NorvoZo.DocumentServer.Fields.MergeField BuildMergeField(string sFieldName)
        {
            var mergeField = new NorvoZo.DocumentServer.Fields.MergeField();
            mergeField.ApplicationField.DoubledInputPosition = true;
            mergeField.ApplicationField.Editable = fieldsEditable;
            mergeField.ApplicationField.HighlightMode = highlightMergeFields ? NorvoZo.HighlightMode.Always : NorvoZo.HighlightMode.Never;


            if (!string.IsNullOrEmpty(sFieldName))
            {
                mergeField.Name = sFieldName;
                mergeField.Text = "«" + sFieldName + "»";
            }

            return mergeField;
        }
        /// <summary>
        /// Decodes the UTF-8 argument into a dictionary and dispatches it by field type. NextField
        /// uses no data, and unknown types are only logged.
        /// </summary>
        void InsertFieldFromJson(NorvoZo.Web.Server.FieldType fieldType, byte[] arrData)
        {
            string argument = System.Text.Encoding.UTF8.GetString(arrData);

            Dictionary<string, object> serializedData = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(argument);

            switch (fieldType)
            {
                case NorvoZo.Web.Server.FieldType.MergeField:
                    InsertMergeField(serializedData);
                    break;

                case NorvoZo.Web.Server.FieldType.IfField:
                    InsertIfField(serializedData);
                    break;

                case NorvoZo.Web.Server.FieldType.IncludeTextField:
                    InsertIncludeTextField(serializedData);
                    break;

                case NorvoZo.Web.Server.FieldType.DateField:
                    InsertDateField(serializedData);
                    break;

                case NorvoZo.Web.Server.FieldType.NextField:
                    InsertNextField();
                    break;

                case NorvoZo.Web.Server.FieldType.NextIfField:
                    InsertNextIfField(serializedData);
                    break;

                default:
                    Console.WriteLine("InsertFieldAdapter(): Unknown field type \"" + fieldType.ToString() + "\".");
                    break;
            }
        }


        #endregion
    }
}
