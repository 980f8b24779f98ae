/*
 * Implements the UI Automation text-range contract over the text of a WPF ObteZo control. A range
 * is two zero-based character offsets within one TextPart. Reads such as text, attributes and
 * bounding rectangles push a selection or format selection onto the control's NorvoZo object,
 * query it, then pop it again. Navigation methods rewrite rangeStart and rangeEnd in place, asking
 * line, paragraph, page and word lookups for unit boundaries. Move first snaps the range to its
 * enclosing unit through ExpandToUnit and uses the unit number it returns to limit the step count.
 * Ranges passed in by clients go through GetValidRange, which accepts only ranges on the same
 * control window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Text;
using NorvoZo;
using NorvoZo.WPF;
using ᜁ;

namespace ObteZoAutomation
{
	/// <summary>
	/// Holds one range as mutable state: navigation calls change rangeStart and rangeEnd on this
	/// instance, while Clone gives an independent copy with the same values.
	/// </summary>
	internal class TextRangeProvider : ITextRangeProvider
	{
		/// <summary>
		/// Stores the arguments without checking them; rangeEnd is used as an exclusive end
		/// elsewhere, so a range of n characters has rangeEnd = rangeStart + n.
		/// </summary>
		internal TextRangeProvider(NorvoZo.WPF.ObteZo control, int rangeStart, int rangeEnd, UIElementAutomationPeer peer, TextPart part)
		{
			obteZo = control;
			automationPeer = peer;
			textPart = part;
			this.rangeStart = rangeStart;
			this.rangeEnd = rangeEnd;
		}

		String ITextRangeProvider.GetText(int iMaxLength)
		{
			if (!obteZo.NorvoZo.Initialized)
				throw new InvalidOperationException();

			String sText = "";

			// An empty or inverted range never touches the control and yields an empty string.
			if (rangeEnd>rangeStart)
			{
				SaveSettings objSaveSettings = new SaveSettings();
				objSaveSettings.TextPart = textPart;

				// The range becomes the control's selection only for the save call, with length
				// rangeEnd - rangeStart (offsets 4 to 9 select 5 characters), and PushSelection
				// and PopSelection stay paired around it.
				obteZo.NorvoZo.PushSelection(textPart, rangeStart, rangeEnd - rangeStart);
				objSaveSettings.SaveToString(out sText, StringStreamType.PlainText, obteZo.NorvoZo, StreamFlags.Selection);
				obteZo.NorvoZo.PopSelection(textPart);
			}

			// A limit of -1 means no limit; otherwise the text is cut, e.g. "Hello world" with 5
			// gives "Hello".
			if (sText.Length > iMaxLength && iMaxLength != -1)
				return sText.Substring(0, iMaxLength);
			else
				return sText;
		}

		void ITextRangeProvider.Select()
		{
			if (!obteZo.NorvoZo.Initialized)
				throw new InvalidOperationException();

			obteZo.NorvoZo.Select(textPart, rangeStart, rangeEnd - rangeStart);
		}

		double[] ITextRangeProvider.GetBoundingRectangles()
		{
			// Returns a flat array with four numbers per visible line of the range (X, Y, width,
			// height), or an empty array when the range is empty or no line is on screen.
			double[] arrReturnPoints = new double[0];

			if (rangeEnd > rangeStart)
			{
				LineCollection objLines = new LineCollection(obteZo.NorvoZo, textPart);
				TextCharCollection objChars = new TextCharCollection(obteZo.NorvoZo, textPart);

				// GetItem takes a character offset and returns the line holding it; a missing line
				// at either end aborts with InvalidOperationException.
				Line objFirstLine = objLines.GetItem(rangeStart);
				Line objLastLine = objLines.GetItem(rangeEnd);

				if (objFirstLine == null || objLastLine == null)
					throw new InvalidOperationException();

				Int32 iFirstLineNummber = objFirstLine.Number;
				Int32 iLastLineNummber = objLastLine.Number;

				if (iLastLineNummber > iFirstLineNummber && rangeEnd == objLastLine.Start - 1)
					iLastLineNummber--;

				Int32 iLinesToDraw = iLastLineNummber - iFirstLineNummber + 1;
				List<double> pointsList = new List<double>();

				// The control's client rectangle clips each line, so only the on-screen part of a
				// line is reported.
				NativeGeometry.NativeRect visibleArea = default(NativeGeometry.NativeRect);
				NativeGeometry.GetClientRect(obteZo.NorvoZo.GetWindowHandle(), ref visibleArea);
				Rectangle visibleRect = visibleArea.ToRectangle();

				for (Int32 i = 0; i < iLinesToDraw; i++)
				{
					Line currentLine = objLines[iFirstLineNummber + i];

					NativeGeometry.NativeRect lineRect = new NativeGeometry.NativeRect(currentLine.TextBounds);
					// Line bounds go through the control's bounds command before being compared
					// with the client area, and each character rectangle below gets the same
					// conversion, so all rectangles share one coordinate space.
					obteZo.NorvoZo.Execute(textPart, ObteZoCommand.TX_VIEW_FORMAT_WORD_BOUNDS_TO_TEXT, NativeGeometry.MakeLong(2, 6), ref lineRect);
					Rectangle lineBounds = lineRect.ToRectangle();

					// On the first line, when the range begins after the line's first character,
					// the left edge moves to that character; character indexes here are one more
					// than the zero-based offset, matching Start - 1 being a line's first offset.
					if (i == 0 && rangeStart > currentLine.Start - 1)
					{
						NativeGeometry.NativeRect startCharRect = new NativeGeometry.NativeRect(objChars[rangeStart + 1].Bounds);
						obteZo.NorvoZo.Execute(textPart, ObteZoCommand.TX_VIEW_FORMAT_WORD_BOUNDS_TO_TEXT, NativeGeometry.MakeLong(2, 6), ref startCharRect);
						lineBounds.Width = lineBounds.Right - startCharRect.Left;
						lineBounds.X = startCharRect.Left;
					}

					if (i == iLinesToDraw - 1)
					{
						// iLineEnd is Start + Length - 1, lowered once more when a later line
						// exists; e.g. Start 11, Length 6 gives 16, or 15 when the line is not the
						// last.
						Int32 iCurrentLineLength = currentLine.Length;
						Int32 iLineEnd = currentLine.Start + iCurrentLineLength - 1;

						if (iFirstLineNummber + i < objLines.Count)
							iLineEnd--;

						// The right edge is cut back to the range's last character only when the
						// line has more than one character and the range stops before iLineEnd;
						// objChars[rangeEnd] is that last character because rangeEnd is exclusive.
						if (iCurrentLineLength > 1 && rangeEnd < iLineEnd)
						{
							NativeGeometry.NativeRect endCharRect = new NativeGeometry.NativeRect(objChars[rangeEnd].Bounds);
							obteZo.NorvoZo.Execute(textPart, ObteZoCommand.TX_VIEW_FORMAT_WORD_BOUNDS_TO_TEXT, NativeGeometry.MakeLong(2, 6), ref endCharRect);
							lineBounds.Width = endCharRect.Right - lineBounds.Left;
						}
					}

					lineBounds.Intersect(visibleRect);

					// A line clipped away entirely adds nothing; otherwise the top-left corner
					// goes through PointTransform and PointToScreen to screen coordinates, while
					// width and height are taken as they are after the intersection.
					if (!lineBounds.IsEmpty)
					{
						System.Windows.Point newPoint = PointTransform.FromDevicePoint(obteZo, new NativeGeometry.NativePoint(lineBounds.X, lineBounds.Y));
						newPoint = obteZo.PointToScreen(newPoint);

						pointsList.Add(newPoint.X);
						pointsList.Add(newPoint.Y);
						pointsList.Add(lineBounds.Width);
						pointsList.Add(lineBounds.Height);
					}
				}

				if (pointsList.Count > 0)
					arrReturnPoints = pointsList.ToArray();
			}

			return arrReturnPoints;
		}

		IRawElementProviderSimple ITextRangeProvider.GetEnclosingElement()
		{
			// Either peer type can own this range; any other peer gives null.
			if (automationPeer is ObteZoAutomationPeer)
				return ((ObteZoAutomationPeer)automationPeer).GetRawElementProvider();

			if (automationPeer is ProviderAutomationPeer)
				return ((ProviderAutomationPeer)automationPeer).GetRawElementProvider();

			return null;
		}

		void ITextRangeProvider.ScrollIntoView(bool iAlignToTop)
		{
			// Only the main text frame is scrolled; for other text parts this call does nothing.
			if (textPart == TextPart.MainTextFrame)
			{
				TextCharCollection objCharacters = new TextCharCollection(obteZo.NorvoZo, textPart);

				// Aligning to top sets the vertical scroll position to the top of the range's
				// first character.
				if (iAlignToTop)
				{
					TextChar objTextChar = objCharacters[rangeStart + 1];

					if (objTextChar != null)
					{
						Rectangle charBounds = objTextChar.Bounds;
						obteZo.NorvoZo.Execute(ObteZoCommand.TX_ID_VERTICAL_SCROLLPOS, 2, charBounds.Top);
					}
				}
				else
				{
					TextChar objTextChar = objCharacters[rangeEnd];

					if (objTextChar != null)
					{
						// For bottom alignment the client rectangle is converted with the bounds
						// command, so its height is in the same units as character bounds; the
						// scroll position becomes the last character's bottom minus that height,
						// e.g. bottom 5000 with height 3000 scrolls to 2000.
						NativeGeometry.NativeRect objCurrentViewSettings = new NativeGeometry.NativeRect();
						NativeGeometry.GetClientRect(obteZo.NorvoZo.GetWindowHandle(), ref objCurrentViewSettings);
						obteZo.NorvoZo.Execute(textPart, ObteZoCommand.TX_VIEW_FORMAT_WORD_BOUNDS_TO_TEXT, NativeGeometry.MakeLong(2, 1), ref objCurrentViewSettings);

						Rectangle charBounds = objTextChar.Bounds;
						obteZo.NorvoZo.Execute(ObteZoCommand.TX_ID_VERTICAL_SCROLLPOS, 2, charBounds.Bottom - (objCurrentViewSettings.Bottom - objCurrentViewSettings.Top));
					}
				}
			}
		}

		ITextRangeProvider ITextRangeProvider.Clone()
		{
			// The copy shares the control, peer and text part but has its own offsets, so moving
			// it leaves this range unchanged.
			return new TextRangeProvider(obteZo, rangeStart, rangeEnd, automationPeer, textPart);
		}

		Boolean ITextRangeProvider.Compare(ITextRangeProvider iRange)
		{
			// GetValidRange throws ArgumentException for a range of another type or control;
			// otherwise equality means both offsets match.
			TextRangeProvider objOtherRange = GetValidRange(iRange);

			return rangeStart == objOtherRange.rangeStart && rangeEnd == objOtherRange.rangeEnd;
		}

		Int32 ITextRangeProvider.CompareEndpoints(TextPatternRangeEndpoint iEndpoint, ITextRangeProvider iTargetRange, TextPatternRangeEndpoint iTargetEndpoint)
		{
			TextRangeProvider objOtherRange = GetValidRange(iTargetRange);

			// Returns -1, 0 or 1 by comparing the two chosen offsets, e.g. this Start 5 against
			// the target's End 8 gives -1.
			Int32 point1 = iEndpoint == TextPatternRangeEndpoint.Start ? rangeStart : rangeEnd;
			Int32 point2 = iTargetEndpoint == TextPatternRangeEndpoint.Start ? objOtherRange.rangeStart : objOtherRange.rangeEnd;

			if (point1 != point2)
				return point1 < point2 ? -1 : 1;
			else
				return 0;
		}

		void ITextRangeProvider.ExpandToEnclosingUnit(TextUnit obUnit)
		{
			// Only ExpandToUnit's rewrite of both offsets is used here; its returned unit number
			// is dropped.
			ExpandToUnit(obUnit);
		}

		Int32 ITextRangeProvider.Move(TextUnit iUnit, Int32 iCount)
		{
			// The range is first snapped to the unit holding rangeStart. unitIndex is that unit's
			// number for Line, Paragraph, Page and Document, and rangeStart + 1 for Character. It
			// is 0 for Word, for a character at or past the text end, and for Page outside the
			// main frame. A zero index stops Line, Paragraph and Page moves.
			Int32 iMovesMade = 0;
			Int32 unitIndex = ExpandToUnit(iUnit);

			switch (iUnit)
			{
				case TextUnit.Character:
					{
						// Steps are clamped to the text: backward by at most rangeStart (start 3
						// with count -5 moves -3), forward up to the text length (length 20, end
						// 18, count 5 moves 2). Both offsets shift together, keeping the
						// one-character width set by ExpandToUnit.
						if (iCount < 0)
							iMovesMade = -Math.Min(rangeStart, -iCount);

						if (iCount > 0)
						{
							Int32 iTextLength = obteZo.NorvoZo.Execute(textPart, TX_ID_TEXTLENGTH, 0, 0);
							iMovesMade = Math.Min(iTextLength - rangeEnd, iCount);
						}

						rangeStart += iMovesMade;
						rangeEnd += iMovesMade;
					}
					break;
				case TextUnit.Word:
					{
						if (iCount < 0)
						{
							// arrPosition[0] is the query offset, and the command writes the
							// enclosing word's start and end into [1] and [2]; each backward step
							// queries the character just before the current start.
							Int32[] arrPosition = new Int32[3];

							Int32 iCounter = iCount;
							while (rangeStart > 0 && iCounter < 0)
							{
								arrPosition[0] = rangeStart - 1;
								obteZo.NorvoZo.Execute(textPart, (Int32)ObteZoCommand.TX_ID_FIND_WORD_FROM_POS, 3, arrPosition);
								rangeStart = arrPosition[1];
								rangeEnd = arrPosition[2];

								iCounter++;
							}								
							
							// The difference counts the steps actually taken: count -3 that
							// reaches offset 0 after 2 steps leaves iCounter at -1, giving -2.
							iMovesMade = iCount - iCounter;
						}

						if (iCount > 0)
						{
							Int32 iTextLength = obteZo.NorvoZo.Execute(textPart, TX_ID_TEXTLENGTH, 0, 0);
							Int32[] arrPosition = new Int32[3];

							Int32 iCounter = iCount;
							while (rangeEnd < iTextLength && iCounter  > 0)
							{
								// Each forward step queries the word at the current end, so the
								// range becomes the next word; the loop stops at the text length.
								arrPosition[0] = rangeEnd;
								obteZo.NorvoZo.Execute(textPart, (Int32)ObteZoCommand.TX_ID_FIND_WORD_FROM_POS, 3, arrPosition);

								rangeStart = arrPosition[1];
								rangeEnd = arrPosition[2];
								iCounter--;
							}

							iMovesMade = iCount - iCounter;
						}
					}
					break;
				case TextUnit.Line:
					{
						if (unitIndex != 0)
						{
							LineCollection objLines = new LineCollection(obteZo.NorvoZo, textPart);

							if (objLines != null)
							{
								if (iCount < 0)
									iMovesMade = -Math.Min(unitIndex - 1, -iCount);

								if (iCount > 0)
									iMovesMade = Math.Min(objLines.Count - unitIndex, iCount);

								if (iMovesMade != 0)
								{
									Line objLine = objLines[unitIndex + iMovesMade];

									if (objLine != null)
									{
										// The range becomes the whole target line, with Start
										// turned into a zero-based offset; the paragraph and page
										// moves below follow the same pattern.
										rangeStart = objLine.Start - 1;
										rangeEnd = objLine.Start + objLine.Length - 1;
									}
								}
							}
						}
					}
					break;
				case TextUnit.Paragraph:
					{
						if (unitIndex != 0)
						{
							ParagraphCollection paragraphsCollection = new ParagraphCollection(obteZo.NorvoZo, textPart);

							if (paragraphsCollection != null)
							{
								if (iCount < 0)
									iMovesMade = -Math.Min(unitIndex - 1, -iCount);

								if (iCount > 0)
									iMovesMade = Math.Min(paragraphsCollection.Count - unitIndex, iCount);

								if (iMovesMade != 0)
								{
									Paragraph paragraph = paragraphsCollection[unitIndex + iMovesMade];

									if (paragraph != null)
									{
										rangeStart = paragraph.Start - 1;
										rangeEnd = paragraph.Start + paragraph.Length - 1;
									}
								}
							}
						}
					}
					break;
				case TextUnit.Page:
					{
						if (unitIndex != 0)
						{
							// Pages exist only for the main text frame; elsewhere a page move
							// reports 0.
							if (textPart == TextPart.MainTextFrame)
							{
								PageCollection pageCollection = new PageCollection(obteZo.NorvoZo);

								if (pageCollection != null)
								{
									if (iCount < 0)
										iMovesMade = -Math.Min(unitIndex - 1, -iCount);

									if (iCount > 0)
										iMovesMade = Math.Min(pageCollection.Count - unitIndex, iCount);

									if (iMovesMade != 0)
									{
										Page page = pageCollection[unitIndex + iMovesMade];

										if (page != null)
										{
											rangeStart = page.Start - 1;
											rangeEnd = page.Start + page.Length - 1;
										}
									}
								}
							}
						}
					}
					break;
				// Format and Document report 0 moves; ExpandToUnit has already made the range the
				// whole text.
				case TextUnit.Format:
					break;
				case TextUnit.Document:
					break;
			}

			return iMovesMade;
		}

		Int32 ITextRangeProvider.MoveEndpointByUnit(TextPatternRangeEndpoint iRange, TextUnit obUnit, Int32 iCount)
		{
			Int32 iMovesMade = 0;
			// Only the chosen endpoint moves; the other one changes only when the two cross, at
			// the end of the method.
			Int32 iPosition = iRange == TextPatternRangeEndpoint.Start ? rangeStart : rangeEnd;

			switch (obUnit)
			{
				case TextUnit.Character:
					{
						// Character moves clamp the endpoint to 0 through the text length, e.g.
						// position 2 with count -5 moves -2 to offset 0.
						if (iCount < 0)
							iMovesMade = -Math.Min(iPosition, -iCount);

						if (iCount > 0)
						{
							Int32 iTextLength = obteZo.NorvoZo.Execute(textPart, TX_ID_TEXTLENGTH, 0, 0);
							iMovesMade = Math.Min(iTextLength - iPosition, iCount);
						}

						if (iMovesMade != 0)
						{
							if (iRange == TextPatternRangeEndpoint.Start)
							{
								rangeStart = rangeStart += iMovesMade;
							}

							if (iRange == TextPatternRangeEndpoint.End)
							{
								rangeEnd = rangeEnd += iMovesMade;
							}
						}
					}
					break;
				case TextUnit.Word:
					{
						if (iCount < 0)
						{
							Int32[] arrPosition = new Int32[3];

							Int32 iCounter = iCount;
							// A backward word step lands on the start of the word holding the
							// character before the endpoint. A forward step below lands on the end
							// of the word at the endpoint. Either way, each step crosses one word
							// boundary.
							while (iPosition > 0 && iCounter < 0)
							{
								arrPosition[0] = iPosition - 1;
								obteZo.NorvoZo.Execute(textPart, (Int32)ObteZoCommand.TX_ID_FIND_WORD_FROM_POS, 3, arrPosition);
								iPosition = arrPosition[1];
								iCounter++;
							}

							if (iRange == TextPatternRangeEndpoint.Start)
								rangeStart = iPosition;
							else if (iRange == TextPatternRangeEndpoint.End)
								rangeEnd = iPosition;

							iMovesMade = iCount - iCounter;
						}
						else if (iCount > 0)
						{
							Int32 iTextLength = obteZo.NorvoZo.Execute(textPart, TX_ID_TEXTLENGTH, 0, 0);
							Int32[] arrPosition = new Int32[3];

							Int32 iCounter = iCount;
							while (iPosition < iTextLength && iCounter > 0)
							{
								arrPosition[0] = iPosition;
								obteZo.NorvoZo.Execute(textPart, (Int32)ObteZoCommand.TX_ID_FIND_WORD_FROM_POS, 3, arrPosition);
								iPosition = arrPosition[2];
								iCounter--;
							}

							if (iRange == TextPatternRangeEndpoint.Start)
								rangeStart = iPosition;
							else if (iRange == TextPatternRangeEndpoint.End)
								rangeEnd = iPosition;

							iMovesMade = iCount - iCounter;
						}
					}
					break;
				case TextUnit.Line:
					{
						LineCollection objLines = new LineCollection(obteZo.NorvoZo, textPart);

						if (objLines != null)
						{
							// The step limit is counted from the line holding the endpoint, capped
							// as in Move. Both Start and End land on the target line's first
							// offset, so an End moved by one line stops just before that line's
							// text.
							Line objCurrentLine = objLines.GetItem(iPosition);
							Int32 currentLineNumber = objCurrentLine.Number;

							if (iCount < 0)
								iMovesMade = -Math.Min(currentLineNumber - 1, -iCount);

							if (iCount > 0)
								iMovesMade = Math.Min(objLines.Count - currentLineNumber, iCount);

							if (iMovesMade != 0)
							{
								Line objLine = objLines[currentLineNumber + iMovesMade];

								if (objLine != null)
								{
									if (iRange == TextPatternRangeEndpoint.Start)
										rangeStart = objLine.Start - 1;

									if (iRange == TextPatternRangeEndpoint.End)
										rangeEnd = objLine.Start - 1;
								}
							}
						}
					}
					break;
				case TextUnit.Paragraph:
					{
						ParagraphCollection paragraphsCollection = new ParagraphCollection(obteZo.NorvoZo, textPart);

						if (paragraphsCollection != null)
						{
							// Paragraph moves follow the line rules: the endpoint goes to the
							// target paragraph's first offset.
							Paragraph objCurrentParagraph = paragraphsCollection.GetItem(iPosition);
							Int32 currentParagraphNumber = objCurrentParagraph.Number;

							if (iCount < 0)
								iMovesMade = -Math.Min(currentParagraphNumber - 1, -iCount);

							if (iCount > 0)
								iMovesMade = Math.Min(paragraphsCollection.Count - currentParagraphNumber, iCount);

							if (iMovesMade != 0)
							{
								Paragraph paragraph = paragraphsCollection[currentParagraphNumber + iMovesMade];

								if (paragraph != null)
								{
									if (iRange == TextPatternRangeEndpoint.Start)
										rangeStart = paragraph.Start - 1;

									if (iRange == TextPatternRangeEndpoint.End)
										rangeEnd = paragraph.Start - 1;
								}
							}
						}
					}
					break;
				case TextUnit.Page:
					{
						// Pages are available only in the main text frame; for other parts a page
						// move reports 0.
						if (textPart == TextPart.MainTextFrame)
						{
							PageCollection pageCollection = new PageCollection(obteZo.NorvoZo);

							if (pageCollection != null)
							{
								Page objCurrentPage = pageCollection.GetItem(iPosition);
								Int32 currentPageNumber = objCurrentPage.Number;

								if (iCount < 0)
									iMovesMade = -Math.Min(currentPageNumber - 1, -iCount);

								if (iCount > 0)
									iMovesMade = Math.Min(pageCollection.Count - currentPageNumber, iCount);

								if (iMovesMade != 0)
								{
									Page page = pageCollection[currentPageNumber + iMovesMade];

									if (page != null)
									{
										if (iRange == TextPatternRangeEndpoint.Start)
											rangeStart = page.Start - 1;

										if (iRange == TextPatternRangeEndpoint.End)
											rangeEnd = page.Start - 1;
									}
								}
							}
						}
					}
					break;
				case TextUnit.Format:
				case TextUnit.Document:
					{
						// Format and Document only extend outward. Start with a negative count
						// goes to 0 and reports -1. End with a positive count goes to the text
						// length and reports 1. Any other combination reports 0 and changes
						// nothing.
						if (iRange == TextPatternRangeEndpoint.Start && iCount < 0)
						{
							this.rangeStart = 0;
							iMovesMade = -1;
						}

						if (iRange == TextPatternRangeEndpoint.End && iCount > 0)
						{
							Int32 iTextLength = obteZo.NorvoZo.Execute(textPart, TX_ID_TEXTLENGTH, 0, 0);

							this.rangeEnd = iTextLength;
							iMovesMade = 1;
						}
					}
					break;
			}

			// If the move crossed the endpoints, the other endpoint is pulled onto the moved one,
			// leaving an empty range; e.g. start 10 and end 12 with start moved +5 characters
			// makes both 15.
			if (rangeEnd < rangeStart)
			{
				if (iRange == TextPatternRangeEndpoint.Start)
					rangeEnd = Math.Max(rangeEnd, rangeStart);
				else
					rangeStart = Math.Min(rangeStart, rangeEnd);
			}

			return iMovesMade;
		}

		void ITextRangeProvider.MoveEndpointByRange(TextPatternRangeEndpoint iEndpoint, ITextRangeProvider iTargetRange, TextPatternRangeEndpoint iTargetEndpoint)
		{
			TextRangeProvider otherRange = GetValidRange(iTargetRange);

			// The crossing rule from MoveEndpointByUnit applies: the unmoved endpoint is dragged
			// along when the new position passes it.
			Int32 targetPoint = iTargetEndpoint == TextPatternRangeEndpoint.Start ? otherRange.rangeStart : otherRange.rangeEnd;

			if (iEndpoint == TextPatternRangeEndpoint.Start)
			{
				rangeStart = targetPoint;
				rangeEnd = Math.Max(rangeEnd, rangeStart);
			}
			else
			{
				rangeEnd = targetPoint;
				rangeStart = Math.Min(rangeStart, rangeEnd);
			}
		}

		Object ITextRangeProvider.GetAttributeValue(Int32 iIdentifier)
		{
			if (!obteZo.NorvoZo.Initialized)
				throw new InvalidOperationException();

			Object returnValue = null;

			// Attributes are read through a temporary format selection over the range, and the
			// finally block pops it even when a read throws, so each push is matched.
			obteZo.NorvoZo.PushFormatSelection(textPart, rangeStart, rangeEnd - rangeStart);

			try
			{
				NorvoZo.Selection objCurrentSelection = obteZo.Selection;

				// Each branch returns MixedAttributeValue when the range does not share one value
				// for the attribute; otherwise it returns the value in UI Automation form, e.g.
				// colors through ToColorRef and culture as its LCID.
				if (TextPatternIdentifiers.BackgroundColorAttribute.Id == iIdentifier)
				{
					if (objCurrentSelection.IsCommonValueSelected(Selection.Attribute.TextBackColor))
						returnValue = NativeGeometry.ToColorRef(objCurrentSelection.TextBackColor);
					else
						returnValue = TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.CultureAttribute.Id == iIdentifier)
				{
					if (objCurrentSelection.IsCommonValueSelected(Selection.Attribute.Culture))
						returnValue = (Int32)objCurrentSelection.Culture.LCID;
					else
						returnValue = TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.FontNameAttribute.Id == iIdentifier)
				{
					if (objCurrentSelection.IsCommonValueSelected(Selection.Attribute.FontName))
						returnValue = objCurrentSelection.FontName;
					else
						returnValue = TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.FontSizeAttribute.Id == iIdentifier)
				{
					// Font size is divided by 20.0, e.g. 240 gives 12.0.
					if (objCurrentSelection.IsCommonValueSelected(Selection.Attribute.FontSize))
						returnValue = (Double)(objCurrentSelection.FontSize / 20.0);
					else
						returnValue = TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.FontWeightAttribute.Id == iIdentifier)
				{
					// Bold maps to OpenType weight 700 and anything else to 400.
					if (objCurrentSelection.IsCommonValueSelected(Selection.Attribute.Bold))
						returnValue = (Int32)(objCurrentSelection.Bold ? System.Windows.FontWeights.Bold.ToOpenTypeWeight() : System.Windows.FontWeights.Normal.ToOpenTypeWeight());
					else
						returnValue = TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.ForegroundColorAttribute.Id == iIdentifier)
				{
					if (objCurrentSelection.IsCommonValueSelected(Selection.Attribute.ForeColor))
						returnValue = NativeGeometry.ToColorRef(objCurrentSelection.ForeColor);
					else
						returnValue = TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.HorizontalTextAlignmentAttribute.Id == iIdentifier)
				{
					NorvoZo.HorizontalAlignment hAlignment = objCurrentSelection.ParagraphFormat.Alignment;

					// Left maps to 0, Center to 1, Right to 2 and any other alignment to 3.
					returnValue = objCurrentSelection.IsCommonValueSelected(ParagraphFormat.Attribute.Alignment)
					              	? (hAlignment == NorvoZo.HorizontalAlignment.Center ? 1 :
					              	   hAlignment == NorvoZo.HorizontalAlignment.Right ? 2 :
					              	   hAlignment == NorvoZo.HorizontalAlignment.Left ? 0 : 3)
					              	: TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.IndentationFirstLineAttribute.Id == iIdentifier ||
				         TextPatternIdentifiers.IndentationLeadingAttribute.Id == iIdentifier ||
				         TextPatternIdentifiers.IndentationTrailingAttribute.Id == iIdentifier)
				{
					// The indent command fills the array, and index 0 is read for leading, 1 for
					// trailing and 2 for first line. A value of 32768 becomes MixedAttributeValue;
					// any other is divided by 20.0, e.g. 720 gives 36.0.
					Int32[] arrCurrentIndents = new Int32[5];
					Int32 currentValue = 0;

					obteZo.NorvoZo.Execute(textPart, TX_ID_PARINDENTS, 0, arrCurrentIndents);

					if (TextPatternIdentifiers.IndentationFirstLineAttribute.Id == iIdentifier)
						currentValue = arrCurrentIndents[2];
					else if (TextPatternIdentifiers.IndentationLeadingAttribute.Id == iIdentifier)
						currentValue = arrCurrentIndents[0];
					else
						currentValue = arrCurrentIndents[1];

					returnValue = currentValue != 32768 ? (object)(currentValue / 20.0) : TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.IsItalicAttribute.Id == iIdentifier)
				{
					if (objCurrentSelection.IsCommonValueSelected(Selection.Attribute.Italic))
						returnValue = (Boolean)(objCurrentSelection.Italic);
					else
						returnValue = TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.IsReadOnlyAttribute.Id == iIdentifier)
				{
					// Read-only is tested against the EditContentProtected bit of a document-wide
					// protection value rather than the range, so it never yields
					// MixedAttributeValue.
					Int32 protectionFlags = obteZo.NorvoZo.Execute(
					                                                         	ObteZoCommand.TX_ID_DOCUMENTPROTECTION,
					                                                         	2, 0);

					Boolean readOnly = (protectionFlags & EditContentProtected) != 0;

					returnValue = readOnly;
				}
				else if (TextPatternIdentifiers.IsSubscriptAttribute.Id == iIdentifier)
				{
					// A negative baseline reads as subscript and a positive one as superscript;
					// zero is neither.
					Boolean subscript = objCurrentSelection.Baseline < 0;

					if (objCurrentSelection.IsCommonValueSelected(Selection.Attribute.Baseline))
						returnValue = (Boolean)subscript;
					else
						returnValue = TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.IsSuperscriptAttribute.Id == iIdentifier)
				{
					Boolean superscript = objCurrentSelection.Baseline > 0;

					if (objCurrentSelection.IsCommonValueSelected(Selection.Attribute.Baseline))
						returnValue = (Boolean)superscript;
					else
						returnValue = TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.MarginBottomAttribute.Id == iIdentifier ||
				         TextPatternIdentifiers.MarginLeadingAttribute.Id == iIdentifier ||
				         TextPatternIdentifiers.MarginTopAttribute.Id == iIdentifier ||
				         TextPatternIdentifiers.MarginTrailingAttribute.Id == iIdentifier)
				{
					Int32 currentValue = 0;

					// Margins come from the main text frame's view settings. For other parts
					// currentValue stays 0, giving 0.0. A value of -1 gives MixedAttributeValue.
					if (textPart == TextPart.MainTextFrame)
					{
						NativeGeometry.NativeRect objCurrentViewSettings = new NativeGeometry.NativeRect();

						obteZo.NorvoZo.Execute(
						                     	textPart, ObteZoCommand.TX_VIEW_FORMAT_TWIPS_TO_TXT, 65535,
						                     	ref objCurrentViewSettings);

						currentValue = TextPatternIdentifiers.MarginBottomAttribute.Id == iIdentifier
						               	? objCurrentViewSettings.Bottom :
						               	TextPatternIdentifiers.MarginLeadingAttribute.Id == iIdentifier ? objCurrentViewSettings.Left :
						               	TextPatternIdentifiers.MarginTopAttribute.Id == iIdentifier ? objCurrentViewSettings.Top :
						               	objCurrentViewSettings.Right;
					}

					returnValue = currentValue != -1 ? (object)(currentValue / 20.0) : TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.StrikethroughStyleAttribute.Id == iIdentifier)
				{
					// Strikeout maps to TextDecorationLineStyle.Single, otherwise to 0.
					if (objCurrentSelection.IsCommonValueSelected(Selection.Attribute.Strikeout))
						returnValue = (Int32)(objCurrentSelection.Strikeout ? TextDecorationLineStyle.Single : 0);
					else
						returnValue = TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.TabsAttribute.Id == iIdentifier)
				{
					if (objCurrentSelection.IsCommonValueSelected(ParagraphFormat.Attribute.TabPositions))
					{
						// Each tab position is divided by 20.0 into a new array, e.g. 1440 gives
						// 72.0.
						Int32[] tabs = objCurrentSelection.ParagraphFormat.TabPositions;
						Double[] doubleTabs = new Double[tabs.Length];

						for (Int32 i = 0; i < tabs.Length; i++)
							doubleTabs[i] = (tabs[i] / 20.0);

						returnValue = doubleTabs;
					}
					else
						returnValue = TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.TextFlowDirectionsAttribute.Id == iIdentifier)
				{
					// LeftToRight gives 0 and every other direction gives 1.
					returnValue = objCurrentSelection.IsCommonValueSelected(ParagraphFormat.Attribute.Direction)
					              	? (objCurrentSelection.ParagraphFormat.Direction == NorvoZo.Direction.LeftToRight ? 0 : 1)
					              	: TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (TextPatternIdentifiers.UnderlineStyleAttribute.Id == iIdentifier)
				{
					NorvoZo.FontUnderlineStyle underlineStyle = objCurrentSelection.Underline;

					// None, Single, Words and Doubled map to 0 through 3; any other underline
					// style gives -1.
					returnValue = objCurrentSelection.IsCommonValueSelected(Selection.Attribute.Underline)
					              	? (underlineStyle == FontUnderlineStyle.None ? 0 :
					              	   underlineStyle == FontUnderlineStyle.Single ? 1 :
					              	   underlineStyle == FontUnderlineStyle.Words ? 2 : underlineStyle == FontUnderlineStyle.Doubled ? 3 : -1)
					              	: TextPatternIdentifiers.MixedAttributeValue;
				}
				else if (StyleNameAttributeId == iIdentifier)
				{
					// The formatting style is returned as read when the whole range shares one.
					returnValue = objCurrentSelection.IsCommonValueSelected(Selection.Attribute.FormattingStyle)
					              	? objCurrentSelection.FormattingStyle
					              	: TextPatternIdentifiers.MixedAttributeValue;
				}
				else
					returnValue = AutomationElementIdentifiers.NotSupported;
			}
			catch (Exception exception)
			{
				throw exception;
			}
			finally
			{
				obteZo.NorvoZo.PopFormatSelection(textPart);
			}

			return returnValue;
		}

		ITextRangeProvider ITextRangeProvider.FindAttribute(Int32 iIdentifier, Object iValue, Boolean iBackward)
		{
			return null;
		}

		ITextRangeProvider ITextRangeProvider.FindText(String iText, Boolean iBackward, Boolean iIgnoreCase)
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
		/// Accepts only another TextRangeProvider whose control is initialized and has the same
		/// window handle as this one; anything else, including null, throws ArgumentException.
		/// </summary>
		private TextRangeProvider GetValidRange(ITextRangeProvider textRange)
		{
			TextRangeProvider otherRange = textRange as TextRangeProvider;

			if (otherRange == null || !otherRange.obteZo.NorvoZo.Initialized || otherRange.obteZo.NorvoZo.GetWindowHandle() != obteZo.NorvoZo.GetWindowHandle())
				throw new ArgumentException();
			return otherRange;
		}

		/// <summary>
		/// Rewrites both offsets to the unit around rangeStart and returns a unit number that Move
		/// uses to limit its steps.
		/// </summary>
		private Int32 ExpandToUnit(TextUnit obUnit)
		{
			Int32 linePointer = 0;

			switch (obUnit)
			{
				case TextUnit.Character:
					Int32 iTextLength = obteZo.NorvoZo.Execute(textPart, TX_ID_TEXTLENGTH, 0, 0);

					// At or past the text end the character range is left unchanged and 0 is
					// returned.
					if (rangeStart < iTextLength)
					{
						rangeEnd = rangeStart + 1;
						linePointer = rangeStart + 1;
					}
					break;
				case TextUnit.Word:
					Int32[] arrWordPositions = new Int32[3];
					arrWordPositions[0] = rangeStart;

					// Word returns 0 because no word number is produced here.
					obteZo.NorvoZo.Execute(textPart, (Int32)ObteZoCommand.TX_ID_FIND_WORD_FROM_POS, 3, arrWordPositions);
					rangeStart = arrWordPositions[1];
					rangeEnd = arrWordPositions[2];
					break;
				case TextUnit.Line:
					LineCollection objLines = new LineCollection(obteZo.NorvoZo, textPart);
					Line objLine = objLines.GetItem(rangeStart);

					// Line, paragraph and page Start values are one more than zero-based offsets,
					// so Start - 1 is the first offset and Start + Length - 1 the exclusive end;
					// e.g. Start 11, Length 6 gives 10..16.
					rangeStart = objLine.Start - 1;
					rangeEnd = objLine.Start + objLine.Length - 1;
					linePointer = objLine.Number;
					break;
				case TextUnit.Paragraph:
					ParagraphCollection objParagraphs = new ParagraphCollection(obteZo.NorvoZo, textPart);
					Paragraph objParagraph = objParagraphs.GetItem(rangeStart);

					rangeStart = objParagraph.Start - 1;
					rangeEnd = objParagraph.Start + objParagraph.Length - 1;
					linePointer = objParagraph.Number;
					break;
				case TextUnit.Page:
					// Outside the main text frame a page expansion leaves the range alone and
					// returns 0.
					if (textPart == TextPart.MainTextFrame)
					{
						PageCollection objPages = new PageCollection(obteZo.NorvoZo);
						Page objPage = objPages.GetItem(rangeStart);

						rangeStart = objPage.Start - 1;
						rangeEnd = objPage.Start + objPage.Length - 1;
						linePointer = objPage.Number;
					}
					break;
				case TextUnit.Format:
				case TextUnit.Document:
					// Format and Document both expand to the whole text part, from 0 to its
					// length, and report unit 1.
					Int32 docTextLength = obteZo.NorvoZo.Execute(textPart, TX_ID_TEXTLENGTH, 0, 0);

					rangeStart = 0;
					rangeEnd = docTextLength;
					linePointer = 1;
					break;
			}

			return linePointer;
		}

		/// <summary>
		/// Command and flag values passed to NorvoZo.Execute or compared with attribute
		/// identifiers.
		/// </summary>
		private const int TX_ID_TEXTLENGTH = 1136;
		private const int TX_ID_PARINDENTS = 1144;
		private const int EditContentProtected = 16;
		private const int StyleNameAttributeId = 40033;

		/// <summary>
		/// Zero-based start offset and exclusive end offset within textPart; MoveEndpointByUnit and
		/// MoveEndpointByRange drag the other endpoint when the two cross.
		/// </summary>
		private int rangeStart;
		private int rangeEnd;
		/// <summary>
		/// Selects the text part that every query and command in this class targets.
		/// </summary>
		private TextPart textPart;
		private NorvoZo.WPF.ObteZo obteZo;
		private UIElementAutomationPeer automationPeer;
	}
}
