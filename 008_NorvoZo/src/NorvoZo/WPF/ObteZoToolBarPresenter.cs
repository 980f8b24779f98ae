/*
 * Hosts a native window inside a WPF Canvas and shows it as a bitmap. After UpdateDpi supplies the
 * window handle, OnRender sizes a WriteableBitmap to the control's device-pixel size and, when
 * pixelsDirty is set, RefreshBitmap has the window paint into a GDI bitmap whose pixels are copied
 * into it. Cursor queries and layout measurement are also answered by messages to that handle, and
 * nothing is rendered or measured from the window while the handle is zero. When the templated
 * parent is a RulerBar, a right-to-left flow direction is coerced to left-to-right and a mirroring
 * transform is applied instead.
 */
using System;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Resources;
using System.Windows.Media.Animation;

using System.Windows.Controls;
using System.Drawing;

using App.Automation;
using Interop;

using Size = System.Windows.Size;
using Point = System.Windows.Point;

namespace NorvoZo.WPF
{
    /// <summary>
    /// A helper control that hosts a ObteZo (Windows Forms) ToolBar instance.
    /// </summary>
    [DesignTimeVisible(false)]
    public class ObteZoToolBarPresenter : Canvas
    {
        /// <summary>
        /// Bgra32 back buffer drawn in OnRender; it is rebuilt whenever the device-pixel size
        /// changes and is null after a failed allocation.
        /// </summary>
        WriteableBitmap _devImage;
        /// <summary>
        /// Set by callers when the native window's content changed; OnRender repaints the whole
        /// buffer and clears the flag.
        /// </summary>
        internal bool pixelsDirty;
        /// <summary>
        /// Cleared by InvalidateLayout; the next MeasureOverride re-queries the native size only
        /// when this is false.
        /// </summary>
        bool _desired_size_valid;

        // within the bar, the FlowDirection must be LTR
        // to enable this we provide a custom coercion of the inherited property
        static ObteZoToolBarPresenter()
        {
            FlowDirectionProperty.OverrideMetadata(typeof(ObteZoToolBarPresenter), new FrameworkPropertyMetadata(
                    FlowDirection.LeftToRight,
                    null,
                    ForceLeftToRight));
        }
        /// <summary>
        /// Zero until UpdateDpi is given a handle; while zero, rendering, cursor mapping and size
        /// queries all do nothing.
        /// </summary>
        System.IntPtr _hwnd = System.IntPtr.Zero;
        /// <summary>
        /// Stays 96 until a non-zero handle is supplied, and becomes the DPI stamped on the back
        /// buffer.
        /// </summary>
        private float ddpi_x = 96;
        private float ddpi_y = 96;
        /// <summary>
        /// Infinity in either axis means the native window sets no size there, and MeasureOverride
        /// keeps the base result for that axis.
        /// </summary>
        System.Windows.Size _desiredSize = new Size(double.PositiveInfinity, double.PositiveInfinity);

        /// <summary>
        /// Passing IntPtr.Zero switches hosting off but keeps the last DPI values.
        /// </summary>
        internal void UpdateDpi(System.IntPtr handle)
        {
            _hwnd = handle;

            // get resolution
            if (_hwnd != IntPtr.Zero)
            {
                System.Drawing.Graphics FG = System.Drawing.Graphics.FromHwnd(_hwnd);
                ddpi_x = FG.DpiX;
                ddpi_y = FG.DpiY;
                FG.Dispose();
            }
        }

