using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Collections;
using System.ComponentModel;
using System.Linq.Expressions;
using System.ComponentModel.Design.Serialization;
using Licensing;

namespace NorvoZo
{
	#region ParagraphStyle
	///	<summary>
	///	Represents a paragraph style of the text to be applied.
	///	</summary>
	public sealed class ParagraphStyle : FormattingStyle
	{
		///	<summary>
		///	Initializes a new instance of the <see cref="NorvoZo.ParagraphStyle"/> class.
		///	</summary>
		///	<param name="tx">Object reference.</param>
		///	<param name="name">Style name.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal ParagraphStyle(ObteZoCore tx, string name)
			: base(tx, name, eStyleType.Paragraph)
		{
		}

		///	<summary>
		///	Initializes a new instance of the <see cref="ParagraphStyle"/> class.
		///	</summary>
		///	<param name="name">Style name.</param>
		public ParagraphStyle(string name)
			: base(name, string.Empty, eStyleType.Paragraph)
		{
		}

		///	<summary>
		///	Initializes a new instance of the <see cref="ParagraphStyle"/> class.
		///	</summary>
		///	<param name="name">Style name.</param>
		///	<param name="baseStyle">Base style name.</param>
		public ParagraphStyle(string name, string baseStyle)
			: base(name, baseStyle, eStyleType.Paragraph)
		{
		}

		///	<summary>
		///	Initializes a new instance of the <see cref="ParagraphStyle"/> class.
		///	</summary>
		///	<param name="style">A <see cref="ParagraphStyle"/> instance to copy from.</param>
		public ParagraphStyle(ParagraphStyle style)
			: base((FormattingStyle)style)
		{
		}

		///	<summary>
		///	Gets or sets the style that should follow.
		///	</summary>
		public string FollowingStyle
		{
            get { return m_followingStyle; }
			set
			{
                // Marks FollowingStyle as explicitly set in the property flags.
                m_flStyleProperites |= eStyleProperties.FollowingStyle;
                m_followingStyle = value;
			}
		}

		///	<summary>
		///	List format.
		///	</summary>
		public ListFormat ListFormat
		{
            get { return m_ListFormat; }
            // Copies into the existing format object instead of replacing it, so references taken
            // earlier from the getter stay current.
            set { value.CopyTo(m_ListFormat); }
		}

        ///	<summary>
        ///	Paragraph format
        ///	</summary>
        public ParagraphFormat ParagraphFormat
        {
            get { return m_ParagraphFormat; }
            // Copies into the existing format object, as with ListFormat.
            set { value.CopyTo(m_ParagraphFormat); }
        }
        
	}

	///	<summary>
	///	Implements a paragraph style collection.
	///	</summary>
	public sealed class ParagraphStyleCollection : FormattingStyleCollection
	{
		///	<summary>
		///	Initializes a new instance of the <see cref="NorvoZo.ParagraphStyleCollection"/> class.
		///	</summary>
		///	<param name="tx">Object reference.</param>
		internal ParagraphStyleCollection(ObteZoCore tx)
			: base(tx, eStyleType.Paragraph)
		{
		}


		///	<summary>
		///	Adds a new style to the style collection.
		///	</summary>
		///	<param name="paragraphStyle"><see cref="NorvoZo.ParagraphStyle"/> object reference.</param>
		public bool Add(ParagraphStyle paragraphStyle)
		{
            return paragraphStyle.Add(m_tx);
		}

		///	<summary>
		///	Copies the elements of the System.Collections.ICollection to an System.Array,
		///	starting at a particular System.Array index.
		///	</summary>
		///	<param name="array">Array.</param>
		///	<param name="index">Element index.</param>
        public override void CopyTo(System.Array array, int index)
        {
            // Enumerates a new collection over the same control. The array must have room from
            // index onward, and index advances by one per style.
            foreach (ParagraphStyle paragraphStyle in new ParagraphStyleCollection(m_tx))
            {
                array.SetValue(paragraphStyle, index++);
            }
        }

		///	<summary>
		///	Returns the <see cref="NorvoZo.ParagraphStyle"/> with a specified style
		///	name.
		///	</summary>
		///	<param name="styleName">Style name.</param>
		public ParagraphStyle GetItem(string styleName)
		{
			if (m_strStyleNames != null)
			{
				foreach (string item in m_strStyleNames)
				{
					// An exact, case-sensitive match. Each call returns a new style object, so two
					// lookups never return the same instance.
					if (item == styleName)
						return new ParagraphStyle(m_tx, styleName);
				}
			}

			// Also reached when the name list is null.
			return null;
		}
	}
	#endregion

	#region InlineStyle

