// Engine stand-in: activating a header or footer, and going back to the main text, is reported
// as the control's HeaderFooterActivated, HeaderFooterDeactivated and MainTextActivated events.
using System;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        internal event Action<HeaderFooter, bool> HeaderFooterActivationChanged;

        /// <summary>Makes a header or footer, or with null the main text, take the input.</summary>
        internal void SetActiveHeaderFooter(HeaderFooter headerFooter)
        {
            HeaderFooter previous = ActiveHeaderFooter;
            if (previous == headerFooter)
                return;
            ActiveHeaderFooter = headerFooter;
            if (HeaderFooterActivationChanged == null)
                return;
            if (previous != null)
                HeaderFooterActivationChanged(previous, false);
            if (headerFooter != null)
                HeaderFooterActivationChanged(headerFooter, true);
        }
    }

    public partial class ServerObteZo
    {
        private void OnHeaderFooterActivationChanged(HeaderFooter headerFooter, bool activated)
        {
            HeaderFooterEventArgs args = new HeaderFooterEventArgs(m_core, headerFooter.Type, headerFooter.Section);
            (activated ? HeaderFooterActivated : HeaderFooterDeactivated)?.Invoke(this, args);
            if (!activated && m_core.ActiveHeaderFooter == null)
                MainTextActivated?.Invoke(this, EventArgs.Empty);
        }
    }
}
