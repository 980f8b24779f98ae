/*
 * Scales sizes by a factor with rounding and turns them into dictionaries keyed "height" and
 * "width".
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace NorvoZo.Web.Server.Process {
    internal static class SizeExtensions {
        public static Dictionary<string, object> Serialize(this Size size) {
            return new Dictionary<string, object>() {
                { "height", size.Height },
                { "width", size.Width }
            };
        }

        public static Size Mult(this Size s, double f) {
            return new Size((int)Math.Round(s.Width * f), (int)Math.Round(s.Height * f));
        }

        public static Size Div(this Size s, double f) {
            // Halves round to even after dividing, so a 3 by 5 size divided by 2 gives 2 by 2.
            return new Size((int)Math.Round(s.Width / f), (int)Math.Round(s.Height / f));
        }
    }
}
