/*
 * Exposes one header, footer or text frame of an ObteZo control to UI Automation as a Text
 * element. Value and Text pattern requests are answered by a TextPatternProvider built for that
 * part. Keyboard focus is reported only while the control's inner element is focused and this part
 * is the control's active text part.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

using NorvoZo;
using NorvoZo.WPF;

internal class ChildTextPartAutomationPeer : UIElementAutomationPeer
{
    private ObteZo _obteZo;
    private TextPart _textPart;
    private TextPatternProvider _textPartTextProvider;

    internal ChildTextPartAutomationPeer(UIElement e, ObteZo obteZo, TextPart textPart)
        : base(e)
    {
        _obteZo = obteZo;
        _textPart = textPart;
        // A single provider is built once per peer and returned for both the Value and the Text
        // pattern, so both views read the same text part.
        _textPartTextProvider = new TextPatternProvider(this, obteZo, _textPart);
    }
    protected override string GetClassNameCore()
    {
        return "NorvoZo Child TextPart";
    }
    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Text;
    }
    protected override bool HasKeyboardFocusCore()
    {
        // Both conditions must hold: the inner element alone being focused is not enough, because
        // another part may be active.
        return _obteZo._internalControl.IsKeyboardFocused && _textPart == _obteZo._activeTextPart;
    }
    public override object GetPattern(PatternInterface patternInterface)
    {
        switch (patternInterface)
        {
            case PatternInterface.Value:
            case PatternInterface.Text:
                return _textPartTextProvider;
            default:
                return base.GetPattern(patternInterface);
        }
    }
    internal IRawElementProviderSimple GetProviderSimple()
    {
        return this.ProviderFromPeer(this);
    }
    internal UIElement GetOwnerElement(IRawElementProviderSimple provider)
    {
        // The provider is mapped back to its peer; any peer of another type, such as the body
        // peer, yields null.
        AutomationPeer peer = this.PeerFromProvider(provider);
        if (peer is ChildTextPartAutomationPeer)
        {
            return ((ChildTextPartAutomationPeer)peer).Owner;
        }
        return null;
    }
}
