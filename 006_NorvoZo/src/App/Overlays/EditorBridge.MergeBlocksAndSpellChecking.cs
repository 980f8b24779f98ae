using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using App.Proofing;
using ClientDialogs;
using Frames;
using NorvoZo;
using NorvoZo.DataVisualization;
using NorvoZo.DocumentServer;
using NorvoZo.DocumentServer.DataShaping;
using NorvoZo.DocumentServer.DataSources;
using NorvoZo.Drawing;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;
using NorvoZo.Web.Server.Process.Properties;
using NorvoZo.Web.Server.Process.ProxyClasses.TXSpell;

namespace App.Overlays
{
	internal partial class EditorBridge : CommandSender, IDisposable, INotifyPropertyChanged
	{
		#region PrivateMethods

		/// <summary>
		/// Called when the merge preview dialog is closed.
		/// </summary>
		/// <param name="sender">Specifies the sender.</param>
		/// <param name="e">Specifies the arguments.</param>
		private void OnMailMergePreviewClosed(object sender, EventArgs e)
		{
			MaxPreviewRowsDialog2 dialog = sender as MaxPreviewRowsDialog2;

			if (dialog == null)
			{
				return;
			}

			dialog.Closed -= OnMailMergePreviewClosed;

			if (!dialog.DialogResult)
			{
				return;
			}

			int maxRows = dialog.MaxRows;

			// if no rows are to be shown cancel and return
			if (maxRows == 0)
			{
				return;
			}

			// switch to MailMergePreview mode
			ApplicationMode = ApplicationMode.MailMergePreview;

			SaveDocumentState();

			MergeToResults(maxRows);

			gridLinesEnabled = CurrentObteZo.Tables.GridLines;

			CurrentObteZo.Tables.GridLines = false;

			editMode = textViewGenerator.EditMode;

			textViewGenerator.EditMode = EditMode.ReadOnly;
		}

		/// <summary>
		/// Leaves the merge preview and restores the previous state.
		/// </summary>
		private void ExitMailMergePreview()
		{
			RestoreDocumentState();

			textViewGenerator.EditMode = editMode;
			CurrentObteZo.Tables.GridLines = gridLinesEnabled;

			// switch back to normal application mode
			ApplicationMode = ApplicationMode.Normal;
		}

		/// <summary>
		/// Applies a master data table.
		/// </summary>
		/// <param name="tableName">Specifies the name of the master data table.</param>
		internal void SetMasterDataTable(string tableName)
		{
			// get the specified data table info
			DataTableInfo dataTableInfo = dataSourceManager.DataTables.FirstOrDefault(t =>
				t.TableName.Equals(tableName, StringComparison.OrdinalIgnoreCase));

			if (dataTableInfo != null)
			{
				dataSourceManager.MasterDataTableInfo = dataTableInfo;
			}
		}

		/// <summary>
		/// Shows a message box listing the data relations that could not be added.
		/// </summary>
		/// <param name="dataRelations">Specifies the data relations.</param>
		private void AddDataRelations(List<RelationInfo> dataRelations)
		{
			if (dataRelations.Count == 0)
			{
				return;
			}

			var sb = new System.Text.StringBuilder();
			
			sb.Append(Resources.EXC_DATA_REL_ADD_ERROR);
			sb.AppendLine();
			sb.AppendLine();

			dataRelations.ForEach(rel =>
			{
				sb.AppendLine(rel.Describe());
			});

			ShowMessageBox(Resources.MSG_BOX_CAPTION_DATA_RELATION, sb.ToString());
		}

		/// <summary>
		/// Removes a merge block from the collection.
		/// </summary>
		/// <param name="hashcode">Specifies the tag parameter 
		/// (hashcode) of the merge block.</param>
		private void RemoveSubTextPart(int hashcode)
		{
			// get the specified merge block
			SubTextPart subTextPart = textViewGenerator.GetSubTextPartArray()
				.FirstOrDefault(p => p.GetHashCode() == hashcode);

			if (subTextPart == null)
			{
				return;
			}

			// remove the block
			CurrentObteZo.SubTextParts.Remove(
				subTextPart, true, false);
		}

