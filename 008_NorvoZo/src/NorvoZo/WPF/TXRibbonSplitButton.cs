/*
 * Lets a Ribbon split button disable its header part while leaving the rest of the control alone:
 * setting IsButtonEnabled stores the flag and pushes it to the template's "PART_HeaderButton"
 * control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Reflection;

namespace NorvoZo.WPF
{
    [Obfuscation(Exclude = true)]
    class TXRibbonSplitButton : RibbonSplitButton
    {
        public TXRibbonSplitButton() : base()
        {
        }

        bool _IsButtonEnabled = true;
        public bool IsButtonEnabled
        {
            get
            {
                return _IsButtonEnabled;
            }

            set
            {
                SetIsButtonEnabled(value);
            }
        }

        private void SetIsButtonEnabled(bool value)
        {
            // An unchanged value returns early without touching the template.
            if (_IsButtonEnabled != value)
            {
                _IsButtonEnabled = value;

                // This is null before the template is applied or if the part is missing or is not
                // a Control; then only the field changes.
                var _headerButton = GetTemplateChild("PART_HeaderButton") as Control;

                if (_headerButton != null)
                {
                    _headerButton.IsEnabled = value;
                    return;
                }
            }
        }
    }
}
