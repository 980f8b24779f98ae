using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NorvoZo.DocumentServer.DataSources;
using NorvoZo.DocumentServer.Fields;
using NorvoZo.WPF;

namespace NorvoZo.DocumentServer.WPF
{
	/// <summary>
	/// The dialogs of the reporting tab: a window with a content and OK and Cancel.
	/// </summary>
	internal class MailMergeDialog : Window
	{
		protected MailMergeDialog(string titleKey, UIElement content)
		{
			Title = ContentPanel.GetAcceleratorResourceString(titleKey);
			SizeToContent = SizeToContent.WidthAndHeight;
			ShowInTaskbar = false;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
			Button ok = new Button { Content = ContentPanel.GetAcceleratorResourceString("ID_FIELDNAVIGATOR_OK"), IsDefault = true, MinWidth = 75, Margin = new Thickness(4) };
			Button cancel = new Button { Content = ContentPanel.GetAcceleratorResourceString("ID_FIELDNAVIGATOR_CANCEL"), IsCancel = true, MinWidth = 75, Margin = new Thickness(4) };
			ok.Click += delegate { if (Accept()) DialogResult = true; };
			StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
			buttons.Children.Add(ok);
			buttons.Children.Add(cancel);
			StackPanel panel = new StackPanel { Margin = new Thickness(8) };
			panel.Children.Add(content);
			panel.Children.Add(buttons);
			Content = panel;
		}

		/// <summary>
		/// OK was clicked: the dialog's work; false keeps it open.
		/// </summary>
		protected virtual bool Accept()
		{
			return true;
		}
	}

	/// <summary>
	/// Makes the selected text a merge block of a data table: a sub text part named with the merge
	/// block prefix and the table's name.
	/// </summary>
	internal class InsertMergeBlockDialog : MailMergeDialog
	{
		private readonly ObteZo m_obteZo;
		private readonly ComboBox m_tables;

		internal InsertMergeBlockDialog(DataSourceManager manager, ObteZo obteZo, DataTableInfo table)
			: this(manager, obteZo, table, new ComboBox { MinWidth = 200, Margin = new Thickness(4) })
		{
		}

		private InsertMergeBlockDialog(DataSourceManager manager, ObteZo obteZo, DataTableInfo table, ComboBox tables)
			: base("ID_INSERTMERGEBLOCK_CAPTION", tables)
		{
			m_obteZo = obteZo;
			m_tables = tables;
			foreach (DataTableInfo t in manager.PossibleMergeBlockTables)
				m_tables.Items.Add(t.TableName);
			m_tables.SelectedItem = table != null ? table.TableName : null;
			AddResult = SubTextPartCollection.AddResult.UnknownError;
		}

		internal SubTextPartCollection.AddResult AddResult { get; private set; }

		protected override bool Accept()
		{
			if (m_tables.SelectedItem == null)
				return false;
			AddResult = m_obteZo.SubTextParts.Add(new SubTextPart(MailMerge.MergeBlockNamePrefix + m_tables.SelectedItem, 0));
			return true;
		}
	}

	/// <summary>
	/// The merge blocks of the document; a selected block can be removed (its text stays).
	/// </summary>
	internal class EditMergeBlocksDialog : MailMergeDialog
	{
		internal EditMergeBlocksDialog(DataSourceManager manager, ObteZo obteZo)
			: this(manager, obteZo, new ListBox { MinWidth = 250, MinHeight = 120, Margin = new Thickness(4) })
		{
		}

		private EditMergeBlocksDialog(DataSourceManager manager, ObteZo obteZo, ListBox blocks)
			: base("ID_EDITMERGEBLOCKS_CAPTION", blocks)
		{
			foreach (SubTextPart part in obteZo.SubTextParts)
				if (manager.IsMergeBlock(part))
					blocks.Items.Add(new ListBoxItem { Content = part.Name.Substring(MailMerge.MergeBlockNamePrefix.Length), Tag = part });
			blocks.KeyDown += delegate (object sender, System.Windows.Input.KeyEventArgs e)
			{
				ListBoxItem item = blocks.SelectedItem as ListBoxItem;
				if (e.Key == System.Windows.Input.Key.Delete && item != null && obteZo.SubTextParts.Remove((SubTextPart)item.Tag, true, true))
					blocks.Items.Remove(item);
			};
		}
	}

	/// <summary>
	/// The tables of the data source and the child tables each relates to.
	/// </summary>
	internal class EditDataRelationsDialog : MailMergeDialog
	{
		internal EditDataRelationsDialog(DataSourceManager manager)
			: this(manager, new ListBox { MinWidth = 250, MinHeight = 120, Margin = new Thickness(4) })
		{
		}

		private EditDataRelationsDialog(DataSourceManager manager, ListBox relations)
			: base("ID_EDITDATARELATIONS_CAPTION", relations)
		{
			foreach (DataTableInfo table in manager.DataTables)
				foreach (DataTableInfo child in table.ChildTables)
					relations.Items.Add(table.TableName + " \u2192 " + child.TableName);
		}
	}

	/// <summary>
	/// The field dialog of a mail merge field: its parameters, separated by blanks.
	/// </summary>
	internal static class FieldAdapterDialog
	{
		internal static NorvoZo.WPF.DialogResult ShowDialog(this FieldAdapter field, Window owner, bool rightToLeft)
		{
			TextBox parameters = new TextBox { MinWidth = 250, Margin = new Thickness(4), Text = string.Join(" ", field.ApplicationField.Parameters) };
			Window dialog = new FieldDialog(parameters) { Owner = owner, FlowDirection = rightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight };
			if (dialog.ShowDialog() != true)
				return NorvoZo.WPF.DialogResult.Cancel;
			field.ApplicationField.Parameters = parameters.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			return NorvoZo.WPF.DialogResult.OK;
		}

		private class FieldDialog : MailMergeDialog
		{
			internal FieldDialog(UIElement content) : base("ID_FIELDPROPERTIES_CAPTION", content)
			{
			}
		}
	}
}