		/// <summary>
		/// Renames a merge block.
		/// </summary>
		/// <param name="block">Specifies the merge block.</param>
		private void RenameMergeBlock(MergeBlock2 block)
		{
			SubTextPart subTextPart = textViewGenerator.GetSubTextPartArray()
				.FirstOrDefault(p => p.GetHashCode() == block.HashCode);

			if (subTextPart == null)
			{
				return;
			}

			subTextPart.Name = MailMerge.MergeBlockNamePrefix + block.NewName;
		}

		/// <summary>
		/// Applies sorting and filter options for the merge block.
		/// </summary>
		/// <param name="hashcode">Specifies the tag parameter 
		/// (hashcode) of the merge block.</param>
		/// <param name="options">Specifies the sorting and filter options.</param>
		private void ApplyMergeBlockSettings(int hashcode, FilterAndSortInfo options)
		{
			// get the specified merge block
			SubTextPart subTextPart = textViewGenerator.GetSubTextPartArray()
				.FirstOrDefault(p => p.GetHashCode() == hashcode);

			if (subTextPart == null)
			{
				return;
			}

			// apply options
			MergeBlockInfo mergeBlockInfo = new MergeBlockInfo(subTextPart)
			{
				SortingInstructions = options.SortingInstructions.ToList<SortingInstruction>(),
				Filters = options.Filters.ToList<FilterInstruction>()
			};

			mergeBlockInfo.Apply();
		}

		/// <summary>
		/// Shows a message box to the user about the last operation.
		/// </summary>
		/// <param name="result">Specifies the result.</param>
		private void ShowAddMergeBlockError(NorvoZo.SubTextPartCollection.AddResult result)
		{
			switch (result)
			{
				case NorvoZo.SubTextPartCollection.AddResult.AlreadyExists:
					ShowMessageBox(Resources.MSG_BOX_CAPTION_MERGEBLOCK,
						Resources.BLOCK_ALREADY_EXISTS);
					break;

				case NorvoZo.SubTextPartCollection.AddResult.UnknownError:
					ShowMessageBox(Resources.MSG_BOX_CAPTION_MERGEBLOCK,
						Resources.BLOCK_UNKNOWN_ERROR);
					break;

				case NorvoZo.SubTextPartCollection.AddResult.NoSelection:
					ShowMessageBox(Resources.MSG_BOX_CAPTION_MERGEBLOCK,
						Resources.BLOCK_NO_SELECTION);
					break;

				case NorvoZo.SubTextPartCollection.AddResult.Overlapping:
					ShowMessageBox(Resources.MSG_BOX_CAPTION_MERGEBLOCK,
						Resources.BLOCK_OVERLAPPING);
					break;

				case NorvoZo.SubTextPartCollection.AddResult.PositionInvalid:
					ShowMessageBox(Resources.MSG_BOX_CAPTION_MERGEBLOCK,
						Resources.BLOCK_POSITION_INVALID);
					break;

				case NorvoZo.SubTextPartCollection.AddResult.SelectionTooComplex:
					ShowMessageBox(Resources.MSG_BOX_CAPTION_MERGEBLOCK,
						Resources.BLOCK_SELECTION_TOO_COMPLEX);
					break;
			}
		}

		/// <summary>
		/// Called when the document dirty state has changed.
		/// </summary>
		/// <param name="sender">Specifies the sender.</param>
		/// <param name="e">Specifies the arguments.</param>
		private void OnDocumentDirtyChanged(object sender, EventArgs e)
		{
			DocumentExportSettings settings = sender as DocumentExportSettings;

			if (settings == null)
			{
				return;
			}

			SendCommand(ServerCommand.DocumentDirtyChanged, 
				(settings.DocumentDirty == true) ? 1 : 0);
		}

		/// <summary>
		/// Called when the spell check settings have changed.
		/// </summary>
		/// <param name="sender">Specifies the sender.</param>
		/// <param name="e">Specifies the arguments.</param>
		private void RefreshSpellChecking(object sender, SpellCheckSettingsEventArgs e)
		{
			// refresh squiggles
			if (textViewGenerator.SpellChecker != null &&
				textViewGenerator.IsSpellCheckingEnabled == true)
			{
				textViewGenerator.IsSpellCheckingEnabled = false;
				textViewGenerator.IsSpellCheckingEnabled = true;
			}
		}

