/*
 * Renders a client-side document editor into an ASP.NET page and forwards load, save, data and
 * setting calls to a server-side WebSocketHandler that is looked up by this control's connection
 * ID. The ID is a fresh random GUID for each instance. It survives postbacks through control state
 * and is serialized into the page settings, so the browser and the server reach the same handler.
 * Synchronous methods throw at once when no handler is found. Async methods and most run-time
 * property setters run on a thread-pool task that polls IsReady before calling through. In design
 * mode, properties use local fields and the control renders static HTML built from embedded
 * resources.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using Microsoft.CSharp;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Globalization;

namespace NorvoZo.Web
{
    /// <summary>
    /// None keeps the Width and Height the developer set. Fill and Window both force 100% width and
    /// height. Window additionally pins the element absolutely at the top-left corner in
    /// OnPreRender.
    /// </summary>
    public enum DockStyle { None, Fill, Window };

    /// <summary>
    /// Only one instance may sit on a page, which OnLoad checks outside design mode. Culture,
    /// UICulture and WebSocketHandlerPath are locked once the control has rendered, because their
    /// values are written into the page at that moment.
    /// </summary>
    [System.ComponentModel.Designer(typeof(ObteZoDesigner))]
    [ToolboxData("<{0}:ObteZo runat=server></{0}:ObteZo>")]
    public class ObteZo : WebControl
    {
        // indicates if the client-side documenteditor has
        // already been rendered
        bool _rendered = false;


        // defines if the editor dimensions should be use in Width/Height settings
        private DockStyle _dockStyle = DockStyle.None;


        // temporary container for the Dock = Window option
        const string _tempContainerID = "__txWebControlTempContainer";

        // identifies the server-side connection of this control
        string _connectionID = Convert.ToBase64String(Guid.NewGuid().ToByteArray());

        /// <summary>
        /// Backing field for WebSocketHandlerPath. It is null until set, and the setter appends a
        /// trailing slash to any non-empty value.
        /// </summary>
        string webSocketHandlerPath;

        // default designer width and height
        Unit _defaultWidth = new Unit(100, UnitType.Percentage);
        /// <summary>
        /// Remembered sizes for Dock = None. The Width and Height setters update them whenever Dock
        /// is None, and the Dock setter restores them when switching back to None.
        /// </summary>
        Unit _defaultHeight = Unit.Pixel(500);

        // design time values
        string _formattingPrinter = "Standard";
        /// <summary>
        /// Design-time values: getters return them and setters store them only in DesignMode. At
        /// run time the same properties read from and write to the handler instead.
        /// </summary>
        EditMode _editMode = EditMode.Edit;
        /// <summary>
        /// Opaque color with RGB 240,240,240, matching the DefaultValue of 0xFFF0F0F0 on BackColor.
        /// </summary>
        Color _backColor = Color.FromArgb(255, 240, 240, 240);
        /// <summary>
        /// Matches the DefaultValue of 0xFF2B569A on StatusBarColor. The design-time status bar div
        /// writes its color as a literal rather than reading this field.
        /// </summary>
        Color _statusBarColor = Color.FromArgb(255, 43, 86, 154);
        bool _saveDocumentQuestionDialogEnabled = true;
        bool _contextMenusEnabled = true;
        bool _documentTargetMarkers = true;
        bool _tableGridLines = true;
        bool _textFrameMarkerLines = true;
        /// <summary>
        /// Both of these default to false, matching the DefaultValue(false) attributes on
        /// ControlChars and TextFieldsEditable.
        /// </summary>
        bool _controlChars;
        bool _textFieldsEditable;

        /// <summary>
        /// Gets/Sets the Dock-style for this ObteZo (None, Fill or Window).
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(DockStyle.None)]
        public DockStyle Dock
        {
            get
            {
                return _dockStyle;
            }
            set
            {
                // The field is stored before the sizes are assigned. The Width and Height setters
                // read Dock, so with Fill or Window already stored they accept the 100% values and
                // leave the remembered defaults untouched.
                _dockStyle = value;

                switch (_dockStyle)
                {
                    // Going back to None reapplies the remembered sizes. Because Dock is None by
                    // now, the setters write the same values back into the default fields.
                    case DockStyle.None:
                        this.Width = _defaultWidth;
                        this.Height = _defaultHeight;
                        break;

                    // Window and Fill share the same sizing. Only OnPreRender treats Window
                    // differently.
                    case DockStyle.Window:
                    case DockStyle.Fill:
                        this.Width = new Unit(100, UnitType.Percentage);
                        this.Height = new Unit(100, UnitType.Percentage);
                        break;
                }
            }
        }

        public ObteZo() {
            // Dock is always None here because the backing field starts at None. Both defaults and
            // the base sizes are therefore set to 100% by 500px through the overridden setters.
            if (this.Dock == DockStyle.None)
            {
                this.Width = _defaultWidth = new Unit(100, UnitType.Percentage);
                this.Height = _defaultHeight = new Unit(500, UnitType.Pixel);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Assigning Fill again runs the Dock setter once more, which reapplies 100% width and
            // height at init.
            if (this.Dock == DockStyle.Fill) {
                this.Dock = DockStyle.Fill;
            }

            // Registration is required so that SaveControlState and LoadControlState run. Without
            // it, each postback would keep the new GUID from the field initializer and reach a
            // different handler instance.
            this.Page.RegisterRequiresControlState(this);

            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Clear() removes every inline style, including any the developer added. Only the
            // absolute full-window placement remains.
            if (this.Dock == DockStyle.Window)
            {
                this.Style.Clear();
                this.Style.Add(HtmlTextWriterStyle.Position, "absolute");
                this.Style.Add(HtmlTextWriterStyle.Height, "100%");
                this.Style.Add(HtmlTextWriterStyle.Width, "100%");
                this.Style.Add(HtmlTextWriterStyle.Left, "0px");
                this.Style.Add(HtmlTextWriterStyle.Top, "0px");
            }

            base.OnPreRender(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The search starts at the page's top-level Controls and covers the whole tree. It is
            // skipped in the designer so that several instances can be placed there.
            if (!DesignMode && HasOtherInstanceInPage(this.Page.Controls, this.ID))
            {
                throw new Exception("Only one instance of NorvoZo.Web.ObteZo can be added to a page.");
            }
        }

        /// <summary>
        /// Scans the components of the design container and returns true at the first ObteZo whose
        /// ID differs. It returns false when the control has no Site.
        /// </summary>
        internal bool HasOtherInstanceInSite(ObteZo control)
        {
            if (control.Site != null)
            {
                foreach (System.Web.UI.Control otherControl in control.Site.Container.Components)
                {
                    if (otherControl is ObteZo && otherControl.ID != control.ID)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks the control tree depth-first and stops at the first ObteZo whose ID differs
        /// from the given one. The control itself is skipped by ID comparison, so a second control
        /// with the same ID is not counted.
        /// </summary>
        internal bool HasOtherInstanceInPage(ControlCollection controlCollection, string id)
        {
            // A null collection counts as "no other instance". This ends the recursion at controls
            // that have no children.
            if (controlCollection != null)
            {
                foreach (System.Web.UI.Control control in controlCollection)
                {
                    if (control is ObteZo && control.ID != id)
                        return true;
                    else if (HasOtherInstanceInPage(control.Controls, id))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Waits until the underlying editor is ready.
        /// </summary>
        /// <param name="timeoutSeconds">Maximum time to wait in seconds.</param>
        private void WaitUntilLoaded(int timeoutSeconds)
        {
            // Elapsed time is measured with the wall clock, DateTime.Now.
            DateTime start = DateTime.Now;

            // Polls IsReady every 100 ms and blocks the calling thread meanwhile. Each poll looks
            // up the handler again. With timeoutSeconds = 30, it throws once more than 30000 ms
            // have passed, after roughly 300 polls.
            while (!IsReady)
            {
                if ((DateTime.Now - start).TotalMilliseconds > timeoutSeconds * 1000)
                    throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);

                Thread.Sleep(100);
            }
        }

        #region users

        /// <summary>
        /// Gets/Sets a list of user names which are shown in the &quot;Recent users&quot; list when saving a document.</summary>
        [Browsable(false)]
        public string[] UserNames
        {
            get
            {
                // Does not wait: before a handler exists, an empty array is returned rather than
                // an exception being thrown.
                if (innerWebSocketHandler != null)
                    return innerWebSocketHandler.UserNames;
                else
                    return new string[0];
            }
            set
            {
                // The caller does not wait for this task. A null value becomes an empty array, and
                // a timeout or other exception surfaces only on the task, which nobody observes.
                Task.Run(() =>
                {
                    this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);

                    innerWebSocketHandler.UserNames = (value == null) ? new string[0] : value;
                });
            }
        }

        #endregion

        #region Load/Save Methods

        /// <summary>
        /// Loader task for loading text.
        /// </summary>
        /// <param name="path">A filesystem path to be loaded.</param>
        /// <param name="streamType">The stream to be used for this operation</param>
        /// <returns>Asynchronous task</returns>
        public async Task LoadTextAsync(String path, StreamType streamType)
        {
            // Each async method follows the same pattern. It runs on the thread pool, waits up to
            // MaxWaitSeconds for readiness, and then calls the synchronous overload. A timeout or
            // handler exception is rethrown when the returned task is awaited.
            await Task.Run(() =>
            {
                WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);

                LoadText(path, streamType);
            });
        }

        public async Task LoadTextAsync(FileStream fileStream, StreamType streamType)
        {
            await Task.Run(() =>
            {
                WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);

                LoadText(fileStream, streamType);
            });
        }

        public async Task LoadTextAsync(byte[] binaryData, BinaryStreamType binaryStreamType)
        {
            await Task.Run(() =>
            {
                WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);

                LoadText(binaryData, binaryStreamType);
            });
        }

        public async Task LoadTextAsync(string stringData, StringStreamType stringStreamType)
        {
            await Task.Run(() =>
            {
                WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);

                LoadText(stringData, stringStreamType);
            });
        }

        /// <summary>
        /// Synchronous methods only check that a handler exists. They do not wait for IsReady, so
        /// callers that may run early should use the async variants.
        /// </summary>
        public void LoadText(String path, StreamType streamType)
        {
            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.LoadText(path, streamType);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        public void LoadText(FileStream fileStream, StreamType streamType)
        {
            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.LoadText(fileStream, streamType);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        public void LoadText(byte[] binaryData, BinaryStreamType binaryStreamType)
        {
            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.LoadText(binaryData, binaryStreamType);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        public void LoadText(string stringData, StringStreamType stringStreamType)
        {
            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.LoadText(stringData, stringStreamType);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        public void SaveText(String path, StreamType streamType)
        {
            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.SaveText(path, streamType);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        public void SaveText(FileStream fileStream, StreamType streamType)
        {
            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.SaveText(fileStream, streamType);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        public void SaveText(out byte[] binaryData, BinaryStreamType binaryStreamType)
        {
            // An out parameter is passed by reference, so the caller's variable is already null if
            // the call throws because no handler is found.
            binaryData = null;

            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.SaveText(out binaryData, binaryStreamType);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        public void SaveText(out string stringData, StringStreamType stringStreamType)
        {
            // As with the binary overload, the caller's variable is null if the method throws.
            stringData = null;

            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.SaveText(out stringData, stringStreamType);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        /// <summary>
        /// The directory is stored by the handler per FileType. GetFileDirectory reads back the
        /// value for the same type.
        /// </summary>
        public void SetFileDirectory(String directory, FileType type)
        {
            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.SetFileDirectory(directory, type);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        public String GetFileDirectory(FileType type)
        {
            if (innerWebSocketHandler != null)
            {
                return innerWebSocketHandler.GetFileDirectory(type);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        public async Task SetFileDirectoryAsync(String directory, FileType type)
        {
            await Task.Run(() =>
            {
                WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);

                SetFileDirectory(directory, type);
            });
        }

        public async Task<String> GetFileDirectoryAsync(FileType type)
        {
            // The handler's directory string is returned through the task after the readiness
            // wait.
            return await Task.Run(() =>
            {
                WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);

                return GetFileDirectory(type);
            });
        }

        /// <summary>
        /// The XML file name, the XmlDocument and the FileStream overloads all go to the handler's
        /// LoadDatabase overloads, and so does LoadDataSet.
        /// </summary>
        public void LoadXMLDatabase(String fileName)
        {
            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.LoadDatabase(fileName);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        public void LoadXMLDatabase(XmlDocument xmlDocument)
        {
            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.LoadDatabase(xmlDocument);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        public void LoadDataSet(DataSet dataSet) {
            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.LoadDatabase(dataSet);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        public void LoadXMLDatabase(FileStream fileStream)
        {
            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.LoadDatabase(fileStream);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        /// <summary>
        /// The format provider is passed to the handler together with the model.
        /// </summary>
        public void LoadDataFromModel(IEnumerable model, IFormatProvider numberAndDateTimeFormat)
        {
            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.LoadDataFromModel(
                    model, numberAndDateTimeFormat);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        public void LoadDataFromModel(IEnumerable model)
        {
            if (innerWebSocketHandler != null)
            {
                // Uses the culture of the thread that makes the call. When reached through
                // LoadDataFromModelAsync, that is the thread-pool thread running the task.
                innerWebSocketHandler.LoadDataFromModel(
                    model, System.Threading.Thread.CurrentThread.CurrentCulture);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        /// <summary>
        /// The JSON string is handed to the handler's LoadJsonData without any checks here.
        /// </summary>
        public void LoadDataFromJson(string json)
        {
            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.LoadJsonData(json);
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }

        public async Task LoadXMLDatabaseAsync(String fileName)
        {
            await Task.Run(() =>
            {
                WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);

                LoadXMLDatabase(fileName);
            });
        }

        public async Task LoadXMLDatabaseAsync(XmlDocument xmlDocument)
        {
            await Task.Run(() =>
            {
                WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);

                LoadXMLDatabase(xmlDocument);
            });
        }

        public async Task LoadDataSetAsync(DataSet dataSet)
        {
            await Task.Run(() =>
            {
                WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);

                LoadDataSet(dataSet);
            });
        }

        public async Task LoadXMLDatabaseAsync(FileStream fileStream)
        {
            await Task.Run(() =>
            {
                WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);

                LoadXMLDatabase(fileStream);
            });
        }

        /// <summary>
        /// The same wait-then-forward pattern as the other async loaders, keeping the caller's
        /// format provider.
        /// </summary>
        public async Task LoadDataFromModelAsync(IEnumerable model, IFormatProvider numberAndDateTimeFormat)
        {
            await Task.Run(() =>
            {
                WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);

                LoadDataFromModel(
                    model, numberAndDateTimeFormat);
            });
        }

        public async Task LoadDataFromModelAsync(IEnumerable model)
        {
            await Task.Run(() =>
            {
                WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);

                LoadDataFromModel(model);
            });
        }

        public async Task LoadDataFromJsonAsync(string json)
        {
            await Task.Run(() =>
            {
                WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);

                LoadDataFromJson(json);
            });
        }

        /// <summary>
        /// Like the other synchronous methods, it does not wait for readiness.
        /// </summary>
        public void ResetContents()
        {
            if (innerWebSocketHandler != null)
            {
                innerWebSocketHandler.ResetContents();
            }
            else
                throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
        }
        #endregion

        /// <summary>
        /// This method gets called from the base class and outputs the client-side scripting from
        /// the embedded client-side scripting HTML file.
        /// </summary>
        /// <param name="output">The HTML-Output stream.</param>
        protected override void RenderContents(HtmlTextWriter output)
        {
            // At run time the full editor template is written. In the designer, static placeholder
            // HTML is written instead.
            if (!this.DesignMode)
            {
                RenderContentsInternal(output);
            }
            else
            {
                output.WriteLine(GetDesignTimeHtml());
            }

            // Child controls render after the editor markup.
            base.RenderContents(output);

            // Set only after output has been written. From then on, outside design mode, the
            // Culture, UICulture and WebSocketHandlerPath setters throw.
            _rendered = true;
        }

        protected override System.Object SaveControlState()
        {
            // Only the connection ID is persisted. Everything else is re-created or read from the
            // handler on each request.
            TXWebControlState state = new TXWebControlState();

            state.ConnectionID = _connectionID;

            return state;
        }

        protected override void LoadControlState(System.Object savedState)
        {
            TXWebControlState state = savedState as TXWebControlState;

            // Missing state or state of another type is ignored, which keeps the new GUID from the
            // field initializer.
            if (state == null)
                return;

            _connectionID = state.ConnectionID;
        }

        /// <summary>
        /// Renders html source to given output stream.
        /// </summary>
        /// <param name="output">HTML output stream.</param>
        private void RenderContentsInternal(HtmlTextWriter output)
        {
            // The template's __SETTINGS__ and __SCRIPT__ placeholders are filled in two passes.
            // string.Replace changes every occurrence, so injecting the settings before the script
            // keeps the script text out of the settings replacement.
            String html = ReadEmbeddedResource("editor-template.html");
            InjectHandlerURL(ref html);
            InjectJavaScript(ref html);

            output.Write(html);
        }

        private void InjectJavaScript(ref string html)
        {
            // Read from the manifest resource "NorvoZo.Web.JS.tx-document-editor.min.js", and it
            // replaces every __SCRIPT__ in the template.
            String script = ReadEmbeddedResource("JS.tx-document-editor.min.js");
            html = html.Replace("__SCRIPT__", script);
        }

        /// <summary>
        /// Replaces the settings placeholder with the client settings, including the 
        /// handler path as set by the developer and the path of the asp.net application.
        /// </summary>
        /// <param name="html">the html to be injected.</param>
        private void InjectHandlerURL(ref String html)
        {
            // The application's virtual path is normalized to end in a slash. For example, "/app"
            // becomes "/app/", while "/" stays unchanged.
            String handlerPath = HttpRuntime.AppDomainAppVirtualPath;

            if (handlerPath!="" && handlerPath != "/") {
                handlerPath += "/";
            }

            // The property names of this anonymous object become the JSON keys that the client
            // script reads. The ribbon bar and status bar are always shown, and WebSocketID ties
            // the browser to the handler with the same connection ID.
            var settings = new
            {
                TempContainerID = _tempContainerID,
                ShowRibbonBar = true,
                ShowStatusBar = true,
                WebSocketID = _connectionID,
                WebSocketHandlerPath = this.WebSocketHandlerPath,
                Culture = Culture.Name,
                UICulture = UICulture.Name,
                AppDomainAppVirtualPath = handlerPath
            };

            var serializer = new JavaScriptSerializer();

            // A null WebSocketHandlerPath is serialized as JSON null.
            string settingsJSON = serializer.Serialize(settings);

            html = html.Replace("__SETTINGS__", settingsJSON);
        }

        #region DesignTimeHTML

        string GetDesignTimeHtml()
        {
            var size = ConvertWidthAndHeight();

            var designTimeHtml = "";
            // The status bar div comes first. It uses relative positioning with top:100% and
            // margin-top:-24px to sit over the bottom 24 pixels of the main area that follows.
            designTimeHtml = designTimeHtml + GetStatusBarDiv(size.Width);
            designTimeHtml = designTimeHtml + GetWrappingDiv(size.Width, size.Height);

            return designTimeHtml;
        }

        /// <summary>
        /// Adjusts the design-time size for the 24px status bar. For Dock None with a 500px height,
        /// the main area becomes 476px. Any percentage height or width becomes 100%, so 50% becomes
        /// 100%. Fill and Window always use 100% in both directions.
        /// </summary>
        Size<Unit> ConvertWidthAndHeight()
        {
            Unit width = this.Width;
            Unit height = this.Height;

            switch (_dockStyle)
            {
                case DockStyle.None:
                    if (this.Height.Type != UnitType.Percentage)
                    {
                        // Any non-percentage unit type takes this branch, and its numeric value is
                        // treated as pixels when 24 is subtracted.
                        height = Unit.Pixel((int)(this.Height.Value - 24));
                    }
                    else
                    {
                        height = Unit.Percentage(100);
                    }
                    if (this.Width.Type == UnitType.Percentage)
                    {
                        width = Unit.Percentage(100);
                    }
                    break;

                case DockStyle.Window:
                case DockStyle.Fill:
                    height = Unit.Percentage(100);
                    width = Unit.Percentage(100);
                    break;
            }

            return new Size<Unit>(width, height);
        }

        string GetWrappingDiv(Unit width, Unit height)
        {
            StringBuilder sb = new StringBuilder();

            // The Unit values format as strings such as "476px" or "100%".
            sb.AppendLine(string.Format("<div id=\"MainTable\" style=\"background-color:#F0F0F0; margin: 0px !important; padding: 0px !important; height:{0}; width:{1};\">", height, width));

            var mainHtml = ReadEmbeddedResource("DesignTimeHtmlMain.html");
            // Image sources and inline style URLs in the resource HTML are rewritten to web
            // resource URLs before it is embedded.
            mainHtml = FixResourceUrls(mainHtml, "NorvoZo.Web");

            sb.AppendLine(mainHtml);
            sb.AppendLine("</div>");

            return sb.ToString();
        }

        string GetStatusBarDiv(Unit width)
        {
            StringBuilder sb = new StringBuilder();

            // Its 24px height matches the 24 pixels subtracted in ConvertWidthAndHeight.
            sb.AppendLine(string.Format("<div id=\"StatusBarTable\" style=\"z-index:999; position:relative; background-color:#2B569A; top:100%; margin-top:-24px; height:24px; width:{0};\">", 
                width));
            var statusBarHtml = ReadEmbeddedResource("DesignTimeHtmlStatusBar.html");
            statusBarHtml = FixResourceUrls(statusBarHtml, "NorvoZo.Web");
            sb.AppendLine(statusBarHtml);
            sb.AppendLine("</div>");

            return sb.ToString();
        }

        #endregion

        #region Adapt HTML resources
        /// <summary>
        /// The fragment is parsed as XML, so it must be well formed with a single root element, or
        /// XElement.Load throws. The result is re-serialized by XElement.ToString and is not the
        /// original text.
        /// </summary>
        string FixResourceUrls(string html, string root = "NorvoZo.Web")
        {

            var xmlDocument = XElement.Load(new StringReader(html));

            // 1. <img src="...">
            AdaptImageTags(xmlDocument, root);

            // 2. <div style="xyz: url(...)">
            AdaptStyleAttributes(xmlDocument, root);

            return xmlDocument.ToString();
        }

        void AdaptStyleAttributes(XElement xmlDocument, string root)
        {
            // Every element that has a style attribute is visited, and only the url(...) parts of
            // its value are rewritten.
            foreach (XElement node in xmlDocument.XPathSelectElements("//*[@style]"))
            {
                var style = Extensions.AttributeAnyNS(node, "style");
                var content = style.Value;
                style.Value = InlineStyleAttributeUrlResolver(content, root);


            }
        }

        void AdaptImageTags(XElement xmlDocument, string root)
        {
            foreach (XElement node in xmlDocument.XPathSelectElements("//img[@src]"))
            {
                var src = Extensions.AttributeAnyNS(node, "src");
                string url = src.Value;
                // data: URLs are kept as they are. Any other src becomes a web resource URL: for
                // example, "img/a.png" resolves to the resource "NorvoZo.Web.img.a.png".
                if (!url.StartsWith("data:"))
                {
                    src.Value = LoadEmbeddedResourceUrl(url, root);
                }
            }
        }


        private string InlineStyleAttributeUrlResolver(string html, string root = "NorvoZo.Web")
        {// url(...) reference
            // The lookbehind and lookahead keep the "url(", the optional quote and the closing ")"
            // out of the match. For example, in "background:url('img/a.png')" only "img/a.png" is
            // replaced.
            var pattern = "(?<=url\\([\"']?)[^\"'\\)]*(?=[\"']?\\))";

            return Regex.Replace(html, pattern, match =>
            {
                var url = match.Value;
                if (url.StartsWith("data:"))
                {// ignore DataUrl "url" 
                    return url;
                }
                else
                {
                    return LoadEmbeddedResourceUrl(url, root);
                }
            });
        }
        #endregion

        #region Resource Load methods
        /// <summary>
        /// Load an embedded resource into a string.
        /// </summary>
        /// <param name="resourceName">Name of the embedded resource (without "NorvoZo.Web.").</param>
        /// <returns>Content of the embedded resource.</returns>
        static internal string ReadEmbeddedResource(string resourceName)
        {
            // Resources are always read from the assembly that contains this control, under the
            // "NorvoZo.Web." prefix.
            var assembly = Assembly.GetExecutingAssembly();
            // Callers pass names relative to this prefix, such as "editor-template.html".
            var prefix = "NorvoZo.Web.";

            var resource = prefix + resourceName;
            using (Stream stream = assembly.GetManifestResourceStream(resource))
            {
                // A missing resource fails with its full manifest name, which makes a misspelled
                // path visible.
                if (stream == null) throw new Exception("Resource not found: " + resource);
                using (StreamReader reader = new StreamReader(stream))
                {
                    // StreamReader detects the encoding from a byte order mark and falls back to
                    // UTF-8.
                    return reader.ReadToEnd();
                }
            }
        }
        /// <summary>
        ///  Relative URI to embedded rerouce
        /// </summary>
        /// <param name="url">Name of the embedded resource (without "NorvoZo.Web.").</param>
        /// <param name="root">Root directory of current asp.net application</param>
        /// <returns>Relative URI</returns>
        private string LoadEmbeddedResourceUrl(string url, string root)
        {
            // Slashes become dots to form the manifest resource name. For example, "img/a.png"
            // with root "NorvoZo.Web" becomes "NorvoZo.Web.img.a.png".
            return this.Page.ClientScript.GetWebResourceUrl(this.GetType(), root + "." + url.Replace("/", "."));
        }
        /// <summary>
        /// Reads a text resource named under "Resources." (as the Web API controller asks for it)
        /// and gives its content type; null when there is no such resource.
        /// </summary>
        static internal string GetStringResourceByName(string resourceName, out string mimeType)
        {
            // Strips the first ten characters without checking that they really are "Resources.",
            // and throws if the name is shorter. For example, "Resources.img.a.png" becomes
            // "img.a.png", whose MIME type is derived from the extension.
            var name = resourceName.Substring("Resources.".Length);
            mimeType = MimeMapping.GetMimeMapping(name);

            // Checking for the resource first avoids the exception ReadEmbeddedResource throws.
            // Note that mimeType has already been set even when null is returned.
            if (Assembly.GetExecutingAssembly().GetManifestResourceInfo("NorvoZo.Web." + name) == null)
                return null;

            return ReadEmbeddedResource(name);
        }

        /// <summary>
        /// A simple pair of width and height of the same type, used with Unit by
        /// ConvertWidthAndHeight.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private struct Size<T>
        {
            public T Width;
            public T Height;
            public Size(T width, T height)
            {
                this.Width = width;
                this.Height = height;
            }
        }

        #endregion

        #region WebSocketProperties
        [DefaultValue(typeof(Unit), "500px")] public override Unit Height
        {
            get
            {
                // When docked in the designer, a fixed 500px is reported so the design surface
                // keeps a finite height. At run time the base value is returned.
                return (DesignMode && this.Dock != DockStyle.None) ? Unit.Pixel(500) : base.Height;
            }
            set
            {
                // Undocked, every value is accepted and remembered for a later return to Dock
                // None.
                if (this.Dock == DockStyle.None)
                {
                    _defaultHeight = value;
                }
                else
                {
                    // Only the numeric Value is compared, not the unit type. When docked, 50% is
                    // dropped silently while any 100-valued unit passes through.
                    if (value.Value != Unit.Percentage(100d).Value)
                        return;
                }

                base.Height = value;                
            }
        }

        [DefaultValue(typeof(Unit), "100%")] public override Unit Width
        {
            get
            {
                // When docked in the designer, 100% is reported regardless of the stored value.
                return (DesignMode && this.Dock != DockStyle.None) ? Unit.Percentage(100d) : base.Width;
            }
            set
            {
                if (this.Dock == DockStyle.None)
                {
                    _defaultWidth = value;
                }
                else
                {
                    // Same rule as Height: when docked, only values whose number is 100 reach
                    // base.Width.
                    if (value.Value != Unit.Percentage(100d).Value)
                        return;
                }

                base.Width = value;
            }
        }

        [Browsable(false)]
        public Selection Selection
        {
            // Does not wait for readiness and throws as soon as no handler is found for the
            // connection ID.
            get
            {
                if (innerWebSocketHandler != null)
                    return innerWebSocketHandler.Selection;
                else
                    throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
            }
            set
            {
                if (innerWebSocketHandler != null)
                    innerWebSocketHandler.Selection = value;
                else
                    throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
            }
        }

        /// <summary>
        /// Gets a value indicating if the underlying editor is ready.</summary>
        [Browsable(false)]
        public bool IsReady
        {
            get
            {
                // Returns false while no handler is registered for this connection ID. Otherwise
                // it returns the handler's loaded flag, which WaitUntilLoaded polls.
                return innerWebSocketHandler == null ? false : innerWebSocketHandler.AreTXComponentsLoaded;
            }
        }

        [DefaultValue(typeof(Color), "0xFFF0F0F0")]
        public override Color BackColor
        {
            // At run time the getter blocks the request thread for up to MaxWaitSeconds and then
            // throws the not-ready exception.
            get
            {
                if (this.DesignMode)
                    return this._backColor;
                else
                {
                    this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                    return innerWebSocketHandler.BackColor;
                }
            }
            set
            {
                if (this.DesignMode)
                    this._backColor = value;
                else
                {
                    // Each set starts its own task and returns at once. Two quick sets of one
                    // property are therefore not ordered by this code, and a timeout is not
                    // reported to the caller.
                    Task.Run(() =>
                    {
                        this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                        innerWebSocketHandler.BackColor = value;
                    });
                }
            }
        }

        [Category("Appearance"), DefaultValue(typeof(Color), "0xFF2B569A"),
        TypeConverter(typeof(WebColorConverter))]
        public Color StatusBarColor
        {
            // Same design-time/run-time split as BackColor. The run-time getter blocks until the
            // handler is ready.
            get
            {
                if (this.DesignMode)
                    return this._statusBarColor;
                else
                {
                    this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                    return innerWebSocketHandler.StatusBarColor;
                }
            }
            set
            {
                if (this.DesignMode)
                    this._statusBarColor = value;
                else
                {
                    Task.Run(() =>
                    {
                        this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                        innerWebSocketHandler.StatusBarColor = value;
                    });
                }
            }
        }

        [Category("Behavior")]
        [DefaultValue(EditMode.Edit)]
        public EditMode EditMode
        {
            // The run-time read waits for readiness and then returns the handler's current mode.
            get
            {
                if (this.DesignMode)
                    return _editMode;
                else
                {
                    this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                    return innerWebSocketHandler.EditMode;
                }
            }
            set
            {
                if (this.DesignMode)
                    _editMode = value;
                else
                {
                    // The change reaches the editor only after the handler reports it is loaded.
                    Task.Run(() =>
                    {
                        this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                        innerWebSocketHandler.EditMode = value;
                    });
                }
            }
        }

        [Category("Behavior")]
        [DefaultValue(true)]
        public bool SaveDocumentQuestionDialogEnabled
        {
            // The remaining behavior and appearance flags all use the same pattern: field in the
            // designer, blocking read and fire-and-forget write at run time.
            get
            {
                if (this.DesignMode)
                    return _saveDocumentQuestionDialogEnabled;
                else
                {
                    this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                    return innerWebSocketHandler.SaveDocumentQuestionDialogEnabled;
                }                    
            }
            set
            {
                if (this.DesignMode)
                    this._saveDocumentQuestionDialogEnabled = value;
                else
                {
                    Task.Run(() =>
                    {
                        this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                        innerWebSocketHandler.SaveDocumentQuestionDialogEnabled = value;
                    });
                }
            }
        }

        [Category("Behavior")]
        [DefaultValue(true)]
        public bool ContextMenusEnabled
        {
            get
            {
                if (this.DesignMode)
                    return _contextMenusEnabled;
                else
                {
                    this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                    return innerWebSocketHandler.ContextMenusEnabled;
                }
            }
            set
            {
                if (this.DesignMode)
                    this._contextMenusEnabled = value;
                else
                {
                    Task.Run(() =>
                    {
                        this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                        innerWebSocketHandler.ContextMenusEnabled = value;
                    });
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        public bool DocumentTargetMarkers
        {
            get
            {
                if (this.DesignMode)
                    return _documentTargetMarkers;
                else
                {
                    this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                    return innerWebSocketHandler.DocumentTargetMarkers;
                }
            }
            set
            {
                if (this.DesignMode)
                    this._documentTargetMarkers = value;
                else
                {
                    Task.Run(() =>
                    {
                        this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                        innerWebSocketHandler.DocumentTargetMarkers = value;
                    });
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        public bool TableGridLines
        {
            get
            {
                if (this.DesignMode)
                    return _tableGridLines;
                else
                {
                    this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                    return innerWebSocketHandler.TableGridLines;
                }
            }
            set
            {
                if (this.DesignMode)
                    this._tableGridLines = value;
                else
                {
                    Task.Run(() =>
                    {
                        this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                        innerWebSocketHandler.TableGridLines = value;
                    });
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        public bool TextFrameMarkerLines
        {
            get
            {
                if (this.DesignMode)
                    return _textFrameMarkerLines;
                else
                {
                    this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                    return innerWebSocketHandler.TextFrameMarkerLines;
                }
            }
            set
            {
                if (this.DesignMode)
                    this._textFrameMarkerLines = value;
                else
                {
                    Task.Run(() =>
                    {
                        this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                        innerWebSocketHandler.TextFrameMarkerLines = value;
                    });
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(false)]
        public bool ControlChars
        {
            get
            {
                if (this.DesignMode)
                    return _controlChars;
                else
                {
                    this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                    return innerWebSocketHandler.ControlChars;
                }
            }
            set
            {
                if (this.DesignMode)
                    this._controlChars = value;
                else
                {
                    Task.Run(() =>
                    {
                        this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                        innerWebSocketHandler.ControlChars = value;
                    });
                }
            }
        }

        /// <summary>
        /// Defaults to the invariant culture, and its Name is written into the client settings at
        /// render time.
        /// </summary>
        CultureInfo _culture = CultureInfo.InvariantCulture;

        [Category("Appearance")]
        [DefaultValue("")]
        public CultureInfo Culture
        {
            get
            {
                return _culture;
            }
            set
            {
                // After rendering, the value is already in the page, so outside design mode a
                // change is refused. A null value maps back to the invariant culture.
                if (!this.DesignMode && this._rendered == true)
                    throw new Exception(Properties.Resources.EXC_CANNOT_SET_PROP);
                else
                    _culture = value == null ? CultureInfo.InvariantCulture : value;
                
            }
        }

        CultureInfo _UICulture = CultureInfo.InvariantCulture;

        [Category("Appearance")]
        [DefaultValue("")]
        public CultureInfo UICulture
        {
            get
            {
                return _UICulture;
            }
            set
            {
                // Same rule as Culture: it is locked after render and null becomes the invariant
                // culture.
                if (!this.DesignMode && this._rendered == true)
                    throw new Exception(Properties.Resources.EXC_CANNOT_SET_PROP);
                else
                    _UICulture = value == null ? CultureInfo.InvariantCulture : value;
                
            }
        }


        [Category("Behavior")]
        [DefaultValue(false)]
        public bool TextFieldsEditable
        {
            get
            {
                if (this.DesignMode)
                    return this._textFieldsEditable;
                else
                {
                    this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                    return innerWebSocketHandler.TextFieldsEditable;
                }
            }
            set
            {
                if (this.DesignMode)
                    this._textFieldsEditable = value;
                else
                {
                    // The handler receives the value after the readiness wait.
                    Task.Run(() =>
                    {
                        this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                        innerWebSocketHandler.TextFieldsEditable = value;
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the full path of the URL where the WebSocket-handler is located.</summary>
        [Category("Behavior")]
        [DefaultValue(null)]
        public String WebSocketHandlerPath
        {
            get
            {
                return webSocketHandlerPath;
            }
            set
            {
                // Once rendered, the path is already in the client settings, so a change is
                // refused outside design mode.
                if (!this.DesignMode && this._rendered == true)
                    throw new Exception(Properties.Resources.EXC_CANNOT_SET_PROP);
                else
                    webSocketHandlerPath = value;

                // A trailing slash is added to non-empty values, so "/ws" becomes "/ws/". Null and
                // empty values are kept as they are.
                if (!String.IsNullOrEmpty(webSocketHandlerPath) && !webSocketHandlerPath.EndsWith("/"))
                {
                    webSocketHandlerPath += "/";
                }
            }
        }

        [Browsable(false)]
        public TextPartCollection TextParts
        {
            get
            {
                // Blocks for up to MaxWaitSeconds, then returns the handler's collection.
                this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                return innerWebSocketHandler.TextParts;
            }
        }

        [TypeConverter(typeof(IPAddressConverter))]
        [DefaultValue("127.0.0.1")]
        [Category("Behavior")]
        public System.Net.IPAddress ServiceAddress
        {
            get
            {
                // Reads a static member of WebSocketHandler, so the value is shared by every
                // ObteZo in the application domain.
                return NorvoZo.Web.WebSocketHandler.ServiceAddress;
            }
            set
            {
                // Setting this on one control changes the address that all instances see.
                NorvoZo.Web.WebSocketHandler.ServiceAddress = value;
            }
        }

        [DefaultValue(WebSocketHandler.DefaultServicePort)]
        [Category("Behavior")]
        public int ServicePort
        {
            get
            {
                return NorvoZo.Web.WebSocketHandler.ServicePort;
            }
            set
            {
                // Like ServiceAddress, the port is static and shared across instances.
                NorvoZo.Web.WebSocketHandler.ServicePort = value;
            }
        }

        [DefaultValue("Standard")]
        [Category("Behavior")]
        public string FormattingPrinter
        {
            get
            {
                if (this.DesignMode)
                    return this._formattingPrinter;
                else
                {
                    // The run-time read does not wait. It returns "Standard" when no handler is
                    // found.
                    if (innerWebSocketHandler != null)
                        return innerWebSocketHandler.FormattingPrinter;
                    else
                        return "Standard";
                }
            }
            set
            {
                if (!this.DesignMode)
                {
                    // At run time the value is forwarded as given. Only the design-time branch
                    // replaces null or empty with "Standard".
                    Task.Run(() =>
                    {
                        this.WaitUntilLoaded(WebSocketHandler.MaxWaitSeconds);
                        innerWebSocketHandler.FormattingPrinter = value;
                    });
                }
                else
                    this._formattingPrinter = string.IsNullOrEmpty(value) ? "Standard" : value;
            }
        }
        #endregion

        /// <summary>
        /// Looks the handler up again on every access, and the result can be null. A null check and
        /// a later use in the same method are therefore two separate lookups.
        /// </summary>
        WebSocketHandler innerWebSocketHandler { get { return WebSocketHandler.GetInstance(_connectionID); } }
    }
}
