/*
 * Wraps a CultureInfo for display, asking Windows for a locale description through GetLocaleInfoW
 * once in the constructor and returning that text from ToString.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace SpellChecking
{
    internal class LocaleItem
    {
        private CultureInfo _culture;
        private string _description;
        [DllImport("kernel32.dll", EntryPoint = "GetLocaleInfoW", CharSet = CharSet.Unicode)]
        internal static extern int GetLocaleInfoW(int Locale, int LCType, IntPtr cultureDescr, int sizeDescrBuffer);
        
        internal LocaleItem(CultureInfo culture)
        {
            this._culture = culture;
            this._description = GetDescription(_culture);
        }

        public override string ToString()
        {
            return _description;
        }

        internal CultureInfo Culture
        {
            get
            {
                return _culture;
            }
        }

        string GetDescription(CultureInfo culture)
        {
            // Allocates 160 bytes but passes a size of 80, because GetLocaleInfoW counts its
            // buffer in two-byte UTF-16 characters; the buffer is freed right after the string is
            // copied out.
            IntPtr buffer = Marshal.AllocHGlobal(10 * 16);
            GetLocaleInfoW(culture.LCID, 0x00000002, buffer, 10 * 8);

            string description = Marshal.PtrToStringUni(buffer);
            Marshal.FreeHGlobal(buffer);

            return description;
        }
    }
}
