/*
 * Holds an integer size with an optional pixel or percent unit, parsed from and printed back as
 * CSS-style text.
 */
using System;

namespace NorvoZo.Web.MVC
{
    internal class Unit
    {
        private int m_value;
        private const string _strPx = "px";
        private const string _strPerc = "%";
        private UnitType m_type = UnitType.None;

        private enum UnitType
        {
            Percentage,
            Pixel,
            None
        }

        private Unit(int value, UnitType type)
        {
            m_value = value;
            m_type = type;
        }

        /// <summary>
        /// The type stays None, so the value prints without a suffix.
        /// </summary>
        internal Unit(int value)
        {
            m_value = value;
        }

        internal static Unit Percentage(int perc)
        {
            return new Unit(perc, UnitType.Percentage);
        }

        /// <summary>
        /// Checks "px" before "%", and a bare number gets no unit; int.Parse throws on text like
        /// "50em" or "1.5px", which is how callers reject it.
        /// </summary>
        internal static Unit Parse(string str)
        {
            if (str.EndsWith(_strPx))
                return new Unit(int.Parse(str.Substring(0, str.Length - 2)), UnitType.Pixel);
            if (str.EndsWith(_strPerc))
                return new Unit(int.Parse(str.Substring(0, str.Length - 1)),UnitType.Percentage);

            return new Unit(int.Parse(str));
        }
        internal static Unit Pixel(int px)
        {
            return new Unit(px, UnitType.Pixel);
        }

        /// <summary>
        /// Adds the suffix for the stored type: Pixel(500) prints "500px", while Unit(500) prints
        /// "500".
        /// </summary>
        public override string ToString()
        {
            string str = String.Empty;
            
            switch(m_type)
            {
                case (UnitType.Percentage):
                    str = _strPerc;
                    break;
                case (UnitType.Pixel):
                    str = _strPx;
                    break;
            }

            return m_value.ToString() + str;
        }
    }
}