		/// <summary>
		/// Inserts a shape into the current text.
		/// </summary>
		/// <param name="shapeType">Specifies the shape type.</param>
		internal void InsertShape(ShapeType shapeType)
		{
			if (!textViewGenerator.CanEdit)
			{
				return;
			}

			// get active item
			DrawingFrame drawingFrame = 
				textViewGenerator.Drawings.GetActivatedItem();

			// check for drawings control and add shape
			// to existing drawings control
			if (drawingFrame != null)
			{
				TXDrawingControl drawing = drawingFrame.Drawing as TXDrawingControl;

				if (drawing != null)
				{
					if (drawing.IsCanvasVisible == true)
					{
						drawing.Shapes.Add(new Shape(shapeType), 
							ShapeCollection.AddStyle.AddToCanvas);
					}
				}
			}
			else
			{
				// if a footnote section is active
				bool isFootnoteActive = textViewGenerator.TextParts.GetItem()
					is FootnoteSection;

				// insert new drawings control
				Size containerSize = isFootnoteActive ? new Size(2880, 1440) : new Size(7000, 4000);

				TXDrawingControl drawing = 
					new TXDrawingControl(containerSize.Width, containerSize.Height);

				Shape shape = new Shape(shapeType)
				{
					AutoSize = true,
					Movable = false,
					Sizable = false
				};

				drawing.Shapes.Add(shape, ShapeCollection.AddStyle.DontAdd);

				drawingFrame = new DrawingFrame(drawing);

				if (isFootnoteActive)
				{
					textViewGenerator.Drawings.Add(
						drawingFrame, -1);
				}
				else
				{
					textViewGenerator.Drawings.Add(
						drawingFrame,
						FrameInsertionMode.DisplaceCompleteLines | FrameInsertionMode.MoveWithText |
						FrameInsertionMode.KeepInsideMargins);
				}
			}
		}

		/// <summary>
		/// Inserts an empty drawing frame and activates it.
		/// </summary>
		internal void InsertDrawingFrame()
		{
			if (!textViewGenerator.CanEdit)
			{
				return;
			}

			var drawingsFrame = new DrawingFrame(new TXDrawingControl(7000,4000));
			textViewGenerator.Drawings.Add(drawingsFrame,
NorvoZo.HorizontalAlignment.Center, -1, FrameInsertionMode.AboveTheText | FrameInsertionMode.MoveWithText);

			drawingsFrame.Activate();
		}

		#region Spell Checking

		private bool TryParseColorInfo(out Color color, out bool isSystem, string json)
		{
			// Initialize values that will be passed out.
			isSystem = false;
			color = Color.Transparent;

			try
			{
				// Deserialize the JSON object to a JsonColorInfo object.
				JsonColorInfo jsColor = m_jsSerializer.Deserialize<JsonColorInfo>(json);

				// Assign the 'System' parameter.
				isSystem = jsColor.isAuto;

				// Check for null reference and assign the 'Color'.
				if (jsColor.color != null)
					color = jsColor.color.ToSystemDrawingColor();
			}

			catch (Exception ex)
			{
				Console.WriteLine("Error in TryParseJsonColorInfo: " + ex.Message);
				return false;
			}

			// Success.
			return true;
		}

		/// <summary>
		/// Handler for spell check interactions.
		/// </summary>
		/// <param name="parmCmd"></param>
		/// <param name="parmData"></param>
		private void ExecuteSpellCommand(SpellCheckCommand parmCmd, string parmData)
		{
			// Make sure TXSpell library is available.
			if (SpellChecker.SpellAssembly == null)
			{
				SendConsoleLog(
					"TXSpell assembly not found. To use spelling features the TXSpell assembly has to reside in the same folder as the service executable.",
					ConsoleMessageLevel.Error, this);
				return;
			}

		    if (textViewGenerator.SpellChecker == null)
		    {
		        SendConsoleLog(
		            "No spell checker attached. Enable spell checking first before using this method.",
		            ConsoleMessageLevel.Error, this);
                return;

		    }

			switch (parmCmd)
			{
				case SpellCheckCommand.LoadUserDictionary:
					UseWordListAsUserDictionary2(parmData);
					break;

				case SpellCheckCommand.AddWordToUserDict:
					AddWordToUserDictionary2(parmData);
					break;

				case SpellCheckCommand.RemoveWordFromUserDict:
					RemoveWordFromUserDictionary2(parmData);
					break;

				case SpellCheckCommand.ClientSaveUserDictionary:
					SaveUserDictionary2(parmData);
					break;

				case SpellCheckCommand.RemoveUserDictionary:
					RemoveUserDictionary2(parmData);
					break;

				case SpellCheckCommand.ClientGetUserDictInfo:
					GetUserDictionaryInfo2();
					break;

				case SpellCheckCommand.GetDictionaryList:
					GetDictionaryList2();
					break;

				case SpellCheckCommand.LoadDictionary:
					LoadDictionary2(parmData);
					break;

				case SpellCheckCommand.RemoveDictionary:
					RemoveDictionary2(parmData);
					break;
			}

            switch (parmCmd)
		    {
                case SpellCheckCommand.LoadUserDictionary:
                case SpellCheckCommand.AddWordToUserDict:
                case SpellCheckCommand.RemoveWordFromUserDict:
                case SpellCheckCommand.RemoveUserDictionary:
		            textViewGenerator.IsSpellCheckingEnabled = false;
                    textViewGenerator.IsSpellCheckingEnabled = true;
		            break;
		    }
		}

