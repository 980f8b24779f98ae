using System;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Collections.Generic;
using System.Windows;
using ObteZoAutomation;

namespace NorvoZo.WPF
{
	/// <summary>
	/// This class represents a peer.
	/// 
	/// This automation peer has the type of <see cref="ObteZoDocument"/>,
	/// because the <see cref="ObteZoDocument"/> element will be accessed by UI automation.
	/// 
	/// The <see cref="ObteZoAutomationPeer"/> exposes the document of a ObteZo
	/// and its header/footer and text frame parts to automation clients.
	/// </summary>
	public class ObteZoAutomationPeer : System.Windows.Automation.Peers.FrameworkElementAutomationPeer
	{
		/// <summary>
		/// List of parts (headers, footers and text frames) to display.
		/// </summary>
		private List<PeerEntry> parts = new List<PeerEntry>();

		/// <summary>
		/// Reference to the ObteZoDocument.
		/// </summary>
		ObteZoDocument document;

		/// <summary>
		/// Reference to the ObteZo.
		/// </summary>
		ObteZo obteZo;

		/// <summary>
		/// Reference to the value provider.
		/// </summary>
		private TextPatternProvider valueProvider;

		/// <summary>
		/// Reference to the peer of the active text part.
		/// </summary>
		UIElementAutomationPeer currentPattern = null;


		/// <summary>
		/// Construct a ObteZoAutomationPeer.
		/// </summary>
		/// <param name="document">
		/// The ObteZoDocument with which to associate this automation peer.
		/// </param>
		/// <param name="obteZo">
		/// The ObteZo with which to associate this automation peer.
		/// </param>
		public ObteZoAutomationPeer(ObteZoDocument document, ObteZo obteZo) : base(document)
		{
			this.document = document;
			this.obteZo = obteZo;

			// The same provider answers both the Value and Text patterns, and it is always bound
			// to the body part; header, footer and frame parts are reached through their own
			// peers.
			this.valueProvider = new TextPatternProvider(this, obteZo, TextPart.Body);
			// Until another part is activated, text and selection events are raised on this peer,
			// which stands for the body.
			this.currentPattern = this;

			// Part peers must exist before the handlers below can map an activated part to its
			// peer; otherwise every focus event would fall back to this peer.
			this.SetParts();			

			this.obteZo.FocusChanged += obteZo_FocusChanged;
			this.obteZo.TextFrameActivated += obteZo_ActiveTextFrameChanged;
			this.obteZo.HeaderFooterActivated += ObteZo_HeaderFooterActivated;
			this.obteZo.InputPositionChanged += obteZo_InputPositionChanged;
			this.obteZo.Changed += obteZo_Changed;
			this.obteZo.TextFrameCreated += obteZo_TextFramePartsChanged;
			this.obteZo.TextFrameDeleted += obteZo_TextFramePartsChanged;
			// Creating or deleting a header, footer or frame rebuilds the whole part list, so
			// child peers always match the control's current parts.
			this.obteZo.HeaderFooterCreated += obteZo_HeaderFooterPartsChanged; ;
			this.obteZo.HeaderFooterDeleted += obteZo_HeaderFooterPartsChanged;
		}

		/// <summary>
		/// The type of AutomationPeer that is instantiated.
		/// </summary>
		protected override string GetClassNameCore()
		{
			return "NorvoZo.WPF.ObteZo";
		}

		/// <summary>
		/// To satisfy System.Windows.Automation.Peers.FrameworkElementAutomationPeer.GetNameCore().
		/// </summary>
		protected override string GetNameCore()
		{
			return "";
		}
		
		/// <summary>
		/// To satisfy System.Windows.Automation.Peers.FrameworkElementAutomationPeer.GetAutomationIdCore().
		/// </summary>
		protected override string GetAutomationIdCore()
		{
			// The view id keeps the automation id stable for this view, while the name is left
			// empty.
			return this.obteZo.ViewId.ToString();
		}
		
		/// <summary>
		/// The system calls this method by default when it determines the control type of the element. 
		/// </summary>
		/// <returns>
		/// Returns System.Windows.Automation.Peers.AutomationControlType.Document.
		/// </returns>
		protected override AutomationControlType GetAutomationControlTypeCore()
		{			
			return AutomationControlType.Document;
		}
		

		/// <summary>
		/// Indicates whether the document has the keyboard focus with the main text active.
		/// </summary>
		/// <returns>True if the document is keyboard focused and the body text part is active.</returns>
		protected override bool HasKeyboardFocusCore()
		{
			// Focus is reported here only while the body is active; when a header, footer or frame
			// is active, its own peer represents the focus instead.
			return this.document.IsKeyboardFocused && this.obteZo.TextPart == TextPart.Body;
		}

		/// <summary>
		/// Overridable method that gives an automation peer the opportunity to return a supported pattern.
		/// </summary>
		/// <param name="patternInterface">A value from the System.Windows.Automation.Peers.PatternInterface enumeration.</param>
		public override object GetPattern(PatternInterface patternInterface)
		{
			switch (patternInterface)
			{
				case PatternInterface.Value:
				case PatternInterface.Text:
					return valueProvider;
				default:
					return base.GetPattern(patternInterface);
			}
		}

