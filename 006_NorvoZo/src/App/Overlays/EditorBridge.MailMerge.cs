/*
 * Mail merge editing for the document held by ObteZo: placing and reconfiguring field codes,
 * handling data relations, switching the master table around merge blocks, and paging through
 * preview records. Each field kind follows the same path: an Insert method checks the field at the
 * current position with ApplicationFields.GetItem and reuses it if its TypeName matches, otherwise
 * builds a new one; a matching Apply method then copies the settings dictionary together with the
 * shared fieldsEditable and highlightMergeFields flags; finally only a newly built field is added.
 * Preview state is shared between imageBuffers and currentRecord, and SaveDocumentState must run
 * before RestoreDocumentState can bring back the edited document.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using NorvoZo;
using NorvoZo.Web.Server;
using System.Data;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Properties;
using NorvoZo.DocumentServer.Fields;
using System.Text;
using System.Xml.Linq;
using NorvoZo.DocumentServer.DataSources;
using NorvoZo.ServerVisualisation;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using Frames;
using ClientDialogs;

namespace App.Overlays
{
    internal partial class EditorBridge : CommandSender, INotifyPropertyChanged, IDisposable
    {
        #region Fields: private methods

        /// <summary>
        /// Returns at once on null settings. A MERGEFIELD at the current position is edited in
        /// place; any other case builds a field from the "Name" value. A false result from Add
        /// shows a message, and an exception shows its type name and message.
        /// </summary>
        private void InsertMergeField(Dictionary<string, object> settings)
		{
			if (settings == null) return;

			MergeField mFld;
			string text = settings.GetValue<string>("Name");

			ApplicationField appField = ObteZo.ApplicationFields.GetItem();
			if (appField != null && appField.TypeName == "MERGEFIELD")
			{
				mFld = new MergeField(appField);
			}
			else
			{
				// Clearing appField marks the create path so the Add step below runs; a field of
				// another type at the position is not changed.
				appField = null;
				mFld = BuildMergeField(text);
			}

			// Settings are applied before Add, so the field enters the document already
			// configured.
			ApplyMergeFieldSettings(settings, mFld);

			if (appField == null)
			{
				try
				{
					if (!ObteZo.ApplicationFields.Add(mFld.ApplicationField))
					{
						ShowMessageBox(
							NorvoZo.Web.Server.Process.Properties.Resources.
								MSG_BOX_CAPTION_MAILMERGE,
							NorvoZo.Web.Server.Process.Properties.Resources.
								MAILMERGE_MSG_COULD_NOT_CREATE_FIELD);
					}
				}
				catch (Exception ex)
				{
					ShowMessageBox(ex.GetType().Name, ex.Message);
				}
			}
		}
		/// <summary>
		/// Every key is optional and is copied only when present. A cast that fails ends the copy
		/// at that key without any message; keys copied before it stay set.
		/// </summary>
		private void ApplyMergeFieldSettings(Dictionary<string, object> settings, MergeField field)
		{
			string text = null;
			
			field.ApplicationField.DoubledInputPosition = true;
			field.ApplicationField.Editable = this.fieldsEditable;
			field.ApplicationField.HighlightMode = this.highlightMergeFields ? HighlightMode.Always : HighlightMode.Never;

			try
			{
				if (settings.ContainsKey("Name")) field.Name = (string)settings["Name"];
				if (settings.ContainsKey("DateTimeFormat")) field.DateTimeFormat = (string)settings["DateTimeFormat"];
				if (settings.ContainsKey("NumericFormat")) field.NumericFormat = (string)settings["NumericFormat"];
				if (settings.ContainsKey("PreserveFormatting")) field.PreserveFormatting = (bool)settings["PreserveFormatting"];
				if (settings.ContainsKey("TextAfter")) field.TextAfter = (string)settings["TextAfter"];
				if (settings.ContainsKey("TextBefore")) field.TextBefore = (string)settings["TextBefore"];
				if (settings.ContainsKey("TextFormat")) field.TextFormat = (TextFormatOptions)settings["TextFormat"];
				if (settings.ContainsKey("Text")) text = (string)settings["Text"];
			}
			catch
			{ }

			// When no non-empty "Text" is given, the display text is built from the name, e.g.
			// Name "City" gives «City».
			field.Text = !string.IsNullOrEmpty(text) ? text : "«" + field.Name + "»";

			// The navigator and both items are sent again so the client shows the changed field.
			RefreshFieldNavigator();
			SendItem(ItemType.FieldAdapter, false);
			SendItem(ItemType.TextField, false);
		}
		/// <summary>
		/// Same reuse-or-create pattern for IF fields; here the Add call sits inside the same try
		/// as the failure message.
		/// </summary>
		private void InsertIfField(Dictionary<string, object> settings)
		{
			if (settings == null) return;

			IfField ifFld;
			ApplicationField appField = ObteZo.ApplicationFields.GetItem();
			if (appField != null && appField.TypeName == "IF")
			{
				ifFld = new IfField(appField);
			}
			else
			{
				appField = null;
				ifFld = new IfField();
			}

			ApplyIfFieldSettings(settings, ifFld);

			try
			{
				if (appField == null && !ObteZo.ApplicationFields.Add(ifFld.ApplicationField))
				{
					ShowMessageBox(
						NorvoZo.Web.Server.Process.Properties.Resources.
							MSG_BOX_CAPTION_MAILMERGE,
						NorvoZo.Web.Server.Process.Properties.Resources
							.MAILMERGE_MSG_COULD_NOT_CREATE_FIELD);
				}
			}
			catch (Exception ex)
			{
				ShowMessageBox(ex.GetType().Name, ex.Message);
			}
		}
		/// <summary>
		/// All five keys are required. A missing key or a wrong type throws, which is shown in a
		/// message box, and the keys after it are left unset; the items are still sent afterwards.
		/// </summary>
		private void ApplyIfFieldSettings(Dictionary<string, object> settings, IfField field)
		{
			field.ApplicationField.DoubledInputPosition = true;
			field.ApplicationField.Editable = this.fieldsEditable;
			field.ApplicationField.HighlightMode = this.highlightMergeFields ? HighlightMode.Always : HighlightMode.Never;

			try
			{
				field.Expression1 = (string)settings["Expression1"];
				field.Expression2 = (string)settings["Expression2"];
				field.TrueText = (string)settings["TrueText"];
				field.FalseText = (string)settings["FalseText"];
				field.Operator = (IfField.RelationalOperator)settings["Operator"];
			}
			catch (Exception ex)
			{
				ShowMessageBox(ex.GetType().Name, ex.Message);
			}

			SendItem(ItemType.FieldAdapter, false);
			SendItem(ItemType.TextField, false);
		}
		/// <summary>
		/// Same reuse-or-create pattern for INCLUDETEXT fields, keyed on that TypeName.
		/// </summary>
		private void InsertIncludeTextField(Dictionary<string, object> settings)
		{
			if (settings == null) return;

			IncludeText inclText;
			ApplicationField appField = ObteZo.ApplicationFields.GetItem();
			if (appField != null && appField.TypeName == "INCLUDETEXT")
			{
				inclText = new IncludeText(appField);
			}
			else
			{
				appField = null;
				inclText = new IncludeText();
			}

			ApplyIncludeTextSettings(settings, inclText);

			try
			{
				if (appField == null && !ObteZo.ApplicationFields.Add(inclText.ApplicationField))
				{
					ShowMessageBox(
						NorvoZo.Web.Server.Process.Properties.Resources.
							MSG_BOX_CAPTION_MAILMERGE,
						NorvoZo.Web.Server.Process.Properties.Resources
							.MAILMERGE_MSG_COULD_NOT_CREATE_FIELD);
				}
			}
			catch (Exception ex)
			{
				ShowMessageBox(ex.GetType().Name, ex.Message);
			}
		}
		/// <summary>
		/// Bookmark, Filename, TextFormat and PreserveFormatting must all be present, or the first
		/// failing key is reported and the rest are skipped.
		/// </summary>
		private void ApplyIncludeTextSettings(Dictionary<string, object> settings, IncludeText field)
		{
			field.ApplicationField.DoubledInputPosition = true;
			field.ApplicationField.Editable = this.fieldsEditable;
			field.ApplicationField.HighlightMode = this.highlightMergeFields ? HighlightMode.Always : HighlightMode.Never;

			try
			{
				field.Bookmark = (string)settings["Bookmark"];
				field.Filename = (string)settings["Filename"];
				field.TextFormat = (TextFormatOptions)settings["TextFormat"];
				field.PreserveFormatting = (bool)settings["PreserveFormatting"];
			}
			catch (Exception ex)
			{
				ShowMessageBox(ex.GetType().Name, ex.Message);
			}

			SendItem(ItemType.FieldAdapter, false);
			SendItem(ItemType.TextField, false);
		}
		/// <summary>
		/// Same reuse-or-create pattern for DATE fields.
		/// </summary>
		private void InsertDateField(Dictionary<string, object> settings)
		{
			if (settings == null) return;

			DateField dateFld;
			ApplicationField appField = ObteZo.ApplicationFields.GetItem();
			if (appField != null && appField.TypeName == "DATE")
			{
				dateFld = new DateField(appField);
			}
			else
			{
				appField = null;
				dateFld = new DateField();
			}

			ApplyDateFieldSettings(settings, dateFld);

			try
			{
				if (appField == null && !ObteZo.ApplicationFields.Add(dateFld.ApplicationField))
					ShowMessageBox(
						NorvoZo.Web.Server.Process.Properties.Resources.
							MSG_BOX_CAPTION_MAILMERGE,
						NorvoZo.Web.Server.Process.Properties.Resources
							.MAILMERGE_MSG_COULD_NOT_CREATE_FIELD);
			}
			catch (Exception ex)
			{
				ShowMessageBox(ex.GetType().Name, ex.Message);
			}
		}
		/// <summary>
		/// Requires both "Format" and "PreserveFormatting"; a failure is reported and the items are
		/// still sent.
		/// </summary>
		private void ApplyDateFieldSettings(Dictionary<string, object> settings, DateField field)
		{
			field.ApplicationField.DoubledInputPosition = true;
			field.ApplicationField.Editable = this.fieldsEditable;
			field.ApplicationField.HighlightMode = this.highlightMergeFields ? HighlightMode.Always : HighlightMode.Never;

			try
			{
				field.Format = (string)settings["Format"];
				field.PreserveFormatting = (bool)settings["PreserveFormatting"];
			}
			catch (Exception ex)
			{
				ShowMessageBox(ex.GetType().Name, ex.Message);
			}

			SendItem(ItemType.FieldAdapter, false);
			SendItem(ItemType.TextField, false);
		}
		/// <summary>
		/// Takes no settings. If a NEXT field is already at the current position it returns, so no
		/// second one is stacked there; otherwise a new field is always created and added.
		/// </summary>
		internal void InsertNextField()
		{
			ApplicationField appField = ObteZo.ApplicationFields.GetItem();
			if (appField != null && appField.TypeName == "NEXT") return;

			appField = null;
			NextField nextFld = new NextField();

			nextFld.ApplicationField.DoubledInputPosition = true;
			nextFld.ApplicationField.Editable = this.fieldsEditable;
			nextFld.ApplicationField.HighlightMode = this.highlightMergeFields ? HighlightMode.Always : HighlightMode.Never;

			try
			{
				if (appField == null && !ObteZo.ApplicationFields.Add(nextFld.ApplicationField))
					ShowMessageBox(
						NorvoZo.Web.Server.Process.Properties.Resources.
							MSG_BOX_CAPTION_MAILMERGE,
						NorvoZo.Web.Server.Process.Properties.Resources
							.MAILMERGE_MSG_COULD_NOT_CREATE_FIELD);
			}
			catch (Exception ex)
			{
				ShowMessageBox(ex.GetType().Name, ex.Message);
			}
		}
		/// <summary>
		/// Same reuse-or-create pattern for NEXTIF fields.
		/// </summary>
		private void InsertNextIfField(Dictionary<string, object> settings)
		{
			if (settings == null) return;

			NextIfField nextIfFld;
			ApplicationField appField = ObteZo.ApplicationFields.GetItem();
			if (appField != null && appField.TypeName == "NEXTIF")
			{
				nextIfFld = new NextIfField(appField);
			}
			else
			{
				appField = null;
				nextIfFld = new NextIfField();
			}

			ApplyNextIfFieldSettings(settings, nextIfFld);

			try
			{
				if (appField == null && !ObteZo.ApplicationFields.Add(nextIfFld.ApplicationField))
					ShowMessageBox(
						NorvoZo.Web.Server.Process.Properties.Resources.
							MSG_BOX_CAPTION_MAILMERGE,
						NorvoZo.Web.Server.Process.Properties.Resources
							.MAILMERGE_MSG_COULD_NOT_CREATE_FIELD);
			}
			catch (Exception ex)
			{
				ShowMessageBox(ex.GetType().Name, ex.Message);
			}
		}
		/// <summary>
		/// Like the IF settings but without true or false text; all three keys are required.
		/// </summary>
		private void ApplyNextIfFieldSettings(Dictionary<string, object> settings, NextIfField field)
		{
			field.ApplicationField.DoubledInputPosition = true;
			field.ApplicationField.Editable = this.fieldsEditable;
			field.ApplicationField.HighlightMode = this.highlightMergeFields ? HighlightMode.Always : HighlightMode.Never;

			try
			{
				field.Expression1 = (string)settings["Expression1"];
				field.Expression2 = (string)settings["Expression2"];
				field.Operator = (IfField.RelationalOperator)settings["Operator"];
			}
			catch (Exception ex)
			{
				ShowMessageBox(ex.GetType().Name, ex.Message);
			}

			SendItem(ItemType.FieldAdapter, false);
			SendItem(ItemType.TextField, false);
		}
		/// <summary>
		/// An empty or null payload opens the merge block name dialog instead of parsing anything.
		/// </summary>
		private void HandleReceivedData(byte[] payload)
		{
			if (payload == null || payload.Length == 0)
			{
				ShowMergeBlockNameDialog();
				return;
			}

			
			// prepare JSON string
			string text = Encoding.UTF8.GetString(payload);
			
			// Declared dynamic, so the calls below bind at run time to the overload that matches
			// the actual type. A dictionary becomes a field command, a plain string names a table
			// for a merge block, and any other JSON shape is ignored.
			dynamic data = m_jsSerializer.DeserializeObject(text);

			// check whether sent object is a Dictionary<string, object>
			if (data is Dictionary<string, object>)
			{
				HandleFieldCommand(data);
			}
			else if (data is string)
			{
				// insert a merge block
				InsertMergeBlock(data);
			}
		}
		/// <summary>
		/// Requires "type", "name" and "columnNames"; "filterAndSortInfo" and "headerRow" are
		/// optional. Any exception, such as a missing key or a bad cast, ends in one message box
		/// with the mail merge caption.
		/// </summary>
		internal void HandleFieldCommand(Dictionary<string, object> command)
		{
			FilterAndSortInfo relationItem = null;
			try
			{
				bool headerRow = false;

				// retrieve type
				FieldSourceKind type = (FieldSourceKind)command["type"];
				string mergeField = (string)command["name"];
				// Cast<string> throws on any element that is not a string, and the catch below
				// reports it.
				string[] mergeFields = Enumerable.ToArray(Enumerable.Cast<string>((object[])command["columnNames"]));

				if (command.ContainsKey("filterAndSortInfo"))
				{
					// retrieve filter and sort information
					relationItem = new FilterAndSortInfo(
						(Dictionary<string, object>)command["filterAndSortInfo"]);
				}
				if (command.ContainsKey("headerRow"))
				{
					headerRow = (bool)command["headerRow"];
				}

				// With no column names nothing is inserted, even though the optional values have
				// already been read.
				if (mergeFields.Length == 0) return;

				// check the command type
				switch (type)
				{
					case FieldSourceKind.MergeBlock:

						// create a merge block
						InsertMergeBlockTable(mergeField, mergeFields, headerRow, relationItem);
						break;

					case FieldSourceKind.MergeField:
						// create merge fields
						InsertParagraphMergeBlock(mergeField, mergeFields, relationItem);
						break;
				}
			}
			catch (Exception e)
			{
				ShowMessageBox(NorvoZo.Web.Server.Process.Properties.Resources.MSG_BOX_CAPTION_MAILMERGE, e.Message);
			}
		}
		/// <summary>
		/// Refuses to open the dialog while text is selected and shows a message instead.
		/// </summary>
		internal void InsertMergeBlock(string tableName)
		{
			if (this.ObteZo.Selection.Length > 0)
			{
				ShowMessageBox(
					NorvoZo.Web.Server.Process.Properties.Resources.MSG_BOX_CAPTION_MAILMERGE,
					NorvoZo.Web.Server.Process.Properties.Resources.MAILMERGE_MSG_TEXT_SELECTED_PROBLEM);
				return;
			}
			ShowInsertMergeBlockDialog(tableName);
		}
		/// <summary>
		/// Does nothing when the view cannot be edited. Removes the field at the current position,
		/// and sends a null text field item only after a successful removal.
		/// </summary>
		internal void DeleteApplicationField()
		{
			if (!textViewGenerator.CanEdit)
			{
				return;
			}

			// current application field
			ApplicationField appField = ObteZo.ApplicationFields.GetItem();
			if (appField == null)
			{
				ShowMessageBox(NorvoZo.Web.Server.Process.Properties.Resources.MSG_BOX_CAPTION_APP_FIELD,
					NorvoZo.Web.Server.Process.Properties.Resources.MAILMERGE_MSG_NO_APP_FIELD);
				return;
			}
			if (!ObteZo.ApplicationFields.Remove(appField))
			{
				ShowMessageBox(NorvoZo.Web.Server.Process.Properties.Resources.MSG_BOX_CAPTION_APP_FIELD,
					NorvoZo.Web.Server.Process.Properties.Resources.MAILMERGE_MSG_FLD_UNDELETEABLE);
				return;
			}
			
			SendTextFieldItem(null, false);
		}
		/// <summary>
		/// Needs a loaded dataSet. The dialog is shown without waiting; its result is handled when
		/// it closes.
		/// </summary>
		internal void ShowDataRelationsDialog()
		{
			if (this.dataSet == null)
			{
				ShowMessageBox(NorvoZo.Web.Server.Process.Properties.Resources.MSG_BOX_CAPTION_DATA_RELATION,
					NorvoZo.Web.Server.Process.Properties.Resources.MAILMERGE_MSG_NO_DATA_SOURCE);
				return;
			}

			var dataSetCopy = new EditDataRelationsDialog2(this, this.dataSet);
			dataSetCopy.Closed += OnRelationsDialogClosed;
			dataSetCopy.Show();
		}
		/// <summary>
		/// The handler is detached so the closed dialog keeps no reference to this object, and
		/// changes are applied only when DialogResult is true.
		/// </summary>
		private void OnRelationsDialogClosed(object sender, System.EventArgs e)
		{
			EditDataRelationsDialog2 dialog = sender as EditDataRelationsDialog2;

			if (dialog == null) return;

			dialog.Closed -= OnRelationsDialogClosed;

			if (dialog.DialogResult)
			{
				ApplyDataRelationChanges(dialog);
			}
		}
		/// <summary>
		/// Deletions run first. Each listed relation is then removed by name and added again, so an
		/// edited relation replaces the old one. Relations that could not be added are passed on
		/// together afterwards.
		/// </summary>
		private void ApplyDataRelationChanges(EditDataRelationsDialog2 dialog)
		{
			var relations = new List<RelationInfo>();

			foreach (string relationName in dialog.DeletedRelations)
			{
				dataSet.RemoveDataRelation(relationName);
			}

			foreach (RelationInfo op in dialog.Relations)
			{
				dataSet.RemoveDataRelation(op.RelationName);
				if (!dataSet.AddDataRelation(op.RelationName, op.ParentTableName, op.ParentColumnName, op.ChildTableName, op.ChildColumnName))
				{
					// Relations that could not be added are collected and handed to
					// AddDataRelations.
					relations.Add(op);
				}
			}

			AddDataRelations(relations);

			// The data source is reloaded from the changed set, and the saved master table info is
			// dropped so SyncMergeBlockSelection will not restore it.
			this.dataSourceManager.LoadDataSet(this.dataSet);
			this.dataTableInfo = null;
			HasReadOnlyDataRelations = false;
		}
		/// <summary>
		/// Entering a merge block switches the master table to the block's table. A null part,
		/// meaning no block, restores the master saved earlier, if any.
		/// </summary>
		private void SyncMergeBlockSelection(SubTextPart subTextPart)
		{
			if (subTextPart != null)
			{
				if (DataSourceManager.IsMergeBlock(subTextPart))
				{
					// The table name is the part name with the merge block prefix removed, e.g.
					// prefix followed by "Orders" gives "Orders".
					string mergeBlockName = subTextPart.Name.Substring(NorvoZo.DocumentServer.MailMerge.MergeBlockNamePrefix.Length);
					SelectDataTableForMergeBlock(mergeBlockName);
				}
			}
			else if (this.dataTableInfo != null)
			{
				try
				{
					// Any exception from this assignment is swallowed, so the saved info is
					// cleared in every case.
					this.dataSourceManager.MasterDataTableInfo = this.dataTableInfo;
				}
				catch
				{
				}
				this.dataTableInfo = null;
			}
		}
		/// <summary>
		/// Looks up the table by name, ignoring case. When found, the current master is saved
		/// before switching; a second switch without a restore replaces the saved value with the
		/// previous block's table.
		/// </summary>
		private void SelectDataTableForMergeBlock(string blockName)
		{
			string mergeBlockName = blockName;
			DataTableInfo info = this.dataSourceManager.DataTables.FirstOrDefault<DataTableInfo>(t => {
				return t.TableName.Equals(mergeBlockName, StringComparison.OrdinalIgnoreCase);
			});

			if (info != null)
			{
				this.dataTableInfo = this.dataSourceManager.MasterDataTableInfo;
				this.dataSourceManager.MasterDataTableInfo = info;
			}
		}
		private void SaveDocumentState()
		{
			// Stores the whole document in the internal format so RestoreDocumentState can load it
			// again later.
			this.ObteZo.Save(out this.documentBytes, BinaryStreamType.InternalUnicodeFormat);
		}
		private void RestoreDocumentState()
		{
			// proceed only if content has been saved before, otherwise no previous content available
			if (this.documentBytes == null) return;
			// Dropping imageBuffers ends preview navigation, because every navigation method
			// returns while the buffers are null.
			this.imageBuffers = null;
			this.ObteZo.Load(this.documentBytes, BinaryStreamType.InternalUnicodeFormat, new LoadSettings { ApplicationFieldFormat = ApplicationFieldFormat.MSWord | ApplicationFieldFormat.MSWordTXFormFields });
			// Clearing the bytes makes each save restorable only once.
			this.documentBytes = null;
		}
		/// <summary>
		/// Unknown button values are only written to the console.
		/// </summary>
		internal void NavigatePreview(MailMergeNavButton button)
		{
			switch (button)
			{
				case MailMergeNavButton.First:
					ShowFirstPreview();
					break;
				case MailMergeNavButton.Previous:
					ShowPreviousPreview();
					break;
				case MailMergeNavButton.Next:
					ShowNextPreview();
					break;
				case MailMergeNavButton.Last:
					ShowLastPreview();
					break;
				default:
					Console.WriteLine("MailMergePreviewNavigate(): Unknown nav button \"" + button.ToString() + "\".");
					break;
			}
		}
		private void ShowFirstPreview()
		{
			// Leaves currentRecord unchanged when no preview buffers exist.
			if (this.imageBuffers == null || this.imageBuffers.Count == 0) return;
			this.currentRecord = 0;
			ShowCurrentPreview();
		}
		private void ShowPreviousPreview()
		{
			if (this.imageBuffers == null || this.imageBuffers.Count == 0) return;
			// With a single record Previous does nothing, while First and Last still reload record
			// 0.
			if (this.imageBuffers.Count > 1)
			{
				this.currentRecord = Math.Max(0, this.currentRecord - 1);
				ShowCurrentPreview();
			}
		}
		private void ShowNextPreview()
		{
			if (this.imageBuffers == null || this.imageBuffers.Count == 0) return;
			if (this.imageBuffers.Count > 1)
			{
				// Clamped to the last index: with 5 buffers and currentRecord 4, Next reloads
				// record 4.
				this.currentRecord = Math.Min(this.imageBuffers.Count - 1, this.currentRecord + 1);
				ShowCurrentPreview();
			}
		}
		private void ShowLastPreview()
		{
			if (this.imageBuffers == null || this.imageBuffers.Count == 0) return;
			this.currentRecord = this.imageBuffers.Count - 1;
			ShowCurrentPreview();
		}
		/// <summary>
		/// Assumes imageBuffers is not null; its callers check this first. The loaded buffer
		/// replaces the document content before OnRecordLoaded is told the index.
		/// </summary>
		private void ShowCurrentPreview()
		{
			if (this.imageBuffers.Count == 0) return;

			this.ObteZo.Load(this.imageBuffers[currentRecord], BinaryStreamType.InternalUnicodeFormat, new LoadSettings { ApplicationFieldFormat = ApplicationFieldFormat.MSWord | ApplicationFieldFormat.MSWordTXFormFields });

			OnRecordLoaded(currentRecord);
		}
		/// <summary>
		/// The JSON must hold an "updatedValues" dictionary. The full dictionary goes to
		/// UpdateApplicationFieldFromData, whose callback wraps the located field in the matching
		/// type and reapplies the settings through the same Apply methods used at insertion.
		/// </summary>
		private void UpdateFieldFromJson(string json, FieldType fieldType)
		{
			FieldType fld = fieldType;

			// deserialize "dictionary"
			var dictComplete = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(json);
			var updatedValues = (Dictionary<string, object>)dictComplete["updatedValues"];
			
			UpdateApplicationFieldFromData(dictComplete, (textField, appField) =>
			{
				switch (fld)
				{
					case FieldType.MergeField:
						ApplyMergeFieldSettings(updatedValues, new MergeField(appField));
						break;
					case FieldType.IfField:
						ApplyIfFieldSettings(updatedValues, new IfField(appField));
						break;
					case FieldType.IncludeTextField:
						ApplyIncludeTextSettings(updatedValues, new IncludeText(appField));
						break;
					case FieldType.DateField:
						ApplyDateFieldSettings(updatedValues, new DateField(appField));
						break;
					case FieldType.NextIfField:
						ApplyNextIfFieldSettings(updatedValues, new NextIfField(appField));
						break;
					// A NEXT field has no settings, so there is nothing to apply.
					case FieldType.NextField:
						break;
				}
			});			
		}
		/// <summary>
		/// Applies the current editable and highlight flags to every field in every text part. Any
		/// exception is swallowed, so a failure leaves the remaining parts unchanged.
		/// </summary>
		internal void RefreshHighlighting()
		{
			try
			{
				foreach (IFormattedText text in ObteZo.TextParts)
				{
					foreach (ApplicationField appField in text.ApplicationFields)
					{
						// An empty IF field gets "{IF}" as visible text so it can still be seen
						// and selected.
						if (appField.TypeName == "IF" && appField.Length == 0)
						{
							// empty IF field
							appField.Text = "{IF}";
						}

						appField.Editable = fieldsEditable;

						appField.DoubledInputPosition = true;
						appField.HighlightMode = (this.highlightMergeFields) ?
							HighlightMode.Always : HighlightMode.Never;
					}

					foreach (TextField textField in text.GetTextFields(TextFieldType.MailMergeField))
					{
						textField.Editable = fieldsEditable;
					}
				}
				// Merge block parts use Always or Activated highlighting depending on
				// highlightMergeBlocks; all other sub parts are never highlighted.
				foreach (SubTextPart subTextPart in ObteZo.SubTextParts)
				{
					if (subTextPart.Name.ToLower().StartsWith(NorvoZo.DocumentServer.MailMerge.MergeBlockNamePrefix))
					{
						subTextPart.HighlightMode = (this.highlightMergeBlocks) ?
							HighlightMode.Always : HighlightMode.Activated;
					}
					else
					{
						subTextPart.HighlightMode = HighlightMode.Never;
					}
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Updates the existing merge, date and IF text fields, then stores the flag so that fields
		/// inserted later and RefreshHighlighting use it. The flag is stored even when the loop
		/// fails.
		/// </summary>
		internal void SetFieldsEditable(bool editable)
		{
            try
            {
                foreach (IFormattedText text in ObteZo.TextParts)
                {
                    foreach (TextField field in text.GetTextFields(TextFieldType.MailMergeField | TextFieldType.DateField | TextFieldType.IfField))
                    {
                        field.Editable = editable;
                    }
                }
            }
            catch (Exception)
            {
            }

            fieldsEditable = editable;
		}
		/// <summary>
		/// The table name and the data source values are serialized to JSON and sent as UTF-8 bytes
		/// to the client dialog.
		/// </summary>
		private void ShowInsertMergeBlockDialog(string tableName)
		{
			var o = new
			{
				TextContent = tableName,
				Values = this.dataSourceManager.GetValues()
			};

			string jsonText = m_jsSerializer.Serialize(o);
			var data = Encoding.UTF8.GetBytes(jsonText);
			SendShowHTMLDialogCommand(HTMLDialogType.InsertMergeBlockDialog, data);
		}
		/// <summary>
		/// Stores the flag, reapplies it to the document and tells the client, with 1 for on and 0
		/// for off.
		/// </summary>
		private void SetHighlightMergeFields(bool highlight)
		{
			this.highlightMergeFields = highlight;
			RefreshHighlighting();
			SendCommand(ServerCommand.HighlightMergeFields, highlight ? 1 : 0);
		}
		/// <summary>
		/// Same sequence as for merge fields, using the merge block flag and command.
		/// </summary>
		private void SetHighlightMergeBlocks(bool highlight)
		{
			this.highlightMergeBlocks = highlight;
			RefreshHighlighting();
			SendCommand(ServerCommand.HighlightMergeBlocks, highlight ? 1 : 0);
		}
		/// <summary>
		/// Keeps only named sub parts whose lower-cased name starts with the merge block prefix,
		/// then returns them wrapped and sorted with MergeBlock2.ByStart.
		/// </summary>
		private List<MergeBlock2> CollectMergeBlocks()
		{
			var list = new List<MergeBlock2>();
			if (this.textViewGenerator.SubTextParts.Count == 0) return list;

			var subTextParts = new List<SubTextPart>();
			foreach (SubTextPart part2 in this.textViewGenerator.SubTextParts)
			{
				if ((!string.IsNullOrEmpty(part2.Name)) && part2.Name.ToLower().StartsWith(NorvoZo.DocumentServer.MailMerge.MergeBlockNamePrefix))
				{
					subTextParts.Add(part2);
				}
			}
			foreach (var subTextPart in subTextParts)
			{
				var item = new MergeBlock2(subTextPart);
				list.Add(item);
			}
			list.Sort(MergeBlock2.ByStart);
			return list;
		}
		/// <summary>
		/// Draws random IDs until one is not used by an existing table with a non-zero ID; e.g.
		/// with IDs {15, 200}, a draw of 200 is redrawn.
		/// </summary>
		static int CreateUniqueTableId(TextViewGenerator tvg)
		{
			var key = NextRandomId();
			var list = new List<int>();
			foreach (Table table in tvg.Tables)
			{
				if (table.ID != 0)
				{
					list.Add(table.ID);
				}
			}
			if (list.Count > 0)
			{
				while (list.Contains(key))
				{
					key = NextRandomId();
				}
			}

			return key;
		}
		static int NextRandomId()
		{
			// Random.Next excludes its upper bound, so IDs range from 10 to 32766.
			return randomSource.Next(10, 32767);
		}
        /// <summary>
        /// Sets the background colour and white 30-unit borders on all sides, fixed left and right
        /// padding of 100, and cellHeight as both top and bottom padding.
        /// </summary>
        static void ApplyCellFormat(TableCell cell, System.Drawing.Color cellColor, int cellHeight)
        {
            var cellFormat = new TableCellFormat
            {
                BackColor = cellColor,
                LeftTextDistance = 100,
                RightTextDistance = 100,
                TopTextDistance = cellHeight,
                BottomTextDistance = cellHeight,
                LeftBorderWidth = 30,
                TopBorderWidth = 30,
                RightBorderWidth = 30,
                BottomBorderWidth = 30,
                LeftBorderColor = System.Drawing.Color.White,
                TopBorderColor = System.Drawing.Color.White,
                RightBorderColor = System.Drawing.Color.White,
                BottomBorderColor = System.Drawing.Color.White
            };
            cell.CellFormat = cellFormat;
        }
        /// <summary>
        /// Opens the preview rows dialog only when the data source manager reports that merging is
        /// possible; its result is handled in the closed handler.
        /// </summary>
        private void ShowMergeDialog()
		{
			if (!this.dataSourceManager.IsMergingPossible) return;

			var dialog = new MaxPreviewRowsDialog2(3, this);
			dialog.Closed += OnMailMergePreviewClosed;
			dialog.Show();
		}

        #endregion Fields: private methods
	}
}
