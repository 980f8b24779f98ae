using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Text;
using NorvoZo.WPF;
using NorvoZo;

namespace ObteZoAutomation
{
    /// <summary>
    /// Provides access to a continuous range of text in a document. Represents a portion of a text buffer.
    /// </summary>
    internal class TextRangeProvider : ITextRangeProvider
    {
        /// <summary>
        /// Positions are zero-based character offsets into the text part, with the start inclusive
        /// and the end exclusive. The collections used below number characters, lines, paragraphs
        /// and pages from one, hence the recurring "- 1" and "+ 1".
        /// </summary>
        internal TextRangeProvider(NorvoZo.WPF.ObteZo obteZo, int startPosition, 
            int endPosition, UIElementAutomationPeer automation,
            TextPart textPart)
        {
            _obteZo = obteZo;
            _automation = automation;
            _textPart = textPart;

            _startPosition = startPosition;
            _endPosition = endPosition;
        }

        /// <summary>
        /// Retrieves a plain text representation of the range.
        /// </summary>
        /// <param name="maxLength">Specify -1 for no maximum length.</param>
        /// <returns>The text of the range, cut to maxLength characters.</returns>
        string ITextRangeProvider.GetText(int maxLength)
        {
            // Reading text works by selecting it in the inner control, which needs a created
            // window handle.
            if (!_obteZo.InnerControl.HandleCreated)
                throw new InvalidOperationException();

            string text = "";

            // An empty or inverted range yields an empty string without touching the control's
            // selection.
            if (_endPosition > _startPosition)
            {
                SaveSettings settings = new SaveSettings() { TextPart = _textPart };

                // The range is selected first because the plain-text export below only saves the
                // current selection.
                _obteZo.InnerControl.SelectRange(_textPart, _startPosition, _endPosition - _startPosition);

                settings.GetText(out text, StringStreamType.PlainText, _obteZo.InnerControl, SaveFlags.SelectionOnly);

                // The selection is cleared afterwards so that reading text leaves no selection
                // behind. An exception in between would leave the range selected.
                _obteZo.InnerControl.DeselectAll(_textPart);
            }

            // A maxLength of -1 means no limit. For example, "Hello" with maxLength 3 returns
            // "Hel".
            return (text.Length > maxLength && maxLength != -1 ? text.Substring(0, maxLength) : text);
        }

        /// <summary>
        /// Selects the content of the range and displays the selection.
        /// </summary>
        void ITextRangeProvider.Select()
        {
            // This changes the visible selection, unlike GetText, which removes its temporary
            // selection.
            if (!_obteZo.InnerControl.HandleCreated)
                throw new InvalidOperationException();

            _obteZo.InnerControl.Select(
                _textPart, _startPosition, _endPosition - _startPosition);
        }

