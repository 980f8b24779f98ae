/*
 * Keeps a combo box overlay's item list, selected item and text, and reports changes through
 * SendControlState calls made from the property setters. Items replaces the list, while
 * SelectedItem and ChangeSelectedValue choose from it and raise OnChange with the chosen value.
 * PrepareForSerializationInternal writes the full state, including fixed layout sizes, into the
 * serialized object.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using NorvoZo.Web.Server.Process;

#endregion

namespace App.Overlays
{
    internal class ComboBoxOverlay : OverlayControl
    {
        #region Fields

        public const string ControlTypeName = "txComboBox";
        private ComboBoxItem m_selectedItem = null;
        private string m_text;
        private List<ComboBoxItem> m_items = new List<ComboBoxItem>();
        private bool m_isEditable;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the text null and IsEditable false; only the longer constructor sets them.
        /// </summary>
        public ComboBoxOverlay(string name, Point location, Size size, CommandSender sender)
            : base(name, location, size, sender)
        {
            
        }

        public ComboBoxOverlay(string name, Point location, Size size, string fontName,
            double fontSize, bool isBold, bool isItalic, string text, bool isEditable,
            CommandSender sender)
            : base(name, location, size, fontName, fontSize, isBold, isItalic, sender)
        {
            this.m_text = text;
            this.IsEditable = isEditable;
        }

        #endregion

        #region Publics

        /// <summary>
        /// Picks the first item whose Value matches. Unlike the SelectedItem setter, it raises
        /// OnChange without calling SendControlState. An unknown value only logs to the console and
        /// leaves the selection unchanged.
        /// </summary>
        internal void ChangeSelectedValue(string value)
        {
            var itm = m_items.FirstOrDefault(i => i.Value == value);
            if (itm != null)
            {
                m_selectedItem = itm;
                OnChange(value);
            }
            else
                Console.WriteLine("ComboBox.ChangeSelectedValue: Value \"{0}\" does not exist.", value);
        }

        #endregion

        #region Overrides

        public override OverlayControlType ControlType
        {
            get { return OverlayControlType.ComboBox; }
        }

        protected override void PrepareForSerializationInternal(dynamic expando)
        {
            expando.text = this.m_text;
            expando.items = m_items.ToArray();
            expando.isEditable = IsEditable;
            // Writes the width 18 of DropDownArrowSize; the padding below maps Height 2 to Top and
            // Width 6 to Left.
            expando.dropDownArrowWidth = DropDownArrowSize.Width;
            expando.topLeftPadding = new { Top = TopLeftPadding.Height, Left = TopLeftPadding.Width };
        }

        #endregion

        #region Properties

        public ComboBoxItem SelectedItem
        {
            get { return m_selectedItem; }
            set
            {
                // Null is always accepted and raises OnChange with an empty string. A non-null
                // item must be a different instance from the current one and must equal, by Text
                // and Value, some listed item; otherwise nothing happens.
                if(value == null || (m_selectedItem != value && m_items.Contains(value)))
                {
                    m_selectedItem = value;
                    if (value == null)
                        OnChange("");
                    else
                        OnChange(value.Value);
                    SendControlState(OverlayControlStateType.SelectedItem, m_selectedItem);
                }
            }
        }
        
        public string Text
        {
            get { return this.m_text; }
            set
            {
                if (this.m_text != value)
                {
                    this.m_text = value;
                    this.SendControlState(OverlayControlStateType.Text, this.m_text);
                }
            }
        }
        public bool IsEditable
        {
            get { return this.m_isEditable; }
            private set
            {
                this.m_isEditable = value;
            }
        }

        /// <summary>
        /// A null sequence becomes an empty list. Only Text and Value pairs are sent with the
        /// state, and the current selection is left as it was.
        /// </summary>
        public IEnumerable<ComboBoxItem> Items { set { var items = value == null ? new ComboBoxItem[0] : value; m_items = items.ToList(); this.SendControlState(OverlayControlStateType.Items, m_items.Select(itm => new { itm.Text, itm.Value }).ToArray()); } }

        public static readonly Size DropDownArrowSize = new Size(18, 0);
        public static readonly Size TopLeftPadding = new Size(6, 2);

        #endregion
    }
}
