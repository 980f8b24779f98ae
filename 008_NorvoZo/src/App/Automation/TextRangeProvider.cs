/*
 * Exposes one span of the ObteZo control's text to UI Automation clients as an ITextRangeProvider,
 * holding the span only as two offsets into a single TextPart. Text, attributes and on-screen
 * rectangles are read through calls on the control's ajw member. Navigation by character, word,
 * line, paragraph, page or the whole part works by rewriting the two offsets, with ExpandToUnit
 * shared by ExpandToEnclosingUnit and Move. Line, paragraph, page and character collections are
 * built fresh inside each call, and their Start values and indexes are one greater than the
 * offsets kept here, so the code adds or subtracts one when it crosses between them. Ranges passed
 * in by clients are accepted only after CheckRange has validated them.
 */
using System;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Peers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Text;
using NorvoZo.WPF;
using NorvoZo;
using System.Collections.Generic;
using System.Drawing;

namespace App.Automation
{
    // UIAutomation
    internal partial class TextRangeProvider : ITextRangeProvider
    {
        /// <summary>
        /// Control that every text, layout, selection and attribute call goes through, via its ajw
        /// member; also used for the device-to-WPF and screen point conversions.
        /// </summary>
        private NorvoZo.WPF.ObteZo obteZo;
        /// <summary>
        /// Zero-based span within textPart. Length is taken as end minus start, so equal offsets
        /// form an empty range. Move and ExpandToUnit rewrite both offsets, while the MoveEndpoint
        /// methods re-clamp so that start never ends up above end.
        /// </summary>
        private int startOffset, endOffset;
        /// <summary>
        /// Part of the control's text that the offsets index. Page navigation, margin attributes
        /// and ScrollIntoView act only when this is TextPart.Body.
        /// </summary>
        private TextPart textPart;
        /// <summary>
        /// Peer handed back by GetEnclosingElement; nothing else in this class reads it.
        /// </summary>
        private UIElementAutomationPeer automationPeer;

        #region internal TextRangeProvider

        /// <summary>
        /// Stores the arguments without checking them, so callers must pass a start not above end
        /// that lies within the part. Clone builds its copy through this constructor.
        /// </summary>
        internal TextRangeProvider(NorvoZo.WPF.ObteZo control, int start, int end, UIElementAutomationPeer peer, TextPart part)
        {
            obteZo = control;
            automationPeer = peer;
            textPart = part;
            this.startOffset = start;
            this.endOffset = end;
        }

        #endregion

        #region ITextRangeProvider

        /// <summary>
        /// Returns the plain text of the span, truncated to maxLength, and refuses with
        /// InvalidOperationException when ajw.ᜀ() yields null, the same guard that Select and
        /// GetAttributeValue use.
        /// </summary>
        string ITextRangeProvider.GetText(int maxLength)
        {
            if (obteZo.ajw.ᜀ() == null)
            {
                throw new InvalidOperationException();
            }

            string sText = "";

            // An empty or inverted range skips every control call and returns an empty string,
            // which then passes the length check unchanged.
            if (this.endOffset > this.startOffset)
            {
                // load text
                NorvoZo.SaveSettings saveSettings = new NorvoZo.SaveSettings();
                saveSettings.TextPart = textPart;

                // The save runs between a call to ajw.ᜂ given the part, start and length and a
                // matching call given only the part. Keep the two calls paired, with no early
                // return between them.
                obteZo.ajw.ᜂ(textPart, this.startOffset, this.endOffset - this.startOffset);
                // Because TextPart is set on the settings, the save writes the requested part of
                // the text into sText as plain text.
                saveSettings.ᜀ(out sText, StringStreamType.PlainText, obteZo.ajw, (global::ᜀ.TextEncoding)64);
                obteZo.ajw.ᜂ(textPart);
            }

            // A maxLength of -1 means no limit; otherwise the text is cut, e.g. "Hello" with
            // maxLength 3 gives "Hel".
            if (sText.Length > maxLength && maxLength != -1)
            {
                return sText.Substring(0, maxLength);
            }

            return sText;
        }

        /// <summary>
        /// Passes the span to ajw.ᜀ as a start and a length (end minus start), so an empty range is
        /// sent with length zero.
        /// </summary>
        void ITextRangeProvider.Select()
        {
            if (obteZo.ajw.ᜀ() == null)
            {
                throw new InvalidOperationException();
            }

            obteZo.ajw.ᜀ(textPart, this.startOffset, this.endOffset - this.startOffset);
        }

