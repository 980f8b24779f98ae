using System;
using System.Drawing;
using System.Globalization;
using System.Xml.Serialization;
using NorvoZo.Web;

namespace NorvoZo.Web.MVC
{
	/// <summary>
	/// Provides the settings for the ObteZo 
	/// </summary>
	/// <example>
	/// Below is an example of how to create a ObteZo with a ObteZoSettings parameter: 
	/// <code>
	/// ObteZoSettings settings = new NorvoZo.Web.MVC.ObteZoSettings();
	/// settings.Width = "Width";
	/// settings.Height = "Height";
	/// settings.DocumentTargetMarkers = false;
    /// settings.WebSocketURL = "wss://[MYPRODUCTION]";
	/// 
	/// new NorvoZo.Web.MVC.ObteZo(settings);
	/// </code>
	/// </example>
	public class ObteZoSettings
	{
		/// <summary>
		/// The default API route.
		/// </summary>
		internal const string DefaultAPIRoute = "api/";
		/// <summary>
		/// The default web socket reconnect timeout, in seconds.
		/// </summary>
		internal const double DefaultReconnectTimeout = 30.0;

		/// <summary>
		/// Null means "not set". APIRoute then returns the default, and IsApiRouteSet can tell an
		/// explicit value apart from the fallback.
		/// </summary>
		private string m_apiRoute = null;
		private string[] m_userNames = new string[] { };
		private double m_reconnectTimeout = DefaultReconnectTimeout;
		private string m_webSocketURL = "";

		/// <summary>
		/// These are kept as Unit values; Width and Height store their text forms, "100%" and
		/// "500px".
		/// </summary>
		internal static readonly Unit DefaultWidth = Unit.Percentage(100);
		internal static readonly Unit DefaultHeight = Unit.Pixel(500);

		/// <summary>
		/// Gets or sets the obtezo's width.
		/// </summary>
		/// <remarks>The default width is 100%.</remarks>
		public string Width { get; set; } = DefaultWidth.ToString();

		/// <summary>
		/// Gets or sets the obtezo's height.
		/// </summary>
		/// <remarks>The default height is 500px.</remarks>
		public string Height { get; set; } = DefaultHeight.ToString();

		/// <summary>
		/// Show the beginning and the end of the target markers at the beginning and at the end of a document.
		/// </summary>
		/// <remarks>The default value is true.</remarks>
		public bool DocumentTargetMarkers { get; set; } = true;

		/// <summary>
		/// Gets or sets the default directory for documents.
		/// </summary>
		/// <remarks>The default value is the app's root.</remarks>
		public string DocumentFileDirectory { get; set; } = "";

		/// <summary>
		/// Gets or sets the default directory for databases.
		/// </summary>
		/// <remarks>The default value is the app's root.</remarks>
		public string DatabaseFileDirectory { get; set; } = "";

		/// <summary>
		/// Gets or sets the default directory for images.
		/// </summary>
		/// <remarks>The default value is the app's root.</remarks>
		public string ImageFileDirectory { get; set; } = "";

		/// <summary>
		/// Gets or sets the background color.
		/// </summary>
		/// <remarks>The default color is (255, 255, 255, 255).</remarks>
		public Color BackColor { get; set; } = DefaultColors.Background;

		/// <summary>
		/// Gets or sets the status bar background color.
		/// </summary>
		/// <remarks>The default color is (255, 43, 86, 154).</remarks>
		public Color StatusBarColor { get; set; } = DefaultColors.StatusBar;

		/// <summary>
		/// Gets or sets the API route the obtezo will send the request to.
		/// </summary>
		public string APIRoute
		{
			// An empty string is returned as is, not replaced by the default. GetValues then turns
			// it into "/".
			get { return m_apiRoute != null ? m_apiRoute : DefaultAPIRoute; }
			set { m_apiRoute = value; }
		}


		/// <summary>
		/// Gets or sets the obtezo's edit mode.
		/// </summary>
		/// <remarks>The default mode is edit mode.</remarks>
		public EditMode EditMode { get; set; } = EditMode.Edit;

