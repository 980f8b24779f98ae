using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using App.Automation;

namespace NorvoZo.WPF
{
	/// <summary>
	/// The comments of the control in a window of their own.
	/// </summary>
	internal class CommentsDialog : Window
	{
		internal enum DialogItem
		{
			TXITEM_DeleteAllComments
		}

		internal readonly CommentsContentPanel m_commentPanel;

		internal CommentsDialog(ObteZo obteZo)
		{
			Title = ContentPanel.GetAcceleratorResourceString("ID_SIDEBAR_COMMENTS");
			SizeToContent = SizeToContent.WidthAndHeight;
			ShowInTaskbar = false;
			Content = m_commentPanel = new CommentsContentPanel(ContentPanel.ContentPanelAlignment.Dialog, obteZo, Sidebar.SidebarContentLayout.Comments, null);
		}
	}

	/// <summary>
	/// The tracked changes of the control in a window of their own.
	/// </summary>
	internal class TrackedChangesDialog : Window
	{
		internal enum DialogItem
		{
			TXITEM_AcceptAllTrackedChanges,
			TXITEM_RejectAllTrackedChanges
		}

		internal TrackedChangesDialog(ObteZo obteZo)
		{
			Title = ContentPanel.GetAcceleratorResourceString("ID_SIDEBAR_TRACKEDCHANGES");
			SizeToContent = SizeToContent.WidthAndHeight;
			ShowInTaskbar = false;
			Content = new TrackedChangesPanel(ContentPanel.ContentPanelAlignment.Dialog, obteZo, Sidebar.SidebarContentLayout.TrackedChanges, null);
		}
	}

	/// <summary>
	/// Go to a page of the control's document.
	/// </summary>
	internal class GotoDialog : Window
	{
		internal GotoDialog(object obteZo)
		{
			Title = ContentPanel.GetAcceleratorResourceString("ID_SIDEBAR_GOTO");
			SizeToContent = SizeToContent.WidthAndHeight;
			ShowInTaskbar = false;
			Content = new GotoPanel(ContentPanel.ContentPanelAlignment.Dialog, (ObteZo)obteZo, Sidebar.SidebarContentLayout.Goto, null);
		}
	}

	/// <summary>
	/// A page number and a button that moves the input position to the start of that page.
	/// </summary>
	internal class GotoPanel : ContentPanel
	{
		private TextBox m_pageNumber;
		private Button m_goButton;

		internal GotoPanel(ContentPanelAlignment alignment, ObteZo obteZo, Sidebar.SidebarContentLayout layout, Sidebar sidebar)
			: base(alignment, obteZo, layout, sidebar)
		{
		}

		internal override void InitializeItems()
		{
			m_pageNumber = new TextBox { MinWidth = 60, Margin = new Thickness(4), Text = "1" };
			m_goButton = new Button { Content = GetAcceleratorResourceString("ID_GOTO_GO"), Margin = new Thickness(4), MinWidth = 75, IsDefault = true };
			m_goButton.Click += delegate { GoToPage(); };
		}

		internal override void SetDialogAlignment()
		{
			SetVerticalAlignment();
		}

		internal override void SetHorizontalAlignment()
		{
			ResetGrid(this, new[] { GridLength.Auto, GridLength.Auto }, new[] { GridLength.Auto });
			InsertUIElement(m_pageNumber, this, 0, 1, 0, 1);
			InsertUIElement(m_goButton, this, 1, 1, 0, 1);
		}

		internal override void SetVerticalAlignment()
		{
			ResetGrid(this, new[] { new GridLength(1, GridUnitType.Star) }, new[] { GridLength.Auto, GridLength.Auto });
			InsertUIElement(m_pageNumber, this, 0, 1, 0, 1);
			InsertUIElement(m_goButton, this, 0, 1, 1, 1);
		}

		private void GoToPage()
		{
			int number;
			if (ObteZo == null || !int.TryParse(m_pageNumber.Text, out number))
				return;
			PageCollection pages = ObteZo.GetPages();
			Page page = number >= 1 && number <= pages.Count ? pages[number] : null;
			if (page != null)
				ObteZo.Select(page.Start - 1, 0);
		}
	}

	/// <summary>
	/// The merge blocks and merge fields of the document as a tree; choosing one selects it.
	/// </summary>
	internal class FieldNavigatorPanel : ContentPanel
	{
		private TreeView m_tree;

		internal FieldNavigatorPanel(ContentPanelAlignment alignment, ObteZo obteZo, Sidebar.SidebarContentLayout layout, Sidebar sidebar)
			: base(alignment, obteZo, layout, sidebar)
		{
		}