        // Render
        protected override void OnRender(DrawingContext dc)
        {
            double width = ActualWidth;
            double height = ActualHeight;
            if (_hwnd != IntPtr.Zero)
            {
                Rect imgrect;

                imgrect = new Rect(0, 0, width, height);

                // A collapsed control has nothing to paint, and a zero-sized WriteableBitmap
                // cannot be created.
                if ((imgrect.Width == 0) || (imgrect.Height == 0))
                    return;

                // check if we have to resize dev image
                NativeMethods.NativePoint pixelsize = PointConversion.WpfToDevicePixels(this, new Point(imgrect.Width, imgrect.Height));
                // The target rect is rebuilt from the snapped origin and the rounded pixel size,
                // so the bitmap is drawn one-to-one with device pixels.
                if ((pixelsize.x > 0) && (pixelsize.y > 0))
                {
                    // convert to pixels
                    imgrect = new Rect(PointConversion.SnapToDevicePixel(this, imgrect.TopLeft), (Size)PointConversion.DeviceToWpfPoint(this, pixelsize));

                    // resize image if necessary
                    if ((_devImage == null) || (pixelsize.x != _devImage.PixelWidth || pixelsize.y != _devImage.PixelHeight))
                    {
                        // If allocation throws, the buffer stays null, nothing is drawn this pass,
                        // and the next render tries again because null counts as a size change.
                        try
                        {
                            _devImage = new WriteableBitmap(
                                pixelsize.x,
                                pixelsize.y,
                                 ddpi_x, ddpi_y,
                                PixelFormats.Bgra32,
                                null);

                            // A new bitmap is blank, so it must be filled even if no caller marked
                            // the pixels dirty.
                            pixelsDirty = true;
                        }
                        catch
                        {
                            _devImage = null;
                        }
                    }

                    // check if we need to repaint
                    if (pixelsDirty && _devImage != null)
                    {
                        // The whole buffer is repainted, not a partial region.
                        RefreshBitmap(new NativeMethods.NativeRect(0, 0, _devImage.PixelWidth, _devImage.PixelHeight));

                        // reset invalid flag
                        pixelsDirty = false;
                    }

                    // draw image
                    if (_devImage != null)
                        dc.DrawImage(_devImage, imgrect);

                } // pixelsize
            }   // hwnd
        }

        /// <summary>
        /// Asks the window to paint the given device-pixel rect into a temporary GDI bitmap and
        /// copies that bitmap into the back buffer at the rect's position.
        /// </summary>
        internal void RefreshBitmap(NativeMethods.NativeRect rect)
        {
            if ((_devImage != null) && (this._hwnd != IntPtr.Zero))
            {
                // Native rects are edges, so for example left 0, right 120, top 0, bottom 24 gives
                // a 120 by 24 region at the origin.
                Int32Rect rectPaint = new Int32Rect(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);

                // Empty regions or ones wider or taller than the buffer are ignored rather than
                // passed to WritePixels.
                if ((rectPaint.Width > 0) && (rectPaint.Height > 0) && (rectPaint.Width <= _devImage.PixelWidth) && (rectPaint.Height <= _devImage.PixelHeight))
                {
                    // The default GDI+ bitmap format is 32bpp ARGB, whose byte order in memory
                    // matches the Bgra32 back buffer.
                    Bitmap bmp = new Bitmap(rectPaint.Width, rectPaint.Height);
                    Graphics FG = Graphics.FromImage(bmp);
                    // The window draws through this device context, which must be released before
                    // LockBits can read the pixels.
                    IntPtr pvBits = FG.GetHdc();

                    // send message to control, ignore return value
                    NativeMethods.WndProc(this._hwnd, 0x7F1, pvBits, ref rect);

                    FG.ReleaseHdc(pvBits);

                    Rectangle r = new Rectangle(0, 0, bmp.Width, bmp.Height);

                    // lock and get pixel values
                    System.Drawing.Imaging.BitmapData bmpdata = bmp.LockBits(r, System.Drawing.Imaging.ImageLockMode.ReadWrite, bmp.PixelFormat);

                    IntPtr ptr = bmpdata.Scan0;
                    // For a 120 by 24 region at 480 bytes per row this gives 11520 bytes.
                    int bytes = Math.Abs(bmpdata.Stride) * bmpdata.Height;

                    // write pixels, set image
                    _devImage.WritePixels(rectPaint, ptr, bytes, bmpdata.Stride);

                    // unlock bits
                    bmp.UnlockBits(bmpdata);

                    FG.Dispose();
                    bmp.Dispose();
                }
            }
        }

        // Mouse handling
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Capture keeps mouse-move and button-up events coming to this control even after the
            // pointer leaves it; it is released on button-up.
            Mouse.Capture(this);
            base.OnMouseLeftButtonDown(e);
        }
        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Gets the new cursor that should be set when the current cursor is requested by the developer.
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnQueryCursor(System.Windows.Input.QueryCursorEventArgs e)
        {
            if (_hwnd != IntPtr.Zero)
            {
                NativeMethods.NativePoint p = PointConversion.WpfToDevicePixels(this, e.GetPosition(this));
                // The pointer is converted to device pixels and packed into the message's lParam,
                // and the window returns a cursor kind.
                switch ((CursorKind)NativeMethods.WndProcCursorKind(_hwnd, 2064, 1, NativeMethods.MAKELPARAM(p.x, p.y)))
                {
                    case CursorKind.IBeam:
                        e.Cursor = Cursors.IBeam;
                        break;
                    case CursorKind.Arrow:
                        e.Cursor = Cursors.Arrow;
                        break;
                    case CursorKind.UpArrow:
                        e.Cursor = Cursors.UpArrow;
                        break;
                    case CursorKind.SizeWE:
                        e.Cursor = Cursors.SizeWE;
                        break;
                    case CursorKind.SizeNS:
                        e.Cursor = Cursors.SizeNS;
                        break;
                    case CursorKind.SizeNWSE:
                        e.Cursor = Cursors.SizeNWSE;
                        break;
                    case CursorKind.SizeNESW:
                        e.Cursor = Cursors.SizeNESW;
                        break;
                    case CursorKind.SizeAll:
                        e.Cursor = Cursors.SizeAll;
                        break;
                    // Any unrecognised kind falls back to the I-beam, the same as
                    // CursorKind.IBeam.
                    default:
                        e.Cursor = Cursors.IBeam;
                        break;
                }
            }
            base.OnQueryCursor(e);
        }

