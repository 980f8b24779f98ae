using System;
using System.Collections;
using System.Data;
using System.Xml;
using System.Threading;
using System.Text;
using NorvoZo.Web;
using System.Threading.Tasks;
using System.IO;
using System.Security.Cryptography;
using NorvoZo.Web.Json;
using System.Collections.Generic;
using Text = System.Text;

namespace NorvoZo.Web.MVC
{
	/// <summary>
	/// Encapsulates the ObteZo
	/// </summary>
	/// <remarks>See the TX ObteZo component documentation for more details and to learn how to use the ObteZo.</remarks>
	public class ObteZo : ControlBase
	{
		private ObteZoSettings m_settings;
		/// <summary>
		/// The first character of a connection ID is drawn only from the first 52 entries, the
		/// letters, so an ID never starts with a digit.
		/// </summary>
		private const string PossibleRandomStringChar = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
		
		/// <summary>
		/// Seconds; WaitForTXComponents multiplies this by 1000 to get a 30000 ms limit.
		/// </summary>
		internal const int WSHandlerReadyTimeout = 30;

		/// <summary>
		/// Each instance gets a 21-character random key. The page receives it through the settings
		/// JSON, and WSHandler uses it to find the matching server connection.
		/// </summary>
		private readonly string m_connectionID = GetRandomString(21);

		/// <summary>
		/// Creates a new instance of ObteZo
		/// </summary>
		/// <remarks>This ObteZo needs to be configured with a configuration method via the ObteZoSettings class.</remarks>
		public ObteZo()
		{
			m_settings = new ObteZoSettings();
		}

		/// <summary>
		/// Creates a new instance of ObteZo
		/// </summary>
		/// <param name="method">The settings Action.</param>
		/// <example>
		/// Below is an example of how to create a ObteZo with a ObteZoSettings parameter: 
		/// <code>
		/// new NorvoZo.Web.MVC.ObteZo(settings =>
		///	    {
		///		settings.Width = "500";
		///		settings.Height = "500";
		///		settings.DocumentTargetMarkers = false;
		///		settings.WebSocketURL = "wss://[MYPRODUCTION]";
        /// });
		/// </code>
		/// </example>
		public ObteZo(Action<ObteZoSettings> method) : this()
		{
			if (method != null)
			{
				// The action runs against the fresh default settings made by this(), so anything
				// it leaves unset keeps its default.
				method(m_settings);
			}
		}

		/// <summary>
		/// Creates a new instance of ObteZo
		/// </summary>
		/// <param name="settings">The ObteZoSettings</param>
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
		public ObteZo(ObteZoSettings settings) : this()
		{
			if (settings != null)
			{
				// A copy is taken so the caller may reuse or change its settings object
				// afterwards. With null, the defaults from this() remain.
				m_settings = new ObteZoSettings(settings);
			}
		}

		/// <summary>
		/// Loads the specified document into the ObteZo
		/// </summary>
		/// <param name="path">String that contains the path of the file to be loaded</param>
		/// <param name="streamType">Specifies the type of the file to be loaded into the ObteZo</param>
		/// <remarks>Allowed file formats are all formats supported by TX ObteZo components.</remarks>
		/// <example>
		/// Below is an example of how to load a text document into a ObteZo:
		/// <code>
		/// @NorvoZo.ObteZo(setting => 
		///		{ 
		///			setting.Width = "90%"; 
		///			setting.Height = 600; 
		/// }).LoadText(@"C:\Users\Public\Documents\NorvoZo.Web.MVC\invoice.tx", NorvoZo.Web.StreamType.InternalUnicodeFormat);
		/// </code>
		/// </example>
		public ObteZo LoadText(string path, StreamType streamType)
		{
			// The load runs in the background because the page's socket connection exists only
			// after the HTML has been rendered and sent. The method returns at once so calls can
			// be chained in the view. An exception thrown in this task, including the timeout, is
			// never observed by the caller.
			Task.Run(() =>
			{
				WaitForTXComponents();

				// WaitForTXComponents returns only when WSHandler was non-null, but the handler is
				// looked up again here, so this check covers it disappearing in between.
				if (WSHandler != null)
				{
					WSHandler.LoadText(path, streamType);
				}
				else
				{
					throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
				}
			});

			return this;
		}

