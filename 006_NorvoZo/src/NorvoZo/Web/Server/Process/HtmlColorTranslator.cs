/*
 * Converts between color strings and System.Drawing.Color. FromHtml lowercases and trims its
 * input, then tries hex forms (#RRGGBBAA, #RRGGBB, #RGBA, #RGB), then rgb()/rgba() through
 * TryParseRgbaColor, then the named-color table. Null or whitespace input yields Color.Empty,
 * while any other string no branch accepts throws ArgumentException. ToHtml writes opaque colors
 * as #RRGGBB and others as rgba() with a fractional alpha. Both output forms are accepted by
 * FromHtml, and the three-decimal alpha is fine enough to read back as the same ARGB value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace NorvoZo.Web.Server.Process
{
    /// <summary>
    /// The named-color table keys are all lowercase and use the default case-sensitive comparer, so
    /// lookups only match because FromHtml lowercases first; gray/grey spellings map to the same
    /// value, and rebeccapurple is built from an explicit ARGB value.
    /// </summary>
    static class HtmlColorTranslator
    {
        // Allows support for CSS colors, for more information, please see: https://www.w3.org/TR/css-color-3/#svg-color
        private static readonly Dictionary<string, int> s_cssColors = new Dictionary<string, int>
        {
            {"black", Color.Black.ToArgb()},
            {"silver", Color.Silver.ToArgb()},
            {"gray", Color.Gray.ToArgb()},
            {"white", Color.White.ToArgb()},
            {"maroon", Color.Maroon.ToArgb()},
            {"red", Color.Red.ToArgb()},
            {"purple", Color.Purple.ToArgb()},
            {"fuchsia", Color.Fuchsia.ToArgb()},
            {"green", Color.Green.ToArgb()},
            {"lime", Color.Lime.ToArgb()},
            {"olive", Color.Olive.ToArgb()},
            {"yellow", Color.Yellow.ToArgb()},
            {"navy", Color.Navy.ToArgb()},
            {"blue", Color.Blue.ToArgb()},
            {"teal", Color.Teal.ToArgb()},
            {"aqua", Color.Aqua.ToArgb()},
            {"orange", Color.Orange.ToArgb()},
            {"aliceblue", Color.AliceBlue.ToArgb()},
            {"antiquewhite", Color.AntiqueWhite.ToArgb()},
            {"aquamarine", Color.Aquamarine.ToArgb()},
            {"azure", Color.Azure.ToArgb()},
            {"beige", Color.Beige.ToArgb()},
            {"bisque", Color.Bisque.ToArgb()},
            {"blanchedalmond", Color.BlanchedAlmond.ToArgb()},
            {"blueviolet", Color.BlueViolet.ToArgb()},
            {"brown", Color.Brown.ToArgb()},
            {"burlywood", Color.BurlyWood.ToArgb()},
            {"cadetblue", Color.CadetBlue.ToArgb()},
            {"chartreuse", Color.Chartreuse.ToArgb()},
            {"chocolate", Color.Chocolate.ToArgb()},
            {"coral", Color.Coral.ToArgb()},
            {"cornflowerblue", Color.CornflowerBlue.ToArgb()},
            {"cornsilk", Color.Cornsilk.ToArgb()},
            {"crimson", Color.Crimson.ToArgb()},
            {"cyan", Color.Cyan.ToArgb()},
            {"darkblue", Color.DarkBlue.ToArgb()},
            {"darkcyan", Color.DarkCyan.ToArgb()},
            {"darkgoldenrod", Color.DarkGoldenrod.ToArgb()},
            {"darkgray", Color.DarkGray.ToArgb()},
            {"darkgreen", Color.DarkGreen.ToArgb()},
            {"darkgrey", Color.DarkGray.ToArgb()},
            {"darkkhaki", Color.DarkKhaki.ToArgb()},
            {"darkmagenta", Color.DarkMagenta.ToArgb()},
            {"darkolivegreen", Color.DarkOliveGreen.ToArgb()},
            {"darkorange", Color.DarkOrange.ToArgb()},
            {"darkorchid", Color.DarkOrchid.ToArgb()},
            {"darkred", Color.DarkRed.ToArgb()},
            {"darksalmon", Color.DarkSalmon.ToArgb()},
            {"darkseagreen", Color.DarkSeaGreen.ToArgb()},
            {"darkslateblue", Color.DarkSlateBlue.ToArgb()},
            {"darkslategray", Color.DarkSlateGray.ToArgb()},
            {"darkslategrey", Color.DarkSlateGray.ToArgb()},
            {"darkturquoise", Color.DarkTurquoise.ToArgb()},
            {"darkviolet", Color.DarkViolet.ToArgb()},
            {"deeppink", Color.DeepPink.ToArgb()},
            {"deepskyblue", Color.DeepSkyBlue.ToArgb()},
            {"dimgray", Color.DimGray.ToArgb()},
            {"dimgrey", Color.DimGray.ToArgb()},
            {"dodgerblue", Color.DodgerBlue.ToArgb()},
            {"firebrick", Color.Firebrick.ToArgb()},
            {"floralwhite", Color.FloralWhite.ToArgb()},
            {"forestgreen", Color.ForestGreen.ToArgb()},
            {"gainsboro", Color.Gainsboro.ToArgb()},
            {"ghostwhite", Color.GhostWhite.ToArgb()},
            {"gold", Color.Gold.ToArgb()},
            {"goldenrod", Color.Goldenrod.ToArgb()},
            {"greenyellow", Color.GreenYellow.ToArgb()},
            {"grey", Color.Gray.ToArgb()},
            {"honeydew", Color.Honeydew.ToArgb()},
            {"hotpink", Color.HotPink.ToArgb()},
            {"indianred", Color.IndianRed.ToArgb()},
            {"indigo", Color.Indigo.ToArgb()},
            {"ivory", Color.Ivory.ToArgb()},
            {"khaki", Color.Khaki.ToArgb()},
            {"lavender", Color.Lavender.ToArgb()},
            {"lavenderblush", Color.LavenderBlush.ToArgb()},
            {"lawngreen", Color.LawnGreen.ToArgb()},
            {"lemonchiffon", Color.LemonChiffon.ToArgb()},
            {"lightblue", Color.LightBlue.ToArgb()},
            {"lightcoral", Color.LightCoral.ToArgb()},
            {"lightcyan", Color.LightCyan.ToArgb()},
            {"lightgoldenrodyellow", Color.LightGoldenrodYellow.ToArgb()},
            {"lightgray", Color.LightGray.ToArgb()},
            {"lightgreen", Color.LightGreen.ToArgb()},
            {"lightgrey", Color.LightGray.ToArgb()},
            {"lightpink", Color.LightPink.ToArgb()},
            {"lightsalmon", Color.LightSalmon.ToArgb()},
            {"lightseagreen", Color.LightSeaGreen.ToArgb()},
            {"lightskyblue", Color.LightSkyBlue.ToArgb()},
            {"lightslategray", Color.LightSlateGray.ToArgb()},
            {"lightslategrey", Color.LightSlateGray.ToArgb()},
            {"lightsteelblue", Color.LightSteelBlue.ToArgb()},
            {"lightyellow", Color.LightYellow.ToArgb()},
            {"limegreen", Color.LimeGreen.ToArgb()},
            {"linen", Color.Linen.ToArgb()},
            {"magenta", Color.Magenta.ToArgb()},
            {"mediumaquamarine", Color.MediumAquamarine.ToArgb()},
            {"mediumblue", Color.MediumBlue.ToArgb()},
            {"mediumorchid", Color.MediumOrchid.ToArgb()},
            {"mediumpurple", Color.MediumPurple.ToArgb()},
            {"mediumseagreen", Color.MediumSeaGreen.ToArgb()},
            {"mediumslateblue", Color.MediumSlateBlue.ToArgb()},
            {"mediumspringgreen", Color.MediumSpringGreen.ToArgb()},
            {"mediumturquoise", Color.MediumTurquoise.ToArgb()},
            {"mediumvioletred", Color.MediumVioletRed.ToArgb()},
            {"midnightblue", Color.MidnightBlue.ToArgb()},
            {"mintcream", Color.MintCream.ToArgb()},
            {"mistyrose", Color.MistyRose.ToArgb()},
            {"moccasin", Color.Moccasin.ToArgb()},
            {"navajowhite", Color.NavajoWhite.ToArgb()},
            {"oldlace", Color.OldLace.ToArgb()},
            {"olivedrab", Color.OliveDrab.ToArgb()},
            {"orangered", Color.OrangeRed.ToArgb()},
            {"orchid", Color.Orchid.ToArgb()},
            {"palegoldenrod", Color.PaleGoldenrod.ToArgb()},
            {"palegreen", Color.PaleGreen.ToArgb()},
            {"paleturquoise", Color.PaleTurquoise.ToArgb()},
            {"palevioletred", Color.PaleVioletRed.ToArgb()},
            {"papayawhip", Color.PapayaWhip.ToArgb()},
            {"peachpuff", Color.PeachPuff.ToArgb()},
            {"peru", Color.Peru.ToArgb()},
            {"pink", Color.Pink.ToArgb()},
            {"plum", Color.Plum.ToArgb()},
            {"powderblue", Color.PowderBlue.ToArgb()},
            {"rosybrown", Color.RosyBrown.ToArgb()},
            {"royalblue", Color.RoyalBlue.ToArgb()},
            {"saddlebrown", Color.SaddleBrown.ToArgb()},
            {"salmon", Color.Salmon.ToArgb()},
            {"sandybrown", Color.SandyBrown.ToArgb()},
            {"seagreen", Color.SeaGreen.ToArgb()},
            {"seashell", Color.SeaShell.ToArgb()},
            {"sienna", Color.Sienna.ToArgb()},
            {"skyblue", Color.SkyBlue.ToArgb()},
            {"slateblue", Color.SlateBlue.ToArgb()},
            {"slategray", Color.SlateGray.ToArgb()},
            {"slategrey", Color.SlateGray.ToArgb()},
            {"snow", Color.Snow.ToArgb()},
            {"springgreen", Color.SpringGreen.ToArgb()},
            {"steelblue", Color.SteelBlue.ToArgb()},
            {"tan", Color.Tan.ToArgb()},
            {"thistle", Color.Thistle.ToArgb()},
            {"tomato", Color.Tomato.ToArgb()},
            {"turquoise", Color.Turquoise.ToArgb()},
            {"violet", Color.Violet.ToArgb()},
            {"wheat", Color.Wheat.ToArgb()},
            {"whitesmoke", Color.WhiteSmoke.ToArgb()},
            {"yellowgreen", Color.YellowGreen.ToArgb()},
            {"rebeccapurple" , Color.FromArgb(unchecked((int)0xFF663399)).ToArgb()},
        };

        /// <summary>
        /// Returns Color.Empty for null or whitespace, a parsed color for an accepted form, and
        /// throws ArgumentException for everything else.
        /// </summary>
        public static Color FromHtml(string htmlColor)
        {
            // Color.Empty doubles as the "not parsed yet" marker that the final check tests.
            var color = Color.Empty;
            if (string.IsNullOrWhiteSpace(htmlColor))
                return color;
            // Lowercasing lets hex digits and names match in any case; trimming after the
            // whitespace check guarantees at least one character for the index below.
            htmlColor = htmlColor.ToLowerInvariant().Trim();
            // A string starting with '#' never reaches the rgb or name lookups, so a wrong length
            // or a bad hex digit leaves the color empty and ends in the exception.
            if (htmlColor[0] == '#')
            {
                // Lengths include the '#', so these are 8, 6, 4 and 3 hex digits.
                if (htmlColor.Length == 9 || htmlColor.Length == 7 || htmlColor.Length == 5 || htmlColor.Length == 4)
                {
                    // Convert.ToInt32 with base 16 throws on non-hex text; the empty catch turns
                    // that into an empty color, which is reported by the ArgumentException below
                    // instead.
                    try
                    {
                        switch (htmlColor.Length)
                        {
                            // Alpha is the last pair here: "#ff000080" gives A=0x80=128, R=255,
                            // G=0, B=0.
                            case 9:
                                color = Color.FromArgb(Convert.ToInt32(htmlColor.Substring(7, 2), 16),
                                    Convert.ToInt32(htmlColor.Substring(1, 2), 16),
                                    Convert.ToInt32(htmlColor.Substring(3, 2), 16),
                                           Convert.ToInt32(htmlColor.Substring(5, 2), 16));
                                break;
                            // The three-argument FromArgb leaves alpha at 255.
                            case 7:
                                color = Color.FromArgb(Convert.ToInt32(htmlColor.Substring(1, 2), 16),
                                        Convert.ToInt32(htmlColor.Substring(3, 2), 16),
                                                   Convert.ToInt32(htmlColor.Substring(5, 2), 16));
                                break;
                            // Each digit is doubled to form a byte: "#f008" becomes ff, 00, 00,
                            // 88, so R=255, G=0, B=0, A=136.
                            case 5: // web style #RGBA
                                var r0 = char.ToString(htmlColor[1]);
                                var g0 = char.ToString(htmlColor[2]);
                                var b0 = char.ToString(htmlColor[3]);
                                var a0 = char.ToString(htmlColor[4]);
                                color = Color.FromArgb(Convert.ToInt32(a0 + a0, 16), Convert.ToInt32(r0 + r0, 16),
                                    Convert.ToInt32(g0 + g0, 16), Convert.ToInt32(b0 + b0, 16));
                                break;
                            // Only length 4 can reach this default.
                            default: // web style #RGB
                                var r = char.ToString(htmlColor[1]);
                                var g = char.ToString(htmlColor[2]);
                                var b = char.ToString(htmlColor[3]);
                                color = Color.FromArgb(Convert.ToInt32(r + r, 16),
                                        Convert.ToInt32(g + g, 16),
                                                   Convert.ToInt32(b + b, 16));
                                break;
                        }
                    }
                    catch { }
                }
            }

            else if (color.IsEmpty && htmlColor.StartsWith("rgb") && htmlColor[htmlColor.Length - 1] == ')')
            {
                // Strings starting with "rgb" and ending with ')' go to TryParseRgbaColor; a false
                // result leaves the color empty and falls through to the exception.
                if (TryParseRgbaColor(htmlColor, out int argb))
                    color = Color.FromArgb(argb);
            }
            
            else if (color.IsEmpty && s_cssColors.TryGetValue(htmlColor, out int nArgb))
                color = Color.FromArgb(nArgb);
            
            // Every path ends here; the named-color lookup just above is the last attempt, and the
            // message quotes the lowercased, trimmed text rather than the caller's original.
            if (color.IsEmpty)
                throw new ArgumentException("\"" + htmlColor + "\" is not a valid color string.", "htmlColor");
            return color;
        }

        /// <summary>
        /// Parses "rgba(r, g, b, a)" or "rgb(r, g, b)" into a packed 32-bit ARGB integer; on any
        /// failure it returns false with nArgb left at 0.
        /// </summary>
        private static bool TryParseRgbaColor(string htmlColor, out int nArgb)
        {
            nArgb = 0;
            // The guard is repeated here so the method does not depend on its caller having
            // checked.
            if (!htmlColor.StartsWith("rgb") || htmlColor[htmlColor.Length - 1] != ')')
                return false;
            if (htmlColor.StartsWith("rgba("))
            {
                // Substring(5, Length - 6) drops "rgba(" and the closing ')'. Splitting on commas
                // and spaces with empty entries removed accepts "rgba(10, 20,30 ,0.5)" and
                // "rgba(10 20 30 0.5)" alike as four tokens.
                var splitted = htmlColor.Substring(5, htmlColor.Length - 6)
                    .Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // A wrong token count fails outright; there is no fallback to the other form.
                if (splitted.Length != 4)
                    return false;
                // Invariant culture means '.' is always the decimal separator, whatever the
                // machine's culture.
                if (!double.TryParse(splitted[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double temp))
                    return false;
                // Components are rounded then clamped to 0..255, so "12.6" becomes 13, "300"
                // becomes 255 and "-5" becomes 0.
                var r = Math.Max(0, Math.Min(255, (int)Math.Round(temp)));
                if (!double.TryParse(splitted[1], NumberStyles.Any, CultureInfo.InvariantCulture, out temp))
                    return false;
                var g = Math.Max(0, Math.Min(255, (int)Math.Round(temp)));
                if (!double.TryParse(splitted[2], NumberStyles.Any, CultureInfo.InvariantCulture, out temp))
                    return false;
                var b = Math.Max(0, Math.Min(255, (int)Math.Round(temp)));
                if (!double.TryParse(splitted[3], NumberStyles.Any, CultureInfo.InvariantCulture, out temp))
                    return false;
                // Alpha is a 0..1 fraction scaled to a byte: 0.5 × 255 = 127.5, which Math.Round's
                // default round-half-to-even turns into 128; values above 1 clamp to 255.
                var a = Math.Max(0, Math.Min(255, (int)Math.Round(temp * 255)));
                // With a at 128 or more the shift sets the sign bit, giving a negative int such as
                // 0x80FF0000 for a=128, r=255, g=0, b=0, which Color.FromArgb(int) reads back
                // correctly.
                nArgb = (a << 24) | (r << 16) | (g << 8) | (b);
                return true;
            }
            if (htmlColor.StartsWith("rgb("))
            {
                // Substring(4, Length - 5) drops "rgb(" and the closing ')'; the same split rules
                // apply.
                var splitted = htmlColor.Substring(4, htmlColor.Length - 5)
                    .Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Exactly three tokens are required, so "rgb(1,2,3,4)" fails here instead of being
                // read as rgba.
                if (splitted.Length != 3)
                    return false;
                if (!double.TryParse(splitted[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double temp))
                    return false;
                var r = Math.Max(0, Math.Min(255, (int)Math.Round(temp)));
                if (!double.TryParse(splitted[1], NumberStyles.Any, CultureInfo.InvariantCulture, out temp))
                    return false;
                var g = Math.Max(0, Math.Min(255, (int)Math.Round(temp)));
                if (!double.TryParse(splitted[2], NumberStyles.Any, CultureInfo.InvariantCulture, out temp))
                    return false;
                var b = Math.Max(0, Math.Min(255, (int)Math.Round(temp)));
                // Alpha is fixed at 255; the unchecked cast is needed because 0xFF000000 does not
                // fit in a signed int as a literal.
                nArgb = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | (b);
                return true;
            }
            // Reached by other strings starting with "rgb", such as "rgb (1,2,3)" or
            // "rgbx(1,2,3)".
            return false;
        }

        /// <summary>
        /// Color.Empty maps to an empty string, the reverse of FromHtml's treatment of blank input.
        /// </summary>
        public static string ToHtml(Color c)
        {
            if (c.IsEmpty)
                return String.Empty;
            // Opaque colors become uppercase #RRGGBB, and named colors lose their names. Other
            // alphas become rgba() with A/255 to at most three decimals, so A=128 gives 0.502, and
            // invariant culture keeps the decimal point a '.'.
            return c.A == 255
                ? String.Format("#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B)
                : String.Format(CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3:0.###})", c.R, c.G, c.B, c.A / 255.0);
        }
    }
}
