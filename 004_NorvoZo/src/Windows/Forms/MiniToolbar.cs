using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorvoZo.Windows.Forms.Ribbon;

namespace NorvoZo.Windows.Forms
{
    /// <summary>
    /// A small toolbar that drops down beside the text or an object and shows ribbon groups.
    /// </summary>
    public class MiniToolbar : ToolStripDropDown
    {
        private readonly RibbonControl ribbonControl = new RibbonControl();

        public MiniToolbar()
        {
            Padding = Padding.Empty;
            Items.Add(new ToolStripControlHost(ribbonControl) { Margin = Padding.Empty, Padding = Padding.Empty });
        }

        public RibbonControl RibbonControl
        {
            get { return ribbonControl; }
        }

        public IEnumerable<RibbonGroup> RibbonGroups
        {
            get
            {
                foreach (Control control in ribbonControl.Controls)
                    if (control is RibbonGroup)
                        yield return (RibbonGroup)control;
            }
        }

        /// <summary>
        /// Sizes the toolbar to its ribbon's preferred size at the screen resolution.
        /// </summary>
        public void UpdateSize(PointF dpi)
        {
            Size size = ribbonControl.GetPreferredSize(Size.Empty);
            ribbonControl.Size = size;
            Size = new Size(size.Width + Padding.Horizontal, size.Height + Padding.Vertical);
        }
    }
}

namespace NorvoZo.Windows.Forms.Ribbon
{
    /// <summary>
    /// Hosts ribbon groups side by side.
    /// </summary>
    public class RibbonControl : FlowLayoutPanel
    {
        private SizeF scale = new SizeF(1f, 1f);

        public RibbonControl()
        {
            AutoSize = true;
            WrapContents = false;
        }

        /// <summary>
        /// Scales the groups, laid out for 96 dpi, to the screen resolution.
        /// </summary>
        public void ScaleToDpi(PointF dpi)
        {
            SizeF factor = new SizeF(dpi.X / 96f / scale.Width, dpi.Y / 96f / scale.Height);
            scale = new SizeF(dpi.X / 96f, dpi.Y / 96f);
            Scale(factor);
        }

        /// <summary>
        /// Gives the keyboard to the first enabled item.
        /// </summary>
        public void Activate()
        {
            SelectNextControl(null, true, true, true, false);
        }
    }

    /// <summary>
    /// A group of ribbon items.
    /// </summary>
    public class RibbonGroup : FlowLayoutPanel
    {
        public RibbonGroup()
        {
            AutoSize = true;
        }

        public bool HasEnabledItems
        {
            get
            {
                foreach (Control item in Controls)
                    if (item.Enabled)
                        return true;
                return false;
            }
        }
    }

    /// <summary>
    /// The proofing tab's items; commands and icons are named after them.
    /// </summary>
    internal static class RibbonProofingTab
    {
        internal enum RibbonItem
        {
            TXITEM_EditComment
        }

        internal enum RibbonDropDownItem
        {
            TXITEM_DeleteComment_DeleteThisComment,
            TXITEM_DeleteComment_DeleteThisReply
        }
    }
}
