/*
 * View model for one node of a field navigation tree, holding a display name, an icon, a data item
 * and child nodes, and raising PropertyChanged so bound views refresh. Expanding a node also
 * expands each ancestor through the Parent chain, so a node expanded from code becomes visible.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;

namespace NorvoZo.WPF
{
	[System.Reflection.Obfuscation(Exclude = true)]
	internal class FieldNavTreeItemViewModel : INotifyPropertyChanged
	{
		string name;
		ImageSource iconSource;
		object dataItem;
		ObservableCollection<FieldNavTreeItemViewModel> children;
		bool isSelected;
		bool isExpanded;

		FieldNavTreeItemViewModel parent;
		public event PropertyChangedEventHandler PropertyChanged;

		public FieldNavTreeItemViewModel(string name, object mailMergeItem, ImageSource iconSource, FieldNavTreeItemViewModel parent)
		{
			this.Name = name;
			this.IconSource = iconSource;
			this.MailMergeItem = mailMergeItem;
			this.Children = new ObservableCollection<FieldNavTreeItemViewModel>();

			this.isSelected = false;
			this.isExpanded = false;
			this.Parent = parent;
		}


		/// <summary>
		/// Creates a root node with no parent.
		/// </summary>
		public FieldNavTreeItemViewModel(string name, object mailMergeItem, ImageSource iconSource)
			: this(name, mailMergeItem, iconSource, null)
		{
		}


		public string Name
		{
			get { return name; }
			set
			{
				if (name != value)
				{
					name = value;
					OnPropertyChanged("Name");
				}
			}
		}


		public FieldNavTreeItemViewModel Parent
		{
			get
			{
				return parent;
			}
			private set
			{
				parent = value;
			}
		}


		public ImageSource IconSource
		{
			get { return this.iconSource; }
			set
			{
				// Unlike Name, this raises the event on every assignment, even when the value is
				// unchanged.
				this.iconSource = value;
				OnPropertyChanged("IconSource");
			}
		}


		public object MailMergeItem
		{
			get { return dataItem; }
			set
			{
				dataItem = value;
				OnPropertyChanged("MailMergeItem");
			}
		}


		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				// Compares the old value with the value just assigned, so the event fires only
				// when the selection actually changes.
				if (isSelected != (isSelected = value))
					OnPropertyChanged("IsSelected");
			}
		}


		public bool IsExpanded
		{
			get { return isExpanded; }
			set
			{
				if (isExpanded != value)
				{
					isExpanded = value;
					OnPropertyChanged("IsExpanded");
				}

				// Runs even when the value did not change, so setting true again re-expands the
				// ancestors; the recursion stops at the root, whose Parent is null.
				if (isExpanded && Parent != null)
				{
					Parent.IsExpanded = true;
				}
			}
		}


		public ObservableCollection<FieldNavTreeItemViewModel> Children
		{
			get { return this.children; }
			set
			{
				this.children = value;
				OnPropertyChanged("Children");
			}
		}


		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Skips raising the event when no handler is subscribed.
			if (PropertyChanged != null)
			{
				var e = new PropertyChangedEventArgs(propertyName);
				PropertyChanged(this, e);
			}
		}
	}
}
