/*
 * Part of EditorBridge that pushes localized strings, control resources, a trial watermark and
 * image data to the client through SendCommand, and carries out table and text-part commands that
 * arrive as DataContainer objects. Incoming commands are switched on Param1 and handed to one
 * handler per case; table handlers work on the current table of ObteZo, and text-part handlers
 * send their result back with SendCommandResponse, echoing the request hashcode where one is
 * given. The event handlers at the end forward zoom, layout, page, table and text changes by
 * resending view location, input position or change notices. Table formatting and text changes set
 * documentState.DocumentDirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using Frames;
using NorvoZo;
using static NorvoZo.ImageProvider;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Adapters;
using NorvoZo.Web.Server.Process.Ribbon;
using Properties = NorvoZo.Web.Server.Process.Properties;



namespace App.Overlays
{
    #region EditorBridge
    internal partial class EditorBridge : CommandSender, IDisposable, INotifyPropertyChanged
    {
        #region StringResources

        /// <summary>
        /// The anonymous type's property names become the keys the client sees, so a key need not
        /// match the resource it reads, as with LIBRARY_ERROR_MSG, which holds WEBSOCKET_ERROR_MSG.
        /// </summary>
        void SendDialogResources ()
        {
            var data = new
            {
                LIBRARY_ERROR_MSG = Properties.Resources.WEBSOCKET_ERROR_MSG,
                RECONNECTING = Properties.Resources.RECONNECTING,
                MAILMERGE_MSG_DB_LOADED = Properties.Resources.MAILMERGE_MSG_DB_LOADED,
                SAVE_QUESTION_DIALOG_CAPTION = Properties.Resources.SAVE_QUESTION_DIALOG_CAPTION,
                SAVE_QUESTION_DIALOG_TEXT = Properties.Resources.SAVE_QUESTION_DIALOG_TEXT,
                BTN_OK = Properties.Resources.BTN_OK,
                BTN_YES = Properties.Resources.BTN_YES,
                BTN_NO = Properties.Resources.BTN_NO,
                BTN_CANCEL = Properties.Resources.BTN_CANCEL,
                BTN_RIBBON_COLLAPSE = Properties.Resources.BTN_RIBBON_COLLAPSE,
                BTN_CLOSE = Properties.Resources.BTN_CLOSE,
                BTN_SWITCH_SIDES = Properties.Resources.BTN_SWITCH_SIDES,
                BTN_REFRESH = Properties.Resources.BTN_REFRESH,
                MERGE_BLOCK_OPEN = Properties.Resources.INPUT_BOX_DLG_TITLE_RENAME_MERGE_BLOCK,
                COMMENT_REPLY = Properties.Resources.ID_COMMENTS_REPLY,
                COMMENT_SEND = Properties.Resources.ID_COMMENTS_SEND,
                COMMENT_EDIT = Properties.Resources.ID_COMMENTS_EDIT,
                COMMENT_CANCEL = Properties.Resources.ID_COMMENTS_CANCEL,
                COMMENT_DELETE = Properties.Resources.ID_COMMENTS_DELETE_COMMENT,
                COMMENT_EDIT_TITLE = Properties.Resources.ID_COMMENTS_EDIT_COMMENT,
                TITLE_AUTHOR = Properties.Resources.ID_COMMENTS_USER_NAME,
                TITLE_DATE = Properties.Resources.ID_COMMENTS_TIMESTAMP,
            };

            SendCommand(ServerCommand.StringResources, 0, data);        // no LRID
        }
		/// <summary>
		/// Sends the tracked-change, field-navigator, comment and structure-level captions as one
		/// dictionary through SendLocalizedStrings, so they travel under LRID 2.
		/// </summary>
		void SendTrackedChangesResources ()
		{
			SendLocalizedStrings (
				"ID_TRACKEDCHANGES_CAPTION",
				"ID_TRACKEDCHANGES_COUNT",
				"ID_FIELDNAVIGATOR_CAPTION",
				"ID_FIELDNAVIGATOR_PROPERTIES",
				"ID_FIELDNAVIGATOR_REMOVE",

				"ID_COMMENTS_CAPTION",
				"ID_COMMENTS_COUNT",
				"ID_COMMENTS_UNKNOWNUSER",

				"TOOLTIP_RefreshTrackedChanges",
				"TOOLTIP_RefreshComments",
				"TOOLTIPTITLE_DeleteComment",

				"HEADER_StructureLevelStyles_BodyText",
				"HEADER_StructureLevelStyles_Level1",
				"HEADER_StructureLevelStyles_Level2",
				"HEADER_StructureLevelStyles_Level3",
				"HEADER_StructureLevelStyles_Level4",
				"HEADER_StructureLevelStyles_Level5",
				"HEADER_StructureLevelStyles_Level6",
				"HEADER_StructureLevelStyles_Level7",
				"HEADER_StructureLevelStyles_Level8",
				"HEADER_StructureLevelStyles_Level9",
				"HEADER_StructureLevelStyles_Level10"
			);
		}
        
		/// <summary>
		/// Sends the ribbon file-menu captions and the table gallery header through
		/// SendRibbonLocalizedStrings, so they travel under LRID 1.
		/// </summary>
		void SendRibbonResources ()
		{
			SendRibbonLocalizedStrings (
				"RIBBON_MNU_FILE_TITLE",
				"RIBBON_MNU_FILE_NEW",
				"RIBBON_MNU_FILE_OPEN",
				"RIBBON_MNU_FILE_SAVE",
				"RIBBON_MNU_FILE_SAVE_AS",
				"RIBBON_MNU_FILE_PRINT",
				"RIBBON_MNU_FILE_OPTIONS",

				"HEADER_InsertTableGallery"
			);
		}

		/// <summary>
		/// Maps each id to its text from the local resource origin, without stripping accelerators.
		/// ToDictionary throws on a repeated id, so each id may be passed only once.
		/// </summary>
		void SendRibbonLocalizedStrings (params string[] ids)
		{
			var resDict = ids.ToDictionary (
				s=>s,
				s=>s.ToLocalizedString (ResourceOrigin.Local));
			
            SendCommand (ServerCommand.StringResources, 1, resDict);        // LRID = 1 for Core
		}

		/// <summary>
		/// Unlike the ribbon variant, accelerator markers are removed from each text with
		/// StripAccelerators before sending; a repeated id makes ToDictionary throw.
		/// </summary>
		void SendLocalizedStrings (params string[] ids)
		{
			var resDict = ids.ToDictionary (
				s => s,
				s => s.ToLocalizedTXString ().StripAccelerators ());

			SendCommand (ServerCommand.StringResources, 2, resDict);        // LRID = 2 for Other
		}

		#endregion


        #region Resources

		/// <summary>
		/// Sends every resource entry whose key starts with WEBCONTROL_, wrapped under Strings,
		/// with no LRID argument.
		/// </summary>
		void SendControlResources ()
		{
			var data = new
			{
				Strings = GetResourcesWithPrefix ("WEBCONTROL_")
			};
			SendCommand (ServerCommand.ControlResources, data);
		}

		#endregion

        #region TrialString

        /// <summary>
        /// Builds the trial watermark text from the major and minor version and sends it together
        /// with the font, size and colour the client should draw it with.
        /// </summary>
        void SendTrialString ()
        {
            var rand = new Random();
            var info = textViewGenerator.GetVersionInfo();
            var builder = new StringBuilder();
            // Spaces become non-breaking spaces. Char.IsWhiteSpace is true for '\xa0' as well, so
            // the loop below adds no zero-width spaces after them.
            var versionText = string.Format("TX ObteZo {0}.{1} trial version", info.Major, info.Minor).Replace(' ','\xa0');

            // intersperse each version text character with 0-2 ZWSPs for characters that are not whitespace
            for (int i = 0; i < versionText.Length; i++)
            {
                char ch = versionText[i];
                builder.Append(ch);
                if (!Char.IsWhiteSpace (ch))
                {
                    // Random.Next(0, 3) yields 0, 1 or 2, so each visible character is followed by
                    // up to two U+200B characters; for example "TX" can come out as T, ZWSP, X,
                    // ZWSP, ZWSP. The result differs on every call.
                    int count = rand.Next(0, 3);
                    for (int j = 0; j < count; j++)
                        builder.Append('\u200b');
                }
            }

            var data = new
            {
                fontName = "\"Segoe UI\", \"Segoe UI Web\", Arial, Helvetica, Verdana, sans-serif",
                fontHeight = 16,
                lineHeight = 36,
                color = ThemeConstants.ShadowColor,
                content = builder.ToString()
            };

            SendCommand(ServerCommand.TrialString, data);
        }

        #endregion

        #region Images

        /// <summary>
        /// Returns image data URLs grouped by size: Core16 entries use the default image kind,
        /// Core32 entries ask for ImageKind.SizePixels32. Only the object is built here, nothing is
        /// sent.
        /// </summary>
        object BuildImageData ()
        {
			return new
			{
				Core16 = new
				{
					Checkmark = "TXITEM_Checkmark".ToImageDataURL (),
					Cancel = "TXITEM_Close".ToImageDataURL (),

					RefreshTrackedChanges = "TXITEM_TrackedChangesRefresh".ToImageDataURL (),
					DockCommentsRight = "sidebar.svg".ToImageDataURL (),

					AuthorDisplayDefault = "arrowne.png".ToImageDataURL (),
					ResizeButtonEx = "downarrow.png".ToImageDataURL (),
					ResizeButtonClose = "chevron_up.svg".ToImageDataURL (),

					OptionsRibbonSettings = "TXITEM_AdvancedSettings".ToImageDataURL (),
					AboutRibbon = "TXITEM_About".ToImageDataURL (),

					MailmergeField = "TXITEM_InsertMergeField".ToImageDataURL (),
					MailmergeMasterTable = "TXITEM_SelectMasterTable".ToImageDataURL (),
					MailmergeMasterBlock = "TXITEM_InsertMergeBlock".ToImageDataURL (),
					
					EditorCommentAuthorIcon = "user.svg".ToImageDataURL (),
					EditorCommentDateIcon = "clock.svg".ToImageDataURL (),
					EditorCommentEditIcon = "editorCommentEdit.svg".ToImageDataURL (),
					EditorCommentCancelIcon = "editorCommentSend.svg".ToImageDataURL ()
				},
				Core32 = new
				{
					MnuNew = "TXITEM_New".ToImageDataURL (ImageKind.SizePixels32),
					MnuOpen = "TXITEM_Open".ToImageDataURL (ImageKind.SizePixels32),
					MnuSave = "TXITEM_Save".ToImageDataURL (ImageKind.SizePixels32),
					MnuSaveAs = "TXITEM_SaveAs".ToImageDataURL (ImageKind.SizePixels32),
					MnuPrint = "TXITEM_Print".ToImageDataURL (ImageKind.SizePixels32),
					MnuOptions = "TXITEM_Options".ToImageDataURL (ImageKind.SizePixels32)
				}
			};
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Lazily yields all entries of the Web resource assembly first and then those of the
        /// Process assembly, both for UserCulture.
        /// </summary>
        IEnumerable<KeyValuePair<string,string>> GetResourceEntries ()
        {
			foreach (var kvp in new TXResourceProvider (TXResourceProvider.Assembly.Web, this.UserCulture).ToEnumerable ())
				yield return kvp;

			foreach (var kvp in new TXResourceProvider (TXResourceProvider.Assembly.Process, this.UserCulture).ToEnumerable ())
				yield return kvp;
		}

        /// <summary>
        /// Filters the combined entries by key prefix. ToDictionary throws if both assemblies hold
        /// the same matching key.
        /// </summary>
        Dictionary<string, string> GetResourcesWithPrefix(string strStart)
        {
            return GetResourceEntries ()
                .Where(s => s.Key.StartsWith(strStart))
                .ToDictionary(pair=>pair.Key, pair=>pair.Value);
        }

        #endregion

        #region Tables

        /// <summary>
        /// Checks permissions, carries out one table command and marks the document dirty if it was
        /// a formatting command. SelectElement passes both checks; an unknown command is only
        /// logged.
        /// </summary>
        void ProcessTableCommand2(DataContainer command)
        {
            bool tableFormatting = false;

            // table formatting allowed?
            switch ((TableCommand)command.Param1)
            {
                // These formatting commands are refused as a whole when CanTableFormat is false;
                // tableFormatting records that a successful run must set DocumentDirty.
                case TableCommand.DeleteElement:
                case TableCommand.CellAlignment:
                case TableCommand.InsertElement:
                case TableCommand.MergeCells:
                case TableCommand.SplitCells:
                case TableCommand.SplitTable:

                tableFormatting = true;
                if (!textViewGenerator.CanTableFormat)
                    return;
                break;
            }

            // edit operation allowed?
            switch ((TableCommand)command.Param1)
            {            
                // Creating a table needs edit rights instead of table-format rights, and it does
                // not set tableFormatting.
                case TableCommand.Create:

                if (!textViewGenerator.CanEdit)
                    return;
                break;
            }

            switch ((TableCommand)command.Param1)
            {
                case TableCommand.SelectElement:
                SelectTableElement2((TableElement) command.Param2);
                break;

                case TableCommand.DeleteElement:                
                DeleteTableElement((TableElement) command.Param2);
                break;

                case TableCommand.CellAlignment:
                SetCellAlignment((VerticalAlignment) command.Param2,
                    (HorizontalAlignment) command.Param3);
                break;

                case TableCommand.InsertElement:
                InsertTableElement((TableElement) command.Param2,
                    (TableAddPosition) command.Param3);
                break;

                case TableCommand.MergeCells:
                // With no current table, GetItem returns null and the null-conditional call makes
                // merge and split a no-op.
                ObteZo.Tables.GetItem()?.MergeCells();
                break;

                case TableCommand.SplitCells:
                ObteZo.Tables.GetItem()?.SplitCells();
                break;

                case TableCommand.SplitTable:
                SplitTable((TableAddPosition) command.Param2);
                break;

               
                case TableCommand.Create:
                // Param2 is passed as the column count and Param3 as the row count.
                CreateTable(command.Param2, command.Param3);
                break;

                default:
                Console.WriteLine($"ProcessTableCommand(): Unknown table command \"{((TableCommand)command.Param1).ToString()}\".");
                break;
            }

            // Reached only when the command was not refused above.
            if (tableFormatting)
                documentState.DocumentDirty = true;
        }

        /// <summary>
        /// Internal, so it keeps its own CanTableFormat check for callers outside
        /// ProcessTableCommand2; nothing happens without a current table.
        /// </summary>
        internal void SplitTable(TableAddPosition position)
        {
            if (!textViewGenerator.CanTableFormat)
                return;

            var table = ObteZo.Tables.GetItem();
            table?.Split(position);
        }

        /// <summary>
        /// Removes the current cell, column or row of the current table, or the whole table. A cell
        /// is removed only if one is current; other values of element do nothing.
        /// </summary>
        internal void DeleteTableElement(TableElement element)
        {
            if (!textViewGenerator.CanTableFormat)
                return;

            var tab = ObteZo.Tables.GetItem();
            if (tab == null)
                return;

            switch (element)
            {
                case TableElement.Cell:
                    if (tab.Cells.GetItem() != null)
                    {
                        tab.Cells.Remove();
                    }
                break;

                case TableElement.Column:
                    tab.Columns.Remove();
                    break;

                case TableElement.Row:
                    tab.Rows.Remove();
                    break;

                case TableElement.WholeTable:
                    ObteZo.Tables.Remove();
                    break;
            }
        }

        /// <summary>
        /// Selects the part of the current table named by element; a missing current cell, column
        /// or row is skipped through the null-conditional calls. This method does not check
        /// CanTableFormat.
        /// </summary>
        internal void SelectTableElement2(TableElement element)
        {
            var tab = ObteZo.Tables.GetItem();
            if (tab == null)
                return;

            switch (element)
            {
                case TableElement.Cell:
                    var cell = tab.Cells.GetItem();
                    cell?.Select();
                break;

                case TableElement.Column:
                    var column = tab.Columns.GetItem();
                    column?.Select();
                break;

                case TableElement.Row:
                    var row = tab.Rows.GetItem();
                    row?.Select();
                break;

                case TableElement.WholeTable:
                    tab.Select();
                break;
                default:
                    Console.WriteLine($"SelectTableElement(): Unknown table element \"{element.ToString()}\".");
                break;
            }
        }

        /// <summary>
        /// Each switch sets one flag on the input format; alignment values outside the listed cases
        /// leave that axis unchanged.
        /// </summary>
        internal void SetCellAlignment(VerticalAlignment vAlignment,
            HorizontalAlignment hAlignment)
        {
            if (!textViewGenerator.CanTableFormat)
                return;

            switch (vAlignment)
            {
                case VerticalAlignment.Bottom:
                ObteZo.InputFormat.BottomAligned = true;
                break;
                case VerticalAlignment.Center:
                ObteZo.InputFormat.VerticallyCentered = true;
                break;
                case VerticalAlignment.Top:
                ObteZo.InputFormat.TopAligned = true;
                break;
            }

            switch (hAlignment)
            {
                case HorizontalAlignment.Center:
                ObteZo.InputFormat.Centered = true;
                break;
                case HorizontalAlignment.Justify:
                ObteZo.InputFormat.Justified = true;
                break;
                case HorizontalAlignment.Left:
                ObteZo.InputFormat.LeftAligned = true;
                break;
                case HorizontalAlignment.Right:
                ObteZo.InputFormat.RightAligned = true;
                break;
            }
        }

        /// <summary>
        /// Reads the alignment flags back into a pair. Later checks override earlier ones, so Top
        /// wins over Center and Bottom, and Right wins over Left, Justify and Center. A flag that
        /// is null or false leaves the value as it is.
        /// </summary>
        internal AlignmentPair GetCellAlignment()
        {
            VerticalAlignment? v = null;
            if (ObteZo.InputFormat.BottomAligned.HasValue)
            {
                if (ObteZo.InputFormat.BottomAligned.Value)
                {
                    v = VerticalAlignment.Bottom;
                }
            }

            if (ObteZo.InputFormat.VerticallyCentered.HasValue)
            {
                if (ObteZo.InputFormat.VerticallyCentered.Value)
                {
                    v = VerticalAlignment.Center;
                }
            }

            if (ObteZo.InputFormat.TopAligned.HasValue)
            {
                if (ObteZo.InputFormat.TopAligned.Value)
                {
                    v = VerticalAlignment.Top;
                }
            }

            HorizontalAlignment? h = null;
            if (ObteZo.InputFormat.Centered.HasValue)
            {
                if (ObteZo.InputFormat.Centered.Value)
                {
                    h = HorizontalAlignment.Center;
                }
            }

            if (ObteZo.InputFormat.Justified.HasValue)
            {
                if (ObteZo.InputFormat.Justified.Value)
                {
                    h = HorizontalAlignment.Justify;
                }
            }

            if (ObteZo.InputFormat.LeftAligned.HasValue)
            {
                if (ObteZo.InputFormat.LeftAligned.Value)
                {
                    h = HorizontalAlignment.Left;
                }
            }

            if (ObteZo.InputFormat.RightAligned.HasValue)
            {
                if (ObteZo.InputFormat.RightAligned.Value)
                {
                    h = HorizontalAlignment.Right;
                }
            }

            // Returns null unless both axes resolved; for example BottomAligned true with
            // LeftAligned true gives (Bottom, Left), but no true horizontal flag gives null.
            if (!h.HasValue || !v.HasValue)
                return null;

            return new AlignmentPair(v.Value, h.Value);
        }

        /// <summary>
        /// Only columns and rows can be inserted; Cell and WholeTable are ignored. Rows.Add is
        /// called with a count of 1, so one row is added at position.
        /// </summary>
        internal void InsertTableElement(TableElement element, TableAddPosition position)
        {
            if (!textViewGenerator.CanTableFormat)
                return;

            var tab = ObteZo.Tables.GetItem();
            if (tab == null)
                return;

            switch (element)
            {
                case TableElement.Column:
                    tab.Columns.Add(position);
                break;
                case TableElement.Row:
                    tab.Rows.Add(position, 1);
                break;
            }
        }

        /// <summary>
        /// Tables.Add takes rows first, so CreateTable(3, 2) adds a table of 2 rows and 3 columns.
        /// A count below 1 on either side adds nothing.
        /// </summary>
        void CreateTable (int numberOfColumns, int numberOfRows)
        {
            if (numberOfColumns < 1 || numberOfRows < 1)
                return;

            textViewGenerator.Tables.Add(numberOfRows, numberOfColumns);
        }

        #endregion

		#region TextParts

		/// <summary>
		/// Param1 selects the handler, and each handler reads its own parameters from the same
		/// DataContainer and sends its own response.
		/// </summary>
		void ProcessTextPartCommand2 (DataContainer command)
		{
			// a separate method call for each internal command (hence each provided by its own object) improves code clarity
			TextPartCommand cmd = (TextPartCommand)command.Param1;
			switch (cmd)
			{
				case TextPartCommand.GetCount:
					GetTextPartCount (command);
					break;
				case TextPartCommand.GetTextPart:
					SendTextPartSummary (command);
					break;
				case TextPartCommand.Activate:
					ActivateTextPart (command);
                    break;
                case TextPartCommand.GetAll:
					GetAllTextParts (command);
                    break;
                case TextPartCommand.GetItem:
					GetCurrentTextPart (command);
                    break;
                case TextPartCommand.AccessObteZoMember:
					AccessObteZoMember (command);
                    break;

				default:
					Console.WriteLine($"ProcessTextPartCommand(): Unknown text part command \"{cmd.ToString ()}\".");
					break;
			}
		}

		/// <summary>
		/// Carries out a member call chain from the client on the text part at TextPartIndex and
		/// sends the result back with hashcode 0. A response is sent whether or not the call
		/// succeeded.
		/// </summary>
		void AccessObteZoMember (DataContainer command)
        {
            string jsonString = UTF8Encoding.UTF8.GetString (command.Data);
			string warning = "";
            string errMessage = null;
            object returnValue = null;

            try
            {
                var keyvalues = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(jsonString);

                // The messageUID value is echoed back under CreationUser in the response,
                // including when a later step fails.
                errMessage = (string)keyvalues["messageUID"];

                var textPartIndex = (int)keyvalues["TextPartIndex"];
                var textPartType = (TextPartKind)keyvalues["TextPartType"];
                // The text part is taken by index from GetTextPartArray; an index outside the
                // array throws and ends in the general catch.
                var adapter = TextPartCollectionAdapter.GetAdapter(ObteZo.GetTextPartArray()[textPartIndex], -1);
                var unconvertedCallArray = (object[])keyvalues["callSequence"];

                // Each entry of callSequence is converted to a MemberInfo, in order, so the chain
                // is walked as the client listed it.
                var mbrChain = unconvertedCallArray
                    .Select(s => m_jsSerializer.ConvertToType<MemberInfo>(s)).ToList();

                var direction = (CallDirection)keyvalues["direction"];

				var result = adapter.Call(mbrChain, direction);

				var resultAdapter = result as ObteZoClassAdapter;
				// Results that are ObteZoClassAdapter instances are turned into their JS API form
				// with PrepareForJsApi; any other result is sent as it is.
				returnValue = resultAdapter != null ? resultAdapter.PrepareForJsApi() : result;
			}
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Exceptions from the invoked member arrive wrapped, so the inner message, if any,
                // is the one sent as warning.
                warning = ( ex.InnerException != null ) ? ex.InnerException.Message : ex.Message;
				Console.WriteLine ("TargetInvocationException in TextPart_AccessObteZoMember: {0}", warning);
            }
            catch(Exception ex)
            {
				// Other exceptions are only logged; warning stays empty and Parameter stays null.
				Console.WriteLine ("{0} in TextPart_AccessObteZoMember: {1}\n\nStack trace:\n\n{2}", ex.GetType ().Name, ex.Message, ex.StackTrace);
			}

			var data = new
            {
                Command = (TextPartCommand)command.Param1,
                Parameter = returnValue,
                CreationUser = errMessage
            };

            SendCommandResponse (command.Command, data, warning, 0);
        }

		/// <summary>
		/// Reads TextPartType and TextPartIndex from an already deserialized request and lets
		/// GetTextPart find the part.
		/// </summary>
		IFormattedText ResolveTextPart(Dictionary<string, object> dict)
        {
			var type = (TextPartKind)dict["TextPartType"];
			var index = (int)dict["TextPartIndex"];

			return GetTextPart (type, index);
        }
		
		/// <summary>
		/// Param2 is the text part index and Param3 the hashcode returned to the client; an index
		/// past the end gives null data with a warning.
		/// </summary>
		void SendTextPartSummary (DataContainer command)
		{
			int hashcode = command.Param3;
			int index = command.Param2;

			string warning = "";
			var data = BuildTextPartSummary (index, out warning);

			SendCommandResponse (command.Command, data, warning, hashcode);
		}

		/// <summary>
		/// If reading the count throws, Count is sent as 0 and the exception message becomes the
		/// warning.
		/// </summary>
		void GetTextPartCount (DataContainer command)
		{
			string warning = "";
			int count = 0;
			int hashcode = command.Param3;
			try
			{
				count = ObteZo.TextParts.Count;
			}
			catch (Exception ex)
			{
				warning = ex.Message;
			}

			var data = new
			{
				Count = count
			};

			SendCommandResponse (command.Command, data, warning, hashcode);
		}

		/// <summary>
		/// Activates the text part at Index only if its runtime type matches TextPartType; the
		/// result goes back as CouldActivate.
		/// </summary>
		void ActivateTextPart (DataContainer command)
		{
            string warning = "";
            string jsonString = UTF8Encoding.UTF8.GetString(command.Data);
            bool succeeded = false;
			int hashcode = command.Param3;

			try {
                var keyvalues = (Dictionary<string, object>) m_jsSerializer.DeserializeObject(jsonString);

                var textPartIndex = (int)keyvalues["Index"];
                var textPartType = (TextPartKind)keyvalues["TextPartType"];

                var it = ObteZo.GetTextPartArray()[textPartIndex];
				// A type mismatch makes the 'as' casts give null, and an unknown TextPartType
				// gives null directly; both are reported as an IndexOutOfRangeException message.
				IFormattedText textPart =
                    (textPartType == TextPartKind.MainText) ? it as MainText :
                    (textPartType == TextPartKind.HeaderFooter) ? it as HeaderFooter :
                    (textPartType == TextPartKind.TextFrame) ? it as TextFrame : null;

                if (textPart == null)
                    throw new IndexOutOfRangeException();

                // CouldActivate is true only when Activate reports success. It stays false on any
                // exception.
                succeeded = ObteZo.TextParts.Activate(textPart);
			}
			catch (Exception ex)
			{
				warning = ex.Message;
			}

			var data = new
			{
                CouldActivate = succeeded
            };

			SendCommandResponse (command.Command, data, warning, hashcode);
		}

		/// <summary>
		/// Lists every text part with its kind, its position in the array and its GetHashCode
		/// value; the position is what later Index and TextPartIndex values refer to.
		/// </summary>
		void GetAllTextParts (DataContainer command)
		{
			int hashcode = command.Param3;

			var all = textViewGenerator.GetTextPartArray ()
				.Select ((tp, i) => new { TextPartType = tp.GetTextPartType(), Index = i, Hashcode = tp.GetHashCode() });

			var data = new
			{
				Command = TextPartCommand.GetAll,
				Parameter = all.ToArray ()
			};

			SendCommandResponse (command.Command, data, "", hashcode);
		}

		void GetCurrentTextPart (DataContainer command)
		{
			int hashcode = command.Param3;

			// When there is no current text part, the text view itself is reported; Index is -1
			// because the item is not looked up by position.
			var item = (IFormattedText)textViewGenerator.TextParts.GetItem () ?? textViewGenerator;

			var data = new
			{
				Command = TextPartCommand.GetItem,
				Parameter = new[] { new { TextPartType = item.GetTextPartType(), Hashcode = item.GetHashCode(), Index = -1 } }
			};

			SendCommandResponse (command.Command, data, "", hashcode);
		}

		/// <summary>
		/// Summarises the text part at index as kind, index, section and header/footer type.
		/// Section and type stay 0 for main text and text frames.
		/// </summary>
		SimpleTextPart BuildTextPartSummary (int index, out string warning)
		{
			int section = 0;
			warning = "";
			HeaderFooterType type = 0;
			var t = TextPartKind.MainText;

			var textParts = ObteZo.GetTextPartArray ();
            // An index at or past the end returns null, with the standard IndexOutOfRangeException
            // message as warning.
            if (index >= textParts.Length)
            {
                warning = new IndexOutOfRangeException().Message;
                return null;
            }

			var textPart = textParts[index];
			if (textPart is HeaderFooter)
			{
				t = TextPartKind.HeaderFooter;
				var hf = (HeaderFooter)textPart;
				section = hf.Section;
				type = hf.Type;
			}
			else if (textPart is TextFrame)
			{
				t = TextPartKind.TextFrame;
			}

			return new SimpleTextPart (t, index, section, type);
		}

        #endregion

        #region view interaction

        /// <summary>
        /// The edit mode is sent as its integer value.
        /// </summary>
        private void SendEditMode ()
        {
            SendCommand(ServerCommand.EditMode, (int) EditMode);
        }

        #endregion

        #region document size & scrolling

		/// <summary>
		/// Stores the new size in viewSize, then sends the document size.
		/// </summary>
		void OnDocumentSizeChanged2(object sender, DocumentSizeChangedEventArgs e)
        {
            viewSize = new Size(e.Width, e.Height);
            SendDocumentSize();
        }
        /// <summary>
        /// Sends the new zoom factor, then the text view location and the input position, which
        /// both change with zoom.
        /// </summary>
        private void OnZoomChanged(object sender, EventArgs e)
        {
            SendCommand(ServerCommand.Zoom, ObteZo.View.ZoomFactor);
            SendTextViewLocation();
            SendInputPosition();
        }

        void OnLayoutChanged(object sender, EventArgs e)
        {
            SendTextViewLocation();
        }

        private void OnPageChanged(object sender, EventArgs e)
        {
            SendTextViewLocation();
        }

        /// <summary>
        /// Selection tracking runs only outside generation and in the default clipboard mode. The
        /// table layout and formula tabs are shown only while a current table exists, and only when
        /// both tabs exist.
        /// </summary>
        private void OnTablesChanged(object sender, EventArgs e)
        {
            SendInputPosition();
            if (!isGenerating && clipboardMode == ClipboardMode2.Default)
                TrackSelectionChange();

            if (tableLayoutTab != null && formulaTab != null)
                tableLayoutTab.Visible = formulaTab.Visible = ObteZo.Tables.GetItem() != null;
        }

        /// <summary>
        /// Any text change marks the document dirty and sends a change notice.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            documentState.DocumentDirty = true;
            SendCommand(ServerCommand.ObteZoChanged);
        }

        private void OnViewRefreshed(object sender, EventArgs e)
        {
            SendTextViewLocation();
        }

        #endregion

    }

    #endregion

}
