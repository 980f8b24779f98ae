using System;

namespace NorvoZo.WPF
{
    /// <summary>
    /// Defines the event structure for the MiniToolbarInitialized event of the ObteZo WPF control.
    /// </summary>
	public partial class MiniToolbarInitializedEventArgs : EventArgs
    {
        /// <summary>
        /// private bool m_isTextMiniToolbar
        /// </summary>
        private readonly bool m_isTextMiniToolbar;
        private readonly ObteZo obteZo;

        /// <summary>
        /// internal MiniToolbarInitializedEventArgs(ObteZo obteZo, bool isTextMiniToolbar)
        /// </summary>
        /// <param name="obteZo"></param>
        /// <param name="isTextMiniToolbar"></param>
        internal MiniToolbarInitializedEventArgs(ObteZo obteZo, bool isTextMiniToolbar)
        {
            this.obteZo = obteZo;
            this.m_isTextMiniToolbar = isTextMiniToolbar;
        }

        /// <summary>
        /// Gets and sets the MiniToolbar for the used context menu.
        /// </summary>
        public MiniToolbar MiniToolbar
        {
            get
            {
                // Holds no toolbar of its own; reads and writes go straight to the control's text
                // or object slot, chosen once in the constructor.
                return this.m_isTextMiniToolbar ? obteZo.TextMiniToolbar : obteZo.ObjectMiniToolbar;
            }
            set
            {
                if (value != null)
                {
                    // get the presentation source
                    var p = System.Windows.PresentationSource.FromVisual(this.obteZo);

                    // check source
                    if (p != null)
                    {
                        // Transforming (96, 96) to device units yields the effective DPI, e.g.
                        // (144, 144) at 150% scaling. Skipped for null or when the control has no
                        // presentation source yet.
                        System.Windows.Point screenPoint = p.CompositionTarget.TransformToDevice.Transform(new System.Windows.Point(96, 96));
                        value.ScreenDpi = screenPoint;
                    }
                }

                if (this.m_isTextMiniToolbar)
                    this.obteZo.TextMiniToolbar = value;
                else
                    this.obteZo.ObjectMiniToolbar = value;
            }
        }
    }
}
