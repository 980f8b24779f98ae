using System;
using System.Windows;
using System.Windows.Controls;
using App.Automation;

namespace NorvoZo.WPF
{
	/// <summary>
	/// A sidebar beside the text control: it shows one content panel (find and replace, go to,
	/// comments, tracked changes, styles, about) for the control it names. Pinned, the panel sits
	/// in the sidebar; unpinned, it opens in a dialog window.
	/// </summary>
	public class Sidebar : ContentControl
	{
		public enum SidebarContentLayout
		{
			Find,
			Replace,
			Goto,
			Comments,
			TrackedChanges,
			Styles,
			FieldNavigator,
			About
		}

		internal enum FindAndReplaceItem
		{
			TXITEM_FindWhatLabel, TXITEM_FindWhatTextBox, TXITEM_ReplaceWithLabel, TXITEM_ReplaceWithTextBox,
			TXITEM_FindOptionsToggleItem, TXITEM_FindOptionsLabel, TXITEM_FindOptionsSeparator, TXITEM_MatchCase,
			TXITEM_MatchWholeWord, TXITEM_SearchUp, TXITEM_SearchInMainText, TXITEM_SearchInFootnotes,
			TXITEM_SearchInTextFrames, TXITEM_SearchInHeaderFooters, TXITEM_FindNext, TXITEM_Replace,
			TXITEM_ReplaceAll, TXITEM_Cancel
		}

		internal enum CommentsItem
		{
			TXITEM_CommentsCount, TXITEM_CommentsRefresh, TXITEM_CommentsViewer, TXITEM_DeleteComment,
			TXITEM_EditComment, TXITEM_ReplyComment, TXITEM_Close
		}

		internal enum TrackedChangesItem
		{
			TXITEM_TrackedChangesCount, TXITEM_TrackedChangesRefresh, TXITEM_TrackedChangesViewer,
			TXITEM_AcceptTrackedChange, TXITEM_RejectTrackedChange, TXITEM_Close
		}

		internal enum AboutItem
		{
			TXITEM_AboutViewer
		}

		/// <summary>
		/// The values a content panel reports when its selection changes.
		/// </summary>
		internal class SidebarSelectionArgs : EventArgs
		{
			internal SidebarSelectionArgs(object[] values)
			{
				ContentPanelValues = values;
			}

			internal object[] ContentPanelValues { get; private set; }
		}

		public static readonly DependencyProperty ContentLayoutProperty = DependencyProperty.Register("ContentLayout",
			typeof(SidebarContentLayout), typeof(Sidebar), new FrameworkPropertyMetadata(SidebarContentLayout.Find, OnLayoutChanged));

		public static readonly DependencyProperty IsShownProperty = DependencyProperty.Register("IsShown",
			typeof(bool), typeof(Sidebar), new FrameworkPropertyMetadata(false, OnLayoutChanged));

		public static readonly DependencyProperty IsPinnedProperty = DependencyProperty.Register("IsPinned",
			typeof(bool), typeof(Sidebar), new FrameworkPropertyMetadata(true, OnLayoutChanged));

		private string m_obteZoName;
		private ContentPanel m_panel;
		private Window m_dialog;
		internal SidebarContentLayout m_lastContentLayout;

		public Sidebar()
		{
			Visibility = Visibility.Collapsed;
			Loaded += delegate { UpdateView(); };
		}

		/// <summary>
		/// Raised before the panel opens in its dialog window.
		/// </summary>
		public event EventHandler DialogOpening;

		/// <summary>
		/// Raised after the dialog window was closed.
		/// </summary>
		public event EventHandler DialogClosed;

		/// <summary>
		/// Raised when the shown panel reports a new selection.
		/// </summary>
		internal event ContentPanel.ContentPanelValueChangedHandler SelectionChanged;

		public SidebarContentLayout ContentLayout
		{
			get { return (SidebarContentLayout)GetValue(ContentLayoutProperty); }
			set { SetValue(ContentLayoutProperty, value); }
		}

		public bool IsShown
		{
			get { return (bool)GetValue(IsShownProperty); }
			set { SetValue(IsShownProperty, value); }
		}

		public bool IsPinned
		{
			get { return (bool)GetValue(IsPinnedProperty); }
			set { SetValue(IsPinnedProperty, value); }
		}

		/// <summary>
		/// The layout shown before the last change of ContentLayout.
		/// </summary>
		public SidebarContentLayout PreviousContentLayout
		{
			get { return m_lastContentLayout; }
		}

		/// <summary>
		/// The name of the text control the sidebar works for; null disconnects it.
		/// </summary>
		public string ObteZo
		{
			get { return m_obteZoName; }
			set { m_obteZoName = value; UpdateView(); }
		}

		/// <summary>
		/// Where the dialog window was last shown, and its size; null before it was shown.
		/// </summary>
		public Point? DialogLocation { get; set; }

		public Size? DialogSize { get; set; }