		/// <summary>
		/// Loads the specified document into the ObteZo
		/// </summary>
		/// <param name="fileStream">FileStream that contains the specified document</param>
		/// <param name="streamType">Specifies the type of the file to be loaded into the ObteZo</param>
		/// <remarks>Allowed file formats are all formats supported by TX ObteZo components.</remarks>
		/// <example>
		/// Below is an example of how to load a text document into a ObteZo:
		/// <code>
		/// @NorvoZo.ObteZo(setting => 
		///		{ 
		///			setting.Width = "90%"; 
		///			setting.Height = 600; 
		/// }).LoadText(FileStream, NorvoZo.Web.StreamType.InternalUnicodeFormat);
		/// </code>
		/// </example>
		public ObteZo LoadText(FileStream fileStream, StreamType streamType)
		{
			Task.Run(() =>
			{
				WaitForTXComponents();

				if (WSHandler != null)
				{
					WSHandler.LoadText(fileStream, streamType);
				}
				else
				{
					throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
				}
			});

			return this;
		}

		/// <summary>
		/// Loads the specified document into the ObteZo
		/// </summary>
		/// <param name="binaryData">Byte array that contains all of the document's binary data</param>
		/// <param name="binaryStreamType">Specifies the type of the file to be loaded into the ObteZo</param>
		/// <remarks>Allowed file formats are all formats supported by TX ObteZo components.</remarks>
		/// <example>
		/// Below is an example of how to load a text document into a ObteZo:
		/// <code>
		/// @NorvoZo.ObteZo(setting => 
		///		{ 
		///			setting.Width = "90%"; 
		///			setting.Height = 600; 
		/// }).LoadText(DataBase.GetFileAsByteArray('C:\Users\Public\Documents\NorvoZo.Web.MVC\invoice.tx'), BinaryStreamType.InternalFormat);
		/// </code>
		/// </example>
		public ObteZo LoadText(byte[] binaryData, BinaryStreamType binaryStreamType)
		{
			Task.Run(() =>
			{
				WaitForTXComponents();

				if (WSHandler != null)
				{
					WSHandler.LoadText(binaryData, binaryStreamType);
				}
				else
				{
					throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
				}
			});

			return this;
		}

		/// <summary>
		/// Loads the specified document into the ObteZo
		/// </summary>
		/// <param name="stringData">String that contains the specified document</param>
		/// <param name="stringStreamType">Specifies the type of the file to be loaded into the ObteZo</param>
		/// <remarks>Allowed file formats are all formats supported by TX ObteZo components.</remarks>
		/// <example>
		/// Below is an example of how to load a text document into a ObteZo:
		/// <code>
		/// @NorvoZo.ObteZo(setting => 
		///		{ 
		///			setting.Width = "90%"; 
		///			setting.Height = 600; 
		/// }).LoadText("Lorem ipsum dolor sit amet, consectetuer adipiscing elit.", NorvoZo.Web.StreamType.PlainText);
		/// </code>
		/// </example>
		public ObteZo LoadText(string stringData, StringStreamType stringStreamType)
		{
			Task.Run(() =>
			{
				WaitForTXComponents();

				if (WSHandler != null)
				{
					WSHandler.LoadText(stringData, stringStreamType);
				}
				else
				{
					throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
				}
			});

			return this;
		}

		/// <summary>
		/// Loads a XML file as the database input source.
		/// </summary>
		/// <param name="fileName">The filename of the XML file.</param>
		/// <returns>ObteZo</returns>
		/// <example>
		/// Below is an example of how to load a XML file database into a ObteZo:
		/// <code>
		/// 	@NorvoZo.ObteZo(setting =>
		///		{ 
		///			setting.Width = "90%"; 
		///			setting.Height = 600; 
		///	}).LoadXMLDatabase(@"C:\Users\Public\Documents\NorvoZo.Web.MVC\ApplicationForm.xml");
		/// </code>
		/// </example>
		public ObteZo LoadXMLDatabase(string fileName)
		{
			Task.Run(() =>
			{
				WaitForTXComponents();

				if (WSHandler != null)
				{
					WSHandler.LoadDatabase(fileName);
				}
				else
				{
					throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
				}
			});

			return this;
		}

		/// <summary>
		/// Loads a XMLDocument object as the database input source.
		/// </summary>
		/// <param name="xmlDocument">The XMLDocument object.</param>
		/// <returns>ObteZo</returns>
		/// <remarks>Use this overloaded method if you construct your XML database dynamically in the application.</remarks>
		/// <example>
		/// Below is an example of how to load a XMLDocument object database into a ObteZo:
		/// <code>
		/// 	@NorvoZo.ObteZo(setting =>
		///		{ 
		///			setting.Width = "90%"; 
		///			setting.Height = 600; 
		///	}).LoadXMLDatabase(XMLDocument);
		/// </code>
		/// </example>
		public ObteZo LoadXMLDatabase(XmlDocument xmlDocument)
		{
			Task.Run(() =>
			{
				WaitForTXComponents();

				if (WSHandler != null)
				{
					WSHandler.LoadDatabase(xmlDocument);
				}
				else
				{
					throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
				}
			});

			return this;
		}

