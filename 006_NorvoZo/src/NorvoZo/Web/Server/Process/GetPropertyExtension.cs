using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NorvoZo.Web.Server.Process.Controller;

namespace NorvoZo.Web.Server.Process
{
	static class GetPropertyExtension
	{
		/// <summary>
		/// Walks a path of integer IDs: each step consumes one ID, and nested formats such as
		/// ParagraphFormat, SectionFormat and ListFormat keep reading from the same iterator, so
		/// the IDs must come in nesting order.
		/// </summary>
		internal static object GetProperty(this Selection selection, IEnumerator<int> pathIterator)
		{
			// An empty or exhausted path falls through to the NotSupportedException below rather
			// than returning a value.
			if (pathIterator.MoveNext())
			{
				// The integer is cast without range checking; an unknown ID reaches the default
				// branch and throws.
				var id = (Document_Selection.Get)pathIterator.Current;
				switch (id)
				{
					case Document_Selection.Get.FontBaseline:
						return selection.Baseline;
					case Document_Selection.Get.FontBold:
						return selection.Bold;
					case Document_Selection.Get.Culture:
						// Culture is sent as its name string, for example "en-US", rather than as
						// a CultureInfo object.
						return selection.Culture.Name;
					case Document_Selection.Get.FontName:
						return selection.FontName;
					case Document_Selection.Get.FontSize:
						// Font size goes through GetDouble so the client receives a number.
						return selection.FontSize.GetDouble();
					case Document_Selection.Get.ForeColor:
						// Colors are returned as HTML strings via ColorTranslator.ToHtml.
						return selection.ForeColor.GetProperty();
					case Document_Selection.Get.FontItalic:
						return selection.Italic;
					case Document_Selection.Get.Length:
						return selection.Length;
					case Document_Selection.Get.ParagraphFormat:
						return selection.ParagraphFormat.GetProperty(pathIterator);
					case Document_Selection.Get.SectionFormat:
						return selection.SectionFormat.GetProperty(pathIterator);
					case Document_Selection.Get.Start:
						return selection.Start;
					case Document_Selection.Get.FontStrikeout:
						return selection.Strikeout;
					case Document_Selection.Get.Text:
						return selection.Text;
					case Document_Selection.Get.TextBackColor:
						return selection.TextBackColor.GetProperty();
					case Document_Selection.Get.FontStyle:
						return selection.FormattingStyle;
					case Document_Selection.Get.FontUnderline:
						// Enum values are sent to the client as their integer values, so
						// reordering the enum changes what the client sees.
						return (int)selection.Underline;
				    case Document_Selection.Get.ListFormat:
						return selection.ListFormat.GetProperty(pathIterator);
					default:
						throw new NotImplementedException(String.Format("GetProperty not implemented for {0}.", id));
				}
			}
			throw new NotSupportedException("ParagraphFormat.GetProperty: Incomplete path.");
		}

		/// <summary>
		/// Converts a color to its HTML form; known colors can come back as names such as "Red"
		/// rather than a hex string.
		/// </summary>
		internal static String GetProperty(this Color color)
		{
			return ColorTranslator.ToHtml(color);
		}

		/// <summary>
		/// Stack-based variant: the path is consumed with Pop, so the top of the stack is the first
		/// ID read, and only one level is read here.
		/// </summary>
		internal static object GetProperty(this FormattingStyle style, Stack<int> path)
		{
			if (path.Count > 0)
			{
				var id = (Style_FormattingStyle.Get)path.Pop();
				switch (id)
				{
					case Style_FormattingStyle.Get.AutoUpdate:
						return style.Name;
					case Style_FormattingStyle.Get.Bold:
						return style.Bold;
					case Style_FormattingStyle.Get.FontBaseline:
						return style.Baseline;
					case Style_FormattingStyle.Get.FontName:
						return style.FontName;
					case Style_FormattingStyle.Get.FontSize:
						return style.FontSize.GetDouble();
					case Style_FormattingStyle.Get.ForeColor:
						return style.ForeColor.GetProperty();
					case Style_FormattingStyle.Get.Italic:
						return style.Italic;
					case Style_FormattingStyle.Get.Strikeout:
						return style.Strikeout;
					case Style_FormattingStyle.Get.TextBackColor:
						return style.TextBackColor.GetProperty();
					case Style_FormattingStyle.Get.UnderlineStyle:
						return (int)style.Underline;
					default:
						throw new NotImplementedException(String.Format("GetProperty not implemented for {0}.", id));
				}
			}
			throw new NotSupportedException("ParagraphFormat.GetProperty: Incomplete path.");
		}