        /// <summary>
		/// Uses the word list as a user dictionary.
		/// </summary>
		/// <param name="parmData">Serialized data.</param>
		private void UseWordListAsUserDictionary2(string parmData)
		{
			try
			{
                Dictionary<string, object> req = (Dictionary<string, object>)
					m_jsSerializer.DeserializeObject(parmData);

                string[] words = ((object[])req["words"]).Cast<string>().ToArray();
			    string dictName = (string) req["name"];
			    string language = (string) req["lang"];

                CreateUserDictionary(dictName, language, words);
			}
            catch (CultureNotFoundException culEx)
            {
                SendConsoleLog("Culture is not supported. \"" + culEx.InvalidCultureName +
                                 "\" is an invalid culture identifier.", ConsoleMessageLevel.Error, this);
            }
			catch (Exception ex)
			{
				SendConsoleLog("UseWordListAsUserDictionary(): " + ex.Message, ConsoleMessageLevel.Error, this);
			}
		}

	    /// <summary>
		/// Creates a user dictionary from a word list, replacing one of the same name.
		/// </summary>
		/// <param name="parmDictName">Name of the dictionary.</param>
		/// <param name="parmLanguage">Language of the dictionary.</param>
		/// <param name="words">Words to add.</param>
	    private void CreateUserDictionary(string parmDictName, string parmLanguage, string[] words)
	    {
            if (words.Length == 0)
                return;

            var culture = CultureInfo.CreateSpecificCulture(parmLanguage);

	        DictionaryProxy refDict = activeDocument.Dictionaries.GetDictionary(parmDictName);
            if (refDict != null)
                activeDocument.Dictionaries.Remove(refDict);

	        UserDictionaryProxy newDict = new UserDictionaryProxy
	        {
	            Name = parmDictName,
	            Language = culture
	        };

			activeDocument.Dictionaries.Add(newDict);

            foreach (string word in words)
                newDict.AddWord(word);
	    }

	    /// <summary>
		/// Adds a word to a user dictionary.
		/// </summary>
		/// <param name="parmData">Serialized data.</param>
		private void AddWordToUserDictionary2(string parmData)
		{
			try
			{
				Dictionary<string, object> req = (Dictionary<string, object>)
					m_jsSerializer.DeserializeObject(parmData);

				string dictName = (string)req["name"];
			    string word = (string) req["word"];

			    WithUserDictionary(dictName, (_, userDict) => userDict.AddWord(word));
			}
			catch (Exception ex)
			{
				SendConsoleLog("AddWordToUserDictionary(): " + ex.Message,
					ConsoleMessageLevel.Error, this);
			}
		}

		/// <summary>
		/// Removes a word from a user dictionary.
		/// </summary>
		/// <param name="parmData">Serialized data.</param>
		private void RemoveWordFromUserDictionary2(string parmData)
		{
			try
			{
				Dictionary<string, object> req = (Dictionary<string, object>)
					m_jsSerializer.DeserializeObject(parmData);

				string dictName = (string)req["name"];
                string word = (string)req["word"];

			    WithUserDictionary(dictName, (_, userDict) => userDict.RemoveWord(word));
			}
			catch (Exception ex)
			{
				SendConsoleLog("RemoveWordFromUserDictionary(): " + ex.Message,
					ConsoleMessageLevel.Error, this);
			}
		}