        /// <summary>
        /// Builds one screen rectangle per visible line of the span and returns them flattened as
        /// x, y, width, height quadruples.
        /// </summary>
        double[] ITextRangeProvider.GetBoundingRectangles()
        {
            // The result stays an empty array when the range is empty or when every line rectangle
            // falls outside the clip area.
            double[] result = new double[0];

            if (this.endOffset > this.startOffset)
            {
                // get first line
                LineCollection lines = new LineCollection(obteZo.ajw, textPart);
                TextCharCollection chars = new TextCharCollection(obteZo.ajw, textPart);
                // GetItem takes zero-based offsets and returns the lines containing the range's
                // two ends; a missing line aborts the call with InvalidOperationException.
                Line firstLine = lines.GetItem(this.startOffset);
                Line lastLine = lines.GetItem(this.endOffset);

                if (firstLine == null || lastLine == null)
                {
                    throw new InvalidOperationException();
                }

                int iStart = firstLine.Number;
                int iEnd = lastLine.Number;

                if (iEnd > iStart && this.endOffset == lastLine.Start -1)
                {
                    iEnd--;
                }

                int iCount = iEnd - iStart + 1;

                List<double> rectangles = new List<double>();

                // rc is the clip rectangle that each line rectangle is intersected with further
                // down; it comes from the static ᜀ call given ajw.ᜀ().
                global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect oRect = new global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect();
                global::ᜀ.__nb6eea3cacf391cd8c663cef7.ᜀ(obteZo.ajw.ᜀ(), ref oRect);

                Rectangle rc = oRect.ᜀ();

                for (int i = 0; i < iCount; i++)
                {
                    // Lines are indexed by their one-based Number, which is why the loop adds i to
                    // iStart rather than starting from zero.
                    Line current_line = lines[iStart + i];
                    global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect oTRect = new global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect(current_line.TextBounds);

                    // convert to points
                    obteZo.ajw.ᜀ(textPart, (global::ᜀ.SelectionAction)1990, global::ᜀ.__nb6eea3cacf391cd8c663cef7.ᜀ(2, 6), ref oTRect);
                    Rectangle rm = oTRect.ᜀ();

                    // When the range starts after the first line's beginning, the left edge moves
                    // to the start character and the right edge stays put. Example: the line spans
                    // X 100 to 400, and the character at chars[startOffset + 1], the first one
                    // inside the range, lies at X 160. The rectangle becomes X 160 with width 240.
                    if (i == 0 && this.startOffset > current_line.Start - 1)
                    {
                        global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect startRect = new global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect(chars[this.startOffset + 1].Bounds);

                        // convert to points
                        obteZo.ajw.ᜀ(textPart, (global::ᜀ.SelectionAction)1990, global::ᜀ.__nb6eea3cacf391cd8c663cef7.ᜀ(2, 6), ref startRect);

                        rm.Width = rm.Right - startRect.ᜀ().X;
                        rm.X = startRect.ᜀ().X;
                    }

                    // Only the final measured line has its right edge trimmed to the range end;
                    // lines in between keep their full text bounds.
                    if (i == iCount - 1)
                    {
                        int iLength = current_line.Length;
                        int iLastChar = current_line.Start + iLength - 1;

                        // Every line except the last in the collection gets one more position
                        // subtracted. Example: Start 41 and Length 10 give iLastChar 50, or 49
                        // when further lines follow.
                        if (iStart + i < lines.Count)
                        {
                            iLastChar--;
                        }

                        // Trimming happens only when the line has more than one position and the
                        // range stops before iLastChar; otherwise the full line width is kept.
                        if (iLength > 1 && this.endOffset < iLastChar)
                        {
                            // chars is indexed one above offsets, so chars[endOffset] is the final
                            // character inside the range.
                            global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect iRect = new global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect(chars[this.endOffset].Bounds);

                            // convert to points
                            obteZo.ajw.ᜀ(textPart, (global::ᜀ.SelectionAction)1990, global::ᜀ.__nb6eea3cacf391cd8c663cef7.ᜀ(2, 6), ref iRect);

                            // The width is set so that the rectangle ends at the ᜂ field of the
                            // converted end-character rectangle, while the left edge stays where
                            // it was.
                            rm.Width = iRect.ᜂ - rm.Left;
                        }
                    }

                    // client area
                    rm.Intersect(rc);

                    // Lines clipped away completely add nothing, so the array can hold fewer
                    // quadruples than iCount.
                    if (!rm.IsEmpty)
                    {
                        // convert current line rectangle into screen coordinates
                        System.Windows.Point rectangleTopLeft = PointConversion.DeviceToWpfPoint(obteZo, new global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativePoint(rm.X, rm.Y));
                        // Only the top-left corner goes through DeviceToWpfPoint and
                        // PointToScreen; the width and height are appended as they stand in rm.
                        rectangleTopLeft = obteZo.PointToScreen(rectangleTopLeft);

                        rectangles.Add(rectangleTopLeft.X);
                        rectangles.Add(rectangleTopLeft.Y);
                        rectangles.Add(rm.Width);
                        rectangles.Add(rm.Height);
                    }
                }

                // return value
                if (rectangles.Count > 0)
                {
                    // ToArray runs only when at least one rectangle survived; otherwise the empty
                    // array created at the top is returned.
                    result = rectangles.ToArray();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the provider of the owning peer when it is an ObteZoAutomationPeer or a
        /// TextPartAutomationPeer, and null for any other peer type or a null peer.
        /// </summary>
        IRawElementProviderSimple ITextRangeProvider.GetEnclosingElement()
        {
            if (automationPeer is ObteZoAutomationPeer)
            {
                return ((ObteZoAutomationPeer)automationPeer).ToProvider();
            }
            else
            {
                if (automationPeer is TextPartAutomationPeer)
                {
                    return ((TextPartAutomationPeer)automationPeer).ToProvider();
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Does anything only for the Body part; ranges in other parts return without scrolling.
        /// </summary>
        void ITextRangeProvider.ScrollIntoView(bool alignToTop)
        {
            if (textPart == TextPart.Body)
            {
                TextCharCollection chars = new TextCharCollection(obteZo.ajw, textPart);

                if (alignToTop)
                {
                    // With alignToTop, the first character of the range (chars[startOffset + 1])
                    // is used, and its top edge is passed to ajw.ᜀ along with action 1173 and 2.
                    TextChar firstChar = chars[this.startOffset + 1];

                    if (firstChar != null)
                    {
                        Rectangle bounds = firstChar.Bounds;
                        obteZo.ajw.ᜀ((global::ᜀ.SelectionAction)1173, 2, bounds.Top);
                    }
                }
                else
                {
                    // Without alignToTop, the last character inside the range is used. A null
                    // character in either branch skips scrolling silently.
                    TextChar lastChar = chars[this.endOffset];

                    if (lastChar != null)
                    {
                        global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect oRect = new global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect();
                        global::ᜀ.__nb6eea3cacf391cd8c663cef7.ᜀ(obteZo.ajw.ᜀ(), ref oRect);

                        // convert to points
                        obteZo.ajw.ᜀ(textPart, (global::ᜀ.SelectionAction)1990, global::ᜀ.__nb6eea3cacf391cd8c663cef7.ᜀ(2, 1), ref oRect);

                        Rectangle rc = lastChar.Bounds;
                        // The value passed is the last character's bottom minus the difference
                        // between the ᜃ and ᜁ fields of the rectangle built and converted just
                        // above. That conversion is given ᜀ(2, 1) rather than the ᜀ(2, 6) used in
                        // GetBoundingRectangles.
                        obteZo.ajw.ᜀ((global::ᜀ.SelectionAction)1173, 2, rc.Bottom - (oRect.ᜃ - oRect.ᜁ));
                    }
                }
            }

            return;
        }

        /// <summary>
        /// The copy shares the control, peer and part, but its offsets are separate ints, so moving
        /// the clone leaves this range unchanged.
        /// </summary>
        ITextRangeProvider ITextRangeProvider.Clone()
        {
            return new TextRangeProvider(obteZo, this.startOffset, this.endOffset, automationPeer, textPart);
        }

        /// <summary>
        /// Two ranges are equal when both offsets match; CheckRange first rejects any range that is
        /// not a TextRangeProvider or that fails its ajw check.
        /// </summary>
        bool ITextRangeProvider.Compare(ITextRangeProvider range)
        {
            TextRangeProvider other = this.CheckRange(range);
            return (this.startOffset == other.startOffset && this.endOffset == other.endOffset);
        }

        /// <summary>
        /// Picks the chosen endpoint of each range and returns 1, -1 or 0 as this position is
        /// after, before or at the target's. Example: this start 10 against the target end 8 gives
        /// 1.
        /// </summary>
        int ITextRangeProvider.CompareEndpoints(TextPatternRangeEndpoint endpoint, ITextRangeProvider targetRange, TextPatternRangeEndpoint targetEndpoint)
        {
            TextRangeProvider target = this.CheckRange(targetRange);

            int position = this.startOffset;

            if (endpoint == TextPatternRangeEndpoint.End)
            {
                position = this.endOffset;
            }

            int targetPosition = target.startOffset;

            if (targetEndpoint == TextPatternRangeEndpoint.End)
            {
                targetPosition = target.endOffset;
            }

            if (position != targetPosition)
            {
                if (position > targetPosition)
                {
                    return 1;
                }

                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Discards the element number that ExpandToUnit returns, since this interface method
        /// returns nothing.
        /// </summary>
        void ITextRangeProvider.ExpandToEnclosingUnit(TextUnit unit)
        {
            this.ExpandToUnit(unit);
        }

        /// <summary>
        /// Expands the range to the unit containing its start, then shifts it by up to count units
        /// and returns the number actually moved, with a sign. A count of zero leaves just the
        /// expansion.
        /// </summary>
        int ITextRangeProvider.Move(TextUnit unit, int count)
        {
            int result = 0;
            // i is the one-based line, paragraph or page number from ExpandToUnit, or zero when no
            // expansion applied; the Character and Word cases do not use it.
            int i = this.ExpandToUnit(unit);

            switch (unit)
            {
                case TextUnit.Character:
                    if (count < 0)
                    {
                        // A backward move is clamped at offset 0. Example: start 3, end 4 and
                        // count -5 give result -3, leaving the range at 0 to 1.
                        result = -Math.Min(this.startOffset, -count);
                    }
                    if (count > 0)
                    {
                        // A forward move is clamped so that the end does not pass the bound
                        // returned by ajw.ᜀ with code 1136. Example: a bound of 100, end 98 and
                        // count 5 give result 2.
                        result = Math.Min(obteZo.ajw.ᜀ(textPart, 1136, 0, 0) - this.endOffset, count);
                    }

                    this.startOffset += result;
                    this.endOffset += result;
                    break;

                case TextUnit.Word:
                    if (count < 0)
                    {
                        int[] wordInfo = new int[3];
                        int j = count;

                        // Each step probes the position just before the current start, so the
                        // range lands on the preceding word. The loop stops early at offset 0.
                        while (this.startOffset > 0 && j < 0)
                        {
                            wordInfo[0] = this.startOffset - 1;

                            obteZo.ajw.ᜀ(textPart, 1989, 3, wordInfo);
                            this.startOffset = wordInfo[1];
                            this.endOffset = wordInfo[2];
                            j++;
                        }

                        // j counts up from count, so the result is the number of steps actually
                        // taken. Example: count -3 stopping after two steps leaves j at -1 and
                        // returns -2.
                        result = count - j;
                    }

                    // Forward steps probe at the current end, so each one lands on the word
                    // beginning there. The loop stops once the end reaches the bound from the 1136
                    // query.
                    if (count > 0)
                    {
                        int l = obteZo.ajw.ᜀ(textPart, 1136, 0, 0);
                        int[] wordInfo = new int[3];
                        int n = count;

                        while (this.endOffset < l && n > 0)
                        {
                            wordInfo[0] = this.endOffset;

                            obteZo.ajw.ᜀ(textPart, 1989, 3, wordInfo);
                            this.startOffset = wordInfo[1];
                            this.endOffset = wordInfo[2];
                            n--;
                        }

                        result = count - n;
                    }

                    break;

                case TextUnit.Line:
                    // Zero from ExpandToUnit means no line was found, so nothing moves and 0 is
                    // returned.
                    if (i != 0)
                    {
                        LineCollection lines = new LineCollection(obteZo.ajw, textPart);

                        if (lines != null)
                        {
                            if (count < 0)
                            {
                                result = -Math.Min(i - 1, -count);
                            }

                            if (count > 0)
                            {
                                result = Math.Min(lines.Count - i, count);
                            }

                            if (result != 0)
                            {
                                // The range is replaced by the whole target line, converted back
                                // from its one-based Start to zero-based offsets.
                                Line line = lines[i + result];

                                if (line != null)
                                {
                                    this.startOffset = line.Start - 1;
                                    this.endOffset = line.Start + line.Length - 1;
                                }
                            }
                        }
                    }
                    break;

                case TextUnit.Paragraph:
                    if (i != 0)
                    {
                        ParagraphCollection paragraphs = new ParagraphCollection(obteZo.ajw, textPart);

                        if (paragraphs != null)
                        {
                            if (count < 0)
                            {
                                result = -Math.Min(i - 1, -count);
                            }

                            if (count > 0)
                            {
                                result = Math.Min(paragraphs.Count - i, count);
                            }

                            if (result != 0)
                            {
                                Paragraph paragraph = paragraphs[i + result];

                                if (paragraph != null)
                                {
                                    this.startOffset = paragraph.Start - 1;
                                    this.endOffset = paragraph.Start + paragraph.Length - 1;
                                }
                            }
                        }
                    }
                    break;

                case TextUnit.Page:
                    // Pages are only counted for the Body part; in any other part ExpandToUnit
                    // also returns 0, so the range does not move.
                    if (i != 0 && textPart == TextPart.Body)
                    {
                        PageCollection pages = new PageCollection(obteZo.ajw);

                        if (pages != null)
                        {
                            if (count < 0)
                            {
                                result = -Math.Min(i - 1, -count);
                            }

                            if (count > 0)
                            {
                                result = Math.Min(pages.Count - i, count);
                            }

                            if (result != 0)
                            {
                                Page page = pages[i + result];

                                if (page != null)
                                {
                                    this.startOffset = page.Start - 1;
                                    this.endOffset = page.Start + page.Length - 1;
                                }
                            }
                        }
                    }
                    break;

                // ExpandToUnit has already widened the range to the whole part, so Document moves
                // nothing and returns 0. Format has no case here and ends the same way.
                case TextUnit.Document:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Moves just one endpoint by up to count units, then re-clamps the other endpoint so that
        /// start stays at or below end, and returns the signed number of units moved.
        /// </summary>
        int ITextRangeProvider.MoveEndpointByUnit(TextPatternRangeEndpoint endpoint, TextUnit unit, int count)
        {
            int moved = 0;

            // The endpoint being moved is copied into iRefPoint so that the Word case can step it
            // without touching the offsets until the loop ends.
            int iRefPoint = this.startOffset;

            if (endpoint == TextPatternRangeEndpoint.End)
            {
                iRefPoint = this.endOffset;
            }

            switch (unit)
            {
                case TextUnit.Character:
                    if (count < 0)
                    {
                        // Clamped at 0 and at the 1136 bound, the same way as in Move. Example:
                        // end 98, bound 100 and count 5 move the end by 2, to 100.
                        moved = -Math.Min(iRefPoint, -count);
                    }

                    if (count > 0)
                    {
                        moved = Math.Min(obteZo.ajw.ᜀ(textPart, 1136, 0, 0) - iRefPoint, count);
                    }

                    if (moved != 0)
                    {
                        if (endpoint == TextPatternRangeEndpoint.Start)
                        {
                            this.startOffset = this.startOffset += moved;
                        }

                        if (endpoint == TextPatternRangeEndpoint.End)
                        {
                            this.endOffset = this.endOffset += moved;
                        }
                    }

                    break;

                case TextUnit.Word:
                    if (count < 0)
                    {
                        int[] wordInfo = new int[3];
                        int remaining = count;

                        // Each backward step probes one position before iRefPoint and moves it to
                        // the word start reported in wordInfo[1]; the loop stops at offset 0.
                        while (iRefPoint > 0 && remaining < 0)
                        {
                            wordInfo[0] = iRefPoint - 1;

                            obteZo.ajw.ᜀ(textPart, 1989, 3, wordInfo);
                            iRefPoint = wordInfo[1];
                            remaining++;
                        }

                        if (endpoint == TextPatternRangeEndpoint.Start)
                        {
                            this.startOffset = iRefPoint;
                        }
                        else
                        {
                            if (endpoint == TextPatternRangeEndpoint.End)
                            {
                                this.endOffset = iRefPoint;
                            }
                        }

                        moved = count - remaining;
                    }
                    else
                    {
                        if (count > 0)
                        {
                            int textLength = obteZo.ajw.ᜀ(textPart, 1136, 0, 0);
                            int[] wordInfo = new int[3];
                            int remaining = count;

                            while (iRefPoint < textLength && remaining > 0)
                            {
                                wordInfo[0] = iRefPoint;

                                obteZo.ajw.ᜀ(textPart, 1989, 3, wordInfo);
                                // Forward steps move iRefPoint to the word end in wordInfo[2], so
                                // each step lands after the next word.
                                iRefPoint = wordInfo[2];
                                remaining--;
                            }

                            if (endpoint == TextPatternRangeEndpoint.Start)
                            {
                                this.startOffset = iRefPoint;
                            }
                            else
                            {
                                if (endpoint == TextPatternRangeEndpoint.End)
                                {
                                    this.endOffset = iRefPoint;
                                }
                            }

                            moved = count - remaining;
                        }
                    }
                    break;

                case TextUnit.Line:
                    LineCollection lines = new LineCollection(obteZo.ajw, textPart);

                    if (lines != null)
                    {
                        int lineNumber = lines.GetItem(iRefPoint).Number;

                        if (count < 0)
                        {
                            moved = -Math.Min(lineNumber - 1, -count);
                        }

                        if (count > 0)
                        {
                            moved = Math.Min(lines.Count - lineNumber, count);
                        }

                        if (moved != 0)
                        {
                            Line line = lines[lineNumber + moved];
                            if (line != null)
                            {
                                if (endpoint == TextPatternRangeEndpoint.Start)
                                {
                                    this.startOffset = line.Start - 1;
                                }
                                if (endpoint == TextPatternRangeEndpoint.End)
                                {
                                    this.endOffset = line.Start - 1;
                                }
                            }
                        }
                    }
                    break;

                case TextUnit.Paragraph:
                    ParagraphCollection paragraphs = new ParagraphCollection(obteZo.ajw, textPart);

                    if (paragraphs != null)
                    {
                        int paragraphNumber = paragraphs.GetItem(iRefPoint).Number;

                        if (count < 0)
                        {
                            moved = -Math.Min(paragraphNumber - 1, -count);
                        }

                        if (count > 0)
                        {
                            moved = Math.Min(paragraphs.Count - paragraphNumber, count);
                        }

                        if (moved != 0)
                        {
                            Paragraph paragraph = paragraphs[paragraphNumber + moved];
                            if (paragraph != null)
                            {
                                if (endpoint == TextPatternRangeEndpoint.Start)
                                {
                                    this.startOffset = paragraph.Start - 1;
                                }
                                if (endpoint == TextPatternRangeEndpoint.End)
                                {
                                    this.endOffset = paragraph.Start - 1;
                                }
                            }
                        }
                    }
                    break;

                case TextUnit.Page:
                    if (textPart == TextPart.Body)
                    {
                        PageCollection pages = new PageCollection(obteZo.ajw);

                        if (pages != null)
                        {
                            int pageNumber = pages.GetItem(iRefPoint).Number;

                            if (count < 0)
                            {
                                moved = -Math.Min(pageNumber - 1, -count);
                            }

                            if (count > 0)
                            {
                                moved = Math.Min(pages.Count - pageNumber, count);
                            }

                            if (moved != 0)
                            {
                                Page page = pages[pageNumber + moved];
                                if (page != null)
                                {
                                    if (endpoint == TextPatternRangeEndpoint.Start)
                                    {
                                        this.startOffset = page.Start - 1;
                                    }
                                    if (endpoint == TextPatternRangeEndpoint.End)
                                    {
                                        this.endOffset = page.Start - 1;
                                    }
                                }
                            }
                        }
                    }
                    break;

                case TextUnit.Format:
                case TextUnit.Document:

                    // Format and Document can only push start back to 0 (returning -1) or end
                    // forward to the part's bound (returning 1). Any other combination of endpoint
                    // and count sign moves nothing and returns 0.
                    if (endpoint == TextPatternRangeEndpoint.Start)
                    {
                        if (count < 0)
                        {
                            this.startOffset = 0;
                            moved = -1;
                        }
                    }

                    if (endpoint == TextPatternRangeEndpoint.End)
                    {
                        if (count > 0)
                        {
                            int textLength = obteZo.ajw.ᜀ(textPart, 1136, 0, 0);
                            this.endOffset = textLength;
                            moved = 1;
                        }
                    }

                    break;
            }

            // When the moved endpoint crosses the other, the other one follows, leaving an empty
            // range. Example: start 10 and end 20, with start moved to 50, gives end 50. An end
            // moved to 5 pulls start to 5.
            if (this.endOffset < this.startOffset)
            {
                if (endpoint == TextPatternRangeEndpoint.Start)
                {
                    this.endOffset = Math.Max(this.endOffset, this.startOffset);
                }
                else
                {
                    this.startOffset = Math.Min(this.startOffset, this.endOffset);
                }
            }

            return moved;
        }

        /// <summary>
        /// Copies the target's chosen endpoint onto this range's chosen endpoint, then clamps the
        /// other endpoint. Example: this 10 to 20 with start set to a target end of 30 becomes 30
        /// to 30.
        /// </summary>
        void ITextRangeProvider.MoveEndpointByRange(TextPatternRangeEndpoint endpoint, ITextRangeProvider targetRange, TextPatternRangeEndpoint targetEndpoint)
        {
            TextRangeProvider target = this.CheckRange(targetRange);

            int position = target.startOffset;

            if (targetEndpoint == TextPatternRangeEndpoint.End)
            {
                position = target.endOffset;
            }

            if (endpoint == TextPatternRangeEndpoint.Start)
            {
                this.startOffset = position;
                this.endOffset = Math.Max(this.endOffset, this.startOffset);
            }
            else
            {
                this.endOffset = position;
                this.startOffset = Math.Min(this.startOffset, this.endOffset);
            }
        }

        /// <summary>
        /// Reads one text attribute for the span. Most attributes return
        /// TextPatternIdentifiers.MixedAttributeValue when the span does not share one value, and
        /// unknown ids return AutomationElementIdentifiers.NotSupported.
        /// </summary>
        object ITextRangeProvider.GetAttributeValue(int attribute)
        {
            if (obteZo.ajw.ᜀ() == null)
            {
                throw new InvalidOperationException();
            }

            object sValue = null;

            // Attribute reads come from obteZo.Selection and ajw queries. They run after this
            // opening ajw.ᜃ call, given the part, start and length, and before the closing call in
            // finally, which also runs when a read throws.
            obteZo.ajw.ᜃ(textPart, this.startOffset, this.endOffset - this.startOffset);

            try
            {
                NorvoZo.Selection selection = obteZo.Selection;

                if (TextPatternIdentifiers.BackgroundColorAttribute.Id == attribute)
                {
                    sValue = (selection.IsCommonValueSelected(NorvoZo.Selection.Attribute.TextBackColor)) ? (object)global::ᜀ.__nb6eea3cacf391cd8c663cef7.ᜀ(selection.TextBackColor) : TextPatternIdentifiers.MixedAttributeValue;
                }
                else
                {
                    if (TextPatternIdentifiers.CultureAttribute.Id == attribute)
                    {
                        sValue = (selection.IsCommonValueSelected(NorvoZo.Selection.Attribute.Culture)) ? (object)selection.Culture.LCID : TextPatternIdentifiers.MixedAttributeValue;
                    }
                    else
                    {
                        if (TextPatternIdentifiers.FontNameAttribute.Id == attribute)
                        {
                            sValue = (selection.IsCommonValueSelected(NorvoZo.Selection.Attribute.FontName)) ? (object)selection.FontName : TextPatternIdentifiers.MixedAttributeValue;
                        }
                        else
                        {
                            if (TextPatternIdentifiers.FontSizeAttribute.Id == attribute)
                            {
                                // The stored size is divided by 20, so 240 is reported as 12.0.
                                // The indents, margins and tab positions below use the same
                                // scaling.
                                sValue = (selection.IsCommonValueSelected(NorvoZo.Selection.Attribute.FontSize)) ? (object)(selection.FontSize / 20d) : TextPatternIdentifiers.MixedAttributeValue;
                            }
                            else
                            {
                                if (TextPatternIdentifiers.FontWeightAttribute.Id == attribute)
                                {
                                    // Bold maps to the UI Automation weights 700 for bold and 400
                                    // for normal.
                                    sValue = (selection.IsCommonValueSelected(NorvoZo.Selection.Attribute.Bold)) ? (object)((selection.Bold) ? 700 : 400) : TextPatternIdentifiers.MixedAttributeValue;
                                }
                                else
                                {
                                    if (TextPatternIdentifiers.ForegroundColorAttribute.Id == attribute)
                                    {
                                        sValue = (selection.IsCommonValueSelected(NorvoZo.Selection.Attribute.ForeColor)) ? (object)global::ᜀ.__nb6eea3cacf391cd8c663cef7.ᜀ(selection.ForeColor) : TextPatternIdentifiers.MixedAttributeValue;
                                    }
                                    else
                                    {
                                        if (TextPatternIdentifiers.HorizontalTextAlignmentAttribute.Id == attribute)
                                        {
                                            NorvoZo.HorizontalAlignment alignment = selection.ParagraphFormat.Alignment;

                                            // Center maps to 1, Right to 2, Left to 0, and any
                                            // other alignment to 3, following the numbering of UI
                                            // Automation's HorizontalTextAlignment.
                                            sValue = (selection.IsCommonValueSelected(NorvoZo.ParagraphFormat.Attribute.Alignment)) ?
                                                (object)((alignment == NorvoZo.HorizontalAlignment.Center) ? 1 : ((alignment == NorvoZo.HorizontalAlignment.Right) ? 2 : (alignment == NorvoZo.HorizontalAlignment.Left ? 0 : 3))) :
                                                    TextPatternIdentifiers.MixedAttributeValue;
                                        }
                                        else
                                        {
                                            if (TextPatternIdentifiers.IndentationFirstLineAttribute.Id == attribute || TextPatternIdentifiers.IndentationLeadingAttribute.Id == attribute || TextPatternIdentifiers.IndentationTrailingAttribute.Id == attribute)
                                            {
                                                int[] indents = new int[5];
                                                int iArrayIndex = 0;

                                                // ajw.ᜀ with code 1144 fills the five-slot indents
                                                // array, of which only slots 0 to 2 are read.
                                                obteZo.ajw.ᜀ(textPart, 1144, 0, indents);

                                                // FirstLine reads slot 2, Leading reads slot 0, and
                                                // Trailing reads slot 1.
                                                iArrayIndex = (TextPatternIdentifiers.IndentationFirstLineAttribute.Id == attribute) ? 2 : ((TextPatternIdentifiers.IndentationLeadingAttribute.Id == attribute) ? 0 : 1);

                                                // A slot holding 32768 is reported as mixed; any
                                                // other value is scaled, e.g. 360 becomes 18.0.
                                                sValue = (indents[iArrayIndex] != 32768) ? (object)(indents[iArrayIndex] / 20d) : TextPatternIdentifiers.MixedAttributeValue;
                                            }
                                            else
                                            {
                                                if (TextPatternIdentifiers.IsItalicAttribute.Id == attribute)
                                                {
                                                    sValue = (selection.IsCommonValueSelected(NorvoZo.Selection.Attribute.Italic)) ? (object)selection.Italic : TextPatternIdentifiers.MixedAttributeValue;
                                                }
                                                else
                                                {
                                                    if (TextPatternIdentifiers.IsReadOnlyAttribute.Id == attribute)
                                                    {
                                                        // Read-only is a plain bool from testing the 16 bit
                                                        // of the 1991 query result, with no mixed-value
                                                        // check.
                                                        sValue = ((obteZo.ajw.ᜀ((global::ᜀ.SelectionAction)1991, 2, 0) & 16) != 0);
                                                    }
                                                    else
                                                    {
                                                        if (TextPatternIdentifiers.IsSubscriptAttribute.Id == attribute)
                                                        {
                                                            // Subscript and superscript share the Baseline
                                                            // commonness test: a negative common baseline means
                                                            // subscript, a positive one means superscript, and
                                                            // zero means neither.
                                                            bool isSubscript = selection.Baseline < 0;
                                                            sValue = selection.IsCommonValueSelected(NorvoZo.Selection.Attribute.Baseline) ? (object)isSubscript : TextPatternIdentifiers.MixedAttributeValue;
                                                        }
                                                        else
                                                        {
                                                            if (TextPatternIdentifiers.IsSuperscriptAttribute.Id == attribute)
                                                            {
                                                                bool isSuperscript = selection.Baseline > 0;
                                                                sValue = selection.IsCommonValueSelected(NorvoZo.Selection.Attribute.Baseline) ? (object)isSuperscript : TextPatternIdentifiers.MixedAttributeValue;
                                                            }
                                                            else
                                                            {
                                                                if (TextPatternIdentifiers.MarginBottomAttribute.Id == attribute || TextPatternIdentifiers.MarginLeadingAttribute.Id == attribute || TextPatternIdentifiers.MarginTopAttribute.Id == attribute || TextPatternIdentifiers.MarginTrailingAttribute.Id == attribute)
                                                                {
                                                                    int iMargin = 0;

                                                                    // Margins are queried only for Body. Other parts
                                                                    // keep iMargin at 0 and report 0.0.
                                                                    if (textPart == TextPart.Body)
                                                                    {
                                                                        global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect oRect = new global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect();
                                                                        obteZo.ajw.ᜀ(textPart, (global::ᜀ.SelectionAction)1201, 65535, ref oRect);
                                                                        // Each margin attribute picks a different part of
                                                                        // the rectangle filled by the 1201 query: Bottom
                                                                        // takes ᜃ, Leading takes the X of ᜀ(), Top takes ᜁ,
                                                                        // and Trailing takes ᜂ.
                                                                        iMargin = TextPatternIdentifiers.MarginBottomAttribute.Id == attribute ? oRect.ᜃ : TextPatternIdentifiers.MarginLeadingAttribute.Id == attribute ? oRect.ᜀ().X : TextPatternIdentifiers.MarginTopAttribute.Id == attribute ? oRect.ᜁ : oRect.ᜂ;
                                                                    }

                                                                    // A margin value of -1 is reported as mixed;
                                                                    // anything else is scaled by 1/20.
                                                                    sValue = (iMargin != -1) ? (object)(iMargin / 20d) : TextPatternIdentifiers.MixedAttributeValue;
                                                                }
                                                                else
                                                                {
                                                                    if (TextPatternIdentifiers.StrikethroughStyleAttribute.Id == attribute)
                                                                    {
                                                                        sValue = (selection.IsCommonValueSelected(NorvoZo.Selection.Attribute.Strikeout)) ? (object)((selection.Strikeout) ? 1 : 0) : TextPatternIdentifiers.MixedAttributeValue;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (TextPatternIdentifiers.TabsAttribute.Id == attribute)
                                                                        {
                                                                            // When every paragraph in the span shares its tab
                                                                            // stops, each position is scaled into a double
                                                                            // array. An empty stop list yields an empty array,
                                                                            // not the mixed value.
                                                                            if (selection.IsCommonValueSelected(NorvoZo.ParagraphFormat.Attribute.TabPositions))
                                                                            {
                                                                                int[] tabPositions = selection.ParagraphFormat.TabPositions;
                                                                                double[] tabs = new double[tabPositions.Length];

                                                                                for (int i = 0; i < tabPositions.Length; i++)
                                                                                {
                                                                                    tabs[i] = tabPositions[i] / 20d;
                                                                                }

                                                                                sValue = tabs;
                                                                            }
                                                                            else
                                                                            {
                                                                                sValue = TextPatternIdentifiers.MixedAttributeValue;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (TextPatternIdentifiers.TextFlowDirectionsAttribute.Id == attribute)
                                                                            {
                                                                                // LeftToRight maps to 0 and every other common
                                                                                // direction maps to 1.
                                                                                sValue = (selection.IsCommonValueSelected(NorvoZo.ParagraphFormat.Attribute.Direction)) ? (object)((selection.ParagraphFormat.Direction == NorvoZo.Direction.LeftToRight) ? 0 : 1) : TextPatternIdentifiers.MixedAttributeValue;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (TextPatternIdentifiers.UnderlineStyleAttribute.Id == attribute)
                                                                                {
                                                                                    NorvoZo.FontUnderlineStyle fUnderlineStyle = selection.Underline;

                                                                                    // Single, Dashed, Dotted and DashDot map to the
                                                                                    // matching TextDecorationLineStyle values, and any
                                                                                    // other common style is reported as -1.
                                                                                    sValue = (selection.IsCommonValueSelected(NorvoZo.Selection.Attribute.Underline)) ?
                                                                                    (object)
                                                                                    ((fUnderlineStyle == NorvoZo.FontUnderlineStyle.Single) ? (int)TextDecorationLineStyle.Single :
                                                                                    ((fUnderlineStyle == NorvoZo.FontUnderlineStyle.Dashed) ? (int)TextDecorationLineStyle.Dash :
                                                                                    ((fUnderlineStyle == NorvoZo.FontUnderlineStyle.Dotted) ? (int)TextDecorationLineStyle.Dot :
                                                                                    ((fUnderlineStyle == NorvoZo.FontUnderlineStyle.DashDot) ? (int)TextDecorationLineStyle.DashDot : (-1))))) :
                                                                                     TextPatternIdentifiers.MixedAttributeValue;
                                                                                }
                                                                                else
                                                                                {
                                                                                    // A numeric attribute id 40033 is answered with the
                                                                                    // selection's FormattingStyle when it is common
                                                                                    // across the span.
                                                                                    if (attribute == 40033)
                                                                                    {
                                                                                        sValue = (selection.IsCommonValueSelected(NorvoZo.Selection.Attribute.FormattingStyle)) ? selection.FormattingStyle : TextPatternIdentifiers.MixedAttributeValue;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        sValue = AutomationElementIdentifiers.NotSupported;
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closes the ajw.ᜃ bracket opened before the try, on both the success and the
                // exception path.
                obteZo.ajw.ᜃ(textPart);
            }

            return sValue;
        }

        ITextRangeProvider ITextRangeProvider.FindAttribute(int attribute, object value, bool backward)
        {
            return null;
        }

        ITextRangeProvider ITextRangeProvider.FindText(string text, bool backward, bool ignoreCase)
        {
            return null;
        }

        /// <summary>
        /// Throws InvalidOperationException on every call, so clients cannot build a multi-range
        /// selection through this provider.
        /// </summary>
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
        #endregion

        #region private helper

        /// <summary>
        /// Accepts only TextRangeProvider instances whose ajw.ᜀ() result is non-null and equal to
        /// this provider's. Anything else throws ArgumentException, which protects Compare,
        /// CompareEndpoints and MoveEndpointByRange from mixing offsets across controls.
        /// </summary>
        private TextRangeProvider CheckRange(ITextRangeProvider range)
        {
            TextRangeProvider other = range as TextRangeProvider;

            if (other == null || other.obteZo.ajw.ᜀ() == null || other.obteZo.ajw.ᜀ() != obteZo.ajw.ᜀ())
            {
                throw new ArgumentException();
            }

            return other;
        }

        /// <summary>
        /// Widens the range to the unit containing startOffset and returns a one-based element
        /// number for Line, Paragraph and Page. It returns startOffset + 1 for Character, 1 for
        /// Format and Document, and 0 when nothing applied.
        /// </summary>
        private int ExpandToUnit(TextUnit unit)
        {
            int iElement = 0;

            switch (unit)
            {
                case TextUnit.Character:
                    // Example: with a bound of 10 from the 1136 query, start 5 becomes the range 5
                    // to 6 and 6 is returned. A start at 10 or beyond leaves the range unchanged
                    // and returns 0.
                    int charCount = obteZo.ajw.ᜀ(textPart, 1136, 0, 0);
                    if (this.startOffset < charCount)
                    {
                        this.endOffset = this.startOffset + 1;
                        iElement = this.startOffset + 1;
                    }
                    break;

                case TextUnit.Word:
                    int[] wordInfo = new int[3];
                    // Only the start is sent as the probe offset. The word bounds come back in
                    // wordInfo[1] and wordInfo[2], and 0 is returned because no word number
                    // exists.
                    wordInfo[0] = this.startOffset;

                    obteZo.ajw.ᜀ(textPart, 1989, 3, wordInfo);
                    this.startOffset = wordInfo[1];
                    this.endOffset = wordInfo[2];
                    break;

                case TextUnit.Line:
                    // The containing line is used without a null check. Its one-based Start
                    // becomes the zero-based startOffset, and startOffset plus Length gives the
                    // end.
                    Line line = new LineCollection(obteZo.ajw, textPart).GetItem(this.startOffset);
                    this.startOffset = line.Start - 1;
                    this.endOffset = line.Start + line.Length - 1;
                    iElement = line.Number;
                    break;

                case TextUnit.Paragraph:
                    Paragraph paragraph = new ParagraphCollection(obteZo.ajw, textPart).GetItem(this.startOffset);
                    this.startOffset = paragraph.Start - 1;
                    this.endOffset = paragraph.Start + paragraph.Length - 1;
                    iElement = paragraph.Number;
                    break;

                case TextUnit.Page:
                    if (textPart == TextPart.Body)
                    {
                        Page page = new PageCollection(obteZo.ajw).GetItem(this.startOffset);
                        this.startOffset = page.Start - 1;
                        this.endOffset = page.Start + page.Length - 1;
                        iElement = page.Number;
                    }
                    break;

                // Format is treated like Document: the range covers the whole part, from 0 to the
                // bound returned by the 1136 query.
                case TextUnit.Format:
                case TextUnit.Document:

                    int textLength = obteZo.ajw.ᜀ(textPart, 1136, 0, 0);
                    this.startOffset = 0;
                    this.endOffset = textLength;
                    iElement = 1;
                    break;
            }

            return iElement;
        }

        #endregion
    }
}