		/// <summary>
		/// Gets or sets the obtezo's dock style.
		/// </summary>
		public DockStyle Dock { get; set; } = DockStyle.None;

		/// <summary>
		/// Gets or sets if the obtezo has context menus enabled or disabled.
		/// </summary>
		/// <remarks>The default value is true.</remarks>
		public bool ContextMenusEnabled { get; set; } = true;

		/// <summary>
		/// Gets or sets if the save document dialog on window close should show up.
		/// </summary>
		/// <remarks>The default value is true.</remarks>
		public bool SaveDocumentQuestionDialogEnabled { get; set; } = true;

		/// <summary>
		/// Gets or sets if the render settings control whitespaces.
		/// </summary>
		public bool ControlChars { get; set; } = false;

		/// <summary>
		/// Gets or sets if the obtezo shows table lines.
		/// </summary>
		/// <remarks>The default value is true.</remarks>
		public bool TableGridLines { get; set; } = true;

		/// <summary>
		/// Gets or sets if the obtezo shows the text frame's container edges.
		/// </summary>
		/// <remarks>The default value is true.</remarks>
		public bool TextFrameMarkerLines { get; set; } = true;

		/// <summary>
		/// Gets or sets if the text field in a document can be edited directly.
		/// </summary>
		/// <remarks>This value is primarily used to edit document templates.</remarks>
		public bool TextFieldsEditable { get; set; } = false;

		/// <summary>
		/// Gets or sets the culture for the obtezo.
		/// </summary>
		/// <remarks>This will change currency and other culture-dependent symbols.</remarks>
		public CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;

		/// <summary>
		/// Gets or sets the UI Culture for the obtezo.
		/// </summary>
		public CultureInfo UICulture { get; set; } = CultureInfo.InvariantCulture;

		/// <summary>
		/// Gets or sets the output printing device.
		/// </summary>
		public string FormattingPrinter { get; set; }

		/// <summary>
		/// Structure containing default colors for the obtezo.
		/// </summary>
		internal static class DefaultColors
		{
			/// <summary>
			/// Default color for the obtezo's background.
			/// </summary>
			public static readonly Color Background = Color.FromArgb(255, 255, 255, 255);

			/// <summary>
			/// Default color for the status bar.
			/// </summary>
			public static readonly Color StatusBar = Color.FromArgb(255, 43, 86, 154);
		}

		/// <summary>
		/// Gets or sets the user names used in change tracking and comments.
		/// </summary>
		public string[] UserNames
		{
			get { return m_userNames; }
			set
			{
				// Null becomes an empty array, so readers and the Clone call in the copy
				// constructor never see null.
				m_userNames = value;
				if (m_userNames == null)
				{
					m_userNames = new string[] { };
				}
			}
		}

		/// <summary>
		/// Gets or sets the web socket re-connect timeout.
		/// </summary>
		public double ReconnectTimeout
		{
			get
			{
				return m_reconnectTimeout;
			}
			set
			{
				// Clamped to at least 1, so 0 or a negative value becomes 1.0.
				m_reconnectTimeout = Math.Max(1, value);
			}
		}

		/// <summary>
		/// Gets or sets the web socket URL to override secure vs. insecure protocol.
		/// </summary>
		public string WebSocketURL
		{
			get
			{
				return m_webSocketURL;
			}
			set
			{
				// Null is stored as "", so the value sent to the page is never null.
				m_webSocketURL = (value ?? "");
			}
		}

		/// <summary>
		/// Gets or sets the component's render mode.
		/// </summary>
		public ComponentRenderMode RenderMode { get; set; } = ComponentRenderMode.Bitmap;

		/// <summary>
		/// Gets or sets the web socket protocols.
		/// </summary>
		[XmlIgnore]
		public string[] WebSocketProtocols { get; set; } = { };

		/// <summary>
		/// Instantiates a new instance of ObteZoSettings.
		/// </summary>
		public ObteZoSettings() { }