		/// <summary>
		/// Removes a user dictionary from the spell checker.
		/// </summary>
		/// <param name="parmData">Serialized data.</param>
		private void RemoveUserDictionary2(string parmData)
		{
			try
			{
				string dictName = (string)((Dictionary<string, object>)
					m_jsSerializer.DeserializeObject(parmData))["name"];

                WithUserDictionary(dictName, (spell, userDict) => spell.Dictionaries.Remove(userDict));
			}
			catch (Exception ex)
			{
				SendConsoleLog("RemoveUserDictionary(): " + ex.Message,
					ConsoleMessageLevel.Error, this);
			}
		}

		/// <summary>
		/// Saves a user dictionary.
		/// </summary>
		/// <param name="parmData">Serialized data.</param>
		private void SaveUserDictionary2(string parmData)
		{
            string[] words = null;

			try
			{
				string dictName = (string)((Dictionary<string, object>)
					m_jsSerializer.DeserializeObject(parmData))["name"];

                WithUserDictionary(dictName, (_, userDict) => { words = userDict.ToArray(); });

			    if (words != null)
			    {
			        var sendObj = new SpellReply<SpellCheckCommand, NamedWordList<string, string[]>>(SpellCheckCommand.ClientSaveUserDictionary, new NamedWordList<string, string[]>(dictName, words));
                    SendCommandResponse(ServerCommand.SpellCheck, sendObj, string.Empty);
			    }
			}
			catch (Exception ex)
			{
				SendConsoleLog("SaveUserDictionary(): " + ex.Message, ConsoleMessageLevel.Error, this);
			}
		}

		/// <summary>
		/// Obtains user dictionary information.
		/// </summary>
		private void GetUserDictionaryInfo2()
		{
			DictionaryInfoCollector collector = new DictionaryInfoCollector();
			collector.info = new object[0];

			try
			{
				WithSpellEngine(collector.LoadSpellInfo);

				var sendObj = new SpellReply<SpellCheckCommand, DictionaryInfoList<object[]>>(SpellCheckCommand.ClientGetUserDictInfo, new DictionaryInfoList<object[]>(collector.info));
                SendCommandResponse(ServerCommand.SpellCheck, sendObj, string.Empty);
			}
			catch (Exception ex)
			{
				SendConsoleLog("GetUserDictionaryInfo(): " + ex.Message,
					ConsoleMessageLevel.Error, this);
			}
		}

		/// <summary>
		/// Gets a list of the available and loaded dictionaries.
		/// </summary>
		private void GetDictionaryList2()
		{
			if (activeDocument == null)
			{
				SendConsoleLog("GetDictionaryList(): TXSpell not loaded or found.",
					ConsoleMessageLevel.Error, this);
				return;
			}

			try
			{
                string[] dictsAvailable = activeDocument.AvailableDictionaries;
                string[] dictsLoaded = activeDocument.Dictionaries.Select(dict => dict.Name).ToArray();

				var sendObj = new SpellReply<SpellCheckCommand, DictionaryStatusList<DictionaryStatus<string, bool>[]>>(SpellCheckCommand.GetDictionaryList,
					new DictionaryStatusList<DictionaryStatus<string, bool>[]>(
						dictsAvailable.Select(dict => new DictionaryStatus<string, bool>(dict, dictsLoaded.Contains(dict))).ToArray()));

                SendCommandResponse(ServerCommand.SpellCheck, sendObj, string.Empty);
			}
			catch (Exception ex)
			{
				SendConsoleLog("GetDictionaryList(): " + ex.Message,
					ConsoleMessageLevel.Error, this);
			}
		}

		/// <summary>
		/// Loads a dictionary.
		/// </summary>
		/// <param name="parmData">Serialized data.</param>
		private void LoadDictionary2(string parmData)
		{
			try
			{
				string fileName = (string)((Dictionary<string, object>)
					m_jsSerializer.DeserializeObject(parmData))["fileName"];

                AddDictionaryFiles(new[] { fileName });
			}
			catch (Exception ex)
			{
				SendConsoleLog("LoadDictionary(): " + ex.Message,
					ConsoleMessageLevel.Error, this);
			}
		}