        /// <summary>
        /// The base Canvas result is kept in each axis where the native window reports no size, and
        /// is replaced where it does.
        /// </summary>
        protected override Size MeasureOverride(Size sizeAvailable)
        {
            Size max = base.MeasureOverride(sizeAvailable);

            if (!_desired_size_valid)
                UpdateDesiredSize();

            // For example, if the window reports height 30 and leaves width at int.MaxValue, only
            // the height is replaced.
            if (_desiredSize.Width != double.PositiveInfinity)
                max.Width = _desiredSize.Width;

            if (_desiredSize.Height != double.PositiveInfinity)
                max.Height = _desiredSize.Height;

            return max;
        }

        /// <summary>
        /// Invalidates the current desired size
        /// </summary>
        internal void InvalidateLayout()
        {
            _desired_size_valid = false;
        }

        /// <summary>
        /// Asks the window to recalculate its placement and stores the reported size, converted to
        /// WPF units, as the desired size.
        /// </summary>
        void UpdateDesiredSize()
        {
            if (_hwnd != IntPtr.Zero)
            {
                NativeMethods.SizeConstraints bbs = new NativeMethods.SizeConstraints();
                // The int.MaxValue start values act as markers, so any axis the window leaves
                // unchanged stays unconstrained.
                bbs.Size = new NativeMethods.NativePoint(int.MaxValue, int.MaxValue);

                NativeMethods.WndProcBBSIZE(_hwnd, NativeMethods.BBS.BBS_RECALC_PLACEMENT, 0, ref bbs);

                _desiredSize.Width = double.PositiveInfinity;
                _desiredSize.Height = double.PositiveInfinity;

                // The Min values only decide whether to enter this block; the size stored below
                // comes from bbs.Size.
                if ((bbs.Size.x < int.MaxValue) || (bbs.Size.y < int.MaxValue) || 
                    (bbs.Min.x > 0) || (bbs.Min.y > 0))
                {
                    Point pt = PointConversion.DeviceToWpfPoint(this, bbs.Size);
                    PointConversion.DeviceToWpfPoint(this, bbs.Min);

                    if (bbs.Size.x < int.MaxValue)
                        _desiredSize.Width = pt.X;

                    if (bbs.Size.y < int.MaxValue)
                        _desiredSize.Height = pt.Y;
                }
                // The cache is marked valid only when a handle exists, so without one every
                // measure pass tries again.
                _desired_size_valid = true;
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Re-run the flow direction coercion so the mirror follows the new width.
            CoerceValue(FlowDirectionProperty);
        }

        /// <summary>
        /// Coercion callback for FlowDirection; outside a RulerBar template the inherited value
        /// passes through unchanged.
        /// </summary>
        static object ForceLeftToRight(DependencyObject d, object baseValue)
        {
            ObteZoToolBarPresenter tbpresenter = d as ObteZoToolBarPresenter;

            // coerce the value
            if (tbpresenter != null && tbpresenter.TemplatedParent is RulerBar && (FlowDirection)baseValue == FlowDirection.RightToLeft)
            {
                // This matrix maps x to width minus x, so at width 200 a point at x 50 is drawn at
                // x 150, which mirrors the bar while its own layout stays left-to-right.
                tbpresenter.VisualTransform = new System.Windows.Media.MatrixTransform(-1, 0, 0, 1, tbpresenter.RenderSize.Width, 0);
                return FlowDirection.LeftToRight;
            }
            else
            {
                // Clears any mirror left over from an earlier right-to-left value.
                if (tbpresenter != null && tbpresenter.TemplatedParent is RulerBar)
                    tbpresenter.VisualTransform = null;
                return baseValue;
            }
        }
    }
}
