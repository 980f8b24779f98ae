/*
 * Exposes a collection of text parts to the JavaScript API, wrapping each part in an adapter
 * chosen by its kind. GetAdapter maps an IFormattedText to a header/footer, main text or text
 * frame adapter and flags it as a text part. GetItem, GetMainText and the Adapt override all go
 * through GetAdapter. Activate looks a part up by hashcode and index, switches the shared editor
 * bridge to web editor activation, then activates the part.
 */
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server.Process;
using Frames;
using App.Overlays;

namespace NorvoZo.Web.Server.Process.Adapters
{
    /// <summary>
    /// Defines the TextPartCollectionAdapter class.<br />
    /// This class implements the TextPartCollection class of the JavaScript API on the server.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    class TextPartCollectionAdapter
        : CollectionAdapter<TextPartCollection, IFormattedText>
    {
        /// <summary>
        /// Editor bridge whose ViewActivation is set on every Activate call.
        /// </summary>
        private readonly EditorBridge _txWrapper;

        internal TextPartCollectionAdapter(TextPartCollection textParts,
            EditorBridge txWrapper)
            : base(textParts)
        {
            _txWrapper = txWrapper;
        }

        /// <summary>
        /// Activates the text part with the specified index or hashcode.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="hashcode">The hashcode.</param>
        /// <returns></returns>
        public bool Activate(
            int hashcode,
            int index)
        {
            IFormattedText element = this.GetAdapterByHashcode(hashcode, index).Wrapped as IFormattedText;

            // This runs before the null check below, so the view state changes even when
            // activation returns false.
            _txWrapper.ViewActivation = ActivationState.WebEditor;

            // If the resolved object is not an IFormattedText, element is null and the
            // collection's Activate is never called.
            return element != null && m_wrapped.Activate(element);
        }

        public ObteZoClassAdapter GetItem()
        {
            var textPart = m_wrapped.GetItem() as IFormattedText;

            return GetAdapter(textPart);
        }

        public ObteZoClassAdapter GetMainText()
        {
            var textPart = m_wrapped.GetMainText() as IFormattedText;

            return GetAdapter(textPart);
        }

        public static ObteZoClassAdapter GetAdapter(IFormattedText item, int index = -1)
        {
            // A kind not handled by any case leaves adapter null, so callers can get null back.
            var type = Process.Extensions.GetTextPartType(item);
            ObteZoClassAdapter adapter = null;

            switch (type)
            {
                case TextPartKind.HeaderFooter:
                    adapter = new HeaderFooterAdapter((HeaderFooter)item, index, true);
                    break;

                case TextPartKind.MainText:
					adapter = new MainTextAdapter((MainText)item, index, true);
					break;

                case TextPartKind.TextFrame:
					adapter = new TextFrameAdapter((TextFrame)item, index, true);
					break;
            }

            return adapter;
        }

		/// <summary>
		/// Adapters built for the base collection's items come from the same kind-based mapping and
		/// carry the item's index.
		/// </summary>
		protected override ObteZoClassAdapter Adapt(IFormattedText item, int index)
		{
			return GetAdapter(item, index);
		}
	}
}