		internal override void InitializeItems()
		{
			m_tree = new TreeView { Margin = new Thickness(4) };
			m_tree.SelectedItemChanged += delegate
			{
				FieldNavTreeItemViewModel item = m_tree.SelectedItem as FieldNavTreeItemViewModel;
				if (item != null && item.MailMergeItem is SubTextPart)
					ObteZo.Select(((SubTextPart)item.MailMergeItem).Start - 1, ((SubTextPart)item.MailMergeItem).Length);
				else if (item != null && item.MailMergeItem is TextField)
					ObteZo.Select(((TextField)item.MailMergeItem).Start - 1, ((TextField)item.MailMergeItem).Length);
			};
			m_tree.ItemTemplate = new HierarchicalDataTemplate { ItemsSource = new System.Windows.Data.Binding("Children"),
				VisualTree = new FrameworkElementFactory(typeof(TextBlock)) };
			m_tree.ItemTemplate.VisualTree.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Name"));
		}

		internal override void SetDialogAlignment() { SetVerticalAlignment(); }
		internal override void SetHorizontalAlignment() { SetVerticalAlignment(); }

		internal override void SetVerticalAlignment()
		{
			ResetGrid(this, new[] { new GridLength(1, GridUnitType.Star) }, new[] { new GridLength(1, GridUnitType.Star) });
			InsertUIElement(m_tree, this, 0, 1, 0, 1);
		}

		internal override void UpdateObteZoBindings(ObteZo oldObtezo, ObteZo newObteZo)
		{
			UpdateContent();
		}

		/// <summary>
		/// Rebuilds the tree: the merge blocks, and inside each the fields within its range.
		/// </summary>
		internal override void UpdateContent()
		{
			ObservableCollection<FieldNavTreeItemViewModel> items = new ObservableCollection<FieldNavTreeItemViewModel>();
			if (ObteZo != null)
			{
				foreach (SubTextPart block in ObteZo.SubTextParts)
				{
					FieldNavTreeItemViewModel node = new FieldNavTreeItemViewModel(block.Name, block, null);
					foreach (ApplicationField field in ObteZo.ApplicationFields)
						if (field.Start >= block.Start && field.Start < block.Start + block.Length)
							node.Children.Add(new FieldNavTreeItemViewModel(field.Text, field, null, node));
					items.Add(node);
				}
			}
			m_tree.ItemsSource = items;
		}
	}

	/// <summary>
	/// Synonyms of the selected word; the spell checker has no thesaurus, so the list shows the
	/// word alone, and choosing an entry replaces the selection with it.
	/// </summary>
	internal class ThesaurusDialog : Window
	{
		internal bool m_isRibbonTabLocation;

		internal ThesaurusDialog(ObteZo obteZo)
		{
			Title = ContentPanel.GetAcceleratorResourceString("ID_THESAURUS");
			SizeToContent = SizeToContent.WidthAndHeight;
			ShowInTaskbar = false;
			ListBox words = new ListBox { MinWidth = 200, MinHeight = 100, Margin = new Thickness(8) };
			string word = obteZo.Selection.Text.Trim();
			if (word.Length > 0)
				words.Items.Add(word);
			words.MouseDoubleClick += delegate
			{
				if (words.SelectedItem != null)
					obteZo.Selection.Text = (string)words.SelectedItem;
				Close();
			};
			Content = words;
		}
	}

	/// <summary>
	/// Adds the names of users who may edit regions of the read-only document.
	/// </summary>
	internal class AddUsersDialog : Window
	{
		private readonly ObservableCollection<string> m_users = new ObservableCollection<string>();

		internal AddUsersDialog(ObteZo obteZo, RibbonPermissionsTab tab)
		{
			Title = ContentPanel.GetAcceleratorResourceString("ID_ADDUSERS");
			SizeToContent = SizeToContent.WidthAndHeight;
			ShowInTaskbar = false;
			foreach (string user in obteZo.UserNames ?? new string[0])
				m_users.Add(user);
			TextBox name = new TextBox { MinWidth = 200, Margin = new Thickness(8) };
			Button add = new Button { Content = "+", Margin = new Thickness(8), MinWidth = 30 };
			Button ok = new Button { Content = ContentPanel.GetAcceleratorResourceString("ID_FIELDNAVIGATOR_OK"), IsDefault = true, Margin = new Thickness(8), MinWidth = 75 };
			add.Click += delegate
			{
				if (name.Text.Trim().Length > 0 && !m_users.Contains(name.Text.Trim()))
					m_users.Add(name.Text.Trim());
				name.Clear();
			};
			ok.Click += delegate
			{
				obteZo.UserNames = new List<string>(m_users).ToArray();
				DialogResult = true;
			};
			StackPanel panel = new StackPanel();
			StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
			row.Children.Add(name);
			row.Children.Add(add);
			panel.Children.Add(row);
			panel.Children.Add(new ListBox { ItemsSource = m_users, MinHeight = 100, Margin = new Thickness(8) });
			panel.Children.Add(ok);
			Content = panel;
		}

		internal IEnumerable<string> Users
		{
			get { return m_users; }
		}
	}
}

namespace DropDownControls.ListControls
{
	/// <summary>
	/// A list box of bullet characters.
	/// </summary>
	internal class BulletListBox : ListBox
	{
	}
}
