/*
 * Keeps the caret of a rich text box inside one misspelled word while the user edits it in place,
 * and reports that edit to a SuggestionController. ShowMisspelling sets the word's start and
 * length and marks the word bold red. After that, the text-changed handler grows or shrinks the
 * length by how much the whole document changed, and the mouse, key and focus handlers pull the
 * caret back between the word's start and end. Positions are counted from the first text run,
 * found by GetTextStart. Key down copies the word's current text into the controller's
 * _ignoredText, and the first accepted keystroke sets isHighlighted and notifies the controller.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using NorvoZo;

using Microsoft.Win32;

using NorvoZo.WPF.Proofing;
using System.Windows.Controls.Primitives;

namespace SpellChecking
{
	/// <summary>
	/// Orders entries by Position and breaks ties by Index, so entries (5, 2) and (5, 1) sort as
	/// (5, 1) then (5, 2).
	/// </summary>
	internal class SortEntry : IComparable<SortEntry>
	{
		internal int Position;
		internal int Index;
		internal bool IsSelected;
		internal string Text;

		internal SortEntry(int position, int index, string text)
		{
			this.Position = position;
			this.Index = index;
			Text = text;
		}

        [Obfuscation(Exclude = true)]
        public int CompareTo(SortEntry other)
        {
			int startComp = Position.CompareTo(other.Position);

			if (startComp != 0)
				return startComp;

			return Index.CompareTo(other.Index);
        }
    }

	internal class RichTextSpellChecker
	{
		/// <summary>
		/// Offset of the word from the first text position, not from ContentStart; see
		/// GetTextStart.
		/// </summary>
		private int _start;
		/// <summary>
		/// Current length of the word, kept in step with edits by the text-changed handler.
		/// </summary>
		private int _length;
		/// <summary>
		/// Set on the first accepted keystroke in the word and cleared by SuggestionButton after it
		/// acts; while it is set, Replace and Replace All use the edited text instead of the chosen
		/// suggestion.
		/// </summary>
		internal bool isHighlighted;
		private SpellCheckDialog _proofingTools;
		/// <summary>
		/// Whole-document text length as of the last mouse or key up, the baseline the text-changed
		/// handler subtracts from.
		/// </summary>
		private int _lastDocumentLength;
		private RichTextBox _ignoredObteZo;
		private SuggestionController _documentProofingTool;

		internal RichTextSpellChecker(RichTextBox ignoredObteZo,
			SuggestionController documentProofingTool, SpellCheckDialog proofingTools)
		{
			_ignoredObteZo = ignoredObteZo;
			_documentProofingTool = documentProofingTool;
			_proofingTools = proofingTools;

			// attach events
			_ignoredObteZo.TextChanged += new TextChangedEventHandler(
				_ignoredObteZo_TextChanged);

			_ignoredObteZo.PreviewMouseUp += new MouseButtonEventHandler(
				_ignoredObteZo_PreviewMouseUp);

			_ignoredObteZo.GotFocus += new RoutedEventHandler(_misspelledObteZo_GotFocus);

			_ignoredObteZo.PreviewKeyDown += new KeyEventHandler(
				_ignoredObteZo_PreviewKeyDown);
			_ignoredObteZo.PreviewKeyUp += new KeyEventHandler(
				_ignoredObteZo_PreviewKeyUp);
			_ignoredObteZo.LostFocus += new RoutedEventHandler(_ignoredObteZo_LostFocus);
		}

		void _ignoredObteZo_TextChanged(object sender,
			TextChangedEventArgs e)
		{
			// adapt length of misspelled word
			TextRange fullRange = new TextRange(
				_ignoredObteZo.Document.ContentStart,
				_ignoredObteZo.Document.ContentEnd);

			// Every change is counted against the word: typing one character into a 120-character
			// document makes it 121, so diff is 1 and a 5-character word becomes 6. An edit
			// outside the word shifts _length the same way.
			int diff = fullRange.Text.Length - _lastDocumentLength;
			_lastDocumentLength = fullRange.Text.Length;

			_length += diff;
		}

		void _ignoredObteZo_PreviewMouseUp(object sender,
			MouseButtonEventArgs e)
		{
			TextRange fullRange = new TextRange(
				_ignoredObteZo.Document.ContentStart,
				_ignoredObteZo.Document.ContentEnd);

			_lastDocumentLength = fullRange.Text.Length;

			TextPointer currentCaretPosition =
				_ignoredObteZo.CaretPosition;

			TextPointer startMarker =
				GetTextStart().GetPositionAtOffset(_start);

			TextPointer endMarker = GetWordEnd(startMarker);

			// Clamps the caret into the word: a click before the start jumps to the start, a click
			// past the end jumps to the end, and a click inside stays where it is.
			if (currentCaretPosition.CompareTo(startMarker) <= 0)
			{
				_ignoredObteZo.CaretPosition = startMarker;
			}
			if (currentCaretPosition.CompareTo(endMarker) >= 0)
			{
				_ignoredObteZo.CaretPosition = endMarker;
			}
		}

		void _ignoredObteZo_PreviewKeyDown(object sender,
			KeyEventArgs e)
		{
			TextRange fullRange = new TextRange(
				_ignoredObteZo.Document.ContentStart,
				_ignoredObteZo.Document.ContentEnd);

			TextPointer currentCaretPosition =
				_ignoredObteZo.CaretPosition;

			TextPointer startMarker =
				GetTextStart().GetPositionAtOffset(_start);

			TextPointer endMarker = GetWordEnd(startMarker);

			// Gives the controller the word as it stands before this key is processed; the Replace
			// handlers use it when isHighlighted is set.
			_documentProofingTool._ignoredText =
				new TextRange(startMarker, endMarker).Text;

			if (currentCaretPosition.CompareTo(startMarker) <= 0)
			{
				_ignoredObteZo.CaretPosition = startMarker;
			}
			else if (currentCaretPosition.CompareTo(endMarker) >= 0)
			{
				_ignoredObteZo.CaretPosition = endMarker;
			}
			else
				_documentProofingTool._ignoredText =
					new TextRange(startMarker, endMarker).Text;
		}

		void _misspelledObteZo_GotFocus(object sender, RoutedEventArgs e)
		{
			TextPointer startPos = _ignoredObteZo.Document.ContentStart;

			// Same walk as GetTextStart, so the caret lands _start positions past the first text
			// run.
			for (; startPos.GetPointerContext(LogicalDirection.Forward) != TextPointerContext.Text;
				startPos = startPos.GetNextContextPosition(LogicalDirection.Forward))
			{
			}

			TextPointer startMarker = startPos.GetPositionAtOffset(_start);
			_ignoredObteZo.CaretPosition = startMarker;
		}

		void _ignoredObteZo_PreviewKeyUp(object sender,
			KeyEventArgs e)
		{
			// Tab skips all handling below, including the caret clamp.
			if (e.Key != Key.Tab)
			{
				// These keys are marked handled and do not count as an accepted edit: Backspace on
				// an empty word, any keystroke made with a selection, Backspace when the selection
				// start's offset from ContentStart equals _start, Delete, and Ctrl+V, Ctrl+Z,
				// Ctrl+Shift+Z and Ctrl+X.
				if (_length == 0 && e.Key == Key.Back ||
					_ignoredObteZo.Selection.Text.Length > 0 ||
					_ignoredObteZo.Document.ContentStart.GetOffsetToPosition(
					_ignoredObteZo.Selection.Start) == _start && e.Key == Key.Back ||
					e.Key == Key.Delete ||
					e.Key == Key.V && e.KeyboardDevice.Modifiers == ModifierKeys.Control ||
					e.Key == Key.Z && e.KeyboardDevice.Modifiers == ModifierKeys.Control ||
					e.Key == Key.Z && e.KeyboardDevice.Modifiers ==
						(ModifierKeys.Control | ModifierKeys.Shift) ||
					e.Key == Key.X && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
				{
					e.Handled = true;
				}
				else
				{
					TextPointer startPos = _ignoredObteZo.Document.ContentStart;

					for (; startPos.GetPointerContext(LogicalDirection.Forward) != TextPointerContext.Text;
						startPos = startPos.GetNextContextPosition(LogicalDirection.Forward))
					{
					}

					// Points at the word's current end, _start + _length symbols past the first
					// text run.
					TextPointer caretPosition =
						startPos.GetPositionAtOffset(_start + _length);

					TextRange tr = new TextRange(caretPosition, caretPosition);

					// first key down of a error mark?
					if (tr.GetPropertyValue(TextElement.ForegroundProperty)
						as SolidColorBrush != new SolidColorBrush(Colors.Red))
					{
						tr.ApplyPropertyValue(TextElement.FontWeightProperty,
							FontWeights.Bold);

						tr.ApplyPropertyValue(TextElement.ForegroundProperty,
							new SolidColorBrush(Colors.Red));
					}

					// Only the first accepted keystroke after isHighlighted is cleared calls
					// OnAccessKeyBehavior.
					if (isHighlighted == false)
					{
						_documentProofingTool.OnAccessKeyBehavior();
						isHighlighted = true;
					}

					e.Handled = false;
				}

				TextRange fullRange = new TextRange(
					_ignoredObteZo.Document.ContentStart,
					_ignoredObteZo.Document.ContentEnd);
				// Refreshes the baseline so the next TextChanged measures only the next edit.
				_lastDocumentLength = fullRange.Text.Length;

				TextPointer currentCaretPosition =
					_ignoredObteZo.CaretPosition;

				TextPointer startMarker =
					GetTextStart().GetPositionAtOffset(_start);

				TextPointer endMarker = GetWordEnd(startMarker);

				if (currentCaretPosition.CompareTo(startMarker) <= 0)
				{
					_ignoredObteZo.CaretPosition = startMarker;
				}
				if (currentCaretPosition.CompareTo(endMarker) >= 0)
				{
					_ignoredObteZo.CaretPosition = endMarker;
				}
			}
		}

		/// <summary>
		/// Walks forward from ContentStart past element tags to the first position followed by
		/// text; every offset held in _start counts from here.
		/// </summary>
		private TextPointer GetTextStart()
		{
			TextPointer startPos = _ignoredObteZo.Document.ContentStart;

			for (; startPos.GetPointerContext(LogicalDirection.Forward) != TextPointerContext.Text;
				startPos = startPos.GetNextContextPosition(LogicalDirection.Forward))
			{
			}

			return startPos;
		}

		/// <summary>
		/// Counts the word's _length characters on from its start, stepping over the run and
		/// paragraph edges that symbol offsets would count, and stops at the document's end.
		/// </summary>
		private TextPointer GetWordEnd(TextPointer startMarker)
		{
			TextPointer endPos = startMarker;

			for (int i = 0; i < _length; i++)
				endPos = endPos.GetNextInsertionPosition(LogicalDirection.Forward) ?? endPos;

			return endPos;
		}

		/// <summary>
		/// Puts the suggestion list back into single selection when the text box loses focus.
		/// </summary>
		void _ignoredObteZo_LostFocus(object sender, RoutedEventArgs e)
		{
			_proofingTools._correctionTextBox.SelectionMode =
				SelectionMode.Single;
		}

		internal void ShowMisspelling(MisspelledWord misspelledWord, int offset)
		{
			// A null word disables the text box instead of marking anything.
			if (misspelledWord != null)
			{
				_ignoredObteZo.IsEnabled = true;

				// Offset turns the word's start into a position inside this box: a word at 130
				// with offset 100 gives _start 30.
				_start = misspelledWord.Start - offset;
				_length = misspelledWord.Length;

				TextPointer startPos = _ignoredObteZo.Document.ContentStart;

				for (; startPos.GetPointerContext(LogicalDirection.Forward) != TextPointerContext.Text;
					startPos = startPos.GetNextContextPosition(LogicalDirection.Forward))
				{
				}

				TextPointer startMarker = startPos.GetPositionAtOffset(_start);
				// Unlike GetWordEnd, this end is a symbol offset, so it equals the character count
				// only while the word lies within one run.
				TextPointer endMarker = startPos.GetPositionAtOffset(
					_start + _length);

				TextRange tr = new TextRange(startMarker, endMarker);
				tr.ApplyPropertyValue(TextElement.FontWeightProperty,
					FontWeights.Bold);
				Brush markerColor = new SolidColorBrush(Colors.Red);
				tr.ApplyPropertyValue(TextElement.ForegroundProperty, markerColor);

				// Scrolls up by half the box's height from the current offset: at offset 400 in a
				// box 200 pixels high, it scrolls to 300.
				double offsetInPixels =
					_ignoredObteZo.VerticalOffset;

				_ignoredObteZo.ScrollToVerticalOffset(offsetInPixels -
					(_ignoredObteZo.ActualHeight / 2));
			}
			else
				_ignoredObteZo.IsEnabled = false;

		}
	}
}
