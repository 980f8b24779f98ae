using System.Collections.Generic;
using System.Linq;
using System.Web;
using ObteZoClasses = NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;
    
    /// <summary>
    /// Commented text adapter <seealso cref="NorvoZo.Web.Server.Process.Adapters.CommentCollectionAdapter"/>
    /// </summary>
    [Obfuscation(Exclude = true)]
    class CommentedTextAdapter : ObteZoClassAdapter<ObteZoClasses.CommentedText>
    {
        /// <summary>
        /// Creates a new instance of the CommentedTextAdapter class.
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="index"></param>
        public CommentedTextAdapter(ObteZoClasses.CommentedText comment, int index = -1) : base(comment, index) { }

        /// <summary>
        /// Gets or sets a value that specifies whether the comment is active.
        /// </summary>
        public bool Active
        {
            // Comment adapter: each getter and setter passes straight through to the wrapped
            // CommentedText, with colours as HTML strings and times as Unix values.
            get => m_wrapped.Active;
            set { m_wrapped.Active = value; }
        }

        /// <summary>
        /// Gets or sets the text of the comment.
        /// </summary>
        public string Comment
        {
            get => m_wrapped.Comment;
            set { m_wrapped.Comment = value; }
        }

        /// <summary>
        /// Gets the creation time.
        /// </summary>
        public long CreationTime => m_wrapped.CreationTime.ToUnixDateTime();

        /// <summary>
        /// Gets or sets the background color of the comment.
        /// </summary>
        public string HighlightColor
        {
            // The colour travels as an HTML colour string; HtmlColorTranslator converts it in both
            // directions.
            get => HtmlColorTranslator.ToHtml(m_wrapped.HighlightColor);
            set { m_wrapped.HighlightColor = HtmlColorTranslator.FromHtml(value); }
        }

        /// <summary>
        /// Gets or sets the highlight mode of the comment.
        /// </summary>
        public int HighlightMode
        {
            // The int is cast to HighlightMode without a range check.
            get => (int)m_wrapped.HighlightMode;
            set { m_wrapped.HighlightMode = (ObteZoClasses.HighlightMode)value; }
        }

        /// <summary>
        /// Gets or sets the ID. The value has to be unique.
        /// </summary>
        public int ID
        {
            // The library requires IDs to be unique; this setter does not check that.
            get => m_wrapped.ID;
            set { m_wrapped.ID = value; }
        }

        /// <summary>
        /// Gets the length of the comment in the text.
        /// </summary>
        public int Length => m_wrapped.Length;

        /// <summary>
        /// Gets the number.
        /// </summary>
        public int Number => m_wrapped.Number;

        /// <summary>
        /// Gets the comment that is the target of the current comment.
        /// </summary>
        public object RepliedComment => new CommentedTextAdapter(m_wrapped.RepliedComment).PrepareForJsApi();

        /// <summary>
        /// Gets an array of comment replies that were added from other users.
        /// </summary>
        public object[] Replies
        {
            get
            {
                // A null Replies list becomes an empty array, so the script side always receives
                // an array.
                var replies = m_wrapped.Replies;
                if (replies == null)
                    return new object[0];

                return replies.Select(r => new CommentedTextAdapter(r).PrepareForJsApi()).ToArray();
            }
        }

        /// <summary>
        /// Gets the start position of the comment in the text.
        /// </summary>
        public int Start => m_wrapped.Start;

        /// <summary>
        /// Gets the text within the comment position.
        /// </summary>
        public string Text => m_wrapped.Text;

        /// <summary>
        /// Gets the name of the user that adds the comment.
        /// </summary>
        public string UserName
        {
            get => m_wrapped.UserName;
        }

        /// <summary>
        /// Scrolls the view to the comment position.
        /// </summary>
        /// <returns></returns>
        public bool ScrollTo()
        {
            return m_wrapped.ScrollTo();
        }

        /// <summary>
        /// Serializes the properties of the current comment to a Dictionary
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, object> Serialize()
        {
            // Replies and RepliedComment are left out, so serialising one comment never walks into
            // linked comments; CreationTime becomes a Unix timestamp.
            return new Dictionary<string, object>
            {
                { "active", m_wrapped.Active },
                { "comment", m_wrapped.Comment },
                { "creationTime", CreationTime },
                { "highlightColor", HighlightColor },
                { "highlightMode", HighlightMode },
                { "id", m_wrapped.ID },
                { "length", m_wrapped.Length },
                { "number", m_wrapped.Number },
                { "start", m_wrapped.Start },
                { "userName", m_wrapped.UserName }
            };
        }
    }
}
