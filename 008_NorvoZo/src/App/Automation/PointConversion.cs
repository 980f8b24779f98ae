/*
 * Converts points between WPF device-independent units and physical device pixels. It uses either
 * the composition target of a visual's PresentationSource or, for a raw window handle, the GDI+
 * DPI of that window. SnapToDevicePixel combines both directions: it moves a point into root
 * coordinates, rounds it to whole device pixels and carries it back. On the way out Flip and
 * GetMatrixTo apply the root visual's own transform and offset, and on the way in they undo them.
 */
using System;
using System.Windows;
using System.Windows.Media;
using NativePoint = global::ᜀ.__nb6eea3cacf391cd8c663cef7.NativePoint;

namespace App.Automation
{
    internal class PointConversion
    {
        /// <summary>
        /// Treats the input as device pixels and applies the inverse DPI scale, e.g. (150, 300) at
        /// 144 DPI gives (100, 200); a visual with no PresentationSource yields (0, 0).
        /// </summary>
        internal static Point DeviceToWpfPoint(Visual visual, NativePoint deviceIndependentPixel)
        {
            PresentationSource source = PresentationSource.FromVisual(visual);
            if (source != null)
            {
                return source.CompositionTarget.TransformFromDevice.Transform(new Point((double)deviceIndependentPixel.X, (double)deviceIndependentPixel.Y));
            }
            return default(Point);
        }

        internal static Point HandleToWpfPoint(IntPtr handle, NativePoint deviceIndependentPixel)
        {
            // The Graphics object only supplies DpiX and DpiY; at 144 DPI an X of 150 becomes 150
            // * 96 / 144 = 100.
            System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(handle);

            Point p = new Point(deviceIndependentPixel.X * 96.0 / g.DpiX, deviceIndependentPixel.Y * 96.0 / g.DpiY);

            g.Dispose();

            return p;

        }

        internal static NativePoint WpfToDevicePixels(Visual visual, Point visualPoint)
        {
            Point pixel = visualPoint;
            PresentationSource source = PresentationSource.FromVisual(visual);
            // Without a PresentationSource the point is only rounded, with no DPI scaling.
            if (source != null)
            {
                pixel = source.CompositionTarget.TransformToDevice.Transform(visualPoint);
            }
            // Math.Round uses banker's rounding here, so 2.5 becomes 2 and 3.5 becomes 4.
            return new NativePoint((int)Math.Round(pixel.X), (int)Math.Round(pixel.Y));
        }

        internal static Point SnapToDevicePixel(Visual visual, Point p)
        {
            // With no source or no root visual, p comes back unchanged.
            PresentationSource source = PresentationSource.FromVisual(visual);
            if (source != null)
            {
                Visual rootVisual = source.RootVisual;

                if (rootVisual != null)
                {
                    GeneralTransform generalTransform1 = visual.TransformToAncestor(rootVisual);
                    p = generalTransform1.Transform(p);

                    p = Flip(p, rootVisual, false);

                    p = source.CompositionTarget.TransformToDevice.Transform(p);

                    // Rounding in device space is the actual snapping; every transform before and
                    // after only reaches that space and returns from it.
                    p.X = Math.Round(p.X);
                    p.Y = Math.Round(p.Y);

                    p = source.CompositionTarget.TransformFromDevice.Transform(p);

                    p = Flip(p, rootVisual, true);

                    p = rootVisual.TransformToDescendant(visual).Transform(p);
                }
            }

            return p;
        }

        /// <summary>
        /// Applies the root's transform-plus-offset matrix, or its inverse when invert is true; a
        /// non-invertible matrix gives the origin.
        /// </summary>
        private static Point Flip(Point point, Visual relativeTo, bool invert)
        {
            Matrix matrix = GetMatrixTo(relativeTo);

            if (invert)
            {
                if (!matrix.HasInverse)
                {
                    return new Point(0.0, 0.0);
                }
                matrix.Invert();
            }

            return matrix.Transform(point);
        }

        /// <summary>
        /// Builds the visual's render transform followed by a translation by its offset; Identity
        /// is used when the visual has no transform.
        /// </summary>
        private static Matrix GetMatrixTo(Visual relativeTo)
        {
            Vector vectorTo = new Vector();

            Matrix matrix = Matrix.Identity;
            Transform transform = VisualTreeHelper.GetTransform(relativeTo);

            if (transform != null)
            {
                Matrix transformMatrix = transform.Value;
                matrix = Matrix.Multiply(matrix, transformMatrix);
            }

            vectorTo = VisualTreeHelper.GetOffset(relativeTo);

            matrix.Translate(vectorTo.X, vectorTo.Y);

            return matrix;
        }
    }
}
