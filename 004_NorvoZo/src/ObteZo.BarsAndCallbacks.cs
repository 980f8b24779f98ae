/*
 * Connects native messages and callbacks to the managed control. Bar notifications are relayed to
 * up to four child controls, and hooked keyboard and mouse messages become managed events. Font,
 * spell-check, language-range and hyphenation callbacks are answered by raising events or by
 * asking ឰ. The spell-check and language-range callbacks return AllocHGlobal buffers that hold an
 * Int32 count followed by one 16-byte record per item. Control frames are shown and focused on
 * activation; on deactivation they are hidden, and an undo unit is added only if
 * ControlFrame_Changed set yh in between.
 */
namespace NorvoZo
{
	using System;
	using System.Runtime.InteropServices;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;
	using NorvoZo.DataVisualization;

	[Designer("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=25.0.109.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
	[LicenseProvider(typeof(ᜁ.__n69c78427b02d2df401a01d7b))]
	public partial class ObteZo : System.Windows.Forms.Control, IFormattedText, IObteZo, INotifyPropertyChanged
	{
		/// <summary>
		/// Reads the hook structure from LParam. For each of ឲ, ញ, ឪ and yl whose handle exists, it
		/// sends 0x804 with the same WParam, but only if the inner identifier is in that control's
		/// own case list. A control without a handle, or an identifier it does not list, gets
		/// nothing. The lists overlap, so one message can reach several controls.
		/// </summary>
		private void ForwardBarMessage(ref Message message)
		{
			ᜁ.ᝐ hookData = (ᜁ.ᝐ)message.GetLParam(typeof(ᜁ.ᝐ));

			if (ឲ != null && ឲ.IsHandleCreated)
			{
				int messageId = (int)hookData.ᜀ.ᜂ;

				switch (messageId)
				{
					case 0x704:
					case 0x705:
					case 0x708:
					case 0x70C:
					case 0x70F:
					case 0x71B:
					case 0x728:
					case 0x72D:
					case 0x72E:
					case 0x73D:
					case 0x73E:
					case 0x745:
						global::ᜁ.__n18f0819133e0d581d93c0327.ᜀ(ឲ.Handle, 0x804, (int)message.WParam, ref hookData);
						break;
					default:
						break;
				}
			}

			if (ញ != null && ញ.IsHandleCreated)
			{
				int messageId = (int)hookData.ᜀ.ᜂ;

				switch (messageId)
				{
					case 0x704:
					case 0x705:
					case 0x708:
					case 0x70C:
					case 0x70D:
					case 0x70F:
					case 0x717:
					case 0x728:
					case 0x72D:
					case 0x72E:
					case 0x731:
					case 0x732:
					case 0x73D:
					case 0x73E:
					case 0x75B:
					case 0x75E:
					case 0x75F:
					case 0x760:
					case 0x763:
						global::ᜁ.__n18f0819133e0d581d93c0327.ᜀ(ញ.Handle, 0x804, (int)message.WParam, ref hookData);
						break;
					default:
						break;
				}
			}

			if (ឪ != null && ឪ.IsHandleCreated)
			{
				int messageId = (int)hookData.ᜀ.ᜂ;

				switch (messageId)
				{
					case 0x704:
					case 0x705:
					case 0x708:
					case 0x70B:
					case 0x70D:
					case 0x70F:
					case 0x717:
					case 0x719:
					case 0x71F:
					case 0x720:
					case 0x723:
					case 0x728:
					case 0x72D:
					case 0x72E:
					case 0x733:
					case 0x73D:
					case 0x73E:
					case 0x741:
					case 0x742:
					case 0x744:
					case 0x745:
					case 0x75B:
					case 0x75E:
					case 0x75F:
					case 0x760:
					case 0x763:
						global::ᜁ.__n18f0819133e0d581d93c0327.ᜀ(ឪ.Handle, 0x804, (int)message.WParam, ref hookData);

						break;
					default:
						break;
				}
			}

			if (yl != null && yl.IsHandleCreated)
			{
				int messageId = (int)hookData.ᜀ.ᜂ;
				
				switch (messageId)
				{
					case 0x704:
					case 0x705:
					case 0x708:
					case 0x70F:
					case 0x717:
					case 0x71A:
					case 0x71F:
					case 0x720:
					case 0x723:
					case 0x728:
					case 0x72D:
					case 0x72E:
					case 0x733:
					case 0x73D:
					case 0x73E:
					case 0x741:
					case 0x742:
					case 0x743:
					case 0x745:
					case 0x75B:
					case 0x75E:
					case 0x75F:
					case 0x760:
					case 0x763:
						global::ᜁ.__n18f0819133e0d581d93c0327.ᜀ(yl.Handle, 0x804, (int)message.WParam, ref hookData);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Does nothing unless the proxy's Component is a Control. Otherwise it shows the control,
		/// focuses it if it can take focus, calls frame.ᜁ(), clears yh, then calls frame.ᜀ(vu) and
		/// repaints.
		/// </summary>
		internal void ActivateControlFrame(ᜀ.ᜆ frame)
		{
			Control control = ((DataVisualization.ControlProxy)frame).Component as Control;

			if (control != null)
			{
				control.Visible = true;

				if (control.CanFocus)
					control.Focus();

				frame.ᜁ();
			
				// Cleared here so that only changes made while the frame is active set it again
				// via ControlFrame_Changed; DeactivateControlFrame reads it to decide on an undo
				// unit.
				yh = false;
				frame.ᜀ(vu);
				control.Refresh();
			}		
		}

		/// <summary>
		/// Does nothing unless the drawing is a Control. Otherwise it hides the control, makes a
		/// native call on its handle with zero arguments and 0x57, and then calls frame.ᜁ(vu).
		/// </summary>
		private void DeactivateControlFrame(ᜀ.ᜆ frame, DataVisualization.DrawingFrame drawingFrame)
		{
			Control control = drawingFrame.Drawing as Control;

			if (control != null) 
			{
				control.Visible = false;
				
				if (control.Handle != IntPtr.Zero)
					global::ᜁ.__n18f0819133e0d581d93c0327.ᜀ(control.Handle, IntPtr.Zero, 0, 0, 0, 0, 0x57);

				// A frame opened and closed without a change event adds nothing to the undo
				// history.
				if (yh)
					drawingFrame.AddUndoUnit();
				
				frame.ᜁ(vu);
			}
		}

		private void ControlFrame_Changed(object sender, EventArgs e)
		{
			yh = true;
		}

		/// <summary>
		/// When vw is null the option is dropped without an error.
		/// </summary>
		internal void SetOption(ᜁ.ᜊ option, bool value)
		{
			if (vw != null)				
				vw.ᜀ(option, value);
		}

		/// <summary>
		/// Snapshots seven values of vv, calls vv.ᜂ(), then compares each value again. A handler
		/// runs only for a value that flipped, so if nothing changed, no handler is called.
		/// </summary>
		private void UpdatePermissions()
		{
			bool oldPermission1 = vv.ᜁ();
			bool oldPermission2 = vv.ᜂ();
			bool oldPermission3 = vv.ᜃ();
			bool oldAllowFormatting = vv.AllowFormatting;
			bool oldAllowFormattingStyles = vv.AllowFormattingStyles;
			bool oldAllowPrinting = vv.AllowPrinting;
			bool oldReadOnly = vv.ReadOnly;

			vv.ᜂ();

			if (oldPermission1 != vv.ᜁ())
				ᜎ();

			if (oldPermission2 != vv.ᜂ())
				ᜏ();

			if (oldPermission3 != vv.ᜃ())
				ᜐ();

			if (oldAllowFormatting != vv.AllowFormatting)
				yq();

			if (oldAllowFormattingStyles != vv.AllowFormattingStyles)
				ᜑ();

			if (oldAllowPrinting != vv.AllowPrinting)
				ᜌ();

			if (oldReadOnly != vv.ReadOnly)
				ᜍ();
		}

		/// <summary>
		/// Converts the native font name, the proposed substitute and the font list to managed
		/// strings, then raises AdaptFont. The handler's choice is written back only if it differs
		/// from the proposal, appears in the available list and is shorter than 32 characters. The
		/// return value is ព.AdaptFontEvent.
		/// </summary>
		private bool AdaptFontCallback(IntPtr fontName, IntPtr adaptedFontName, IntPtr fontList)
		{
			string fontNameString = Marshal.PtrToStringUni(fontName);
			string adaptedFontNameString = Marshal.PtrToStringUni(adaptedFontName);

			string[] availableFonts = KernelHelper.Ptr2StringArray(global::ᜁ.__n18f0819133e0d581d93c0327.ᜀ(fontList));
			global::ᜁ.__n18f0819133e0d581d93c0327.ᜀ(fontList);

			AdaptFontEventArgs args = new AdaptFontEventArgs(fontNameString, adaptedFontNameString, availableFonts);
			OnAdaptFont(args);

			if (args.AdaptedFontName != adaptedFontNameString)
			{
				foreach (string availableFont in availableFonts)
				{
					if (availableFont == args.AdaptedFontName && args.AdaptedFontName.Length < 32)
					{
						// Copies UTF-16 chars and then writes a zero short after them. Example: a
						// 10-character name fills bytes 0 to 19 and puts the terminator at byte
						// offset 20, so at most 31 characters plus the terminator are written.
						Marshal.Copy(args.AdaptedFontName.ToCharArray(), 0, adaptedFontName, args.AdaptedFontName.Length);
						Marshal.WriteInt16(adaptedFontName, args.AdaptedFontName.Length * 2, (short)0);
						break;
					}
				}
			}

			return ព.AdaptFontEvent;
		}
		
		/// <summary>
		/// Returns IntPtr.Zero when there are no misspelled words or when anything throws.
		/// Otherwise it returns a buffer of (4*n+1)*4 bytes: the count at offset 0, then for word i
		/// its start, inclusive end and 16-bit flags at (4i+1)*4, (4i+2)*4 and (4i+3)*4. Example:
		/// two words give 36 bytes, and the second record starts at byte 20.
		/// </summary>
		private IntPtr SpellCheckCallback(IntPtr text, ushort languageId)
		{
			IntPtr result = IntPtr.Zero;

			try
			{
				string textString = Marshal.PtrToStringUni(text);

				System.Globalization.CultureInfo culture = null;
				try
				{
					// A languageId of 0 selects the invariant culture. An id that CultureInfo
					// rejects leaves culture null, and the check still runs.
					culture = (languageId == 0) ? new System.Globalization.CultureInfo("") : new System.Globalization.CultureInfo((int) languageId);
				}
				catch
				{
				}
			
				// Without ឰ, handlers of SpellCheckText supply the words, and their Start values
				// are written unchanged.
				if (ឰ == null)
				{
					SpellCheckTextEventArgs args = new SpellCheckTextEventArgs(textString, culture);
					OnSpellCheckText(args);

					if (args.MisspelledWords != null && args.MisspelledWords.Length > 0)
					{
						result = Marshal.AllocHGlobal((4 * args.MisspelledWords.Length + 1) * 4);
						Marshal.WriteInt32(result, args.MisspelledWords.Length);
						
						for (int index = 0; index < args.MisspelledWords.Length; index++)
						{
							Marshal.WriteInt32(result, (4 * index + 1) * 4, args.MisspelledWords[index].Start);
							Marshal.WriteInt32(result, (4 * index + 2) * 4, (args.MisspelledWords[index].Start + args.MisspelledWords[index].Length - 1));
							// Value 2 marks IsDuplicate and value 1 marks IsIgnored; a word with
							// both set gets 3.
							Marshal.WriteInt16(result, (4 * index + 3) * 4, (short)(((args.MisspelledWords[index].IsDuplicate) ? 2 : 0) | ((args.MisspelledWords[index].IsIgnored) ? 1 : 0)));
						}
					}
				}
				else
				{
					ឰ.ᜀ(textString, culture);

					int index, start, length, count;
					short flags;
					System.Collections.CollectionBase words = ឰ.ᜁ();
					count = words.Count;

					if (count > 0)
					{
						result = Marshal.AllocHGlobal((4 * count + 1) * 4);
						Marshal.WriteInt32(result, count);
						index = 0;

						foreach (object word in words)
						{
							// Positions from ឰ are shifted up by one on write. On this path only
							// the duplicate value 2 can be set.
							start = ឰ.ᜀ(word) + 1;
							length = ឰ.ᜁ(word);
							flags = (short) ((ឰ.ᜄ(word)) ? 2 : 0);

							Marshal.WriteInt32(result, (4 * index + 1) * 4, start);
							// The end is inclusive: start 5 with length 3 gives end 7.
							Marshal.WriteInt32(result, (4 * index + 2) * 4, (start + length - 1));
							Marshal.WriteInt16(result, (4 * index + 3) * 4, flags);
							index++;
						}
					}
				}
			}
			catch
			{
				// A partly written buffer is freed, so the caller receives Zero rather than a
				// half-filled result.
				if (result != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(result);
					result = IntPtr.Zero;
				}
			}

			return result;
		}
	
		/// <summary>
		/// Uses the same layout as the spell-check result, but each record's last field is a
		/// language id obtained from the range's culture LCID through a native helper, or 0 for a
		/// null culture. It returns Zero when ឰ is null, when there are no ranges, or when anything
		/// throws; reserved is not read.
		/// </summary>
		private IntPtr LanguageRangesCallback(IntPtr text, IntPtr reserved)
		{
			IntPtr result = IntPtr.Zero;

			try
			{			
				string textString = Marshal.PtrToStringUni(text);

				if (ឰ != null)
				{
					ឰ.ᜂ(textString);

					int index, start, length, count;
					ushort languageId;
					System.Globalization.CultureInfo culture;
					System.Collections.CollectionBase ranges = ឰ.ᜂ();
					count = ranges.Count;

					if (count > 0)
					{
						result = Marshal.AllocHGlobal((4 * count + 1) * 4);
						Marshal.WriteInt32(result, count);
						index = 0;

						foreach (object range in ranges)
						{
							// Like the spell-check path, ឰ's start is shifted up by one and the
							// written end is inclusive.
							start = ឰ.ᜂ(range) + 1;
							length = ឰ.ᜃ(range);
							culture = ឰ.ᜀ(range);
							languageId = (culture == null) ? (ushort)0 : global::ᜁ.__n18f0819133e0d581d93c0327.ᜀ(culture.LCID);
							
							Marshal.WriteInt32(result, (4 * index + 1) * 4, start);
							Marshal.WriteInt32(result, (4 * index + 2) * 4, (start + length - 1));
							Marshal.WriteInt16(result, (4 * index + 3) * 4, (short)languageId);
							index++;
						}
					}
				}
			}		
			catch
			{
				if (result != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(result);
					result = IntPtr.Zero;
				}
			}

			return result;
		}

		/// <summary>
		/// The divide position starts at 0, is replaced by ឰ's answer when ឰ exists, and is then
		/// offered to HyphenateWord handlers. The handler's DividePos is kept only if it does not
		/// exceed maxDividePos. Example: with max 4, a handler value of 6 leaves the earlier value
		/// in place. If an exception occurs, the last value assigned is returned.
		/// </summary>
		private ushort HyphenateCallback(IntPtr word, ushort maxDividePos, ushort unused1, IntPtr unusedPointer, bool unusedFlag, ushort languageId)
		{
			ushort dividePos = 0;

			try
			{
				string wordString = Marshal.PtrToStringUni(word);
				System.Globalization.CultureInfo culture = null;

				try
				{
					culture = (languageId == 0) ? new System.Globalization.CultureInfo("") : new System.Globalization.CultureInfo(languageId);
				}
				catch
				{
				}
			
				if (ឰ != null)
				{
					dividePos = (ushort) ឰ.ᜀ(wordString, maxDividePos, culture);
				}

				HyphenateWordEventArgs args = new HyphenateWordEventArgs(wordString, maxDividePos, dividePos, culture);
				OnHyphenateWord(args);

				if (args.DividePos <= maxDividePos)
					dividePos = (ushort) (args.DividePos);
			}
			catch
			{
			}

			return dividePos;
		}

		/// <summary>
		/// Transparent throws InvalidOperationException with the ERR_TRANSPARENT text unless
		/// viewMode is Design. In Design mode it turns on UserPaint and
		/// SupportsTransparentBackColor and passes 0x8000 for option 1157. Any other color turns
		/// both styles off and passes 1.
		/// </summary>
		private void ApplyBackColor(Color color, ViewMode viewMode)
		{			
			if (color == Color.Transparent) 
			{
				if (viewMode != ViewMode.Design)
					throw new System.InvalidOperationException(vl.GetString("ERR_TRANSPARENT"));

				SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
				
				vw.ᜀ((ᜁ.__n9ba8e90e2376b82eff7294a5)1157, 0x8000, 0);
			}
			else 
			{
				SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, false);
				vw.ᜀ((ᜁ.__n9ba8e90e2376b82eff7294a5)1157, 1, 0);
			}

		}
		
		/// <summary>
		/// Sets 1 or 0x8000 for the horizontal state and 2 or 0x4000 for the vertical state, plus
		/// 4. Examples: Both gives 7, Vertical alone gives 0x8006, and None gives 0xC004.
		/// </summary>
		private int ScrollBarFlags
		{
			get
			{
				return ((ឫ == ScrollBars.Horizontal || ឫ == ScrollBars.Both) ? 1 : 0x8000) | ((ឫ == ScrollBars.Vertical || ឫ == ScrollBars.Both) ? 2 : 0x4000) | 4;
			}
		}

		/// <summary>
		/// Skips a null bar; otherwise it sends 0x7FA to the bar with a value built from 0 and
		/// 0x704 and this control's handle.
		/// </summary>
		private void AttachBar(Control bar)
		{
			if (bar != null)
				global::ᜁ.__n18f0819133e0d581d93c0327.ᜀ(bar.Handle, 0x7FA, global::ᜁ.__n18f0819133e0d581d93c0327.ᜀ(0, 0x704), this.Handle);
		}

		/// <summary>
		/// Skips a null bar; otherwise it makes the native call with 10 and two zeros on the bar's
		/// handle.
		/// </summary>
		private void DetachBar(Control bar)
		{
			if (bar != null)
				global::ᜁ.__n18f0819133e0d581d93c0327.ᜀ(bar.Handle, 10, 0, 0);
		}

		/// <summary>
		/// Unpacks an inner message (id ᜀ, wParam ᜁ, lParam ᜂ) from the hook structure and replays
		/// it through managed handling. Result starts at 0 and becomes 1 only where a branch sets
		/// it.
		/// </summary>
		private void ForwardInputMessage(ref Message message)
		{
			const int WM_CONTEXTMENU = 0x007B;
			const int WM_KEYDOWN = 0x0100;
			const int WM_KEYUP = 0x0101;
			const int WM_CHAR = 0x0102;
			const int WM_SYSKEYDOWN = 0x0104;
			const int WM_SYSKEYUP = 0x0105;
			const int WM_MOUSEMOVE = 0x0200;
			const int WM_LBUTTONDOWN = 0x0201;
			const int WM_LBUTTONUP = 0x0202;
			const int WM_LBUTTONDBLCLK = 0x0203;
			const int WM_RBUTTONDOWN = 0x0204;
			const int WM_RBUTTONUP = 0x0205;
			const int WM_RBUTTONDBLCLK = 0x0206;
			const int WM_MBUTTONDOWN = 0x0207;
			const int WM_MBUTTONUP = 0x0208;
			const int WM_MBUTTONDBLCLK = 0x0209;

			ᜁ.ᝑ hookData = (ᜁ.ᝑ)message.GetLParam(typeof(ᜁ.ᝑ));

			message.Result = new IntPtr(0);
			
			MouseButtons button = System.Windows.Forms.MouseButtons.None;
			int clicks = 0;
			Message forwarded;

			switch (hookData.ᜀ)
			{
				case WM_KEYDOWN: 
				case WM_KEYUP: 
				case WM_CHAR:
				case WM_SYSKEYDOWN:
				case WM_SYSKEYUP:
					forwarded = Message.Create(message.HWnd, hookData.ᜀ, hookData.ᜁ, hookData.ᜂ);
					// The bool from ProcessKeyMessage becomes Result 1 or 0.
					message.Result = new IntPtr((ProcessKeyMessage(ref forwarded)) ? 1 : 0);
					break;
				case WM_LBUTTONDOWN:
				case WM_LBUTTONDBLCLK:
				case WM_RBUTTONDOWN:
				case WM_RBUTTONDBLCLK:
				case WM_MBUTTONDOWN:
				case WM_MBUTTONDBLCLK:
					switch (hookData.ᜀ)
					{
						case WM_LBUTTONDOWN:
							button = System.Windows.Forms.MouseButtons.Left;
							clicks = 1;
							break;

						case WM_MBUTTONDOWN:
							button = System.Windows.Forms.MouseButtons.Middle;
							clicks = 1;
							break;

						case WM_RBUTTONDOWN:
							button = System.Windows.Forms.MouseButtons.Right;
							clicks = 1;
							break;

						case WM_LBUTTONDBLCLK:
							button = System.Windows.Forms.MouseButtons.Left;
							clicks = 2;
							break;

						case WM_MBUTTONDBLCLK:
							button = System.Windows.Forms.MouseButtons.Middle;
							clicks = 2;
							break;

						case WM_RBUTTONDBLCLK:
							button = System.Windows.Forms.MouseButtons.Right;
							clicks = 2;
							break;

						default:
							break;
					}
					
					// A disabled control raises no mouse event here, but Result can still become 1
					// through the UserMouse check below.
					if (Enabled)
					{
						// x is the low 16 bits of lParam and y the next 16; for example,
						// 0x00200010 gives x 16 and y 32.
						OnMouseDown(new System.Windows.Forms.MouseEventArgs(button, clicks, (int)(long)hookData.ᜂ & 0xFFFF, (int)(long)hookData.ᜂ >> 16 & 0xFFFF, 0));
					}
					
					if (GetStyle(System.Windows.Forms.ControlStyles.UserMouse))
						message.Result = new IntPtr(1);
					break;
			
				case WM_MOUSEMOVE: 
					// Mouse moves are raised even when the control is disabled, with the current
					// Control.MouseButtons and 0 clicks.
					OnMouseMove(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.Control.MouseButtons, 0, (int)(long)hookData.ᜂ & 0xFFFF, (int)(long)hookData.ᜂ >> 16 & 0xFFFF, 0));
					break;

				case WM_LBUTTONUP:
				case WM_RBUTTONUP:
				case WM_MBUTTONUP:
					switch (hookData.ᜀ)
					{
						case WM_LBUTTONUP:
							button = System.Windows.Forms.MouseButtons.Left;
							clicks = 1;
							break;

						case WM_MBUTTONUP:
							button = System.Windows.Forms.MouseButtons.Middle;
							clicks = 1;
							break;

						case WM_RBUTTONUP:
							button = System.Windows.Forms.MouseButtons.Right;
							clicks = 1;
							break;

						default:
							break;
					}

					if (Enabled)
					{
						OnMouseUp(new System.Windows.Forms.MouseEventArgs(button, clicks, (int)(long)hookData.ᜂ & 0xFFFF, (int)(long)hookData.ᜂ >> 16 & 0xFFFF, 0));
					}

					if (GetStyle(System.Windows.Forms.ControlStyles.UserMouse))
						message.Result = new IntPtr(1);
					break;

				// The message is passed to base.WndProc only when ContextMenuStrip is set;
				// otherwise Result stays 0.
				case WM_CONTEXTMENU:
					if (ContextMenuStrip != null)
					{	
						forwarded = Message.Create(message.HWnd, hookData.ᜀ, hookData.ᜁ, hookData.ᜂ);
						base.WndProc ( ref forwarded );
						message.Result = new IntPtr(1);
					}
					break;

				default:
					break;
			}
		}
	}
}
