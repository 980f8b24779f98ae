using System;
using System.Collections.Generic;
using System.Web;
using ObteZoClasses = NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;
    
    /// <summary>
    /// Comment collection adapter
    /// </summary>
    [Obfuscation(Exclude = true)]
    class CommentCollectionAdapter : CollectionAdapter<ObteZoClasses.CommentCollection, ObteZoClasses.CommentedText>
    {
        /// <summary>
        /// Creates a new instance of the CommentCollectionAdapter class.
        /// </summary>
        /// <param name="comments"></param>
        public CommentCollectionAdapter(ObteZoClasses.CommentCollection comments) : base(comments) { }

        /// <summary>
        /// Adds a new comment at the current cursor position.
        /// </summary>
        /// <param name="comment"></param>
        /// <returns></returns>
        public object Add(string comment)
        {
            // A null comment takes the parameterless Add, which reports only a result code and no
            // item.
            if (comment != null)
            {
                ObteZoClasses.CommentedText com = new ObteZoClasses.CommentedText(comment);
                return addInternal(com);
            }
            return addInternal();
        }

        /// <summary>
        /// Adds a new comment at a specifc position.
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="start"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public object AddAtPosition(string comment, int start, int length)
        {
            ObteZoClasses.CommentedText com = new ObteZoClasses.CommentedText(comment, start, length);
            return addInternal(com);
        }

        /// <summary>
        /// Adds a new reply to a specific comment.
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="hashcode"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public object AddReply(string comment, int hashcode, int index)
        {
            // A missing hashcode/index pair throws here, before any reply is created.
            var replyComment = GetAdapterByHashcode(hashcode, index)?.Wrapped as ObteZoClasses.CommentedText
                ?? throw new Exception($"CommentCollectionAdapter.AddReply(): Comment not found. [hashcode={hashcode},index={index}]");

            ObteZoClasses.CommentedText com = new ObteZoClasses.CommentedText(comment, replyComment);
            return addInternal(com);
        }

        /// <summary>
        /// Gets the current comment.
        /// </summary>
        /// <returns></returns>
        public CommentedTextAdapter GetItem()
        {
            return new CommentedTextAdapter(m_wrapped.GetItem());
        }

        /// <summary>
        /// Get the next comment in the text.
        /// </summary>
        /// <returns></returns>
        public CommentedTextAdapter GetNextItem()
        {
            return new CommentedTextAdapter(m_wrapped.GetItem(true));
        }

        /// <summary>
        /// Gets the previous comment in the text
        /// </summary>
        /// <returns></returns>
        public CommentedTextAdapter GetPreviousItem()
        {
            return new CommentedTextAdapter(m_wrapped.GetItem(false));
        }

        /// <summary>
        /// Removes an existing comment
        /// </summary>
        /// <param name="hashcode"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool Remove(int hashcode, int index)
        {
            // An unknown hashcode makes GetAdapterByHashcode(...).Wrapped throw a
            // NullReferenceException instead of returning false.
            var com = GetAdapterByHashcode(hashcode, index).Wrapped as ObteZoClasses.CommentedText;
            return m_wrapped.Remove(com);
        }

        /// <summary>
        /// Returns an adapter for specified item
        /// </summary>
        /// <param name="item"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override ObteZoClassAdapter Adapt(ObteZoClasses.CommentedText item, int index)
        {
            return new CommentedTextAdapter(item, index);
        }

        /// <summary>
        /// Returns an anonymous object { item, nResult } so the script side gets both the add
        /// result and the new comment.
        /// </summary>
        private object addInternal(ObteZoClasses.CommentedText comment = null)
        {
            if (comment == null)
            {
                ObteZoClasses.CommentCollection.AddResult res = m_wrapped.Add();
                return new { item = (object)null, nResult = res };
            }

            {
                // The adapter is built only on AddResult.Successful; on any other result item is
                // null and only nResult tells the caller why.
                ObteZoClasses.CommentCollection.AddResult res = m_wrapped.Add(comment);
                return new
                {
                    item = res == ObteZoClasses.CommentCollection.AddResult.Successful ? new CommentedTextAdapter(comment).PrepareForJsApi() : null,
                    nResult = res
                };
            }
        }
    }
}