		/// <summary>
		/// Removes a dictionary.
		/// </summary>
		/// <param name="parmData">Serialized data.</param>
		private void RemoveDictionary2(string parmData)
		{
			try
			{
				Dictionary<string, object> req = (Dictionary<string, object>)
					m_jsSerializer.DeserializeObject(parmData);

				string fileName = (string)req["fileName"];

                DictionaryProxy refDict = activeDocument.Dictionaries.FirstOrDefault(dict => dict.Name == fileName);

                if (refDict != null)
				    activeDocument.Dictionaries.Remove(refDict);
			}
			catch (Exception ex)
			{
				SendConsoleLog("RemoveDictionary(): " + ex.Message,
					ConsoleMessageLevel.Error, this);
			}
		}

		/// <summary>
		/// Processes a spell check dialog command.
		/// </summary>
		/// <param name="command">Specifies the command.</param>
		/// <param name="blob">Specifies the data.</param>
		private void ExecuteDialogCommand(SpellCheckDialogCommand command, byte[] blob)
		{
			if (selectionState == null)
			{
				return;
			}

			object responseData;

			switch (command)
			{
				case SpellCheckDialogCommand.IgnoreOnce:
					selectionState.IgnoreCurrent();
					break;

				case SpellCheckDialogCommand.IgnoreAll:
					selectionState.IgnoreAll();
					break;

				case SpellCheckDialogCommand.AddToDict:
					selectionState.AddToDictionary();
					break;

				case SpellCheckDialogCommand.Change:
					selectionState.ChangeWord();
					break;

				case SpellCheckDialogCommand.ChangeAll:
					selectionState.ChangeAll();
					break;

				case SpellCheckDialogCommand.SuggestionSelected:
					string suggestion = Encoding.UTF8.GetString(blob);
					selectionState.SetCurrentSuggestion(suggestion);
					break;

				case SpellCheckDialogCommand.SuggestionDictSelected:
					string dictionary = Encoding.UTF8.GetString(blob);
					selectionState.SelectDictionary(dictionary);
					break;

				case SpellCheckDialogCommand.PreviewTextChanged:
					string word = Encoding.UTF8.GetString(blob);
					selectionState.SetPendingWord(word);
					break;
			}

			switch (command)
			{
				case SpellCheckDialogCommand.IgnoreOnce:
				case SpellCheckDialogCommand.IgnoreAll:
				case SpellCheckDialogCommand.AddToDict:
				case SpellCheckDialogCommand.Change:
				case SpellCheckDialogCommand.ChangeAll:
				case SpellCheckDialogCommand.SuggestionDictSelected:
					responseData = selectionState.BuildDialogState(DialogMode.Full);
					SendHTMLDialogState(HTMLDialogType.SpellCheckDialog, responseData);
					break;

				case SpellCheckDialogCommand.PreviewTextChanged:
					responseData = selectionState.BuildDialogState(DialogMode.Suggestions | DialogMode.Buttons);
					SendHTMLDialogState(HTMLDialogType.SpellCheckDialog, responseData);
					break;
			}
		}

		/// <summary>
		/// Shows the spell check dialog.
		/// </summary>
		private void ShowSpellCheckDialog()
		{
			if (selectionState != null)
			{
				return;
			}

			if (activeDocument == null)
			{
				return;
			}

			// hide mark/drawing borders and activate main text
			CurrentObteZo.TextParts.Activate(
				CurrentObteZo.TextParts.GetMainText());

			SpellingCorrectionUIProviderProxy.StateManagerProxy stateManager =
				activeDocument.SpellingCorrectionUIProvider.StateManaging;
			stateManager.SetCurrent(textViewGenerator);

			if (stateManager.Mode == 0)
			{
				// show message box and notify clients
				string msgno_misspelled = new ResourceManager("NorvoZo.Proofing.TXSpell", SpellChecker.SpellAssembly)
					.GetString("ERR_NO_MISSPELLED_WORDS");

				ShowMessageBox(Resources.MSG_BOX_CAPTION_TXSPELL, msgno_misspelled);
				return;
			}

			selectionState = new SpellCheckDialog2(this, activeDocument);

			// Subscribe to the dialog's Closed event so we can clean up when the 
			// dialog itself is destroyed.
			selectionState.Closed += OnSpellCheckDialogClosed;

			selectionState.Show();
		}

		/// <summary>
		/// Called when the dialog is closed. Clean up.
		/// </summary>
		private void OnSpellCheckDialogClosed(object sender, EventArgs e)
		{
			activeDocument?.SpellingCorrectionUIProvider.StateManaging.Cancel();

			// Unsubscribe the closed event.
			selectionState.Closed -= OnSpellCheckDialogClosed;
			selectionState = null;
		}

