/*
 * Shows one list entry as read-only text and swaps it for a text box to edit that text in place.
 * The static constructor installs a template built in code, a grid holding a TextBlock and a
 * TextBox. OnApplyTemplate finds both by name, sizes them from the owning EditableListBox and
 * wires their handlers. BeginEdit hides the text block, fills the text box and raises the list
 * box's activated event; the box's visibility change then queues a focus call. Return commits the
 * text, Escape discards it and focus loss commits it. Deactivate raises the deactivated event and
 * shows the text block again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;	

namespace App.Automation
{
    internal class EditableListItem : System.Windows.Controls.Control
    {
        /// <summary>
        /// Overriding the Template metadata gives every instance of this type the code-built
        /// template as its default.
        /// </summary>
        static EditableListItem()
        {
            ControlTemplate _oControlTemplate = _oDefaultControlTemplate();
            PropertyMetadata meta = new FrameworkPropertyMetadata(_oControlTemplate);

            System.Windows.Controls.Control.TemplateProperty.OverrideMetadata(typeof(EditableListItem), meta);
        }

        TextBox _oTextBox;
        TextBlock _oTextBlock;
        /// <summary>
        /// True while the text box is shown; BeginEdit and Deactivate check it so repeated calls
        /// raise each event only once per edit.
        /// </summary>
        bool _bActive = false;
        
        /// <summary>
        /// Owning list box, used for width, padding and raising the edit events; OnApplyTemplate
        /// reads it, so it must be set before the template is applied.
        /// </summary>
        NorvoZo.WPF.EditableListBox _oListBox;

        internal EditableListItem(string szContent, NorvoZo.WPF.EditableListBox oListBox)
        {
            ItemText = szContent;
            _oListBox = oListBox;
        }

        string _szContent;
        internal string ItemText
        {
            get { return _szContent; }
            set { _szContent = value; }
        }

        /// <summary>
        /// Set on each mouse-up over the text block; in this file it is only ever set to true, so
        /// the next single-click mouse-up starts editing.
        /// </summary>
        bool _bPreviousMouseDown = false;
        internal bool WasClicked
        {
            get { return _bPreviousMouseDown; }
            set { _bPreviousMouseDown = value; }
        }
        
        internal void BeginEdit(NorvoZo.WPF.EditableListBox.EventTrigger eTrigger)
        {
            if (!_bActive)
            {
                _bActive = true;

                // The template parts exist only after the template is applied, so an item not yet
                // templated is forced to build them before they are used.
                if (_oTextBlock == null)
                {
                    this.ApplyTemplate();
                }

                _oTextBlock.Visibility = Visibility.Hidden;
                // The box is filled before the activated event so handlers see, and may change,
                // the text being edited.
                _oTextBox.Text =  ItemText;
                            
                _oListBox.RaiseEditItemTextBoxActivated(
                    new NorvoZo.WPF.EditableListBox.EditItemEventArgs()
                    { Item = this, Trigger = eTrigger });

                _oTextBox.Visibility = Visibility.Visible;
                // A caret index past the end puts the caret after the last character.
                _oTextBox.CaretIndex = Int32.MaxValue;
            }
        }

        /// <summary>
        /// Does not store the box text itself: the Return and focus-loss paths assign ItemText
        /// first, while Escape does not, which discards the edit.
        /// </summary>
        void Deactivate(NorvoZo.WPF.EditableListBox.EventTrigger eTrigger)
        {
            if (_bActive)
            {
                _bActive = false;
                _oTextBox.Visibility = Visibility.Hidden;
                _oTextBlock.Text = ItemText;

                _oListBox.RaiseEditItemTextBoxDeactivated(
                    new NorvoZo.WPF.EditableListBox.EditItemEventArgs()
                    { Item = this, Trigger = eTrigger });

                // Assigned again after the event so a change a handler makes to ItemText is shown.
                _oTextBlock.Text = ItemText;
                _oTextBlock.Visibility = Visibility.Visible;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Example: a list box 200 wide with a padding of 21 gives both parts a fixed width of
            // 179.
            double width = _oListBox.Width - _oListBox.GetTextPadding(_oListBox);

            _oTextBlock = 
                (System.Windows.Controls.TextBlock)Template.FindName(
                "TXPART_TextBlock", this);

            _oTextBlock.TextTrimming = TextTrimming.CharacterEllipsis;
            _oTextBlock.Text = ItemText;
            _oTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            // Equal minimum and maximum pin the width, so long text is cut with an ellipsis
            // instead of widening the item.
            _oTextBlock.MinWidth = _oTextBlock.MaxWidth = width;
            _oTextBlock.MouseLeftButtonUp +=
                new MouseButtonEventHandler(_oTextBlock_MouseLeftButtonUp);
            
            _oTextBox = (System.Windows.Controls.TextBox)Template.FindName(
                "TXPART_TextBox", this);
            
            // The box starts hidden; BeginEdit shows it, and its visibility handler then moves
            // focus into it.
            _oTextBox.Visibility = Visibility.Hidden;
            _oTextBox.PreviewKeyDown +=
                new KeyEventHandler(_oTextBox_PreviewKeyDown);
            _oTextBox.LostKeyboardFocus +=
                new KeyboardFocusChangedEventHandler(_oTextBox_LostKeyboardFocus);
            _oTextBox.IsVisibleChanged +=
                new DependencyPropertyChangedEventHandler(_oTextBox_IsVisibleChanged);

            _oTextBox.HorizontalAlignment = HorizontalAlignment.Left;
            _oTextBox.MinWidth = _oTextBox.MaxWidth = width;
        }

        private void _oTextBlock_MouseLeftButtonUp(
            object sender, MouseButtonEventArgs e)
        {
            // First mouse-up only sets WasClicked; a later mouse-up with ClickCount 1 starts
            // editing, while the second release of a fast double click has ClickCount 2 and does
            // not.
            if (e.ClickCount == 1 && WasClicked)
            {
                BeginEdit(NorvoZo.WPF.EditableListBox.
                    EventTrigger.MouseDoubleClick);
                e.Handled = true;
            }

            WasClicked = true;
        }

        void _oTextBox_IsVisibleChanged(
            object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                 // Focus is queued at ContextIdle so it runs after pending layout and input work
                 // has made the box visible.
                 this.Dispatcher.BeginInvoke(
                     System.Windows.Threading.DispatcherPriority.ContextIdle, 
                     new Action(delegate()
                     {
                         _oTextBox.Focus();
                     }));
            }
        }

        void _oTextBox_LostKeyboardFocus(
            object sender, KeyboardFocusChangedEventArgs e)
        {
            // After Return or Escape the item is already inactive, so a later focus loss neither
            // overwrites ItemText nor raises the deactivated event again.
            if (_bActive)
            {
                ItemText = _oTextBox.Text;
            }

            Deactivate(NorvoZo.WPF.EditableListBox.EventTrigger.MouseClick);
        }

        void _oTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // The key is not marked handled, so the text box still receives it.
                case Key.Return:
                    ItemText = _oTextBox.Text;
                    Deactivate(NorvoZo.WPF.EditableListBox.EventTrigger.EnterKey);
                    break;

                case Key.Escape:
                    Deactivate(NorvoZo.WPF.EditableListBox.EventTrigger.EscapeKey);
                    break;
            }
        }

        /// <summary>
        /// Builds a grid with two Auto-sized columns and one row, with the text block in column 0
        /// and the text box in column 1.
        /// </summary>
        static ControlTemplate _oDefaultControlTemplate()
        {
            FrameworkElementFactory grid = 
                new FrameworkElementFactory(typeof(Grid),"TXPART_Grid");
            FrameworkElementFactory column0 =
                new FrameworkElementFactory(typeof(ColumnDefinition));
            FrameworkElementFactory column1 =
                new FrameworkElementFactory(typeof(ColumnDefinition));
            FrameworkElementFactory row0 =
                new FrameworkElementFactory(typeof(RowDefinition));
            FrameworkElementFactory oTextBlockFactory =
                new FrameworkElementFactory(typeof(TextBlock), "TXPART_TextBlock");
            FrameworkElementFactory oTextBoxFactory =
                new FrameworkElementFactory(typeof(TextBox), "TXPART_TextBox");

            grid.AppendChild(column0);
            grid.AppendChild(column1);
            grid.AppendChild(row0);

            grid.AppendChild(oTextBlockFactory);
            grid.AppendChild(oTextBoxFactory);

            column0.SetValue(ColumnDefinition.WidthProperty, new GridLength());
            column1.SetValue(ColumnDefinition.WidthProperty, new GridLength());
            row0.SetValue(RowDefinition.HeightProperty, new GridLength());

            oTextBlockFactory.SetValue(Grid.ColumnProperty, 0);
            oTextBlockFactory.SetValue(Grid.RowProperty, 0);

            oTextBoxFactory.SetValue(Grid.ColumnProperty, 1);
            oTextBoxFactory.SetValue(Grid.RowProperty, 0);

            ControlTemplate oTemplate = new ControlTemplate(typeof(EditableListItem))
            {
                VisualTree = grid
            };
            
            // Sealing makes the template read-only, which lets a single instance serve as the
            // default for all items.
            oTemplate.Seal();
            return oTemplate;
        }
    }
}