		/// <summary>
		/// Called by System.Windows.Automation.Peers.AutomationPeer.GetChildren().
		/// 
		/// The child elements of the automation peer typically have a logical real-life
		/// correspondence. It is up to the provider to define what this correspondence is,
		/// because those child elements must return peers.
		/// </summary>
		/// <returns>A list of child System.Windows.Automation.Peers.AutomationPeer elements. </returns>
		protected override List<AutomationPeer> GetChildrenCore()
		{
			// The base list may be null when the element has no visual children, so it is created
			// only once a part peer needs adding.
			List<AutomationPeer> list = base.GetChildrenCore();
			foreach (PeerEntry tbap in parts)
			{
				if (tbap.Peer != null)
				{
					if (list == null)
					{
						list = new List<AutomationPeer>();
					}
					list.Add(tbap.Peer);
				}
			}
			return list;
		}
		
		/// <summary>
		/// Changed event handler.
		/// </summary>
		void obteZo_Changed(object sender, EventArgs e)
		{
			// Raised on the peer of the active part, so clients read the change from the header,
			// footer or frame being edited rather than always from the body.
			this.currentPattern.RaiseAutomationEvent(AutomationEvents.TextPatternOnTextChanged);
		}

		/// <summary>
		/// InputPositionChanged event handler.
		/// </summary>
		private void obteZo_InputPositionChanged(object sender, EventArgs e)
		{
			this.currentPattern.RaiseAutomationEvent(AutomationEvents.TextPatternOnTextSelectionChanged);
		}

		/// <summary>
		/// FocusChanged event handler.
		/// </summary>
		void obteZo_FocusChanged(object sender, EventArgs e)
		{
			// Any focus change resets the control to the body part, even when focus moves away
			// from the control.
			this.obteZo_PartChanged(TextPart.Body);
		}

		/// <summary>
		/// HeaderFooterActivated event handler.
		/// </summary>
		void ObteZo_HeaderFooterActivated(object sender, HeaderFooterEventArgs e)
		{
			this.obteZo_PartChanged(e.HeaderFooter.Part);
		}

		/// <summary>
		/// ActiveTextFrameChanged event handler.
		/// </summary>
		void obteZo_ActiveTextFrameChanged(object sender, TextFrameEventArgs e)
		{
			this.obteZo_PartChanged(e.TextFrame.Part);
		}

		/// <summary>
		/// TextFramePartsChanged event handler.
		/// </summary>
		void obteZo_TextFramePartsChanged(object sender, EventArgs e)
		{
			this.SetParts();
		}

		/// <summary>
		/// HeaderFooterPartsChanged event handler.
		/// </summary>
		void obteZo_HeaderFooterPartsChanged(object sender, EventArgs e)
		{
			this.SetParts();
		}

		/// <summary>
		/// Create AutomationPeers for parts.
		/// </summary>
		void SetParts()
		{
			// The list is rebuilt from scratch on every change, so a deleted part leaves no stale
			// peer behind.
			this.parts.Clear();

			TextPartCollection parts = obteZo.TextParts;

			if (parts != null)
				foreach (object o in obteZo.TextParts)
				{
					// A part can be a header/footer or a frame; any other object in the collection
					// is ignored.
					if (o is HeaderFooter)
						this.parts.Add(new PeerEntry(obteZo, ((HeaderFooter)o).Part));

					if (o is TextFrame)
						this.parts.Add(new PeerEntry(obteZo, ((TextFrame)o).Part));
				}
			
			// Peers are created only after the list is complete, so each entry's Peer is set
			// before GetChildrenCore or GetAutomationPeerFromTextPart read it.
			foreach (PeerEntry peer in this.parts)
				FrameworkElementAutomationPeer.CreatePeerForElement(peer);
		}
		
		/// <summary>
		/// Called by an event that handles a part change.
		/// </summary>
		void obteZo_PartChanged(TextPart value)
		{
			// The control's active part is switched first, so that HasKeyboardFocusCore and the
			// provider reflect the new part when clients react to the focus event.
			this.obteZo.TextPart = value;
			
			// Later text and selection events follow this peer until the next part change.
			this.currentPattern = this.GetAutomationPeerFromTextPart(value);
			// raise automation events
			this.currentPattern.RaiseAutomationEvent(AutomationEvents.AutomationFocusChanged);
		}

		/// <summary>
		/// Get the automation peer from the TextPart element.
		/// </summary>
		UIElementAutomationPeer GetAutomationPeerFromTextPart(TextPart part)
		{
			// Body, and any part without a matching peer, map to this peer, so the result is never
			// null and RaiseAutomationEvent can always be called on it.
			if (part == TextPart.Body)
				return this;
			else
				foreach (PeerEntry peer in this.parts)
					if (peer.TextPart == part && peer.Peer != null)
						return peer.Peer;

			return this;
		}

		internal IRawElementProviderSimple GetRawProvider()
		{
			return (IRawElementProviderSimple)this.ProviderFromPeer(this);
		}

		internal UIElement GetOwnerFromProvider(IRawElementProviderSimple rawPeer)
		{
			AutomationPeer peer = this.PeerFromProvider(rawPeer);
			// Returns null for any provider that does not belong to a ObteZoAutomationPeer,
			// including the part peers.
			if (peer is ObteZoAutomationPeer)
				return ((ObteZoAutomationPeer)peer).Owner as UIElement;
			else
				return null;
		}
	}
}