        /// <summary>
        /// Retrieves an array of bounding rectangles for each fully or partially visible line of text in a text range.
        /// </summary>
        /// <returns>If the operation succeeds, the method returns an array of bounding rectangles.</returns>
        double[] ITextRangeProvider.GetBoundingRectangles()
        {
            // returns [x, y, width, height, ...]
            double[] rects = new double[0];

            // An empty range returns an empty array rather than null.
            if (_endPosition > _startPosition)
            {
                LineCollection lines = new LineCollection(_obteZo.InnerControl, _textPart);
                TextCharCollection chars = new TextCharCollection(_obteZo.InnerControl, _textPart);

                // GetItem takes the zero-based position. The line's Start is one-based.
                Line startLine = lines.GetItem(_startPosition);
                Line endLine = lines.GetItem(_endPosition);

                // Both ends must fall on a line. Otherwise the range does not fit the current
                // layout.
                if (startLine == null || endLine == null)
                    throw new InvalidOperationException();

                int startLineNumber = startLine.Number;
                int endLineNumber = endLine.Number;

                // When the range ends exactly where the end line begins, it covers nothing on that
                // line, so that line is dropped. For example, if line 3 starts at character 21, an
                // end position of 20 stops the rectangles at line 2.
                if (endLineNumber > startLineNumber && _endPosition == endLine.Start - 1)
                    endLineNumber--;

                // Determine the number of lines
                int lineCount = endLineNumber - startLineNumber + 1;

                List<double> list = new List<double>();

                NativeRectangleApi.NativeRectangle clientRect = default(NativeRectangleApi.NativeRectangle);
                // The client area limits every rectangle, so lines scrolled out of view produce
                // nothing.
                NativeRectangleApi.GetClientRect(_obteZo.InnerControl.Handle, ref clientRect);
                System.Drawing.Rectangle viewport = clientRect.ToRectangle();

                for (int i = 0; i < lineCount; i++)
                {
                    // Line numbers are one-based, so this walks from startLineNumber through
                    // endLineNumber.
                    Line line = lines[startLineNumber + i];

                    NativeRectangleApi.NativeRectangle draw_rect = new NativeRectangleApi.NativeRectangle(line.TextBounds);

                    // The line bounds are converted in place into window coordinates so they can
                    // be compared with the client area.
                    _obteZo.InnerControl.PerformAction(_textPart, ViewMessage.GetBoundingBox, NativeRectangleApi.MakeLong(2, 6), ref draw_rect);

                    System.Drawing.Rectangle clip = draw_rect.ToRectangle();

                    if (i == 0)
                    {
                        // Check if the result should not include the beginning
                        if (_startPosition > line.Start - 1)
                        {
                            // The character collection is one-based, so the character at
                            // zero-based position p is chars[p + 1].
                            NativeRectangleApi.NativeRectangle start_rect = new NativeRectangleApi.NativeRectangle(chars[_startPosition + 1].Bounds);

                            _obteZo.InnerControl.PerformAction(_textPart, ViewMessage.GetBoundingBox, NativeRectangleApi.MakeLong(2, 6), ref start_rect);

                            // Width is set before X because it uses the old right edge. Doing it
                            // the other way round would give the wrong width.
                            clip.Width = clip.Right - start_rect.Left;
                            clip.X = start_rect.Left;
                        }
                    }

                    if (i == lineCount - 1)
                    {
                        // last line
                        
                        // check for the result should not include the end
                        int length = line.Length;

                        // This is the zero-based position just past the line's last character.
                        int end_position = line.Start + length - 1;
                        
                        // Every line except the last ends with a break character, which is left
                        // out of the comparison.
                        if (startLineNumber + i < lines.Count)
                            --end_position;                        

                        // On the last line, the rectangle is cut at the range end only when the
                        // range stops before the line end and the line has more than one
                        // character.
                        if (length > 1 && _endPosition < end_position)
                        {
                            // chars[_endPosition] is the last character inside the range, because
                            // the end is exclusive and the collection is one-based.
                            NativeRectangleApi.NativeRectangle end_rect = new NativeRectangleApi.NativeRectangle(chars[_endPosition].Bounds);

                            _obteZo.InnerControl.PerformAction(_textPart, ViewMessage.GetBoundingBox, NativeRectangleApi.MakeLong(2, 6), ref end_rect);

                            clip.Width = end_rect.Right - clip.Left;
                        }
                    }

                    // Parts outside the client area are dropped. A line that is fully hidden is
                    // skipped below.
                    clip.Intersect(viewport);

                    if (!clip.IsEmpty)
                    {
                        // Only the top-left corner goes through device-pixel and screen
                        // conversion. Width and height are added as computed.
                        System.Windows.Point pt = DevicePixelConverter.ToLogicalPoint(_obteZo,
                            new NativeRectangleApi.NativePoint(clip.X, clip.Y));
                        pt = _obteZo.PointToScreen(pt);

                        // Each visible line adds four values: x, y, width, height.
                        list.Add(pt.X);
                        list.Add(pt.Y);
                        list.Add(clip.Width);
                        list.Add(clip.Height);
                    }
                }

                if (list.Count > 0)
                    rects = list.ToArray();
            }

            return rects;
        }

        /// <summary>
        /// Returns the provider of the element that encloses the text range.
        /// </summary>
        /// <returns>The provider of the enclosing element, or null if there is none.</returns>
        IRawElementProviderSimple ITextRangeProvider.GetEnclosingElement()
        {
            // This returns the provider of whichever peer type created the range. Any other peer
            // type yields null.
            if (_automation is ObteZoAutomationPeer)
                return (_automation as ObteZoAutomationPeer).GetProvider();
            else if (_automation is AutomationPeerWrapper)
                return (_automation as AutomationPeerWrapper).GetProvider();

            return null;
        }

