/*
 * An abstract WPF items control that keeps its own ordered list of rows, built by the subclass
 * through CreateNewRow, and mirrors that list into Items after every change. SetParameters fills
 * the form fields offered to rows and the starting rows. Each row's add, delete and property
 * events are wired when it is created and unwired when it is removed. After a change, RowsChanged
 * rebuilds Items, then OnRowsChanged recomputes overall validity and raises a bubbling routed
 * event when that flag flips.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Resources;

using App.Automation;

namespace NorvoZo.WPF
{
	abstract class GridView : ItemsControl
	{
		ResourceManager m_rm = new ResourceManager(typeof(ObteZoCore));
		List<Row> m_lstRows = new List<Row>();
		List<DropDownControls.AvailableFormField> m_lstAvailableFormFields = new List<DropDownControls.AvailableFormField>();

		public GridView()
		{
			this.Loaded += new RoutedEventHandler(GridView_Loaded);
		}

		internal abstract Row CreateNewRow(ObteZoCore.UI.IConditionalInstructionElement element);

		internal bool AllRowsAreValid { get; set; }
		internal List<DropDownControls.AvailableFormField> AvailableFormFields
		{
			get { return m_lstAvailableFormFields; }
		}
		internal Window Owner { get; set; }
		internal List<Row> Rows
		{
			get { return m_lstRows; }
		}

		protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected virtual void OnRowsChanged()
		{
			UpdateIsAddNewRowEnabled(null);
		}

		internal virtual void OnRowRemoved(Row removedRow)
		{
		}

		void DeleteRow_Handler(object sender, EventArgs e)
		{
			Row rd = sender as Row;
			// RemoveRow gives the index before the removed row, -1 for the first row or -2 if
			// absent; clamping turns both into 0.
			int scrollToRowIndex = RemoveRow(rd);
			RowsChanged(Math.Max(0, scrollToRowIndex));
			OnRowRemoved(rd);
			OnRowsChanged();
		}

		void AddNewRow_Handler(object sender, EventArgs e)
		{
			Row row = sender as Row;
			int index = 0;
			// Finds the sender and targets the slot just after it, so a sender at index 2 gives
			// index 3; an unknown sender leaves index at Count, appending.
			for (; index < m_lstRows.Count; index++)
			{
				if (m_lstRows[index] == row)
				{
					index++;
					break;
				}
			}
			CreatedAndAddRow(index, null);
			RowsChanged(index);
			OnRowsChanged();
		}

		void GridView_Loaded(object sender, RoutedEventArgs e)
		{
			RowsChanged(0);
			OnRowsChanged();
			// Unsubscribing makes the initial rebuild run only on the first load; rows added later
			// are shown by the handlers directly.
			this.Loaded -= new RoutedEventHandler(GridView_Loaded);
		}

		void PropertyChanged_Handler(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(sender, e);
		}

		internal void CreatedAndAddRow(int index, ObteZoCore.UI.IConditionalInstructionElement element)
		{
			Row row = CreateNewRow(element);
			// Inserted before subscribing; RemoveRow detaches the same three handlers so a removed
			// row no longer drives this grid.
			m_lstRows.Insert(index, row);
			row.AddRow += new RoutedEventHandler(AddNewRow_Handler);
			row.DeleteRow += new RoutedEventHandler(DeleteRow_Handler);
			row.PropertyChanged += new PropertyChangedEventHandler(PropertyChanged_Handler);
		}

		private int RemoveRow(Row row)
		{
			if (m_lstRows.Contains(row))
			{
				// Taken before Remove, since the index is lost afterwards.
				int index = m_lstRows.IndexOf(row) - 1;
				m_lstRows.Remove(row);
				row.AddRow -= new RoutedEventHandler(AddNewRow_Handler);
				row.DeleteRow -= new RoutedEventHandler(DeleteRow_Handler);
				row.PropertyChanged -= new PropertyChangedEventHandler(PropertyChanged_Handler);
				return index;
			}
			return -2;
		}

		protected void RowsChanged(int scrollToRowIndex)
		{
			// Items is rebuilt from m_lstRows rather than patched, so display order always follows
			// list order; only index 0 keeps IsFirstRow.
			this.Items.Clear();
			for (int i = 0; i < m_lstRows.Count; i++)
			{
				Row row = m_lstRows[i];
				row.IsFirstRow = false;
				this.Items.Add(row);
			}
			if (m_lstRows.Count > 0)
			{
				m_lstRows[0].IsFirstRow = true;
				UpdateIsRemoveButtonEnabled();
			}
		}

		internal void SetParameters(Dictionary<int, CommonNames.FormField> formFields, ObteZoCore.UI.IConditionalInstructionElement[] elements)
		{
			string defaultFormFieldName = m_rm.GetString("LABEL_DefaultFormFieldName");
			foreach (CommonNames.FormField field in formFields.Values)
				m_lstAvailableFormFields.Add(new DropDownControls.AvailableFormField(field, defaultFormFieldName));
			if (elements.Length == 0)
				CreatedAndAddRow(0, null);
			else
			{
				for (int i = 0; i < elements.Length; i++)
					CreatedAndAddRow(i, elements[i]);
			}
			// Before load, GridView_Loaded performs this rebuild instead.
			if (this.IsLoaded)
			{
				RowsChanged(0);
				OnRowsChanged();
			}
		}

		private void UpdateIsRemoveButtonEnabled()
		{
			// A lone row cannot be removed, so deleting never empties the grid.
			if (this.Items.Count == 1)
				((Row)this.Items[0]).IsRemoveRowEnabled = false;
			else
			{
				foreach (Control item in this.Items)
					if (item is Row)
						((Row)item).IsRemoveRowEnabled = true;
			}
		}

		internal void UpdateIsAddNewRowEnabled(Row correspondingRow)
		{
			// An invalid given row skips the scan; a null or valid one checks every row in Items.
			bool allRowsAreValid = correspondingRow == null || correspondingRow.IsValidRow;
			if (allRowsAreValid)
			{
				foreach (Row item in this.Items)
				{
					if (!item.IsValidRow)
					{
						allRowsAreValid = false;
						break;
					}
				}
			}
			foreach (Row row in m_lstRows)
				row.IsAddNewRowEnabled = allRowsAreValid;
			// Compares the old flag with the newly stored one, so the event fires only on a
			// change, e.g. true to false.
			if (AllRowsAreValid != (AllRowsAreValid = allRowsAreValid))
				OnAllRowsAreValidChanged();
		}

		public static readonly RoutedEvent AllRowsAreValidChangedEvent = EventManager.RegisterRoutedEvent("AllRowsAreValidChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GridView));
		public event RoutedEventHandler AllRowsAreValidChanged
		{
			add
			{
				AddHandler(AllRowsAreValidChangedEvent, value);
			}
			remove
			{
				RemoveHandler(AllRowsAreValidChangedEvent, value);
			}
		}


		internal void OnAllRowsAreValidChanged()
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(AllRowsAreValidChangedEvent);
			RaiseEvent(newEventArgs);
		}
	}
}
