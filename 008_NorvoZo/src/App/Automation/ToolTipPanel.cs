/*
 * Builds a tooltip body as a vertical stack: a bold header line above a wrapping content block.
 * The header text is measured with the header label's own typeface and size, and that width caps
 * the content block, so the body wraps no wider than the title.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace App.Automation
{
    internal class ToolTipPanel : StackPanel
    {
        internal ToolTipPanel(string _headerText, string _contentText)
        {
            TextBlock _headerLabel = new TextBlock() {
                Text = _headerText,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 5)
            };
            Children.Add(_headerLabel);

            // The measured Width is the single-line width of the header as drawn bold; it is used
            // only to set the content label's MaxWidth below.
            FormattedText _formattedText = new FormattedText(_headerText,
                CultureInfo.CurrentUICulture,
                FlowDirection, new Typeface(
                    _headerLabel.FontFamily,
                    _headerLabel.FontStyle,
                    _headerLabel.FontWeight,
                    _headerLabel.FontStretch),
                _headerLabel.FontSize,
                _headerLabel.Foreground);

            TextBlock _contentLabel = new TextBlock()
            {
                Text = _contentText,
                MaxWidth = _formattedText.Width,
                TextWrapping = TextWrapping.Wrap,
                HorizontalAlignment = HorizontalAlignment.Left
            };

            Children.Add(_contentLabel);
        }
    }
}