        /// <summary>
        /// Scrolls the obtezo so the text range is visible in the viewport.
        /// </summary>
        /// <param name="alignToTop">If true, the obtezo is scrolled so the text range is positioned at the 
        /// top of the viewport, if possible. If false, the obtezo is scrolled so the text range is positioned 
        /// at the bottom of the viewport, if possible.</param>
        void ITextRangeProvider.ScrollIntoView(bool alignToTop)
        {
            // Scrolling is done only for body text. Other text parts return without scrolling.
            if (_textPart == TextPart.BodyText)
            {
                TextCharCollection chars = new TextCharCollection(_obteZo.InnerControl, _textPart);

                if (alignToTop)
                {
                    // The first character of the range is chars[_startPosition + 1], because the
                    // collection is one-based.
                    TextChar textChar = chars[_startPosition + 1];

                    if (textChar != null)
                    {
                        System.Drawing.Rectangle bounds = textChar.Bounds;

                        // This scrolls so that the top of the range's first character becomes the
                        // top of the view.
                        _obteZo.InnerControl.PerformAction(ViewMessage.ScrollWindowToPosition,
                            2, bounds.Top);
                    }
                }
                else
                {
                    TextChar textChar = chars[_endPosition];

                    if (textChar != null)
                    {
                        NativeRectangleApi.NativeRectangle draw_rect = default(NativeRectangleApi.NativeRectangle);
                        // The client area is measured and converted so that its height can be
                        // subtracted below.
                        NativeRectangleApi.GetClientRect(_obteZo.InnerControl.Handle, ref draw_rect);

                        _obteZo.InnerControl.PerformAction(_textPart, ViewMessage.GetBoundingBox, NativeRectangleApi.MakeLong(2, 1), ref draw_rect);

                        System.Drawing.Rectangle bounds = textChar.Bounds;

                        // The scroll target is the character's bottom minus the view height, so
                        // the last character ends at the bottom edge. For example, with a bottom
                        // of 900 and a height of 400, it scrolls to 400.
                        _obteZo.InnerControl.PerformAction(ViewMessage.ScrollWindowToPosition,
                            2, bounds.Bottom - (draw_rect.Bottom - draw_rect.Top));
                    }
                }
            }
        }

        /// <summary>
        /// Creates a copy of this text range.
        /// </summary>
        /// <returns>Returns a text range that is a duplicate of this text range.</returns>
        ITextRangeProvider ITextRangeProvider.Clone()
        {
            // The clone holds the same positions and text part but is separate, so moving it does
            // not move this range.
            return new TextRangeProvider(_obteZo, _startPosition, _endPosition, _automation, _textPart);
        }

        /// <summary>
        /// Retrieves a value that specifies whether this text range is identical to the specified text range.
        /// </summary>
        /// <param name="range">Pointer to a text range object that represents the comparison range.</param>
        /// <returns>Returns TRUE if the ranges are identical; otherwise, FALSE.</returns>
        bool ITextRangeProvider.Compare(ITextRangeProvider range)
        {
            // This throws ArgumentException when the other range belongs to a different control.
            TextRangeProvider otherRange = GetSelfPointerFromProvider(range);

            // Only positions are compared. The text part is not.
            return _startPosition == otherRange._startPosition && _endPosition == otherRange._endPosition;
        }

        /// <summary>
        /// Compares the text position of two text range endpoints.
        /// </summary>
        /// <param name="endpoint">Specifies the endpoint of this text range to compare to the endpoint of the other 
        /// text range to determine which text range has the earlier starting point.</param>
        /// <param name="range">A pointer to a text range object that represents the text range to compare. This 
        /// parameter must be another text range object, not simply an endpoint.</param>
        /// <param name="otherEndpoint">Specifies the endpoint of the other text range to compare with the endpoint 
        /// of this text range to determine which text range has the earlier starting point.</param>
        /// <returns>If the operation succeeds, it returns zero if the endpoints are equal, a negative value if this 
        /// endpoint begins before otherEndpoint, or a positive value if this endpoint begins after otherEndpoint.</returns>
        int ITextRangeProvider.CompareEndpoints(TextPatternRangeEndpoint endpoint, ITextRangeProvider range, 
            TextPatternRangeEndpoint otherEndpoint)
        {
            TextRangeProvider otherRange = GetSelfPointerFromProvider(range);
            int position1 = (endpoint == TextPatternRangeEndpoint.Start ? _startPosition : _endPosition);
            int position2 = (otherEndpoint == TextPatternRangeEndpoint.Start ? otherRange._startPosition : otherRange._endPosition);

            // The result is normalized to -1, 0 or 1 rather than a distance.
            return (position1 != position2 ? (position1 < position2 ? -1 : 1) : 0);
        }

