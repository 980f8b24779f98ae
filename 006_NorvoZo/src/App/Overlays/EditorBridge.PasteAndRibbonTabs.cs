/*
 * Handles content pasted from the client, tracks selection changes, reports document permissions
 * and builds the ribbon tabs. Paste payloads are routed by clipboard type, MIME type or file
 * extension. Each ends in a loader that either loads into the active selection (LoadTarget.Normal)
 * or calls LoadDocumentCore (LoadTarget.Alternate). Selection changes restart a debounce timer;
 * once the selection has been still long enough, a worker thread sends it as HTML in
 * 1024-character chunks. The worker and the timer share cancelPending under stateLock, and
 * lastActivity under pendingLock. Ribbon tabs are built from resource JSON, registered in
 * ribbonTabs, wired to handlers and then sent to the client.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using NorvoZo;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Json;
using NorvoZo.Web.Server.Process.Ribbon;
using Frames;
using App.Ribbon;
using App.Proofing;
using NorvoZo.Web.Server.Process;
using Extensions = NorvoZo.Web.Server.Process.Extensions;
using StreamType = NorvoZo.Web.StreamType;
using System.Linq;

namespace App.Overlays
{
	partial class EditorBridge
	{
		/// <summary>
		/// Param1 carries the clipboard type and Data the payload. Merge block conversion errors
		/// raised anywhere below are dropped silently. Any other exception, including a missing
		/// JSON key or bad base64 in the file path, is shown to the user as a message box with the
		/// exception text.
		/// </summary>
		private void HandleClientPaste(DataContainer container)
		{
			ClipboardDataType dataType = (ClipboardDataType)container.Param1;
			try
			{
				switch (dataType)
				{
					case ClipboardDataType.RTF:
						// RTF and HTML from the clipboard load into the current selection (Normal
						// target). A pasted file goes through HandleDataUri, which uses the
						// Alternate target.
						this.PasteRichTextFromBytes(container.Data);
						break;

					case ClipboardDataType.HTML:
						this.PasteUtf8Text(container.Data, LoadTarget.Normal);
						break;

					case ClipboardDataType.Plain:
						// Plain text replaces the selection text directly, without the field
						// unlocking that the Load-based paths perform.
						this.ReplaceSelectionText(container.Data);
						break;

					case ClipboardDataType.File:
						// For files the payload is not the file itself but UTF-8 JSON that holds
						// an optional fileName and a data URI under dataB64.
						string dataUri = Encoding.UTF8.GetString(container.Data);
						this.HandleDataUri(dataUri);
						break;
					default:
						// Unknown types are only logged; the document is left unchanged.
						Console.WriteLine($"ClientPaste(): Unknown clipboard data type \"{dataType}\".");
						break;
				}
			}
			catch (MergeBlockConversionException)
			{
				// Ignore merge block conversion errors when pasting
			}
			catch (Exception ex)
			{
				ShowMessageBox(NorvoZo.Web.Server.Process.Properties.Resources.MSG_BOX_CAPTION_ERR_MSG, ex.Message);
			}
		}

		private void PasteRichTextFromBytes(byte[] data)
		{
			// The bytes are decoded as UTF-8 here, whereas the .rtf branch of LoadByFileExtension
			// decodes with Encoding.Default.
			string richText = Encoding.UTF8.GetString(data);
			this.LoadRichText(richText, LoadTarget.Normal);
		}

		private void PasteUtf8Text(byte[] data, LoadTarget target = LoadTarget.Normal)
		{
			// Despite the method's name, the decoded string always goes to LoadHtml, so it is
			// treated as HTML and trimmed after its last closing html tag.
			string html = Encoding.UTF8.GetString(data);
			this.LoadHtml(html, target);
		}

		private void PasteByExtension(byte[] data, string extension, LoadTarget target = LoadTarget.Normal)
		{
			// The extension is lowercased before matching. An empty extension (no file name, or a
			// name without a dot) and ".tx" both load as the internal Unicode format. Every other
			// extension is ignored, and the bool from TryLoadInternalUnicode is not used.
			switch (extension.ToLower())
			{
				case "":
				case ".tx":
					TryLoadInternalUnicode(data, target);
					break;

				default:
					break;
			}
		}

		private void ReplaceSelectionText(byte[] data)
		{
			string text = Encoding.UTF8.GetString(data);
			((ServerObteZo)this.ActiveObteZo).Selection.Text = text;
		}

		/// <summary>
		/// The JSON must deserialize to a dictionary. fileName may be absent and then stays empty,
		/// but dataB64 is required: a missing key throws KeyNotFoundException, which
		/// HandleClientPaste turns into a message box.
		/// </summary>
		private void HandleDataUri(string json)
		{
			Dictionary<string, object> payload =
				(Dictionary<string, object>)m_jsSerializer.DeserializeObject(json);

			string fileName = "";

			if (payload.ContainsKey("fileName"))
			{
				fileName = (string)payload["fileName"];
			}

			string data = (string)payload["dataB64"];

			// Example: "data:image/png;base64,AAAA" yields mime "image/png", encoding "base64" and
			// data "AAAA". If nothing matches, every group is empty and the encoding check below
			// ends the paste without effect.
			Regex regex = new System.Text.RegularExpressions.Regex(
				"data:(?<mime>[\\w/\\-\\+\\.]*);(?<encoding>\\w+),(?<data>.*)",
				RegexOptions.Compiled);

			Match match = regex.Match(data);
			string mime = match.Groups["mime"].Value;
			string encoding = match.Groups["encoding"].Value;
			data = match.Groups["data"].Value;

			// Only base64 payloads are handled; any other encoding token is ignored. Invalid
			// base64 makes Convert.FromBase64String throw a FormatException, which is reported by
			// HandleClientPaste.
			if (encoding == "base64")
			{
				byte[] bytes = Convert.FromBase64String(data);

				// "application/pdf" splits into "application" and "pdf". A MIME value with two or
				// more slashes returns here. An empty MIME value such as the one in
				// "data:;base64,..." stays a single empty part and reaches the empty case below.
				string[] mimeParts = mime.Split('/');

				if (mimeParts.Length > 1)
				{
					// only two parts allowed in pasted data
					if (mimeParts.Length != 2)
						return;
				}

				// Images need no target. The text and application types go on with their subtype.
				// An empty type is handed on as an empty subtype, so the file name's extension
				// decides. Any other major type is dropped.
				switch (mimeParts[0])
				{
					case "image":
						this.LoadImage(bytes);
						break;
					case "text":
						this.PasteByMimeSubtype(bytes, mimeParts[1], fileName);
						break;
					case "application":
						this.PasteByMimeType(bytes, mimeParts[1], fileName);
						break;
					case "":
						this.PasteByMimeType(bytes, "", fileName);
						break;
					default:
						return;

				}
			}
		}

		/// <summary>
		/// The stream wraps the decoded bytes read-only. Every exception from decoding or inserting
		/// is swallowed, so an unreadable image simply pastes nothing and shows no message.
		/// </summary>
		private void LoadImage(byte[] data)
		{
			try
			{
				using (MemoryStream stream = new MemoryStream(data, 0, data.Length, false, true))
				{
					NorvoZo.Image image = new NorvoZo.Image(stream);
					this.InsertImageAtCursor(image);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// The subtype is matched case-sensitively here, unlike in PasteByMimeType. For rtf the raw
		/// bytes and the file name are passed on, so "text/rtf" named "a.rtf" loads as RTF. With no
		/// file name the extension is empty and nothing loads.
		/// </summary>
		private void PasteByMimeSubtype(byte[] data, string subtype, string fileName)
		{
			string text = Encoding.UTF8.GetString(data);

			switch (subtype)
			{
				case "html":
					this.LoadHtml(text, LoadTarget.Alternate);
					break;

				case "plain":
					this.LoadPlainText(text, LoadTarget.Alternate);
					break;

				case "rtf":
					this.LoadByFileExtension(data, fileName, LoadTarget.Alternate);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// The subtype is lowercased first. The Word, RTF and Office XML subtypes all defer to the
		/// file's extension, so "application/msword" with the name "x.docx" loads as
		/// WordprocessingML. octet-stream or an empty subtype load only when the file has no
		/// extension or ends in .tx.
		/// </summary>
		private void PasteByMimeType(byte[] data, string subtype, string fileName)
		{
			switch (subtype.ToLower())
			{
				case "msword":
				case "rtf":
				case "vnd.openxmlformats-officedocument.wordprocessingml.document":
				case "vnd.openxmlformats-officedocument.spreadsheetml.sheet":
					this.LoadByFileExtension(data, fileName, LoadTarget.Alternate);
					break;

				case "html":
					this.PasteUtf8Text(data, LoadTarget.Alternate);
					break;

				case "octet-stream":
				case "":
					this.PasteByExtension(data, Path.GetExtension(fileName), LoadTarget.Alternate);
					break;

				case "pdf":
					this.LoadPdf(data, LoadTarget.Alternate);
					break;

				default:
					break;
			}
		}

		private void LoadByFileExtension(byte[] data, string fileName, LoadTarget target = LoadTarget.Normal)
		{
			// Each supported extension maps to one stream type. RTF is the one format passed as
			// text, decoded with the system default encoding. Unknown extensions load nothing.
			switch (Path.GetExtension(fileName).ToLower())
			{
				case ".doc":
					this.LoadByStreamType(data, StreamType.MSWord, target);
					break;

				case ".rtf":
					string content = Encoding.Default.GetString(data);
					this.LoadRichText(content, target);
					break;

				case ".docx":
					this.LoadByStreamType(data, StreamType.WordprocessingML, target);
					break;

				case ".xlsx":
					this.LoadByStreamType(data, StreamType.SpreadsheetML, target);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Like the other loaders, Normal first unlocks the selected text fields and loads into the
		/// selection, here without loadSettings. Alternate passes the bytes with a null string to
		/// LoadDocumentCore.
		/// </summary>
		private void LoadPdf(byte[] data, LoadTarget target = LoadTarget.Normal)
		{
			switch (target)
			{
				case LoadTarget.Normal:

					Extensions.UnlockSelectedTextFields(this.ActiveObteZo);

					((ServerObteZo)this.ActiveObteZo).Selection.Load(data, BinaryStreamType.AdobePDF);

					break;

				case LoadTarget.Alternate:
					this.LoadDocumentCore(StreamType.AdobePDF, data, null, false, false);
					break;
			}
		}

		/// <summary>
		/// Normal ignores merge block conversion errors from the load itself. Alternate passes the
		/// text as LoadDocumentCore's string argument with null bytes; every loader here fills
		/// exactly one of those two.
		/// </summary>
		private void LoadRichText(string richText, LoadTarget target = LoadTarget.Normal)
		{
			switch (target)
			{
				case LoadTarget.Normal:

					Extensions.UnlockSelectedTextFields(this.ActiveObteZo);
					try
					{
						((ServerObteZo)this.ActiveObteZo).Selection.Load(richText, StringStreamType.RichTextFormat, loadSettings);
					}
					catch (MergeBlockConversionException)
					{
					}

					break;

				case LoadTarget.Alternate:
					this.LoadDocumentCore(StreamType.RichTextFormat, null, richText, false, false);
					break;
			}
		}

		/// <summary>
		/// The shared binary loader for .doc, .docx and .xlsx. It has the same Normal and Alternate
		/// split as LoadRichText and also passes loadSettings when loading into the selection.
		/// </summary>
		private void LoadByStreamType(byte[] data, StreamType streamType, LoadTarget target = LoadTarget.Normal)
		{
			switch (target)
			{
				case LoadTarget.Normal:

					Extensions.UnlockSelectedTextFields(this.ActiveObteZo);

					try
					{
						((ServerObteZo)this.ActiveObteZo).Selection.Load(data, streamType, loadSettings);
					}
					catch (MergeBlockConversionException)
					{
					}

					break;

				case LoadTarget.Alternate:
					this.LoadDocumentCore(streamType, data, null, false, false);
					break;
			}
		}

		private void LoadHtml(string html, LoadTarget target = LoadTarget.Normal)
		{
			// Trimming happens before either target, so both receive the HTML cut at its last
			// closing tag.
			html = TrimAfterHtmlEnd(html);

			switch (target)
			{
				case LoadTarget.Normal:
					// Unlike the RTF and binary loaders, this branch catches no merge block
					// conversion error; such an error reaches the caller instead.
					Extensions.UnlockSelectedTextFields(this.ActiveObteZo);
					((ServerObteZo)this.ActiveObteZo).Selection.Load(html, StringStreamType.HTMLFormat);
					break;
				case LoadTarget.Alternate:
					this.LoadDocumentCore(StreamType.HTMLFormat, null, html, false, false);
					break;
			}
		}

		private void LoadPlainText(string text, LoadTarget target = LoadTarget.Normal)
		{
			// Plain text is loaded without loadSettings on the Normal target.
			switch (target)
			{
				case LoadTarget.Normal:
					Extensions.UnlockSelectedTextFields(this.ActiveObteZo);

					((ServerObteZo)this.ActiveObteZo).Selection.Load(text, StringStreamType.PlainText);
					break;
				case LoadTarget.Alternate:
					this.LoadDocumentCore(StreamType.PlainText, null, text, false, false);
					break;
			}
		}

		/// <summary>
		/// Returns true when the load succeeds and also when it fails only on merge block
		/// conversion. Any other exception on the Normal target gives false. On the Alternate
		/// target, the result and any exception come straight from LoadDocumentCore.
		/// </summary>
		private bool TryLoadInternalUnicode(byte[] data, LoadTarget target = LoadTarget.Normal)
		{
			bool loaded = false;
			switch (target)
			{
				case LoadTarget.Normal:
					try
					{

						Extensions.UnlockSelectedTextFields(this.ActiveObteZo);

						((ServerObteZo)this.ActiveObteZo).Selection.Load(data, BinaryStreamType.InternalUnicodeFormat,
							loadSettings);

						loaded = true;
					}
					catch (MergeBlockConversionException)
					{
						loaded = true;
					}
					catch
					{
					}



					break;
				case LoadTarget.Alternate:
					loaded = this.LoadDocumentCore(StreamType.InternalUnicodeFormat, data, null, false, false);
					break;
			}
			return loaded;
		}

		private void AssignHost(ClipboardMode2 mode)
		{
			CurrentClipboardMode = mode;
		}

		/// <summary>
		/// Called on selection changes; it does nothing while a dialog is open or there is no
		/// selection. The debounce timer is created on first use. A change in start or length asks
		/// any running sender to cancel, records the time and starts the timer if it is idle. The
		/// last recorded state is updated on every call.
		/// </summary>
		private void TrackSelectionChange()
		{
			if (activeDialog != null || ((ServerObteZo)textViewGenerator).Selection == null)
				return;

			if (debounceTimer == null)
			{
				// A System.Timers.Timer raises Elapsed on a pool thread and by default fires
				// repeatedly, every 200 ms here, until it is stopped.
				debounceTimer = new System.Timers.Timer(200)
				{
					Enabled = false
				};

				debounceTimer.Elapsed += OnSelectionDebounceElapsed;
			}

			ClipboardState currentState = new ClipboardState(
				((ServerObteZo)textViewGenerator).Selection.Start, ((ServerObteZo)textViewGenerator).Selection.Length);

			if (ClipboardState.Inequality(currentState, clipboardState))
			{
				lock (stateLock)
				{
					// Taken under stateLock because SendSelectionInChunks reads and clears the
					// same flag under that lock on its own thread.
					cancelPending = true;
				}

				lock (pendingLock)
				{
					// Kept under pendingLock together with the timer start, so the Elapsed handler
					// never reads lastActivity while it is being changed.
					lastActivity = System.DateTime.Now;

					if (!debounceTimer.Enabled)
					{
						debounceTimer.Enabled = true;
						debounceTimer.Start();
					}
				}
			}

			clipboardState = currentState;
		}

		/// <summary>
		/// Acts only once more than 700 ms have passed since the last change. With a change at t=0,
		/// the ticks at about 200, 400 and 600 ms do nothing, and the tick at about 800 ms stops
		/// the timer. It waits for any previous sender thread to end and then queues a
		/// SelectionHTMLContent command.
		/// </summary>
		private void OnSelectionDebounceElapsed(object sender, ElapsedEventArgs e)
		{
			lock (pendingLock)
			{
				double lastSelectionFromNow =
					(System.DateTime.Now - lastActivity).TotalMilliseconds;

				if (lastSelectionFromNow > 700.0)
				{
					debounceTimer.Stop();
					debounceTimer.Enabled = false;

					if (pasteWorker != null)
					{
						// Polled while pendingLock is held, so TrackSelectionChange blocks on that
						// lock until the previous worker finishes.
						while (pasteWorker.IsAlive)
						{
							System.Threading.Thread.Sleep(50);
						}
					}

					DataContainer clientCommand = new DataContainer(ServerCommand.SelectionHTMLContent);

					this.OnRequestingCommandQueueing(clientCommand);
				}
			}
		}

		/// <summary>
		/// Sends a Start header first, carrying a 5-character message id and a flag that is true
		/// for an empty selection. The selection is saved in the internal Unicode format with
		/// images embedded as data, and the chunked HTML send is handed to a background thread.
		/// </summary>
		private void SendSelectionHtml()
		{
			if (((ServerObteZo)textViewGenerator).Selection == null)
				return;

			// create an identifier for this message object
			string msgId = GenerateRandomId(5);

			var selectionContentHeader = new DataTuple<string, SelectionContentMessageType, bool>(
				msgId, SelectionContentMessageType.Start, ((ServerObteZo)textViewGenerator).Selection.Length == 0);

			this.SendCommand(
				ServerCommand.SelectionHTMLContent,
				selectionContentHeader
			);

			// get document selection
			byte[] binDocument;
			try
			{
				if (((ServerObteZo)textViewGenerator).Selection.Length == 0)
					binDocument = new byte[] { };
				else
					((ServerObteZo)textViewGenerator).Selection.Save(out binDocument,
						BinaryStreamType.InternalUnicodeFormat,
						new SaveSettings() { ImageSaveMode = ImageSaveMode.SaveAsData });
			}
			catch (Exception ex)
			{
				// Library exceptions recognised by IsTxException send empty content; any other
				// exception is rethrown before a worker is started.
				if (Extensions.IsTxException(ex))
				{
					binDocument = new byte[] { };
				}
				else
				{
					throw;
				}
			}

			// Stored in pasteWorker so the debounce handler can wait for it before another send is
			// queued.
			pasteWorker = new Thread(SendSelectionInChunks)
			{
				Priority = ThreadPriority.BelowNormal,
				Name = "Clipboard Content Sender"
			};

			pasteWorker.Start(new object[] { binDocument, msgId });
		}

		private void SendSelectionInChunks(object state)
		{
			// cast the object over to an array
			object[] objParams = state as object[];

			// check the values
			if (!(state is object[]))
				throw new ArgumentException("Thread parameter must be an array of objects.", "objParam");

			byte[] binDocument = objParams[0] as byte[];
			if (binDocument == null)
				throw new ArgumentException("Selection content must be a byte array.", "objParam");

			string messageId = objParams[1] as string;
			if (messageId == null)
				throw new ArgumentException("Message id must be a string.", "objParam");

			lock (stateLock)
			{
				// Cleared at the start, so only selection changes made after this point cancel
				// this send.
				cancelPending = false;
			}

			// the html representation of the document
			string htmlDocument = "";

			// convert it to HTML
			if (binDocument.Length != 0)
			{
				try
				{
					// The bytes are converted in a separate server instance: created, loaded with
					// MS Word form-field format, then saved as HTML with images as data. A
					// conversion failure sends an empty document instead of stopping.
					using (var serverTX = new ServerObteZo())
					{
						serverTX.Create();
						serverTX.Load(binDocument, BinaryStreamType.InternalUnicodeFormat,
							new LoadSettings() { ApplicationFieldFormat = ApplicationFieldFormat.MSWordTXFormFields });

						// save as text/html
						serverTX.Save(out htmlDocument, StringStreamType.HTMLFormat,
							new SaveSettings() { ImageSaveMode = ImageSaveMode.SaveAsData }
						);
					}
				}
				catch
				{
					htmlDocument = "";
				}

				lock (stateLock)
				{
					// A cancelled send returns without any End message for this message id.
					if (cancelPending)
					{
						cancelPending = false;
						return;
					}
				}
			}

			// Example: 2500 characters give 3 segments of 1024, 1024 and 452. 2048 characters also
			// give 3, the last one empty. An empty document gives one empty segment.
			int segments = htmlDocument.Length / 1024 + 1;

			DataTuple<string, SelectionContentMessageType> selectionContentFooter;

			for (int i = 0; i < segments; i++)
			{
				lock (stateLock)
				{
					if (cancelPending)
					{
						cancelPending = false;
						return;
					}
				}

				int startIndex = i * 1024;
				int length = Math.Min(1024, htmlDocument.Length - startIndex);

				// Each segment carries the message id, its text, the total segment count and its
				// zero-based index.
				var selectionContentSegment = new DataTuple<string, string, int, int, SelectionContentMessageType>(messageId,
					htmlDocument.Substring(startIndex, length),
					segments, i, SelectionContentMessageType.Data);

				this.SendCommand(
					ServerCommand.SelectionHTMLContent,
					selectionContentSegment
				);

				// Waits until no SelectionHTMLContent command remains queued, so only one segment
				// is pending at a time.
				while (m_commands.Any(c => c.Command == ServerCommand.SelectionHTMLContent))
					Thread.Sleep(20);
			}

			// send finalizing header
			selectionContentFooter = new DataTuple<string, SelectionContentMessageType>(messageId, SelectionContentMessageType.End);
			// Sent only after every segment, so the End message marks the end of a complete
			// transfer for this id.
			this.SendCommand(
				ServerCommand.SelectionHTMLContent,
				selectionContentFooter
			);
		}

		/// <summary>
		/// Generate a random string with a given size
		/// </summary>
		/// <param name="size">Size of the string</param>
		/// <returns>Random string</returns>
		internal static string GenerateRandomId(uint size)
		{
			var builder = new StringBuilder();
			for (uint i = 0; i < size; i++)
			{
				// The first character uses an upper bound 10 lower than the rest, so it is drawn
				// from a narrower front part of alphabet.
				if (i == 0)
					builder.Append(alphabet[randomSource.Next(0, alphabet.Length - 11)]);
				else
					builder.Append(alphabet[randomSource.Next(0, alphabet.Length - 1)]);

			}
			return builder.ToString();
		}

		/// <summary>
		/// Everything after the last "&lt;/html&gt;" is cut off, and the 7-character tag itself is
		/// kept. The match is case-sensitive, so text that only contains "&lt;/HTML&gt;" comes back
		/// unchanged.
		/// </summary>
		private static string TrimAfterHtmlEnd(string html)
		{
			int endIndex = html.LastIndexOf("</html>");
			if (endIndex == -1)
				return html;

			return html.Substring(0, endIndex + 7);
		}

		/// <summary>
		/// Stops the debounce timer if it is running and flags any running sender to cancel at its
		/// next check; it does not wait for that thread.
		/// </summary>
		private void StopSelectionTracking()
		{

			if ((debounceTimer != null) && debounceTimer.Enabled)
			{
				debounceTimer.Stop();
				debounceTimer.Enabled = false;
			}

			lock (stateLock)
			{
				cancelPending = true;
			}
		}

		/// <summary>
		/// Sets one permission flag on the document. An unmatched property changes nothing, but the
		/// permissions tab refresh (if that tab exists) and the client notification still happen.
		/// The value is sent as 1 or 0.
		/// </summary>
		private void ApplyDocumentPermission(DocumentPermissionsProperty property, bool value)
		{
			switch (property)
			{
				case DocumentPermissionsProperty.AllowCopy:
					textViewGenerator.DocumentPermissions.AllowCopy = value;
					break;
				case DocumentPermissionsProperty.AllowFormatting:
					textViewGenerator.DocumentPermissions.AllowFormatting = value;
					break;
				case DocumentPermissionsProperty.AllowFormattingStyles:
					textViewGenerator.DocumentPermissions.AllowFormattingStyles = value;
					break;
				case DocumentPermissionsProperty.AllowPrinting:
					textViewGenerator.DocumentPermissions.AllowPrinting = value;
					break;
				case DocumentPermissionsProperty.ReadOnly:
					textViewGenerator.DocumentPermissions.ReadOnly = value;
					break;
			}

			if (permissionsTab != null)
			{
				permissionsTab.RefreshState(false);
			}

			SendCommand(ServerCommand.SetDocumentPermissions, (int)property, (value == true ? 1 : 0));
		}

		/// <summary>
		/// The content must be a JSON array of strings. A non-array or a non-string element throws
		/// inside the try, is logged, and leaves UserNames as it was.
		/// </summary>
		private void HandleUserNamesCommand(DataContainer container)
		{
			string content = Encoding.UTF8.GetString(container.Data);

			try
			{
				string[] userNames = ((object[])m_jsSerializer.DeserializeObject(content))
					.Cast<string>().ToArray();

				textViewGenerator.UserNames = userNames;
			}
			catch (Exception ex)
			{
				Console.WriteLine("{0} while processing command {1}: {2}",
					ex.GetType().Name, container.Command, ex.Message);
			}
		}

		/// <summary>
		/// Sends all five permission flags as separate commands in a fixed order, ReadOnly first,
		/// in the same format as ApplyDocumentPermission.
		/// </summary>
		private void SendDocumentPermissions()
		{
			SendCommand(ServerCommand.SetDocumentPermissions, (int)DocumentPermissionsProperty.ReadOnly,
				  (textViewGenerator.DocumentPermissions.ReadOnly == true ? 1 : 0));

			SendCommand(ServerCommand.SetDocumentPermissions, (int)DocumentPermissionsProperty.AllowCopy,
				 (textViewGenerator.DocumentPermissions.AllowCopy == true ? 1 : 0));

			SendCommand(ServerCommand.SetDocumentPermissions, (int)DocumentPermissionsProperty.AllowFormatting,
				 (textViewGenerator.DocumentPermissions.AllowFormatting == true ? 1 : 0));

			SendCommand(ServerCommand.SetDocumentPermissions, (int)DocumentPermissionsProperty.AllowFormattingStyles,
				 (textViewGenerator.DocumentPermissions.AllowFormattingStyles == true ? 1 : 0));

			SendCommand(ServerCommand.SetDocumentPermissions, (int)DocumentPermissionsProperty.AllowPrinting,
				 (textViewGenerator.DocumentPermissions.AllowPrinting == true ? 1 : 0));
		}

		/// <summary>
		/// Each resource JSON is indexed by its "name" value, and duplicate names make ToDictionary
		/// throw. With null tabInfos every seed is null. Otherwise each of the thirteen tab names
		/// must be present among both the resources and the infos, or a KeyNotFoundException
		/// propagates, leaving the tabs built before it assigned.
		/// </summary>
		internal void CreateRibbonTabs(RibbonTabInfo[] tabInfos = null)
		{
			var resources = this.GetRibbonResourceNames();

			var tabData = resources
				.Select(s => (Dictionary<string, object>)JsonConvert.DeserializeObject(s))
				.ToDictionary(d => (string)d["name"], d => d);

			var tabSeeds =
				tabInfos?.ToDictionary(i => i.TabName, i => i);

			try
			{
				homeTab = new FormattingRibbonTab(tabData["ribbonTabHome"], this, tabSeeds?["ribbonTabHome"].Seed);
				ribbonTabs["ribbonTabHome"] = homeTab;

				insertTab = new InsertRibbonTab(tabData["ribbonTabInsert"], this, tabSeeds?["ribbonTabInsert"].Seed);
				ribbonTabs["ribbonTabInsert"] = insertTab;

				pageLayoutTab = new PageSetupTab(tabData["ribbonTabPageLayout"], this, tabSeeds?["ribbonTabPageLayout"].Seed);
				ribbonTabs["ribbonTabPageLayout"] = pageLayoutTab;

				// This tab is registered under "ribbonTabReports", the name HandleRibbonTabCreated
				// also uses for it.
				mailMergeTab = new MailMergeRibbonTab(tabData["ribbonTabReports"], this, tabSeeds?["ribbonTabReports"].Seed);
				ribbonTabs["ribbonTabReports"] = mailMergeTab;

				viewTab = new ViewRibbonTab(tabData["ribbonTabView"], this, tabSeeds?["ribbonTabView"].Seed);
				ribbonTabs["ribbonTabView"] = viewTab;

				referencesTab = new FootnoteTocRibbonTab(tabData["ribbonTabReferences"], this, tabSeeds?["ribbonTabReferences"].Seed);
				ribbonTabs["ribbonTabReferences"] = referencesTab;

				reviewTab = new ReviewRibbonTab(
					tabData["ribbonTabProofing"], this, tabSeeds?["ribbonTabProofing"].Seed);

				ribbonTabs["ribbonTabProofing"] = reviewTab;

				permissionsTab = new PermissionsTab(
					tabData["ribbonTabPermissions"], this, tabSeeds?["ribbonTabPermissions"].Seed);

				ribbonTabs["ribbonTabPermissions"] = permissionsTab;

				formFieldsTab = new FormFieldRibbonTab(
					tabData["ribbonTabFormFields"], this, tabSeeds?["ribbonTabFormFields"].Seed);
				ribbonTabs["ribbonTabFormFields"] = formFieldsTab;

				tableLayoutTab = new TableRibbonTab(
					tabData["ribbonTabTableLayout"], this, tabSeeds?["ribbonTabTableLayout"].Seed);
				ribbonTabs["ribbonTabTableLayout"] = tableLayoutTab;

				formulaTab = new FormulaRibbonTab(
					tabData["ribbonTabFormula"], this, tabSeeds?["ribbonTabFormula"].Seed);
				ribbonTabs["ribbonTabFormula"] = formulaTab;

				frameFormattingTab = new FrameRibbonTab(
					tabData["ribbonTabFrameFormatting"], this, tabSeeds?["ribbonTabFrameFormatting"].Seed);
				ribbonTabs["ribbonTabFrameFormatting"] = frameFormattingTab;

				chartFormattingTab = new ChartRibbonTab(
					tabData["ribbonTabChartFormatting"], this, tabSeeds?["ribbonTabChartFormatting"].Seed);
				ribbonTabs["ribbonTabChartFormatting"] = chartFormattingTab;

			}
			catch (KeyNotFoundException)
			{
				throw;
			}
		}

		/// <summary>
		/// Requires CreateRibbonTabs to have run, since it dereferences the tab fields. Every call
		/// adds the handlers again, so it must run once per set of tabs.
		/// </summary>
		private void SubscribeRibbonEvents()
		{
			frameFormattingTab.ChartTypeChanged += OnDataChanged;
			chartFormattingTab.ChartDataRelationButtonClicked += OnMailMergeRequested;

			reviewTab.RequestShowDialog += OnDialogRequested;
			reviewTab.RequestEnableSpellChecking += OnSpellCheckChanged;
			reviewTab.RequestEnableHyphenation += OnHyphenationChanged;
			reviewTab.RequestEnableLanguageDetection += OnLanguageDetectionChanged;
			textViewAdapter.IsFormulaCalculationEnabledChanged += HandleViewFlagChanged;
			textViewAdapter.IsLanguageDetectionEnabledChanged += HandleFormatFlagChanged;
			textViewAdapter.IsHyphenationEnabledChanged += HandleNestedFlagChanged;
			reviewTab.RequestShowSidebar += OnRibbonTabPropertyRequested;
			reviewTab.RequestShowClientMessageBox += OnOverlayControlMessage;

			permissionsTab.RequestShowClientMessageBox += OnOverlayControlMessage;
			permissionsTab.RequestShowDialog += OnDialogRequested;
			permissionsTab.DocumentPermissionChanged += OnDocumentPermissionsChanged;

			formFieldsTab.SelectionCanceled += OnComboBoxSelectionCleared;
			mailMergeTab.RequestShowSidebar += OnRibbonTabPropertyRequested;

			ApplicationModeChanged += OnMailMergePreviewChanged;
		}

		/// <summary>
		/// Runs on a pool thread at below-normal priority, under the stored culture and UI culture
		/// where they are set. It builds tabs without seeds, wires them and sends their names and
		/// seeds. Failures are only written to standard error. The finally block resets priority to
		/// Normal and restores the cultures because the pool thread is reused.
		/// </summary>
		private void StartRibbonGenerationAsync()
		{
			Task.Run(() =>
			{

				var previousCulture = Thread.CurrentThread.CurrentCulture;
				var previousUICulture = Thread.CurrentThread.CurrentUICulture;

				try
				{
					Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

					if (culture != null)
					{
						Thread.CurrentThread.CurrentCulture = culture;
					}

					if (currentUICulture != null)
					{
						Thread.CurrentThread.CurrentUICulture = currentUICulture;
					}

					this.CreateRibbonTabs(null);
					SubscribeRibbonEvents();

					SendRibbonTabs();

				}
				catch (Exception ex)
				{
					var msg = ex.GetType().Name
						+ " in TXWrapper.ProcessGenerateRibbonTabsAsyncCommand(): "
						+ ex.Message + "\r\n" + ex.StackTrace;

					Console.Error.WriteLine(msg);
				}
				finally
				{
					Thread.CurrentThread.Priority = ThreadPriority.Normal;

					if (culture != null)
					{
						Thread.CurrentThread.CurrentCulture = previousCulture;
					}

					if (currentUICulture != null)
					{
						Thread.CurrentThread.CurrentUICulture = previousUICulture;
					}
				}
			});
		}

		/// <summary>
		/// Sends each tab's name and seed in dictionary order; ProcessGetRibbonTabs can receive
		/// these back to build tabs with the same seeds.
		/// </summary>
		private void SendRibbonTabs()
		{
			RibbonTabInfo[] ribbonTabInfos = ribbonTabs.Values.Select(tab =>
				new RibbonTabInfo(tab.Name, tab.Seed)
			).ToArray();

			this.SendCommand(ServerCommand.RibbonTabsGenerated, ribbonTabInfos);
		}

		/// <summary>
		/// Each tab is serialized deeply in its own command, followed by a completion command.
		/// </summary>
		internal void SendRibbonTabsToClient()
		{
			foreach (var rtab in ribbonTabs.Values)
			{
				SendCommand(
					ServerCommand.RibbonTab,
					rtab.PrepareForSerialization(RibbonControl.SerializationDepth.Deep)
				);
			}
			SendCommand(ServerCommand.RibbonTabTransferCompleted);
		}

		/// <summary>
		/// Deserialization happens outside the try, so malformed JSON propagates to the caller;
		/// failures inside the try are only logged.
		/// </summary>
		private void ProcessGetRibbonTabs(string json)
		{
			var ribbonTabInfos =
				JsonConvert.DeserializeArray<RibbonTabInfo>(json);

			try
			{
				// Tabs already generated (with the seeds the client sends back) are the ones it gets
				// and whose events are handled; new ones would leave the old ones subscribed.
				if (ribbonTabs.Count == 0)
				{
					this.CreateRibbonTabs(ribbonTabInfos);
					SubscribeRibbonEvents();
				}

				this.SendRibbonTabsToClient();
			}
			catch (Exception ex)
			{
				var msg = ex.GetType().Name
					+ " in TXWrapper.ProcessGetRibbonTabsAsyncCommand(): "
					+ ex.Message + "\r\n" + ex.StackTrace;

				Console.Error.WriteLine(msg);
			}
		}

		/// <summary>
		/// Expects JSON with a tabName naming a registered tab; a missing or unknown name is logged
		/// and ignored. The first valid message turns ribbon commands on. Each tab then runs its
		/// own initialization, and the home tab also triggers the ribbon fade-in.
		/// </summary>
		private void HandleRibbonTabCreated(string json)
		{
			var data = (Dictionary<string, object>)JsonConvert.DeserializeObject(json);

			if (!data.ContainsKey("tabName"))
			{
				Console.Error.WriteLine(
					"TXWrapper.ProcessRibbonTabCreatedCommand(): Missing tabName property."
				);

				return;
			}

			string tabName = (string)data["tabName"];

			if (!ribbonTabs.ContainsKey(tabName))
			{
				Console.Error.WriteLine(
					"TXWrapper.ProcessRibbonTabCreatedCommand(): Unknown tab name '{0}'.".Replace("{0}", tabName));

				return;
			}

			if (CommandSender.RibbonCommandsEnabled == false)
			{
				CommandSender.RibbonCommandsEnabled = true;
			}

			switch (tabName)
			{
				case "ribbonTabHome":
					homeTab.UpdateAll();
					SendCommand(ServerCommand.FadeInRibbon);
					break;

				case "ribbonTabInsert":
					insertTab.BuildRibbon();
					break;

				case "ribbonTabPageLayout":
					pageLayoutTab.Initialize();
					break;

				case "ribbonTabReports":
					mailMergeTab.RefreshAll();
					mailMergeTab.RefreshFromDataSource();
					break;

				case "ribbonTabView":
					viewTab.RefreshAll();
					break;

				case "ribbonTabReferences":
					referencesTab.ReloadTableOfContents();
					break;

				case "ribbonTabProofing":

					// Proofing buttons are refreshed only when a spell-checking assembly is
					// present.
					if (SpellChecker.SpellAssembly != null)
					{
						reviewTab.UpdateProofingButtons();
					}

					break;

				case "ribbonTabPermissions":
					permissionsTab.Activate();
					break;

				case "ribbonTabFormFields":
					formFieldsTab.Refresh();
					break;

				case "ribbonTabTableLayout":
					tableLayoutTab.RefreshTableState();
					break;

				case "ribbonTabFormula":
					formulaTab.PopulateComboBoxes();
					formulaTab.RefreshFromSelection(true);
					break;

				case "ribbonTabFrameFormatting":
					frameFormattingTab.InitializeAll();
					break;

				case "ribbonTabChartFormatting":

					// Instead of setting the value once, this subscribes to dataSourceManager, so
					// ChartDataRelationEnabled follows whether MasterDataTableInfo is set whenever
					// that info changes.
					dataSourceManager.MasterDataTableInfoChanged += (e, _) =>
					{
						if (chartFormattingTab != null)
						{
							chartFormattingTab.ChartDataRelationEnabled =
								dataSourceManager.MasterDataTableInfo != null;
						}
					};

					break;
				default:
					break;
			}
		}
	}
}
