/*
 * Forwards WPF keyboard, text and mouse events raised on one element to a native window handle, as
 * numbered messages sent through TXNativeMethodProvider.SendMessage. Attach stores the element, an
 * optional IViewport and the handle, then subscribes every handler; nothing is forwarded before
 * Attach runs. Each handler sends only while the handle is non-zero. All but the wheel handler
 * also require the event's Source to be the attached element itself. Mouse positions are read
 * relative to the element, shifted by the viewport rectangle's top-left and passed through
 * PointConversion.WpfToDevicePixels. Every message carries the current modifier flags, and mouse
 * messages also carry the pressed-button flags.
 */
using System;
using System.Windows;
using NorvoZo;
using NorvoZo.WPF;

namespace App.Automation
{
    class ViewportInputForwarder
    {
        /// <summary>
        /// Null until Attach runs. Every handler dereferences it, so Attach needs a non-null
        /// element.
        /// </summary>
        FrameworkElement element = null;
        /// <summary>
        /// Optional. When null, mouse positions stay in element coordinates with no viewport
        /// offset.
        /// </summary>
        IViewport viewport = null;
        /// <summary>
        /// Target of every SendMessage. IntPtr.Zero turns forwarding off in each handler, so Handle
        /// can be cleared or swapped after Attach without unsubscribing.
        /// </summary>
        IntPtr handle = IntPtr.Zero;

        /// <summary>
        /// When false, Tab key-down is left to WPF and not sent; Tab key-up is still forwarded by
        /// OnKeyUp.
        /// </summary>
        bool captureTab = false;

        /// <summary>
        /// Does no setup; Attach must be called before any input is forwarded.
        /// </summary>
        internal ViewportInputForwarder()
        {

        }

        /// <summary>
        /// Nothing here unsubscribes, so calling Attach again on the same element adds a second set
        /// of handlers and each event would then be sent twice.
        /// </summary>
        internal void Attach(IntPtr windowHandle, FrameworkElement targetElement, IViewport targetViewport)
        {
            this.handle = windowHandle;
            this.element = targetElement;
            this.viewport = targetViewport;

            this.element.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnMouseLeftButtonDown);
            this.element.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.OnMouseLeftButtonUp);