		/// <summary>
		/// Instantiates a copy from an existing instance.
		/// </summary>
		/// <param name="otherSettings">The settings to copy.</param>
		public ObteZoSettings(ObteZoSettings otherSettings)
		{
			this.Width = otherSettings.Width;
			this.Height = otherSettings.Height;
			this.DocumentTargetMarkers = otherSettings.DocumentTargetMarkers;

			// The field is copied directly, not through the property, so an unset route stays
			// unset instead of becoming "api/".
			this.m_apiRoute = otherSettings.m_apiRoute;

			this.Dock = otherSettings.Dock;

			this.DocumentFileDirectory = otherSettings.DocumentFileDirectory;
			this.ImageFileDirectory = otherSettings.ImageFileDirectory;
			this.DatabaseFileDirectory = otherSettings.DatabaseFileDirectory;

			this.BackColor = otherSettings.BackColor;
			this.StatusBarColor = otherSettings.StatusBarColor;

			this.EditMode = otherSettings.EditMode;

			this.ContextMenusEnabled = otherSettings.ContextMenusEnabled;
			this.SaveDocumentQuestionDialogEnabled = otherSettings.SaveDocumentQuestionDialogEnabled;

			this.TableGridLines = otherSettings.TableGridLines;
			this.TextFrameMarkerLines = otherSettings.TextFrameMarkerLines;

			this.ControlChars = otherSettings.ControlChars;

			this.TextFieldsEditable = otherSettings.TextFieldsEditable;

			this.FormattingPrinter = otherSettings.FormattingPrinter;

			this.Culture = otherSettings.Culture;
			this.UICulture = otherSettings.UICulture;

			// The arrays are cloned so that the copy and the source do not share element storage.
			this.UserNames = (string[])otherSettings.UserNames.Clone();

			this.ReconnectTimeout = otherSettings.ReconnectTimeout;

			this.WebSocketURL = otherSettings.WebSocketURL;

			this.RenderMode = otherSettings.RenderMode;
			// Unlike UserNames, this property has no null guard in its setter, so null is handled
			// here with an empty array.
			this.WebSocketProtocols = (string[])otherSettings.WebSocketProtocols?.Clone() ?? new string[] { };
		}

		internal bool IsApiRouteSet
		{
			get { return m_apiRoute != null; }
		}

		internal object GetValues(string connectionID)
		{
			string apiRoute = this.APIRoute;
			// A trailing slash is ensured, so "api" becomes "api/". A route that already ends in
			// "/" is left unchanged.
			if (!apiRoute.EndsWith("/"))
			{
				apiRoute += "/";
			}

			// Alpha is always sent as 255, so any transparency in BackColor or StatusBarColor is
			// dropped.
			var backColor = new
			{
				R = BackColor.R,
				G = BackColor.G,
				B = BackColor.B,
				A = 255
			};

			var statusBarColor = new
			{
				R = StatusBarColor.R,
				G = StatusBarColor.G,
				B = StatusBarColor.B,
				A = 255
			};

			// The property names of this anonymous object become the JSON keys the page script
			// reads, so renaming one changes what the client receives.
			return new
			{
				TargetElementID = "__txWebControlTempContainer",
				IsMVC = true,
				UseSecureConnection = true,
				ConnectionID = connectionID,
				APIRoute = apiRoute,
				DocumentTargetMarkers = DocumentTargetMarkers,
				BackColor = backColor,
				StatusBarColor = statusBarColor,
				EditMode = this.EditMode,
				ContextMenusEnabled = ContextMenusEnabled,
				SaveDocumentQuestionDialogEnabled = SaveDocumentQuestionDialogEnabled,
				TableGridLines = TableGridLines,
				TextFrameMarkerLines = TextFrameMarkerLines,
				ControlChars = ControlChars,
				TextFieldsEditable = TextFieldsEditable,
				FormattingPrinter = FormattingPrinter,
				Culture = Culture?.Name ?? "",
				UICulture = UICulture?.Name ?? "",
				UserNames = UserNames,
				ReconnectTimeout = ReconnectTimeout,
				WebSocketURL = WebSocketURL,
				RenderMode = RenderMode,
				WebSocketProtocols = WebSocketProtocols,
				IsNuGet = true
			};
		}
	}
}