        /// <summary>
        /// Normalizes the text range by the specified text unit.
        /// </summary>
        void ITextRangeProvider.ExpandToEnclosingUnit(TextUnit unit)
        {
            // The unit number that MoveToUnit returns is not needed here.
            MoveToUnit(unit);
        }

        /// <summary>
        /// Moves a text range forward or backward by the specified number of text units.
        /// </summary>
        /// <param name="unit">Specifies the text unit to move by.</param>
        /// <param name="count">Specifies the number of text units to move. A positive count moves forward in the 
        /// document and a negative count moves backward. Setting the count parameter to zero has no effect.</param>
        /// <returns>If the method succeeds, it returns the number of text units successfully moved. The method 
        /// returns zero if no movement occurred.</returns>
        int ITextRangeProvider.Move(TextUnit unit, int count)
        {
            int moved = 0;
            // The range is first expanded to the enclosing unit, so a move always starts from a
            // whole unit. For Line, Paragraph and Page, the return value is that unit's one-based
            // number, and 0 means it could not be found.
            int currentCursor = MoveToUnit(unit);
            int count_to_move;

            switch (unit)
            {
                case TextUnit.Character:
                    {
                        // move to previous char
                        if (count < 0)
                            moved = -Math.Min(_startPosition, -count);

                        // move to next char
                        if (count > 0)
                        {
                            // This asks the control for the total text length, which limits
                            // forward movement.
                            count_to_move = _obteZo.InnerControl.PerformAction(_textPart, GetTextLengthMessage, 0, 0);
                            moved = Math.Min(count_to_move - _endPosition, count);
                        }

                        // The range keeps its length and shifts by the amount moved.
                        _startPosition += moved;
                        _endPosition += moved;
                    }
                    break;

                case TextUnit.Word:
                    {
                        // move to previous word
                        if (count < 0)
                        {
                            int[] words = new int[3];
                            int i = count;
                            // The loop stops early at the document start. After the loop, i holds
                            // the units that could not be moved.
                            for (; _startPosition > 0 && i < 0; i++)
                            {
                                // Asking for the word that contains the character before the start
                                // lands on the previous word.
                                words[0] = _startPosition - 1;
                                _obteZo.InnerControl.PerformAction(_textPart, (int)ViewMessage.GetWordBoundsFromPosition, 3, words);

                                _startPosition = words[1];
                                _endPosition = words[2];
                            }
                            // This keeps the sign of count. For example, a count of -3 that stops
                            // with i = -1 gives a move of -2.
                            moved = count - i;
                        }

                        // move to next word
                        if (count > 0)
                        {
                            count_to_move = _obteZo.InnerControl.PerformAction(_textPart, GetTextLengthMessage, 0, 0);
                            int[] loc_words = new int[3];
                            int loc_count = count;
                            // The loop stops at the text end, and the word found at the current
                            // end becomes the range.
                            for (; _endPosition < count_to_move && loc_count > 0; loc_count--)
                            {
                                loc_words[0] = _endPosition;
                                _obteZo.InnerControl.PerformAction(_textPart, (int)ViewMessage.GetWordBoundsFromPosition, 3, loc_words);

                                _startPosition = loc_words[1];
                                _endPosition = loc_words[2];
                            }
                            // For example, a count of 4 that stops with loc_count = 1 reports 3.
                            moved = count - loc_count;
                        }
                    }
                    break;

                case TextUnit.Line:
                    {
                        // move to line
                        if (currentCursor != 0)
                        {
                            LineCollection lines = new LineCollection(_obteZo.InnerControl, _textPart);

                            if (lines != null)
                            {
                                // move backwards
                                if (count < 0)
                                    moved = -Math.Min(currentCursor - 1, -count);

                                // move forwards
                                if (count > 0)
                                    moved = Math.Min(lines.Count - currentCursor, count);

                                if (moved != 0)
                                {
                                    Line line = lines[currentCursor + moved];
                                    if (line != null)
                                    {
                                        // The range becomes the whole target line, with its
                                        // one-based start converted to zero-based.
                                        _startPosition = line.Start - 1;
                                        _endPosition = line.Start + line.Length - 1;
                                    }
                                }
                            }
                        }
                    }
                    break;

                case TextUnit.Paragraph:
                    {
                        // move to paragraph
                        if (currentCursor != 0)
                        {
                            ParagraphCollection paragraphs = new ParagraphCollection(_obteZo.InnerControl, _textPart);

                            if (paragraphs != null)
                            {
                                // move backwards
                                if (count < 0)
                                    moved = -Math.Min(currentCursor - 1, -count);

                                // move forwards
                                if (count > 0)
                                    moved = Math.Min(paragraphs.Count - currentCursor, count);

                                if (moved != 0)
                                {
                                    Paragraph paragraph = paragraphs[currentCursor + moved];
                                    if (paragraph != null)
                                    {
                                        _startPosition = paragraph.Start - 1;
                                        _endPosition = paragraph.Start + paragraph.Length - 1;
                                    }
                                }
                            }
                        }
                    }
                    break;

                case TextUnit.Page:
                    {
                        // move to page
                        if (currentCursor != 0 && _textPart == TextPart.BodyText)
                        {
                            PageCollection pages = new PageCollection(_obteZo.InnerControl);

                            if (pages != null)
                            {
                                // move backwards
                                if (count < 0)
                                    moved = -Math.Min(currentCursor - 1, -count);

                                // move forwards
                                if (count > 0)
                                    moved = Math.Min(pages.Count - currentCursor, count);

                                if (moved != 0)
                                {
                                    Page page = pages[currentCursor + moved];
                                    if (page != null)
                                    {
                                        _startPosition = page.Start - 1;
                                        _endPosition = page.Start + page.Length - 1;
                                    }
                                }
                            }
                        }
                    }
                    break;

                case TextUnit.Document:
                    // The range already spans the whole document after MoveToUnit, so there is
                    // nowhere to move.
                    break;
            }

            return moved;
        }

