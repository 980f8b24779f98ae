/*
 * An ARGB color with int channels that defaults to opaque black. It can be built from a
 * System.Drawing.Color or from a dictionary keyed a, r, g and b, and it converts back with
 * ToSystemDrawingColor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace NorvoZo.Web.Server.Process
{
    [System.Reflection.Obfuscation(Exclude = true)]
    class SimpleColor
    {
        #region Members
        int m_A;
        int m_R;
        int m_G;
        int m_B;
        #endregion // Members
        #region Constructors
        public SimpleColor()
        {
            a = 255;
            r = 0;
            g = 0;
            b = 0;
        }

        public SimpleColor(Color color)
        {
            this.a = color.A;
            this.r = color.R;
            this.g = color.G;
            this.b = color.B;
        }

        public SimpleColor(Dictionary<String, object> dictColor)
        {
            // Each value is unboxed with an int cast, so the dictionary must hold boxed ints under
            // all four lowercase keys.
            this.a = (int)dictColor["a"];
            this.r = (int)dictColor["r"];
            this.g = (int)dictColor["g"];
            this.b = (int)dictColor["b"];
        }

        #endregion // Constructors
        #region Properties

        public int a
        {

            get { return m_A; }
            set { m_A = value; }
        }

        public int r
        {
            get { return m_R; }
            set { m_R = value; }
        }

        public int g
        {
            get { return m_G; }
            set { m_G = value; }
        }

        public int b
        {
            get { return m_B; }
            set { m_B = value; }
        }

        #endregion // Properties

        #region Methods

        public Color ToSystemDrawingColor()
        {
            // Color.FromArgb throws ArgumentException if any channel is outside 0 to 255.
            return Color.FromArgb(a, r, g, b);
        }
        #endregion // Methods

        #region Helpers

		/// <summary>
		/// True only for transparent black; the default constructor sets a to 255, so a fresh
		/// instance is never all zero.
		/// </summary>
		public bool IsAllZero {
			get {
				return a == 0 && r == 0 && g == 0 && b == 0;
			}
		}
        #endregion // Helpers
    }
}