		/// <summary>
		/// Shows the dialog to load dictionaries.
		/// </summary>
		private void ShowOpenDictionaryDialog()
		{
			if (textViewGenerator.SpellChecker == null)
			{
				return;
			}

			LoadDictionaryDialog2 dictionaryDialog = 
				new LoadDictionaryDialog2(this, activeDocument);

			dictionaryDialog.Closed += OnOpenDictionaryDialogClosed;

			dictionaryDialog.Show();
		}

		/// <summary>
		/// Called when the dialog is closed. Clean up.
		/// </summary>
		/// <param name="sender">Specifies the sender.</param>
		/// <param name="e">Specifies the arguments.</param>
		private void OnOpenDictionaryDialogClosed(object sender, EventArgs e)
		{
			LoadDictionaryDialog2 dialog = sender as LoadDictionaryDialog2;

			if (dialog == null)
			{
				return;
			}

			dialog.Closed -= OnOpenDictionaryDialogClosed;

			if (dialog.DialogResult == false)
			{
				return;
			}

			try
			{
				AddDictionaryFiles(dialog.SelectedDictionaries);
			}
			catch
			{ }
		}

		/// <summary>
		/// Adds a collection of dictionaries to the spell checker.
		/// </summary>
		/// <param name="parmPaths">The dictionaries to add.</param>
		private void AddDictionaryFiles(string[] parmPaths)
		{
			if (activeDocument == null)
			{
				return;
			}

			foreach (string path in parmPaths)
			{
				DictionaryProxy dictionary = null;

				// determine dictionary format by file extension and load the file
				switch (Path.GetExtension(path).ToLower())
				{
					// word list dictionary
					case ".txd":
						dictionary = new UserDictionaryProxy(path);
						break;

					// Hunspell dictionary
					case ".dic":
						dictionary = new OpenOfficeDictionaryProxy(path);
						break;
				}

		        if (dictionary != null)
		        {
		            activeDocument.Dictionaries.Add(dictionary);
		        }
			}
		}

		/// <summary>
		/// Ensures the instantiation of a spell checker for 
		/// the obtezo instance.
		/// </summary>
		private bool EnsureSpellChecker()
		{
			// Check the instantiation of a spell checker.
			if (textViewGenerator.SpellChecker == null)
			{
				try
				{
					InitializeSpellChecker();
				}
				catch
				{ }
			}

			return (textViewGenerator.SpellChecker != null);
		}

		/// <summary>
		/// Shows the dialog to load synonym lists.
		/// </summary>
		private void ShowAddWordsDialog()
		{
			// Force instantiation of spell checker.
			if (!EnsureSpellChecker())
			{
				return;
			}

			LoadThesaurusDialog2 dictDialog = 
				new LoadThesaurusDialog2(this, activeDocument);

			dictDialog.Closed += OnAddWordsDialogClosed;

			dictDialog.Show();
		}

		/// <summary>
		/// Called when the dialog to load synonym lists is closed.
		/// </summary>
		/// <param name="sender">Specifies the sender.</param>
		/// <param name="e">Specifies the e.</param>
		private void OnAddWordsDialogClosed(object sender, EventArgs e)
		{
			LoadThesaurusDialog2 dictDialog = sender as LoadThesaurusDialog2;
			if (dictDialog == null)
			{
				return;
			}

			dictDialog.Closed -= OnAddWordsDialogClosed;

			if (dictDialog.DialogResult == false)
			{
				return;
			}

			try
			{
				AddIgnoredWords(dictDialog.SelectedWords);
			}
			catch
			{ }
		}

		/// <summary>
		/// Adds the collection of synonym list files to the spell checker.
		/// </summary>
		/// <param name="synonymLists">The collection of files to add.</param>
		private void AddIgnoredWords(List<string> synonymLists)
		{
			if (activeDocument == null)
			{
				return;
			}

			foreach (string path in synonymLists)
			{
				activeDocument.SynonymLists.Add(new SynonymListProxy(path));
			}
		}