		/// <summary>
		/// The dialog window the unpinned panel is shown in; null while none is open.
		/// </summary>
		internal Window SidebarDialog
		{
			get { return m_dialog; }
		}

		private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sidebar sidebar = (Sidebar)d;
			if (e.Property == ContentLayoutProperty)
				sidebar.m_lastContentLayout = (SidebarContentLayout)e.OldValue;
			sidebar.UpdateView();
		}

		private ObteZo FindObteZo()
		{
			if (string.IsNullOrEmpty(m_obteZoName))
				return null;
			FrameworkElement root = Window.GetWindow(this) ?? (FrameworkElement)Parent;
			return root != null ? root.FindName(m_obteZoName) as ObteZo : null;
		}

		/// <summary>
		/// Shows the panel of the layout for the named control: in the sidebar when pinned, in the
		/// dialog window when not; closes both when the sidebar is not shown.
		/// </summary>
		public void UpdateView()
		{
			ObteZo obteZo = FindObteZo();
			bool show = IsShown && obteZo != null;

			if (!show || IsPinned || (m_panel != null && m_panel.ObteZo != obteZo))
				CloseDialog();

			if (!show)
			{
				Content = m_panel = null;
				Visibility = Visibility.Collapsed;
				return;
			}

			ContentPanel.ContentPanelAlignment alignment = !IsPinned ? ContentPanel.ContentPanelAlignment.Dialog
				: ActualWidth > ActualHeight ? ContentPanel.ContentPanelAlignment.Horizontal : ContentPanel.ContentPanelAlignment.Vertical;
			if (m_panel == null || m_panel.PanelAlignment != alignment || m_panel.ObteZo != obteZo || m_lastContentLayout != ContentLayout)
			{
				Content = null;
				m_panel = CreatePanel(alignment, obteZo);
				m_lastContentLayout = ContentLayout;
			}
			else
				m_panel.UpdateContent();

			if (IsPinned)
			{
				Content = m_panel;
				Visibility = Visibility.Visible;
			}
			else
			{
				Visibility = Visibility.Collapsed;
				OpenDialog();
			}
		}

		private ContentPanel CreatePanel(ContentPanel.ContentPanelAlignment alignment, ObteZo obteZo)
		{
			switch (ContentLayout)
			{
				case SidebarContentLayout.Comments: return new CommentsContentPanel(alignment, obteZo, ContentLayout, this);
				case SidebarContentLayout.TrackedChanges: return new TrackedChangesPanel(alignment, obteZo, ContentLayout, this);
				case SidebarContentLayout.Styles: return new StylesContentPanel(alignment, obteZo, ContentLayout, this);
				case SidebarContentLayout.Goto: return new GotoPanel(alignment, obteZo, ContentLayout, this);
				case SidebarContentLayout.FieldNavigator: return new FieldNavigatorPanel(alignment, obteZo, ContentLayout, this);
				case SidebarContentLayout.About: return new AboutPanel(alignment, obteZo, ContentLayout, this);
				default: return new FindAndReplacePanel(alignment, obteZo, ContentLayout, this);
			}
		}

		private void OpenDialog()
		{
			if (m_dialog != null)
			{
				if (m_dialog.Content != m_panel)
					m_dialog.Content = m_panel;
				return;
			}
			if (DialogOpening != null)
				DialogOpening(this, EventArgs.Empty);
			m_dialog = new Window { Content = m_panel, Owner = Window.GetWindow(this), ShowInTaskbar = false, Title = ContentPanel.GetAcceleratorResourceString("ID_SIDEBAR_" + ContentLayout.ToString().ToUpperInvariant()) };
			if (DialogSize.HasValue)
			{
				m_dialog.Width = DialogSize.Value.Width;
				m_dialog.Height = DialogSize.Value.Height;
			}
			else
				m_dialog.SizeToContent = SizeToContent.WidthAndHeight;
			if (DialogLocation.HasValue)
			{
				m_dialog.WindowStartupLocation = WindowStartupLocation.Manual;
				m_dialog.Left = DialogLocation.Value.X;
				m_dialog.Top = DialogLocation.Value.Y;
			}
			else
				m_dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			m_dialog.Closed += OnDialogClosed;
			m_dialog.Show();
		}

		private void CloseDialog()
		{
			if (m_dialog != null)
				m_dialog.Close();
		}

		private void OnDialogClosed(object sender, EventArgs e)
		{
			Window dialog = (Window)sender;
			DialogLocation = new Point(dialog.Left, dialog.Top);
			DialogSize = new Size(dialog.ActualWidth, dialog.ActualHeight);
			dialog.Content = null;
			m_dialog = null;
			// A dialog the user closed leaves the sidebar hidden.
			if (!IsPinned)
				IsShown = false;
			if (DialogClosed != null)
				DialogClosed(this, EventArgs.Empty);
		}

		/// <summary>
		/// The shown panel reported a new selection: the sidebar's listeners get it.
		/// </summary>
		internal void ContentPanelValueChanged(object[] values)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, new SidebarSelectionArgs(values));
		}
	}
}