		/// <summary>
		/// Same mapping as the stack overload, but takes a single ID with no path.
		/// </summary>
		internal static object GetProperty(this FormattingStyle style, Style_FormattingStyle.Get propID)
		{
			switch (propID)
			{
				// AutoUpdate returns the style name here, as it does in the stack overload.
				case Style_FormattingStyle.Get.AutoUpdate:
					return style.Name;
				case Style_FormattingStyle.Get.Bold:
					return style.Bold;
				case Style_FormattingStyle.Get.FontBaseline:
					return style.Baseline;
				case Style_FormattingStyle.Get.FontName:
					return style.FontName;
				case Style_FormattingStyle.Get.FontSize:
					return style.FontSize.GetDouble();
				case Style_FormattingStyle.Get.ForeColor:
					return style.ForeColor.GetProperty();
				case Style_FormattingStyle.Get.Italic:
					return style.Italic;
				case Style_FormattingStyle.Get.Strikeout:
					return style.Strikeout;
				case Style_FormattingStyle.Get.TextBackColor:
					return style.TextBackColor.GetProperty();
				case Style_FormattingStyle.Get.UnderlineStyle:
					return (int)style.Underline;
				default:
					throw new NotImplementedException(String.Format("FormattingStyle.GetProperty not implemented for {0}.", propID));
			}
		}

		/// <summary>
		/// Reads exactly one more ID from the shared path; list formats have no deeper levels.
		/// </summary>
		internal static object GetProperty(this ListFormat source, IEnumerator<int> path)
		{
			if (path.MoveNext())
			{

				var ID = (Document_Selection_ListFormat.Get)path.Current;
				switch (ID)
				{
					case Document_Selection_ListFormat.Get.BulletCharacter:
						return source.BulletCharacter;
					case Document_Selection_ListFormat.Get.BulletSize:
						return source.BulletSize;
					case Document_Selection_ListFormat.Get.FirstNumber:
						return source.FirstNumber;
					case Document_Selection_ListFormat.Get.FontName:
						return source.FontName;
					case Document_Selection_ListFormat.Get.HangingIndent:
						return source.HangingIndent;
					case Document_Selection_ListFormat.Get.LeftIndent:
						return source.LeftIndent;
					case Document_Selection_ListFormat.Get.Level:
						return source.Level;
					case Document_Selection_ListFormat.Get.RestartNumbering:
						return source.RestartNumbering;
					case Document_Selection_ListFormat.Get.TextAfterNumber:
						return source.TextAfterNumber;
					case Document_Selection_ListFormat.Get.TextBeforeNumber:
						return source.TextBeforeNumber;
                    case Document_Selection_ListFormat.Get.NumberFormat:
						return (int)source.NumberFormat;
					case Document_Selection_ListFormat.Get.Type:
						return (int)source.Type;
					case Document_Selection_ListFormat.Get.FormatCharacter:
						return (int)source.FormatCharacter;
					default:
						throw new NotImplementedException(String.Format("GetProperty not implemented for {0}.", ID));
				}
			}
			throw new NotSupportedException("ParagraphFormat.GetProperty: Incomplete path.");
		}