        /// <summary>
        /// Moves the specified text range endpoint the specified number of text units.
        /// </summary>
        /// <param name="endpoint">Specifies which endpoint of the text range to move.</param>
        /// <param name="unit">Specifies the text unit to move by.</param>
        /// <param name="count">Specifies the number of text units to move. A positive count moves forward in the 
        /// document and a negative count moves backward. Setting the count parameter to zero has no effect.</param>
        /// <returns>If the operation succeeds, the method returns the number of text units successfully moved. The 
        /// method returns zero if no movement occurred.</returns>
        int ITextRangeProvider.MoveEndpointByUnit(TextPatternRangeEndpoint endpoint, TextUnit unit, int count)
        {
            int moved = 0;
            // Only the chosen endpoint moves. Order is restored at the end of the method.
            int currentCursor = (endpoint == TextPatternRangeEndpoint.Start ? _startPosition : _endPosition);

            switch (unit)
            {
                case TextUnit.Character:
                    {
                        // move to previous char
                        if (count < 0)
                        {
                            // Backward movement is limited by the distance to position 0.
                            moved = -Math.Min(currentCursor, -count);
                        }

                        // move to next char
                        if (count > 0)
                        {
                            int textLength = _obteZo.InnerControl.PerformAction(_textPart, GetTextLengthMessage, 0, 0);
                            // Forward movement is limited by the distance to the text length.
                            moved = Math.Min(textLength - currentCursor, count);
                        }

                        // move cursor posisition
                        if (moved != 0)
                        {
                            if (endpoint == TextPatternRangeEndpoint.Start)
                                _startPosition = _startPosition += moved;                            

                            if (endpoint == TextPatternRangeEndpoint.End)
                                _endPosition = _endPosition += moved;
                        }
                    }
                    break;

                case TextUnit.Word:
                    {
                        // move to previous word
                        if (count < 0)
                        {
                            int[] words = new int[3];
                            int i = count;

                            // Each step uses the word bounds around the character before the
                            // endpoint. The loop condition tests the position of the endpoint
                            // that moves.
                            for (; currentCursor > 0 && i < 0; ++i)
                            {
                                words[0] = currentCursor - 1;
                                _obteZo.InnerControl.PerformAction(_textPart, (int)ViewMessage.GetWordBoundsFromPosition, 3, words);
                                currentCursor = words[1];

                                if (endpoint == TextPatternRangeEndpoint.Start)
                                    _startPosition = words[1];

                                if (endpoint == TextPatternRangeEndpoint.End)
                                    _endPosition = words[1];
                            }

                            // A negative count yields a negative or zero result, for example -3
                            // limited to -2.
                            moved = count - i;
                        }

                        // move to next word
                        if (count > 0)
                        {
                            int textLength = _obteZo.InnerControl.PerformAction(_textPart, GetTextLengthMessage, 0, 0);

                            int[] words2 = new int[3];
                            int j = count;

                            for (; currentCursor < textLength && j > 0; j--)
                            {
                                // The word that contains the endpoint gives the word's end as the
                                // new position.
                                words2[0] = currentCursor;
                                _obteZo.InnerControl.PerformAction(_textPart, (int)ViewMessage.GetWordBoundsFromPosition, 3, words2);
                                currentCursor = words2[2];

                                if (endpoint == TextPatternRangeEndpoint.Start)
                                    _startPosition = words2[2];

                                if (endpoint == TextPatternRangeEndpoint.End)
                                    _endPosition = words2[2];
                            }

                            moved = count - j;
                        }
                    }
                    break;

                case TextUnit.Line:
                    {
                        LineCollection lines = new LineCollection(_obteZo.InnerControl, _textPart);

                        if (lines != null)
                        {
                            Line currentLine = lines.GetItem(currentCursor);

                            // The line is found by the zero-based endpoint and numbered from one.
                            int currentLineNumber = currentLine.Number;

                            // move backwards
                            if (count < 0)
                                moved = -Math.Min(currentLineNumber - 1, -count);

                            // move forwards
                            if (count > 0)
                                moved = Math.Min(lines.Count - currentLineNumber, count);

                            if (moved != 0)
                            {
                                Line line = lines[currentLineNumber + moved];

                                if (line != null)
                                {
                                    if (endpoint == TextPatternRangeEndpoint.Start)
                                        _startPosition = line.Start - 1;

                                    // Both endpoints move to the start of the target line, so a
                                    // move of the end stops before that line's text.
                                    if (endpoint == TextPatternRangeEndpoint.End)
                                        _endPosition = line.Start - 1;
                                }
                            }
                        }
                    }
                    break;

                case TextUnit.Paragraph:
                    {
                        ParagraphCollection paragraphs = new ParagraphCollection(_obteZo.InnerControl, _textPart);

                        if (paragraphs != null)
                        {
                            Paragraph currentParagraph = paragraphs.GetItem(currentCursor);

                            int currentParagraphNumber = currentParagraph.Number;

                            // move backwards
                            if (count < 0)
                                moved = -Math.Min(currentParagraphNumber - 1, -count);

                            // move forwards
                            if (count > 0)
                                moved = Math.Min(paragraphs.Count - currentParagraphNumber, count);

                            if (moved != 0)
                            {
                                Paragraph paragraph = paragraphs[currentParagraphNumber + moved];

                                if (paragraph != null)
                                {
                                    if (endpoint == TextPatternRangeEndpoint.Start)
                                        _startPosition = paragraph.Start - 1;

                                    if (endpoint == TextPatternRangeEndpoint.End)
                                        _endPosition = paragraph.Start - 1;
                                }
                            }
                        }
                    }
                    break;

                case TextUnit.Page:
                    {
                        // move to page
                        if (_textPart == TextPart.BodyText)
                        {
                            PageCollection pages = new PageCollection(_obteZo.InnerControl);

                            if (pages != null)
                            {
                                Page currentPage = pages.GetItem(currentCursor);

                                int currentPageNumber = currentPage.Number;

                                // move backwards
                                if (count < 0)
                                    moved = -Math.Min(currentPageNumber - 1, -count);

                                // move forwards
                                if (count > 0)
                                    moved = Math.Min(pages.Count - currentPageNumber, count);

                                if (moved != 0)
                                {
                                    Page page = pages[currentPageNumber + moved];

                                    if (page != null)
                                    {
                                        if (endpoint == TextPatternRangeEndpoint.Start)
                                            _startPosition = page.Start - 1;

                                        if (endpoint == TextPatternRangeEndpoint.End)
                                            _endPosition = page.Start - 1;
                                    }
                                }
                            }
                        }
                    }
                    break;

                case TextUnit.Format:
                case TextUnit.Document:
                    {
                        // Format and Document move only outward: the start goes to 0 and the end
                        // goes to the text length. Any other combination returns 0.
                        if (endpoint == TextPatternRangeEndpoint.Start && count < 0)
                        {
                            _startPosition = 0;
                            // The whole document counts as a single unit, so this reports one unit
                            // moved.
                            moved = -1;
                        }

                        if (endpoint == TextPatternRangeEndpoint.End && count > 0)
                        {
                            int textLength = _obteZo.InnerControl.PerformAction(_textPart, GetTextLengthMessage, 0, 0);

                            _endPosition = textLength;
                            moved = 1;
                        }
                    }
                    break;
            }

            // When a moved endpoint crosses the other one, the other one is pulled along so the
            // range collapses to the moved position instead of inverting.
            if (_endPosition < _startPosition)
            {
                if (endpoint == TextPatternRangeEndpoint.Start)
                    _endPosition = Math.Max(_endPosition, _startPosition);
                else
                    _startPosition = Math.Min(_startPosition, _endPosition);
            }

            return moved;
        }