            this.element.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.OnMouseRightButtonDown);
            this.element.MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.OnMouseRightButtonUp);

            this.element.MouseMove += new System.Windows.Input.MouseEventHandler(this.OnMouseMove);

            this.element.KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDown);
            this.element.KeyUp += new System.Windows.Input.KeyEventHandler(this.OnKeyUp);

            this.element.TextInput += new System.Windows.Input.TextCompositionEventHandler(this.OnTextInput);
            // The wheel uses the tunnelling Preview event, so it runs before any child element
            // sees the wheel.
            this.element.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.OnPreviewMouseWheel);
        }

        internal IntPtr Handle
        {
            get
            {
                return this.handle;
            }

            set
            {
                this.handle = value;
            }
        }

        internal bool CaptureTab
        {
            get
            {
                return this.captureTab;
            }

            set
            {
                this.captureTab = value;
            }
        }

        private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Returning without setting Handled lets Tab keep routing through WPF, for example to
            // focus navigation.
            if (e.Key == System.Windows.Input.Key.Tab && this.captureTab == false) return;

            if (this.handle != IntPtr.Zero && e.Source == this.element)
            {
                switch (e.Key)
                {
                    case System.Windows.Input.Key.Tab:
                        // Tab goes out with the same message number that OnTextInput uses for
                        // characters, carrying the fixed value 9 rather than a virtual-key code.
                        TXNativeMethodProvider.SendMessage(this.handle, 2063, 9, this.GetModifierFlags());
                        break;
                    default:
                        // Other keys are converted to a Win32 virtual-key code with KeyInterop
                        // before sending.
                        TXNativeMethodProvider.SendMessage(this.handle, 2062,
                            System.Windows.Input.KeyInterop.VirtualKeyFromKey(e.Key), this.GetModifierFlags());
                        break;
                }

                // Only Tab, Home, End and the arrow keys are marked handled, which stops WPF from
                // also acting on them. Other keys are forwarded but keep routing.
                switch (e.Key)
                {
                    case System.Windows.Input.Key.Tab:
                    case System.Windows.Input.Key.End:
                    case System.Windows.Input.Key.Home:
                    case System.Windows.Input.Key.Left:
                    case System.Windows.Input.Key.Up:
                    case System.Windows.Input.Key.Right:
                    case System.Windows.Input.Key.Down:
                        e.Handled = true;
                        break;
                }
            }

        }

        private void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (this.handle != IntPtr.Zero && e.Source == this.element)
            {
                // Every key-up from the element is sent and marked handled, including Tab whatever
                // CaptureTab is set to.
                TXNativeMethodProvider.SendMessage(this.handle, 2072,
                    System.Windows.Input.KeyInterop.VirtualKeyFromKey(e.Key), this.GetModifierFlags());
                e.Handled = true;
            }
        }

        private void OnTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Only single-character compositions are forwarded. Empty or longer text, such as a
            // surrogate pair, is neither sent nor marked handled.
            if (this.handle != IntPtr.Zero && e.Source == this.element && e.Text.Length == 1)
            {
                bool isSingleChar = true;

                isSingleChar = e.Text.Length == 1;

                if (isSingleChar == true)
                {
                    // The character's UTF-16 code unit is the value sent, so 'A' sends 65.
                    TXNativeMethodProvider.SendMessage(this.handle, 2063, (int)e.Text[0], this.GetModifierFlags());
                }

                e.Handled = true;
            }
        }

        private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.handle != IntPtr.Zero && e.Source == this.element)
            {
                TXNativeMethodProvider.NativePoint point = PointConversion.WpfToDevicePixels((System.Windows.Media.Visual)this.element, this.GetViewportMousePosition());

                // ClickCount 2 selects message 2125 instead of 2067. A third rapid click has
                // ClickCount 3 and so goes out as 2067 again.
                TXNativeMethodProvider.SendMessage(this.handle, (e.ClickCount == 2) ?
                    2125 : 2067, this.GetMouseButtonFlags() | this.GetModifierFlags(), TXNativeMethodProvider.MAKELPARAM(point.X, point.Y));
                e.Handled = true;
            }
        }

        private void OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.handle != IntPtr.Zero && e.Source == this.element)
            {
                TXNativeMethodProvider.NativePoint point = PointConversion.WpfToDevicePixels((System.Windows.Media.Visual)this.element, this.GetViewportMousePosition());

                TXNativeMethodProvider.SendMessage(this.handle, 2066,
                    this.GetMouseButtonFlags() | this.GetModifierFlags(), TXNativeMethodProvider.MAKELPARAM(point.X, point.Y));
                e.Handled = true;
            }
        }

        private void OnMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.handle != IntPtr.Zero && e.Source == this.element)
            {
                TXNativeMethodProvider.NativePoint point = PointConversion.WpfToDevicePixels((System.Windows.Media.Visual)this.element, this.GetViewportMousePosition());

                TXNativeMethodProvider.SendMessage(this.handle, 2070,
                    this.GetMouseButtonFlags() | this.GetModifierFlags(), TXNativeMethodProvider.MAKELPARAM(point.X, point.Y));
                e.Handled = true;
            }
        }

        private void OnMouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.handle != IntPtr.Zero && e.Source == this.element)
            {
                TXNativeMethodProvider.NativePoint point = PointConversion.WpfToDevicePixels((System.Windows.Media.Visual)this.element, this.GetViewportMousePosition());

                TXNativeMethodProvider.SendMessage(this.handle, 2069,
                    this.GetMouseButtonFlags() | this.GetModifierFlags(), TXNativeMethodProvider.MAKELPARAM(point.X, point.Y));
                e.Handled = true;
            }
        }

        private void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.handle != IntPtr.Zero && e.Source == this.element)
            {
                TXNativeMethodProvider.NativePoint point = PointConversion.WpfToDevicePixels((System.Windows.Media.Visual)this.element, this.GetViewportMousePosition());

                TXNativeMethodProvider.SendMessage(this.handle, 2068,
                    this.GetMouseButtonFlags() | this.GetModifierFlags(), TXNativeMethodProvider.MAKELPARAM(point.X, point.Y));

                // Moves are always sent, but they are marked handled only while the element holds
                // mouse capture, so other listeners still see ordinary hover moves.
                if (this.element.IsMouseCaptured)
                {
                    e.Handled = true;
                }
            }
        }

        private void OnPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // There is no Source check here, so wheel turns over any descendant of the element are
            // also forwarded and consumed.
            if (this.handle != IntPtr.Zero)
            {
                TXNativeMethodProvider.NativePoint point = PointConversion.WpfToDevicePixels((System.Windows.Media.Visual)this.element, this.GetViewportMousePosition());

                int delta = e.Delta;

                // The button and modifier flags are combined with the wheel delta through
                // MAKELPARAM; for example, Shift held with delta 120 gives the pair (4, 120). The
                // position pair goes in the last argument.
                TXNativeMethodProvider.SendMessage(this.handle, 2127,
                    TXNativeMethodProvider.MAKELPARAM(this.GetMouseButtonFlags() | this.GetModifierFlags(), delta),
                    TXNativeMethodProvider.MAKELPARAM(point.X, point.Y));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Example: the mouse at (120, 80) in the element, with a viewport rectangle starting at
        /// (20, 10), yields (100, 70).
        /// </summary>
        private Point GetViewportMousePosition()
        {
            Point position = System.Windows.Input.Mouse.GetPosition(this.element);

            if (this.viewport == null)
            {
                return position;
            }

            // Subtracting two Points gives a Vector, hence the cast back to Point.
            return (Point)(position - this.viewport.GetViewportRect().TopLeft);
        }

        /// <summary>
        /// Ctrl sets 8, Shift 4 and Alt 0x800, so Ctrl+Shift returns 12 and no modifiers returns 0.
        /// The flags are read from the current keyboard state, not from the event.
        /// </summary>
        private int GetModifierFlags()
        {
            System.Windows.Input.ModifierKeys modifiers = System.Windows.Input.Keyboard.Modifiers;

            int flags = 0;

            if ((modifiers & System.Windows.Input.ModifierKeys.Control) != 0)
            {
                flags |= 8;
            }

            if ((modifiers & System.Windows.Input.ModifierKeys.Shift) != 0)
            {
                flags |= 4;
            }

            if ((modifiers & System.Windows.Input.ModifierKeys.Alt) != 0)
            {
                flags |= 0x800;
            }

            return flags;
        }

        /// <summary>
        /// Left sets 1, right 2, middle 16, XButton1 32 and XButton2 0x40, so left plus middle
        /// returns 17. The state is read from the live mouse rather than from the event arguments.
        /// </summary>
        private int GetMouseButtonFlags()
        {
            int flags = 0;

            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                flags |= 1;
            }

            if (System.Windows.Input.Mouse.RightButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                flags |= 2;
            }

            if (System.Windows.Input.Mouse.MiddleButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                flags |= 16;
            }

            if (System.Windows.Input.Mouse.XButton1 == System.Windows.Input.MouseButtonState.Pressed)
            {
                flags |= 32;
            }

            if (System.Windows.Input.Mouse.XButton2 == System.Windows.Input.MouseButtonState.Pressed)
            {
                flags |= 0x40;
            }

            return flags;
        }
    }
}