		/// <summary>
		/// Also serves the selection's paragraph format, so the IDs read here must follow
		/// Style_ParagraphFormat numbering.
		/// </summary>
		internal static object GetProperty(this ParagraphFormat source, IEnumerator<int> path)
		{
			if (path.MoveNext())
			{
				var id = (Style_ParagraphFormat.Get)path.Current;
				switch (id)
				{
					case Style_ParagraphFormat.Get.AbsoluteLineSpacing:
                        return source.AbsoluteLineSpacing;
					case Style_ParagraphFormat.Get.Alignment:
						return (int)source.Alignment;
					case Style_ParagraphFormat.Get.BackColor:
						return source.BackColor.GetProperty();
					case Style_ParagraphFormat.Get.BottomDistance:
						return source.BottomDistance;
					case Style_ParagraphFormat.Get.Direction:
						return (int)source.Direction;
					case Style_ParagraphFormat.Get.Frame:
						return (int)source.Frame;
					case Style_ParagraphFormat.Get.FrameDistance:
						return source.FrameDistance;
					case Style_ParagraphFormat.Get.FrameLineColor:
						return source.FrameLineColor.GetProperty();
					case Style_ParagraphFormat.Get.FrameLineWidth:
						return source.FrameLineWidth;
					case Style_ParagraphFormat.Get.FrameStyle:
						return (int)source.FrameStyle;
					case Style_ParagraphFormat.Get.HangingIndent:
						return source.HangingIndent;
					case Style_ParagraphFormat.Get.Justification:
						return (int)source.Justification;
					case Style_ParagraphFormat.Get.KeepLinesTogether:
						return source.KeepLinesTogether;
					case Style_ParagraphFormat.Get.KeepWithNext:
						return source.KeepWithNext;
					case Style_ParagraphFormat.Get.LeftIndent:
						return source.LeftIndent;
					case Style_ParagraphFormat.Get.LineSpacing:
						return source.LineSpacing;
					case Style_ParagraphFormat.Get.PageBreakBefore:
						return source.PageBreakBefore;
					case Style_ParagraphFormat.Get.RightIndent:
						return source.RightIndent;
					case Style_ParagraphFormat.Get.TabPositions:
						return source.TabPositions;
					case Style_ParagraphFormat.Get.TabTypes:
						// Tab types are projected to an int array so each entry serializes as its
						// numeric enum value.
						return source.TabTypes.Select(t => (int)t).ToArray();
					case Style_ParagraphFormat.Get.TopDistance:
						return source.TopDistance;
					case Style_ParagraphFormat.Get.WidowOrphanLines:
						return source.WidowOrphanLines;
					default:
						throw new NotImplementedException(String.Format("ParagraphFormat.GetProperty not implemented for {0}.", id));
				}
			}
			throw new NotSupportedException("ParagraphFormat.GetProperty: Incomplete path.");
		}

		/// <summary>
		/// PageBorder, PageMargins and PageSize continue on the same iterator, so a section path is
		/// at least three IDs long for those members.
		/// </summary>
		internal static object GetProperty(this SectionFormat source, IEnumerator<int> path)
		{
			if (path.MoveNext())
			{
				var id = (Document_Selection_Section.Get)path.Current;
				switch (id)
				{
					case Document_Selection_Section.Get.BreakKind:
						return (int)source.BreakKind;
					case Document_Selection_Section.Get.ColumnDistances:
						return source.ColumnDistances;
					case Document_Selection_Section.Get.ColumnLineColor:
						return source.ColumnLineColor.GetProperty();
					case Document_Selection_Section.Get.Columns:
						return source.Columns;
					case Document_Selection_Section.Get.ColumnWidths:
						return source.ColumnWidths;
					case Document_Selection_Section.Get.EqualColumnWidth:
						return source.EqualColumnWidth;
					case Document_Selection_Section.Get.Landscape:
						return source.Landscape;
					case Document_Selection_Section.Get.PageBorder:
						return source.PageBorder.GetProperty(path);
					case Document_Selection_Section.Get.PageMargins:
						return source.PageMargins.GetProperty(path);
					case Document_Selection_Section.Get.PageSize:
						return source.PageSize.GetProperty(path);
					case Document_Selection_Section.Get.RestartPageNumbering:
						return source.RestartPageNumbering;
					default:
						// The message puts the ID second and the type first through positional
						// placeholders.
						throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
				}
			}
			throw new NotSupportedException(String.Format("{0}.GetProperty: Incomplete path.", source.GetType()));
		}

		internal static object GetProperty(this PageMargins source, IEnumerator<int> path)
		{
			if (path.MoveNext())
			{
				var id = (Document_Selection_Section_PageMargins.Get)path.Current;
				switch (id)
				{
					case Document_Selection_Section_PageMargins.Get.Bottom:
						return source.Bottom;
					case Document_Selection_Section_PageMargins.Get.Left:
						return source.Left;
					case Document_Selection_Section_PageMargins.Get.Right:
						return source.Right;
					case Document_Selection_Section_PageMargins.Get.Top:
						return source.Top;
					default:
						throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
				}
			}
			throw new NotSupportedException(String.Format("{0}.GetProperty: Incomplete path.", source.GetType()));
		}

		internal static object GetProperty(this PageSize source, IEnumerator<int> path)
		{
			if (path.MoveNext())
			{
				var id = (Document_Selection_Section_PageSize.Get)path.Current;
				switch (id)
				{
					case Document_Selection_Section_PageSize.Get.Height:
						return source.Height;
					case Document_Selection_Section_PageSize.Get.Width:
						return source.Width;
					default:
						throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
				}
			}
			throw new NotSupportedException(String.Format("{0}.GetProperty: Incomplete path.", source.GetType()));
		}

