// Engine stand-in: what the worker's JS object API reaches beyond the shared model: the control's
// page size is live, so a change made through it resizes the pages.
using System.Drawing;

namespace NorvoZo
{
    public partial class ServerObteZo
    {
        private void SetPageSize(PageSize size)
        {
            m_core.PageSize = new Size((int)size.Width, (int)size.Height);
            m_core.OnChanged();
        }
    }
}
