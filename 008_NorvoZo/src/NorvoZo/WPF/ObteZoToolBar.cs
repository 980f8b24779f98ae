using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace NorvoZo.WPF
{
	/// <summary>
	/// Represens a base class of all ToolBars used with <see cref="ApplicationBar"/>. It implements
	/// all common functionality.
	/// </summary>
	[TemplatePart(Name = "TXPART_Border", Type = typeof(System.Windows.Controls.Border))]
	[TemplatePart(Name = "TXPART_ToolBarPresenter", Type = typeof(ObteZoToolBarPresenter))]
	public abstract partial class ObteZoToolBar : Control
	{
		IntPtr m_Handle = IntPtr.Zero;
		ObteZoToolBarPresenter m_tbPresenter = null;
		App.Automation.ViewportInputForwarder m_UserInput = new App.Automation.ViewportInputForwarder();
		string m_strWndClass;
		bool m_bAdjustWnd;
		int m_iNotifyMessage;
		/// <summary>
		/// Kept in a field so the delegate is not garbage-collected while the native subclass still
		/// holds a pointer to it.
		/// </summary>
		ObteZoCore.WndProcDelegate m_nh;

		static ObteZoToolBar()
		{
			FlowDirectionProperty.OverrideMetadata(typeof(ObteZoToolBar), new FrameworkPropertyMetadata(OnFlowDirectionChanged));

			// create default toolbar template
			ControlTemplate t = CreateDefaultControlTemplate();
			TemplateProperty.OverrideMetadata(typeof(ObteZoToolBar),
				new FrameworkPropertyMetadata(t));
		}

		internal ObteZoToolBar(string strWndClass, bool bAdjustWnd, int iNotifyMessage)
		{
			m_strWndClass = strWndClass;
			m_bAdjustWnd = bAdjustWnd;
			m_iNotifyMessage = iNotifyMessage;

			Loaded += new RoutedEventHandler(OnLoaded);
			SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
		}

		/// <summary>
		/// The finalizer runs on the finalizer thread, so it posts a message to the window's own
		/// thread instead of calling DestroyWindow directly.
		/// </summary>
		~ObteZoToolBar()
		{
			if (m_Handle != IntPtr.Zero)
			{
				tools.User32.PostMessage(m_Handle, 0x0010, IntPtr.Zero, IntPtr.Zero);
				m_Handle = IntPtr.Zero;
			}
		}

		void OnLoaded(object sender, RoutedEventArgs args)
		{
			// A non-null helper means this instance is already set up. Loaded can fire again when
			// the control is re-added to the tree, and the window must not be created twice.
			if (m_HelperLibraries != null)
				return;
			
			// find presenter
			m_tbPresenter = (ObteZoToolBarPresenter)Template.FindName("TXPART_ToolBarPresenter", this);
			// With no presenter no window is created, so the handle stays zero and the size,
			// obtezo and flow-direction handlers do nothing.
			if (m_tbPresenter == null)
				return;

			// create helper class
			m_HelperLibraries = new tools.HelperLibraries("for WPF");

			CreateHandle();
		}

		void OnSizeChanged(object sender, SizeChangedEventArgs args)
		{
			if (m_Handle != IntPtr.Zero)
			{
				if (m_tbPresenter != null)
					m_tbPresenter.InvalidateVisual();
				
				// The window is sized in device pixels, not WPF units. If the conversion scales by
				// 1.5, a 200x30 control becomes 300x45.
				tools.User32.NativePoint s = App.Automation.PointConversion.WpfToDevicePixels(this, new Point(ActualWidth, ActualHeight));
				tools.User32.SetWindowPos(m_Handle, IntPtr.Zero, 0, 0, s.X, s.Y, tools.User32.SWP.NOMOVE |
					tools.User32.SWP.NOZORDER | tools.User32.SWP.NOREDRAW | tools.User32.SWP.NOACTIVATE);
			}
		}

		internal ObteZo ObteZo
		{
			get { return m_ObteZo; }
			set
			{
				m_ObteZo = value;

				if (value == null)
				{
					if (m_Handle != IntPtr.Zero)
						tools.User32.PostMessage(m_Handle, 10, IntPtr.Zero, IntPtr.Zero);
				}
				else
				{
					// set message target
					if (m_Handle != IntPtr.Zero && m_ObteZo.Handle != IntPtr.Zero)
					{
						if(m_bAdjustWnd)
							AdjustWindowPosition();

						// target for style notifications
						tools.User32.PostMessage(m_Handle, 2042, tools.User32.MakeWParam(0, 1796),
							m_ObteZo.Handle);
					}
				}
			}
		}

		static void OnFlowDirectionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			ObteZoToolBar t = obj as ObteZoToolBar;

			// The right-to-left extended styles are only applied when the window is created, so a
			// flow change needs a new window. The ObteZo is reassigned so the new window is
			// repositioned and gets its message target again.
			if (t != null && t.m_Handle != IntPtr.Zero)
			{
				tools.User32.DestroyWindow(t.m_Handle);

				t.CreateHandle();
				
				if(t.m_ObteZo != null)
					t.ObteZo = t.m_ObteZo;
			}
		}

		bool HandleNotifications(IntPtr lParam)
		{
			// This always reports the message as handled.
			bool bReturn = true;

			tools.User32.NotifyGeneric t =
				(tools.User32.NotifyGeneric)Marshal.PtrToStructure(lParam,
					typeof(tools.User32.NotifyGeneric));

			tools.EventCode e = (tools.EventCode)(int)t.idFrom;

			switch (e)
			{
				case tools.EventCode.NOTIFYTEXTSCROLLED:
				case tools.EventCode.NOTIFYTEXTSCROLLEDX:
				case tools.EventCode.NOTIFYTEXTSCROLLEDY:
					m_tbPresenter.RefreshBitmap(GetClipRectangle((tools.EventCode)(int)t.idFrom, (short)(int)t.item));
					break;
			}

			return bReturn;
		}

		// returns a clip rectangle for active window
		tools.User32.NativeRect GetClipRectangle(tools.EventCode notif, short iScrollAmount)
		{
			tools.User32.NativeRect rc = new tools.User32.NativeRect();

			// if notification is ready "NOTIFYTEXTSCROLLED"
			if (notif == tools.EventCode.NOTIFYTEXTSCROLLED)
			{
				// get new caret position because scrolling is done
				tools.User32.SendMessage(m_Handle, 2137, new IntPtr(1), ref rc);
			}
			else
			{
				// first: return clip rectangle
				tools.User32.GetClientRect(m_Handle, ref rc);

				switch (notif)
				{
					// translate rectangle
					case tools.EventCode.NOTIFYTEXTSCROLLEDX:
					{
						// A negative amount keeps a strip at the far edge. With Right = 500 and an
						// amount of -20, Left becomes 480. A positive amount keeps the strip from
						// 0 up to that amount.
						if (iScrollAmount < 0)
							rc.Left = rc.Right + iScrollAmount;

						if (iScrollAmount > 0)
							rc.Right = iScrollAmount;

						break;
					}
					case tools.EventCode.NOTIFYTEXTSCROLLEDY:
					{
						if (iScrollAmount < 0)
							rc.Top = rc.Bottom + iScrollAmount;

						if (iScrollAmount > 0)
							rc.Bottom = iScrollAmount;

						break;
					}
				}
			}


			return rc;
		}

		/// <summary>
		/// Repositions the toolbar to the original position
		/// </summary>
		void AdjustWindowPosition() 
		{
			if (m_Handle != IntPtr.Zero && m_ObteZo != null && m_ObteZo.Handle != IntPtr.Zero)
			{
				Window wnd = Window.GetWindow(this);

				GeneralTransform tControl = m_tbPresenter.TransformToAncestor(wnd);
				GeneralTransform tTXControl = m_ObteZo.TextView.TransformToAncestor(wnd);

				// For right-to-left text, the text view's right edge is the anchor, so the offset
				// is measured from that edge.
				double dbl = (m_ObteZo.FlowDirection == FlowDirection.RightToLeft) ?
					m_ObteZo.TextView.RenderSize.Width : 0;

				// This is the offset of the presenter from the text view anchor, in window
				// coordinates. If the presenter is at (10,40) and the anchor at (10,100), v is
				// (0,-60), and the toolbar is placed 60 above the obtezo's top.
				Vector v = tControl.Transform(new Point(0, 0)) - tTXControl.Transform(new Point(dbl, 0));

				tools.User32.NativeRect rc = new tools.User32.NativeRect();
				tools.User32.GetWindowRect(m_ObteZo.Handle, ref rc);
				
				tools.User32.NativePoint pv = App.Automation.PointConversion.WpfToDevicePixels(this, new Point(v.X, v.Y));
				tools.User32.SetWindowPos(m_Handle, IntPtr.Zero, rc.Left + pv.X, rc.Top + pv.Y, 0, 0,
					tools.User32.SWP.NOSIZE | tools.User32.SWP.NOZORDER | tools.User32.SWP.NOREDRAW | tools.User32.SWP.NOACTIVATE);
			}
		}

		void CreateHandle()
		{
			tools.User32.NativePoint s = App.Automation.PointConversion.WpfToDevicePixels(this, new Point(ActualWidth, ActualHeight));
			tools.User32.WS_EX dwEx = (FlowDirection == FlowDirection.RightToLeft) ?
				tools.User32.WS_EX.RIGHT | tools.User32.WS_EX.RTLREADING : 0;

			// get main wnd as a parent window for toolbar
			Application app = Application.Current;
			Window wndMain = app == null ? null : app.MainWindow;
			Window wndOwner = Window.GetWindow(this);
			// The window that hosts this control is preferred as owner, then the application's
			// main window. Without either, the popup has no owner.
			Window wndParent = wndOwner == null ? wndMain : wndOwner;

			// The popup starts off to the left of the origin. It is moved into place only by
			// AdjustWindowPosition, when that is enabled.
			m_Handle = tools.User32.CreateWindowEx((uint)dwEx, m_strWndClass, "",
				tools.User32.WS.POPUP, -600, 100, s.X, s.Y, 
				wndParent == null ? IntPtr.Zero : new WindowInteropHelper(wndParent).Handle,
				IntPtr.Zero, IntPtr.Zero, IntPtr.Zero
				);

			// something went wrong - exit
			if (m_Handle == IntPtr.Zero)
				return;

			OnHandleChanged(m_Handle);

			// create new notification handler
			m_nh = new ObteZoCore.WndProcDelegate(HandleNotifications);
			// The notification handler must be installed before the input forwarder is attached
			// and the presenter refreshed.
			tools.User32.SetWindowSubclass(m_Handle, m_iNotifyMessage, IntPtr.Zero, m_nh);

			InitializeProperties();

			m_UserInput.Attach(m_Handle, m_tbPresenter, null);

			m_tbPresenter.UpdateDpi(m_Handle);

			m_tbPresenter.InvalidateMeasure();
			m_tbPresenter.InvalidateVisual();
		}

		/// <summary>
		/// Creates a default tool bar template
		/// </summary>
		/// <returns></returns>
		static ControlTemplate CreateDefaultControlTemplate()
		{
			// default border
			FrameworkElementFactory elBorder =
				new FrameworkElementFactory(typeof(System.Windows.Controls.Border), "TXPART_Border");
			elBorder.SetValue(System.Windows.Controls.Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
			elBorder.SetValue(System.Windows.Controls.Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
			elBorder.SetValue(System.Windows.Controls.Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
			elBorder.SetValue(System.Windows.Controls.Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));

			// default toolbar presenter
			FrameworkElementFactory elTBPresenter =
				new FrameworkElementFactory(typeof(ObteZoToolBarPresenter), "TXPART_ToolBarPresenter");
			elBorder.AppendChild(elTBPresenter);

			// The template is sealed because this single instance is shared as the metadata
			// default by every toolbar.
			ControlTemplate t = new ControlTemplate(typeof(Control));

			t.VisualTree = elBorder;
			t.Seal();

			return t;
		}

		internal virtual void InitializeProperties()
		{

		}

		internal virtual void OnHandleChanged(IntPtr newHandle) { }

		internal void InvalidateLayout()
		{
			m_tbPresenter.InvalidateLayout();
			m_tbPresenter.InvalidateMeasure();
		}
	}
}