        /// <summary>
        /// Moves one endpoint of the current text range to the specified endpoint of a second text range.
        /// </summary>
        /// <param name="endpoint">Specifies the endpoint of this text range to be moved.</param>
        /// <param name="provider">Specifies the text range object used to move the endpoint of this text range.</param>
        /// <param name="otherEndpoint">Specifies the endpoint of the other text range object to which to move the 
        /// specified endpoint of this text range.</param>
        void ITextRangeProvider.MoveEndpointByRange(TextPatternRangeEndpoint endpoint, ITextRangeProvider provider, 
            TextPatternRangeEndpoint otherEndpoint)
        {
            // This throws ArgumentException for ranges from other controls.
            TextRangeProvider otherRange = GetSelfPointerFromProvider(provider);
            int position = (otherEndpoint == TextPatternRangeEndpoint.Start ? otherRange._startPosition : otherRange._endPosition);

            // The endpoint is set directly. The other endpoint is adjusted only when needed to
            // keep start ≤ end.
            if (endpoint == TextPatternRangeEndpoint.Start)
            {
                _startPosition = position;
                _endPosition = Math.Max(_endPosition, _startPosition);
            }
            else
            {
                _endPosition = position;
                _startPosition = Math.Min(_startPosition, _endPosition);
            }
        }

