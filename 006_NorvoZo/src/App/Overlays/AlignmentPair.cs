/*
 * Keeps a vertical and a horizontal alignment together as one mutable pair. The constructor sets
 * both values through the properties, which read and write the two backing fields directly and
 * check nothing.
 */
namespace App.Overlays
{
    internal sealed class AlignmentPair
    {
        private NorvoZo.VerticalAlignment verticalAlignment;
        private NorvoZo.HorizontalAlignment horizontalAlignment;

        public AlignmentPair(NorvoZo.VerticalAlignment verticalAlignment, NorvoZo.HorizontalAlignment horizontalAlignment)
        {
            VerticalAlignment = verticalAlignment;
            HorizontalAlignment = horizontalAlignment;
        }

        public NorvoZo.VerticalAlignment VerticalAlignment { get => verticalAlignment; set => verticalAlignment = value; }
        public NorvoZo.HorizontalAlignment HorizontalAlignment { get => horizontalAlignment; set => horizontalAlignment = value; }
    }
}
