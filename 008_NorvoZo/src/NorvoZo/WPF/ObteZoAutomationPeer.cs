/*
 * Exposes an ObteZo's document to UI Automation as a Document control whose children are the base
 * children plus the peers of its header/footer and text-frame elements. The constructor builds
 * that element list through findPeers and subscribes to ObteZo events. Creating or deleting a
 * frame or header/footer rebuilds the list. Activation and focus changes set ObteZo.TextPart and
 * move activePeer. Text and input-position changes raise text-changed or selection-changed events
 * on whichever peer is active. activePeer starts as this peer, which stands for the Body part.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using App.Automation;

namespace NorvoZo.WPF
{
	public partial class ObteZoAutomationPeer : FrameworkElementAutomationPeer
	{
		private ObteZo obteZo;
		private ObteZoDocument textDocument;
		private List<TextPartElement> peerEntries;
		/// <summary>
		/// Receives text and selection events; it falls back to this peer whenever the active part
		/// has no child peer.
		/// </summary>
		private UIElementAutomationPeer activePeer;
		private AutomationTextProvider textPatternProvider;

	#region "public methods"

		public ObteZoAutomationPeer( ObteZoDocument document, ObteZo obteZo )
			: base( document )
		{
			peerEntries = new List<TextPartElement>();

			textDocument = document;

			this.obteZo = obteZo;
			textPatternProvider = new AutomationTextProvider( this, obteZo,
				TextPart.Body );

			// Set before the handlers are attached, so obteZo_Changed and
			// obteZo_InputPositionChanged never dereference null.
			activePeer = this;
			findPeers();

			this.obteZo.FocusChanged += new EventHandler( this.obteZo_FocusChanged );

			this.obteZo.TextFrameActivated += new TextFrameEventHandler( this.activeObjectChanged );
			this.obteZo.HeaderFooterActivated += new HeaderFooterEventHandler( this.activeObjectChanged );

			this.obteZo.InputPositionChanged += new EventHandler( this.obteZo_InputPositionChanged );
			this.obteZo.Changed += new EventHandler( this.obteZo_Changed );

			this.obteZo.TextFrameCreated += new TextFrameEventHandler( this.findPeers );
			this.obteZo.TextFrameDeleted += new TextFrameEventHandler( this.findPeers );
			this.obteZo.HeaderFooterCreated += new EventHandler( this.findPeers );
			this.obteZo.HeaderFooterDeleted += new EventHandler( this.findPeers );
		}

		protected override string GetClassNameCore()
		{
			return "NorvoZo.WPF.ObteZo";
		}

		protected override string GetNameCore()
		{
			return "";
		}

		protected override string GetAutomationIdCore()
		{
			return obteZo.NorvoZoInternal.GetUniqueId().ToString();
		}

		protected override AutomationControlType  GetAutomationControlTypeCore()
		{
			return AutomationControlType.Document;
		}

		protected override Boolean HasKeyboardFocusCore()
		{
			return textDocument.IsKeyboardFocused && obteZo.TextPart == TextPart.Body;
		}

		public override Object GetPattern( PatternInterface patternInterface )
		{
			if( patternInterface == PatternInterface.Value ||
							patternInterface == PatternInterface.Text )
				return textPatternProvider;
			else
				return base.GetPattern( patternInterface );
		}

		protected override List<AutomationPeer> GetChildrenCore()
		{
			List<AutomationPeer> items = base.GetChildrenCore();

			// Entries whose peer is null are skipped. items is created here only if the base
			// returned null and a peer is actually added, so the result can still be null.
			foreach( TextPartElement table in peerEntries )
				if( table.TextPartPeer != null )
				{
					if( items == null ) items = new List<AutomationPeer>();

					items.Add( table.TextPartPeer );
				}

			return items;
		}

	#endregion

	#region "private methods"

		private void obteZo_Changed( object sender, EventArgs e )
		{
			activePeer.RaiseAutomationEvent( AutomationEvents.TextPatternOnTextChanged );
		}

		private void obteZo_InputPositionChanged( object sender, EventArgs e )
		{
			activePeer.RaiseAutomationEvent( AutomationEvents.TextPatternOnTextSelectionChanged );
		}

		private void obteZo_FocusChanged( object sender, EventArgs e )
		{
			focusChanged( TextPart.Body );
		}

		private void activeObjectChanged( object sender, HeaderFooterEventArgs e )
		{
			focusChanged( e.HeaderFooter.GetTextPart() );
		}

		private void activeObjectChanged( object sender, TextFrameEventArgs e )
		{
			focusChanged( e.TextFrame.GetTextPart() );
		}

		private void findPeers( object sender, EventArgs e )
		{
			findPeers();
		}

		private void findPeers()
		{
			// The list is rebuilt from scratch, so entries from the previous call are dropped
			// rather than merged.
			peerEntries.Clear();

			if( obteZo.TextParts != null )
				foreach( Object part in obteZo.TextParts )
				{
					if( part is HeaderFooter )
						peerEntries.Add( new TextPartElement( obteZo, ( ( HeaderFooter )part ).GetTextPart() ) );

					if( part is TextFrame )
						peerEntries.Add( new TextPartElement( obteZo, ( ( TextFrame )part ).GetTextPart() ) );
				}

			// Peers are created right after the list is filled, before GetChildrenCore or findPeer
			// read the entries.
			foreach( TextPartElement peer in peerEntries )
				UIElementAutomationPeer.CreatePeerForElement( peer );
		}

		private void focusChanged( TextPart part )
		{
			// TextPart is written first, so HasKeyboardFocusCore on this peer and on the child
			// peers already reflects the new part when the focus event is raised.
			obteZo.TextPart = part;

			activePeer = findPeer( part );

			activePeer.RaiseAutomationEvent( AutomationEvents.AutomationFocusChanged );
		}

		/// <summary>
		/// Example: TextPart.Body, or a frame part with no entry or with a null peer, yields this
		/// peer; only a matching entry that has a peer returns that child.
		/// </summary>
		private UIElementAutomationPeer findPeer( TextPart part )
		{
			if( part == TextPart.Body ) return this;

			foreach( TextPartElement peer in peerEntries )
				if( peer.Part == part && peer.TextPartPeer != null ) return peer.TextPartPeer;

			return this;
		}

	#endregion

	#region "internal methods"

		internal IRawElementProviderSimple ToProvider()
		{
			return ProviderFromPeer( this );
		}

		internal UIElement GetOwnerFromProvider( IRawElementProviderSimple provider )
		{
			AutomationPeer peer = PeerFromProvider( provider );
			if( peer is ObteZoAutomationPeer )
				return ( ( ObteZoAutomationPeer )peer ).Owner;

			return null;
		}

	#endregion

	}
}
