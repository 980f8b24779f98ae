/*
 * Exposes a span of a NorvoZo text part to UI Automation as an ITextRangeProvider. Each instance
 * holds a control, its automation peer, a text part and two offsets, zero-based with the end
 * exclusive. Methods either read the control through those offsets or rewrite them. Text,
 * rectangles and formatting are obtained by sending messages to obteZo.Core, or by temporarily
 * changing its selection and restoring it afterwards. Lines, paragraphs, pages and characters come
 * from NorvoZo collections whose Start values and character indices are one higher than the
 * offsets, which is why ±1 appears throughout. Ranges handed in from outside are accepted only
 * after GetTextRange checks them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Text;
using NorvoZo.WPF;

namespace ObteZoAutomation
{
    class TextRangeProvider : ITextRangeProvider
    {
        /// <summary>
        /// Message numbers passed to Core.SendMessage. The result of GetTextLengthMessage is used
        /// everywhere as the length of the text part, which is the upper bound for offsets.
        /// GetWordBoundsMessage takes an int[3] whose element 0 is a position and fills elements 1
        /// and 2 with a word's start and end. GetIndentsMessage fills an int[5] read in
        /// GetAttributeValue. ReadOnlyPermission is a bit tested in the document permissions value.
        /// </summary>
        private const int GetTextLengthMessage = 1136;
        private const int GetIndentsMessage = 1144;
        private const int GetWordBoundsMessage = 1989;
        private const int ReadOnlyPermission = 16;

        /// <summary>
        /// MainTextPart is compared against textPart to limit paging, scrolling and margins to one
        /// part; PlainTextStreamType is the format GetText saves in.
        /// </summary>
        private const NorvoZo.TextPart MainTextPart = (NorvoZo.TextPart)16;
        private const NorvoZo.StringStreamType PlainTextStreamType = (NorvoZo.StringStreamType)16;

        /// <summary>
        /// Flag values passed to Selection.IsCommonValueSelected to ask whether the whole queried
        /// range shares one value for that property; each is a distinct power of two.
        /// </summary>
        private const NorvoZo.Selection.Attribute BaselineAttribute = (NorvoZo.Selection.Attribute)1;
        private const NorvoZo.Selection.Attribute BoldAttribute = (NorvoZo.Selection.Attribute)2;
        private const NorvoZo.Selection.Attribute ItalicAttribute = (NorvoZo.Selection.Attribute)4;
        private const NorvoZo.Selection.Attribute FontNameAttribute = (NorvoZo.Selection.Attribute)8;
        private const NorvoZo.Selection.Attribute FontSizeAttribute = (NorvoZo.Selection.Attribute)16;
        private const NorvoZo.Selection.Attribute StrikeoutAttribute = (NorvoZo.Selection.Attribute)32;
        private const NorvoZo.Selection.Attribute UnderlineAttribute = (NorvoZo.Selection.Attribute)64;
        private const NorvoZo.Selection.Attribute ForeColorAttribute = (NorvoZo.Selection.Attribute)256;
        private const NorvoZo.Selection.Attribute TextBackColorAttribute = (NorvoZo.Selection.Attribute)512;
        private const NorvoZo.Selection.Attribute FormattingStyleAttribute = (NorvoZo.Selection.Attribute)8192;
        private const NorvoZo.Selection.Attribute CultureAttribute = (NorvoZo.Selection.Attribute)16384;

        /// <summary>
        /// Paragraph-format flags, used the same way as the selection flags above.
        /// </summary>
        private const NorvoZo.ParagraphFormat.Attribute AlignmentAttribute = (NorvoZo.ParagraphFormat.Attribute)1;
        private const NorvoZo.ParagraphFormat.Attribute TabsAttribute = (NorvoZo.ParagraphFormat.Attribute)128;
        private const NorvoZo.ParagraphFormat.Attribute DirectionAttribute = (NorvoZo.ParagraphFormat.Attribute)262144;

        /// <summary>
        /// Alignment, direction and underline values compared against what the selection reports,
        /// so GetAttributeValue can translate them into UI Automation numbers.
        /// </summary>
        private const NorvoZo.HorizontalAlignment LeftAlignment = (NorvoZo.HorizontalAlignment)1;
        private const NorvoZo.HorizontalAlignment RightAlignment = (NorvoZo.HorizontalAlignment)2;
        private const NorvoZo.HorizontalAlignment CenterAlignment = (NorvoZo.HorizontalAlignment)3;

        private const NorvoZo.Direction LeftToRightDirection = (NorvoZo.Direction)1;

        private const NorvoZo.FontUnderlineStyle UnderlineNone = (NorvoZo.FontUnderlineStyle)20992;
        private const NorvoZo.FontUnderlineStyle UnderlineSingle = (NorvoZo.FontUnderlineStyle)16912;
        private const NorvoZo.FontUnderlineStyle UnderlineWordsOnly = (NorvoZo.FontUnderlineStyle)16528;
        private const NorvoZo.FontUnderlineStyle UnderlineDouble = (NorvoZo.FontUnderlineStyle)4672;

        /// <summary>
        /// Control whose Core provides all text data, messages, selections and thread checks; two
        /// ranges count as the same document only when their Core handles match.
        /// </summary>
        private ObteZo obteZo;
        /// <summary>
        /// Peer used only to find the enclosing automation element.
        /// </summary>
        private UIElementAutomationPeer peer;
        /// <summary>
        /// Text part that every message and collection in this class is scoped to.
        /// </summary>
        private NorvoZo.TextPart textPart;
        /// <summary>
        /// Zero-based offset of the first character in the range.
        /// </summary>
        private int startPosition;
        /// <summary>
        /// Zero-based exclusive end offset, so end - start is the length and start == end is an
        /// empty range.
        /// </summary>
        private int endPosition;

        /// <summary>
        /// Stores the offsets as given; nothing here checks that Start &lt;= End or that the
        /// offsets fall inside the text.
        /// </summary>
        internal TextRangeProvider(ObteZo ObteZo, int Start, int End, UIElementAutomationPeer Peer, NorvoZo.TextPart TextPart)
        {
            this.obteZo = ObteZo;
            this.peer = Peer;
            this.textPart = TextPart;
            this.endPosition = End;
            this.startPosition = Start;
        }

        /// <summary>
        /// Returns the range's plain text. It pushes a temporary selection over the range, saves
        /// only the selected text as a string, and then pops the selection, so the user's own
        /// selection is restored afterwards.
        /// </summary>
        string ITextRangeProvider.GetText(int maxLength)
        {
            NorvoZo.SaveSettings sSettings;
            string sContent = "";

            // Reading the control is allowed only from the thread that owns Core; any other thread
            // gets InvalidOperationException.
            if (!this.obteZo.Core.CheckAccess()) { throw new InvalidOperationException(); }

            // An empty or inverted range skips the save and returns the empty string.
            if (this.endPosition > this.startPosition)
            {
                sSettings = new NorvoZo.SaveSettings() { TextPart = this.textPart };

                this.obteZo.Core.PushSelection(this.textPart, this.startPosition, this.endPosition - this.startPosition);

                sSettings.Save(out sContent,
                               PlainTextStreamType,
                               this.obteZo.Core,
                               SaveStringFlags.SelectedText);

                this.obteZo.Core.PopSelection(this.textPart);
            }

            // A maxLength of -1 means no limit. For example, "Hello world" with maxLength 5
            // returns "Hello", and with -1 returns all eleven characters.
            if (sContent.Length > maxLength && maxLength != -1)
                return sContent.Substring(0, maxLength);

            return sContent;
        }

        /// <summary>
        /// Makes the range the control's actual selection, using the start offset and a length of
        /// end - start.
        /// </summary>
        void ITextRangeProvider.Select()
        {
            if (!this.obteZo.Core.CheckAccess()) { throw new InvalidOperationException(); }

            // select the text nugget
            this.obteZo.Core.Select(this.textPart, this.startPosition, this.endPosition - this.startPosition);
        }

        /// <summary>
        /// Builds one rectangle per visible line that the range covers and returns them flattened
        /// as x, y, width, height in sequence. The x and y values are converted to screen points.
        /// An empty range, or one with no visible part, gives an empty array.
        /// </summary>
        double[] ITextRangeProvider.GetBoundingRectangles()
        {
            List<double> xList = new List<double>();
            double[] lRect = new double[0];

            if (this.endPosition > this.startPosition)
            {
                // The line collection gives line geometry and numbers. The character collection is
                // indexed from 1, so chars[startPosition + 1] is the range's first character and
                // chars[endPosition] is its last.
                NorvoZo.LineCollection lines = new NorvoZo.LineCollection(this.obteZo.Core, this.textPart);
                NorvoZo.TextCharCollection chars = new NorvoZo.TextCharCollection(this.obteZo.Core, this.textPart);

                NorvoZo.Line startLine = lines.GetItem(this.startPosition);
                NorvoZo.Line endLine = lines.GetItem(this.endPosition);

                int startLineNumber, endLineNumber, lineCount;

                // Both endpoints must fall in a known line; otherwise the rectangles cannot be
                // computed and the call fails.
                if (startLine == null || endLine == null)
                    throw new InvalidOperationException();

                startLineNumber = startLine.Number;
                endLineNumber = endLine.Number;

                if (endLineNumber > startLineNumber &&
                    this.endPosition == endLine.Start - 1)
                {
                    endLineNumber--;
                }

                lineCount = endLineNumber - startLineNumber + 1;

                // The control's client area, used below to clip each line rectangle to what is
                // actually displayed.
                NativeRectHelper.NativeRect clientRect = default(NativeRectHelper.NativeRect);
                NativeRectHelper.GetClientRect(this.obteZo.Core.GetHandle(), ref clientRect);
                System.Drawing.Rectangle rDocument = clientRect.ToRectangle();

                for (int i = 0; i < lineCount; i++)
                {
                    NorvoZo.Line sLine = lines[startLineNumber + i];
                    // The line's text bounds are passed through TransformRect, which overwrites
                    // the rect in place; the result is what the later arithmetic uses.
                    NativeRectHelper.NativeRect lineBounds = new NativeRectHelper.NativeRect(sLine.TextBounds);

                    this.obteZo.Core.SendMessage(this.textPart, NativeMessage.TransformRect,
                             NativeRectHelper.MakeParam(2, 6), ref lineBounds);

                    System.Drawing.Rectangle lineBoundsRect = lineBounds.ToRectangle();

                    // On the first line, when the range starts after the line's first character,
                    // the rectangle's left edge is moved to the first character's left edge and
                    // its right edge is kept.
                    if (i == 0 && this.startPosition > sLine.Start - 1)
                    {
                        NativeRectHelper.NativeRect startBounds = new NativeRectHelper.NativeRect(chars[this.startPosition + 1].Bounds);
                        this.obteZo.Core.SendMessage(this.textPart, NativeMessage.TransformRect,
                                 NativeRectHelper.MakeParam(2, 6), ref startBounds);

                        lineBoundsRect.Width = lineBoundsRect.Right - startBounds.Left;
                        lineBoundsRect.X = startBounds.Left;
                    }

                    // On the last line, the right edge is pulled in to the last character's right
                    // edge, unless the range reaches the end of the line.
                    if (i == lineCount - 1)
                    {
                        int lineLength = sLine.Length;
                        // Converts the line's one-based Start and Length into an exclusive
                        // zero-based end offset. For example, Start 11 and Length 5 give 15.
                        int lineEnd = sLine.Start + lineLength - 1;

                        // Lines before the document's last have this end reduced by one more, so a
                        // range that stops one character short of such a line's end still counts
                        // as reaching it.
                        if (startLineNumber + i < lines.Count)
                            lineEnd--;

                        if (lineLength > 1 && this.endPosition < lineEnd)
                        {
                            NativeRectHelper.NativeRect endBounds = new NativeRectHelper.NativeRect(chars[this.endPosition].Bounds);
                            this.obteZo.Core.SendMessage(this.textPart, NativeMessage.TransformRect,
                                 NativeRectHelper.MakeParam(2, 6), ref endBounds);

                            lineBoundsRect.Width = (endBounds.Right - lineBoundsRect.Left);
                        }
                    }

                    // Parts of the line outside the client area are clipped off, and lines that
                    // are scrolled out entirely become empty and are skipped.
                    lineBoundsRect.Intersect(rDocument);

                    if (!lineBoundsRect.IsEmpty)
                    {
                        // Only the top-left corner is converted to a visual point and then to
                        // screen coordinates; width and height are appended as they were after
                        // clipping.
                        Point lineLoc = VisualPointHelper.ToVisualPoint(this.obteZo,
                            new NativeRectHelper.NativePoint(lineBoundsRect.X, lineBoundsRect.Y));
                        lineLoc = this.obteZo.PointToScreen(lineLoc);

                        xList.Add(lineLoc.X);
                        xList.Add(lineLoc.Y);
                        xList.Add(lineBoundsRect.Width);
                        xList.Add(lineBoundsRect.Height);
                    }
                }

                if (xList.Count > 0)
                    lRect = xList.ToArray();
            }

            return lRect;
        }

        /// <summary>
        /// Returns the raw provider of the peer when it is one of the two known peer types, and
        /// null for any other peer.
        /// </summary>
        IRawElementProviderSimple ITextRangeProvider.GetEnclosingElement()
        {
            if (this.peer is NorvoZo.WPF.ObteZoAutomationPeer)
                return ((NorvoZo.WPF.ObteZoAutomationPeer)this.peer).GetRawProvider();

            if (this.peer is ProviderAutomationPeer)
                return ((ProviderAutomationPeer)this.peer).GetRawProvider();

            return null;
        }

        /// <summary>
        /// Scrolls only the main text part; for other parts the call does nothing. With alignToTop,
        /// the scroll position is set to the top of the first character. Otherwise it is set so
        /// that the bottom of the last character meets the bottom of the client area.
        /// </summary>
        void ITextRangeProvider.ScrollIntoView(bool alignToTop)
        {
            if (this.textPart == MainTextPart)
            {
                NorvoZo.TextCharCollection chars = new NorvoZo.TextCharCollection(this.obteZo.Core, this.textPart);

                if (alignToTop)
                {
                    // Character indices are one-based, so +1 selects the range's first character;
                    // a null result leaves the scroll position unchanged.
                    NorvoZo.TextChar start = chars[this.startPosition + 1];

                    if (start != null)
                    {
                        System.Drawing.Rectangle bounds = start.Bounds;
                        this.obteZo.Core.SendMessage(NativeMessage.SetScrollPosition,
                                   2,
                                   bounds.Top);
                    }
                }
                else
                {
                    // chars[endPosition] is the last character inside the exclusive range.
                    NorvoZo.TextChar end = chars[this.endPosition];

                    if (end != null)
                    {
                        NativeRectHelper.NativeRect cbRect = default(NativeRectHelper.NativeRect);
                        NativeRectHelper.GetClientRect(this.obteZo.Core.GetHandle(), ref cbRect);
                        // The client rectangle is transformed in place so that its height can be
                        // subtracted from the character's bottom.
                        this.obteZo.Core.SendMessage(this.textPart, NativeMessage.TransformRect, NativeRectHelper.MakeParam(2, 1), ref cbRect);

                        System.Drawing.Rectangle bounds = end.Bounds;

                        // For example, a character bottom of 5000 and a transformed client height
                        // of 800 give a scroll position of 4200.
                        this.obteZo.Core.SendMessage(NativeMessage.SetScrollPosition,
                                   2,
                                   bounds.Bottom - (cbRect.Bottom - cbRect.Top));
                    }
                }
            }
        }

        /// <summary>
        /// Creates an independent copy, so moving or expanding the clone leaves this range
        /// unchanged.
        /// </summary>
        ITextRangeProvider ITextRangeProvider.Clone()
        {
            return new TextRangeProvider(this.obteZo, this.startPosition, this.endPosition, this.peer, this.textPart);
        }

        /// <summary>
        /// Two ranges are equal when both offsets match. The text part is not compared;
        /// GetTextRange only requires the same control handle.
        /// </summary>
        bool ITextRangeProvider.Compare(ITextRangeProvider range)
        {
            TextRangeProvider textRange = GetTextRange(range);
            return (this.startPosition == textRange.startPosition && this.endPosition == textRange.endPosition);
        }

        /// <summary>
        /// Compares the chosen endpoint of this range with the chosen endpoint of the target and
        /// returns -1, 0 or 1. For example, this start at 4 against a target end at 9 gives -1.
        /// </summary>
        int ITextRangeProvider.CompareEndpoints(TextPatternRangeEndpoint endpoint, ITextRangeProvider targetRange, TextPatternRangeEndpoint targetEndpoint)
        {
            TextRangeProvider textRange = GetTextRange(targetRange);
            int sourceEndpoint = endpoint == TextPatternRangeEndpoint.Start ? this.startPosition : this.endPosition;
            int destEndpoint = targetEndpoint == TextPatternRangeEndpoint.Start ? textRange.startPosition : textRange.endPosition;

            if (sourceEndpoint != destEndpoint)
            {
                if (sourceEndpoint < destEndpoint)
                    return -1;
                else
                    return 1;
            }

            return 0;
        }

        /// <summary>
        /// Snaps the range to the unit that contains its start. The unit number that ExpandToUnit
        /// returns is used only by Move.
        /// </summary>
        void ITextRangeProvider.ExpandToEnclosingUnit(TextUnit unit)
        {
            ExpandToUnit(unit);
        }

        /// <summary>
        /// Expands to the unit containing the start, then shifts the whole range by count units,
        /// clamped at the text's edges. Returns the number of units actually moved, negative when
        /// moving backward.
        /// </summary>
        int ITextRangeProvider.Move(TextUnit unit, int count)
        {
            int iMoved = 0;
            int iCurrentTextUnitNumber = ExpandToUnit(unit);

            int iPos;
            int[] indices;
            int operations;
            int[] word;

            switch (unit)
            {
                // After expansion, a character range spans exactly one character. It can move back
                // at most startPosition characters and forward at most length - endPosition
                // characters. For example, a start of 3 with count -5 moves by -3.
                case TextUnit.Character:

                    if (count < 0)
                        iMoved = -Math.Min(this.startPosition, -count);
                    if (count > 0)
                    {
                        iPos = this.obteZo.Core.SendMessage(this.textPart, GetTextLengthMessage, 0, 0);
                        iMoved = Math.Min(iPos - this.endPosition, count);
                    }

                    this.startPosition += iMoved;
                    this.endPosition += iMoved;

                    break;
                case TextUnit.Word:

                    // Each backward step asks for the word containing the character just before
                    // the current start and makes that word the range. The loop stops early at
                    // offset 0.
                    if (count < 0)
                    {
                        indices = new int[3];
                        operations = count;

                        while (this.startPosition > 0 && operations < 0)
                        {
                            indices[0] = this.startPosition - 1;
                            this.obteZo.Core.SendMessage(this.textPart, GetWordBoundsMessage, 3, indices);

                            this.startPosition = indices[1];
                            this.endPosition = indices[2];

                            operations++;
                        }

                        // operations counts up from count toward zero, so count - operations is
                        // the number of steps actually taken. For example, count -3 with only two
                        // words available leaves operations at -1, and -2 is returned.
                        iMoved = count - operations;
                    }
                    if (count > 0)
                    {
                        // Each forward step asks for the word bounds at the current end and makes
                        // that word the range, stopping once the end reaches the text length.
                        iPos = this.obteZo.Core.SendMessage(this.textPart, GetTextLengthMessage, 0, 0);
                        word = new int[3];
                        operations = count;

                        while (this.endPosition < iPos && operations > 0)
                        {
                            word[0] = this.endPosition;
                            this.obteZo.Core.SendMessage(this.textPart, GetWordBoundsMessage, 3, word);

                            this.startPosition = word[1];
                            this.endPosition = word[2];

                            operations--;
                        }

                        iMoved = count - operations;
                    }

                    break;

                case TextUnit.Line:

                    if (iCurrentTextUnitNumber == 0)
                        break;

                    NorvoZo.LineCollection lines = new NorvoZo.LineCollection(this.obteZo.Core, this.textPart);

                    if (lines == null)
                        break;

                    if (count < 0)
                        iMoved = -Math.Min(iCurrentTextUnitNumber - 1, -count);
                    if (count > 0)
                        iMoved = Math.Min(lines.Count - iCurrentTextUnitNumber, count);

                    if (iMoved != 0)
                    {
                        // The range becomes the whole target line, converted from its one-based
                        // Start to a zero-based start and an exclusive end.
                        NorvoZo.Line line = lines[iCurrentTextUnitNumber + iMoved];
                        if (line != null)
                        {
                            this.startPosition = line.Start - 1;
                            this.endPosition = line.Start + line.Length - 1;
                        }
                    }

                    break;
                case TextUnit.Paragraph:

                    if (iCurrentTextUnitNumber == 0)
                        break;

                    // Paragraph movement follows the same clamping and one-based numbering as
                    // lines.
                    NorvoZo.ParagraphCollection paragraphs = new NorvoZo.ParagraphCollection(this.obteZo.Core, this.textPart);

                    if (paragraphs == null)
                        break;

                    if (count < 0)
                        iMoved = -Math.Min(iCurrentTextUnitNumber - 1, -count);
                    if (count > 0)
                        iMoved = Math.Min(paragraphs.Count - iCurrentTextUnitNumber, count);

                    if (iMoved != 0)
                    {
                        NorvoZo.Paragraph paragraph = paragraphs[iCurrentTextUnitNumber + iMoved];
                        if (paragraph != null)
                        {
                            this.startPosition = paragraph.Start - 1;
                            this.endPosition = paragraph.Start + paragraph.Length - 1;
                        }
                    }

                    break;

                case TextUnit.Page:

                    // Pages exist only for the main text part, and the page collection is not
                    // scoped to a text part; in other parts the range does not move.
                    if (iCurrentTextUnitNumber == 0 || this.textPart != MainTextPart)
                        break;

                    NorvoZo.PageCollection pages = new NorvoZo.PageCollection(this.obteZo.Core);

                    if (pages == null)
                        break;

                    if (count < 0)
                        iMoved = -Math.Min(iCurrentTextUnitNumber - 1, -count);
                    if (count > 0)
                        iMoved = Math.Min(pages.Count - iCurrentTextUnitNumber, count);

                    if (iMoved != 0)
                    {
                        NorvoZo.Page page = pages[iCurrentTextUnitNumber + iMoved];
                        if (page != null)
                        {
                            this.startPosition = page.Start - 1;
                            this.endPosition = page.Start + page.Length - 1;
                        }
                    }

                    break;

                // Expansion has already made the range the whole text, so there is nowhere to move
                // and 0 is returned.
                case TextUnit.Document:

                    break;

            }

            return iMoved;
        }

        /// <summary>
        /// Moves one endpoint by count units without expanding the range first, and returns the
        /// units moved. If the move makes the endpoints cross, the other endpoint is pulled along
        /// so that start &lt;= end still holds.
        /// </summary>
        int ITextRangeProvider.MoveEndpointByUnit(TextPatternRangeEndpoint endpoint, TextUnit unit, int count)
        {
            int iMoved = 0;
            int iPos = endpoint == TextPatternRangeEndpoint.Start ? this.startPosition : this.endPosition;
            int iCurrentTextUnitNumber;

            int[] indices;
            int operations;
            int[] word;
            int iDocLength;

            switch (unit)
            {
                case TextUnit.Character:

                    // The same clamping as in Move, applied to the chosen endpoint alone. For
                    // example, an end at 98 in 100 characters with count 5 moves by 2.
                    if (count < 0)
                        iMoved = -Math.Min(iPos, -count);
                    if (count > 0)
                    {
                        iDocLength = this.obteZo.Core.SendMessage(this.textPart, GetTextLengthMessage, 0, 0);
                        iMoved = Math.Min(iDocLength - iPos, count);
                    }

                    if (iMoved != 0)
                    {
                        if (endpoint == TextPatternRangeEndpoint.Start)
                            this.startPosition = this.startPosition += iMoved;

                        if (endpoint == TextPatternRangeEndpoint.End)
                            this.endPosition = this.endPosition += iMoved;
                    }

                    break;
                case TextUnit.Word:

                    if (count < 0)
                    {
                        indices = new int[3];
                        operations = count;

                        // Moving backward lands on the start of each preceding word in turn; only
                        // the chosen endpoint is written once the loop ends.
                        while (iPos > 0 && operations < 0)
                        {
                            indices[0] = iPos - 1;
                            this.obteZo.Core.SendMessage(this.textPart, GetWordBoundsMessage, 3, indices);

                            iPos = indices[1];
                            operations++;
                        }

                        if (endpoint == TextPatternRangeEndpoint.Start)
                            this.startPosition = iPos;
                        else
                        if (endpoint == TextPatternRangeEndpoint.End)
                            this.endPosition = iPos;

                        iMoved = count - operations;
                    }
                    else
                    if (count > 0)
                    {
                        iDocLength = this.obteZo.Core.SendMessage(this.textPart, GetTextLengthMessage, 0, 0);
                        word = new int[3];
                        operations = count;

                        // Moving forward lands on the end of the word at the current position,
                        // stopping at the text length.
                        while (iPos < iDocLength && operations > 0)
                        {
                            word[0] = iPos;
                            this.obteZo.Core.SendMessage(this.textPart, GetWordBoundsMessage, 3, word);
                            iPos = word[2];

                            operations--;
                        }

                        if (endpoint == TextPatternRangeEndpoint.Start)
                            this.startPosition = iPos;
                        else
                        if (endpoint == TextPatternRangeEndpoint.End)
                            this.endPosition = iPos;

                        iMoved = count - operations;
                    }

                    break;

                case TextUnit.Line:

                    // Finds the line containing the endpoint and moves the endpoint to the start
                    // offset of the target line. This applies to the end endpoint as well, so the
                    // end lands where that line begins.
                    NorvoZo.LineCollection lines = new NorvoZo.LineCollection(this.obteZo.Core, this.textPart);
                    if (lines == null)
                        break;

                    NorvoZo.Line currentLine = lines.GetItem(iPos);
                    iCurrentTextUnitNumber = currentLine.Number;

                    if (count < 0)
                        iMoved = -Math.Min(iCurrentTextUnitNumber - 1, -count);
                    if (count > 0)
                        iMoved = Math.Min(lines.Count - iCurrentTextUnitNumber, count);

                    if (iMoved != 0)
                    {
                        NorvoZo.Line line = lines[iCurrentTextUnitNumber + iMoved];
                        if (line != null)
                        {
                            if (endpoint == TextPatternRangeEndpoint.Start)
                                this.startPosition = line.Start - 1;

                            if (endpoint == TextPatternRangeEndpoint.End)
                                this.endPosition = line.Start - 1;
                        }
                    }
                    break;
                case TextUnit.Paragraph:

                    NorvoZo.ParagraphCollection paragraphs = new NorvoZo.ParagraphCollection(this.obteZo.Core, this.textPart);
                    if (paragraphs == null)
                        break;

                    // The same logic as for lines, using one-based paragraph numbers.
                    NorvoZo.Paragraph currentParagraph = paragraphs.GetItem(iPos);
                    iCurrentTextUnitNumber = currentParagraph.Number;

                    if (count < 0)
                        iMoved = -Math.Min(iCurrentTextUnitNumber - 1, -count);
                    if (count > 0)
                        iMoved = Math.Min(paragraphs.Count - iCurrentTextUnitNumber, count);

                    if (iMoved != 0)
                    {
                        NorvoZo.Paragraph paragraph = paragraphs[iCurrentTextUnitNumber + iMoved];
                        if (paragraph != null)
                        {
                            if (endpoint == TextPatternRangeEndpoint.Start)
                                this.startPosition = paragraph.Start - 1;

                            if (endpoint == TextPatternRangeEndpoint.End)
                                this.endPosition = paragraph.Start - 1;
                        }
                    }
                    break;

                case TextUnit.Page:

                    // Page movement applies only to the main text part; for other parts the
                    // endpoint stays put and 0 is returned.
                    if (this.textPart != MainTextPart)
                        break;

                    NorvoZo.PageCollection pages = new NorvoZo.PageCollection(this.obteZo.Core);
                    if (pages == null)
                        break;

                    NorvoZo.Page currentPage = pages.GetItem(iPos);
                    iCurrentTextUnitNumber = currentPage.Number;

                    if (count < 0)
                        iMoved = -Math.Min(iCurrentTextUnitNumber - 1, -count);
                    if (count > 0)
                        iMoved = Math.Min(pages.Count - iCurrentTextUnitNumber, count);

                    if (iMoved != 0)
                    {
                        NorvoZo.Page page = pages[iCurrentTextUnitNumber + iMoved];
                        if (page != null)
                        {
                            if (endpoint == TextPatternRangeEndpoint.Start)
                                this.startPosition = page.Start - 1;

                            if (endpoint == TextPatternRangeEndpoint.End)
                                this.endPosition = page.Start - 1;
                        }
                    }
                    break;

                // Format is treated like Document. A backward start moves to 0 and reports -1, and
                // a forward end moves to the text length and reports 1. Any other combination
                // changes nothing and returns 0.
                case TextUnit.Format:
                case TextUnit.Document:

                    if (endpoint == TextPatternRangeEndpoint.Start && count < 0)
                    {
                        this.startPosition = 0;
                        iMoved = -1;
                    }

                    if (endpoint == TextPatternRangeEndpoint.End && count > 0)
                    {
                        int iSize = this.obteZo.Core.SendMessage(this.textPart, GetTextLengthMessage, 0, 0);

                        this.endPosition = iSize;
                        iMoved = 1;
                    }
                    break;
            }

            // For example, if the start is moved to 20 while the end is 12, the end is raised to
            // 20, giving an empty range at the new start.
            if (this.endPosition < this.startPosition)
            {
                if (endpoint == TextPatternRangeEndpoint.Start)
                    this.endPosition = Math.Max(this.endPosition, this.startPosition);
                else
                    this.startPosition = Math.Min(this.startPosition, this.endPosition);
            }

            return iMoved;
        }

        /// <summary>
        /// Sets one endpoint to the chosen endpoint of another range on the same control, and
        /// pushes the other endpoint along if needed so the range stays non-inverted.
        /// </summary>
        void ITextRangeProvider.MoveEndpointByRange(TextPatternRangeEndpoint endpoint, ITextRangeProvider targetRange, TextPatternRangeEndpoint targetEndpoint)
        {
            TextRangeProvider target = GetTextRange(targetRange);
            int value = targetEndpoint == TextPatternRangeEndpoint.Start ? target.startPosition : target.endPosition;

            if (endpoint == TextPatternRangeEndpoint.Start)
            {
                this.startPosition = value;
                this.endPosition = Math.Max(this.endPosition, this.startPosition);
            }
            else
            {
                this.endPosition = value;
                this.startPosition = Math.Min(this.startPosition, this.endPosition);
            }
        }

        /// <summary>
        /// Reports a UI Automation text attribute for the range. A query selection is set over the
        /// range, the control's Selection is read, and the query selection is reset in finally, so
        /// the reset runs even when a property read throws. Where the range holds more than one
        /// value, MixedAttributeValue is returned.
        /// </summary>
        object ITextRangeProvider.GetAttributeValue(int attribute)
        {
            if (!this.obteZo.Core.CheckAccess()) { throw new InvalidOperationException(); }

            object oAttrVal = null;

            this.obteZo.Core.SetQuerySelection(this.textPart, this.startPosition, this.endPosition - this.startPosition);

            try
            {
                NorvoZo.Selection selection = this.obteZo.Selection;

                if (TextPatternIdentifiers.BackgroundColorAttribute.Id == attribute)
                {
                    oAttrVal = selection.IsCommonValueSelected(TextBackColorAttribute) ?
                                (object)NativeRectHelper.ToColorRef(selection.TextBackColor) :
                                TextPatternIdentifiers.MixedAttributeValue;
                }

                else if (TextPatternIdentifiers.CultureAttribute.Id == attribute)
                {
                    oAttrVal = selection.IsCommonValueSelected(CultureAttribute) ?
                                (object)selection.Culture.LCID :
                                TextPatternIdentifiers.MixedAttributeValue;
                }

                else if (TextPatternIdentifiers.FontNameAttribute.Id == attribute)
                {
                    oAttrVal = selection.IsCommonValueSelected(FontNameAttribute) ?
                                selection.FontName :
                                TextPatternIdentifiers.MixedAttributeValue;
                }

                else if (TextPatternIdentifiers.FontSizeAttribute.Id == attribute)
                {
                    // The stored size is divided by 20. For example, 240 is reported as 12.0.
                    oAttrVal = selection.IsCommonValueSelected(FontSizeAttribute) ?
                                (double)(selection.FontSize / 20.0) :
                                TextPatternIdentifiers.MixedAttributeValue;
                }

                else if (TextPatternIdentifiers.FontWeightAttribute.Id == attribute)
                {
                    // Bold maps to weight 700 and anything else to 400.
                    oAttrVal = selection.IsCommonValueSelected(BoldAttribute) ?
                                (int)(selection.Bold ? 700 : 400) :
                                TextPatternIdentifiers.MixedAttributeValue;
                }

                else if (TextPatternIdentifiers.ForegroundColorAttribute.Id == attribute)
                {
                    oAttrVal = selection.IsCommonValueSelected(ForeColorAttribute) ?
                                (object)NativeRectHelper.ToColorRef(selection.ForeColor) :
                                TextPatternIdentifiers.MixedAttributeValue;
                }

                else if (TextPatternIdentifiers.HorizontalTextAlignmentAttribute.Id == attribute)
                {

                    NorvoZo.HorizontalAlignment sAlignment = selection.ParagraphFormat.Alignment;

                    // Center maps to 1, right to 2 and left to 0; any other alignment is reported
                    // as 3.
                    oAttrVal = selection.IsCommonValueSelected(AlignmentAttribute) ?
                               (int)(sAlignment == CenterAlignment ? 1 :
                                     sAlignment == RightAlignment ? 2 :
                                     sAlignment == LeftAlignment ? 0 : 3) :
                               TextPatternIdentifiers.MixedAttributeValue;
                }

                else if (TextPatternIdentifiers.IndentationFirstLineAttribute.Id == attribute ||
                    TextPatternIdentifiers.IndentationLeadingAttribute.Id == attribute ||
                    TextPatternIdentifiers.IndentationTrailingAttribute.Id == attribute)
                {
                    // Indents are read by message for the current selection. Element 2 holds the
                    // first-line indent, element 0 the leading indent and element 1 the trailing
                    // indent. A value of 32768 is reported as mixed, and any other value is
                    // divided by 20.
                    int[] info = new int[5];
                    int value = 0;

                    this.obteZo.Core.SendMessage(this.textPart, GetIndentsMessage, 0, info);

                    value = TextPatternIdentifiers.IndentationFirstLineAttribute.Id == attribute ? info[2] :
                            TextPatternIdentifiers.IndentationLeadingAttribute.Id == attribute ? info[0] : info[1];

                    oAttrVal = value == 32768 ? TextPatternIdentifiers.MixedAttributeValue : (double)(value / 20.0);
                }

                else if (TextPatternIdentifiers.IsItalicAttribute.Id == attribute)
                {
                    oAttrVal = selection.IsCommonValueSelected(ItalicAttribute) ?
                                (object)selection.Italic :
                                TextPatternIdentifiers.MixedAttributeValue;
                }

                else if (TextPatternIdentifiers.IsReadOnlyAttribute.Id == attribute)
                {
                    // The read-only answer comes from document-wide permissions, so it is the same
                    // for every range.
                    int ePerms = this.obteZo.Core.SendMessage(NativeMessage.GetDocumentPermissions, 2, 0);

                    bool bReadonly = (ePerms & ReadOnlyPermission) == 0 ? false : true;
                    oAttrVal = bReadonly;
                }

                else if (TextPatternIdentifiers.IsSubscriptAttribute.Id == attribute)
                {
                    // A negative baseline counts as subscript and a positive baseline as
                    // superscript, so a baseline of zero reports false for both.
                    bool bSubscript = selection.Baseline < 0;
                    oAttrVal = selection.IsCommonValueSelected(BaselineAttribute) ?
                                (object)bSubscript :
                                TextPatternIdentifiers.MixedAttributeValue;
                }

                else if (TextPatternIdentifiers.IsSuperscriptAttribute.Id == attribute)
                {
                    bool bSuperscript = selection.Baseline > 0;
                    oAttrVal = selection.IsCommonValueSelected(BaselineAttribute) ?
                                (object)bSuperscript :
                                TextPatternIdentifiers.MixedAttributeValue;
                }

                else if (TextPatternIdentifiers.MarginBottomAttribute.Id == attribute ||
                    TextPatternIdentifiers.MarginLeadingAttribute.Id == attribute ||
                    TextPatternIdentifiers.MarginTopAttribute.Id == attribute ||
                    TextPatternIdentifiers.MarginTrailingAttribute.Id == attribute)
                {
                    int iValue = 0;

                    // Margins are read only for the main text part. Other parts keep iValue at 0
                    // and report 0.0, and a margin of -1 is reported as mixed.
                    if (this.textPart == MainTextPart)
                    {
                        NativeRectHelper.NativeRect rect = default(NativeRectHelper.NativeRect);
                        this.obteZo.Core.SendMessage(this.textPart, NativeMessage.GetMargins,
                                ushort.MaxValue, ref rect);

                        iValue = TextPatternIdentifiers.MarginBottomAttribute.Id == attribute ? rect.Bottom :
                                TextPatternIdentifiers.MarginLeadingAttribute.Id == attribute ? rect.Left :
                                TextPatternIdentifiers.MarginTopAttribute.Id == attribute ? rect.Top :
                                rect.Right;
                    }

                    oAttrVal = iValue != -1 ? (double)(iValue / 20.0) : TextPatternIdentifiers.MixedAttributeValue;
                }

                else if (TextPatternIdentifiers.StrikethroughStyleAttribute.Id == attribute)
                {
                    oAttrVal = selection.IsCommonValueSelected(StrikeoutAttribute) ?
                                (selection.Strikeout ? 1 : 0) :
                                TextPatternIdentifiers.MixedAttributeValue;
                }

                else if (TextPatternIdentifiers.TabsAttribute.Id == attribute)
                {
                    // Each tab position is divided by 20. For example, [720, 1440] becomes [36.0,
                    // 72.0].
                    if (selection.IsCommonValueSelected(TabsAttribute))
                    {
                        int[] lPos = selection.ParagraphFormat.TabPositions;
                        double[] fPos = new double[lPos.Length];

                        for (int i = 0; i < lPos.Length; i++)
                            fPos[i] = lPos[i] / 20.0;

                        oAttrVal = fPos;
                    }
                    else
                    {
                        oAttrVal = TextPatternIdentifiers.MixedAttributeValue;
                    }
                }

                else if (TextPatternIdentifiers.TextFlowDirectionsAttribute.Id == attribute)
                {
                    // Left-to-right maps to 0 and any other direction to 1.
                    oAttrVal = selection.IsCommonValueSelected(DirectionAttribute) ?
                                (int)(selection.ParagraphFormat.Direction == LeftToRightDirection ? 0 : 1) :
                                TextPatternIdentifiers.MixedAttributeValue;
                }

                else if (TextPatternIdentifiers.UnderlineStyleAttribute.Id == attribute)
                {
                    NorvoZo.FontUnderlineStyle eUnderline = selection.Underline;

                    // The four known underline styles map to 0 through 3 in declaration order, and
                    // any other style maps to -1.
                    oAttrVal = selection.IsCommonValueSelected(UnderlineAttribute) ?
                                (int)(eUnderline == UnderlineNone ? 0 :
                                      eUnderline == UnderlineSingle ? 1 :
                                      eUnderline == UnderlineWordsOnly ? 2 :
                                      eUnderline == UnderlineDouble ? 3 : -1) :
                                TextPatternIdentifiers.MixedAttributeValue;
                }
                else if (attribute == 40033)
                {
                    // This attribute id is answered with the selection's formatting style.
                    oAttrVal = selection.IsCommonValueSelected(FormattingStyleAttribute) ?
                               selection.FormattingStyle :
                               TextPatternIdentifiers.MixedAttributeValue;

                }

                else
                {
                    // Attributes not handled above are reported as NotSupported rather than null.
                    oAttrVal = AutomationElementIdentifiers.NotSupported;
                }
            }

            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.obteZo.Core.ResetQuerySelection(this.textPart);
            }

            return oAttrVal;
        }

        ITextRangeProvider ITextRangeProvider.FindAttribute(int attribute, object value, bool backward)
        {
            return null;
        }

        ITextRangeProvider ITextRangeProvider.FindText(string text, bool backward, bool ignoreCase)
        {
            return null;
        }

        void ITextRangeProvider.AddToSelection()
        {
            throw new InvalidOperationException();
        }

        void ITextRangeProvider.RemoveFromSelection()
        {
            throw new InvalidOperationException();
        }

        IRawElementProviderSimple[] ITextRangeProvider.GetChildren()
        {
            return null;
        }

        /// <summary>
        /// Accepts a range only if it is a TextRangeProvider, its Core is accessible from the
        /// calling thread, and it belongs to the same control handle; otherwise it throws
        /// ArgumentException. All range-to-range operations go through this check.
        /// </summary>
        private TextRangeProvider GetTextRange(ITextRangeProvider range)
        {
            TextRangeProvider tRange = range as TextRangeProvider;

            if ((tRange == null) ||
                !tRange.obteZo.Core.CheckAccess() ||
                (tRange.obteZo.Core.GetHandle() != this.obteZo.Core.GetHandle()))
            {
                throw new System.ArgumentException();
            }

            return tRange;
        }

        /// <summary>
        /// Rewrites the offsets to cover the unit containing the start and returns a unit number.
        /// It returns the one-based number for Line, Paragraph and Page, startPosition + 1 for
        /// Character, and 1 for Format and Document. It returns 0 for Word, and for cases where the
        /// range is left unchanged; Move treats 0 as having no unit to move from.
        /// </summary>
        private int ExpandToUnit(TextUnit unit)
        {
            int iCurrentTextUnitNumber = 0;

            switch (unit)
            {
                case TextUnit.Character:

                    int iPos = this.obteZo.Core.SendMessage(this.textPart, GetTextLengthMessage, 0, 0);

                    // A start at or past the text length leaves the range unchanged and returns 0.
                    // Otherwise the range becomes the single character at the start.
                    if (this.startPosition < iPos)
                    {
                        this.endPosition = this.startPosition + 1;
                        iCurrentTextUnitNumber = this.startPosition + 1;
                    }
                    break;
                case TextUnit.Word:

                    // Asks for the bounds of the word at the start offset and adopts them as the
                    // new range.
                    int[] iWord = new int[3];
                    iWord[0] = this.startPosition;

                    this.obteZo.Core.SendMessage(this.textPart, GetWordBoundsMessage, 3, iWord);

                    this.startPosition = iWord[1];
                    this.endPosition = iWord[2];
                    break;
                case TextUnit.Line:

                    NorvoZo.LineCollection lines = new NorvoZo.LineCollection(this.obteZo.Core, this.textPart);
                    NorvoZo.Line line = lines.GetItem(this.startPosition);

                    // For example, a line with Start 11 and Length 5 becomes offsets 10 to 15.
                    this.startPosition = line.Start - 1;
                    this.endPosition = line.Start + line.Length - 1;
                    iCurrentTextUnitNumber = line.Number;
                    break;
                case TextUnit.Paragraph:

                    NorvoZo.ParagraphCollection paragraphs = new NorvoZo.ParagraphCollection(this.obteZo.Core, this.textPart);
                    NorvoZo.Paragraph paragraph = paragraphs.GetItem(this.startPosition);

                    this.startPosition = paragraph.Start - 1;
                    this.endPosition = paragraph.Start + paragraph.Length - 1;
                    iCurrentTextUnitNumber = paragraph.Number;
                    break;

                case TextUnit.Page:
                    {
                        // Page expansion applies only to the main text part; for other parts the
                        // range is unchanged and 0 is returned.
                        if (this.textPart != MainTextPart)
                            break;

                        NorvoZo.PageCollection pages = new NorvoZo.PageCollection(this.obteZo.Core);
                        NorvoZo.Page page = pages.GetItem(this.startPosition);

                        this.startPosition = page.Start - 1;
                        this.endPosition = page.Start + page.Length - 1;
                        iCurrentTextUnitNumber = page.Number;
                    } break;

                case TextUnit.Format:
                case TextUnit.Document:

                    // Format and Document both expand to the whole text part, from 0 to its
                    // length.
                    int iSize = this.obteZo.Core.SendMessage(this.textPart, GetTextLengthMessage, 0, 0);

                    this.startPosition = 0;
                    this.endPosition = iSize;
                    iCurrentTextUnitNumber = 1;

                    break;
            }

            return iCurrentTextUnitNumber;
        }
    }
}
