// Engine stand-in: the document is laid out on the pages of its first section. A page size or
// margins set through that section's format (landscape, the page setup) change the document's
// pages, which raises Changed so the views follow.
using System;
using System.Drawing;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        private void PageFollows(SectionFormat format)
        {
            format.m_values.Changed += name =>
            {
                if (name == "PageSize")
                    PageSize = new Size((int)Math.Round(format.PageSize.Width), (int)Math.Round(format.PageSize.Height));
                else if (name == "PageMargins")
                    PageMargins = format.PageMargins;
                else
                    return;
                OnChanged();
            };
        }
    }
}
