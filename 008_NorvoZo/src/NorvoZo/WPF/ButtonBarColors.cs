using System.ComponentModel;

using System.Windows.Media;

namespace NorvoZo.WPF
{
    /// <summary>
    /// Defines custom color scheme for the button bar.
    /// </summary>
    public sealed class ButtonBarColors : ColorBase
    {
        /// <summary>
        /// Initializes a new instance of the ButtonBarColors class.
        /// </summary>
        public ButtonBarColors()
            : base(16, 1044, 1045)
        {
        }

        /// <summary>
        /// Gets or sets foreground color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color ForeColor
        {
            get
            {
                // Each property reads and writes its own fixed index, from 0 through 15, with no
                // two properties sharing one. Reordering or reusing an index would make two
                // properties alias the same stored color.
                return GetColor(0);
            }
            set
            {
                // The setter passes the value first and the index second, while the getter takes
                // only the index. Keep this argument order when adding new colors.
                SetColor(value, 0);
            }
        }

        /// <summary>
        /// Gets or sets background color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color BackColor
        {
            get
            {
                return GetColor(1);
            }
            set
            {
                SetColor(value, 1);
            }
        }

        /// <summary>
        /// Gets or sets gradient background color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color GradientBackColor
        {
            get
            {
                // GradientBackColor sits next to BackColor at index 2. The pair is read as the two
                // ends of the bar background, so changing one without the other alters only one
                // end.
                return GetColor(2);
            }
            set
            {
                SetColor(value, 2);
            }
        }

        /// <summary>
        /// Gets or sets light separator color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color SeparatorColorLight
        {
            get
            {
                // The light and dark separator colors occupy adjacent indices 3 and 4. They are
                // exposed separately so each can be set independently.
                return GetColor(3);
            }
            set
            {
                SetColor(value, 3);
            }
        }

        /// <summary>
        /// Gets or sets dark separator color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color SeparatorColorDark
        {
            get
            {
                return GetColor(4);
            }
            set
            {
                SetColor(value, 4);
            }
        }

        /// <summary>
        /// Gets or sets default combo box background color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color ComboBoxBackColor
        {
            get
            {
                // Index 5 holds the combo box background, which sits between the separator colors
                // and the button colors.
                return GetColor(5);
            }
            set
            {
                SetColor(value, 5);
            }
        }

        /// <summary>
        /// Gets or sets top background button color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color ButtonBackColorTop
        {
            get
            {
                // The button background uses three stops at indices 6, 7 and 8 for top, middle and
                // bottom. The hot-track, selected and pressed states each use only a top and
                // bottom pair.
                return GetColor(6);
            }
            set
            {
                SetColor(value, 6);
            }
        }

        /// <summary>
        /// Gets or sets middle background button color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color ButtonBackColorMiddle
        {
            get
            {
                return GetColor(7);
            }
            set
            {
                SetColor(value, 7);
            }
        }

        /// <summary>
        /// Gets or sets bottom background button color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color ButtonBackColorBottom
        {
            get
            {
                return GetColor(8);
            }
            set
            {
                SetColor(value, 8);
            }
        }

        /// <summary>
        /// Gets or sets hot track top port color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color ButtonHotTrackTop
        {
            get
            {
                // Indices 9 and 10 hold the hover (hot track) pair, with top before bottom.
                return GetColor(9);
            }
            set
            {
                SetColor(value, 9);
            }
        }

        /// <summary>
        /// Gets or sets hot track bottom port color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color ButtonHotTrackBottom
        {
            get
            {
                return GetColor(10);
            }
            set
            {
                SetColor(value, 10);
            }
        }

        /// <summary>
        /// Gets or sets selected top background button color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color ButtonSelectedTop
        {
            get
            {
                // Indices 11 and 12 hold the selected pair, with top before bottom, matching the
                // hover pair's order.
                return GetColor(11);
            }
            set
            {
                SetColor(value, 11);
            }
        }

        /// <summary>
        /// Gets or sets selected bottom background button color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color ButtonSelectedBottom
        {
            get
            {
                return GetColor(12);
            }
            set
            {
                SetColor(value, 12);
            }
        }

        /// <summary>
        /// Gets or sets pressed top background button color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color ButtonPressedTop
        {
            get
            {
                // Indices 13 and 14 hold the pressed pair, again with top before bottom.
                return GetColor(13);
            }
            set
            {
                SetColor(value, 13);
            }
        }

        /// <summary>
        /// Gets or sets pressed bottom background button color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color ButtonPressedBottom
        {
            get
            {
                return GetColor(14);
            }
            set
            {
                SetColor(value, 14);
            }
        }

        /// <summary>
        /// Gets or sets the button frame color for the button bar.
        /// </summary>
        [Category("Appearance")]
        public Color ButtonFrameColor
        {
            get
            {
                // Index 15 is the last slot in use. A new color would need the next free index,
                // not a reuse of 0 through 15.
                return GetColor(15);
            }
            set
            {
                SetColor(value, 15);
            }
        }
    }
}
