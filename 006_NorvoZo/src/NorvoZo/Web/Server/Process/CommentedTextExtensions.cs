using NorvoZo.Web.Server.Process.Adapters;

namespace NorvoZo.Web.Server.Process
{
    internal static class CommentedTextExtensions
    {
        /// <summary>
        /// A comment as the comments sidebar lists it: the same object the client's API gets.
        /// </summary>
        public static object Serialize(this CommentedText commentedText)
        {
            return new CommentedTextAdapter(commentedText, -1).Serialize();
        }
    }
}
