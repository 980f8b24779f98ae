using System;
using System.ComponentModel;
using NorvoZo.WPF;
using System.Windows.Media;
using System.Windows;

namespace NorvoZo.WPF
{
    /// <summary>
    /// Defines the event structure for the MiniToolbarOpening event of the ObteZo WPF control.
    /// </summary>
    public partial class MiniToolbarOpeningEventArgs : CancelEventArgs
    {
		private ObteZoCore pTXObj;
        private ObteZo obteZo;
        private ContextMenuLocation m_ecl;

        private ᜀ.ContextMenuData user_param;
        private MiniToolbar m_miniToolbar;
        private bool m_bSetMiniToolbar = false;
        private System.Windows.Point m_offset;

        internal MiniToolbarOpeningEventArgs(ContextMenuLocation iContext, ObteZo obtezo, ObteZoCore tx)
        {
            m_ecl = iContext;
            this.obteZo = obtezo;
            pTXObj = tx;

            user_param.ᜀ();

            // get cursor position and convert to WPF coordinates
            pTXObj.ᜀ(NorvoZo.TextPart.None, ᜀ.SelectionAction.GetCursorRect, 1, ref user_param);

            // get mouse position
            ᜀ.__nb6eea3cacf391cd8c663cef7.ᜁ(pTXObj.ᜀ(), ref user_param.ᜂ);

            // adjust coordinates and transform to device coordinates
            m_offset = App.Automation.PointConversion.DeviceToWpfPoint(this.obteZo, user_param.ᜂ);
            // PointToScreen returns device pixels, so the result is scaled back to 96-DPI units
            // below.
            m_offset = this.obteZo.PointToScreen(m_offset);
            System.Windows.Point p = new System.Windows.Point();

            // get presentation source
            var p1 = System.Windows.PresentationSource.FromVisual(this.obteZo);
            if (p1 != null)
                p = p1.CompositionTarget.TransformToDevice.Transform(new System.Windows.Point(96, 96));
            // Divides by the DPI scale and truncates: X = 300 device pixels at 144 DPI gives 300 *
            // 96 / 144 = 200.
            m_offset = new System.Windows.Point((int)(m_offset.X * (96 / p.X)), (int)(m_offset.Y * (96 / p.Y)));
        }

		/// <summary>
		/// Gets the location where the <see cref="MiniToolbar"/> was requested.
		/// </summary>
		public ContextMenuLocation MiniToolbarContext
        {
            get
            {
                return m_ecl;
            }
        }

        /// <summary>
        /// Gets the horizontal location for the <see cref="MiniToolbar"/>.
        /// </summary>
		public double HorizontalOffset
        {
            get
            {
                return m_offset.X;
            }
        }

        /// <summary>
		/// Gets the vertical location for the <see cref="MiniToolbar"/>.
		/// </summary>
		public double VerticalOffset
        {
            get
            {
                return m_offset.Y;
            }
        }
        /// <summary>
		/// Gets and sets the <see cref="MiniToolbar"/>
		/// </summary>
        public MiniToolbar MiniToolbar
        {
            get
            {
                // A default is built only if the host never assigned one; assigning null keeps it
                // null, so the host can suppress the toolbar.
                if (m_miniToolbar == null && !m_bSetMiniToolbar)
                    m_miniToolbar = this.GetMiniToolbar(m_ecl);

                // Close distances and context mode are applied on every read, overriding any
                // values the host set on its own toolbar.
                if(m_miniToolbar != null)
				{
                    // adjust close distances
                    if (user_param.ᜆ == 1)
                    {
                        m_miniToolbar.HorizontalCloseDistance = 150;
                        m_miniToolbar.VerticalCloseDistance = 100;
                    }
                    else
                    {
                        // NaN turns off the distance check in MiniToolbar.OnMouseMove.
                        m_miniToolbar.HorizontalCloseDistance = Double.NaN;
                        m_miniToolbar.VerticalCloseDistance = Double.NaN;
                    }

                    // if text mini toolbar set context mode
                    if(m_miniToolbar is TextMiniToolbar)
                        (m_miniToolbar as TextMiniToolbar).ContextMode = true;
                }

                return m_miniToolbar;
            }
            set
            {                
                if (value != null)
                {
                    // get presentation source
                    var p = System.Windows.PresentationSource.FromVisual(this.obteZo);
                    if (p != null)
                    {
                        System.Windows.Point screenPoint = p.CompositionTarget.TransformToDevice.Transform(new System.Windows.Point(96, 96));
                        value.ScreenDpi = screenPoint;
                    }
                }
                m_miniToolbar = value;
                // Marks the toolbar as host-chosen even for null, so the getter no longer falls
                // back to the default.
                m_bSetMiniToolbar = true;
            }
        }
        /// <summary>
        /// Creates a mini toolbar
        /// </summary>
        /// <param name="iContext"></param>
        /// <returns></returns>
        private MiniToolbar GetMiniToolbar(ContextMenuLocation iContext)
        {
            MiniToolbar toolBar = null;
            // SelectedFrame is tested first, so it wins when text flags are also set; with none of
            // these flags the result is null.
            if ((iContext & ContextMenuLocation.SelectedFrame) != 0)
                toolBar = this.GetSignatureMiniToolbar();

            else if ((iContext & (ContextMenuLocation.Text | ContextMenuLocation.TextSelection)) != 0)
                toolBar = this.GetTextMiniToolbar(iContext);

            // Copies the control's FlowDirection so the toolbar lays out in the same direction.
            if (toolBar != null)
                toolBar.FlowDirection = this.obteZo.FlowDirection;

            return toolBar;
        }
        /// <summary>
        /// Gets the object mini toolbar for the selected frame if existing
        /// </summary>
        /// <returns></returns>
        private MiniToolbar GetSignatureMiniToolbar()
        {
            // The Express level never gets an object toolbar.
            if (this.obteZo.GetVersionInfo().Level != VersionInfo.ProductLevel.Express)
            {
                var sigfield = this.obteZo.Frames.GetItem() as FrameBase;
                // Images, signature fields and anything that is not a FrameBase get no toolbar.
                if (sigfield != null && !(sigfield is Image) && !(sigfield is SignatureField))
                {
                    (obteZo.ObjectMiniToolbar as ObjectMiniToolbar).UpdateGroupVisibility(sigfield);
                    return obteZo.ObjectMiniToolbar;
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the text mini-toolbar
        /// </summary>
        /// <param name="iContext"></param>
        /// <returns></returns>
        private MiniToolbar GetTextMiniToolbar(ContextMenuLocation iContext)
        {
            (obteZo.TextMiniToolbar as TextMiniToolbar).UpdateTableControls(iContext);
            return obteZo.TextMiniToolbar;
        }
    }
}
