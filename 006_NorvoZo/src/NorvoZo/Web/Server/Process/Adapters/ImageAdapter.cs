/*
 * Image frame adapter that adds read-write horizontal and vertical scaling to the frame
 * properties, forwarding both to the wrapped image.
 */
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class ImageAdapter : FrameBaseAdapter<Image>
    {
        public ImageAdapter(Image image, int index = -1) :
            base(image, index)
        {
        }

        public int HorizontalScaling
        {
            get { return m_wrapped.HorizontalScaling; }
            set { m_wrapped.HorizontalScaling = value; }
        }

        public int VerticalScaling
        {
            get { return m_wrapped.VerticalScaling; }
            set { m_wrapped.VerticalScaling = value; }
        }
    }
}
