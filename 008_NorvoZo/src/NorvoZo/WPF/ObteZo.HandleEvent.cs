/*
 * Turns native editor notifications into the control's .NET events and a few direct actions.
 * HandleEvent first passes every message code to eventNotifier, then runs two switches on the same
 * code. The first switch moves keyboard focus to documentElement and re-syncs scrolling for
 * focus-type messages. The second raises the matching On... method, building event args from
 * e.WParam and from e.LParam cast to TextPart. Frame messages fire a generic frame event and then
 * a second event chosen by the frame kind the native window reports. Many events are held back
 * while modeProvider reports Design mode, and the returned integer is nonzero only in the
 * context-menu and track-change cases.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.ComponentModel.Design;
using Native;
using NorvoZo.Internals;


namespace NorvoZo.WPF
{
	/// <summary>
	/// Represents a WPF text editing control.
	/// </summary>
	[System.Windows.TemplatePart(Name = "TXPART_Border", Type = typeof(System.Windows.Controls.Border))]
	[System.Windows.TemplatePart(Name = "TXPART_ScrollViewer", Type = typeof(System.Windows.Controls.ScrollViewer))]
	[System.Windows.TemplatePart(Name = "TXPART_Document", Type = typeof(NorvoZo.WPF.ObteZoDocument))]
	public partial class ObteZo : System.Windows.Controls.Control, NorvoZo.IFormattedText, NorvoZo.WPF.IObteZo, System.ComponentModel.INotifyPropertyChanged, NorvoZo.IViewport
	{

		/// <summary>
		/// Takes the code from e.Message.Msg and the payload from e.WParam and e.LParam. No code is
		/// rejected: an unknown code falls to the default branch of both switches and the method
		/// returns 0.
		/// </summary>
		private int HandleEvent(EventMessage e)
		{
			// Stays 0 unless the TX_TEXTCONTEXTMENUOPENING or TX_CANNOTTRACKCHANGE case sets it
			// from the handlers' Cancel flag.
			int ReturnValue = 0;

			// Runs before any dispatch and for every code, handled or not, so observers of
			// eventNotifier see each message even when neither switch acts on it.
			eventNotifier.Notify((EventCode)e.Message.Msg);

			// This switch only deals with focus. Its cases are not exclusive:
			// TX_HEADERFOOTERACTIVATED and TX_TEXTFRAMEACTIVATED also reach their own cases in the
			// second switch, after focus has been handled here.
			switch ((EventCode)e.Message.Msg)
			{
				case EventCode.TX_SETFOCUS:
				case EventCode.TX_HEADERFOOTERACTIVATED:
				case EventCode.TX_TEXTFRAMEACTIVATED:

					// Focus is requested only when the element neither has keyboard focus nor has
					// a focus change pending, so one activation does not ask for focus twice.
					if (!documentElement.IsKeyboardFocused && !documentElement.HasPendingFocus)
						System.Windows.Input.Keyboard.Focus(documentElement);

					// Both scroll positions are re-synced on each focus-type message, whether or
					// not focus actually moved above.
					this.DoHorizontalScroll();
					this.DoVerticalScroll();

					// Only the plain focus message raises FocusChanged. Header/footer and
					// text-frame activation update focus and scrolling here without raising it.
					if (e.Message.Msg == (int)EventCode.TX_SETFOCUS)
						OnFocusChanged(EventArgs.Empty);

					break;
			}

			// Maps each code to one branch that raises a .NET event or performs an action. Codes
			// not listed reach default and do nothing beyond the notification and focus steps
			// above.
			switch ((EventCode)e.Message.Msg)
			{
				case EventCode.TX_MINITOOLBAR_CLICK:
					MiniToolbarClick();
					break;
				case EventCode.TX_CHANGE:
					OnChanged(EventArgs.Empty);
					break;
				case EventCode.TX_INPUTPOSITIONCHANGED:
					OnInputPositionChanged(EventArgs.Empty);
					break;
				case EventCode.TX_CHARFORMATCHANGED:
					OnCharFormatChanged(EventArgs.Empty);
					break;
				case EventCode.TX_PARAFORMATCHANGED:
					OnParagraphFormatChanged(EventArgs.Empty);
					break;
				case EventCode.TX_INPUTFORMATTINGSTYLECHANGED:
					OnInputFormattingStyleChanged(EventArgs.Empty);
					break;
				case EventCode.TX_LISTCHANGED:
					OnFormattingStyleListChanged(EventArgs.Empty);
					break;
				case EventCode.TX_FORMATTINGSTYLECHANGED:
					OnFormattingStyleChanged(EventArgs.Empty);
					break;
				case EventCode.TX_HORZSCROLLEVENT:
					this.OnHScroll(EventArgs.Empty);
					break;
				case EventCode.TX_VERTSCROLLEVENT:
					this.OnVScroll(EventArgs.Empty);
					break;
				case EventCode.TX_PAGEFORMATCHANGED:
					OnPageFormatChanged(EventArgs.Empty);
					break;
				case EventCode.TX_PAGEIDCHANGED:
					OnPageChanged(EventArgs.Empty);
					break;
				case EventCode.TX_SECTIONIDCHANGED:
					OnSectionChanged(EventArgs.Empty);
					break;
				case EventCode.TX_SETFOCUSTOARROWHEAD:
					SetFocusToArrowhead();
					break;
				case EventCode.TX_KILLFOCUSFROMARROWHEAD:
					KillFocusFromArrowhead();
					break;
				// These two codes run the same scroll sync the focus switch uses, without touching
				// keyboard focus.
				case EventCode.TX_DOHORZSCROLL:
					DoHorizontalScroll();
					break;
				case EventCode.TX_DOVERTSCROLL:
					DoVerticalScroll();
					break;
				case EventCode.TX_TABLECURRENTCELLCHANGE:
					HandleCurrentCellChanged();
					break;
				case EventCode.TX_MAINTEXTACTIVATED:
					OnMainTextActivated(EventArgs.Empty);
					break;
				case EventCode.TX_HEADERFOOTERCREATED:
					OnHeaderFooterCreated(EventArgs.Empty);
					break;
				case EventCode.TX_HEADERFOOTERDELETED:
					OnHeaderFooterDeleted(EventArgs.Empty);
					break;
				case EventCode.TX_INPUTPARAFORMATCHANGED:
					OnInputParagraphChanged(EventArgs.Empty);
					// In ReadOnly edit mode, hyperlink marking is also cleared each time the input
					// paragraph formatting changes.
					if (_editMode == EditMode.ReadOnly) UnMarkHyperTextLinks();
					break;
				case EventCode.TX_FOOTNOTESECTIONACTIVATED:
					OnFootnoteSectionActivated(EventArgs.Empty);
					break;
				case EventCode.TX_FOOTNOTESECTIONDEACTIVATED:
					OnFootnoteSectionDeactivated(EventArgs.Empty);
					break;
				// Text change and text reset both apply the license UI and clear hyperlink marks,
				// but in a different order. Here the marks are cleared before DocumentLoaded is
				// raised, so its handlers run with the marks already removed.
				case EventCode.TX_TEXTCHANGE:
					ApplyLicenseUI.ApplyLicense();
					UnMarkHyperTextLinks();
					OnDocumentLoaded(EventArgs.Empty);
					break;
				// For a reset, ContentsReset is raised first and the hyperlink marks are cleared
				// only afterwards.
				case EventCode.TX_TEXTRESET:
					ApplyLicenseUI.ApplyLicense();
					OnContentsReset(EventArgs.Empty);
					UnMarkHyperTextLinks();
					break;
				case EventCode.TX_TEXTPARTSHANDLED:
					// Only sets the flag on window; no .NET event is raised for this code.
					window.SetTextPartsHandled(true);
					break;
				case EventCode.TX_HEXPANDED:
					OnHExpanded(EventArgs.Empty);
					break;
				case EventCode.TX_VEXPANDED:
					OnVExpanded(EventArgs.Empty);
					break;
				case EventCode.TX_VSHRUNK:
					OnVShrunk(EventArgs.Empty);
					break;
				case EventCode.TX_HSHRUNK:
					OnHShrunk(EventArgs.Empty);
					break;
				// The control resizes itself to the request only in SimpleControl view mode. In
				// any other mode the request is ignored.
				case EventCode.TX_REQUESTWIDTH:
					if (this.ViewMode == ViewMode.SimpleControl) {
						// WParam is a device-space width, converted to WPF units. The space
						// outside the viewport (ActualWidth minus viewportElement.ActualWidth) is
						// then added, so the viewport itself ends up with the requested width.
						// Example: a request converting to 400, with ActualWidth 520 and viewport
						// width 500, sets Width to 420.
						this.Width = global::App.Automation.PointConversion.DeviceToWpfPoint(this, new NativeMethods.NativePoint((int)e.WParam, 0)).X + this.ActualWidth - viewportElement.ActualWidth;
					}
					break;
				case EventCode.TX_REQUESTHEIGHT:
					if (this.ViewMode == ViewMode.SimpleControl) {
						// Mirrors the width case on the Y axis: the converted WParam height plus
						// ActualHeight minus viewportElement.ActualHeight.
						this.Height = global::App.Automation.PointConversion.DeviceToWpfPoint(this, new NativeMethods.NativePoint(0, (int)e.WParam)).Y + this.ActualHeight - viewportElement.ActualHeight;
					}
					break;
				// Kept apart from the other text-field codes because its args pass true as the
				// last argument, where the others pass false.
				case EventCode.TX_TEXTFIELDDELETED:
					OnTextFieldDeleted(new TextFieldEventArgs(window, (TextPart)e.LParam, (int)e.WParam, true));
					break;
				case EventCode.TX_TEXTFIELDCLICKED:
				case EventCode.TX_TEXTFIELDCREATED:
				case EventCode.TX_TEXTFIELDDOUBLECLICKED:
				case EventCode.TX_TEXTFIELDCHANGED:
				case EventCode.TX_TEXTFIELDENTERED:
				case EventCode.TX_TEXTFIELDLEFT:
					// One args object is shared by whichever of the six handlers below runs.
					TextFieldEventArgs fieldArgs = new TextFieldEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false);

					switch ((EventCode)e.Message.Msg)
					{
						case EventCode.TX_TEXTFIELDCLICKED:
							OnTextFieldClicked(fieldArgs);
							break;
						case EventCode.TX_TEXTFIELDCREATED:
							OnTextFieldCreated(fieldArgs);
							break;
						case EventCode.TX_TEXTFIELDDOUBLECLICKED:
							OnTextFieldDoubleClicked(fieldArgs);
							break;
						case EventCode.TX_TEXTFIELDCHANGED:
							OnTextFieldChanged(fieldArgs);
							break;
						case EventCode.TX_TEXTFIELDENTERED:
							OnTextFieldEntered(fieldArgs);
							break;
						case EventCode.TX_TEXTFIELDLEFT:
							OnTextFieldLeft(fieldArgs);
							break;
						default:
							break;
					}
					break;
				case EventCode.TX_FORMFIELDSETTINGSCHANGED:
					// Form-field, link, header/footer and most kind-specific frame events are
					// skipped while modeProvider reports Design mode. The notification at the top
					// of the method still received the code.
					if (modeProvider.GetMode() != ControlMode.Design)
					{
						OnFormFieldSettingsChanged(new FormFieldEventArgs(window, (TextPart)e.LParam, (int)e.WParam));
					}
					break;
				case EventCode.TX_CHECKFORMFIELDSTATECHANGED:
					if (modeProvider.GetMode() != ControlMode.Design)
					{
						OnFormFieldCheckChanged(new CheckFormFieldEventArgs(window, (TextPart)e.LParam, (int)e.WParam));
					}
					break;
				case EventCode.TX_DATEFORMFIELDSTATECHANGED:
					if (modeProvider.GetMode() != ControlMode.Design)
					{
						OnFormFieldDateChanged(new DateFormFieldEventArgs(window, (TextPart)e.LParam, (int)e.WParam));
					}
					break;
				case EventCode.TX_SELECTIONFORMFIELDSTATECHANGED:
					if (modeProvider.GetMode() != ControlMode.Design)
					{
						OnFormFieldSelectionChanged(new SelectionFormFieldEventArgs(window, (TextPart)e.LParam, (int)e.WParam));
					}
					break;
				case EventCode.TX_TEXTFORMFIELDSTATECHANGED:
					if (modeProvider.GetMode() != ControlMode.Design)
					{
						OnFormFieldTextChanged(new TextFormFieldEventArgs(window, (TextPart)e.LParam, (int)e.WParam));
					}
					break;
				case EventCode.TX_HYPERTEXTLINKCLICKED:
					if (modeProvider.GetMode() != ControlMode.Design)
					{
						OnHypertextLinkClicked(new HypertextLinkEventArgs(window, (TextPart)e.LParam, (int)e.WParam));
					}
					break;
				case EventCode.TX_DOCUMENTLINKCLICKED:
					if (modeProvider.GetMode() != ControlMode.Design)
					{
						OnDocumentLinkClicked(new DocumentLinkEventArgs(window, (TextPart)e.LParam, (int)e.WParam));
					}
					break;
				case EventCode.TX_FRAMECLICKED:
				case EventCode.TX_FRAMEMOVED:
				case EventCode.TX_FRAMESIZED:
				case EventCode.TX_FRAMEDOUBLECLICKED:
				case EventCode.TX_FRAMEDELETED:
				case EventCode.TX_FRAMECREATED:
				case EventCode.TX_TEXTFRAMEACTIVATED:
				case EventCode.TX_TEXTFRAMEDEACTIVATED:
				case EventCode.TX_FRAMERIGHTCLICKED:
				case EventCode.TX_FRAMESELECTED:
				case EventCode.TX_FRAMEDESELECTED:
				case EventCode.TX_DRAWINGACTIVATED:
				case EventCode.TX_DRAWINGDEACTIVATED:
				case EventCode.TX_FRAMELAYOUTCHANGED:
				case EventCode.TX_TEXTFRAMEAPPEARANCECHANGED:
					// Every code in this group builds one FrameEventArgs for the generic frame
					// events below. Created, deleted, activation, drawing-activation and
					// appearance codes raise no generic event; they only reach the kind-specific
					// handlers. The generic events are raised even in Design mode.
					FrameEventArgs frameArgs = new FrameEventArgs(window, (TextPart)e.LParam, (int)e.WParam);

					switch ((EventCode)e.Message.Msg)
					{
						case EventCode.TX_FRAMECLICKED:
							OnFrameClicked(frameArgs);
							break;
						case EventCode.TX_FRAMEDOUBLECLICKED:
							OnFrameDoubleClicked(frameArgs);
							break;
						case EventCode.TX_FRAMEMOVED:
							OnFrameMoved(frameArgs);
							break;
						case EventCode.TX_FRAMERIGHTCLICKED:
							OnFrameRightClicked(frameArgs);
							break;
						case EventCode.TX_FRAMESIZED:
							OnFrameSized(frameArgs);
							break;
						case EventCode.TX_FRAMESELECTED:
							OnFrameSelected(frameArgs);
							break;
						case EventCode.TX_FRAMEDESELECTED:
							OnFrameDeselected(frameArgs);
							break;
						case EventCode.TX_FRAMELAYOUTCHANGED:
							OnFrameLayoutChanged(frameArgs);
							break;
						default:
							break;
					}

					// The native window is queried with the frame's WParam, and the reply is read
					// as a FrameKind. The kind picks which family of events fires after the
					// generic one, and kinds not listed raise nothing more.
					switch ((FrameKind)NativeMethods.SendMessage(window.GetHandle(), 1887, (int)e.WParam, 0))
					{
						// Image events are raised in every mode, unlike the other kinds, which
						// check for Design mode first. Layout, activation and appearance codes
						// have no image event.
						case FrameKind.Image:
							ImageEventArgs imageArgs = new ImageEventArgs(window, (TextPart)e.LParam, (int)e.WParam);

							switch ((EventCode)e.Message.Msg)
							{
								case EventCode.TX_FRAMECLICKED:
									OnImageClicked(imageArgs);
									break;
								case EventCode.TX_FRAMEMOVED:
									OnImageMoved(imageArgs);
									break;
								case EventCode.TX_FRAMESIZED:
									OnImageSized(imageArgs);
									break;
								case EventCode.TX_FRAMEDOUBLECLICKED:
									OnImageDoubleClicked(imageArgs);
									break;
								case EventCode.TX_FRAMECREATED:
									OnImageCreated(imageArgs);
									break;
								case EventCode.TX_FRAMEDELETED:
									OnImageDeleted(imageArgs);
									break;
								case EventCode.TX_FRAMERIGHTCLICKED:
									OnImageRightClicked(imageArgs);
									break;
								case EventCode.TX_FRAMESELECTED:
									OnImageSelected(imageArgs);
									break;
								case EventCode.TX_FRAMEDESELECTED:
									OnImageDeselected(imageArgs);
									break;
								default:
									break;
							}
							break;
						case FrameKind.TextFrame:
							TextFrameEventArgs textFrameArgs;

							// Text frames are the only kind whose activation, deactivation and
							// appearance-change codes get events of their own.
							if (modeProvider.GetMode() != ControlMode.Design)
							{
								textFrameArgs = new TextFrameEventArgs(window, (TextPart)e.LParam, (int)e.WParam);

								switch ((EventCode)e.Message.Msg)
								{
									case EventCode.TX_FRAMECLICKED:
										OnTextFrameClicked(textFrameArgs);
										break;
									case EventCode.TX_FRAMEMOVED:
										OnTextFrameMoved(textFrameArgs);
										break;
									case EventCode.TX_FRAMESIZED:
										OnTextFrameSized(textFrameArgs);
										break;
									case EventCode.TX_FRAMEDOUBLECLICKED:
										OnTextFrameDoubleClicked(textFrameArgs);
										break;
									case EventCode.TX_FRAMECREATED:
										OnTextFrameCreated(textFrameArgs);
										break;
									case EventCode.TX_FRAMEDELETED:
										OnTextFrameDeleted(textFrameArgs);
										break;
									case EventCode.TX_FRAMERIGHTCLICKED:
										OnTextFrameRightClicked(textFrameArgs);
										break;
									case EventCode.TX_TEXTFRAMEACTIVATED:
										OnTextFrameActivated(textFrameArgs);
										break;
									case EventCode.TX_TEXTFRAMEDEACTIVATED:
										OnTextFrameDeactivated(textFrameArgs);
										break;
									case EventCode.TX_FRAMESELECTED:
										OnTextFrameSelected(textFrameArgs);
										break;
									case EventCode.TX_FRAMEDESELECTED:
										OnTextFrameDeselected(textFrameArgs);
										break;
									case EventCode.TX_TEXTFRAMEAPPEARANCECHANGED:
										OnTextFrameAppearanceChanged(textFrameArgs);
										break;
									default:
										break;
								}
							}
							break;
						case FrameKind.Barcode:
							if (modeProvider.GetMode() != ControlMode.Design)
							{
								// The barcode's WPF element is looked up by WParam in
								// window.BarcodeProxies. Dictionary's indexer throws
								// KeyNotFoundException for a missing key, so a proxy must be
								// registered under that id before its frame events arrive here.
								var frameworkElement = (System.Windows.FrameworkElement)((System.Collections.Generic.Dictionary<int, NorvoZo.DataVisualization.ControlProxy>)window.BarcodeProxies)[(int)e.WParam].Component;
								var barcodeArgs = new NorvoZo.DataVisualization.BarcodeEventArgs(window, (TextPart)e.LParam, (int)e.WParam, frameworkElement);
							
								switch ((EventCode)e.Message.Msg)
								{
									case EventCode.TX_FRAMECLICKED:
										OnBarcodeClicked(barcodeArgs);
										break;
									case EventCode.TX_FRAMEMOVED:
										OnBarcodeMoved(barcodeArgs);
										break;
									case EventCode.TX_FRAMEDOUBLECLICKED:
										OnBarcodeDoubleClicked(barcodeArgs);
										break;
									case EventCode.TX_FRAMECREATED:
										OnBarcodeCreated(barcodeArgs);
										break;
									case EventCode.TX_FRAMEDELETED:
										OnBarcodeDeleted(barcodeArgs);
										break;
									case EventCode.TX_FRAMERIGHTCLICKED:
										OnBarcodeRightClicked(barcodeArgs);
										break;
									case EventCode.TX_FRAMESELECTED:
										OnBarcodeSelected(barcodeArgs);
										break;
									case EventCode.TX_FRAMEDESELECTED:
										OnBarcodeDeselected(barcodeArgs);
										break;
									case EventCode.TX_FRAMESIZED:
										// On resize, the frame's size is read back in twips
										// through FrameBase and converted to pixels for the hosted
										// element. BarcodeSized is raised after that, so its
										// handlers see the element already resized.
										var txFrame = new FrameBase(window, (TextPart)e.LParam, (int)e.WParam, FrameKind.Barcode);

										frameworkElement.Width = TwipsConverter.Tw2DotNet(txFrame.Size.Width, MeasuringUnit.Pixel);
										frameworkElement.Height = TwipsConverter.Tw2DotNet(txFrame.Size.Height, MeasuringUnit.Pixel);

										OnBarcodeSized(barcodeArgs);
										break;
								}
							}
							break;
						case FrameKind.Drawing:
							if (modeProvider.GetMode() != ControlMode.Design)
							{
								// Unlike the barcode case, a proxy that is not a ResizableProxy
								// becomes null through the 'as' cast, and every drawing event for
								// it is dropped. A missing key still throws from the indexer.
								var proxy = ((System.Collections.Generic.Dictionary<int, NorvoZo.DataVisualization.ControlProxy>)window.DrawingProxies)[(int)e.WParam] as DrawingSupport.ResizableProxy;

								if (proxy != null)
								{
									var drawingArgs = new NorvoZo.DataVisualization.DrawingEventArgs(window, (TextPart)e.LParam, (int)e.WParam, proxy.Component);

									switch ((EventCode)e.Message.Msg)
									{
										case EventCode.TX_FRAMECLICKED:
											OnDrawingClicked(drawingArgs);
											break;
										case EventCode.TX_FRAMEMOVED:
											OnDrawingMoved(drawingArgs);
											break;
										case EventCode.TX_FRAMEDOUBLECLICKED:
											OnDrawingDoubleClicked(drawingArgs);
											break;
										case EventCode.TX_FRAMECREATED:
											OnDrawingCreated(drawingArgs);
											break;
										case EventCode.TX_FRAMEDELETED:
											OnDrawingDeleted(drawingArgs);
											break;
										case EventCode.TX_FRAMERIGHTCLICKED:
											OnDrawingRightClicked(drawingArgs);
											break;
										case EventCode.TX_FRAMESELECTED:
											OnDrawingSelected(drawingArgs);
											break;
										case EventCode.TX_FRAMEDESELECTED:
											OnDrawingDeselected(drawingArgs);
											break;
										case EventCode.TX_FRAMESIZED:
											// With no hosted component, the whole resize is
											// skipped, DrawingSized included.
											if (proxy.Component != null)
											{
												// The frame's size is read through FrameBase and
												// handed to proxy.SetSize before DrawingSized is
												// raised.
												System.Drawing.Size size = new FrameBase(window, (TextPart)e.LParam, (int)e.WParam, FrameKind.Drawing).Size;
												proxy.SetSize((double)size.Width, size.Height);

												OnDrawingSized(drawingArgs);
											}
											break;
										case EventCode.TX_DRAWINGACTIVATED:
											// documentElement is updated first and the event is
											// raised after it.
											documentElement.ActivateDrawing(proxy);
											OnDrawingActivated(drawingArgs);
											break;
										case EventCode.TX_DRAWINGDEACTIVATED:
											// Deactivation gives documentElement a new
											// DrawingFrame built from the same window, text part,
											// WParam and component as the event args.
											documentElement.DeactivateDrawing(proxy, new NorvoZo.DataVisualization.DrawingFrame(window, (TextPart)e.LParam, (int)e.WParam, proxy.Component));
											OnDrawingDeactivated(drawingArgs);
											break;
									}
								}
							}
							break;
						case FrameKind.SignatureField:
							// Signature fields get only clicked, created, deleted, selected and
							// deselected events. Moves, sizes, double clicks and right clicks are
							// not forwarded for them.
							if (modeProvider.GetMode() != ControlMode.Design)
							{
								var signatureFieldArgs = new SignatureFieldEventArgs(window, (TextPart)e.LParam, (int)e.WParam);

								switch ((EventCode)e.Message.Msg)
								{
									case EventCode.TX_FRAMECLICKED:
										OnSignatureFieldClicked(signatureFieldArgs);
										break;
									case EventCode.TX_FRAMECREATED:
										OnSignatureFieldCreated(signatureFieldArgs);
										break;
									case EventCode.TX_FRAMEDELETED:
										OnSignatureFieldDeleted(signatureFieldArgs);
										break;
									case EventCode.TX_FRAMESELECTED:
										OnSignatureFieldSelected(signatureFieldArgs);
										break;
									case EventCode.TX_FRAMEDESELECTED:
										OnSignatureFieldDeselected(signatureFieldArgs);
										break;
									default:
										break;
								}
							}
							break;
						default:
							break;
					}
					break;
				case EventCode.TX_HEADERFOOTERACTIVATED:
					if (modeProvider.GetMode() != ControlMode.Design)
					{
						// WParam is cast to HeaderFooterType, and LParam is turned into a page
						// number through NativeMethods.GetPageNumber. Focus for this code was
						// already handled in the first switch.
						OnHeaderFooterActivated(new HeaderFooterEventArgs(window, (HeaderFooterType)e.WParam, (int)NativeMethods.GetPageNumber((int)e.LParam)));
					}
					break;
				case EventCode.TX_HEADERFOOTERDEACTIVATED:
					if (modeProvider.GetMode() != ControlMode.Design)
					{
						OnHeaderFooterDeactivated(new HeaderFooterEventArgs(window, (HeaderFooterType)e.WParam, (int)NativeMethods.GetPageNumber((int)e.LParam)));
					}
					break;
				case EventCode.TX_TABLECREATED:
					// A created table always passes 0 as the last argument.
					OnTableCreated(new NorvoZo.TableEventArgs(window, (TextPart)e.LParam, (int)e.WParam, 0));
					break;
				case EventCode.TX_TABLEDELETED:
					// WParam is split between the third and fourth arguments by size. Above
					// Int16.MaxValue (32767) it goes to the third argument with 0 in the fourth;
					// otherwise the reverse. Example: 40000 gives (40000, 0) and 12 gives (0, 12).
					// Deleted tables are reported with a null window.
					OnTableDeleted(new NorvoZo.TableEventArgs(null, (TextPart)e.LParam, e.WParam > Int16.MaxValue ? (int)e.WParam : 0, e.WParam > Int16.MaxValue ? 0 : (int)e.WParam));
					break;
				case EventCode.TX_TABLEFORMATCHANGED:
					// Same split as the deletion case, but the args receive window.
					OnTableFormatChanged(new NorvoZo.TableEventArgs(window, (TextPart)e.LParam, e.WParam > Int16.MaxValue ? (int)e.WParam : 0, e.WParam > Int16.MaxValue ? 0 : (int)e.WParam));
					break;
				case EventCode.TX_XMLNOTWELLFORMED:
				case EventCode.TX_XMLINVALID:
					// Stays null when the native query returns 0, and in that case neither XML
					// event is raised.
					XmlErrorEventArgs xmlArgs = null;
					XmlErrorInfo xmlError = default(XmlErrorInfo);
					// Allocate runs before the try, so an exception thrown by it bypasses the
					// finally. Once it succeeds, the finally always runs Free, even if the query
					// or the args constructor throws.
					xmlError.Allocate();

					try
					{
						// This uses the pObteZo handle, not window.GetHandle().
						if (NativeMethods.SendMessage(this.pObteZo, 1824, 0, ref xmlError) != 0)
						{
							// The args are constructed inside the try, before Free releases the
							// buffer allocated above.
							xmlArgs = new XmlErrorEventArgs(xmlError);
						}
					}
					finally
					{
						xmlError.Free();
					}

					if (xmlArgs != null)
					{
						switch ((EventCode)e.Message.Msg)
						{
							case EventCode.TX_XMLNOTWELLFORMED:
								OnXmlNotWellFormed(xmlArgs);
								break;
							case EventCode.TX_XMLINVALID:
								OnXmlInvalid(xmlArgs);
								break;
							default:
								break;
						}
					}
					break;
				case EventCode.TX_TEXTCONTEXTMENUOPENING:

					// The args receive this control, window, both context menus and modeProvider,
					// and the method reads Cancel back from them once handlers have run.
					TextContextMenuEventArgs textContextMenuArgs = new TextContextMenuEventArgs(this, window, textContextMenu, objectContextMenu, modeProvider);
					OnTextContextMenuOpening(textContextMenuArgs);

					// A handler setting Cancel to true makes the method return 1; otherwise it
					// returns 0.
					ReturnValue = (textContextMenuArgs.Cancel == true ? 1 : 0);

					break;
				case EventCode.TX_MINITOOLBAROPENING:
					// WParam is cast to ContextMenuLocation. Unlike the context menu case, nothing
					// is read back from these args, and the return value stays 0.
					MiniToolbarOpeningEventArgs miniToolbarOpeningArgs = new MiniToolbarOpeningEventArgs((ContextMenuLocation)e.WParam, this, window);
					OnMiniToolbarOpening(miniToolbarOpeningArgs);
					break;
				case EventCode.TX_SUBTEXTPARTCREATED:
					// Of the sub text part events, only deletion passes true as the final
					// argument. The same pattern holds for editable regions, tracked changes,
					// document targets, tables of contents, comments and footnotes below.
					OnSubTextPartCreated(new SubTextPartEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_SUBTEXTPARTDELETED:
					OnSubTextPartDeleted(new SubTextPartEventArgs(window, (TextPart)e.LParam, (int)e.WParam, true));
					break;
				case EventCode.TX_SUBTEXTPARTENTERED:
					OnSubTextPartEntered(new SubTextPartEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_SUBTEXTPARTLEFT:
					OnSubTextPartLeft(new SubTextPartEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_SUBTEXTPARTCLICKED:
					OnSubTextPartClicked(new SubTextPartEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_SUBTEXTPARTDOUBLECLICKED:
					OnSubTextPartDoubleClicked(new SubTextPartEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_EDITABLERANGECREATED:
					OnEditableRegionCreated(new EditableRegionEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_EDITABLERANGEDELETED:
					OnEditableRegionDeleted(new EditableRegionEventArgs(window, (TextPart)e.LParam, (int)e.WParam, true));
					break;
				case EventCode.TX_EDITABLERANGEENTERED:
					OnEditableRegionEntered(new EditableRegionEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					// In ReadOnly edit mode, hyperlink marking is cleared on entering and again on
					// leaving an editable region, as with input paragraph format changes.
					if (_editMode == EditMode.ReadOnly) UnMarkHyperTextLinks();
					break;
				case EventCode.TX_EDITABLERANGELEFT:
					OnEditableRegionLeft(new EditableRegionEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					if (_editMode == EditMode.ReadOnly) UnMarkHyperTextLinks();
					break;
				case EventCode.TX_CANNOTTRACKCHANGE:
					// Neither WParam nor LParam is used for this event.
					CannotTrackChangeEventArgs args = new CannotTrackChangeEventArgs();
					OnCannotTrackChange(args);

					// The sense is opposite to the context menu case: 1 is returned when handlers
					// leave Cancel false, and 0 when they set it true.
					ReturnValue = (args.Cancel == false ? 1 : 0);
					break;
				case EventCode.TX_TRACKEDCHANGECHANGED:
					OnTrackedChangeChanged(new TrackedChangeEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_TRACKEDCHANGECREATED:
					OnTrackedChangeCreated(new TrackedChangeEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_TRACKEDCHANGEDELETED:
					OnTrackedChangeDeleted(new TrackedChangeEventArgs(window, (TextPart)e.LParam, (int)e.WParam, true));
					break;
				case EventCode.TX_TRACKEDCHANGESTATECHANGED:
					OnTrackedChangeStateChanged(new TrackedChangeEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_DOCUMENTTARGETCREATED:
					OnDocumentTargetCreated(new DocumentTargetEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_DOCUMENTTARGETDELETED:
					OnDocumentTargetDeleted(new DocumentTargetEventArgs(window, (TextPart)e.LParam, (int)e.WParam, true));
					break;
				case EventCode.TX_TABLEOFCONTENTSCREATED:
					OnTableOfContentsCreated(new TableOfContentsEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_TABLEOFCONTENTSDELETED:
					OnTableOfContentsDeleted(new TableOfContentsEventArgs(window, (TextPart)e.LParam, (int)e.WParam, true));
					break;
				case EventCode.TX_TABLEOFCONTENTSENTERED:
					OnTableOfContentsEntered(new TableOfContentsEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_TABLEOFCONTENTSLEFT:
					OnTableOfContentsLeft(new TableOfContentsEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_COMMENTCREATED:
					OnCommentCreated(new CommentEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_COMMENTDELETED:
					OnCommentDeleted(new CommentEventArgs(window, (TextPart)e.LParam, (int)e.WParam, true));
					break;
				case EventCode.TX_COMMENTEDTEXTENTERED:
					OnCommentedTextEntered(new CommentEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_COMMENTEDTEXTLEFT:
					OnCommentedTextLeft(new CommentEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_COMMENTTEXTCHANGED:
					OnCommentChanged(new CommentEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_COMMENTSTATECHANGED:
					OnCommentStateChanged(new CommentEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_FOOTNOTECREATED:
					OnFootnoteCreated(new FootnoteEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_FOOTNOTEDELETED:
					OnFootnoteDeleted(new FootnoteEventArgs(window, (TextPart)e.LParam, (int)e.WParam, true));
					break;
				case EventCode.TX_FOOTNOTEREFERENCEMARKENTERED:
					OnFootnoteReferenceMarkEntered(new FootnoteEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				case EventCode.TX_FOOTNOTEREFERENCEMARKLEFT:
					OnFootnoteReferenceMarkLeft(new FootnoteEventArgs(window, (TextPart)e.LParam, (int)e.WParam, false));
					break;
				default:
					break;
			}

			// Zero for every code except the two cases above that assign ReturnValue.
			return ReturnValue;
		}
	}
}
