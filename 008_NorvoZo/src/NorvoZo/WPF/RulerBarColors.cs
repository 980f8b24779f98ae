/*
 * Exposes six ruler bar colors as designer-visible properties, each reading or writing one slot of
 * the ColorBase storage by index. The first base argument, 6, matches the slots the properties
 * use, indices 0 through 5. The other two arguments go to ColorBase as given.
 */
using System.Windows.Media;
using System.Windows;
using System.ComponentModel;

namespace NorvoZo.WPF
{
    [TypeConverter(typeof(XamlInlineExpandableTypeConverter))]
    public sealed class RulerBarColors : ColorBase
    {
        public RulerBarColors()
            : base(6, 
                    1229,
                    1230)
        { }

        /// <summary>
        /// Category places each property under Appearance in a property grid.
        /// </summary>
        [Category("Appearance")]
        public Color ForeColor
        {
            get { return GetColor(0); }
            set { SetColor(value, 0); }
        }

        [Category("Appearance")]
        public Color BackColor
        {
            get { return GetColor(1); }
            set { SetColor(value, 1); }
        }

        [Category("Appearance")]
        public Color GradientBackColor
        {
            get { return GetColor(2); }
            set { SetColor(value, 2); }
        }

        [Category("Appearance")]
        public Color SeparatorColorLight
        {
            get { return GetColor(3); }
            set { SetColor(value, 3); }
        }

        [Category("Appearance")]
        public Color SeparatorColorDark
        {
            get { return GetColor(4); }
            set { SetColor(value, 4); }
        }

        [Category("Appearance")]
        public Color RulerColor
        {
            // RulerColor takes the last slot, 5.
            get { return GetColor(5); }
            set { SetColor(value, 5); }
        }
    }
}