		internal static object GetProperty(this PageBorder source, IEnumerator<int> path)
		{
			if (path.MoveNext())
			{
				var id = (Document_Selection_Section_PageBorder.Get)path.Current;
				switch (id)
				{
					case Document_Selection_Section_PageBorder.Get.BottomDistance:
						return source.BottomDistance;
					case Document_Selection_Section_PageBorder.Get.BottomLineColor:
						return source.BottomLineColor.GetProperty();
					case Document_Selection_Section_PageBorder.Get.BottomLineWidth:
						return source.BottomLineWidth;
					case Document_Selection_Section_PageBorder.Get.FirstPageOnly:
						return source.FirstPageOnly;
					case Document_Selection_Section_PageBorder.Get.LeftDistance:
						return source.LeftDistance;
					case Document_Selection_Section_PageBorder.Get.LeftLineColor:
						return source.LeftLineColor.GetProperty();
					case Document_Selection_Section_PageBorder.Get.LeftLineWidth:
						return source.LeftLineWidth;
					case Document_Selection_Section_PageBorder.Get.MeasureFromText:
						return source.MeasureFromText;
					case Document_Selection_Section_PageBorder.Get.OmitFirstPage:
						return source.OmitFirstPage;
					case Document_Selection_Section_PageBorder.Get.RightDistance:
						return source.RightDistance;
					case Document_Selection_Section_PageBorder.Get.RightLineColor:
						return source.RightLineColor.GetProperty();
					case Document_Selection_Section_PageBorder.Get.RightLineWidth:
						return source.RightLineWidth;
					case Document_Selection_Section_PageBorder.Get.SurroundFooter:
						return source.SurroundFooter;
					case Document_Selection_Section_PageBorder.Get.SurroundHeader:
						return source.SurroundHeader;
					case Document_Selection_Section_PageBorder.Get.TopDistance:
						return source.TopDistance;
					case Document_Selection_Section_PageBorder.Get.TopLineColor:
						return source.TopLineColor.GetProperty();
					case Document_Selection_Section_PageBorder.Get.TopLineWidth:
						return source.TopLineWidth;
					default:
						throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
				}
			}
			throw new NotSupportedException(String.Format("{0}.GetProperty: Incomplete path.", source.GetType()));
		}