        /// <summary>
        /// Searching by attribute is not supported.
        /// </summary>
        /// <returns>Always returns null.</returns>
        ITextRangeProvider ITextRangeProvider.FindAttribute(int attributeId, object val, bool backward)
        {
            return null;
        }

        /// <summary>
        /// Searching by text is not supported.
        /// </summary>
        /// <param name="text">Specifies the text string for which to search.</param>
        /// <param name="ignoreCase">Specify TRUE to ignore case; otherwise, FALSE.</param>
        /// <param name="backward">Specify TRUE to indicate backward movement or FALSE for forward movement.</param>
        /// <returns>Always returns null.</returns>
        ITextRangeProvider ITextRangeProvider.FindText(string text, bool ignoreCase, bool backward)
        {
            return null;
        }

        /// <summary>
        /// Retrieves a value that specifies the value of an attribute that is supported by the text range.
        /// </summary>
        /// <param name="attributeId">Specifies the attribute requested.</param>
        /// <returns>Always returns AutomationElementIdentifiers.NotSupported.</returns>
        object ITextRangeProvider.GetAttributeValue(int attributeId)
        {
            return AutomationElementIdentifiers.NotSupported;
        }

        /// <summary>
        /// No implementation in the ObteZo
        /// </summary>
        void ITextRangeProvider.AddToSelection()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// No implementation in the ObteZo
        /// </summary>
        void ITextRangeProvider.RemoveFromSelection()
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Returns an array of child elements that should be exposed to UI Automation for the text range.
        /// In ObteZo always returns NULL.
        /// </summary>
        IRawElementProviderSimple[] ITextRangeProvider.GetChildren()
        {
            return null;
        }

