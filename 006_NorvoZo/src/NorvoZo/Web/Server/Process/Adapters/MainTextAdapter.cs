using System.Runtime.CompilerServices;

namespace NorvoZo.Web.Server.Process.Adapters
{
	/// <summary>
	/// Defines the MainTextAdapter class.<br />
	/// This class implements the MainText class of the JavaScript API on the server.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
    class MainTextAdapter : FormattedTextAdapter<MainText>
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="MainTextAdapter"/> class.
		/// </summary>
		/// <param name="mainText">The main text.</param>
		/// <param name="index">The index.</param>
		/// <param name="isTextPart">if set to <c>true</c> [is text part].</param>
		public MainTextAdapter(MainText mainText, int index = -1, bool isTextPart = false) : base(mainText, index, isTextPart)
        {
        }

		/// <summary>
		/// Gets the text frames.
		/// </summary>
		/// <value>
		/// The text frames.
		/// </value>
		public TextFrameCollectionAdapter TextFrames
		{
			// A new collection adapter is created on every read, so callers should not rely on
			// getting the same instance back.
			get { return new TextFrameCollectionAdapter(m_wrapped.TextFrames); }
		}

        #region Abstract base upgrade

        /// <summary>
        /// Saves the specified document.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="streamType">Type of the stream.</param>
        /// <param name="ss">The save settings.</param>
        /// <exception cref="System.NotSupportedException"></exception>
        protected override void Save(out byte[] doc, NorvoZo.BinaryStreamType streamType, SaveSettings ss)
        {
            // The main text is saved through the document, not through this adapter, so both
            // overloads refuse.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Saves the specified document.
        /// </summary>
        /// <param name="strDoc">The document.</param>
        /// <param name="streamType">Type of the stream.</param>
        /// <param name="ss">The save settings.</param>
        /// <exception cref="System.NotSupportedException"></exception>
        protected override void Save(out string strDoc, NorvoZo.StringStreamType streamType, SaveSettings ss)
        {
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
