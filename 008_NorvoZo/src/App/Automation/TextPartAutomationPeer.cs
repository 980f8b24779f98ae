/*
 * Exposes one text part of an ObteZo (a header/footer or a numbered text frame) to UI Automation
 * as an Edit control. Its class name and automation id come from the part. It reports keyboard
 * focus only when the document has focus and the ObteZo's current TextPart equals this part. Value
 * and Text pattern requests go to an AutomationTextProvider built once, in the constructor, for
 * that part.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace App.Automation
{
	internal partial class TextPartAutomationPeer : UIElementAutomationPeer
	{
		private NorvoZo.WPF.ObteZo obteZo;
		private NorvoZo.TextPart textPart;
		private AutomationTextProvider textPatternProvider;

		#region "public methods"

		internal TextPartAutomationPeer( UIElement owner, NorvoZo.WPF.ObteZo auxObteZo, NorvoZo.TextPart part )
			: base( owner)
		{
			obteZo = auxObteZo;

			this.textPart = part;

			this.textPatternProvider = new AutomationTextProvider( this, auxObteZo, this.textPart );
		}

		protected override string GetClassNameCore()
		{
			switch( this.textPart )
			{
				case NorvoZo.TextPart.HeaderFooter : return "NorvoZo.HeaderFooter";
				default: return "NorvoZo.TextFrame";
			}
		}

		protected override string GetNameCore()
		{
			return "";
		}

		protected override string GetAutomationIdCore()
		{
			switch( this.textPart )
			{
				case NorvoZo.TextPart.HeaderFooter: return obteZo.Name + " HeaderFooter";
				// Parts other than the header/footer put the enum's numeric value into the id, so
				// frames with different TextPart values get different ids within one ObteZo.
				default: return obteZo.Name + " TextFrame " + ( ( int )this.textPart ).ToString();
			}
		}

		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Edit;
		}

		protected override Boolean HasKeyboardFocusCore()
		{
			return obteZo.TextDocument.IsKeyboardFocused && this.textPart == obteZo.TextPart;
		}

		public override Object GetPattern( PatternInterface patternInterface )
		{
			// Both patterns return the same provider instance, which was created once for this
			// peer.
			if( patternInterface == PatternInterface.Value ||
							patternInterface == PatternInterface.Text )
				return this.textPatternProvider;
			else
				return base.GetPattern( patternInterface );
		}

		#endregion

		#region "internal methods"

		internal IRawElementProviderSimple ToProvider()
		{
			return ProviderFromPeer( this );
		}

		internal UIElement FromProvider( IRawElementProviderSimple provider )
		{
			AutomationPeer peer = PeerFromProvider( provider );
			if( peer is TextPartAutomationPeer )
				return ( ( TextPartAutomationPeer )peer ).Owner;

			return null;
		}

		#endregion
	}
}