		/// <summary>
		/// Loads a System.Data.DataSet as the database input source.
		/// </summary>
		/// <param name="dataSet">The DataSet object.</param>
		/// <returns>ObteZo</returns>
		/// <remarks>Use this overloaded method if your database is stored in a DataSet object in your application.</remarks>
		/// <example>
		/// Below is an example of how to load a DataSet object database into a ObteZo:
		/// <code>
		/// 	@NorvoZo.ObteZo(setting =>
		///		{ 
		///			setting.Width = "90%"; 
		///			setting.Height = 600; 
		///	}).LoadDataSet(DataSet);
		/// </code>
		/// </example>
		public ObteZo LoadDataSet(DataSet dataSet)
		{
			Task.Run(() =>
			{
				WaitForTXComponents();

				if (WSHandler != null)
				{
					WSHandler.LoadDatabase(dataSet);
				}
				else
				{
					throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
				}
			});

			return this;
		}

		/// <summary>
		/// Loads a FileStream as the database input source.
		/// </summary>
		/// <param name="fileStream">The FileStream object.</param>
		/// <returns>ObteZo</returns>
		/// <remarks>Use this overloaded method if you have an XML FileStream object.</remarks>
		/// <example>
		/// Below is an example of how to load a XML FileStream database into a ObteZo:
		/// <code>
		/// 	@NorvoZo.ObteZo(setting =>
		///		{ 
		///			setting.Width = "90%"; 
		///			setting.Height = 600; 
		///	}).LoadXMLDatabase(FileStream);
		/// </code>
		/// </example>
		public ObteZo LoadXMLDatabase(FileStream fileStream)
		{
			Task.Run(() =>
			{
				WaitForTXComponents();

				if (WSHandler != null)
				{
					WSHandler.LoadDatabase(fileStream);
				}
				else
				{
					throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
				}
			});

			return this;
		}
		
		/// <summary>
		/// Loads an IEnumerable as the database input source
		/// </summary>
		/// <param name="model">IEnumerable</param>
		/// <returns>ObteZo</returns>
		/// <example>
		/// <code>
		/// 	@NorvoZo.ObteZo(setting =>
		///		{ 
		///			setting.Width = "90%"; 
		///			setting.Height = 600; 
		///	}).LoadDataFromModel(@Model.Orders);
		/// </code>
		/// </example>
		public ObteZo LoadDataFromModel(IEnumerable model)
		{
			// The culture used is that of the request thread at call time. It is captured before
			// Task.Run, since the background thread may carry a different culture.
			return LoadDataFromModel(model, Thread.CurrentThread.CurrentCulture);
		}

		/// <summary>
		/// Loads an IEnumerable as the database input source
		/// </summary>
		/// <param name="model">IEnumerable</param>
		/// <param name="numberAndDateTimeFormat">IFormatProvider that is used for serialization/deserialization of IDataAdapter objects</param>
		/// <returns>ObteZo</returns>
		/// <example>
		/// <code>
		/// 	@NorvoZo.ObteZo(setting =>
		///		{ 
		///			setting.Width = "90%"; 
		///			setting.Height = 600; 
		///	}).LoadDataFromModel(@Model.Orders, System.Globalization.CultureInfo.InvariantCulture);
		/// </code>
		/// </example>
		public ObteZo LoadDataFromModel(IEnumerable model, IFormatProvider numberAndDateTimeFormat)
		{
			Task.Run(() =>
			{
				WaitForTXComponents();

				if (WSHandler != null)
				{
					WSHandler.LoadDataFromModel(model, numberAndDateTimeFormat);
				}
				else
				{
					throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
				}
			});

			return this;
		}