	#region InlineStyleCollection
	///	<summary>
	///	Implements a character style collection.
	///	</summary>
	public sealed class InlineStyleCollection : FormattingStyleCollection
	{
		///	<summary>
		///	Initializes a new instance of the <see cref="NorvoZo.InlineStyleCollection"/> class.
		///	</summary>
		///	<param name="tx">Object reference.</param>
		internal InlineStyleCollection(ObteZoCore tx)
			: base(tx, eStyleType.Character)
		{
		}


		///	<summary>
		///	Adds a new style to the style collection.
		///	</summary>
		///	<param name="inlineStyle"><see cref="NorvoZo.InlineStyle"/> object reference.</param>
		public bool Add(InlineStyle inlineStyle)
		{
            return inlineStyle.Add(m_tx);
		}

		///	<summary>
		///	Copies the elements of the System.Collections.ICollection to an System.Array,
		///	starting at a particular System.Array index.
		///	</summary>
		///	<param name="array">Array.</param>
		///	<param name="index">Element index.</param>
        public override void CopyTo(System.Array array, int index)
        {
            foreach (InlineStyle inlineStyle in new InlineStyleCollection(m_tx))
            {
                array.SetValue(inlineStyle, index++);
            }
        }

		///	<summary>
		///	Returns the <see cref="NorvoZo.InlineStyle"/> with a specified style
		///	name.
		///	</summary>
		///	<param name="styleName">Style name.</param>
		public InlineStyle GetItem(string styleName)
		{
			if (m_strStyleNames != null)
			{
				foreach (string item in m_strStyleNames)
				{
					if (item == styleName)
						return new InlineStyle(m_tx, styleName);
				}
			}

			return null;
		}
	}
	#endregion

	#endregion

	#region Form Fields
	public class TextFormField : FormField
	{
		public TextFormField(int emptyWidth)
		{
			this.m_emptyWidth = emptyWidth;
            this.m_iFieldType = FormFieldType.Text;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal TextFormField(ObteZoCore tx, TextPart iTextPart, int iFieldID) : base(tx, iTextPart, iFieldID)
		{
            this.m_iFieldType = FormFieldType.Text;
		}

		[Browsable(false)]
		public int EmptyWidth
		{
			get { return this.m_emptyWidth; }
			set { this.m_emptyWidth = value; }
		}
	}

	public class SelectionFormField : FormField
	{
		public SelectionFormField(int emptyWidth)
		{
			// Starts with the empty placeholder so Items and SelectedIndex never work on a null
			// array.
			this.m_items = new string[] { "" };
			this.EmptyWidth = emptyWidth;
            this.m_iFieldType = FormFieldType.Selection;
		}

		public SelectionFormField(string[] items, int selectedIndex)
		{
			// A null list is reported as out of range rather than as a null argument.
			if (items == null)
				throw new ArgumentOutOfRangeException("items");

			// Only the upper bound throws. A negative index is accepted and leaves Text unset.
			if (selectedIndex >= items.Length)
				throw new ArgumentOutOfRangeException("selectedIndex");

			// The caller's array is kept by reference, so later changes to it show up in Items.
			this.m_items = items;

			if (selectedIndex >= 0 && selectedIndex < items.Length)
				this.Text = items[selectedIndex];

            this.m_iFieldType = FormFieldType.Selection;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal SelectionFormField(ObteZoCore tx, TextPart iTextPart, int iFieldID) : base(tx, iTextPart, iFieldID)
		{
            this.m_iFieldType = FormFieldType.Selection;
		}

		[Browsable(false)]
		public int EmptyWidth
		{
			get { return this.m_emptyWidth; }
			set { this.m_emptyWidth = value; }
		}

		[Browsable(false)]
		public bool IsDropDownArrowVisible
		{
			get { return this.m_bIsDropDownArrowVisible; }
			set { this.m_bIsDropDownArrowVisible = value; }
		}

		[Browsable(false)]
		public string[] Items
		{
			get
			{
				// Hides the one-empty-entry placeholder, so a field with no choices reads as
				// having none.
				if (this.m_items.Length == 1 &&
						this.m_items[0] == "")
					return new string[0];
				else
					return this.m_items;
			}
			// Null or empty input is stored as a single empty string, so m_items is never null or
			// empty. For example, setting null stores { "" }, and the getter then returns an empty
			// array.
			set { this.m_items = (value == null || value.Length == 0) ? new string[] { "" } : value; }
		}

		[Browsable(false)]
		public int SelectedIndex
		{
			// Derived from the current Text, not stored. Text that is not among the items gives
			// -1, and with duplicate items the first match wins. For example, with items { "a",
			// "b", "a" } and Text "a", this returns 0.
			get { return Array.IndexOf(this.m_items, this.Text); }
			set {
				string[] strItems = this.m_items;

				this.IsDropDownArrowVisible = false;
				// Any index outside 0..Length-1, including -1, clears Text instead of throwing.
				// Setting an index also hides the drop-down arrow.
				this.Text = (value < strItems.Length && value >= 0) ? strItems[value] : "";
			}
		}
	}
	#endregion
}
