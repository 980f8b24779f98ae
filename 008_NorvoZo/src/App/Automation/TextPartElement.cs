/*
 * Gives a NorvoZo.TextPart its own UIElement so WPF automation can request a peer for it, built
 * from this element, the owning ObteZo control and the part.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

namespace App.Automation
{
    internal partial class TextPartElement : UIElement
    {
        private NorvoZo.WPF.ObteZo parent_;
        internal NorvoZo.TextPart Part;
        /// <summary>
        /// Most recently created peer; null until WPF first asks for one.
        /// </summary>
        internal UIElementAutomationPeer TextPartPeer;

        internal TextPartElement(NorvoZo.WPF.ObteZo parent, NorvoZo.TextPart part)
        {
            Part = part;
            parent_ = parent;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Each call builds a new peer and replaces the stored one.
            TextPartPeer = new TextPartAutomationPeer(this, parent_, Part);
            return TextPartPeer;
        }
    }
}
