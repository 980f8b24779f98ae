using System;
using System.Windows;
using System.Windows.Controls;

namespace NorvoZo.WPF
{
	/// <summary>
	/// Which table references a ruler bar marks while a formula is edited.
	/// </summary>
	public enum RulerBarFormulaMode
	{
		None = 0,
		FormulaReferences = 1,
		AllReferences = 2
	}

	/// <summary>
	/// A ruler bar beside the text control, found by the name the control's RulerBar or
	/// VerticalRulerBar gives.
	/// </summary>
	public class RulerBar : Control
	{
		public static readonly DependencyProperty FormulaModeProperty = DependencyProperty.Register("FormulaMode",
			typeof(RulerBarFormulaMode), typeof(RulerBar), new FrameworkPropertyMetadata(RulerBarFormulaMode.None));

		public RulerBarFormulaMode FormulaMode
		{
			get { return (RulerBarFormulaMode)GetValue(FormulaModeProperty); }
			set { SetValue(FormulaModeProperty, value); }
		}
	}

	/// <summary>
	/// The editing of a table cell's formula from the formula tab: while it runs, the ruler bars
	/// mark the formula's references.
	/// </summary>
	internal class FormulaEditHelper
	{
		private readonly RibbonFormulaTab m_tab;
		private TableCell m_cell;
		private RulerBar m_rulerBar, m_verticalRulerBar;
		private RulerBarFormulaMode m_rulerBarMode, m_verticalRulerBarMode;

		internal FormulaEditHelper(RibbonFormulaTab tab)
		{
			m_tab = tab;
		}

		internal bool IsEditMode
		{
			get { return m_cell != null; }
		}

		/// <summary>
		/// The formula of the cell when editing began.
		/// </summary>
		internal string FormulaText { get; private set; }

		internal void FormulaInit(ObteZo obteZo, Table table, TableCell cell, RulerBar rulerBar, RulerBar verticalRulerBar)
		{
			CancelFormulaEditing();
			m_cell = cell;
			FormulaText = cell.Formula;
			m_rulerBar = rulerBar;
			m_verticalRulerBar = verticalRulerBar;
			if (m_rulerBar != null)
			{
				m_rulerBarMode = m_rulerBar.FormulaMode;
				m_rulerBar.FormulaMode = RulerBarFormulaMode.FormulaReferences;
			}
			if (m_verticalRulerBar != null)
			{
				m_verticalRulerBarMode = m_verticalRulerBar.FormulaMode;
				m_verticalRulerBar.FormulaMode = RulerBarFormulaMode.FormulaReferences;
			}
		}

		internal void CancelFormulaEditing()
		{
			if (m_rulerBar != null)
				m_rulerBar.FormulaMode = m_rulerBarMode;
			if (m_verticalRulerBar != null)
				m_verticalRulerBar.FormulaMode = m_verticalRulerBarMode;
			m_cell = null;
			m_rulerBar = m_verticalRulerBar = null;
		}
	}

	public delegate void TextContextMenuEventHandler(object sender, TextContextMenuEventArgs e);

	public delegate void MiniToolbarInitializedEventHandler(object sender, MiniToolbarInitializedEventArgs e);

	public delegate void MiniToolbarOpeningEventHandler(object sender, MiniToolbarOpeningEventArgs e);
}
