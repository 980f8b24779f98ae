/*
 * Exposes one text part of an ObteZo control to UI Automation clients through the text and value
 * patterns. Each range it returns is a TextRangeProvider built from start and end offsets plus the
 * control, peer and text part stored at construction. Most members first check ajf.ajw.ᜀ() and
 * return null, return an empty array or throw when it gives null. Value reads and writes the text
 * part as XML through SaveSettings and LoadSettings.
 */
namespace App.Automation
{
	using System;
	using Engine = global::ᜀ.__nb6eea3cacf391cd8c663cef7;

	using System.Windows.Automation.Provider;
	using System.Windows.Automation.Peers;

	using NorvoZo.DocumentServer;

	using NorvoZo;
	using NorvoZo.WPF;


	using System.Windows;
	using System.Windows.Media;

    using System.Windows.Automation;


	partial class AutomationTextProvider : ITextProvider, IValueProvider
	{
		TextPart textPart;
		ObteZo ajf;
		UIElementAutomationPeer peer;	// peer that originated this provider.

		/// <summary>
		/// None of the arguments is checked for null here, yet later members dereference ajf and
		/// peer.
		/// </summary>
		internal AutomationTextProvider(UIElementAutomationPeer e, ObteZo s, TextPart x)
		{
			peer=e;
			ajf=s;
			textPart = x;
		}

		/// <summary>
		/// Returns null while ajf.ajw.ᜀ() gives no text, so clients must handle a missing document
		/// range.
		/// </summary>
		ITextRangeProvider ITextProvider.DocumentRange
		{
			get
			{
				if (ajf.ajw.ᜀ() == null) return null;

				// The returned length is used as the end offset, so the document range covers
				// offsets 0 to length.
				int length = ajf.ajw.ᜀ(textPart, 1136, 0, 0);

				return new TextRangeProvider(ajf,0, length, peer, textPart);
			}
		}

		SupportedTextSelection ITextProvider.SupportedTextSelection
		{
			get
			{
				return SupportedTextSelection.Single; // wpf control does not support multiple selections
			}
		}

		ITextRangeProvider[] ITextProvider.GetSelection()
		{
			if (ajf.ajw.ᜀ() == null) return null;

			int start;
			int length;

			// The call yields a start and a length, while TextRangeProvider takes an end offset,
			// so start 5 with length 3 becomes the range 5 to 8.
			ajf.ajw.ᜀ(textPart, out start, out length);

			return new ITextRangeProvider[] { new TextRangeProvider(ajf, start, start + length, peer, textPart) };
		}


		ITextRangeProvider[] ITextProvider.GetVisibleRanges()
		{
			ITextRangeProvider[] ranges = null;

			if (ajf.ajw.ᜀ() != null)
			{
				var controlArea = new global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect();

				Engine.ᜀ(ajf.ajw.ᜀ(), ref controlArea);

				// calculate the control area position
				var start = this.GetPositionFromPoint(new global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativePoint());
				// Either lookup may return -1; in that case ranges stays null and the method
				// returns an empty array rather than null.
				var end = this.GetPositionFromPoint(new global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativePoint(controlArea.ᜂ, controlArea.ᜃ));

				if (start != -1 && end != -1)
				{
					ranges = new ITextRangeProvider[] { new TextRangeProvider(ajf,start, end, peer, textPart) };
				}
			}

			return ranges == null ? new ITextRangeProvider[0] : ranges;
		}

		ITextRangeProvider ITextProvider.RangeFromPoint(Point e)
		{
			// Unlike DocumentRange, a missing ajv or ajw result throws here instead of returning
			// null.
			if ((object)ajf.ajv == null || ajf.ajw.ᜀ() == null)
				throw new InvalidOperationException();

			// Convert from WPF to ObteZo coordinates. 
			Point controlPoint = ajf.PointFromScreen(e);
			// The screen point goes through control coordinates to a device-pixel NativePoint,
			// which is then tested against the native rectangle.
			global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativePoint s = PointConversion.WpfToDevicePixels(ajf, controlPoint);

			var controlArea = new global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativeRect();

			Engine.ᜀ(ajf.ajw.ᜀ(), ref controlArea);

			// trying to select the control area and we aren't.
			if (controlArea.ᜀ().Contains(new System.Drawing.Point(s.ᜀ, s.ᜁ)) == false)
				throw new InvalidOperationException();

			int position = this.GetPositionFromPoint(s);

			if (position == -1) throw new InvalidOperationException();

			// Start and end are equal, so the result is an empty range at the hit position.
			return new TextRangeProvider(ajf,position, position, peer, textPart);
		}

		ITextRangeProvider ITextProvider.RangeFromChild(IRawElementProviderSimple e)
		{
			// Child elements are not supported, so this always throws.
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Any EditMode other than Edit counts as read-only.
		/// </summary>
		bool IValueProvider.IsReadOnly { get { return ajf.EditMode != EditMode.Edit; } }

		string IValueProvider.Value
		{
			get
			{
				string text = "";
                NorvoZo.SaveSettings settings = new SaveSettings();
                settings.TextPart = this.textPart;
                settings.ᜀ(out text, StringStreamType.XMLFormat, ajf.ajw, default(global::ᜀ.TextEncoding));
				return text;
			}
		}

		void IValueProvider.SetValue(string e)
		{
			if (peer.IsEnabled() == false) throw new System.Windows.Automation.ElementNotEnabledException();
			if (ajf.EditMode != EditMode.Edit) throw new System.Windows.Automation.ElementNotEnabledException();
			// The enabled and edit-mode checks run first, so a disabled element reports
			// ElementNotEnabledException even when the value is null.
			if (e == null) throw new System.ArgumentNullException("value");

            var settings = new LoadSettings();
            settings.TextPart = this.textPart;
            settings.ᜀ(e, StringStreamType.XMLFormat, this.ajf.ajw, default(global::ᜀ.TextEncoding), null);
		}

		private int GetPositionFromPoint(global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativePoint e)
		{
			// Returns -1 when no position is found, which each caller checks.
			return ajf.ajw.ᜀ(textPart, (global::ᜀ.SelectionAction)1215, global::ᜀ.__nb6eea3cacf391cd8c663cef7.ᜀ(0, 1), ref e);
		}

	}

}
