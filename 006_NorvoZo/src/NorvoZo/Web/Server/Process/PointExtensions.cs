/*
 * Scales points by a factor with rounding and turns them into dictionaries keyed "x" and "y".
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace NorvoZo.Web.Server.Process {
    internal static class PointExtensions {
        public static Dictionary<string, object> Serialize(this Point pt) {
            return new Dictionary<string, object>() {
                { "x", pt.X },
                { "y", pt.Y }
            };
        }

        public static Point Mult(this Point p, double f) {
            // Math.Round rounds halves to even, so (5, 3) times 0.5 gives (2, 2), because 2.5 and
            // 1.5 both round to 2.
            return new Point((int)Math.Round(p.X * f), (int)Math.Round(p.Y * f));
        }

        public static Point Div(this Point p, double f) {
            return new Point((int)Math.Round(p.X / f), (int)Math.Round(p.Y / f));
        }
    }
}
