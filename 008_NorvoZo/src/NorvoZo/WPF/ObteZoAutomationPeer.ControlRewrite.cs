/*
 * Exposes the ObteZo control to UI Automation, with this peer standing for the body part. Header,
 * footer and text-frame parts are listed in _childPeers, and the control supplies them through its
 * TextParts. The list is rebuilt when a header or footer is activated and when a text frame is
 * created or deleted. Control events are routed to _activeAutomationPeer, which follows the
 * activated part. Activation handlers update the active peer through SetActivePeerParent, and
 * later text and selection events are then raised on it. SetActivePeerParent also writes the
 * control's _activeTextPart, which both peer classes read when reporting keyboard focus.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace NorvoZo.WPF
{
    /// <summary>
    /// Automation peer for the whole obtezo; the control itself stands for the body part, and
    /// headers, footers and text frames appear as child peers.
    /// </summary>
    public class ObteZoAutomationPeer : FrameworkElementAutomationPeer
    {
        private List<TextPartAutomationEntry> _childPeers;
        private ObteZo _obteZo;
        private TextPatternProvider _obteZoTextProvider;
        private UIElementAutomationPeer _activeAutomationPeer;

        public ObteZoAutomationPeer(ObteZo obteZo)
            : base(obteZo)
        {
            _childPeers = new List<TextPartAutomationEntry>();
            _obteZo = obteZo;
            // The body provider is tied to TextPart.BodyPart, while child parts get their own
            // providers in their own peers.
            _obteZoTextProvider = new TextPatternProvider(this, obteZo, TextPart.BodyPart);
            // Until a part is activated, all events are raised on this peer as the body.
            _activeAutomationPeer = this;
            // The child list is filled before the event subscriptions below, so handlers never see
            // an empty, unfetched list.
            FetchChildPeers();
            _obteZo.FocusChanged += _obteZo_FocusChanged;
            _obteZo.TextFrameActivated += _obteZo_TextFrameActivated;
            _obteZo.HeaderFooterActivated += _obteZo_HeaderFooterActivated;
            _obteZo.InputPositionChanged += _obteZo_InputPositionChanged;
            _obteZo.Changed += _obteZo_Changed;
            _obteZo.TextFrameCreated += _obteZo_TextFrameCreated;
            _obteZo.TextFrameDeleted += _obteZo_TextFrameDeleted;
        }
        protected override string GetClassNameCore()
        {
            return "NorvoZo";
        }
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Text;
        }
        protected override bool HasKeyboardFocusCore()
        {
            return _obteZo._internalControl.IsKeyboardFocused && _obteZo._activeTextPart == TextPart.BodyPart;
        }
        public override object GetPattern(PatternInterface patternInterface)
        {
            switch (patternInterface)
            {
                case PatternInterface.Value:
                case PatternInterface.Text:
                    return _obteZoTextProvider;
                default:
                    return base.GetPattern(patternInterface);
            }
        }
        protected override List<AutomationPeer> GetChildrenCore()
        {
            // The base list can be null; it is created only when at least one child peer has to be
            // appended.
            List<AutomationPeer> childrenCore = base.GetChildrenCore();
            foreach (TextPartAutomationEntry peer in _childPeers)
            {
                // Entries whose peer was not created are left out of the automation tree.
                if (peer._automationPeer != null)
                {
                    if (childrenCore == null)
                        childrenCore = new List<AutomationPeer>();

                    childrenCore.Add(peer._automationPeer);
                }
            }
            return childrenCore;
        }
        void _obteZo_Changed(object sender, System.EventArgs e)
        {
            _activeAutomationPeer.RaiseAutomationEvent(AutomationEvents.TextPatternOnTextChanged);
        }
        void _obteZo_InputPositionChanged(object sender, EventArgs e)
        {
            _activeAutomationPeer.RaiseAutomationEvent(AutomationEvents.TextPatternOnTextSelectionChanged);
        }
        void _obteZo_FocusChanged(object sender, System.EventArgs e)
        {
            // Any focus change on the control resets the active part to the body, whichever part
            // had been active before.
            SetActivePeerParent(TextPart.BodyPart);
        }
        void _obteZo_HeaderFooterActivated(object sender, HeaderFooterEventArgs e)
        {
            // The list is rebuilt before the lookup, so that a just-activated header or footer can
            // be found by FindPeerByTextPart.
            FetchChildPeers();
            SetActivePeerParent(e.HeaderFooter.Part());
        }
        void _obteZo_TextFrameActivated(object sender, TextFrameEventArgs e)
        {
            // There is no rebuild here: the frame is expected to be in the list already, added
            // when TextFrameCreated fired.
            SetActivePeerParent(e.TextFrame.Part());
        }
        void _obteZo_TextFrameCreated(object sender, TextFrameEventArgs e)
        {
            FetchChildPeers();
        }
        void _obteZo_TextFrameDeleted(object sender, TextFrameEventArgs e)
        {
            FetchChildPeers();
        }
        void FetchChildPeers()
        {
            // Every entry is replaced on each fetch, so child peers are rebuilt from scratch
            // rather than updated.
            _childPeers.Clear();

            if (_obteZo.TextParts != null)
            {
                foreach (object tp in _obteZo.TextParts)
                {
                    // Only header/footer and text-frame items become entries; any other object in
                    // TextParts is ignored.
                    if (tp is HeaderFooter)
                        _childPeers.Add(new TextPartAutomationEntry(_obteZo, ((HeaderFooter)tp).Part()));

                    if (tp is TextFrame)
                        _childPeers.Add(new TextPartAutomationEntry(_obteZo, ((TextFrame)tp).Part()));
                }
            }

            foreach (TextPartAutomationEntry peer in _childPeers)
            {
                // WPF creates and caches the automation peer for each entry element; the return
                // value is not kept here.
                UIElementAutomationPeer.CreatePeerForElement(peer);
            }
        }
        void SetActivePeerParent(TextPart textPart)
        {
            // The control's active part is set first, so HasKeyboardFocusCore in both peer classes
            // agrees with the peer that raises the focus event.
            _obteZo._activeTextPart = textPart;
            _activeAutomationPeer = FindPeerByTextPart(textPart);
            _activeAutomationPeer.RaiseAutomationEvent(System.Windows.Automation.Peers.AutomationEvents.AutomationFocusChanged);
        }
        UIElementAutomationPeer FindPeerByTextPart(TextPart textPart)
        {
            // The body part always maps to this peer, without searching the list.
            if (textPart == TextPart.BodyPart)
                return this;

            foreach (TextPartAutomationEntry peer in _childPeers)
            {
                if (peer._textPart == textPart && peer._automationPeer != null)
                    return peer._automationPeer;
            }

            // If no entry matches, or its peer is null, the body peer is used, so events still
            // have a target.
            return this;
        }
        internal IRawElementProviderSimple GetProviderSimple()
        {
            return this.ProviderFromPeer(this);
        }
        internal UIElement GetOwnerElement(IRawElementProviderSimple provider)
        {
            // This mirrors the child peer's helper; a provider for a peer of any other type yields
            // null.
            AutomationPeer peer = this.PeerFromProvider(provider);
            if (peer is ObteZoAutomationPeer)
            {
                return ((ObteZoAutomationPeer)peer).Owner;
            }
            return null;
        }
    }
}