		/// <summary>
		/// The table accessors take a single ID rather than a path and return library objects such
		/// as collections, tables and cell formats, which the caller has to resolve further.
		/// </summary>
		internal static object GetProperty(this IFormattedText source, int propertyID)
		{
			var id = (GetProperty_IFormattedText.ID)propertyID;
			switch(id)
			{
				case GetProperty_IFormattedText.ID.Tables:
					return source.Tables;

				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		internal static object GetProperty(this TableCollection source, int propertyID)
		{
			var id = (GetProperty_TableCollection.ID)propertyID;
			switch (id)
			{
				case GetProperty_TableCollection.ID.CanAdd:
					return source.CanAdd;
				case GetProperty_TableCollection.ID.GridLines:
					return source.GridLines;

				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		internal static object GetProperty(this Table source, int propertyID)
		{
			var id = (GetProperty_Table.ID)propertyID;
			switch (id)
			{
				case GetProperty_Table.ID.CanMergeCells:
					return source.CanMergeCells;
				case GetProperty_Table.ID.CanSplit:
					return source.CanSplit;
				case GetProperty_Table.ID.CanSplitCells:
					return source.CanSplitCells;
				case GetProperty_Table.ID.Cells:
					return source.Cells;
				case GetProperty_Table.ID.Columns:
					return source.Columns;
				case GetProperty_Table.ID.ID:
					return source.ID;
				case GetProperty_Table.ID.NestedLevel:
					return source.NestedLevel;
				case GetProperty_Table.ID.NestedTables:
					return source.NestedTables;
				case GetProperty_Table.ID.OuterMostTable:
					return source.OuterMostTable;
				case GetProperty_Table.ID.OuterTable:
					return source.OuterTable;
				case GetProperty_Table.ID.Rows:
					return source.Rows;

				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		internal static object GetProperty(this TableCellCollection source, int propertyID)
		{
			var id = (Document_Selection_Tables_Cells.Get)propertyID;
			switch (id)
			{
				case Document_Selection_Tables_Cells.Get.CanRemove:
					return source.CanRemove;
				
				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		internal static object GetProperty(this TableCell source, int propertyID)
		{
			var id = (Document_Selection_Tables_Cell.Get)propertyID;
			switch (id)
			{
				case Document_Selection_Tables_Cell.Get.CellFormat:
					return source.CellFormat;
				case Document_Selection_Tables_Cell.Get.Column:
					return source.Column;
				case Document_Selection_Tables_Cell.Get.Formula:
					return source.Formula;
				case Document_Selection_Tables_Cell.Get.Length:
					return source.Length;
				case Document_Selection_Tables_Cell.Get.Name:
					return source.Name;
				case Document_Selection_Tables_Cell.Get.Position:
					return source.Position;
				case Document_Selection_Tables_Cell.Get.Row:
					return source.Row;
				case Document_Selection_Tables_Cell.Get.Start:
					return source.Start;
				case Document_Selection_Tables_Cell.Get.Text:
					return source.Text;
				case Document_Selection_Tables_Cell.Get.Width:
					return source.Width;

				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		internal static object GetProperty(this TableColumnCollection source, int propertyID)
		{
			var id = (Document_Selection_Tables_Columns.Get)propertyID;
			switch (id)
			{
				case Document_Selection_Tables_Columns.Get.CanRemove:
					return source.CanRemove;
				
				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		internal static object GetProperty(this TableColumn source, int propertyID)
		{
			var id = (Document_Selection_Tables_Columns_Column.Get)propertyID;
			switch (id)
			{
				case Document_Selection_Tables_Columns_Column.Get.CellFormat:
					return source.CellFormat;
				case Document_Selection_Tables_Columns_Column.Get.Column:
					return source.Column;
				case Document_Selection_Tables_Columns_Column.Get.Position:
					return source.Position;
				case Document_Selection_Tables_Columns_Column.Get.Width:
					return source.Width;
				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		internal static object GetProperty(this TableRowCollection source, int propertyID)
		{
			var id = (Document_Selection_Tables_Rows.Get)propertyID;
			switch (id)
			{
				case Document_Selection_Tables_Rows.Get.CanRemove:
					return source.CanRemove;

				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		internal static object GetProperty(this TableRow source, int propertyID)
		{
			var id = (Document_Selection_Tables_Rows_Row.Get)propertyID;
			switch (id)
			{
				case Document_Selection_Tables_Rows_Row.Get.AllowPageBreak:
					return source.AllowPageBreak;
				case Document_Selection_Tables_Rows_Row.Get.CellFormat:
					return source.CellFormat;
				case Document_Selection_Tables_Rows_Row.Get.IsHeader:
					return source.IsHeader;
				case Document_Selection_Tables_Rows_Row.Get.MinimumHeight:
					return source.MinimumHeight;
				case Document_Selection_Tables_Rows_Row.Get.Row:
					return source.Row;

				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}

		internal static object GetProperty(this TableCellFormat source, int propertyID)
		{
			var id = (Document_Selection_Tables_Cells_Cell_CellFormat.Get)propertyID;
			switch (id)
			{
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.BackColor:
					// Cell format colors are converted inline instead of through the Color
					// extension; the result is the same HTML form.
					return ColorTranslator.ToHtml(source.BackColor);
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.BottomBorderColor:
					return ColorTranslator.ToHtml(source.BottomBorderColor);
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.BottomBorderWidth:
					return source.BottomBorderWidth;
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.BottomTextDistance:
					return source.BottomTextDistance;
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.LeftBorderColor:
					return ColorTranslator.ToHtml(source.LeftBorderColor);
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.LeftBorderWidth:
					return source.LeftBorderWidth;
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.LeftTextDistance:
					return source.LeftTextDistance;
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.NumberFormat:
					return source.NumberFormat;
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.RightBorderColor:
					return ColorTranslator.ToHtml(source.RightBorderColor);
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.RightBorderWidth:
					return source.RightBorderWidth;
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.RightTextDistance:
					return source.RightTextDistance;
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.TextType:
					return source.TextType;
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.TopBorderColor:
					return ColorTranslator.ToHtml(source.TopBorderColor);
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.TopBorderWidth:
					return source.TopBorderWidth;
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.TopTextDistance:
					return source.TopTextDistance;
				case Document_Selection_Tables_Cells_Cell_CellFormat.Get.VerticalAlignment:
					return source.VerticalAlignment;
				default: throw new NotImplementedException(String.Format("Get property of {1} not implemented for ID {0}.", id, source.GetType()));
			}
		}
	}
}
