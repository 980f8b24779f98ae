/*
 * Exposes nine status bar colors as designer-visible properties, each a get or set on one indexed
 * slot of ColorBase. The first base argument, 9, matches the slots used, indices 0 through 8. The
 * other two arguments go to ColorBase as given.
 */
using System.Windows.Media;
using System.Windows;
using System.ComponentModel;

namespace NorvoZo.WPF
{
    [TypeConverter(typeof(XamlInlineExpandableTypeConverter))]
    public sealed class StatusBarColors : ColorBase
    {
        public StatusBarColors()
            : base(9, 
                    1136,
                    1137)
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
        public Color FrameColor
        {
            get { return GetColor(3); }
            set { SetColor(value, 3); }
        }


        /// <summary>
        /// BackColorTop, BackColorMiddle and BackColorBottom use slots 4 to 6, separate from
        /// BackColor and GradientBackColor in slots 1 and 2.
        /// </summary>
        [Category("Appearance")]
        public Color BackColorTop
        {
            get { return GetColor(4); }
            set { SetColor(value, 4); }
        }

        [Category("Appearance")]
        public Color BackColorMiddle
        {
            get { return GetColor(5); }
            set { SetColor(value, 5); }
        }

        [Category("Appearance")]
        public Color BackColorBottom
        {
            get { return GetColor(6); }
            set { SetColor(value, 6); }
        }

        /// <summary>
        /// The separator colors sit in slots 7 and 8 here but in 3 and 4 in RulerBarColors, so the
        /// same property name maps to different indices in each class.
        /// </summary>
        [Category("Appearance")]
        public Color SeparatorColorLight
        {
            get { return GetColor(7); }
            set { SetColor(value, 7); }
        }

        [Category("Appearance")]
        public Color SeparatorColorDark
        {
            get { return GetColor(8); }
            set { SetColor(value, 8); }
        }
    }
}
