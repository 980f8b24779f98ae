using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NorvoZo.Web.Server.Process.Adapters
{
	/// <summary>
	/// Defines the TextFrameCollectionAdapter class.<br />
	/// This class implements the TextFrameCollection class of the JavaScript API on the server.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	class TextFrameCollectionAdapter : FrameBaseCollectionAdapter<TextFrameCollection, TextFrame>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TextFrameCollectionAdapter"/> class.
		/// </summary>
		/// <param name="textFrames">The text frames.</param>
		public TextFrameCollectionAdapter(TextFrameCollection textFrames) : base(textFrames)
		{
		}

		/// <summary>
		/// Adds the inline.
		/// </summary>
		/// <param name="oSize">The size.</param>
		/// <param name="textPosition">The text position.</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentException">
		/// Value must be larger or equal -1.;textPosition
		/// </exception>
		public TextFrameAdapter AddInline(object oSize, int textPosition)
		{
			// -1 is allowed as well as any non-negative position; anything below -1 is rejected
			// before a frame is created.
			if (textPosition < -1)
				throw new ArgumentException("Value must be >= -1.", "textPosition");

            // A new frame is built from the size dictionary; the adapter is returned only when the
            // collection accepted it, otherwise null.
            var frame = ToTextFrame(oSize);
			return m_wrapped.Add(frame, textPosition) ? new TextFrameAdapter(frame) : null;
		}

		/// <summary>
		/// Adds an anchored frame.
		/// </summary>
		/// <param name="oSize">The size.</param>
		/// <param name="nHorizontalAlignment">The horizontal alignment.</param>
		/// <param name="textPosition">The text position.</param>
		/// <param name="nInsertionMode">The insertion mode.</param>
		/// <returns></returns>
		public TextFrameAdapter AddAnchored(
			object oSize,
			int nHorizontalAlignment,
			int textPosition,
			int nInsertionMode)
		{
			// Alignment and insertion mode arrive as integers and are cast without validation.
			var nAlignment = (HorizontalAlignment)nHorizontalAlignment;
			var nMode = (TextFrameInsertionMode)nInsertionMode;

            var frame = ToTextFrame(oSize);
			return m_wrapped.Add(frame, nAlignment, textPosition, nMode) ? new TextFrameAdapter(frame) : null;
		}

		/// <summary>
		/// Adds a anchored frame at location.
		/// </summary>
		/// <param name="oSize">The size.</param>
		/// <param name="dictLocation">The location.</param>
		/// <param name="textPosition">The text position.</param>
		/// <param name="nInsertionMode">The insertion mode.</param>
		/// <returns></returns>
		public TextFrameAdapter AddAnchoredAtLocation(
			object oSize,
			Dictionary<string, object> dictLocation,
			int textPosition,
			int nInsertionMode)
		{
			var nMode = (TextFrameInsertionMode)nInsertionMode;
			var pLocation = dictLocation.ToPoint();

            var frame = ToTextFrame(oSize);
			return m_wrapped.Add(frame, pLocation, textPosition, nMode) ? new TextFrameAdapter(frame) : null;
		}

		/// <summary>
		/// Adds the frame absolute on the page.
		/// </summary>
		/// <param name="oSize">The size.</param>
		/// <param name="pageNumber">The page number.</param>
		/// <param name="dictLocation">The location.</param>
		/// <param name="nInsertionMode">The insertion mode.</param>
		/// <returns></returns>
		public TextFrameAdapter AddAtFixedPositionOnPage(
			object oSize,
			int pageNumber,
			Dictionary<string, object> dictLocation,
			int nInsertionMode)
		{
			var nMode = (TextFrameInsertionMode)nInsertionMode;
			var pLocation = dictLocation.ToPoint();

            var frame = ToTextFrame(oSize);
			return m_wrapped.Add(frame, pageNumber, pLocation, nMode) ? new TextFrameAdapter(frame) : null;
		}

		/// <summary>
		/// Adds the frame absolute in the document.
		/// </summary>
		/// <param name="oSize">The size.</param>
		/// <param name="dictLocation">The location.</param>
		/// <param name="nInsertionMode">The insertion mode.</param>
		/// <returns></returns>
		public TextFrameAdapter AddAtFixedPositionInDocument(
			object oSize,
			Dictionary<string, object> dictLocation,
			int nInsertionMode)
		{
			var nMode = (TextFrameInsertionMode)nInsertionMode;
			var pLocation = dictLocation.ToPoint();

            var frame = ToTextFrame(oSize);
			return m_wrapped.Add(frame, pLocation, nMode) ? new TextFrameAdapter(frame) : null;
		}

		/// <summary>
		/// Adds the frame with the mouse.
		/// </summary>
		/// <param name="nInsertionMode">The insertion mode.</param>
		/// <returns></returns>
		public TextFrameAdapter AddWithMouse(int nInsertionMode)
		{
			var nMode = (TextFrameInsertionMode)nInsertionMode;

			// The starting size is fixed here because this overload receives no size from the
			// caller.
			var frame = new TextFrame(new Size(2345, 2345));

			return m_wrapped.Add(frame, nMode) ? new TextFrameAdapter(frame) : null;
		}

		/// <summary>
		/// Gets the specified item.
		/// </summary>
		/// <returns></returns>
		public TextFrameAdapter GetItem()
		{
			var frame = m_wrapped.GetItem();
			return frame == null ? null : new TextFrameAdapter(frame);
		}

		/// <summary>
		/// Gets the specified item.
		/// </summary>
		/// <param name="id">The ID.</param>
		/// <returns></returns>
		public TextFrameAdapter GetItem(int id)
		{
			var frame = m_wrapped.GetItem(id);
			return frame == null ? null : new TextFrameAdapter(frame);
		}

		/// <summary>
		/// Gets the specified item.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public TextFrameAdapter GetItem(string name)
		{
			var frame = m_wrapped.GetItem(name);
			return frame == null ? null : new TextFrameAdapter(frame);
		}

        /// <summary>
        /// Removes the specified frame from the collection.
        /// </summary>
        /// <param name="hashcode">The hashcode.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public bool Remove(
			int hashcode,
			int index)
		{
			// The frame is looked up through the adapter registered under this hashcode and index;
			// if that adapter does not wrap a TextFrame, null is passed to Remove.
			var frame = this.GetAdapterByHashcode(hashcode, index).Wrapped as TextFrame;
			return m_wrapped.Remove(frame);
		}

        /// <summary>
        /// Adapts the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
		protected override ObteZoClassAdapter Adapt(TextFrame item, int index)
		{
			// A null item yields a null adapter rather than one wrapping nothing.
			return item == null ? null : new TextFrameAdapter(item, index);
		}

        private static TextFrame ToTextFrame(object a)
        {
            // The argument must be a string-keyed dictionary; any other type makes the cast throw
            // InvalidCastException.
            return new TextFrame(((Dictionary<string, object>)a).ToSize());
        }
    }
}