		/// <summary>
		/// Creates the spell checker and attaches it to 
		/// the obtezo instance.
		/// </summary>
		private void InitializeSpellChecker()
		{
			if (textViewGenerator.SpellChecker != null)
			{
				return;
			}

			if (SpellChecker.SpellAssembly == null)
				throw new Exception(Resources.EXC_TXSPELL_NOT_FOUND);

			activeDocument = new SpellChecker() { Language = "(none)" };

			activeDocument.Create();

			textViewGenerator.SpellChecker = activeDocument.Instance;
		}

		#endregion

		#region Thesaurus

		/// <summary>
		/// Processes a Thesaurus command.
		/// </summary>
		/// <param name="command">Specifies the command.</param>
		/// <param name="blob">Specifies the data.</param>
		private void ExecuteThesaurusCommand(ThesaurusDialogCommand command, byte[] blob)
		{
			Dictionary<string, object> jsRequest = null;
			if (cursorState == null)
			{
				return;
			}

			if (command == ThesaurusDialogCommand.FindSynonymTextChanged ||
				command == ThesaurusDialogCommand.LanguageChanged ||
				command == ThesaurusDialogCommand.SelectedNodeChanged)
			{
				string json = Encoding.UTF8.GetString(blob);
				jsRequest = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(json);
			}

			switch (command)
			{
				case ThesaurusDialogCommand.Back:
					cursorState.GoBack();
					break;

				case ThesaurusDialogCommand.FindSynonymTextChanged:
					cursorState.SetWordText(jsRequest);
					break;

				case ThesaurusDialogCommand.LanguageChanged:
					cursorState.SelectLanguage(jsRequest);
					break;

				case ThesaurusDialogCommand.SelectedNodeChanged:
					cursorState.NavigateToWord(jsRequest);
					break;
			}
		}

		/// <summary>
		/// Called to show the Thesaurus dialog.
		/// </summary>
		private void ShowThesaurus()
		{
			if (cursorState != null)
			{
				return;
			}

			// Force instantiation of spell checker.
			if (!EnsureSpellChecker())
			{
				return;
			}

			// hide mark/drawing borders and activate main text
			textViewGenerator.TextParts.Activate(
				CurrentObteZo.TextParts.GetMainText());

			// if there is no selection select the current word
			if (textViewGenerator.Selection.Length == 0 ||
				string.IsNullOrEmpty(textViewGenerator.Selection.Text.Trim()))
				textViewGenerator.SelectWord();

			cursorState = new ThesaurusDialog2(this, textViewGenerator, activeDocument);

			EventHandler closedHandler = null;
			closedHandler = (s, e) =>
			{
				cursorState.Closed -= closedHandler;
				cursorState = null;
			};

			cursorState.Closed += closedHandler;

			cursorState.Show();
		}

		#endregion

		/// <summary>
		/// Executes an action on an existing user dictionary.
		/// </summary>
		/// <param name="parmDictName">Name of the dictionary.</param>
		/// <param name="action">Action to perform.</param>
		private void WithUserDictionary(string parmDictName, Action<SpellChecker, UserDictionaryProxy> action)
		{
			WithSpellEngine((spell) =>
			{
				UserDictionaryProxy userDict = spell.Dictionaries.GetDictionary(parmDictName) as UserDictionaryProxy;

			    if (userDict == null)
			    {
			        SendConsoleLog("User dictionary \"" + parmDictName + "\" does not exist.", ConsoleMessageLevel.Error, this);
			        return;
			    }

				action(spell, userDict);
			});
		}

	    /// <summary>
		/// Executes an action on the spell checker if it exists.
		/// </summary>
		/// <param name="parmAction">Action to execute.</param>
		private void WithSpellEngine(Action<SpellChecker> parmAction)
		{
			if (activeDocument != null)
			{
				parmAction(activeDocument);
			}
		}

		#endregion

		/// <summary>
		/// Sends the dialog, ribbon and tracked changes resources.
		/// </summary>
		private void InitializeSpellFeatures()
		{
			SendDialogResources();
			SendRibbonResources();
			SendTrackedChangesResources();

			if (textViewGenerator.GetVersionInfo().Level == VersionInfo.ProductLevel.Trial)
			{
				SendTrialString();
			}
		}

        private void SendImageResources()
        {
            object resourceList = BuildImageData();

            SendCommand(ServerCommand.ImageResources, resourceList);
        }

        private void InitializeAndSendResources()
        {
            InitializeSpellFeatures();

            SendImageResources();
        }
    }
}