		/// <summary>
		/// Loads a JSON object as the database input source.
		/// </summary>
		/// <param name="json">The JSON object.</param>
		/// <returns>ObteZo</returns>
		/// <remarks>Use this overloaded method to deserialize the database from JSON.</remarks>
		/// <example>
		/// <code>
		///		string json = "{ TheJsonDocument }";
		/// 	@NorvoZo.ObteZo(setting =>
		///		{ 
		///			setting.Width = "90%"; 
		///			setting.Height = 600; 
		///	}).LoadDataFromJson(json);
		/// </code>
		/// </example>
		public ObteZo LoadDataFromJson(string json)
		{
			Task.Run(() =>
			{
				WaitForTXComponents();

				if (WSHandler != null)
				{
					WSHandler.LoadJsonData(json);
				}
				else
				{
					throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
				}
			});

			return this;
		}

		/// <summary>
		/// Sets the default path for a document to load when calling LoadText
		/// </summary>
		/// <param name="directory">The path of the directory</param>
		/// <param name="type">Specifies the type of files to be load into the ObteZo</param>
		/// <remarks>After a default directory has been set, calling LoadTextDocument with a filename loads the file that resides in the default directory.</remarks>
		public ObteZo SetFileDirectory(string directory, FileType type)
		{
			// The view's own calls rely on this same deferred path, because GetHTML calls it for
			// the directories set in the settings.
			Task.Run(() =>
			{
				WaitForTXComponents();

				if (WSHandler != null)
				{
					WSHandler.SetFileDirectory(directory, type);
				}
				else
				{
					throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
				}
			});

			return this;
		}

		internal override string GetHTML()
		{
			// The template must contain the __SETTINGS__, __SCRIPT__ and __PACKAGE_INFO__
			// placeholders that GenerateHTML replaces.
			string strHTML = GetStringResourceByName(@"Resources.editor-template.html");
			GenerateHTML(ref strHTML);
			// This is called after the HTML is built. It only queues background tasks that wait
			// for the connection whose ID was just written into the HTML.
			SetFileDirectories(m_settings);
			return strHTML;
		}

		private void GenerateHTML(ref string strHTML)
		{
			// Settings are written before the script is injected, so a "__SETTINGS__" text inside
			// the script body cannot be replaced by mistake. The same holds for the package info
			// that follows.
			WriteSettings(ref strHTML);
			InjectScript(ref strHTML);
			InjectPackageInfo(ref strHTML);

			StringBuilder sb = new StringBuilder(strHTML);
			// The wrapper is added last so that it surrounds the fully substituted template.
			AddContainerDIV(sb);

			strHTML = sb.ToString();
		}

		private void AddContainerDIV(Text.StringBuilder sb)
		{
			Text.StringBuilder sbCSS = new Text.StringBuilder();
			sbCSS.Append("<div style=\"display: inline-block;");

			string strWidth;
			string strHeight;

			switch (m_settings.Dock)
			{
				case (DockStyle.None):

					strWidth = "";
					strHeight = "";

					Unit unit;

					// Width and Height are only emitted if Unit.Parse accepts them, which keeps
					// invalid text out of the style attribute. A bare number such as "500" passes
					// and is written in pixels.
					if (TryParseUnit(out unit, m_settings.Width))
						strWidth = AddPixelUnit(m_settings.Width);

					if (TryParseUnit(out unit, m_settings.Height))
						strHeight = AddPixelUnit(m_settings.Height);

					// If both values fail to parse, the div gets no size and only the inline-block
					// style.
					if (strWidth.Length > 0 || strHeight.Length > 0)
					{
						if (strWidth.Length > 0)
							sbCSS.AppendCSSProperty("width", strWidth);

						if (strHeight.Length > 0)
							sbCSS.AppendCSSProperty("height", strHeight);
					}

					break;
				case (DockStyle.Fill):
					sbCSS.AppendCSSProperty("width", "100%");
					sbCSS.AppendCSSProperty("height", "100%");
					break;
				case (DockStyle.Window):
					sbCSS.AppendCSSProperty("position", "absolute");
					sbCSS.AppendCSSProperty("left", "0px");
					sbCSS.AppendCSSProperty("top", "0px");
					sbCSS.AppendCSSProperty("width", "100%");
					sbCSS.AppendCSSProperty("height", "100%");
					break;
			}
			
			sbCSS.AppendLine("\">");

			// The opening div goes in front of the whole template, and the closing tag below goes
			// after it.
			sb.Insert(0, sbCSS.ToString());
			sb.AppendLine("</div>");
		}