        /// <summary>
        /// Returns the TextRangeProvider instance behind a specified ITextRangeProvider object.
        /// </summary>
        private TextRangeProvider GetSelfPointerFromProvider(ITextRangeProvider provider)
        {
            TextRangeProvider textRange = provider as TextRangeProvider;

            // A range is accepted only if it is this class and belongs to the same created window
            // handle. Otherwise ArgumentException is thrown.
            if (textRange == null || !textRange._obteZo.InnerControl.HandleCreated || 
                (IntPtr)textRange._obteZo.InnerControl.Handle != _obteZo.InnerControl.Handle)
                throw new ArgumentException();

            return textRange;
        }

        /// <summary>
        /// Moves the text range to the specified unit.
        /// </summary>
        private int MoveToUnit(TextUnit unit)
        {
            // no zero based position
            int cursor = 0;

            switch (unit)
            {
                case TextUnit.Character:
                    int charCount = _obteZo.InnerControl.PerformAction(_textPart, GetTextLengthMessage, 0, 0);

                    // At or past the text end, the range is left as is and 0 is returned.
                    if (_startPosition < charCount)
                    {
                        _endPosition = _startPosition + 1;
                        // For example, a start of 4 gives the range [4, 5) and a cursor of 5.
                        cursor = _startPosition + 1;
                    }
                    break;

                case TextUnit.Word:
                    int[] words = new int[3];
                    words[0] = _startPosition;

                    // The call fills words[1] and words[2] with the word's zero-based start and
                    // end. Word returns cursor 0, and Move does not use it.
                    _obteZo.InnerControl.PerformAction(_textPart, (int)ViewMessage.GetWordBoundsFromPosition, 3, words);

                    _startPosition = words[1];
                    _endPosition = words[2];
                    break;

                case TextUnit.Line:
                    LineCollection lines = new LineCollection(_obteZo.InnerControl, _textPart);
                    Line line = lines.GetItem(_startPosition);

                    // The range becomes the whole line, including any trailing break, and the
                    // cursor is the line's number.
                    _startPosition = line.Start - 1;
                    _endPosition = line.Start + line.Length - 1;
                    cursor = line.Number;
                    break;

                case TextUnit.Paragraph:
                    ParagraphCollection paragraphs = new ParagraphCollection(_obteZo.InnerControl, _textPart);
                    Paragraph paragraph = paragraphs.GetItem(_startPosition);

                    _startPosition = paragraph.Start - 1;
                    _endPosition = paragraph.Start + paragraph.Length - 1;
                    cursor = paragraph.Number;
                    break;

                case TextUnit.Page:
                    // For text parts other than body text, Page leaves the range unchanged and
                    // returns 0.
                    if (_textPart == TextPart.BodyText)
                    {
                        PageCollection pages = new PageCollection(_obteZo.InnerControl);
                        Page page = pages.GetItem(_startPosition);

                        _startPosition = page.Start - 1;
                        _endPosition = page.Start + page.Length - 1;
                        cursor = page.Number;

                        break;
                    }
                    break;

                case TextUnit.Format:
                case TextUnit.Document:
                    int textLength = _obteZo.InnerControl.PerformAction(_textPart, GetTextLengthMessage, 0, 0);
                    // The range becomes the whole text part, and the cursor 1 stands for its
                    // single unit.
                    _startPosition = 0;
                    _endPosition = textLength;
                    cursor = 1;
                    break;
            }

            return cursor;
        }

        #region Private Member Vars

        private const int GetTextLengthMessage = 1136;

        private readonly NorvoZo.WPF.ObteZo _obteZo;
        private readonly UIElementAutomationPeer _automation;

        /// <summary>
        /// The range is kept valid by keeping _startPosition ≤ _endPosition. The move and endpoint
        /// methods restore this after each change.
        /// </summary>
        private int _startPosition;
        private int _endPosition;
        private readonly TextPart _textPart;
        #endregion
    }
}
