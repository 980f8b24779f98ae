using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NorvoZo.WPF
{
	/// <summary>
	/// The document of an ObteZo: it shows the engine's pages at the control's zoom, one under the
	/// other, and takes the keyboard focus; its input goes to the engine's window.
	/// </summary>
	public class ObteZoDocument : FrameworkElement
	{
		private const double PageGap = 10;

		private ObteZo m_obteZo;
		private ObteZoCore m_core;
		private DrawingSupport.ResizableProxy m_activeDrawing;

		public ObteZoDocument()
		{
			Focusable = true;
			FocusVisualStyle = null;
		}

		internal void Attach(ObteZo obteZo, ObteZoCore core)
		{
			m_obteZo = obteZo;
			m_core = core;
			InvalidateMeasure();
		}

		/// <summary>
		/// Set from a click until the keyboard focus has come.
		/// </summary>
		internal bool HasPendingFocus { get; private set; }

		private double Zoom
		{
			get { return m_obteZo != null ? m_obteZo.ZoomFactor / 100.0 : 1; }
		}

		/// <summary>
		/// The size of a page at 100 % (pixels at 96 dpi).
		/// </summary>
		internal Size PageSizeAt100
		{
			get { return m_core == null ? new Size() : new Size(m_core.PageWidthTwips / (double)ObteZoCore.TwipsPerPixel, m_core.PageHeightTwips / (double)ObteZoCore.TwipsPerPixel); }
		}

		/// <summary>
		/// The caret's rectangle in the document.
		/// </summary>
		internal Rect CaretRect
		{
			get
			{
				if (m_core == null)
					return Rect.Empty;
				System.Drawing.Rectangle r = m_core.CharBounds(m_core.SelStart + m_core.SelLength);
				double f = Zoom / ObteZoCore.TwipsPerPixel;
				return new Rect(r.X * f, r.Y * f + (r.Y / m_core.PageHeightTwips) * PageGap, 1, r.Height * f);
			}
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			if (m_core == null)
				return new Size();
			Size page = PageSizeAt100;
			int pages = m_core.Pages.Count;
			return new Size(page.Width * Zoom, (page.Height * Zoom + PageGap) * pages);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (m_core == null)
				return;
			Size page = PageSizeAt100;
			int zoom = m_obteZo.ZoomFactor;
			for (int i = 0; i < m_core.Pages.Count; i++)
			{
				using (System.Drawing.Bitmap bitmap = m_core.RenderPage(i, zoom, true, true, !m_obteZo.HideSelection || IsKeyboardFocused))
				{
					IntPtr handle = bitmap.GetHbitmap();
					BitmapSource source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
					Native.NativeMethods.DeleteObject(handle);
					drawingContext.DrawImage(source, new Rect(0, i * (page.Height * Zoom + PageGap), page.Width * Zoom, page.Height * Zoom));
				}
			}
		}

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			if (!IsKeyboardFocused)
			{
				HasPendingFocus = true;
				Keyboard.Focus(this);
			}
			base.OnMouseDown(e);
		}

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			HasPendingFocus = false;
			base.OnGotKeyboardFocus(e);
			InvalidateVisual();
		}

		protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnLostKeyboardFocus(e);
			InvalidateVisual();
		}

		/// <summary>
		/// A drawing became active: it is edited in place until deactivated.
		/// </summary>
		internal void ActivateDrawing(DrawingSupport.ResizableProxy proxy)
		{
			m_activeDrawing = proxy;
			InvalidateVisual();
		}

		internal void DeactivateDrawing(DrawingSupport.ResizableProxy proxy, NorvoZo.DataVisualization.DrawingFrame frame)
		{
			if (m_activeDrawing == proxy)
				m_activeDrawing = null;
			if (frame != null)
				frame.Refresh();
			InvalidateVisual();
		}

		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return m_obteZo != null ? new ObteZoAutomationPeer(this, m_obteZo) : base.OnCreateAutomationPeer();
		}
	}
}