		internal static string GetStringResourceByName(string resourceName)
		{
			var assembly = System.Reflection.Assembly.GetExecutingAssembly();

			// Manifest resource names are prefixed with the root namespace, e.g.
			// "NorvoZo.Web.MVC.Resources.editor-template.html".
			string manifestName = "NorvoZo.Web.MVC." + resourceName;

			using (var resource = assembly.GetManifestResourceStream(manifestName))
			{
				if (resource == null)
				{
					throw new Exception("Resource not found: " + manifestName);
				}

				using (var streamReader = new StreamReader(resource))
				{
					return streamReader.ReadToEnd();
				}
			}
		}
		internal static string GetStringResourceByName(string resourceName, out string strContentType)
		{
			// The script is requested under a short name, but it is stored in the JS subfolder, so
			// the name is remapped before lookup.
			if (resourceName == "Resources.tx-document-editor.min.js")
				resourceName = "Resources.JS.tx-document-editor.min.js";

			// The content type comes from the extension of the name after remapping, here "js".
			strContentType = resourceName.ToContentType();
			return ObteZo.GetStringResourceByName(resourceName);
		}

		private static string AddPixelUnit(string text)
		{
			double value;
			if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
				return text.Trim() + "px";
			return text;
		}

		static bool TryParseUnit(out Unit result, string text)
		{
			// result is assigned before the try because out parameters must be set on every path,
			// including the failing one.
			result = new Unit(0);
			try
			{
				result = Unit.Parse(text);
			}
			catch
			{
				return false;
			}
			return true;
		}

		private void WriteSettings(ref string strHTML)
		{
			// The connection ID travels inside the settings JSON, which ties the page to this
			// control's server-side handler.
			string strSettings = Json.JsonConvert.Serialize(m_settings.GetValues(m_connectionID));
			strHTML = strHTML.Replace("__SETTINGS__", strSettings);
		}

		private static void InjectScript(ref string strHTML)
		{
			string js = GetStringResourceByName(@"Resources.JS.tx-document-editor.min.js");
			strHTML = strHTML.Replace("__SCRIPT__", js);
		}

		private static void InjectPackageInfo(ref string strHTML)
		{
			string js = GetStringResourceByName(@"Resources.JS.package-info.js");
			var assembly = System.Reflection.Assembly.GetExecutingAssembly();
			var packageInfo = new 
			{
				Name = assembly.GetName().Name,
				Version = assembly.GetName().Version.ToString(),
				PackageSource = "NuGet"
			};

			js = js.Replace("__INFO_OBJECT__", NorvoZo.Web.Json.JsonConvert.Serialize(packageInfo));
			strHTML = strHTML.Replace("__PACKAGE_INFO__", js);
		}

		private void WaitForTXComponents()
		{
			DateTime start = DateTime.Now;
			while (!IsReady)
			{
				// Polls every 100 ms and gives up after 30 s with the same not-ready exception the
				// load methods throw.
				if ((DateTime.Now - start).TotalMilliseconds > WSHandlerReadyTimeout * 1000)
				{
					throw new Exception(Properties.Resources.EXC_SERVER_NOT_READY);
				}
				Thread.Sleep(100);
			}
		}

		private bool IsReady
		{
			get
			{
				// Not ready while no handler is registered under this ID, or while one exists but
				// has not loaded its components.
				return WSHandler == null ? false : WSHandler.AreTXComponentsLoaded;
			}
		}

		private WebSocketHandler WSHandler
		{
			get
			{
				// The handler is looked up by ID on every access rather than kept, because it only
				// exists after the page connects.
				return WebSocketHandler.GetInstance(m_connectionID);
			}
		}

		private void SetFileDirectories(ObteZoSettings settings)
		{
			// Null or empty directories are skipped; each directory that is set gets its own
			// background wait-and-apply task.
			if (!string.IsNullOrEmpty(settings.DocumentFileDirectory))
				SetFileDirectory(settings.DocumentFileDirectory, FileType.Document);

			if (!string.IsNullOrEmpty(settings.ImageFileDirectory))
				SetFileDirectory(settings.ImageFileDirectory, FileType.Image);

			if (!string.IsNullOrEmpty(settings.DatabaseFileDirectory))
				SetFileDirectory(settings.DatabaseFileDirectory, FileType.DataBase);
		}

		private static string GetRandomString(uint length)
		{
			// Zero length yields an empty string, because the first character is appended
			// unconditionally below.
			if (length == 0)
				return string.Empty;

			Text.StringBuilder sb = new Text.StringBuilder();
			sb.Append(PossibleRandomStringChar[RandomNumberGenerator.GetInt32(0, 52)]);
			for (uint i = 1; i < length; ++i)
				sb.Append(PossibleRandomStringChar[RandomNumberGenerator.GetInt32(0, PossibleRandomStringChar.Length)]);

			return sb.ToString();
		}
	}
}
