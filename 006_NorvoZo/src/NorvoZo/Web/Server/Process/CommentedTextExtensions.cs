using NorvoZo.Web.Server.Process.Adapters;

namespace NorvoZo.Web.Server.Process
{
    internal static class CommentedTextExtensions
    {
        /// <summary>
        /// A comment as the comments sidebar lists it: the same object the client's API gets,
        /// with the hash code the sidebar's events name the comment by.
        /// </summary>
        public static object Serialize(this CommentedText commentedText)
        {
            var values = new CommentedTextAdapter(commentedText, -1).Serialize();
            values["hashcode"] = commentedText.GetHashCode();
            return values;
        }
    }
}
