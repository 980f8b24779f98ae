/*
 * Turns a path of integer property IDs into one value read from the text-editing object model.
 * Path-based overloads share one IEnumerator<int> cursor: each level calls MoveNext once, casts
 * the current ID to its own property enum, and either returns a leaf value or passes the same
 * enumerator to the nested object's overload. For example, Selection, then SectionFormat, then
 * PageBorder consume three IDs in order. Table-related overloads instead take a single ID with no
 * nesting. Colors become HTML strings and many enums become ints; a short path throws
 * NotSupportedException and an unknown ID throws NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NorvoZo.Web.Server.Process.Controller;

namespace NorvoZo.Web.Server.Process
{
	/// <summary>
	/// All methods are overloads of one extension name, so the overload chosen at each nested call
	/// depends on the static type of the receiver, such as ParagraphFormat or PageSize.
	/// </summary>
	static class GetPropertyExtension
	{
		/// <summary>
		/// Reads the first ID from pathIterator as a SelectionProperty. Leaf properties return at
		/// once, while ParagraphFormat, SectionFormat and ListFormat pass the same iterator on, so
		/// the path must list the nested ID straight after. Example: the path {ParagraphFormat,
		/// Alignment} returns the paragraph alignment as an int. Any IDs left after a leaf are
		/// neither read nor checked.
		/// </summary>
		internal static object GetProperty(this Selection selection, IEnumerator<int> pathIterator)
		{
			// MoveNext must succeed before Current is read; an empty or already exhausted iterator
			// skips the switch and reaches the NotSupportedException at the end.
			if (pathIterator.MoveNext())
			{
				// Casting an int to an enum never fails in C#, so an ID with no matching member is
				// not rejected here; it lands in the default case instead.
				var id = (SelectionProperty)pathIterator.Current;
				switch (id)
				{
					case SelectionProperty.Baseline:
						return selection.Baseline;
					case SelectionProperty.Bold:
						return selection.Bold;
					case SelectionProperty.Culture:
						// Only the culture's name string is returned, not the CultureInfo object.
						return selection.Culture.Name;
					case SelectionProperty.FontName:
						return selection.FontName;
					case SelectionProperty.FontSize:
						return selection.FontSize.GetDouble();
					case SelectionProperty.ForeColor:
						// Colors go through the Color overload below and come back as HTML color
						// strings.
						return selection.ForeColor.GetProperty();
					case SelectionProperty.Italic:
						return selection.Italic;
					case SelectionProperty.Length:
						return selection.Length;
					case SelectionProperty.ParagraphFormat:
						// The nested overload advances the shared iterator itself, so this level
						// reads exactly one ID and leaves the rest to ParagraphFormat.
						return selection.ParagraphFormat.GetProperty(pathIterator);
					case SelectionProperty.SectionFormat:
						return selection.SectionFormat.GetProperty(pathIterator);
					case SelectionProperty.Start:
						return selection.Start;
					case SelectionProperty.Strikeout:
						return selection.Strikeout;
					case SelectionProperty.Text:
						return selection.Text;
					case SelectionProperty.TextBackColor:
						return selection.TextBackColor.GetProperty();
					case SelectionProperty.FormattingStyle:
						return selection.FormattingStyle;
					case SelectionProperty.Underline:
						// Underline is cast to int, so the caller receives the numeric enum value.
						return (int)selection.Underline;
				    case SelectionProperty.ListFormat:
						return selection.ListFormat.GetProperty(pathIterator);
					// Reached by any ID the switch does not list, including numbers outside the
					// enum's range.
					default:
						throw new NotImplementedException(String.Format("GetProperty not implemented for {0}.", id));
				}
			}
			// Thrown when no ID was left for this level, for example a path that is empty when it
			// reaches Selection.
			throw new NotSupportedException("ParagraphFormat.GetProperty: Incomplete path.");
		}

		/// <summary>
		/// Uses ColorTranslator.ToHtml, which gives a name for named colors and #RRGGBB otherwise.
		/// For example, Color.FromArgb(255, 0, 0) becomes #FF0000; the alpha channel is not part of
		/// the result.
		/// </summary>
		internal static String GetProperty(this Color color)
		{
			return ColorTranslator.ToHtml(color);
		}

		/// <summary>
		/// Stack variant of the FormattingStyle lookup. It pops one ID from the top instead of
		/// advancing an enumerator, so the next ID to read must be on top. Every case is a leaf, so
		/// it never reads more than one ID.
		/// </summary>
		internal static object GetProperty(this FormattingStyle style, Stack<int> path)
		{
			// Checking Count first turns an empty path into NotSupportedException; without the
			// check, Pop on an empty Stack would throw InvalidOperationException.
			if (path.Count > 0)
			{
				// Pop removes the ID, so the caller's stack is one element shorter after this
				// call.
				var id = (FormattingStyleProperty)path.Pop();
				switch (id)
				{
					case FormattingStyleProperty.Name:
						return style.Name;
					case FormattingStyleProperty.Bold:
						return style.Bold;
					case FormattingStyleProperty.Baseline:
						return style.Baseline;
					case FormattingStyleProperty.FontName:
						return style.FontName;
					case FormattingStyleProperty.FontSize:
						return style.FontSize.GetDouble();
					case FormattingStyleProperty.ForeColor:
						return style.ForeColor.GetProperty();
					case FormattingStyleProperty.Italic:
						return style.Italic;
					case FormattingStyleProperty.Strikeout:
						return style.Strikeout;
					case FormattingStyleProperty.TextBackColor:
						return style.TextBackColor.GetProperty();
					case FormattingStyleProperty.Underline:
						return (int)style.Underline;
					default:
						throw new NotImplementedException(String.Format("GetProperty not implemented for {0}.", id));
				}
			}
			throw new NotSupportedException("ParagraphFormat.GetProperty: Incomplete path.");
		}

		/// <summary>
		/// Same mapping as the Stack overload, but the ID is passed directly, so there is no
		/// empty-path case; unknown IDs still throw NotImplementedException. The two switches are
		/// separate, so a property added to one is not seen by the other.
		/// </summary>
		internal static object GetProperty(this FormattingStyle style, FormattingStyleProperty propID)
		{
			switch (propID)
			{
				case FormattingStyleProperty.Name:
					return style.Name;
				case FormattingStyleProperty.Bold:
					return style.Bold;
				case FormattingStyleProperty.Baseline:
					return style.Baseline;
				case FormattingStyleProperty.FontName:
					return style.FontName;
				case FormattingStyleProperty.FontSize:
					return style.FontSize.GetDouble();
				case FormattingStyleProperty.ForeColor:
					return style.ForeColor.GetProperty();
				case FormattingStyleProperty.Italic:
					return style.Italic;
				case FormattingStyleProperty.Strikeout:
					return style.Strikeout;
				case FormattingStyleProperty.TextBackColor:
					return style.TextBackColor.GetProperty();
				case FormattingStyleProperty.Underline:
					return (int)style.Underline;
				default:
					throw new NotImplementedException(String.Format("FormattingStyle.GetProperty not implemented for {0}.", propID));
			}
		}

		/// <summary>
		/// Leaf-only level for list formatting: one ID from path picks a value, and no case passes
		/// the iterator further.
		/// </summary>
		internal static object GetProperty(this ListFormat source, IEnumerator<int> path)
		{
			// An exhausted path, for example one that ends right after ListFormat, falls through
			// to the NotSupportedException.
			if (path.MoveNext())
			{

				var ID = (ListFormatProperty)path.Current;
				switch (ID)
				{
					case ListFormatProperty.BulletCharacter:
						return source.BulletCharacter;
					case ListFormatProperty.BulletSize:
						return source.BulletSize;
					case ListFormatProperty.FirstNumber:
						return source.FirstNumber;
					case ListFormatProperty.FontName:
						return source.FontName;
					case ListFormatProperty.HangingIndent:
						return source.HangingIndent;
					case ListFormatProperty.LeftIndent:
						return source.LeftIndent;
					case ListFormatProperty.Level:
						return source.Level;
					case ListFormatProperty.RestartNumbering:
						return source.RestartNumbering;
					case ListFormatProperty.TextAfterNumber:
						return source.TextAfterNumber;
					case ListFormatProperty.TextBeforeNumber:
						return source.TextBeforeNumber;
                    // NumberFormat, Type and FormatCharacter are cast to int; the other list
                    // values are returned as stored.
                    case ListFormatProperty.NumberFormat:
						return (int)source.NumberFormat;
					case ListFormatProperty.Type:
						return (int)source.Type;
					case ListFormatProperty.FormatCharacter:
						return (int)source.FormatCharacter;
					default:
						throw new NotImplementedException(String.Format("GetProperty not implemented for {0}.", ID));
				}
			}
			throw new NotSupportedException("ParagraphFormat.GetProperty: Incomplete path.");
		}

		/// <summary>
		/// Also serves the selection's paragraph format, so the IDs read here must follow
		/// ParagraphFormatProperty numbering.
		/// </summary>
		internal static object GetProperty(this ParagraphFormat source, IEnumerator<int> path)
		{
			// One ID is read and every case is a leaf, so a path through Selection ends after two
			// IDs, and any further IDs stay unread.
			if (path.MoveNext())
			{
				var id = (ParagraphFormatProperty)path.Current;
				switch (id)
				{
					case ParagraphFormatProperty.AbsoluteLineSpacing:
                        return source.AbsoluteLineSpacing;
					case ParagraphFormatProperty.Alignment:
						return (int)source.Alignment;
					// BackColor and FrameLineColor go through the Color overload and come back as
					// HTML strings.
					case ParagraphFormatProperty.BackColor:
						return source.BackColor.GetProperty();
					case ParagraphFormatProperty.BottomDistance:
						return source.BottomDistance;
					case ParagraphFormatProperty.Direction:
						return (int)source.Direction;
					case ParagraphFormatProperty.Frame:
						return (int)source.Frame;
					case ParagraphFormatProperty.FrameDistance:
						return source.FrameDistance;
					case ParagraphFormatProperty.FrameLineColor:
						return source.FrameLineColor.GetProperty();
					case ParagraphFormatProperty.FrameLineWidth:
						return source.FrameLineWidth;
					case ParagraphFormatProperty.FrameStyle:
						return (int)source.FrameStyle;
					case ParagraphFormatProperty.HangingIndent:
						return source.HangingIndent;
					case ParagraphFormatProperty.Justification:
						return (int)source.Justification;
					case ParagraphFormatProperty.KeepLinesTogether:
						return source.KeepLinesTogether;
					case ParagraphFormatProperty.KeepWithNext:
						return source.KeepWithNext;
					case ParagraphFormatProperty.LeftIndent:
						return source.LeftIndent;
					case ParagraphFormatProperty.LineSpacing:
						return source.LineSpacing;
					case ParagraphFormatProperty.PageBreakBefore:
						return source.PageBreakBefore;
					case ParagraphFormatProperty.RightIndent:
						return source.RightIndent;
					// TabPositions is returned as stored, while TabTypes is projected to a new int
					// array with one entry per tab type; for example, three tabs give a
					// three-element int[].
					case ParagraphFormatProperty.TabPositions:
						return source.TabPositions;
					case ParagraphFormatProperty.TabTypes:
						return source.TabTypes.Select(t => (int)t).ToArray();
					case ParagraphFormatProperty.TopDistance:
						return source.TopDistance;
					case ParagraphFormatProperty.WidowOrphanLines:
						return source.WidowOrphanLines;
					default:
						throw new NotImplementedException(String.Format("ParagraphFormat.GetProperty not implemented for {0}.", id));
				}
			}
			throw new NotSupportedException("ParagraphFormat.GetProperty: Incomplete path.");
		}

		/// <summary>
		/// Reads one SectionFormat ID. PageBorder, PageMargins and PageSize continue down the same
		/// iterator, so the path {SectionFormat, PageSize, Width}, taken from Selection, reads
		/// three IDs and returns the page width.
		/// </summary>
		internal static object GetProperty(this SectionFormat source, IEnumerator<int> path)
		{
			if (path.MoveNext())
			{
				var id = (SectionFormatProperty)path.Current;
				switch (id)
				{
					case SectionFormatProperty.BreakKind:
						return (int)source.BreakKind;
					case SectionFormatProperty.ColumnDistances:
						return source.ColumnDistances;
					// ColumnLineColor becomes an HTML string, while ColumnDistances and
					// ColumnWidths are returned as stored.
					case SectionFormatProperty.ColumnLineColor:
						return source.ColumnLineColor.GetProperty();
					case SectionFormatProperty.Columns:
						return source.Columns;
					case SectionFormatProperty.ColumnWidths:
						return source.ColumnWidths;
					case SectionFormatProperty.EqualColumnWidth:
						return source.EqualColumnWidth;
					case SectionFormatProperty.Landscape:
						return source.Landscape;
					case SectionFormatProperty.PageBorder:
						return source.PageBorder.GetProperty(path);
					case SectionFormatProperty.PageMargins:
						return source.PageMargins.GetProperty(path);
					case SectionFormatProperty.PageSize:
						return source.PageSize.GetProperty(path);
					case SectionFormatProperty.RestartPageNumbering:
						return source.RestartPageNumbering;
					default:
						// In the message, placeholder {1} is filled with the runtime type of
						// source and {0} with the unmatched ID.
						throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
				}
			}
			// An exhausted iterator at this level means the path stopped right after the
			// SectionFormat ID.
			throw new NotSupportedException(String.Format("{0}.GetProperty: Incomplete path.", source.GetType()));
		}

		/// <summary>
		/// Leaf level: one ID picks a margin side, and the value is returned as stored.
		/// </summary>
		internal static object GetProperty(this PageMargins source, IEnumerator<int> path)
		{
			if (path.MoveNext())
			{
				var id = (PageMarginsProperty)path.Current;
				switch (id)
				{
					case PageMarginsProperty.Bottom:
						return source.Bottom;
					case PageMarginsProperty.Left:
						return source.Left;
					case PageMarginsProperty.Right:
						return source.Right;
					case PageMarginsProperty.Top:
						return source.Top;
					default:
						throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
				}
			}
			throw new NotSupportedException(String.Format("{0}.GetProperty: Incomplete path.", source.GetType()));
		}

		/// <summary>
		/// Leaf level: one ID picks height or width; any other ID throws NotImplementedException.
		/// </summary>
		internal static object GetProperty(this PageSize source, IEnumerator<int> path)
		{
			if (path.MoveNext())
			{
				var id = (PageSizeProperty)path.Current;
				switch (id)
				{
					case PageSizeProperty.Height:
						return source.Height;
					case PageSizeProperty.Width:
						return source.Width;
					default:
						throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
				}
			}
			throw new NotSupportedException(String.Format("{0}.GetProperty: Incomplete path.", source.GetType()));
		}

		/// <summary>
		/// Leaf level for page borders. The four line colors go through the Color overload and
		/// return HTML strings; distances, widths and flags are returned as stored.
		/// </summary>
		internal static object GetProperty(this PageBorder source, IEnumerator<int> path)
		{
			if (path.MoveNext())
			{
				var id = (PageBorderProperty)path.Current;
				switch (id)
				{
					case PageBorderProperty.BottomDistance:
						return source.BottomDistance;
					case PageBorderProperty.BottomLineColor:
						return source.BottomLineColor.GetProperty();
					case PageBorderProperty.BottomLineWidth:
						return source.BottomLineWidth;
					case PageBorderProperty.FirstPageOnly:
						return source.FirstPageOnly;
					case PageBorderProperty.LeftDistance:
						return source.LeftDistance;
					case PageBorderProperty.LeftLineColor:
						return source.LeftLineColor.GetProperty();
					case PageBorderProperty.LeftLineWidth:
						return source.LeftLineWidth;
					case PageBorderProperty.MeasureFromText:
						return source.MeasureFromText;
					case PageBorderProperty.OmitFirstPage:
						return source.OmitFirstPage;
					case PageBorderProperty.RightDistance:
						return source.RightDistance;
					case PageBorderProperty.RightLineColor:
						return source.RightLineColor.GetProperty();
					case PageBorderProperty.RightLineWidth:
						return source.RightLineWidth;
					case PageBorderProperty.SurroundFooter:
						return source.SurroundFooter;
					case PageBorderProperty.SurroundHeader:
						return source.SurroundHeader;
					case PageBorderProperty.TopDistance:
						return source.TopDistance;
					case PageBorderProperty.TopLineColor:
						return source.TopLineColor.GetProperty();
					case PageBorderProperty.TopLineWidth:
						return source.TopLineWidth;
					default:
						throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
				}
			}
			throw new NotSupportedException(String.Format("{0}.GetProperty: Incomplete path.", source.GetType()));
		}

		/// <summary>
		/// Single-ID lookup with no path: the int is cast to IFormattedTextProperty and only Tables
		/// is mapped, so every other ID throws NotImplementedException.
		/// </summary>
		internal static object GetProperty(this IFormattedText source, int propertyID)
		{
			var id = (IFormattedTextProperty)propertyID;
			switch(id)
			{
				case IFormattedTextProperty.Tables:
					return source.Tables;

				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		/// <summary>
		/// From here on, each overload takes a plain int ID instead of an iterator, so one call
		/// resolves exactly one level and has no incomplete-path case.
		/// </summary>
		internal static object GetProperty(this TableCollection source, int propertyID)
		{
			var id = (TableCollectionProperty)propertyID;
			switch (id)
			{
				case TableCollectionProperty.CanAdd:
					return source.CanAdd;
				case TableCollectionProperty.GridLines:
					return source.GridLines;

				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		/// <summary>
		/// Cells, Columns, Rows, NestedTables, OuterTable and OuterMostTable are returned as
		/// objects without conversion, so the caller gets the object itself rather than a number or
		/// string.
		/// </summary>
		internal static object GetProperty(this Table source, int propertyID)
		{
			var id = (TableProperty)propertyID;
			switch (id)
			{
				case TableProperty.CanMergeCells:
					return source.CanMergeCells;
				case TableProperty.CanSplit:
					return source.CanSplit;
				case TableProperty.CanSplitCells:
					return source.CanSplitCells;
				case TableProperty.Cells:
					return source.Cells;
				case TableProperty.Columns:
					return source.Columns;
				case TableProperty.ID:
					return source.ID;
				case TableProperty.NestedLevel:
					return source.NestedLevel;
				case TableProperty.NestedTables:
					return source.NestedTables;
				case TableProperty.OuterMostTable:
					return source.OuterMostTable;
				case TableProperty.OuterTable:
					return source.OuterTable;
				case TableProperty.Rows:
					return source.Rows;

				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		/// <summary>
		/// Only CanRemove is mapped; every other ID throws NotImplementedException.
		/// </summary>
		internal static object GetProperty(this TableCellCollection source, int propertyID)
		{
			var id = (TableCellCollectionProperty)propertyID;
			switch (id)
			{
				case TableCellCollectionProperty.CanRemove:
					return source.CanRemove;
				
				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		/// <summary>
		/// CellFormat is returned as an object, not converted; the other cases return the cell's
		/// values as stored.
		/// </summary>
		internal static object GetProperty(this TableCell source, int propertyID)
		{
			var id = (TableCellProperty)propertyID;
			switch (id)
			{
				case TableCellProperty.CellFormat:
					return source.CellFormat;
				case TableCellProperty.Column:
					return source.Column;
				case TableCellProperty.Formula:
					return source.Formula;
				case TableCellProperty.Length:
					return source.Length;
				case TableCellProperty.Name:
					return source.Name;
				case TableCellProperty.Position:
					return source.Position;
				case TableCellProperty.Row:
					return source.Row;
				case TableCellProperty.Start:
					return source.Start;
				case TableCellProperty.Text:
					return source.Text;
				case TableCellProperty.Width:
					return source.Width;

				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		/// <summary>
		/// Only CanRemove is mapped; every other ID throws NotImplementedException.
		/// </summary>
		internal static object GetProperty(this TableColumnCollection source, int propertyID)
		{
			var id = (TableColumnCollectionProperty)propertyID;
			switch (id)
			{
				case TableColumnCollectionProperty.CanRemove:
					return source.CanRemove;
				
				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		/// <summary>
		/// CellFormat comes back as an object, while Column, Position and Width are returned as
		/// stored.
		/// </summary>
		internal static object GetProperty(this TableColumn source, int propertyID)
		{
			var id = (TableColumnProperty)propertyID;
			switch (id)
			{
				case TableColumnProperty.CellFormat:
					return source.CellFormat;
				case TableColumnProperty.Column:
					return source.Column;
				case TableColumnProperty.Position:
					return source.Position;
				case TableColumnProperty.Width:
					return source.Width;
				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		/// <summary>
		/// Only CanRemove is mapped for row collections.
		/// </summary>
		internal static object GetProperty(this TableRowCollection source, int propertyID)
		{
			var id = (TableRowCollectionProperty)propertyID;
			switch (id)
			{
				case TableRowCollectionProperty.CanRemove:
					return source.CanRemove;

				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		/// <summary>
		/// CellFormat comes back as an object; the other row values are returned as stored.
		/// </summary>
		internal static object GetProperty(this TableRow source, int propertyID)
		{
			var id = (TableRowProperty)propertyID;
			switch (id)
			{
				case TableRowProperty.AllowPageBreak:
					return source.AllowPageBreak;
				case TableRowProperty.CellFormat:
					return source.CellFormat;
				case TableRowProperty.IsHeader:
					return source.IsHeader;
				case TableRowProperty.MinimumHeight:
					return source.MinimumHeight;
				case TableRowProperty.Row:
					return source.Row;

				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		/// <summary>
		/// BackColor and the four border colors go straight through ColorTranslator.ToHtml, the
		/// same conversion the Color overload performs. Widths, distances, NumberFormat, TextType
		/// and VerticalAlignment are returned as stored, with no int cast.
		/// </summary>
		internal static object GetProperty(this TableCellFormat source, int propertyID)
		{
			var id = (TableCellFormatProperty)propertyID;
			switch (id)
			{
				case TableCellFormatProperty.BackColor:
					return ColorTranslator.ToHtml(source.BackColor);
				case TableCellFormatProperty.BottomBorderColor:
					return ColorTranslator.ToHtml(source.BottomBorderColor);
				case TableCellFormatProperty.BottomBorderWidth:
					return source.BottomBorderWidth;
				case TableCellFormatProperty.BottomTextDistance:
					return source.BottomTextDistance;
				case TableCellFormatProperty.LeftBorderColor:
					return ColorTranslator.ToHtml(source.LeftBorderColor);
				case TableCellFormatProperty.LeftBorderWidth:
					return source.LeftBorderWidth;
				case TableCellFormatProperty.LeftTextDistance:
					return source.LeftTextDistance;
				case TableCellFormatProperty.NumberFormat:
					return source.NumberFormat;
				case TableCellFormatProperty.RightBorderColor:
					return ColorTranslator.ToHtml(source.RightBorderColor);
				case TableCellFormatProperty.RightBorderWidth:
					return source.RightBorderWidth;
				case TableCellFormatProperty.RightTextDistance:
					return source.RightTextDistance;
				case TableCellFormatProperty.TextType:
					return source.TextType;
				case TableCellFormatProperty.TopBorderColor:
					return ColorTranslator.ToHtml(source.TopBorderColor);
				case TableCellFormatProperty.TopBorderWidth:
					return source.TopBorderWidth;
				case TableCellFormatProperty.TopTextDistance:
					return source.TopTextDistance;
				case TableCellFormatProperty.VerticalAlignment:
					return source.VerticalAlignment;
				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}
	}
}
